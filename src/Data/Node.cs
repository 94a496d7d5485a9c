using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using FormatDefinition.Data.Mapping;

namespace FormatDefinition.Data
{
	/// <summary>
	/// Base of the format tree. Children live in a SortedList keyed by Index, so sibling order
	/// follows Index and two children can never share one Index.
	/// </summary>
	public abstract class Node:IData
	{
		protected string m_id;
		protected string m_name;
		protected int m_index;
		protected int m_seed;
		protected string m_desc;
		protected IData m_parent;
		protected SortedList m_childList;
		protected string m_regex;
		protected int m_type;
		protected FormatDefinition.Data.Root m_root;
		public abstract IData AddChildNode(int nodeType);
		public abstract IData Clone();


		//Constructor
		public Node()
		{
			Initial();
		}

		public Node(string name)
		{
			Initial();
			m_name=name;
		}

		public Node(string name, string desc)
		{
			Initial();
			m_name=name;
			m_desc=desc;
		}

		public Node(string name, int index)
		{
			Initial();
			m_name=name;
			m_index=index;
		}

		public Node(string name, int index, int seed, string desc)
		{
			Initial();
			m_name=name;
			m_index=index;
			m_seed=seed;
			m_desc=desc;

		}
		/// <summary>
		/// This path skips Initial, so the child list, seed, name, description and regex stay unset
		/// here, and the ID is not upper-cased as in the other constructors.
		/// </summary>
		public Node(System.Xml.XmlElement e)
		{
			m_id= "N-" + System.Guid.NewGuid().ToString();
		}


		private void Initial()
		{
			// IDs take the form "N-" plus an upper-case GUID; Root.AllNodes and ReferredNodes are
			// keyed by this string.
			m_id = "N-" + System.Guid.NewGuid().ToString().ToUpper();
			m_parent=null;
			m_childList=new SortedList();
			m_desc="";
			m_name="";
			m_index=-1;
			// Seed starts at 1 and is the next free Index handed out by AppendChildNode.
			m_seed=1;
			m_regex="";

		}

		public abstract void WriteAsXML(System.Xml.XmlTextWriter wt);




		/// <summary>
		/// The child is cast to NormalNode, so only NormalNode children can be removed. Clearing
		/// ReferenceID first drops its entry from Root.ReferredNodes while Root is still set,
		/// because Unbind clears Root.
		/// </summary>
		public void RemoveChildNode(int index, bool cascadeDelete)
		{
			if (m_childList.ContainsKey(index))
			{
				NormalNode n = (NormalNode) m_childList[index];
				n.ReferenceID = "";//Removed the node from the ReferTo list
				if (cascadeDelete)
				{
					// Keys are copied first because each recursive removal changes the child's
					// list, and enumerating a SortedList while it changes throws.
					ArrayList al = new ArrayList();
					foreach (int i in n.ChildList.Keys)
					{
						al.Add(i);
					}
					foreach (int i in al)
					{
						n.RemoveChildNode(i, true);
					}
				}
				Node.Unbind(this, n);

			}
		}


		/// <summary>
		/// If the Index is taken, the occupant is pushed to index+1 first, recursively, so a run of
		/// taken slots shifts up by one. Example: children at 2 and 3, inserting at 2 moves 3 to 4,
		/// then 2 to 3, then places the new node at 2.
		/// </summary>
		public void InsertChildNode(IData node, int index)
		{
			if (ChildList.Contains(index))
			{
				//move back the child at this location
				IData i_node=(IData)m_childList[index];
				InsertChildNode(i_node, index+1);

			}
			// Seed is raised past the highest used Index so a later append cannot land on an
			// occupied key.
			if (m_seed<index+1)
			{
				m_seed=index+1;
			}
			// Unbind clears Root, so Bind takes the root from this parent again.
			Unbind(node.Parent, node);
			node.Index=index;
			Bind(this, node);
		}



