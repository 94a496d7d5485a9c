/*
 * Loads, saves and copies a field of node type 6 that holds a referred node ID and a calculation
 * type instead of locating and data format settings. The XML constructor reads a CalculatedField
 * element: its identity values, the CalculationMethod pair, validation conditions and optional
 * mapping. It also registers the node in the root's AllNodes under its NodeID. WriteAsXML writes
 * the same element back and translates the calculation type to and from its text name. The node
 * takes no children, and WriteConversionRule reports success without writing anything.
 */
using System;
using System.Xml;
using FormatDefinition;


namespace FormatDefinition {
    namespace Data {
        public class TechnicalField : Field {
            /// <summary>
            /// These public fields back ReferredNodeID and CalculationType. The name constructors
            /// start them at an empty ID and 4.
            /// </summary>
            public string m_referredNodeID;
            public int m_calcType;

            public TechnicalField(string name)
                : base(name) {
                m_type = 6;
                m_referredNodeID = "";
                m_calcType = 4;
            }

            public TechnicalField(string name, int index)
                : base(name, index) {
                m_type = 6;
                m_referredNodeID = "";
                m_calcType = 4;
            }

            /// <summary>
            /// No IsMandatory, locating or DataFormat element is read here, so those keep the
            /// values from Field's Initial, such as data type 0 and format index -1. WriteAsXML
            /// does not write them either.
            /// </summary>
            public TechnicalField(Root root, XmlElement e) {
                try {
                    // Step 1: Set the type
                    m_type = 6;

                    // Step 2: Set the node ID
                    if (e.SelectSingleNode("NodeID") != null) {
                        NodeID = e.SelectSingleNode("NodeID").InnerText;
                    }

                    // Step 3: bind this node to the root node, every node must be bound to the definition to which it belongs
                    this.Root = root;
                    // Registration uses NodeID as its key, so the node ID has to be set before
                    // this line.
                    this.Root.AllNodes.Add(NodeID, this);

                    // Step 4: get the seed and index of this field from xml file
                    m_seed = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Seed").InnerText));
                    Index = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Index").InnerText));

                    // Step 5: get the name of this field from xml file
                    Name = XmlEscaping.Unescape(e.SelectSingleNode("Name").InnerText);

                    // Step 6: get the description of this field from xml file
                    Description = XmlEscaping.Unescape(e.SelectSingleNode("Description").InnerText);

                    // Step 7: get the reference ID of this field from xml file
                    ReferenceID = XmlEscaping.Unescape(e.SelectSingleNode("ReferenceID").InnerText);

                    // Step 8: get the reference to the field/group to be handled from xml file
                    if (e.SelectSingleNode("CalculationMethod") != null) {
                        ReferredNodeID = e.SelectSingleNode("CalculationMethod/ReferenceID").InnerText;
                        // The text decides the type: SumOfValue gives SUM, NumberOfOccurrence
                        // gives OCCURRENCE and SumOfAbsValue gives ABS_SUM. Any other text,
                        // including the Undefined that WriteAsXML emits, gives NONE. A
                        // CalculationMethod element that lacks ReferenceID or CalculationType
                        // makes InnerText throw.
                        switch (e.SelectSingleNode("CalculationMethod/CalculationType").InnerText) {
                            case "SumOfValue":
                                CalculationType = Data.CalculationType.SUM;
                                break;
                            case "NumberOfOccurrence":
                                CalculationType = Data.CalculationType.OCCURRENCE;
                                break;
                            case "SumOfAbsValue":
                                CalculationType = Data.CalculationType.ABS_SUM;
                                break;
                            default:
                                CalculationType = Data.CalculationType.NONE;
                                break;
                        }
                    }
                    else {
                        // Without a CalculationMethod element, the field has an empty referred
                        // node and calculation type NONE.
                        ReferredNodeID = "";
                        CalculationType = Data.CalculationType.NONE;
                    }

                    // Step 9: get the validation conditions of this field
                    Conditions.AddRange(LoadConditionsFromXML(e));

                    // Step 10: get the mapping information of this field
                    XmlNode mapping = e.SelectSingleNode("Mappings");
                    if (mapping != null) {
                        // Mapping is loaded the same way as in NormalField. HasMapping goes true
                        // before the raw, unescaped values are read, and the constant value is
                        // assigned only after MappingUseConstant is true.
                        HasMapping = true;

                        MappingTargetTable = mapping.SelectSingleNode("Mapping/Table").InnerText;
                        MappingTargetField = mapping.SelectSingleNode("Mapping/Field").InnerText;
                        MappingTargetOffset = int.Parse(mapping.SelectSingleNode("Mapping/Offset").InnerText);

                        XmlNode constant = mapping.SelectSingleNode("Mapping/UseConstant");
                        if (constant != null) {
                            MappingUseConstant = true;
                            MappingConstantValue = constant.SelectSingleNode("Value").InnerText;
                        }
                        else {
                            MappingUseConstant = false;
                        }
                        MappingMethod = mapping.SelectSingleNode("Mapping/Method/Argument/Value").InnerText;
                    }
                    else {
                        HasMapping = false;
                    }
                }
                catch (Exception ex) {
                    // On failure, the error is logged through the form registered under the
                    // current thread's name, and then the original exception is rethrown.
                    FormFDT obj = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
                    if (obj != null)
                    {
                        obj.FDLogger.Write("Loading Calculated Field '" + m_name + "' failed.\r\n" + ex.ToString(), System.Diagnostics.TraceLevel.Error);
                    }
                    throw;
				}
			}

