/*
 * Loads, saves and copies a field of node type 3 that has no children but carries validation
 * conditions and optional mapping settings. The XML constructor reads a NormalField element into
 * the base fields and registers the node in the root's AllNodes by NodeID. It then appends the
 * loaded conditions and fills or clears the mapping from the Mappings element. WriteAsXML writes
 * the same layout back, adding the conditions through WriteConditionsAsXML and a Mappings element
 * only when HasMapping is true. Clone copies the shared node data plus the data type and format
 * index.
 */
using System;
using System.Xml;
using FormatDefinition;


namespace FormatDefinition {
    namespace Data {
        public class NormalField : Field {
            public NormalField(string name) 
                : base(name) {
                // The name constructors set only the type; the remaining defaults come from
                // Field's Initial.
                m_type = 3;                
            }

            public NormalField(string name, int index)
                : base(name, index) {
                m_type = 3;
            }

            /// <summary>
            /// Builds the field from a saved NormalField element, assigning most values to the
            /// protected base fields directly rather than through properties. Field() runs first,
            /// so an absent DataFormat or Mappings element leaves the Initial defaults. A missing
            /// required element makes InnerText throw on null, and a bad number makes int.Parse
            /// throw; both end in the catch.
            /// </summary>
            public NormalField(Root root, XmlElement e) {
                try {
                    // Step 1: Set the type
                    m_type = 3;

                    // Step 2: Set the node ID 
                    if (e.SelectSingleNode("NodeID") != null) {
                        // The node ID must be read before registration below, because it is the
                        // key under which the node is added to AllNodes.
                        m_id = e.SelectSingleNode("NodeID").InnerText;
                    }

                    // Step 3: bind this node to the root node, every node must be bound to the definition to which it belongs
                    this.Root = root;
                    this.Root.AllNodes.Add(NodeID, this);

                    // Step 4: get the seed and index of this field from xml file
                    m_seed = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Seed").InnerText));
                    // The seed is stored even though this class never creates children, and
                    // WriteAsXML writes it back unchanged.
                    m_index = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Index").InnerText));

                    // Step 5: get the name of this field from xml file
                    m_name = XmlEscaping.Unescape(e.SelectSingleNode("Name").InnerText);

                    // Step 6: get the description of this field from xml file
                    m_desc = XmlEscaping.Unescape(e.SelectSingleNode("Description").InnerText);

                    // Step 7: get the reference ID of this field from xml file
                    ReferenceID = XmlEscaping.Unescape(e.SelectSingleNode("ReferenceID").InnerText);

                    // Step 8: get whether this field is mandatory from xml file
                    m_isMandatory = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("IsMandatory").InnerText);

                    // Step 9: get the locating option of this field from xml file, the tag name for each option is a little different :(
                    if (e.SelectSingleNode("LocatingOption0") != null) { 
                        // no locating option
                        LocatingOption = LocatingOptions.NONE;
                    }
                    else if (e.SelectSingleNode("LocatingOption2") != null) {
                        //keyword
                        LocatingOption = LocatingOptions.KEYWORD;
                        // Locating options are parsed as in the other field loaders: the first of
                        // LocatingOption0, 2, 3, 4, 5 present decides the mode. A missing
                        // MaxLength falls back to the length, so Length 12 on its own gives
                        // MaxLength 12.
                        StartingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/StartingKeyword").InnerText);
                        EndingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/EndingKeyword").InnerText);
                        LengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/Length").InnerText));
                        if (e.SelectSingleNode("LocatingOption2/MaxLength") != null) {
                            MaxLengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/MaxLength").InnerText));
                        }
                        else {
                            MaxLengthWhenKeyword = LengthWhenKeyword;
                        }
                        PrecedingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/PreviousKeyword").InnerText);
                        FollowingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/FollowingKeyword").InnerText);
                    }
                    else if (e.SelectSingleNode("LocatingOption3") != null) {
                        //postion
                        LocatingOption = LocatingOptions.POSITION;
                        Position = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/Position").InnerText));
                        LengthWhenPosition = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/Length").InnerText));
                        if (e.SelectSingleNode("LocatingOption3/MaxLength") != null) {
                            MaxLengthWhenPosition = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/MaxLength").InnerText));
                        }
                        else {
                            MaxLengthWhenPosition = LengthWhenPosition;
                        }
                    }
                    else if (e.SelectSingleNode("LocatingOption4") != null) {
                        //delimiter
                        LocatingOption = LocatingOptions.DELIMITER;
                        if (e.SelectSingleNode("LocatingOption4/UsingRegex") != null) {
                            DelimiterUsingRegex = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("LocatingOption4/UsingRegex").InnerText);
                        }
                        else {
                            // UsingRegex is optional and defaults to false.
                            DelimiterUsingRegex = false;
                        }
                        Delimiter = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption4/Delimiter").InnerText);
                        SplittingIndex = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption4/Index").InnerText));
                    }
                    else if (e.SelectSingleNode("LocatingOption5") != null) {
                        //manual
                        LocatingOption = LocatingOptions.MANUAL;
                        ManualRegex = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption5/ManualRegex").InnerText);
                    }