		public void AppendChildNode(IData node)
		{
			// Seed only grows, so gaps left by removals are never reused.
			node.Index=m_seed++;
			Bind(this, node);
		}


		//***************************************
		//Static member functions
		//***************************************


		public static Root CreateNewFormatTree()
		{
			return (new FormatDefinition.Data.Root(TreeType.BKST));
		}


		/// <summary>
		/// Builds "/rootID/.../thisID" from the root down, using node IDs rather than names.
		/// </summary>
		public string GetFullPath()
		{
			string result="/"+m_id;
			IData parent = m_parent;
			while (parent!=null)
			{
				result="/"+parent.NodeID+result;
				parent=parent.Parent;
			}
			return result;
		}

		/// <summary>
		/// Lookup is scoped to the form registered under the current thread's name; on a thread
		/// without a registered form this returns null.
		/// </summary>
		public static IData GetByNodeID(string id)
		{
			if (id==null)
				return null;

			IData result = null;
			FormFDT main = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
			if (main != null)
			{
				result = (IData) main.FormatRoot.AllNodes[id];
			}
			return result;


		}

		/// <summary>
		/// Scans every entry, so if several nodes refer to the same value the last one enumerated
		/// wins. When none match, nodeid stays null and null is returned.
		/// </summary>
		public static IData GetByReference(string refer_id)
		{
			string nodeid = null;
			FormFDT main = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
			if (main != null)
			{
				IEnumerator ie = main.FormatRoot.ReferredNodes.GetEnumerator();
				while (ie.MoveNext())
				{
					DictionaryEntry de = (DictionaryEntry) ie.Current;
					if (de.Value.ToString().Equals(refer_id))
					{
						nodeid = de.Key.ToString();
					}
				}

				return GetByNodeID(nodeid);
			}
			
			return null;
			
		}
		//NodeID Accessor and Mutator
		public string NodeID
		{
			set
			{
				m_id=value;
			}
			get
			{
				return m_id;
			}
		}

		//Name  Accessor and Mutator
		public string Name
		{
			set
			{
				m_name=value;
			}
			get
			{
				return m_name;
			}
		}


		//Index  Accessor and Mutator
		public int Index
		{
			set
			{
				m_index=value;
			}
			get
			{
				return m_index;
			}
		}


		public int Seed
		{
			get
			{
				return m_seed;
			}
		}


		//Description  Accessor and Mutator
		public string Description
		{
			set
			{
				m_desc=value;
			}
			get
			{
				return m_desc;
			}
		}


		//Parent  Accessor and Mutator
		public IData Parent
		{
			set
			{
				m_parent=value;
			}
			get
			{
				return m_parent;
			}
		}


		//ChildList  Accessor and Mutator
		public System.Collections.SortedList ChildList
		{
			set
			{
				m_childList=value;
			}
			get
			{
				return m_childList;
			}
		}


		//Root  Accessor and Mutator
		public Root Root
		{
			set
			{
				m_root=value;
			}
			get
			{
				return m_root;
			}
		}


		//Regex  Accessor and Mutator
		public string Regex
		{

			set
			{
				m_regex=value;
			}
			get
			{
				return m_regex;
			}
		}


		//DataType  Accessor and Mutator
		public int DataType
		{

			get
			{
				return m_type;
			}
		}

		public virtual void Dispose()
		{
			m_childList.Clear();
			m_childList = null;
			m_desc = null;
			m_name = null;
			m_parent = null;
			m_regex = null;
			
		}

