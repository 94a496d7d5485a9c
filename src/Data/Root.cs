/*
 * Represents the top node of a bank-statement or payment format tree. It can be built empty or
 * from a saved "Root" element, and it writes itself back as XML. Saving first writes a project
 * file with empty rule sections, then reopens that file in GenerateRules to fill the
 * ConversionRule and MappingRule sections. Loading validates against bfp.xsd, logs any failure to
 * the form tied to the current thread, and returns null. The root owns the shared node tables and
 * the seed counter for new child ids. Localize should run before AddChildNode, because the default
 * names it sets start out null.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Resources;
using FormatDefinition.Data.Mapping;
using System.Xml.Schema;
using System.Threading;
using System.Diagnostics;

namespace FormatDefinition.Data
{
	/// <summary>
	/// The ROOT node has no parent, and its Root property points to itself, so every node in the
	/// tree reaches this object through the same property.
	/// </summary>
	public class Root: Node
	{
		#region Members

        /// <summary>
        /// Set only by the constructors and read-only afterwards; it decides the default name and
        /// whether the XML constructor reads anything at all.
        /// </summary>
        private TreeType m_treetype;

		private string m_formatCode;
		/// <summary>
		/// Holds a numeric code page, not a name: a saved file stores the number, and the loader
		/// turns the words "ASCII" and "Unicode" into numbers.
		/// </summary>
		private int m_encoding;

		private bool m_fileWithLines;
		private string m_lineFeed;
		/// <summary>
		/// A new tree starts at -1 and keeps it until a value is set or a LineBreak element is
		/// loaded.
		/// </summary>
		private int m_lineLength;

		private bool m_fieldsWithDelimiters;
		private string m_fieldDelimiter;

		private Hashtable m_htReferredNode; // this is used to record all nodes that has been referred
		private Hashtable m_htAllNodes; // this is used to record all nodes including NormalSegment/CondtionField etc.

		/// <summary>
		/// Stays null whenever the static mapping switch is off, which is why the XML constructor
		/// checks for null before calling ComplementTargetTree.
		/// </summary>
		private IMappingTargetManager m_mapMngr;
		/// <summary>
		/// A loaded tree keeps this "1.0" unless the MappingRule element has a version attribute,
		/// and that value makes GenerateRules ask about an upgrade.
		/// </summary>
		private string m_mappingRuleVersion = "1.0";

		//resource manager for bp localize
		private ResourceManager m_rm;
		public ResourceManager FDResourceManager { get { return m_rm; } set { m_rm = value; } }

		// default values
		private string s_bankstatement;
		/// <summary>
		/// Default names stay null until Localize fills them, so nodes created earlier get a null
		/// name.
		/// </summary>
		private string s_localString_SegGrp;
		private string s_localString_Seg;
		private string s_localString_Fld;
		private string s_localString_TechFld;
		private string s_localString_ConFld;
		private string s_localString_AtomFld;

		private string s_upgradeMappingRule;

		/// <summary>
		/// The raw inner XML of the loaded MappingRule element, written back verbatim whenever the
		/// mapping rule is not regenerated.
		/// </summary>
		private string m_mappingRule;


		#endregion

		#region Constructors

        /// <summary>
        /// Builds an empty tree with no lines, no delimiters, a null format code and code page
        /// 28591.
        /// </summary>
        public Root(TreeType type)
		{
			m_parent = null;
            m_treetype = type;

			m_formatCode = null;
            m_encoding = 28591;		//ASCII

			m_htReferredNode = new Hashtable();
			m_htAllNodes = new Hashtable();

            // The mapping manager reads BankStatement.xml from the application's startup folder
            // and is created only while the static switch is on.
            if (FormatDefinition.Data.Mapping.MappingTargetManager.OpenMappingFunction == true)
            {
                m_mapMngr = new MappingTargetManager(Application.StartupPath + @"\BankStatement.xml", this);
            }
            switch (type)
            {
                case TreeType.BKST :
                    // In a freshly built object s_bankstatement is still null, so a BKST root has
                    // no name until Localize sets it.
                    Name = s_bankstatement;
                    break;
                case TreeType.PAYM:
                    Name = "Payment";
                    break;
            }

			m_fileWithLines = false;
			m_lineFeed = null;
			m_lineLength = -1;
			
			m_fieldsWithDelimiters = false;
			m_fieldDelimiter = null;

			m_type = NodeType.ROOT;

			// New trees start at "1.1", so GenerateRules regenerates their mapping rule without
			// asking the user.
			m_mappingRuleVersion = "1.1";
			Root = this;
		}
		/// <summary>
		/// Reads the tree only for TreeType.BKST; for any other type the body is skipped and even
		/// the node tables stay null.
		/// </summary>
		public Root(XmlElement e, TreeType type)
		{
            if (type == TreeType.BKST)
            {
                try
                {
                    m_parent = null;

                    m_type = NodeType.ROOT;

                    m_htReferredNode = new Hashtable();
                    m_htAllNodes = new Hashtable();

                    if (FormatDefinition.Data.Mapping.MappingTargetManager.OpenMappingFunction == true)
                    {
                        m_mapMngr = new MappingTargetManager(Application.StartupPath + @"\BankStatement.xml", this);
                    }
                    Name = s_bankstatement;

                    // NodeID is optional; when it is absent, the AllNodes entry below uses
                    // whatever m_id already holds.
                    if (e.SelectSingleNode("NodeID") != null)
                    {
                        m_id = e.SelectSingleNode("NodeID").InnerText;
                    }
                    Root = this;
                    // Hashtable.Add throws on a null or duplicate key, and that failure aborts the
                    // whole load.
                    AllNodes.Add(m_id, this);
                    // Seed, FormatName, Description and Encoding are required: a missing element
                    // makes SelectSingleNode return null and throw.
                    m_seed = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Seed").InnerText));
                    FormatCode = XmlEscaping.Unescape(e.SelectSingleNode("FormatName").InnerText);
                    Description = XmlEscaping.Unescape(e.SelectSingleNode("Description").InnerText);

                    switch (e.SelectSingleNode("Encoding").InnerText)
                    {
                        case "ASCII":
                        Encoding = 28591;
                            break;
                        case "Unicode":
                        Encoding = 70000;
                            break;
                        default:
                            // Any other text is parsed as a code page number, for example "1252"
                            // gives 1252; text that is not a number throws a FormatException.
                            Encoding = int.Parse(e.SelectSingleNode("Encoding").InnerText.Trim());
                            break;

                    }

                    // The LineBreak element alone switches lines on; LineTerminator and
                    // FixedLineLength inside it are then required.
                    if (e.SelectSingleNode("LineBreak") != null)
                    {
                        FileWithLines = true;
                        LineFeed = XmlEscaping.Unescape(e.SelectSingleNode("LineBreak/LineTerminator").InnerText);
                        FixedLineLength = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("LineBreak/FixedLineLength").InnerText));
                    }

                    if (e.SelectSingleNode("FieldSeparated") != null)
                    {
                        FieldsWithDelimiters = true;
                        Delimiter = XmlEscaping.Unescape(e.SelectSingleNode("FieldSeparated/Delimiter").InnerText);
                    }

                    // Children are bound in document order; an element with a name other than
                    // SegmentGroup or NormalSegment reaches Bind with a null child.
                    XmlNodeList list = e.SelectNodes("Sub-Nodes/*");
                    if (list != null)
                    {
                        foreach (XmlElement child in list)
                        {
                            IData child_data = null;
                            if (child.LocalName == "SegmentGroup")
                            {
                                child_data = new SegmentGroup(this, child);
                            }
                            else if (child.LocalName == "NormalSegment")
                            {
                                child_data = new NormalSegment(this, child);
                            }
                            Bind(this, child_data);
                        }
                    }
                    // Runs only after every child is bound, so the mapping manager sees the
                    // complete tree.
                    if (m_mapMngr != null)
                        m_mapMngr.ComplementTargetTree();
                }
                catch
                {
                    // A part that cannot be read fails the load instead of giving a partial tree.
                    throw;
                }
            }
		}
		#endregion

		#region Functions


		/// <summary>
		/// Only normal segments and segment groups can be added here; any other node type returns
		/// null. The seed is post-incremented, so with a seed of 5 the new node gets 5 and the root
		/// moves on to 6.
		/// </summary>
		public override IData AddChildNode(int nodeType)
		{
			Node node = null;
			if (nodeType == NodeType.NORMALSEG)
			{
				node = new NormalSegment(DefaultNameOfNormalSegment, m_seed ++);
				Bind(this, node);
			}
			else if (nodeType == NodeType.SEGGROUP)
			{
				node = new SegmentGroup(DefaultNameOfSegmentGroup, m_seed ++);
				Bind(this, node);
			}
			return node;
		}

		/// <summary>
		/// Writes the elements in the layout the XML constructor reads. The code page is written as
		/// a number, for example "28591" rather than "ASCII", so reloading uses the int.Parse
		/// branch.
		/// </summary>
		public override void WriteAsXML(XmlTextWriter wt)
		{
			wt.WriteStartElement("Root");
            wt.WriteAttributeString("bpm.encoding", EncodingUtil.GetJavaEncodingString(Encoding));

			wt.WriteElementString("NodeID", NodeID);

			wt.WriteElementString("Seed", Seed.ToString());
			wt.WriteElementString("FormatName", XmlEscaping.Escape(FormatCode));
			wt.WriteElementString("Description", XmlEscaping.Escape(Description));
            wt.WriteElementString("Encoding", Encoding.ToString());

			if (FileWithLines)
			{
				wt.WriteStartElement("LineBreak");

				wt.WriteStartElement("LineTerminator");
                // xml:space="preserve" keeps whitespace-only terminators, such as a line break,
                // from being dropped when the file is read back.
                wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
				wt.WriteString(XmlEscaping.Escape(LineFeed));
				wt.WriteEndElement();
				
				wt.WriteElementString("FixedLineLength", FixedLineLength.ToString());
				wt.WriteEndElement();
			}

			if (FieldsWithDelimiters)
			{
				wt.WriteStartElement("FieldSeparated");

				wt.WriteStartElement("Delimiter");
                wt.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
				wt.WriteString(XmlEscaping.Escape(Delimiter));
				wt.WriteEndElement();

				wt.WriteEndElement();
			}

			wt.WriteStartElement("Sub-Nodes");
			// Children are written in the child list's index order, which is the order they will
			// be bound in on load.
			for (int i = 0; i < ChildList.Count; ++i)
			{
				((Node) ChildList.GetByIndex(i)).WriteAsXML(wt);
			}
			wt.WriteEndElement();

			wt.WriteEndElement();
		}

		/// <summary>
		/// Copies only the fields listed below and deep-clones each child under its Index key. The
		/// format code, node id, node tables and mapping rule come from the fresh Root(Type)
		/// instead.
		/// </summary>
		public override IData Clone()
		{
			Root child = new Root(Type);

			child.m_name = Utility.Clone(m_name);
			child.m_seed = m_seed;
			child.m_index = m_index;
			child.m_desc = Utility.Clone(m_desc);
			child.m_encoding = m_encoding;
			child.m_fileWithLines = m_fileWithLines;
			child.m_lineFeed = Utility.Clone(m_lineFeed);
			child.m_lineLength = m_lineLength;

			child.m_fieldsWithDelimiters = m_fieldsWithDelimiters;
			child.m_fieldDelimiter = Utility.Clone(m_fieldDelimiter);

			for (int i = 0; i < m_childList.Count; ++i)
			{
				NormalNode node = (NormalNode) m_childList.GetByIndex(i);
				child.m_childList.Add(node.Index, node.Clone());
			}

			return child;
		}

		/// <summary>
		/// Writes the project skeleton with the tree under RuleProject. The finally block closes
		/// the stream before GenerateRules reopens the same path to rewrite it.
		/// </summary>
		public void SaveFormatTree(string path)
		{
			StreamWriter sw = null;
			bool written = false;
			try
			{
				// Format type can only be UTF-8.
                Encoding utf8EncodingThrowsException = null;
                // No byte-order mark is written, and a character that cannot be encoded throws
                // instead of being replaced.
                utf8EncodingThrowsException = new UTF8Encoding(false, true);

				sw = new StreamWriter(path, false, utf8EncodingThrowsException);
				XmlTextWriter wt = new XmlTextWriter(sw);
				wt.Formatting = Formatting.Indented;

                wt.WriteStartDocument();

				// Define root tag , and add attributes
				wt.WriteStartElement("BankFormatProject");
				wt.WriteAttributeString("version" , "1.0");
                wt.WriteAttributeString("type", "BankStatement");

                // Conversion Rule
                wt.WriteStartElement("ConversionRule");
                wt.WriteEndElement();

                // Mapping Rule
                wt.WriteStartElement("MappingRule");
                // With mapping switched off, the stored mapping XML is written back unchanged;
                // with mapping on, the element is left empty here and GenerateRules fills it.
                if (FormatDefinition.Data.Mapping.MappingTargetManager.OpenMappingFunction == false) // keep the original mapping rule
                {
                    wt.WriteRaw(MappingRule);
                }
                wt.WriteEndElement();

                // Validation Rule
				wt.WriteStartElement("ValidationRule");
				wt.WriteEndElement();

                // the format tree (including conversion rule)
				wt.WriteStartElement("RuleProject");
				WriteAsXML(wt);
				wt.WriteEndElement();

				// close document
				wt.WriteEndElement();

				wt.WriteEndDocument();
				wt.Flush();
				// Set only after the writer is flushed, so the finally block can tell a failed
				// tree write from a failed rule generation.
				written = true;
			}
			catch (IOException exp)
			{
				throw exp;
			}
			catch (UnauthorizedAccessException exp)
			{
				throw exp;
			}
			catch (Exception exp)
			{
				throw exp;
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}

				// generate real rules from bfp.xml; a save whose rules cannot be written fails, while
				// a save whose tree could not be written keeps its own error
				if (!this.GenerateRules(path) && written)
					throw new IOException("The rules of '" + path + "' could not be generated.");
			}
		}

		/// <summary>
		/// Load format tree from XML
		/// </summary>
		/// <param name="path"> File Path </param>
		/// <returns> IData result </returns>
		public static IData LoadFormatTreeFromXML(string path)
		{
			StreamReader sr = null;
            XmlReader reader = null;

			try
			{
				// Load rule project
                Encoding myenEncodingThrowsException = null;
                myenEncodingThrowsException = System.Text.Encoding.UTF8;
				sr = new StreamReader(path, myenEncodingThrowsException);

                // prepare schema and validation
                XmlSchemaSet bfpschema = new XmlSchemaSet();
                // The schema is loaded from the startup folder. A missing schema file or a missing
                // project file both land in the FileNotFoundException handler.
                bfpschema.Add(null, Application.StartupPath + "\\bfp.xsd");
                XmlReaderSettings bfpvalsetting = new XmlReaderSettings();
                bfpvalsetting.ValidationType = ValidationType.Schema;
                bfpvalsetting.CloseInput = true;
                bfpvalsetting.Schemas = bfpschema;
                // The handler rethrows each validation event, so the first schema problem aborts
                // xd.Load.
                bfpvalsetting.ValidationEventHandler += new ValidationEventHandler(ValidationEventHandle);
                
                XmlTextReader textReader = new XmlTextReader(sr);
                // With the resolver cleared, external references in the file are not fetched.
                textReader.XmlResolver = null;
                reader = XmlReader.Create(textReader, bfpvalsetting);
                
                XmlDocument xd = new XmlDocument();
                xd.Load(reader);

                string type = null;
                // A file without a type attribute counts as a bank statement. The case-insensitive
                // comparison also accepts "BankStatement", which is the value SaveFormatTree
                // writes.
                if (xd.DocumentElement.SelectSingleNode("@type") == null)   // For old type bfp file, it doesn't have this attribute.
                {
                    type = "bankstatement";
                }
                else
                {
                    type = xd.DocumentElement.SelectSingleNode("@type").Value;
                }

                if (type.ToLower().Equals("bankstatement".ToLower()))
                {
                    // If RuleProject/Root is missing, the constructor gets null and throws, and
                    // the general handler logs it.
                    XmlElement eleRoot = (XmlElement)xd.DocumentElement.SelectSingleNode("RuleProject/Root");
                    Root root = new Root(eleRoot, TreeType.BKST);

                    XmlElement mappingRoot = (XmlElement)xd.DocumentElement.SelectSingleNode("MappingRule");
                    if (mappingRoot != null)
                    {
                        root.m_mappingRule = mappingRoot.InnerXml;
                        // Without a version attribute the tree keeps "1.0", so the next save asks
                        // about an upgrade.
                        if (mappingRoot.HasAttribute("version"))
                        {
                            root.m_mappingRuleVersion = mappingRoot.Attributes["version"].InnerText;
                        }
                    }

                    // The regex of each node is built only once the whole tree exists.
                    root.GenerateAllRegex();
                    return root;
                }
                else
                {
                    return null;
                }
			}
			catch (FileNotFoundException exp)
			{
                FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                if(form !=null)
                    form.FDLogger.Write("Schema of bfp not found! \r\n" + exp.ToString(), TraceLevel.Error);
				return null;
			}
			catch (IOException exp)
			{
                FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                if (form != null)
                    form.FDLogger.Write("IO error when loading bfp. \r\n" + exp.ToString(), TraceLevel.Error);
				return null;
			}
			catch (XmlSchemaException exp)
			{
                FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                if (form != null)
                    form.FDLogger.Write("Schema error when loading and validating bfp. \r\n" + exp.ToString(), TraceLevel.Error);
				return null;
			}
			catch (Exception exp)
			{
                FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                if (form != null)
                    form.FDLogger.Write("Other error when loading and validating bfp. \r\n" + exp.ToString(), TraceLevel.Error);
				return null;
			}
            finally
            {
                // CloseInput is true, so closing the reader also closes sr; sr is closed directly
                // only when the reader was never created.
                if (reader != null)
                {
                    reader.Close();
                }
                else if (sr != null)
                {
                    sr.Close();
                }
            }			
		}

        /// <summary>
        /// Every validation event is turned into an exception, warnings included.
        /// </summary>
        public static void ValidationEventHandle(object sender, ValidationEventArgs args)
        {
            throw args.Exception;
        }

		/// <summary>
		/// To generate conversion rule/mapping rule by using bfp.xml
		/// </summary>
		/// <param name="path"> Path of bfp.xml</param>
		/// <returns> Success, true</returns>
		public bool GenerateRules(string path)
		{
			StreamReader sr = null;
			XmlTextWriter xtw = null;

			try
			{
				// open bfp.xml
                Encoding reslutEncodingThrowsException = null;
                reslutEncodingThrowsException = new UTF8Encoding(false, true);
				sr = new StreamReader(path, reslutEncodingThrowsException);

                // load to XmlDocument
				XmlDocument xd = new XmlDocument();
				xd.XmlResolver = null;
				xd.Load(sr);
				// The reader is closed before the writer below opens the same path.
				sr.Close();

				// replace conversion rule
				XmlElement ele = (XmlElement) xd.DocumentElement.SelectSingleNode("ConversionRule");
				XmlElement convball = xd.CreateElement(null, "tagDefinition", null);
                convball.SetAttribute("xmlns", "urn:com.sap.b1i.bizprocessor:pltdefinition"); // default attribute
				// An empty format code is written as "unknown".
				convball.SetAttribute("schemaName", FormatCode == "" ? "unknown" : FormatCode);
				convball.SetAttribute("regex", "");
				convball.SetAttribute("tagName", NodeID);
				convball.SetAttribute("alias", Name);
                convball.SetAttribute("matchSplit", "M");  // default attribute
                convball.SetAttribute("dumpPos", "true"); // default attribute
                convball.SetAttribute("DOTALL", "false"); // default attribute
                convball.SetAttribute("stackSize", "15000"); // default attribute

				// RemoveAll drops the old attributes as well as the children before the new
				// tagDefinition is added.
				ele.RemoveAll();
				ele.AppendChild(convball);
				for (int i = 0; i < ChildList.Count; ++i)
				{
					NormalNode node = (NormalNode) ChildList.GetByIndex(i);
					// Each child regenerates its rule before writing it, so the output reflects
					// the current tree and not regex built at load time.
					node.GenerateConversionRule();
                    node.WriteConversionRule(convball);
				}

				// replace mapping rule
				XmlElement mappingball = (XmlElement)xd.DocumentElement.SelectSingleNode("MappingRule");
				// A "1.0" rule prompts the user. Yes regenerates it as "1.1". No restores the
				// stored XML without a version attribute, because RemoveAll removed it, so the
				// file reloads as "1.0" and the prompt returns on every save until it is accepted.
				if (FormatDefinition.Data.Mapping.MappingTargetManager.OpenMappingFunction == true)
				{
                    String newVersion = "1.1";

                    mappingball.RemoveAll();
					if (m_mappingRuleVersion.Equals("1.0"))
					{
						DialogResult result = MessageBox.Show(null, s_upgradeMappingRule, "",MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
						if (result == DialogResult.Yes)
						{
							mappingball.SetAttribute("version", newVersion);
							m_mappingRuleVersion = newVersion;

							// MappingTargetManager here is the instance property, that is, the
							// manager created in the constructor.
							MappingTargetManager.BuildMappingStructure();
							MappingTargetManager.GenerateMappingRule(mappingball);
						}
						else   // do not upgrade, and will keep the V1.0 unchanged, this file will be used as is.
						{
							mappingball.InnerXml = m_mappingRule;
						}
					}
					else
					{
						mappingball.SetAttribute("version", newVersion);
						m_mappingRuleVersion = newVersion;
						MappingTargetManager.BuildMappingStructure();
						MappingTargetManager.GenerateMappingRule(mappingball);
					}
					
				}
				else	// keep the original mapping rule
				{
					mappingball.InnerXml = m_mappingRule;
				}

				// save to path
				xtw = new XmlTextWriter(path, reslutEncodingThrowsException);
				xd.Save(xtw);
				xtw.Flush();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}

				if (xtw != null)
				{
					xtw.Close();
				}
			}
		}

        /// <summary>
        /// Set the default localize strings for dialog/nodes. 
        /// </summary>
        /// <param name="resources"></param>
        public void Localize(ResourceManager resources)
        {
            s_bankstatement = resources.GetString("FD_TXT_ROOT_10");
            if (Name == null)
            {
                Name = s_bankstatement;
            }

            s_localString_SegGrp = resources.GetString("FD_TXT_SEGMENT_GROUP_NO_SPACE_20");
            s_localString_Seg = resources.GetString("FD_TXT_STD_SEGMENT_NO_SPACE_20");
            s_localString_Fld = resources.GetString("FD_TXT_STD_FIELD_NO_SPACE_20");
            s_localString_TechFld = resources.GetString("FD_TXT_CALCULAT_FLD_NO_SPACE_20");
            s_localString_ConFld = resources.GetString("FD_TXT_CONDITON_FLD_NO_SPACE_20");
            s_localString_AtomFld = resources.GetString("FD_TXT_RESULT_FLD_NO_SPACE_20");

            s_upgradeMappingRule = resources.GetString("FD_TXT_PROMPT_UPGRADE_MRULE_100");

			FDResourceManager = resources;
        }

		/// <summary>
		/// Make all child generate Regex expression
		/// </summary>
		public void GenerateAllRegex()
		{
			// The root's own regex is cleared, and each child rebuilds its own conversion rule.
			Regex = "";
			for (int i = 0; i < ChildList.Count; ++i)
			{
				NormalNode node = (NormalNode) ChildList.GetByIndex(i);
				node.GenerateConversionRule();
			}		
		}
		#endregion 	
	
		#region Properties
        /// <summary>
        /// Fixed at construction; Clone uses it to build the copy.
        /// </summary>
        public TreeType Type
        {
            get  {return m_treetype; }
        }
		public string FormatCode
		{
			get {return m_formatCode;}
			set {m_formatCode = value;}
		}
		/// <summary>
		/// A numeric code page; WriteAsXML writes it as a number and also converts it for the
		/// bpm.encoding attribute.
		/// </summary>
		public int Encoding
		{
			get {return m_encoding;}
			set {m_encoding = value;}
		}


		public bool FileWithLines
		{
			get {return m_fileWithLines;}
			set {m_fileWithLines = value;}
		}
		public bool FieldsWithDelimiters
		{
			get {return m_fieldsWithDelimiters;}
			set {m_fieldsWithDelimiters = value;}
		}

		public string LineFeed
		{
			get {return m_lineFeed;}
			set {m_lineFeed = value;}
		}
		/// <summary>
		/// Read only when FileWithLines is set; a new tree holds -1.
		/// </summary>
		public int FixedLineLength
		{
			get {return m_lineLength;}
			set {m_lineLength = value;}
		}

		/// <summary>
		/// Written only when FieldsWithDelimiters is set.
		/// </summary>
		public string Delimiter
		{
			get {return m_fieldDelimiter;}
			set {m_fieldDelimiter = value;}
		}

		public string BankStatement
		{
			get {return s_bankstatement;}
			set {s_bankstatement = value;}
		}

		public string DefaultNameOfSegmentGroup
		{
			get {return s_localString_SegGrp;}
			set {s_localString_SegGrp = value;}
		}
		public string DefaultNameOfNormalSegment
		{
			get {return s_localString_Seg;}
			set {s_localString_Seg = value;}
		}
		public string DefaultNameOfNormalField
		{
			get {return s_localString_Fld;}
			set {s_localString_Fld = value;}
		}
		public string DefaultNameOfTechnicalField
		{
			get {return s_localString_TechFld;}
			set {s_localString_TechFld = value;}
		}
		public string DefaultNameOfConditionalField
		{
			get {return s_localString_ConFld;}
			set {s_localString_ConFld = value;}
		}
		public string DefaultNameOfAtomField
		{
			get {return s_localString_AtomFld;}
			set {s_localString_AtomFld = value;}
		}

		/// <summary>
		/// Shared with the rest of the tree; setting it replaces the table that the other nodes
		/// use.
		/// </summary>
		public Hashtable ReferredNodes
		{
			get {return m_htReferredNode;}
			set {m_htReferredNode = value;}
		}
		/// <summary>
		/// Keyed by node id; the XML constructor adds the root itself before any child is built.
		/// </summary>
		public Hashtable AllNodes
		{
			get {return m_htAllNodes;}
			set {m_htAllNodes = value;}
		}

		/// <summary>
		/// Verbatim inner XML of the MappingRule element; null for a new tree until it is set.
		/// </summary>
		public string MappingRule
		{
			get { return m_mappingRule; }
			set { m_mappingRule = value; }
		}

		/// <summary>
		/// Null while the static mapping switch is off; GenerateRules calls it only when the switch
		/// is on.
		/// </summary>
		public IMappingTargetManager MappingTargetManager
		{
			get {return m_mapMngr;}
			set {m_mapMngr = value;}
		}

		public string MappingRuleVersion
		{
			get {return m_mappingRuleVersion;}
			set {m_mappingRuleVersion = value;}
		}

		#endregion
	}
}