            public override IData AddChildNode(int nodeType) {
                // Calculated Fields can not have Child Nodes!!!
                return null;
			}

            /// <summary>
            /// The element is named CalculatedField. CalculationMethod is always written, even when
            /// ReferredNodeID is empty.
            /// </summary>
            public override void WriteAsXML(XmlTextWriter wt) {
                wt.WriteStartElement("CalculatedField");

                wt.WriteElementString("NodeID", NodeID);
                wt.WriteElementString("Seed", Seed.ToString());
                wt.WriteElementString("Index", Index.ToString());
                wt.WriteElementString("Name", XmlEscaping.Escape(Name));
                wt.WriteElementString("Description", XmlEscaping.Escape(Description));
                wt.WriteElementString("ReferenceID", XmlEscaping.Escape(ReferenceID));

                wt.WriteStartElement("CalculationMethod");
                wt.WriteElementString("ReferenceID", ReferredNodeID.ToString());

                // Any type other than SUM, OCCURRENCE and ABS_SUM, NONE included, is written as
                // Undefined. On reload that text becomes NONE, so a value outside those three
                // comes back as NONE.
                switch (CalculationType) {
                    case Data.CalculationType.SUM:
                        wt.WriteElementString("CalculationType", "SumOfValue");
                        break;
                    case Data.CalculationType.OCCURRENCE:
                        wt.WriteElementString("CalculationType", "NumberOfOccurrence");
                        break;
                    case Data.CalculationType.ABS_SUM:
                        wt.WriteElementString("CalculationType", "SumOfAbsValue");
                        break;
                    default:
                        wt.WriteElementString("CalculationType", "Undefined");
                        break;
                }
                wt.WriteEndElement();

                //write the validation conditions of this nodes in xml
                WriteConditionsAsXML(wt);

                // Mappings is written only when HasMapping is true, in the layout the constructor
                // reads.
                if (HasMapping) {
                    wt.WriteStartElement("Mappings");
                    wt.WriteStartElement("Mapping");
                    wt.WriteElementString("Table", MappingTargetTable);
                    wt.WriteElementString("Field", MappingTargetField);
                    wt.WriteElementString("Offset", MappingTargetOffset.ToString());
                    if (MappingUseConstant) {
                        wt.WriteStartElement("UseConstant");
                        wt.WriteElementString("Type", "String");
                        wt.WriteStartElement("Value");
                        wt.WriteAttributeString("xml:space", "preserve");
                        wt.WriteString(MappingConstantValue);
                        wt.WriteEndElement();
                        wt.WriteEndElement();
                    }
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
			/// Returns true without touching the element.
			/// </summary>
			public override bool WriteConversionRule(XmlElement e)
			{
				return true;
            }

            /// <summary>
            /// The shared node data is copied, then the referred node and the calculation type.
            /// </summary>
            public override IData Clone() {
                // The name constructor first sets an empty referred ID and type 4. Both are then
                // overwritten with the source's values.
                TechnicalField e = new TechnicalField(Utility.Clone(Name));
                e.CloneData(this);
                e.ReferredNodeID = ReferredNodeID;
                e.CalculationType = CalculationType;
				return e;
			}

			public string ReferredNodeID
			{
				get
				{
					return m_referredNodeID;
				}
				set
				{
					m_referredNodeID = value;
				}
			}

			public int CalculationType
			{
				get
				{
					return m_calcType;
				}
				set
				{
					m_calcType = value;
				}
			}
		}
	}
}