		/// <summary>
		/// Adds child under parent at child.Index, registers it in Root.AllNodes, then fills in
		/// default locating settings. An Index already present in the list leaves the tree
		/// unchanged.
		/// </summary>
		protected static void Bind(IData parent, IData child)
		{
			if (parent == null)
			{   // only FormatRoot should be passed in as null!!
				child.Parent = parent;
				return;
			}
			try
			{
				if (parent.ChildList.Contains(child.Index))
				{
					return;
				}

				parent.ChildList.Add(child.Index, child);
				child.Parent=parent;

				// Root is inherited from the parent only when the child has none; the next line
				// then needs a non-null Root, otherwise the catch logs it.
				if (child.Root == null && parent.Root != null)
				{
					child.Root=parent.Root;
				}
				

				if (!child.Root.AllNodes.Contains(child.NodeID))
				{
					child.Root.AllNodes.Add(child.NodeID, child);
				}

			}
			catch (Exception ex)
			{
				FormFDT main = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
				if (main != null)
				{
					main.FDLogger.Write(string.Format("Error in Bind(parent = {0}, child = {1}):\r\n", parent.Name, child.Name)
						+ ex.ToString(), System.Diagnostics.TraceLevel.Error);
				}
			}

			// This part runs even after a caught error, and casts every sibling and the child to
			// NormalNode.
			int i;
			NormalNode node;
			//use the existing delimiter if exists
			for (i = 0; i < parent.ChildList.Count; i++)
			{
				node = (NormalNode) parent.ChildList.GetByIndex(i);
				if (node.LocatingOption == LocatingOptions.DELIMITER)
				{
					// if parent using Delimiter, 
					// the brother nodes of this child should use the Delimiter too
					NormalNode ini_child = (NormalNode) child;
					ini_child.LocatingOption = LocatingOptions.DELIMITER;
					ini_child.Delimiter = node.Delimiter;
					ini_child.DelimiterUsingRegex = node.DelimiterUsingRegex;
					break;
				}
			}
			// assume the new child is NormalNode
			NormalNode nn_child = child as NormalNode;
			// Defaults apply only to a node with no locating option, so a delimiter copied from a
			// sibling above is kept.
			if (nn_child.LocatingOption == LocatingOptions.NONE)
			{
				if (nn_child is Segment)
				{
					// segment
					// if root says this file is line-based, initialize to the root setting
					if (nn_child.Root.FileWithLines)
					{
						nn_child.LocatingOption = LocatingOptions.KEYWORD;
						// the line feed follows the segment
						if (nn_child.Root.LineFeed != null)
						{
							nn_child.FollowingKeyword = nn_child.Root.LineFeed;
						}
						// Length by KEYWORD
						if (nn_child.Root.FixedLineLength > 0)
						{
							nn_child.LengthWhenKeyword = nn_child.Root.FixedLineLength;
							// Set maximum length to be the same as length
							nn_child.MaxLengthWhenKeyword = nn_child.Root.FixedLineLength;
						}
					} // end if root says this file is line-based
				} // end if segment
				else
				{
					// field
					// if root says this file has delimiters, initialize to the root setting
					if (nn_child.Root.FieldsWithDelimiters)
					{
						nn_child.LocatingOption = LocatingOptions.DELIMITER;
						// set the default delimiter as the root's
						if (nn_child.Root.Delimiter != null)
						{
							nn_child.Delimiter = nn_child.Root.Delimiter;
						}
					}
					else if (nn_child.Root.FileWithLines)
					{
						nn_child.LocatingOption = LocatingOptions.POSITION;
					}
				} // end if field
			} // end if no locating option
		}

		/// <summary>
		/// Does nothing when either side is null. Removal uses the child's current Index, so Index
		/// must not change while bound.
		/// </summary>
		protected static void Unbind(IData parent, IData child)
		{
			if (parent == null || child == null)
			{
				return;
			}
			try
			{
				parent.ChildList.Remove(child.Index);
				child.Parent=null;
				child.Root.AllNodes.Remove(child.NodeID);
				child.Root=null;
			}
			catch (Exception ex)
			{
				FormFDT main = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
				if (main != null)
				{
					main.FDLogger.Write(string.Format("Error in Unbind(parent = {0}, child = {1}):\r\n", parent.Name, child.Name)
						+ ex.ToString(), System.Diagnostics.TraceLevel.Error);
				}
			}
		}

