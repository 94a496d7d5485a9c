/*
 * Defines a segment that holds fields and moves it between memory and the saved XML layout. The
 * loading constructor reads the element names that WriteAsXML writes, registers the segment in the
 * root's AllNodes table, and builds its field children by element name, binding each one under
 * this segment. AddChildNode creates new fields with the root's default names and numbers them
 * from the m_seed counter, which is saved and restored so numbering continues after a reload.
 * GenerateConversionRule caches its result in Regex, where an enclosing SegmentGroup reads it.
 * Clone copies the segment together with copies of its fields.
 */
namespace FormatDefinition.Data
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;

    /// <summary>
    /// Only field nodes become children here: AddChildNode accepts the three field types, and the
    /// loader builds only field elements.
    /// </summary>
    public class NormalSegment : Segment
    {
        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        public NormalSegment(string name)
            : base(name)
        {
            // m_type marks the node kind as a normal segment; all three constructors set it,
            // including the loading one.
            this.m_type = NodeType.NORMALSEG;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public NormalSegment(string name, int index)
            : base(name, index)
        {
            this.m_type = NodeType.NORMALSEG;
        }

        /// <summary>
        /// load from saved file
        /// </summary>
        /// <param name="e"></param>
        public NormalSegment(Root root, XmlElement e)
        {
            try
            {
                this.m_type = NodeType.NORMALSEG;

                // NodeID is optional in the file; when it is absent, the NodeID the object already
                // has is kept and used as the AllNodes key.
                if (e.SelectSingleNode("NodeID") != null)
                {
                    this.NodeID = e.SelectSingleNode("NodeID").InnerText;
                }

                // Root is assigned first because AllNodes is reached through it; the segment is
                // registered under its NodeID before any further element is parsed.
                this.Root = root;
                this.Root.AllNodes.Add(this.NodeID, this);

                // m_seed restores the next child index that AddChildNode hands out, so fields
                // added after a reload continue the saved numbering. Seed, Index, Name,
                // Description, ReferenceID, IsMandatory and IsRepetitive are required: a missing
                // element makes SelectSingleNode return null so InnerText throws, and non-numeric
                // text makes int.Parse throw; both end in the catch below.
                this.m_seed = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Seed").InnerText));

                this.Index = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Index").InnerText));
                this.Name = XmlEscaping.Unescape(e.SelectSingleNode("Name").InnerText);
                this.Description = XmlEscaping.Unescape(e.SelectSingleNode("Description").InnerText);
                this.ReferenceID = XmlEscaping.Unescape(e.SelectSingleNode("ReferenceID").InnerText);
                this.IsMandatory = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("IsMandatory").InnerText);
                this.IsRepetitive = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("IsRepetitive").InnerText);

                // The locating option is chosen by which LocatingOptionN element exists, tested in
                // the order 0, 2, 3, 4, 5, and the first one found wins. There is no
                // LocatingOption1 branch, matching WriteAsXML, which has no BOTTOMUP case for this
                // class. If none is present, LocatingOption keeps its construction value.
                if (e.SelectSingleNode("LocatingOption0") != null)
                {
                    this.LocatingOption = LocatingOptions.NONE;
                }
                else if (e.SelectSingleNode("LocatingOption2") != null)
                {
                    this.LocatingOption = LocatingOptions.KEYWORD;

                    this.StartingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/StartingKeyword").InnerText);
                    this.EndingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/EndingKeyword").InnerText);
                    this.LengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/Length").InnerText));
                    // MaxLength is optional and falls back to Length: a file with Length 12 and no
                    // MaxLength loads with both values at 12. WriteAsXML always writes MaxLength.
                    if (e.SelectSingleNode("LocatingOption2/MaxLength") != null)
                    {
                        this.MaxLengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/MaxLength").InnerText));
                    }
                    else
                    {
                        this.MaxLengthWhenKeyword = this.LengthWhenKeyword;
                    }
                    // The preceding keyword is stored under the element name PreviousKeyword.
                    this.PrecedingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/PreviousKeyword").InnerText);
                    this.FollowingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/FollowingKeyword").InnerText);
                }
                else if (e.SelectSingleNode("LocatingOption3") != null)
                {
                    this.LocatingOption = LocatingOptions.POSITION;

                    this.Position = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/Position").InnerText));
                    this.LengthWhenPosition = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/Length").InnerText));
                    // Same fallback as the keyword case: without MaxLength, the maximum equals
                    // Length.
                    if (e.SelectSingleNode("LocatingOption3/MaxLength") != null)
                    {
                        this.MaxLengthWhenPosition = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/MaxLength").InnerText));
                    }
                    else
                    {
                        this.MaxLengthWhenPosition = this.LengthWhenPosition;
                    }
                }
                else if (e.SelectSingleNode("LocatingOption4") != null)
                {
                    this.LocatingOption = LocatingOptions.DELIMITER;

                    // UsingRegex is optional; files without it load with DelimiterUsingRegex off.
                    if (e.SelectSingleNode("LocatingOption4/UsingRegex") != null)
                    {
                        this.DelimiterUsingRegex = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("LocatingOption4/UsingRegex").InnerText);
                    }
                    else
                    {
                        this.DelimiterUsingRegex = false;
                    }
                    this.Delimiter = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption4/Delimiter").InnerText);
                    // This Index, inside LocatingOption4, is the splitting index and is separate
                    // from the segment's own Index read above.
                    this.SplittingIndex = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption4/Index").InnerText));
                }
                else if (e.SelectSingleNode("LocatingOption5") != null)
                {
                    this.LocatingOption = LocatingOptions.MANUAL;

                    this.ManualRegex = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption5/ManualRegex").InnerText);
                }

                // Conditions read by the shared loader are appended to whatever the Conditions
                // collection already holds.
                this.Conditions.AddRange(LoadConditionsFromXML(e));

                // A Mappings element marks the segment as mapped, and only the first Mapping/Table
                // is read. The table name is not passed through Unescape, matching WriteAsXML,
                // which writes it without Escape.
                XmlNode mappingNode = e.SelectSingleNode("Mappings");
                if (mappingNode != null)
                {
                    this.HasMapping = true;

                    this.MappingTargetTable = mappingNode.SelectSingleNode("Mapping/Table").InnerText;
                }
                else
                {
                    this.HasMapping = false;
                }

                // Each element under Sub-Nodes is built by its local name and bound to this
                // segment in document order, and each child constructor receives the same root.
                XmlNodeList node = e.SelectNodes("Sub-Nodes/*");
                if (node != null)
                {
                    IEnumerator iterator = node.GetEnumerator();

                    while (iterator.MoveNext())
                    {
                        XmlElement tmpNode1 = (XmlElement)iterator.Current;

                        IData tmpChilNodeData = null;
                        switch (tmpNode1.LocalName)
                        { 
                            // A CalculatedField element is loaded as a TechnicalField.
                            case "CalculatedField":
                                tmpChilNodeData = new TechnicalField(root, tmpNode1);
                                break;
                            case "NormalField":
                                tmpChilNodeData = new NormalField(root, tmpNode1);
                                break;
                            case "ConditionalField":
                                tmpChilNodeData = new ConditionalField(root, tmpNode1);
                                break;

                            default:
                                break;
                        }
                        Node.Bind(this, tmpChilNodeData);
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged to the form of the current thread and rethrown, so the load
                // fails instead of using a partly loaded segment.
                var wnd = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                // The as cast yields null when the entry is not a FormFDT, and the
                // null-conditional call then skips logging; throw rethrows the original exception
                // with its stack trace.
                wnd?.FDLogger.Write("Loading normal segment '" + this.m_name + "' failed.\r\n" + exc.ToString(), TraceLevel.Error);
                throw;
            }
        }
        #endregion Construction

        #region Functions
        /// <summary>
        /// Creates a child field of the given type and binds it to this segment.
        /// </summary>
        public override IData AddChildNode(int nodeType)
        {
            // After showing an error, a type other than the three field types returns null and
            // binds nothing.
            Node tmpNode = null;
            switch (nodeType)
            {
                case NodeType.NORMALFLD:
                    // m_seed++ gives the new child the current seed and then advances it: with
                    // m_seed at 4, the field gets index 4 and the next child gets 5.
                    tmpNode = new NormalField(this.Root.DefaultNameOfNormalField, this.m_seed++);
                    Node.Bind(this, tmpNode);
                    break;
                case NodeType.CONFLD:
                    tmpNode = new ConditionalField(this.Root.DefaultNameOfConditionalField, this.m_seed++);
                    Node.Bind(this, tmpNode);
                    break;
                case NodeType.TECHFLD:
                    tmpNode = new TechnicalField(this.Root.DefaultNameOfTechnicalField, this.m_seed++);
                    Node.Bind(this, tmpNode);
                    break;

                default:
                    ExceptionHelper.PopupErrorMessage("unpermitted node");
                    break;
            }

            return tmpNode;
        }

        /// <summary>
        /// Writes the NormalSegment element in the layout the loading constructor reads: the common
        /// properties, one LocatingOptionN element, the conditions, an optional Mappings element,
        /// then Sub-Nodes. Text values pass through Escape here and Unescape on load, so the two
        /// must stay a matched pair.
        /// </summary>
        public override void WriteAsXML(System.Xml.XmlTextWriter wt)
        {
            wt.WriteStartElement("NormalSegment");
            wt.WriteElementString("NodeID", this.NodeID);
            wt.WriteElementString("Seed", this.Seed.ToString());

            wt.WriteElementString("Index", this.Index.ToString());
            wt.WriteElementString("Name", XmlEscaping.Escape(this.Name));
            wt.WriteElementString("Description", XmlEscaping.Escape(this.Description));
            wt.WriteElementString("ReferenceID", XmlEscaping.Escape(this.ReferenceID));
            wt.WriteElementString("IsMandatory", XmlEscaping.ChangeBoolToXmlBool(this.IsMandatory));
            wt.WriteElementString("IsRepetitive", XmlEscaping.ChangeBoolToXmlBool(this.IsRepetitive));

            // Exactly one LocatingOption element is written, numbered as the loader expects: 0
            // NONE, 2 KEYWORD, 3 POSITION, 4 DELIMITER, 5 MANUAL. Any other option writes none,
            // and on reload the option then keeps its construction value.
            switch (this.LocatingOption)
            {
                case LocatingOptions.NONE:
                    // LocatingOption0 carries no data; the loader only checks that it exists.
                    wt.WriteElementString("LocatingOption0", "");
                    break;
                case LocatingOptions.KEYWORD:
                    wt.WriteStartElement("LocatingOption2");

                    wt.WriteStartElement("StartingKeyword");
                    // xml:space="preserve" marks the keyword text as significant whitespace, so a
                    // keyword made only of spaces is kept when the document is read back.
                    wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    wt.WriteString(XmlEscaping.Escape(this.StartingKeyword));
                    wt.WriteEndElement();

                    wt.WriteStartElement("EndingKeyword");
                    wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    wt.WriteString(XmlEscaping.Escape(this.EndingKeyword));
                    wt.WriteEndElement();

                    wt.WriteElementString("Length", this.LengthWhenKeyword.ToString());
                    wt.WriteElementString("MaxLength", this.MaxLengthWhenKeyword.ToString());

                    wt.WriteStartElement("PreviousKeyword");
                    wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    wt.WriteString(XmlEscaping.Escape(this.PrecedingKeyword));
                    wt.WriteEndElement();

                    wt.WriteStartElement("FollowingKeyword");
                    wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    wt.WriteString(XmlEscaping.Escape(this.FollowingKeyword));
                    wt.WriteEndElement();

                    wt.WriteEndElement();
                    break;
                case LocatingOptions.POSITION:
                    wt.WriteStartElement("LocatingOption3");
                    wt.WriteElementString("Position", this.Position.ToString());
                    wt.WriteElementString("Length", this.LengthWhenPosition.ToString());
                    wt.WriteElementString("MaxLength", this.MaxLengthWhenPosition.ToString());
                    wt.WriteEndElement();
                    break;
                case LocatingOptions.DELIMITER:
                    wt.WriteStartElement("LocatingOption4");
                    wt.WriteElementString("UsingRegex", XmlEscaping.ChangeBoolToXmlBool(this.DelimiterUsingRegex));

                    wt.WriteStartElement("Delimiter");
                    wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    wt.WriteString(XmlEscaping.Escape(this.Delimiter));
                    wt.WriteEndElement();

                    wt.WriteElementString("Index", this.SplittingIndex.ToString());
                    wt.WriteEndElement();
                    break;
                case LocatingOptions.MANUAL:
                    wt.WriteStartElement("LocatingOption5");

                    wt.WriteStartElement("ManualRegex");
                    wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    wt.WriteString(XmlEscaping.Escape(this.ManualRegex));
                    wt.WriteEndElement();

                    wt.WriteEndElement();
                    break;
            }

            // Conditions are written by the shared routine that pairs with LoadConditionsFromXML
            // in the loader.
            WriteConditionsAsXML(wt);

            if (this.HasMapping)
            {
                wt.WriteStartElement("Mappings");
                wt.WriteStartElement("Mapping");
                wt.WriteElementString("Table", this.MappingTargetTable);
                wt.WriteEndElement();
                wt.WriteEndElement();
            }

            // Sub-Nodes is written even when there are no children. Children are written in
            // ChildList index order, each as its own element, whose name the loader's switch
            // dispatches on.
            wt.WriteStartElement("Sub-Nodes");
            for (int i = 0; i < this.ChildList.Count; i++)
            {
                ((Node)this.ChildList.GetByIndex(i)).WriteAsXML(wt);
            }
            wt.WriteEndElement();

            wt.WriteEndElement();
        }

        /// <summary>
        /// The base rule is cached in Regex before it is returned.
        /// SegmentGroup.GenerateConversionRule reads a child's Regex field rather than calling this
        /// method, so that field holds the result of the most recent call.
        /// </summary>
        public override string GenerateConversionRule()
        {
            this.Regex = base.GenerateConversionRule();

            return this.Regex;
        }

        /// <summary>
        /// Copies the name into a new segment, takes the shared node data through CloneData, copies
        /// the repetition flag, and binds a clone of each child in index order, so the copy has its
        /// own field nodes.
        /// </summary>
        public override IData Clone()
        {
            NormalSegment node = new NormalSegment(Utility.Clone(this.Name));
            node.CloneData(this);

            node.m_isRepetitive = this.m_isRepetitive;

            for (int i = 0; i < this.m_childList.Count; i++)
            {
                //clone child normal nodes
                NormalNode childNode = (NormalNode)m_childList.GetByIndex(i);
                Node.Bind(node, childNode.Clone());
            }

            return node;
        }
        #endregion Functions
    }
}