                    // Step 10: get the data format of this field
                    XmlElement dataFormat = (XmlElement)e.SelectSingleNode("DataFormat");
                    if (dataFormat != null) {
                        // DataType and FormatString are parsed as plain integers, without
                        // Unescape.
                        FieldDataType = int.Parse(dataFormat.SelectSingleNode("DataType").InnerText);
                        FormatStringIndex = int.Parse(dataFormat.SelectSingleNode("FormatString").InnerText);
                    }

                    // Step 11: get the validation conditions of this field
                    Conditions.AddRange(LoadConditionsFromXML(e));

                    // Step 12: get the mapping information of this field
                    XmlNode mapping = e.SelectSingleNode("Mappings");
                    // Conditions were appended with AddRange just above, so any conditions already
                    // in the list stay ahead of the loaded ones. A Mappings element then turns
                    // mapping on. HasMapping is set to true first, and because Field's setter
                    // clears values only when set to false, the values read next are kept.
                    if (mapping != null) {
                        HasMapping = true;

                        // Mapping values are read as raw InnerText without Unescape. This matches
                        // WriteAsXML, which writes them without Escape.
                        MappingTargetTable = mapping.SelectSingleNode("Mapping/Table").InnerText;
                        MappingTargetField = mapping.SelectSingleNode("Mapping/Field").InnerText;
                        MappingTargetOffset = int.Parse(mapping.SelectSingleNode("Mapping/Offset").InnerText);
                        XmlNode constant = mapping.SelectSingleNode("Mapping/UseConstant");
                        // The presence of UseConstant, not its content, turns the constant on. The
                        // value is assigned after MappingUseConstant becomes true, because setting
                        // it to false would empty the value.
                        if (constant != null) {
                            MappingUseConstant = true;
                            MappingConstantValue = constant.SelectSingleNode("Value").InnerText;
                        }
                        else {
                            MappingUseConstant = false;
                        }
                        // Only the Value under Method/Argument is read; the Type element that
                        // WriteAsXML writes beside it is ignored on load.
                        MappingMethod = mapping.SelectSingleNode("Mapping/Method/Argument/Value").InnerText;
                    }
                    else {
                        // With no Mappings element, setting HasMapping to false goes through
                        // Field's setter and resets all mapping values to their defaults.
                        HasMapping = false;
                    }
                } catch (Exception ex) {
                    // The log is found through the form registered under the current thread's
                    // name. If no form is registered there, the failure is not logged. The load
                    // then fails.
                    FormFDT obj = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
                    if (obj != null)
                    {
                        obj.FDLogger.Write("Loading NormalField '" + m_name + "' failed.\r\n" + ex.ToString(), System.Diagnostics.TraceLevel.Error);
                    }
                    throw;
				}
			}

            /// <summary>
            /// Returns null for every node type, so a caller must expect no child from a
            /// NormalField.
            /// </summary>
            public override IData AddChildNode(int nodeType) {
                return null; //Do nothing, normal fields cannot have child nodes
			}

            /// <summary>
            /// Writes the NormalField element in the order the constructor reads it. The conditions
            /// follow DataFormat, and Mappings comes last and only when HasMapping is true. A
            /// LocatingOption outside the five handled cases writes no locating element, which the
            /// constructor then treats as no option found.
            /// </summary>
            public override void WriteAsXML(XmlTextWriter wt) {
                wt.WriteStartElement("NormalField");

                wt.WriteElementString("NodeID", NodeID);
                wt.WriteElementString("Seed", Seed.ToString());
                wt.WriteElementString("Index", Index.ToString());
                wt.WriteElementString("Name", XmlEscaping.Escape(Name));
                wt.WriteElementString("Description", XmlEscaping.Escape(Description));
                wt.WriteElementString("ReferenceID", XmlEscaping.Escape(ReferenceID));
                wt.WriteElementString("IsMandatory", XmlEscaping.ChangeBoolToXmlBool(IsMandatory));

                switch (LocatingOption) {
                    case LocatingOptions.NONE:
                        wt.WriteElementString("LocatingOption0", "");
                        break;
                    case LocatingOptions.KEYWORD:
                        wt.WriteStartElement("LocatingOption2");
                        wt.WriteStartElement("StartingKeyword");
                        // xml:space="preserve" keeps each keyword's whitespace intact when the
                        // file is read back.
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(StartingKeyword));
                        wt.WriteEndElement();

                        wt.WriteStartElement("EndingKeyword");
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(EndingKeyword));
                        wt.WriteEndElement();