		/// <summary>
		/// Says whether n1 may hold n2: the root or a segment group holds segment groups and
		/// segments, a segment holds fields, conditional fields and calculated fields, a
		/// conditional field holds result fields, and the rest hold nothing.
		/// </summary>
		public static bool CanContain(IData n1, IData n2)
		{
			bool result = false;
			switch (n1.DataType)
			{
				case NodeType.ROOT:
					if (n2.DataType == NodeType.SEGGROUP
						|| n2.DataType == NodeType.NORMALSEG)
					{
						result = true;
					}
						
					else
					{
						result = false;
					}

					break;
				case NodeType.SEGGROUP:
					if (n2.DataType == NodeType.SEGGROUP 
						|| n2.DataType == NodeType.NORMALSEG)
					{
						result = true;
					}
					else
						result = false;
					break;
				case NodeType.NORMALSEG:
					if (n2.DataType == NodeType.CONFLD 
						|| n2.DataType == NodeType.NORMALFLD
						|| n2.DataType == NodeType.TECHFLD)
					{
						result = true;
					}
					else
					{
						result = false;
					}
					break;
				case NodeType.NORMALFLD:
					result = false;
					break;
				case NodeType.CONFLD:
					if (n2.DataType == NodeType.ATOMFLD)
					{
						result = true;
					}
					else
					{
						result = false;
					}
					break;
				case NodeType.ATOMFLD:
					result = false;
					break;
				case NodeType.TECHFLD:
					result = false;
					break;
			}

			return result;
		}
	}

	/// <summary>
	/// Node that can be located in the text by keyword, position, delimiter or a hand-written
	/// pattern. Length and position values of -1 mean unset.
	/// </summary>
	public abstract class NormalNode : Node
	{
		protected string m_refID;
		protected bool m_isMandatory;//whether this node is mandatory or not
		protected LocatingOptions m_locateOption; //delimiters, keyword or position
		protected string m_startkw; //starting keyword
		protected string m_endkw; //ending keyword
		protected int m_lenkw; //length of string with keyword help
		protected int m_maxLenkw; //maximum length of string with keyword help
		protected string m_prefix; //preceding keyword
		protected string m_postfix;//following keyword
		protected int m_position; //where to start the string (position help)
		protected int m_lenpos; //length of string with position help
		protected int m_maxLenpos; //maximum length of string with position help
		protected bool m_delimiterIsRegex;
		protected string m_delimiter; //delimiter	
		protected int m_splittingIndex; //the index of this Segment/Field in the splitting
		protected string m_manualRegex;		// regular expression manually entered
		protected bool m_hasMapping;
		protected string m_targetTable;
		protected int m_duplicateID;
		protected ArrayList m_alConditions;

		// it'll be overridden to handle its childs
		public abstract override IData AddChildNode(int nodeType);
		public abstract override void WriteAsXML(System.Xml.XmlTextWriter wt);
		public abstract override IData Clone();

		#region Constructors and related functions

		public NormalNode() 
			: base()
		{
			Initial();
		}
		public NormalNode(string name) 
			: base(name)
		{
			Initial();
		}
		public NormalNode(string name, string desc) 
			: base(name, desc)
		{
			Initial();
		}
		public NormalNode(string name, int index) 
			: base(name, index)
		{
			Initial();
		}
		public NormalNode(string name, int index, int seed, string desc) 
			: base(name, index, seed, desc)
		{
			Initial();
		}
		
		private void Initial()
		{
			m_refID = "";
			m_isMandatory = false;
			m_locateOption = LocatingOptions.NONE;
			m_startkw = "";
			m_endkw = "";
			m_lenkw = -1;
			m_maxLenkw = -1;
			m_prefix = "";
			m_postfix = "";
			m_position = -1;
			m_lenpos = -1;
			m_maxLenpos = -1;
			m_delimiterIsRegex = false;
			m_delimiter = "";
			m_splittingIndex = -1;
			m_manualRegex = "";
			m_hasMapping = false;
			m_targetTable = "";
			m_duplicateID = 0;
			m_alConditions = new ArrayList();
		}
		#endregion

