/*
 * Defines a grouping node whose children are segments or nested groups, with the same XML round
 * trip as NormalSegment plus a bottom-up locating option. Loading recurses: a SegmentGroup element
 * inside Sub-Nodes is built by this same constructor, so a whole tree is read depth-first, and
 * each group and segment enters the root's AllNodes table as it is built. For bottom-up groups,
 * GenerateConversionRule joins the cached Regex of each child into one pattern, either in sequence
 * or as alternatives, and applies each child's mandatory and repetitive flags. Both property
 * setters keep the two child-order flags opposite.
 */
namespace FormatDefinition.Data
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;

    public class SegmentGroup : Segment
    {
        #region Members
        /// <summary>
        /// Whether the children form alternatives joined by | in the bottom-up pattern; the
        /// property setters keep it opposite to m_isChildrenSequential.
        /// </summary>
        private bool m_isChildrenAlternative;
        /// <summary>
        /// Whether the children match one after another; saved and loaded as ChildNodesSequential.
        /// </summary>
        private bool m_isChildrenSequential;
        #endregion Members

        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        public SegmentGroup(string name)
            : base(name)
        {
            // A new group starts as sequential and bottom-up, so its pattern is built from its
            // children until another locating option is chosen.
            this.m_isChildrenAlternative = false;
            this.m_isChildrenSequential = true;

            this.LocatingOption = LocatingOptions.BOTTOMUP;
            this.m_type = NodeType.SEGGROUP;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SegmentGroup(string name, int index)
            : base(name, index)
        {
            this.m_isChildrenAlternative = false;
            this.m_isChildrenSequential = true;

            this.LocatingOption = LocatingOptions.BOTTOMUP;
            this.m_type = NodeType.SEGGROUP;
        }

        /// <summary>
        /// load from saved file
        /// </summary>
        /// <param name="root"></param>
        /// <param name="e"></param>
        public SegmentGroup(Root root, XmlElement e)
        {
            try
            {
                this.m_type = NodeType.SEGGROUP;
                // NodeID is optional; when it is absent, the existing NodeID is used as the
                // AllNodes key.
                if (e.SelectSingleNode("NodeID") != null)
                {
                    this.NodeID = e.SelectSingleNode("NodeID").InnerText;
                }

                // Root is set before registration because AllNodes is reached through it.
                this.Root = root;
                this.Root.AllNodes.Add(this.NodeID, this);

                // m_seed restores the next index that AddChildNode hands to a new child. As in
                // NormalSegment, the following elements are required, and a missing one or a bad
                // number throws into the catch below.
                this.m_seed = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Seed").InnerText));

                this.Index = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Index").InnerText));
                this.Name = XmlEscaping.Unescape(e.SelectSingleNode("Name").InnerText);
                this.Description = XmlEscaping.Unescape(e.SelectSingleNode("Description").InnerText);
                this.ReferenceID = XmlEscaping.Unescape(e.SelectSingleNode("ReferenceID").InnerText);
                this.IsMandatory = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("IsMandatory").InnerText);
                this.IsRepetitive = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("IsRepetitive").InnerText);

                // Tested in the order 0 to 5, and the first element found wins; unlike
                // NormalSegment, groups accept LocatingOption1 for bottom-up locating. If none is
                // present, LocatingOption keeps its construction value.
                if (e.SelectSingleNode("LocatingOption0") != null)
                {
                    this.LocatingOption = LocatingOptions.NONE;
                }
                else if (e.SelectSingleNode("LocatingOption1") != null)
                {
                    // Only this branch reads the child-order flags, and ChildrenAlternative ends
                    // up as the opposite of ChildNodesSequential. Under other options the flags
                    // keep their field defaults, and GenerateConversionRule reads them only for
                    // BOTTOMUP.
                    this.LocatingOption = LocatingOptions.BOTTOMUP;
                    this.ChildrenSequential = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("LocatingOption1/ChildNodesSequential").InnerText);
                    this.ChildrenAlternative = !this.ChildrenSequential;
                }
                else if (e.SelectSingleNode("LocatingOption2") != null)
                {
                    this.LocatingOption = LocatingOptions.KEYWORD;

                    this.StartingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/StartingKeyword").InnerText);
                    this.EndingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/EndingKeyword").InnerText);
                    this.LengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/Length").InnerText));
                    // MaxLength is optional and falls back to Length, as in NormalSegment.
                    if (e.SelectSingleNode("LocatingOption2/MaxLength") != null)
                    {
                        this.MaxLengthWhenKeyword = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/MaxLength").InnerText));
                    }
                    else
                    {
                        this.MaxLengthWhenKeyword = this.LengthWhenKeyword;
                    }
                    this.PrecedingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/PreviousKeyword").InnerText);
                    this.FollowingKeyword = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption2/FollowingKeyword").InnerText);
                }
                else if (e.SelectSingleNode("LocatingOption3") != null)
                {
                    this.LocatingOption = LocatingOptions.POSITION;

                    this.Position = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/Position").InnerText));
                    this.LengthWhenPosition = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption3/Length").InnerText));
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

                    // UsingRegex is optional and defaults to false.
                    if (e.SelectSingleNode("LocatingOption4/UsingRegex") != null)
                    {
                        this.DelimiterUsingRegex = XmlEscaping.ChangeXmlBoolToBool(e.SelectSingleNode("LocatingOption4/UsingRegex").InnerText);
                    }
                    else
                    {
                        this.DelimiterUsingRegex = false;
                    }
                    this.Delimiter = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption4/Delimiter").InnerText);
                    this.SplittingIndex = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption4/Index").InnerText));
                }
                else if (e.SelectSingleNode("LocatingOption5") != null)
                {
                    this.LocatingOption = LocatingOptions.MANUAL;

                    this.ManualRegex = XmlEscaping.Unescape(e.SelectSingleNode("LocatingOption5/ManualRegex").InnerText);
                }

                this.Conditions.AddRange(LoadConditionsFromXML(e));

                // Only the first Mapping/Table is read, as raw text without Unescape, matching the
                // write side, which does not escape it.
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

                // Children load recursively: a nested SegmentGroup element runs this constructor
                // again before the next sibling is read, and a NormalSegment element loads its own
                // fields, so the tree is built depth-first in document order.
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
                            case "SegmentGroup":
                                tmpChilNodeData = new SegmentGroup(root, tmpNode1);
                                break;
                            case "NormalSegment":
                                tmpChilNodeData = new NormalSegment(root, tmpNode1);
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
                // Load errors are logged to the form registered under the current thread's name and
                // rethrown, so the load fails instead of using a partly read group.
                var wnd = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                // Each level's catch logs before it rethrows, so a failure deep in the tree gives
                // one log entry for the failing node and one more for each enclosing group.
                wnd?.FDLogger.Write("Loading segment group '" + this.m_name + "' failed.\r\n" + exc.ToString(), TraceLevel.Error);
                throw;
            }
        }
        #endregion Construction

        #region Functions
        /// <summary>
        /// Creates a child node of the given type and binds it to this node.
        /// </summary>
        public override IData AddChildNode(int nodeType)
        {
            // Only segment types are allowed. m_seed++ gives the child the current seed and
            // advances it, so a seed of 2 yields index 2 and leaves 3. Other types show an error,
            // return null and bind nothing.
            Node tmpNode = null;
            switch (nodeType)
            {
                case NodeType.NORMALSEG:
                    tmpNode = new NormalSegment(this.Root.DefaultNameOfNormalSegment, this.m_seed++);
                    Node.Bind(this, tmpNode);
                    break;
                case NodeType.SEGGROUP:
                    tmpNode = new SegmentGroup(this.Root.DefaultNameOfSegmentGroup, this.m_seed++);
                    Node.Bind(this, tmpNode);
                    break;

                default:
                    ExceptionHelper.PopupErrorMessage("unpermitted node");
                    break;
            }

            return tmpNode;
        }

        /// <summary>
        /// Same layout as NormalSegment.WriteAsXML, plus a LocatingOption1 element for BOTTOMUP.
        /// </summary>
        public override void WriteAsXML(System.Xml.XmlTextWriter wt)
        {
            wt.WriteStartElement("SegmentGroup");
            wt.WriteElementString("NodeID", this.NodeID);
            wt.WriteElementString("Seed", this.Seed.ToString());

            wt.WriteElementString("Index", this.Index.ToString());
            wt.WriteElementString("Name", XmlEscaping.Escape(this.Name));
            wt.WriteElementString("Description", XmlEscaping.Escape(this.Description));
            wt.WriteElementString("ReferenceID", XmlEscaping.Escape(this.ReferenceID));
            wt.WriteElementString("IsMandatory", XmlEscaping.ChangeBoolToXmlBool(this.IsMandatory));
            wt.WriteElementString("IsRepetitive", XmlEscaping.ChangeBoolToXmlBool(this.IsRepetitive));

            switch (this.LocatingOption)
            {
                case LocatingOptions.NONE:
                    wt.WriteElementString("LocatingOption0", "");
                    break;
                // Only the sequential flag is written; the loader restores ChildrenAlternative as
                // its opposite.
                case LocatingOptions.BOTTOMUP:
                    wt.WriteStartElement("LocatingOption1");
                    wt.WriteElementString("ChildNodesSequential", XmlEscaping.ChangeBoolToXmlBool(this.ChildrenSequential));
                    wt.WriteEndElement();
                    break;
                case LocatingOptions.KEYWORD:
                    wt.WriteStartElement("LocatingOption2");

                    wt.WriteStartElement("StartingKeyword");
                    // Marks the keyword text as significant whitespace so a keyword made only of
                    // spaces survives reloading.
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

            // Written by the shared routine that pairs with LoadConditionsFromXML.
            WriteConditionsAsXML(wt);

            if (this.HasMapping)
            {
                wt.WriteStartElement("Mappings");
                wt.WriteStartElement("Mapping");
                wt.WriteElementString("Table", this.MappingTargetTable);
                wt.WriteEndElement();
                wt.WriteEndElement();
            }

            // Children are written in ChildList index order; a nested group writes its whole
            // subtree inside its own element.
            wt.WriteStartElement("Sub-Nodes");
            for (int i = 0; i < this.ChildList.Count; i++)
            {
                ((Node)this.ChildList.GetByIndex(i)).WriteAsXML(wt);
            }
            wt.WriteEndElement();

            wt.WriteEndElement();
        }

        /// <summary>
        /// Starts from the base rule P and, for BOTTOMUP groups only, appends each child's cached
        /// Regex in ChildList order, then wraps the result in parentheses. The children's Regex
        /// fields are read, not regenerated, so each child's GenerateConversionRule must run first.
        /// Example, sequential and without lines: child A, mandatory with Regex a, and child B,
        /// optional and repetitive with Regex b, give (Pa(b*)).
        /// </summary>
        public override string GenerateConversionRule()
        {
            this.Regex = base.GenerateConversionRule();

            if (this.LocatingOption == LocatingOptions.BOTTOMUP)
            {
                for (int i = 0; i < this.ChildList.Count; i++)
                {
                    // The loader and AddChildNode create only NormalSegment and SegmentGroup
                    // children, and both derive from Segment.
                    Segment cnode = this.ChildList.GetByIndex(i) as Segment;

                    // In alternative groups a | goes before every child except the first: with
                    // base P and non-repetitive children a and b, the result is (Pa|b).
                    if (i > 0 && this.ChildrenAlternative)
                    {
                        this.Regex += @"|";
                    }

                    string regexWithFinalLineFeed = cnode.Regex;

                    // With FileWithLines set and a LineFeed given, each child pattern R becomes
                    // (R(LF)?), where LF is inserted as regex text; the ? also lets the last line
                    // match when it has no trailing line feed.
                    if (this.Root.FileWithLines && this.Root.LineFeed != null)
                    {
                        //Each line of the file must end with a line feed.
                        regexWithFinalLineFeed = "(" + regexWithFinalLineFeed + @"(" + this.Root.LineFeed + @")?)";
                    }

                    // Alternatives are always emitted as required, whatever IsMandatory says, and
                    // so are mandatory children of sequential groups. Repetitive ones get + for
                    // one or more, so a repetitive child b adds (b+); others are appended once,
                    // unwrapped.
                    if (cnode.IsMandatory || this.ChildrenAlternative)
                    {
                        if (cnode.IsRepetitive)
                        {
                            this.Regex = this.Regex + "(" + regexWithFinalLineFeed + @"+)";
                        }
                        else
                        {
                            this.Regex += regexWithFinalLineFeed;
                        }
                    }
                    else
                    {

                        // Optional children of sequential groups: repetitive ones add (R*) for
                        // zero or more, others add (R?) for zero or one.
                        if (cnode.IsRepetitive)
                        {
                            this.Regex = this.Regex + "(" + regexWithFinalLineFeed + @"*)";
                        }
                        else
                        {
                            this.Regex = this.Regex + "(" + regexWithFinalLineFeed + @"?)";
                        }
                    }
                    
                }
            }

            // The outer parentheses keep an alternation inside this group contained when a parent
            // appends this pattern next to others.
            this.Regex = "(" + this.Regex + ")";

            return this.Regex;
        }

        /// <summary>
        /// The child-order flags are copied through the fields, so both are taken as they stand.
        /// Each child is cloned in index order, so nested groups clone recursively.
        /// </summary>
        public override IData Clone()
        {
            SegmentGroup node = new SegmentGroup(Utility.Clone(this.Name));
            node.CloneData(this);

            node.m_isRepetitive = this.m_isRepetitive;
            node.m_isChildrenAlternative = this.m_isChildrenAlternative;
            node.m_isChildrenSequential = this.m_isChildrenSequential;

            for (int i = 0; i < this.m_childList.Count; i++)
            {
                //clone child normal nodes
                NormalNode childNode = (NormalNode)m_childList.GetByIndex(i);
                Node.Bind(node, childNode.Clone());
            }

            return node;
        }
        #endregion Functions

        #region Properties
        /// <summary>
        /// Setting either property sets the other to the opposite, so after any setter call exactly
        /// one of the two is true.
        /// </summary>
        public bool ChildrenAlternative
        {
            get
            {
                return this.m_isChildrenAlternative;
            }
            set
            {
                this.m_isChildrenAlternative = value;
                this.m_isChildrenSequential = !value;
            }
        }

        public bool ChildrenSequential
        {
            get
            {
                return this.m_isChildrenSequential;
            }
            set
            {
                this.m_isChildrenSequential = value;

                this.m_isChildrenAlternative = !value;
            }
        }
        #endregion Properties
    }
}