                        wt.WriteElementString("Length", LengthWhenKeyword.ToString());
                        wt.WriteElementString("MaxLength", MaxLengthWhenKeyword.ToString());

                        wt.WriteStartElement("PreviousKeyword");
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(PrecedingKeyword));
                        wt.WriteEndElement();

                        wt.WriteStartElement("FollowingKeyword");
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(FollowingKeyword));
                        wt.WriteEndElement();

                        wt.WriteEndElement();
                        break;
                    case LocatingOptions.POSITION:
                        wt.WriteStartElement("LocatingOption3");
                        wt.WriteElementString("Position", Position.ToString());
                        wt.WriteElementString("Length", LengthWhenPosition.ToString());
                        wt.WriteElementString("MaxLength", MaxLengthWhenPosition.ToString());
                        wt.WriteEndElement();
                        break;
                    case LocatingOptions.DELIMITER:
                        wt.WriteStartElement("LocatingOption4");
                        wt.WriteElementString("UsingRegex", XmlEscaping.ChangeBoolToXmlBool(DelimiterUsingRegex));
                        wt.WriteStartElement("Delimiter");
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(Delimiter));
                        wt.WriteEndElement();
                        wt.WriteElementString("Index", SplittingIndex.ToString());
                        wt.WriteEndElement();
                        break;
                    case LocatingOptions.MANUAL:
                        wt.WriteStartElement("LocatingOption5");
                        wt.WriteStartElement("ManualRegex");
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(ManualRegex));
                        wt.WriteEndElement();
                        wt.WriteEndElement();
                        break;
                }

                wt.WriteStartElement("DataFormat");
                wt.WriteElementString("DataType", FieldDataType.ToString());
                wt.WriteElementString("FormatString", FormatStringIndex.ToString());
                wt.WriteEndElement();

                //write the validation conditions of this nodes in xml
                WriteConditionsAsXML(wt);
                if (HasMapping) {
                    wt.WriteStartElement("Mappings");
                    wt.WriteStartElement("Mapping");
                    wt.WriteElementString("Table", MappingTargetTable);
                    wt.WriteElementString("Field", MappingTargetField);
                    wt.WriteElementString("Offset", MappingTargetOffset.ToString());
                    // UseConstant is written only when the constant is on, and its Type is always
                    // "String". On reload, MappingUseConstant is set from the element's presence
                    // alone.
                    if (MappingUseConstant) {
                        wt.WriteStartElement("UseConstant");
                        wt.WriteElementString("Type", "String");
                        wt.WriteStartElement("Value");
                        wt.WriteAttributeString("xml:space", "preserve");
                        wt.WriteString(MappingConstantValue);
                        wt.WriteEndElement();
                        wt.WriteEndElement();
                    }
                    // Method is always written inside Mapping, even when MappingMethod is empty,
                    // so the loader's Method/Argument/Value lookup finds it.
                    wt.WriteStartElement("Method");
                    wt.WriteStartElement("Argument");
                    wt.WriteElementString("Type", "Constant");
                    wt.WriteStartElement("Value");
                    wt.WriteAttributeString("xml:space", "preserve");
                    wt.WriteString(MappingMethod);
                    wt.WriteEndElement();
                    wt.WriteEndElement();
                    wt.WriteEndElement();
                    wt.WriteEndElement();
                    wt.WriteEndElement();
                }

                wt.WriteEndElement();
            }

            /// <summary>
            /// The name constructor sets type 3, CloneData copies the shared node data, and the
            /// data type and format index are copied field by field. Since this class takes no
            /// children, there is no child list to copy.
            /// </summary>
            public override IData Clone() {
                NormalField e = new NormalField(Utility.Clone(Name));
                e.CloneData(this);
                e.m_dataType = m_dataType;
                e.m_formatString_index = m_formatString_index;
				return e;
			}
		}
	}
}