		#region Convert to .xml (conversion rule)
		/// <summary>
		/// Children are generated before this node, so every descendant's Regex is rebuilt even
		/// when this node returns early.
		/// </summary>
		public virtual string GenerateConversionRule()
		{
			// test the converion rules of all children
			for (int i = 0; i < ChildList.Count; i++)
			{
				NormalNode child = (NormalNode) ChildList.GetByIndex(i);
				child.GenerateConversionRule();
			}

			// reset regex scheme
			Regex = "";

			string regex = ""; // regex for positive

			// Calculated fields return "" and keep the cleared Regex.
			if (DataType == NodeType.TECHFLD)
			{
				return "";
			}
			// here we finally test the node itself

			switch (LocatingOption)
			{
				case LocatingOptions.KEYWORD:
					// keyword help
					// preceding keyword
					if (PrecedingKeyword != null && PrecedingKeyword.Length > 0)
					{
						regex = "(?<=" + RegexEscaping.Escape(PrecedingKeyword) + ")";
					}

					// starting keyword
					if (StartingKeyword!= null && StartingKeyword.Length > 0)
					{
						regex += RegexEscaping.Escape(StartingKeyword);
					}


					// The lengths count the keyword characters. The escaped keyword is matched
					// literally, so its plain length is taken off the "." part. Example: length 10
					// with starting keyword "AB" and ending "C" gives .{7,}.
					int lenkw = LengthWhenKeyword;
					int maxLenkw = MaxLengthWhenKeyword;
					// any char
					regex += ".";
					if (lenkw == -1)
					{
						regex += "*";
					}
					else 
					{
						if (maxLenkw == -1)
						{	// fixed length

							// starting/ending keywords vary bewteen plain string and escaped regex
							// should be calculated separately
							if (StartingKeyword != null)
							{
								lenkw -= (StartingKeyword.Length - RegexEscaping.CountOfSpecialChar(StartingKeyword));
							}
							if (EndingKeyword != null)
							{
								lenkw -= (EndingKeyword.Length - RegexEscaping.CountOfSpecialChar(EndingKeyword));
							}
							// A negative remainder leaves a bare ".", which matches exactly one
							// character.
							if (lenkw >= 0)
							{
								regex += "{" + lenkw.ToString() + ",}";
							}
						}
						else
						{
							if (StartingKeyword != null)
							{
								lenkw -= (StartingKeyword.Length - RegexEscaping.CountOfSpecialChar(StartingKeyword));
								maxLenkw -= (StartingKeyword.Length - RegexEscaping.CountOfSpecialChar(StartingKeyword));
							}
							if (EndingKeyword != null)
							{
								lenkw -= (EndingKeyword.Length - RegexEscaping.CountOfSpecialChar(EndingKeyword));
								maxLenkw -= (EndingKeyword.Length - RegexEscaping.CountOfSpecialChar(EndingKeyword));
							}
							if (lenkw >= 0 && maxLenkw >= lenkw)
							{
								regex += "{" + lenkw.ToString() + "," + maxLenkw.ToString() + "}";
							}
						}
					}
					// ending keyword
					if (EndingKeyword != null && EndingKeyword.Length > 0)
					{
						// The "?" makes the preceding quantifier lazy so the match stops at the
						// first ending keyword.
						regex = regex + "?" + RegexEscaping.Escape(EndingKeyword);
					}
					// following keyword
					if (FollowingKeyword != null && FollowingKeyword.Length > 0)
					{
						regex += "(?=" + RegexEscaping.Escape(FollowingKeyword) + ")";
					}
					// embrace all
					regex = "(" + regex + ")";
					break;
				case LocatingOptions.POSITION:
					// position help
					if (Position > 0)
					{
						// Position is 1-based: position 5 gives (?<=^.{4}), skipping four
						// characters from the line start. Position 0 or less yields "()".
						regex += "(?<=^.{" + Convert.ToString(Position - 1) + "})";
						// any char
						if (LengthWhenPosition > 0)
						{
							if (MaxLengthWhenPosition > 0)
							{
								// variable length
								regex += ".{" + LengthWhenPosition.ToString() + "," + MaxLengthWhenPosition.ToString() + "}";
							}
							else
							{
								// fixed length
								regex += ".{" + LengthWhenPosition.ToString() + ",}";
							}
						}
						else
						{
							regex += ".*";
						}
					}
					// embrace all
					regex = "(" + regex + ")";
					break;
				case LocatingOptions.DELIMITER:
					// DELIMITER
					if (m_delimiterIsRegex)
					{
						// A regex delimiter is used as given; a plain one is escaped. Delimiter
						// rules are not wrapped in a group, unlike the others.
						regex = Delimiter;
					}
					else if (Delimiter != null && Delimiter.Length > 0)
					{	// the escaped delimiter
						regex = RegexEscaping.Escape(Delimiter);
					}
					break;
				case LocatingOptions.MANUAL:
					// MANUAL
					regex = m_manualRegex;
					// embrace all
					regex = "(" + regex + ")";
					break;
			}
			Regex = regex;
			return Regex;
		}

