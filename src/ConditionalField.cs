/*
 * Loads, saves and copies a field of node type 4 whose children are built from ResultField
 * elements. The XML constructor reads a ConditionalField element into the base Field properties
 * and registers the node in the root's AllNodes under its NodeID. It then creates an AtomField for
 * each ResultField under Sub-Nodes and binds that child to this node. WriteAsXML writes the same
 * element names back and writes the children through each child's own WriteAsXML. AddChildNode and
 * Clone extend or copy the child list, and the seed supplies the number given to each new child.
 */
using System;
using System.Xml;
using System.Collections;
using FormatDefinition;


namespace FormatDefinition {
    namespace Data {
        /// <summary>
        /// Every constructor sets node type 4. Unlike NormalField and TechnicalField, this class
        /// neither reads nor writes validation conditions or a Mappings element.
        /// </summary>
        public class ConditionalField : Field {
            public ConditionalField(string name)
                : base(name) {
                // Initialize runs after Field's Initial. Setting HasMapping to false there goes
                // through Field's setter, which clears the mapping table, field, offset, constant
                // and method a second time.
                Initialize();  
            }

            public ConditionalField(string name, int index)
                : base(name, index) {
                Initialize();
            }

            /// <summary>
            /// Builds the field from a saved ConditionalField element. No base constructor is
            /// named, so Field() runs first, and its Initial supplies whatever an absent optional
            /// element leaves in place, such as data type 0 and format index -1 when DataFormat is
            /// missing. If a required element is absent, SelectSingleNode returns null and the
            /// InnerText access throws. A non-numeric value makes int.Parse throw. Either failure
            /// ends in the catch below.
            /// </summary>
            public ConditionalField(Root root, XmlElement e) {
                try {
                    // Step 1: Set the type
                    m_type = 4;

                    // Step 2: Set the node ID
                    if (e.SelectSingleNode("NodeID") != null) {
                        NodeID = e.SelectSingleNode("NodeID").InnerText;
                    }

                    // Step 3: bind this node to the root node, every node must be bound to the definition to which it belongs
                    this.Root = root;
                    // NodeID has to be read before this line because it is the key the node is
                    // registered under in the root.
                    this.Root.AllNodes.Add(NodeID, this);

                    // Step 4: get the seed and index of this field from xml file
                    m_seed = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Seed").InnerText));
                    // The seed is kept so that AddChildNode goes on numbering new children from
                    // where the saved file left off.
                    Index = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Index").InnerText));

                    // Step 5: get the name of this field from xml file
                    Name = XmlEscaping.Unescape(e.SelectSingleNode("Name").InnerText);

                    // Step 6: get the description of this field from xml file
                    Description = XmlEscaping.Unescape(e.SelectSingleNode("Description").InnerText);

                    // Step 7: get the reference ID of this field from xml file
                    ReferenceID = XmlEscaping.Unescape(e.SelectSingleNode("ReferenceID").InnerText);

                    // Step 8: get whether this field is mandatory from xml file
                    IsMandatory = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("IsMandatory").InnerText);

                    // Step 9: get the locating option of this field from xml file, the tag name for each option is a little different :(
                    if (e.SelectSingleNode("LocatingOption0") != null) { 
                        // no locating option
                        LocatingOption = LocatingOptions.NONE;
                    }
                    else if (e.SelectSingleNode("LocatingOption2") != null) {
                        //keyword
                        LocatingOption = LocatingOptions.KEYWORD;
                        // The locating branches are tried in the order 0, 2, 3, 4, 5, and only the
                        // first element present is read. If none is present, LocatingOption keeps
                        // its earlier value. Each keyword text is unescaped here, mirroring the
                        // Escape in WriteAsXML.
                        StartingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/StartingKeyword").InnerText);
                        EndingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/EndingKeyword").InnerText);
                        LengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/Length").InnerText));
                        if (e.SelectSingleNode("LocatingOption2/MaxLength") != null) {
                            MaxLengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/MaxLength").InnerText));
                        }
                        else {
                            // Without MaxLength the maximum equals the length, so Length 8 with no
                            // MaxLength gives MaxLength 8. WriteAsXML always writes MaxLength, so
                            // a file saved by this class takes the other branch when read back.
                            MaxLengthWhenKeyword = LengthWhenKeyword;
                        }
                        // The XML element is named PreviousKeyword but its value lands in
                        // PrecedingKeyword. WriteAsXML uses the same element name, so the pair
                        // stays consistent across a save and reload.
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
                            // This is the same fallback as the keyword branch: a missing MaxLength
                            // copies the length just parsed, so Length must be read first.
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
                            // UsingRegex is optional and defaults to false when the element is
                            // missing.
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
                        // The DataFormat values are parsed without Unescape, unlike the other
                        // elements. If DataFormat exists, both DataType and FormatString must
                        // exist too, or InnerText throws.
                        FieldDataType = int.Parse(dataFormat.SelectSingleNode("DataType").InnerText);
                        FormatStringIndex = int.Parse(dataFormat.SelectSingleNode("FormatString").InnerText);
                    }

                    // Step 11: get all the child nodes of the node from xml file
                    XmlNodeList subNode = e.SelectNodes("Sub-Nodes/*");
                    // With no Sub-Nodes element the list is empty, and no children are added.
                    if (subNode != null) {
                        IEnumerator ie = subNode.GetEnumerator();
                        while (ie.MoveNext()) {
                            // The cast holds because the * step of the XPath selects element
                            // children only.
                            XmlElement node = (XmlElement)ie.Current;

                            IData childNode = null;
                            // Only ResultField elements become AtomField children bound to this
                            // node. Any other element name is skipped without error.
                            switch (node.LocalName) {
                                case "ResultField":
                                    childNode = new AtomField(root, node);
                                    Data.Node.Bind(this, childNode);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                } catch (Exception ex) {
                    FormFDT obj = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
                    if (obj != null)
                    {
                        obj.FDLogger.Write("Loading Conditional Field '" + m_name + "' failed.\r\n" + ex.ToString(), System.Diagnostics.TraceLevel.Error);
                    }
                    // throw; rethrows the original exception with its stack trace, so the caller
                    // sees the load fail whether or not a form was found to log it.
                    throw;
				}
			}

            /// <summary>
            /// Both name constructors share this method. It sets type 4 and turns mapping off,
            /// which through Field's HasMapping setter also clears every mapping value.
            /// </summary>
            private void Initialize() {
                m_type = 4;
                HasMapping = false;  
            }

            /// <summary>
            /// Only NodeType.ATOMFLD produces a child; any other type returns null and binds
            /// nothing. The new child receives the current seed, and then the seed rises by one.
            /// For example, with m_seed at 3 the child receives 3 and m_seed becomes 4, so the next
            /// child receives 4.
            /// </summary>
            public override IData AddChildNode(int nodeType) {
                Node nd = null;

                switch (nodeType) {
                    case NodeType.ATOMFLD:
						nd = new AtomField(Root.DefaultNameOfAtomField, m_seed++);
                        Data.Node.Bind(this, nd);
                        break;
                    default:
                        break;
                }

                return nd;
			}

            /// <summary>
            /// Writes the element in the shape the XML constructor reads. The order is the identity
            /// values, one locating element chosen by LocatingOption, DataFormat, and then
            /// Sub-Nodes. A LocatingOption value outside the five handled cases writes no locating
            /// element, and on reload that leaves the option unchanged.
            /// </summary>
            public override void WriteAsXML(XmlTextWriter wt) {
                //write tag - ConditionalField
                wt.WriteStartElement("ConditionalField");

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
                        // xml:space="preserve" tells XML readers to keep whitespace, so a keyword
                        // with leading or trailing spaces comes back intact.
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(StartingKeyword));
                        wt.WriteEndElement();

                        wt.WriteStartElement("EndingKeyword");
                        wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                        wt.WriteString(XmlEscaping.Escape(EndingKeyword));
                        wt.WriteEndElement();

                        wt.WriteElementString("Length", LengthWhenKeyword.ToString());
                        // MaxLength is always written, even when it equals Length.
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

                //write tag - DataFormat
                wt.WriteStartElement("DataFormat");
                // DataFormat is written even when no format was ever loaded, so a reload reads its
                // values from here, such as -1 for a format index that was never set.
                wt.WriteElementString("DataType", FieldDataType.ToString());
                wt.WriteElementString("FormatString", FormatStringIndex.ToString());
                wt.WriteEndElement();

                //write tag - Sub-Nodes
                wt.WriteStartElement("Sub-Nodes");
                // Children are written in ChildList index order, each as a Node through its own
                // WriteAsXML.
                for (int i=0; i<ChildList.Count; i++) {
                    ((Node)ChildList.GetByIndex(i)).WriteAsXML(wt);
                }
                wt.WriteEndElement();

                wt.WriteEndElement();
            }

            /// <summary>
            /// The name constructor runs Initialize, and CloneData then copies the shared node
            /// data. The data type and format index are then set directly on the copy's fields.
            /// Each child is cloned and bound to the copy in ChildList order, so the copy owns its
            /// own children rather than sharing them. A child that is not a NormalNode makes the
            /// cast throw.
            /// </summary>
            public override IData Clone() {
                ConditionalField obj = new ConditionalField(Utility.Clone(Name));
                obj.CloneData(this);
                obj.m_dataType = m_dataType;
                obj.m_formatString_index = m_formatString_index;
                for (int i = 0; i < m_childList.Count; i++)
                {
                    NormalNode normalNode = (NormalNode)m_childList.GetByIndex(i);
                    Data.Node.Bind(obj, normalNode.Clone());
                }
                return obj;
			}
		}
	}
}