		/// <summary>
		/// generate an element for data conversion and append it to the given element.
		/// </summary>
		/// <param name="e">container for this statement</param>
		/// <returns>if this node has been tested.</returns>
		public virtual bool WriteConversionRule(XmlElement e)
		{
			bool test = true;
			// Nested tagDefinition elements mirror the node tree. "S" marks a split by delimiter
			// and "M" a match; index is written only when SplittingIndex is 0 or more.
			XmlElement statement = e.OwnerDocument.CreateElement("tagDefinition");
			statement.SetAttribute("regex", Regex);
			statement.SetAttribute("alias", Name);
			if (LocatingOption == LocatingOptions.DELIMITER)
			{
				statement.SetAttribute("matchSplit", "S");
				statement.SetAttribute("tagName", NodeID);
				if (SplittingIndex >= 0)
				{
					statement.SetAttribute("index", SplittingIndex.ToString());
				}
			}
			else
			{
				statement.SetAttribute("matchSplit", "M");
				statement.SetAttribute("tagName", NodeID);
			}
			e.AppendChild(statement);
			for (int i = 0; i < ChildList.Count; i++)
			{
				NormalNode child = (NormalNode) ChildList.GetByIndex(i);
				test &= child.WriteConversionRule(statement);
			}
			return test;

		}

		#endregion

		/// <summary>
		/// Clone internal data (!) from src node except its ID and its parent/root.
		/// This function will be called following two situations:
		/// <br>(1) Cutout a FieldNode or SegmentNode then Paste back,
		/// <br>(2) Copy a FieldNode or SegmentNode, then Paste.</br>
		/// The SegmentNode overides this function.
		/// </summary>
		/// <param name="src"></param>
		protected virtual void CloneData(NormalNode src)
		{
			// A fresh ID keeps the copy from colliding with the source in AllNodes. ReferenceID is
			// cleared so the copy does not claim the source's reference.
			m_id = "N-" + Guid.NewGuid().ToString().ToUpper();
			m_name = Utility.Clone(src.m_name);
			m_seed = src.m_seed;
			m_index = src.m_index;
			m_desc = Utility.Clone(src.m_desc);
			m_refID = "";
			m_isMandatory = src.m_isMandatory;
			// HasMapping, target table and duplicate ID are not copied here.
			LocatingOption = src.LocatingOption;
			m_startkw = Utility.Clone(src.m_startkw);
			m_endkw = Utility.Clone(src.m_endkw);
			m_lenkw = src.m_lenkw;
			m_maxLenkw = src.m_maxLenkw;
			m_prefix = Utility.Clone(src.m_prefix);
			m_postfix = Utility.Clone(src.m_postfix);
			m_position = src.m_position;
			m_maxLenpos = src.m_maxLenpos;
			m_lenpos = src.m_lenpos;
			m_delimiterIsRegex = src.m_delimiterIsRegex;
			m_delimiter = Utility.Clone(src.m_delimiter);
			m_splittingIndex = src.m_splittingIndex;
			m_manualRegex = Utility.Clone(src.m_manualRegex);
			m_root = src.m_root;// this root must be valid! Resolve() will be called again,
								// otherwise TempMatchingResult might not be cleared correctly.
			foreach (Condition c in src.m_alConditions)
			{
				m_alConditions.Add(c.Clone());
			}
		}

		/// <summary>
		/// Nothing is written when there are no conditions; LoadConditionsFromXML then returns an
		/// empty list.
		/// </summary>
		protected void WriteConditionsAsXML(System.Xml.XmlTextWriter wt)
		{
			if (m_alConditions.Count > 0)
			{
				wt.WriteStartElement("Condition");

				// write all condition items
				wt.WriteStartElement("Items");

				for (int i = 0; i < m_alConditions.Count; i++)
				{
					wt.WriteStartElement("Item");
					// xml:space preserve keeps leading and trailing blanks in arguments when read
					// back.
					wt.WriteAttributeString("xml:space", "preserve");

					Condition c = (Condition) m_alConditions[i];
					wt.WriteElementString("Arg11", c.Arg11);
					wt.WriteElementString("Arg12", c.Arg12);
					wt.WriteElementString("Type1", c.Type1.ToString());
					wt.WriteElementString("Operator", c.Operator1.ToString());
					wt.WriteElementString("Arg21", c.Arg21);
					wt.WriteElementString("Arg22", c.Arg22);
					wt.WriteElementString("Type2", c.Type2.ToString());
					wt.WriteElementString("RelationWithNext", c.Operator2.ToString());
					wt.WriteEndElement();
				}

				wt.WriteEndElement();

				wt.WriteEndElement();
			}
		}

		protected ArrayList LoadConditionsFromXML(XmlElement e)
		{
			XmlElement con = (XmlElement) e.SelectSingleNode("Condition/Items");
			ArrayList al = new ArrayList();
			if (con != null)
			{
				foreach (object o in con.SelectNodes("Item"))
				{
					Condition c = new Condition();
					XmlElement element = (XmlElement) o;
					// Every child element must be present and the numbers must parse, otherwise
					// this throws and no conditions load.
					string arg11 = element.SelectSingleNode("Arg11").InnerText;
					string arg12 = element.SelectSingleNode("Arg12").InnerText;
					int type1 = int.Parse(element.SelectSingleNode("Type1").InnerText);
					int op1 = int.Parse(element.SelectSingleNode("Operator").InnerText);
					string arg21 = element.SelectSingleNode("Arg21").InnerText;
					string arg22 = element.SelectSingleNode("Arg22").InnerText;
					int type2 = int.Parse(element.SelectSingleNode("Type2").InnerText);
					int op2 = int.Parse(element.SelectSingleNode("RelationWithNext").InnerText);
					c.Arg11 = arg11;
					c.Arg12 = arg12;
					c.Type1 = type1;
					c.Operator1 = op1;
					c.Arg21 = arg21;
					c.Arg22 = arg22;
					c.Operator2 = op2;
					c.Type2 = type2;
					
					al.Add(c);
				}
			}
			return al;
		}

		#region Public Accessors and Mutators

		//ReferenceID accessor and mutator
		public string ReferenceID
		{
			set
			{
				// Values are compared trimmed, so whitespace-only changes are ignored. A non-empty
				// value is registered in Root.ReferredNodes under this NodeID; an empty one only
				// removes it. A null value throws.
				if (m_refID.Trim() !=value.Trim())
				{
					Hashtable ht=Root.ReferredNodes;
					if(ht.Contains(NodeID.Trim()))
					{
						ht.Remove(NodeID.Trim());
					}
					m_refID=value.Trim();
					if (m_refID != "")
					{
						ht.Add(NodeID, ReferenceID);
					}
				}
			}
			get
			{
				return m_refID;
			}
		}

		//IsMandatory Accessor and Mutator
		public bool IsMandatory
		{
			set
			{
				m_isMandatory=value;
			}
			get
			{
				return m_isMandatory;
			}
		}

		// LocatingOption accessor and mutator
		public LocatingOptions LocatingOption
		{
			set
			{
				m_locateOption = value;
			}
			get
			{
				return m_locateOption;
			}
		}
		
		// StartingKeyword accessor and mutator
		public string StartingKeyword
		{
			set
			{
				m_startkw = value;
			}
			get
			{
				return m_startkw;
			}
		}
		
		//EndingKeyword accessor and mutator
		public string EndingKeyword
		{
			set
			{
				m_endkw = value;
			}
			get
			{
				return m_endkw;
			}
		}
		
		//LengthWhenKeyword accessor and mutator
		public int LengthWhenKeyword
		{
			set
			{
				m_lenkw = value;
			}
			get
			{
				return m_lenkw;
			}
		}
		
		//MaxLengthWhenKeyword Accessor and Mutator
		public int MaxLengthWhenKeyword
		{
			set
			{
				m_maxLenkw = value;
			}
			get
			{
				return m_maxLenkw;
			}
		}
		
		//Prefix accessor and mutator
		public string PrecedingKeyword
		{
			set
			{
				m_prefix = value;
			}
			get
			{
				return m_prefix;
			}
		}
		
		//Postfix accessor and mutator
		public string FollowingKeyword
		{
			set
			{
				m_postfix = value;
			}
			get
			{
				return m_postfix;
			}
		}

		//Position accessor and mutator
		public int Position
		{
			set
			{
				m_position = value;
			}
			get
			{
				return m_position;
			}
		}
		
		//LengthWhenPosition Accessor and Mutator
		public int LengthWhenPosition
		{
			set
			{
				m_lenpos = value;
			}
			get
			{
				return m_lenpos;
			}
		}
		
		//MaxLengthWhenPosition Accessor and Mutator
		public int MaxLengthWhenPosition
		{
			set
			{
				m_maxLenpos = value;
			}
			get
			{
				return m_maxLenpos;
			}
		}
		
		//DelimiterIsRegex Accessor and Mutator
		public bool DelimiterUsingRegex
		{
			set
			{
				m_delimiterIsRegex = value;
			}
			get
			{
				return m_delimiterIsRegex;
			}
		}

		//Delimiter accessor and mutator
		public string Delimiter
		{
			set
			{
				m_delimiter = value;
			}
			get
			{
				return m_delimiter;
			}
		}

		//SplittingIndex Accessor and Mutator
		public int SplittingIndex
		{
			set
			{
				m_splittingIndex = value;
			}
			get
			{
				return m_splittingIndex;
			}
		}
		
		//ManualRegex accessor and mutator
		public string ManualRegex
		{
			set
			{
				m_manualRegex = value;
			}
			get
			{
				return m_manualRegex;
			}
		}

		//HasMapping accessor and mutator
		public virtual bool HasMapping
		{
			set
			{
				// Turning mapping off also clears the target table.
				m_hasMapping=value;
				if(!value)
				{
					m_targetTable="";
				}
			}
			get
			{
				return m_hasMapping;
			}
		}

		//MapingTargetTable accessor and mutator
		public string MappingTargetTable
		{
			set
			{
				m_targetTable=value;
			}
			get
			{
				return m_targetTable;
			}
		}

		//This property identifies the ID of multiple mappings to the same table.
		public int MappingTargetDuplicateID
		{
			set
			{
				m_duplicateID=value;
			}
			get
			{
				return m_duplicateID;
			}
		}
		
		//Conditions accessor and mutator
		public ArrayList Conditions
		{
			set
			{
				m_alConditions=value;
			}
			get
			{
				return m_alConditions;
			}
		}

		#endregion
	}
}
