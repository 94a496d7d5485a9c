/*
 * Keeps a WinForms tree of mapping targets loaded from the target/BankStatements element of an XML
 * configuration file. It binds source-side segments and fields to target nodes through each node's
 * NodeInfo. Three indexes are keyed by full tree path: every node, the table (structure) nodes in
 * tree order, and the fields under each table. Any insertion or removal of nodes is followed by
 * clearing them and rebuilding them with ReBuildTargetTree. Bindings come either in bulk from
 * m_root, through BuildMappingStructure(), or one at a time through the interface methods, which
 * may ask the user and add a numbered copy of a target. GenerateMappingRule then walks the tree
 * and emits an XSLT 1.0 stylesheet.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.Threading;
using SAPB1.Addon;

namespace FormatDefinition.Data.Mapping
{
	/// <summary>
	/// MappingTargetManager hold the mapping target tree and manages the operations on it.
	/// </summary>
	public class MappingTargetManager : IMappingTargetManager
	{
		/// <summary>
		/// <see cref="MappingFunction"/> should be showed
		/// </summary>
		public static bool OpenMappingFunction = true;
		/// <summary>
		/// Tree contains target tree
		/// </summary>
		public TreeView m_tvTarget; 
		/// <summary>
		/// All the nodes of the target tree are registered into hashtable
		/// </summary>
		private Hashtable m_htTargetNodes;
		/// <summary>
		/// Tables in the target tree are stored
		/// </summary>
		private ArrayList m_alTables;
		/// <summary>
		/// Relations between tables and fields are stored.
		/// </summary>
		private Hashtable m_htFieldsInTables;

		/// <summary>
		/// Source-side root. Its NodeID forms the root source path, and its ChildList segments are
		/// walked by the bulk build and complement passes. It also supplies the resource manager
		/// used by the constructor's error popup and by the mapping dialogs.
		/// </summary>
		private Root m_root;
		
		/// <summary>
		/// The constructor of <see cref="MappingTargetManager">MappingTargetManager</see>
		/// </summary>
		/// <param name="path">path of the target tree configuration file</param>
		/// <param name="_root">parameter of type Root</param>
		public MappingTargetManager(string path, Root _root)
		{
			// Runs before loading so that the tree and indexes exist even when loading fails. With
			// an empty tree, GenerateMappingRule and BuildMappingStructure then return at once.
			Initialize();

			// Assigned before the try block because the catch reads its resource manager.
			m_root = _root;
			
			XmlDocument xdoc = new XmlDocument();
			
			try
			{
				// A missing file, bad XML or a missing target/BankStatements element (xeTgt is
				// then null) all land in the catch and leave the tree empty.
				xdoc.Load(path);
				XmlElement xeRoot = xdoc.DocumentElement;
				
				// Only this element becomes the tree root; any sibling elements under target are
				// ignored.
				XmlElement xeTgt = (XmlElement)xeRoot.SelectSingleNode("target/BankStatements");
				TreeNode tnRoot = new TreeNode(xeTgt.LocalName);
				m_tvTarget.Nodes.Add(tnRoot);
				// The key is the node's FullPath. For the root this is its text; for descendants
				// the names are joined with the tree's path separator, which the backslash
				// handling elsewhere in this class expects.
				m_htTargetNodes.Add(tnRoot.FullPath, tnRoot);
				// GetTargetType runs after the node is added, so FullPath is final when it
				// registers the node as a table or a field.
				NodeInfo nodeInfo = new NodeInfo(GetTargetType(tnRoot, xeTgt), xeTgt.LocalName);
				// GetAttribute returns an empty string for a missing attribute, so a length test
				// is enough.
				string szDataType = xeTgt.GetAttribute("type");
				if (szDataType.Length > 0)
				{
					nodeInfo.DataType = NodeInfo.GetMappingTargetDataType(szDataType);
				}
				tnRoot.Tag = nodeInfo;

				// Loads the whole subtree depth-first in document order before the constructor
				// returns.
				LoadTargets(tnRoot, xeTgt);
			}
			catch (System.Exception)
			{
				ExceptionHelper.PopupErrorMessage(m_root.FDResourceManager.GetString("FD_TXT_MAPPING_NOT_FOUND_100"));
				// The form is found by the current thread's name. If none is registered, only the
				// popup is shown and nothing is logged.
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					form.FDLogger.Write(string.Format("The mapping config file '{0}' is not found.", "BankStatement.xml"), System.Diagnostics.TraceLevel.Error);
				}
			}
		}

		/// <summary>
		/// Creates the empty tree and the three path-keyed indexes that every other method reads.
		/// </summary>
		private void Initialize()
		{
			m_tvTarget = new TreeView();
			m_htTargetNodes = new Hashtable();
			m_alTables = new ArrayList();
			m_htFieldsInTables = new Hashtable();
		}

		private void LoadTargets(TreeNode tnParent, XmlElement parent)
		{
			// "*" selects element children only, so text and comments never become tree nodes.
			for (IEnumerator ie = parent.SelectNodes("*").GetEnumerator(); ie.MoveNext();)
			{
				XmlElement xeChild = (XmlElement)ie.Current;

				TreeNode tnChild = new TreeNode(xeChild.LocalName);
				tnParent.Nodes.Add(tnChild);
				// Two sibling elements with the same name give the same path. Hashtable.Add then
				// throws, and the constructor's catch ends the load.
				m_htTargetNodes.Add(tnChild.FullPath, tnChild);
				NodeInfo nodeInfo = new NodeInfo(GetTargetType(tnChild, xeChild), xeChild.LocalName);
				string szMaxLength = xeChild.GetAttribute("maxLength");
				// A missing or blank maxLength leaves NodeInfo's default. "35" gives 35, while a
				// non-numeric value such as "abc" gives -1. Later only values above zero cause
				// truncation.
				if (szMaxLength.Trim().Length > 0)
				{
					try
					{
						nodeInfo.MaxLength = int.Parse(szMaxLength);
					}
					catch
					{
						nodeInfo.MaxLength = -1;
					}
				}
				string szDataType = xeChild.GetAttribute("type");
				if (szDataType.Length > 0)
				{
					nodeInfo.DataType = NodeInfo.GetMappingTargetDataType(szDataType);
				}
				// Every later method casts Tag to NodeInfo, so each node needs one.
				tnChild.Tag = nodeInfo;

				// Recursion happens after Tag is set, so a child's GetTargetType can find its
				// parent already registered.
				LoadTargets(tnChild, xeChild);
			}
		}

		/// <summary>
		/// Determine the type of a target node and register tables and fields.
		/// </summary>
		/// <param name="tn">target node</param>
		/// <param name="xe">configuration element of the node</param>
		/// <returns>type of the target node</returns>
		private MappingTargetType GetTargetType(TreeNode tn, XmlElement xe)
		{
			// HasChildNodes counts any child node, so an element holding text is treated like one
			// holding elements. Only an empty element becomes a field.
			if (xe.HasChildNodes)
			{
				// GetAttribute never returns null, so only the exact text "true" makes a folder.
				// Folders are not registered as tables.
				if (xe.GetAttribute("abstract") != null && xe.GetAttribute("abstract").Equals("true"))
				{
					return MappingTargetType.FOLDER;
				}
				// Registers the node as a table with an empty field list. A duplicate path makes
				// Add throw.
				m_alTables.Add(tn.FullPath);
				m_htFieldsInTables.Add(tn.FullPath, new ArrayList());
				return MappingTargetType.STRUCTURE;
			}

			// A field is listed only when its direct parent is a registered table. Fields under a
			// folder are in m_htTargetNodes but in no field list.
			if (m_htFieldsInTables.Contains(tn.Parent.FullPath))
			{
				ArrayList alFields = (ArrayList)m_htFieldsInTables[tn.Parent.FullPath];
				alFields.Add(tn.FullPath);
			}
			return MappingTargetType.FIELD;
		}

		/// <summary>
		/// Generate the mapping rules which is used to convert the generic xml file to sap xml files.
		/// </summary>
		/// <param name="path">path of the mapping rule file</param>
		public void GenerateMappingRule(string path)
		{
			// With no tree loaded, nothing is generated or saved.
			if (m_tvTarget.Nodes.Count == 0)
			{
				return;
			}
			
			try
			{
                // Clears every Source and rebuilds the bindings from m_root, so the stylesheet
                // follows the current source-side mapping properties. Errors in that step are
                // handled inside it, and generation goes on with whatever sources were set.
                BuildMappingStructure();

				string XSLT_NAMESPACE = "http://www.w3.org/1999/XSL/Transform";
				XmlDocument xdoc = new XmlDocument();
				XmlElement xeXSLRoot = (XmlElement)xdoc.CreateElement("xsl", "stylesheet", XSLT_NAMESPACE);
				xeXSLRoot.SetAttribute("version", "1.0");
				xdoc.AppendChild(xeXSLRoot);

				// Declares a top-level CompanyCurrency parameter whose value is supplied when the
				// transform runs.
				XmlElement parentNode = xdoc.CreateElement("xsl:param", XSLT_NAMESPACE);
				parentNode.SetAttribute("name", "CompanyCurrency");
				xeXSLRoot.AppendChild(parentNode);

				parentNode = xdoc.CreateElement("xsl:output", XSLT_NAMESPACE);
				parentNode.SetAttribute("method", "xml");
				xeXSLRoot.AppendChild(parentNode);

				// An empty template matching text() overrides XSLT's built-in rule that copies
				// text to the output. As a result, only explicitly generated values appear.
				parentNode = xdoc.CreateElement("xsl:template", XSLT_NAMESPACE);
				parentNode.SetAttribute("match", "text()");
				xeXSLRoot.AppendChild(parentNode);

				//xe represents the element which is added for the root node of target tree 
				parentNode = xdoc.CreateElement("xsl:template", XSLT_NAMESPACE);
				// The single root node (BankStatements) becomes the output's root element inside
				// the "/" template.
				TreeNode trRoot = m_tvTarget.Nodes[0];
				NodeInfo niRoot = (NodeInfo)trRoot.Tag;

				parentNode.SetAttribute("match", "/");
				xeXSLRoot.AppendChild(parentNode);

				XmlElement xe = xdoc.CreateElement("xsl:element", XSLT_NAMESPACE);
				xe.SetAttribute("name", trRoot.Text);
				parentNode.AppendChild(xe);

				Hashtable htVar = new Hashtable();
				ArrayList alCallTemplates = new ArrayList();

				// BuildMappingStructure set this to a NODE operand holding "/" plus m_root.NodeID,
				// so the prefix is normally non-null.
				IMappingUnit moSrcRoot = niRoot.Source;
				string szSrcXPathPrefix = null;
				if (moSrcRoot != null && moSrcRoot is MappingOperand)
				{
					szSrcXPathPrefix = ((MappingOperand)moSrcRoot).Value;
				}
				string szCurrentElement = "";
				if (szSrcXPathPrefix != null)
				{
					// Splitting "/R" gives ["", "R"], and the loop starts at index 1 to skip the
					// empty part. This yields a for-each over R and a variable var_<n>_R bound to
					// "." under key "/R". "/A/B" nests a for-each over B inside one over A, with
					// keys "/A" and "/A/B".
					string[] szNodePath = szSrcXPathPrefix.Split('/');
					for (int inexP = 1; inexP < szNodePath.Length; inexP++)
					{
						string NodeName = szNodePath[inexP];
						szCurrentElement += "/" + NodeName;
						XmlElement xeDet = xdoc.CreateElement("xsl:for-each", XSLT_NAMESPACE);
						xeDet.SetAttribute("select", NodeName);
						xe.AppendChild(xeDet);
						// Each for-each becomes the new container, so the target children are
						// generated inside the innermost loop.
						xe = xeDet;
						XmlElement xs = xdoc.CreateElement("xsl:variable", XSLT_NAMESPACE);
						string szVarName = "var_" + IncrementCount.Value.ToString() + "_" + NodeName;
						xs.SetAttribute("name", szVarName);
						// htVar maps a source path to its XSLT variable name. Node generators look
						// variables up here by ID.
						htVar.Add(szCurrentElement, szVarName);
						xs.SetAttribute("select", ".");
						xe.AppendChild(xs);
					}
				}

				for (int i = 0; i < trRoot.Nodes.Count; i++)
				{
					// All children share alCallTemplates, which collects the names of named
					// templates that the generated rules call.
					GenerateMappingRuleForNode(xe, trRoot.Nodes[i], htVar, alCallTemplates);
				}

				// Each collected name is resolved to templates\<name>.xsl under the application
				// folder. The children of that file's root element are appended to the stylesheet.
				foreach (string ts in alCallTemplates)
				{
					try
					{
						if (File.Exists(Application.StartupPath + "\\templates\\" + ts + ".xsl") == true)
						{
							XmlDocument tempXDoc = new XmlDocument();
							tempXDoc.Load(Application.StartupPath + "\\templates\\" + ts + ".xsl");
							// InnerXml += serializes the stylesheet's content, appends the file's
							// markup and re-parses the result, so the element objects built
							// earlier are replaced.
							xeXSLRoot.InnerXml += tempXDoc.DocumentElement.InnerXml;
						}
						else
						{
							// Thrown only to reach the fallback below, which handles a missing
							// file and a load failure the same way.
							throw new FileNotFoundException();
						}
					}
					catch
					{
						// Generate an empty template
						XmlElement temp = xeXSLRoot.OwnerDocument.CreateElement("xsl:template", XSLT_NAMESPACE);
						// The fallback is a named template taking a "value" parameter and
						// outputting it unchanged, so calls to it still resolve.
						temp.SetAttribute("name", ts);
						XmlElement temp1 = xeXSLRoot.OwnerDocument.CreateElement("xsl:param", XSLT_NAMESPACE);
						temp1.SetAttribute("name", "value");
						temp.AppendChild(temp1);
						XmlElement temp2 = xeXSLRoot.OwnerDocument.CreateElement("xsl:value-of", XSLT_NAMESPACE);
						temp2.SetAttribute("select", "$value");
						temp.AppendChild(temp2);
						xeXSLRoot.AppendChild(temp);
					}
				}
				
				// A null or empty path skips saving, but the log copy below is still written.
				if (path != null && path.Length > 0)
				{
					xdoc.Save(path);
				}

				try
				{
					// for logging
					string temppath = Environment.GetEnvironmentVariable("temp");
					if (temppath == null || temppath.Length == 0)
					{
						// if Windows 2000, use the parent path of LocalApplicationData directory instead
						DirectoryInfo di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
						// Falls back to a "temp" folder beside LocalApplicationData when the TEMP
						// variable is empty or unset.
						temppath = di.Parent.FullName + "\\temp";
					}
					temppath = temppath + "\\SAP Business One Log\\FormatDefinition";
					if (!Directory.Exists(temppath))
					{
						Directory.CreateDirectory(temppath);
					}
					xdoc.Save(temppath + "\\MappingRule.xsl");
				}
				catch
				{
				}
			}
			catch (SystemParameterNotFoundException e)
			{
				// These three exception types get a localized popup plus a log entry. Any other
				// exception is only logged with its stack trace. Both require a form registered
				// for the current thread.
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_2_100"), e.Name));
					form.FDLogger.Write(string.Format("The system parameter '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (ReferenceNumberNotFoundException e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_3_100"), e.Name));
					form.FDLogger.Write(string.Format("The reference no. '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (MappingFunctionParseException e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_METHOD_CHECKING_100"), e.RelevantNode.Name, e.FunctionPart));
					form.FDLogger.Write(string.Format("Mapping method syntax error with node {0}: '{1}'", e.RelevantNode.Name, e.FunctionPart), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (System.Exception e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					form.FDLogger.Write("Error happens when generating the mapping rule. \r\n" + e.ToString(), System.Diagnostics.TraceLevel.Error);
				}
			}
		}

		/// <summary>
		/// Generate the mapping rules which is used to convert the generic xml file to sap xml files.
		/// </summary>
		/// <param name="xe">parameter of XmlElement</param>
		public void GenerateMappingRule(XmlElement xe)
		{
			// Same generation as the path overload, but the stylesheet is appended under the
			// caller's element, and nothing is saved or logged to disk. BuildMappingStructure is
			// not called here, so the caller must have run it first for the sources to be current.
			if (m_tvTarget.Nodes.Count == 0)
			{
				return;
			}
			
			try
			{
				string XSLT_NAMESPACE = "http://www.w3.org/1999/XSL/Transform";
				//xd represents the document of current xsl file
				XmlDocument xd = xe.OwnerDocument;
				XmlElement xeXSLRoot = (XmlElement)xd.CreateElement("xsl", "stylesheet", XSLT_NAMESPACE);
				xeXSLRoot.SetAttribute("version", "1.0");
				// The stylesheet is nested inside xe within xe's own document rather than becoming
				// a document root.
				xe.AppendChild(xeXSLRoot);

				XmlElement parentNode = xd.CreateElement("xsl:param", XSLT_NAMESPACE);
				parentNode.SetAttribute("name", "CompanyCurrency");
				xeXSLRoot.AppendChild(parentNode);

				parentNode = xd.CreateElement("xsl:output", XSLT_NAMESPACE);
				parentNode.SetAttribute("method", "xml");
				xeXSLRoot.AppendChild(parentNode);

				parentNode = xd.CreateElement("xsl:template", XSLT_NAMESPACE);
				parentNode.SetAttribute("match", "text()");
				xeXSLRoot.AppendChild(parentNode);

				//xTarget represents the element which is added for the root node of target tree 
				parentNode = xd.CreateElement("xsl:template", XSLT_NAMESPACE);
				// As in the path overload, the output root element sits in the "/" template, with
				// children generated inside the for-each chain built from the root's source path.
				TreeNode trRoot = m_tvTarget.Nodes[0];
				NodeInfo niRoot = (NodeInfo)trRoot.Tag;

				parentNode.SetAttribute("match", "/");
				xeXSLRoot.AppendChild(parentNode);

				XmlElement xTarget = xd.CreateElement("xsl:element", XSLT_NAMESPACE);
				xTarget.SetAttribute("name", trRoot.Text);
				parentNode.AppendChild(xTarget);

				Hashtable htVar = new Hashtable();
				ArrayList alCallTemplates = new ArrayList();

				IMappingUnit moSrcRoot = niRoot.Source;
				string szSrcXPathPrefix = null;
				if (moSrcRoot != null && moSrcRoot is MappingOperand)
				{
					szSrcXPathPrefix = ((MappingOperand)moSrcRoot).Value;
				}
				string szCurrentElement = "";
				if (szSrcXPathPrefix != null)
				{
					string[] szNodePath = szSrcXPathPrefix.Split('/');
					for (int inexP = 1; inexP < szNodePath.Length; inexP++)
					{
						string NodeName = szNodePath[inexP];
						szCurrentElement += "/" + NodeName;
						XmlElement xeDet = xd.CreateElement("xsl:for-each", XSLT_NAMESPACE);
						xeDet.SetAttribute("select", NodeName);
						xTarget.AppendChild(xeDet);
						xTarget = xeDet;
						XmlElement xs = xd.CreateElement("xsl:variable", XSLT_NAMESPACE);
						string szVarName = "var_" + IncrementCount.Value.ToString() + "_" + NodeName;
						xs.SetAttribute("name", szVarName);
						htVar.Add(szCurrentElement, szVarName);
						xs.SetAttribute("select", ".");
						xTarget.AppendChild(xs);
					}
				}


				// Generation of each child and of the template section below follows the path
				// overload step for step.
				for (int i = 0; i < trRoot.Nodes.Count; i++)
				{
					GenerateMappingRuleForNode(xTarget, trRoot.Nodes[i], htVar, alCallTemplates);
				}

				foreach (string ts in alCallTemplates)
				{
					try
					{
						if (File.Exists(Application.StartupPath + "\\templates\\" + ts + ".xsl") == true)
						{
							XmlDocument tempXDoc = new XmlDocument();
							tempXDoc.Load(Application.StartupPath + "\\templates\\" + ts + ".xsl");
							// The same append-or-fallback as in the path overload: a missing or
							// unloadable template file yields a pass-through template of that
							// name.
							xeXSLRoot.InnerXml += tempXDoc.DocumentElement.InnerXml;
						}
						else
						{
							throw new FileNotFoundException();
						}
					}
					catch
					{
						// Generate an empty template
						XmlElement temp = xeXSLRoot.OwnerDocument.CreateElement("xsl:template", XSLT_NAMESPACE);
						temp.SetAttribute("name", ts);
						XmlElement temp1 = xeXSLRoot.OwnerDocument.CreateElement("xsl:param", XSLT_NAMESPACE);
						temp1.SetAttribute("name", "value");
						temp.AppendChild(temp1);
						XmlElement temp2 = xeXSLRoot.OwnerDocument.CreateElement("xsl:value-of", XSLT_NAMESPACE);
						temp2.SetAttribute("select", "$value");
						temp.AppendChild(temp2);
						xeXSLRoot.AppendChild(temp);
					}
				}
			}
			catch (SystemParameterNotFoundException e)
			{
				// Error handling matches the path overload: localized popups for the three known
				// exceptions, and logging only for anything else.
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_2_100"), e.Name));
					form.FDLogger.Write(string.Format("The system parameter '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (ReferenceNumberNotFoundException e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_3_100"), e.Name));
					form.FDLogger.Write(string.Format("The reference no. '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (MappingFunctionParseException e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_METHOD_CHECKING_100"), e.RelevantNode.Name, e.FunctionPart));
					form.FDLogger.Write(string.Format("Mapping method syntax error with node {0}: '{1}'", e.RelevantNode.Name, e.FunctionPart), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (System.Exception e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					form.FDLogger.Write("Error happens when generating the mapping rule. \r\n" + e.ToString(), System.Diagnostics.TraceLevel.Error);
				}
			}
		}

		/// <summary>
		/// Delegate creating logic for mapping rules of an node to the caller.
		/// </summary>
		/// <param name="xslParent">xsl element generated as parent</param>
		/// <param name="trTgt">target node</param>
		/// <param name="htVar">variable references</param>
		/// <param name="alCallTemplates">template afterwards</param>
		private void GenerateMappingRuleForNode(XmlElement xslParent, TreeNode trTgt, Hashtable htVar, ArrayList alCallTemplates)
		{
			// Emits the XSLT for one target node under xslParent, then recurses into its children
			// with xe, the element that should contain them.
			string XSLT_NAMESPACE = "http://www.w3.org/1999/XSL/Transform";
			XmlElement xe = xslParent;
			NodeInfo ni = (NodeInfo)trTgt.Tag;

			// With no source, a field emits nothing and its children go under xslParent. A folder
			// always gets an xsl:element. A structure gets one unless every child is a field with
			// no NodeMappingFrom; an unmapped table with no children also emits nothing.
			if (ni.Source == null)
			{
				//if node has not source mapped and is not a field node, (create the node directly,) check if any of its children is mapped to source later
				if (ni.NodeType != MappingTargetType.FIELD)
				{
					bool bAllChildNodesAreFields = true;
					if (ni.NodeType == MappingTargetType.STRUCTURE)
					{
						IEnumerator ie = trTgt.Nodes.GetEnumerator();
						while (ie.MoveNext())
						{
							TreeNode trChild = (TreeNode)ie.Current;
							NodeInfo niChild = (NodeInfo)trChild.Tag;
							if (niChild.NodeType != MappingTargetType.FIELD)
							{
								bAllChildNodesAreFields = false;
								break;
							}
							if (niChild.NodeMappingFrom != null)
							{
								bAllChildNodesAreFields = false;
								break;
							}
						}
					}
					else
					{
						// Folders take this branch, so they are always written even when nothing
						// below them is mapped.
						bAllChildNodesAreFields = false;
					}
					
					if (!bAllChildNodesAreFields)
					{
						xe = (XmlElement)xslParent.OwnerDocument.CreateElement("xsl:element", XSLT_NAMESPACE);
						xe.SetAttribute("name", ni.TargetName);
						xslParent.AppendChild(xe);
					}
				}
			}
			else
			{
				IMappingUnit miSrc = ni.Source;
				XmlElement xeParentSrc = xslParent;
				// Conditions come from the bound source object, so NodeMappingFrom is expected to
				// be set whenever Source is. A non-null result wraps this node in xsl:if.
				MappingFunction mf = ni.ParseConditions(ni.NodeMappingFrom.Conditions);
				if (mf != null)
				{
					XmlElement xTemp = mf.GenerateMappingRule(xeParentSrc, htVar, alCallTemplates);
					XmlElement xeChoose = xslParent.OwnerDocument.CreateElement("xsl:if", XSLT_NAMESPACE);
					// The condition's generator must have registered its result variable in htVar
					// under mf.ID. For an ID mapped to var_4_c, the test becomes
					// string($var_4_c)='true'.
					string szCondition = "string($" + htVar[mf.ID] + ")='true'";
					xeChoose.SetAttribute("test", szCondition);
					xTemp.AppendChild(xeChoose);
					xeParentSrc = xeChoose;
				}

				xe = (XmlElement)xslParent.OwnerDocument.CreateElement("xsl:element", XSLT_NAMESPACE);
                xe.SetAttribute("name", ni.TargetName);

				// For node-concat, only the operand at index 0 is generated here, and it is
				// generated inside the new element. The element is written once, and the loop the
				// operand produces runs within it.
				if (miSrc is MappingFunction && ((MappingFunction)miSrc).Name.Equals("node-concat"))
				{
					MappingFunction mfConcat = (MappingFunction)miSrc;
					miSrc = mfConcat.MappingOperands.GetByIndex(0) as IMappingUnit;

					xeParentSrc.AppendChild(xe);
					xeParentSrc = miSrc.GenerateMappingRule(xe, htVar, alCallTemplates);
					xe = xeParentSrc;
				}
				else
				{
					// Otherwise the source's rule (for example a for-each over a node) comes first
					// and the element goes inside what it returns, so the element repeats once per
					// source match.
					xeParentSrc = miSrc.GenerateMappingRule(xeParentSrc, htVar, alCallTemplates);
					xeParentSrc.AppendChild(xe);
				}

				// A field's value is a value-of on the variable registered for its source. With
				// MaxLength 10 and variable var_3_X, the select is substring($var_3_X,1,10).
				if (ni.NodeType == MappingTargetType.FIELD)
				{
					XmlElement xeFinal = (XmlElement)xslParent.OwnerDocument.CreateElement("xsl:value-of", XSLT_NAMESPACE);
					if (miSrc is MappingFunction)
					{
						MappingFunction mf1 = (MappingFunction)miSrc;
						if (mf1.Type == FunctionType.FD
							&& mf1.Name == "FD_Const")
						{
							// For FD_Const the last operand, the RETURN constant, supplies the
							// variable rather than the function itself.
							MappingOperand moConstant = (MappingOperand)mf1.MappingOperands.GetByIndex(mf1.MappingOperands.Count - 1);
							// If no variable was registered under that ID, ToString on the null
							// lookup throws, and generation ends in the caller's catch.
							string szVar = "$" + htVar[moConstant.ID].ToString();
							if (ni.MaxLength > 0)
							{
								szVar = "substring(" + szVar + ",1," + ni.MaxLength + ")";
							}
							xeFinal.SetAttribute("select", szVar);
						}
						else
						{
							string szVar = "$" + htVar[miSrc.ID].ToString();
							if (ni.MaxLength > 0)
							{
								szVar = "substring(" + szVar + ",1," + ni.MaxLength + ")";
							}
							xeFinal.SetAttribute("select", szVar);
						}
					}
					else
					{
						string szVar = "$" + htVar[miSrc.ID].ToString();
						if (ni.MaxLength > 0)
						{
							szVar = "substring(" + szVar + ",1," + ni.MaxLength + ")";
						}
						xeFinal.SetAttribute("select", szVar);
					}
					xe.AppendChild(xeFinal);
					// Any children of a field would be emitted inside the xsl:value-of.
					xe = xeFinal;
				}
			}

			for (int i = 0; i < trTgt.Nodes.Count; i++)
			{
				// Each child gets its own copy of htVar, so variables added while generating one
				// subtree are visible to its descendants but not to its siblings. The template
				// list stays shared.
				GenerateMappingRuleForNode(xe, trTgt.Nodes[i], (Hashtable)htVar.Clone(), alCallTemplates);
			}
		}

		#region Build Mapping Structure
		/// <summary>
		/// Reset the source info of the target tree
		/// </summary>
		/// <param name="tn"></param>
		private void ResetSourceInfo(TreeNode tn)
		{
			// Only Source is cleared; NodeMappingFrom is kept. Nodes without a NodeInfo are
			// skipped, but their children are still visited.
			NodeInfo ni = (NodeInfo)tn.Tag;
			if (ni != null)
			{
				if (ni.Source != null)
				{
					ni.Source = null;
				}
			}

			for (int i = 0; i < tn.Nodes.Count; i++)
			{
				ResetSourceInfo(tn.Nodes[i]);
			}
		}

		/// <summary>
		/// Build the mapping structure represented by the target tree for all segments of the root
		/// </summary>
		public void BuildMappingStructure()
		{
			if (m_tvTarget.Nodes.Count == 0)
			{
				return;
			}

			try
			{
				TreeNode tnRoot = m_tvTarget.Nodes[0];
				// Sources are cleared first, so a mapping removed on the source side no longer
				// appears in the tree.
				ResetSourceInfo(tnRoot);
				// Restarts the counter that GenerateMappingRule folds into variable names.
				IncrementCount.Reset();

				// With NodeID "Stmt", the root source is "/Stmt". Generation turns this into one
				// for-each over Stmt.
				string szRootPath = "/" + m_root.NodeID;
				NodeInfo niRoot = (NodeInfo)tnRoot.Tag;
				niRoot.Source = new MappingOperand(OperandType.NODE, szRootPath);

				for (int i = 0; i < m_root.ChildList.Count; i++)
				{
					// Each top-level child is cast to Segment. Any other type throws and lands in
					// the general catch, which only logs the message.
					Segment seg = (Segment)m_root.ChildList.GetByIndex(i);
					BuildMappingStructure(seg);
				}
			}
			catch (SystemParameterNotFoundException e)
			{
				// Parse, system-parameter and reference-number errors rethrown by the segment pass
				// are shown here as localized popups and logged.
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_2_100"), e.Name));
					form.FDLogger.Write(string.Format("The system parameter '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (ReferenceNumberNotFoundException e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_3_100"), e.Name));
					form.FDLogger.Write(string.Format("The reference no. '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (MappingFunctionParseException e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_METHOD_CHECKING_100"), e.RelevantNode.Name, e.FunctionPart));
					form.FDLogger.Write(string.Format("Mapping method syntax error with node {0}: '{1}'", e.RelevantNode.Name, e.FunctionPart), System.Diagnostics.TraceLevel.Error);
				}
			}
			catch (System.Exception e)
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					form.FDLogger.Write(string.Format("Exception happened, details: '{0}'", e.Message), System.Diagnostics.TraceLevel.Error);
				}
			}
		}

		/// <summary>
		/// Build the mapping structure represented by target tree for <see cref="Segment"/> node
		/// </summary>
		/// <param name="seg">node of Segment</param>
		private void BuildMappingStructure(Segment seg)
		{
			try
			{
				// A segment bound to a missing numbered table such as "...\Line(2)" first gets
				// that node created. If the path still is not indexed, tnSeg is null, and the
				// catch logs the failure and skips the rest of this segment.
				if (seg.HasMapping)
				{
					//if target table doesn't exist, complement them forcedly
					if (!m_htTargetNodes.Contains(seg.MappingTargetTable))
					{
						ComplementTargetNode(seg.MappingTargetTable);
					}
					TreeNode tnSeg = (TreeNode)m_htTargetNodes[seg.MappingTargetTable];

					NodeInfo ni = (NodeInfo)tnSeg.Tag;
					// The target's source becomes the segment's full path. NodeMappingFrom lets
					// generation read the segment's conditions.
					ni.Source = new MappingOperand(OperandType.NODE, seg.GetFullPath());
					ni.NodeMappingFrom = seg;
				}
			
				for (int i = 0; i < seg.ChildList.Count; i++)
				{
					NormalNode nn = (NormalNode)seg.ChildList.GetByIndex(i);
					// Group and normal segments recurse as segments; every other data type is cast
					// to Field.
					switch (nn.DataType)
					{
						case NodeType.SEGGROUP:
							BuildMappingStructure((Segment)nn);
							break;
						case NodeType.NORMALSEG:
							BuildMappingStructure((Segment)nn);
							break;
						default:
							BuildMappingStructure((Field)nn);
							break;
					}
				}
			}
			catch (System.Exception e)
			{
				// A method that does not parse goes on to BuildMappingStructure(), which shows it.
				if (e is MappingFunctionParseException || e is SystemParameterNotFoundException || e is ReferenceNumberNotFoundException)
					throw;
				// Other errors are logged with their stack trace and not rethrown, so the caller's
				// loop goes on with the next segment.
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					form.FDLogger.Write("Error in MappingTargetManager.BuildMappingStructure(Segment). \r\n" + e.ToString(), System.Diagnostics.TraceLevel.Error);
				}
			}
		}

		/// <summary>
		/// Build the mapping structure represented by target tree for <see cref="Field"/> node
		/// </summary>
		/// <param name="fld">Field object</param>
		private void BuildMappingStructure(Field fld)
		{
			// An AtomField reads from its parent's path rather than its own.
			string szSrcFld = fld.GetFullPath();
			if (fld is AtomField)
			{
				szSrcFld = fld.Parent.GetFullPath();
			}

			// A binding needs HasMapping plus non-empty table and field paths. The field path is
			// the index key.
			if (fld.HasMapping
				&& fld.MappingTargetTable.Length > 0
				&& fld.MappingTargetField.Length > 0)
			{
				//if target table doesn't exist, complement them forcedly
				if (!m_htTargetNodes.Contains(fld.MappingTargetField))
				{
					ComplementTargetNode(fld.MappingTargetField);
				}
				// If the field path is still not indexed, tnTgt is null. The exception reaches the
				// segment pass's catch and ends that segment's remaining children.
				TreeNode tnTgt = (TreeNode)m_htTargetNodes[fld.MappingTargetField];

				NodeInfo ni = (NodeInfo)tnTgt.Tag;
                IMappingUnit mf = null;
                if (!fld.MappingUseConstant)
                {
                    // A non-blank method is parsed into a unit. Parser exceptions propagate to the
                    // segment pass, which rethrows the known kinds for the popups.
                    if (fld.MappingMethod.Trim().Length > 0)
                    {
                        MappingFunctionParser.Parse(fld.MappingMethod.Trim(),
                            ref mf,
                            fld);
                    }
                    else
                    {
                        // With no method, the source is the field's own node path.
                        mf = new MappingOperand(OperandType.NODE, szSrcFld);
                    }
                }
                else
                {
                    //when it is a constant value, add a ".../FD_Const[@id=FDID]" element for convenience of target sequence processing
                    MappingFunction mfConst = new MappingFunction("FD_Const", FunctionType.FD);
                    // FD_Const keeps the node path as operand 1 and the constant as operand 2.
                    // Generation selects the last operand's variable.
                    mfConst.AddOperand(1, new MappingOperand(OperandType.NODE, szSrcFld));
                    mfConst.AddOperand(2, new MappingOperand(OperandType.RETURN, fld.MappingConstantValue));
                    mf = mfConst;
                }

				if (fld.MappingTargetOffset > 0)
				{
					// A positive offset joins an FD concat. As in the editor, an existing source
					// that is not an FD concat is kept and this mapping is dropped.
					MappingFunction mfNew = ni.Source == null ? new MappingFunction("concat", FunctionType.FD) : ni.Source as MappingFunction;
					if (mfNew != null && mfNew.Type == FunctionType.FD && mfNew.Name == "concat")
					{
						// Each value is followed by a single-space constant at offset + 0.5.
						// Offsets 1 and 2 give keys 1, 1.5, 2 and 2.5.
						mfNew.AddOperand(fld.MappingTargetOffset, mf);
						mfNew.AddOperand(fld.MappingTargetOffset + 0.5, new MappingOperand(OperandType.CONSTANT, " "));
						ni.Source = mfNew;
						ni.NodeMappingFrom = fld;
					}
				}
				else
				{
					// Without an offset, the field overwrites any earlier source, so the last
					// field processed for a target wins.
					ni.Source = mf;
					ni.NodeMappingFrom = fld;
				}
			}
			else if (fld.HasMapping
				&& fld.MappingTargetTable.Length > 0)
			{
				// A table with no target field cannot be bound, so only a warning is logged.
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					form.FDLogger.Write("Field '" + fld.Name + "' has target table '" + fld.MappingTargetTable + "' without target field. ", System.Diagnostics.TraceLevel.Warning);
				}
			}
			
			for (int i = 0; i < fld.ChildList.Count; i++)
			{
				Field child = (Field)fld.ChildList.GetByIndex(i);
				// Child fields, such as atom fields, are bound the same way.
				BuildMappingStructure(child);
			}
		}
		#endregion

		#region Complement Target Tree
		/// <summary>
		/// Complement the target tree
		/// </summary>
		/// <param name="seg">segment object</param>
		private void ComplementTargetNode(Segment seg)
		{
			// Walks the same shape as the bulk build, but only creates missing numbered target
			// nodes and sets no sources.
			if (seg.HasMapping)
			{
				//if target table doesn't exist, complement them forcedly
				if (!m_htTargetNodes.Contains(seg.MappingTargetTable))
				{
					ComplementTargetNode(seg.MappingTargetTable);
				}
			}

			for (int i = 0; i < seg.ChildList.Count; i++)
			{
				NormalNode nn = (NormalNode)seg.ChildList.GetByIndex(i);
				// The same dispatch as in the build: group and normal segments recurse as
				// segments, and everything else as fields.
				switch (nn.DataType)
				{
					case NodeType.SEGGROUP:
						ComplementTargetNode((Segment)nn);
						break;
					case NodeType.NORMALSEG:
						ComplementTargetNode((Segment)nn);
						break;
					default:
						ComplementTargetNode((Field)nn);
						break;
				}
			}
		}

		/// <summary>
		/// Complement the target tree
		/// </summary>
		public void ComplementTargetTree()
		{
			// Run over all top-level segments so that every numbered target that a mapping names
			// exists before bindings are made.
			for (int i = 0; i < m_root.ChildList.Count; i++)
			{
				Segment seg = (Segment)m_root.ChildList.GetByIndex(i);
				ComplementTargetNode(seg);
			}
		}

		/// <summary>
		/// Complement the target tree
		/// </summary>
		/// <param name="fld">field object</param>
		private void ComplementTargetNode(Field fld)
		{
			// Only the target field path is complemented, because table nodes are created by the
			// segment pass.
			if (fld.HasMapping && fld.MappingTargetTable.Length > 0)
			{
				if (!m_htTargetNodes.Contains(fld.MappingTargetField))
				{
					ComplementTargetNode(fld.MappingTargetField);
				}
			}
		
			for (int i = 0; i < fld.ChildList.Count; i++)
			{
				Field child = (Field)fld.ChildList.GetByIndex(i);
				ComplementTargetNode(child);
			}
		}

		/// <summary>
		/// Complement the target tree
		/// </summary>
		/// <param name="str">Complement target tree with some string</param>
		private void ComplementTargetNode(string str)
		{
			// Paths already indexed need no work.
			if (m_htTargetNodes.Contains(str))
			{
				return;
			}

			// Each "(digits)" match marks a numbered copy. Matches are handled left to right, and
			// each prefix is taken from the start of str, so outer copies are made before inner
			// ones.
			Regex regex = new Regex(@"\(\d+\)");
			MatchCollection mc = regex.Matches(str);
			IEnumerator ie = mc.GetEnumerator();
			int nIndex = 0;
			while (ie.MoveNext())
			{
				Match m = (Match)ie.Current;
				// For "BankStatements\Line(2)\Amount", the prefix is "BankStatements\Line(2)", and
				// the base node is "BankStatements\Line".
				string szTemplatePathName = str.Substring(nIndex, m.Index+m.Length-nIndex);
				nIndex = 0;
				if (!m_htTargetNodes.Contains(szTemplatePathName))
				{
					string szNodeFullPath = szTemplatePathName.Substring(0, szTemplatePathName.Length - m.Length);
					// The unnumbered base node must be indexed. If it is not, tnDuplication is
					// null and the dereference below throws.
					TreeNode tnDuplication = (TreeNode)m_htTargetNodes[szNodeFullPath];
					NodeInfo ndDuplication = (NodeInfo)tnDuplication.Tag;

					TreeNode tn = new TreeNode();
					
					string szCount = m.Captures[0].Value;
					// "(12)" gives "12" and then 12.
					int nCount = int.Parse(szCount.Substring(1, szCount.Length-2));
					
					// build a structure copied from the original one without duplicate information
					CloneChildTreeNode(tnDuplication, tn, true);
					
					//set duplicate values
					ndDuplication.Duplicate(nCount, tn);

					TreeNode tnNext = tnDuplication.NextNode;
					// Matches sibling paths that equal the base path followed by "(n)", and
					// captures n.
					Regex nr = new Regex(RegexEscaping.Escape(tnDuplication.FullPath.Replace("\\", "\\\\"))+ @"\((\d+)\)");
					Match tm = null;
					if (tnNext != null)
                    {
                        tm = nr.Match(tnNext.FullPath);
                    }

					// Skips siblings numbered up to nCount. With siblings Line, Line(1), Line(3),
					// Header and nCount 2, the walk passes Line(1), stops at Line(3), and the copy
					// goes before it.
					while (tnNext != null && tm != null && tm.Success)
					{
						int nOrder = int.Parse(tm.Groups[1].Value);
						if (nCount < nOrder)
						{
							break;
						}
						
						tnNext = tnNext.NextNode;
						if (tnNext != null)
						{
							tm = nr.Match(tnNext.FullPath);
						}
					}

					if (tnNext != null)
					{
                        TreeNode tnParent = tnDuplication.Parent;
						// The walk also stops at the first non-matching sibling, so the copy is
						// placed right after the existing numbered run.
						tnParent.Nodes.Insert(tnParent.Nodes.IndexOf(tnNext), tn);
					}
					else
					{
                        TreeNode tnParent = tnDuplication.Parent;
						tnParent.Nodes.Insert(tnParent.Nodes.Count, tn);
					}

					// The new subtree's paths are not indexed yet. A full rebuild registers them
					// and keeps m_alTables in tree order.
					m_alTables.Clear();
					m_htFieldsInTables.Clear();
					m_htTargetNodes.Clear();
					ReBuildTargetTree(m_tvTarget.Nodes[0]);
				}
			}
		}
		#endregion

		#region Miscellaneous Operations
		/// <summary>
		/// Clone the tree node <see cref="TreeNode">tnSrc</see>
		/// </summary>
		/// <param name="tnSrc">source <see cref="TreeNode">TreeNode</see></param>
		/// <param name="tnTgt">target <see cref="TreeNode">TreeNode</see></param>
		/// <param name="cloneChildren">cloneChildren</param>
		private void CloneChildTreeNode(TreeNode tnSrc, TreeNode tnTgt, bool cloneChildren)
		{
			// Copies text and a NodeInfo clone, then recurses into the children. The new nodes are
			// in no index until the next ReBuildTargetTree.
			tnTgt.Text = tnSrc.Text;
            NodeInfo ni = (NodeInfo)tnSrc.Tag;
            tnTgt.Tag = ni.Clone();
			if (cloneChildren)
			{
				for (IEnumerator ie = tnSrc.Nodes.GetEnumerator(); ie.MoveNext();)
				{
					TreeNode srcChild = (TreeNode)ie.Current;
					
					TreeNode tnChild = new TreeNode();
					// Each child is added before recursing, so its FullPath is already correct
					// below.
					tnTgt.Nodes.Add(tnChild);

					CloneChildTreeNode(srcChild, tnChild, cloneChildren);
				}
			}
		}

		/// <summary>
		/// Reset all the mapping in the target tree
		/// </summary>
		/// <param name="tn">resetting tn</param>
		private void ResetMapping(TreeNode tn)
		{
			// Clears HasMapping on the source object bound to each node in the subtree, so the
			// source side no longer claims a target that is about to be removed.
			NodeInfo ni = (NodeInfo)tn.Tag;
			if (ni.NodeMappingFrom != null)
			{
				ni.NodeMappingFrom.HasMapping = false;
			}
						
			for (IEnumerator ie = tn.Nodes.GetEnumerator(); ie.MoveNext();)
			{
				TreeNode tnChild = (TreeNode)ie.Current;
				ResetMapping(tnChild);
			}
		}

		/// <summary>
		/// Rebuild the target tree
		/// </summary>
		/// <param name="tn">node</param>
		private void ReBuildTargetTree(TreeNode tn)
		{
			// As when the tree is loaded, every node is registered by path, folders included,
			// and a field is listed only under a parent that is a table.
			NodeInfo ni = (NodeInfo)tn.Tag;
			m_htTargetNodes.Add(tn.FullPath, tn);
			if (ni.NodeType == MappingTargetType.STRUCTURE)
			{
				m_alTables.Add(tn.FullPath);
				m_htFieldsInTables.Add(tn.FullPath, new ArrayList());
			}
			else if (ni.NodeType == MappingTargetType.FIELD && m_htFieldsInTables.Contains(tn.Parent.FullPath))
			{
				ArrayList alFields = (ArrayList)m_htFieldsInTables[tn.Parent.FullPath];
				alFields.Add(tn.FullPath);
			}

			// The preorder walk fills m_alTables in tree order, which is the order GetTables
			// returns. A duplicate path makes Add throw.
			for (IEnumerator ie = tn.Nodes.GetEnumerator(); ie.MoveNext();)
			{
				TreeNode child = (TreeNode)ie.Current;
				ReBuildTargetTree(child);
			}
		}
		#endregion

		#region IMappingTargetManager Interface

		/// <summary>
		/// Build the mapping structure for target tree node tn and pnt to the corresponding segment of the source side.
		/// </summary>
		/// <param name="seg">segment obejct</param>
		/// <param name="table">target table</param>
		public bool BuildMappingStructure(ref Segment seg, string table)
		{
            // Returns false only when the user cancels the dialog. An unknown table returns true
            // with nothing changed.
            bool bContinue = true;

			if (m_htTargetNodes.Contains(table))
			{
				TreeNode tn = (TreeNode)m_htTargetNodes[table];

				NodeInfo ni = (NodeInfo)tn.Tag;
                // A free target is bound to the segment directly, with no dialog.
                if (ni.Source == null)
                {
                    ni.Source = new MappingOperand(OperandType.NODE, seg.GetFullPath());
                    ni.NodeMappingFrom = seg;
                    seg.MappingTargetTable = table;
                }
                else
                {
                    string str = table;
                    // The dialog shows the last path part: "BankStatements\Line" gives "Line".
                    int nIndex = table.LastIndexOf("\\");
                    if (nIndex != -1)
                        str = str.Substring(nIndex + 1);

                    FormMappingAction line = new FormMappingAction(m_root.FDResourceManager, ni.NodeMappingFrom.Name, str);
                    DialogResult tmpResult = line.ShowDialog();

                    // Yes replaces the current owner and clears its HasMapping. No binds the
                    // segment to a new numbered copy instead.
                    if (tmpResult == DialogResult.Yes)
                    {
                        ni.Source = new MappingOperand(OperandType.NODE, seg.GetFullPath());
                        ni.NodeMappingFrom.HasMapping = false;
                        ni.NodeMappingFrom = seg;
                        seg.MappingTargetTable = table;
                    }
                    else if (tmpResult == DialogResult.No)
                    {
                        TreeNode tnSubTgt = new TreeNode();
                        this.CloneChildTreeNode(tn, tnSubTgt, true);

                        // The NodeInfo that Duplicate returns for the copy takes the segment as
                        // its source.
                        NodeInfo nf = ni.Duplicate(tnSubTgt);
                        nf.NodeMappingFrom = seg;
                        nf.Source = new MappingOperand(OperandType.NODE, seg.GetFullPath());

                        TreeNode tnNext = tn.NextNode;
                        string szTable = tn.FullPath;
                        // "A\Line(2)" becomes "A\Line", so the walk below skips every existing
                        // numbered sibling of the base.
                        int nBracketIndex = szTable.LastIndexOf("(");
                        if (nBracketIndex != -1)
                            szTable = szTable.Substring(0, nBracketIndex);

                        // Backslashes are doubled so that path separators match literally in the
                        // pattern.
                        Regex reg = new Regex(szTable.Replace("\\", "\\\\") + "\\(\\d+\\)");
                        while (tnNext != null && reg.Match(tnNext.FullPath).Success)
                            tnNext = tnNext.NextNode;

                        if (tnNext != null)
						{
                            TreeNode tnParent = tn.Parent;
							tnParent.Nodes.Insert( tnParent.Nodes.IndexOf(tnNext), tnSubTgt );
							seg.MappingTargetTable = tnSubTgt.FullPath;
                            // The lists are rebuilt a few lines below, so this insertion only
                            // matters until then; when tnNext is a field or folder, not a table,
                            // the copy goes at the end.
                            int nTableIndex = m_alTables.IndexOf(tnNext.FullPath);
                            m_alTables.Insert(nTableIndex == -1 ? m_alTables.Count : nTableIndex, tnSubTgt.FullPath);
                        }
						else
						{
                            TreeNode tnParent = tn.Parent;
							tnParent.Nodes.Insert( tnParent.Nodes.Count, tnSubTgt );
                            seg.MappingTargetTable = tnSubTgt.FullPath;
							 m_alTables.Add( tnSubTgt.FullPath );
                        }
                        // The rebuild replaces the list updates above and indexes the copy's
                        // subtree.
                        m_alTables.Clear();
				        m_htFieldsInTables.Clear();
				        m_htTargetNodes.Clear();
				        this.ReBuildTargetTree(m_tvTarget.Nodes[0]);
                    }
                    else
                        bContinue = false;
                }
			}
            return bContinue;
		}

		/// <summary>
		/// Build the mapping structure for target tree node tn and pnt to the corresponding field of the source side.
		/// </summary>
		/// <param name="fld">parameter of Field</param>
		/// <param name="table">target table</param>
		/// <param name="field">target field</param>
        public bool BuildMappingStructure(ref Field fld, string table, string field)
		{
            // Returns false when the dialog is cancelled or the method does not parse. An unknown
            // field path returns true with nothing changed.
            bool bContinue = true;
			if (m_htTargetNodes.Contains(field))
			{
				TreeNode tn = (TreeNode)m_htTargetNodes[field];
				NodeInfo ni = (NodeInfo)tn.Tag;

	            IMappingUnit mf = null;
                if (!fld.MappingUseConstant)
                {
				    if (fld.MappingMethod.Trim().Length > 0)
				    {
					    try
					    {
						    // Parse errors are reported here rather than rethrown. mf then stays
						    // null, and the method returns false below.
						    MappingFunctionParser.Parse(fld.MappingMethod.Trim(),
							    ref mf,
							    fld);
					    }
						catch (SystemParameterNotFoundException e)
						{
							FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
							if (form != null)
							{
								ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_2_100"), e.Name));
								form.FDLogger.Write(string.Format("The system parameter '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
							}
						}
						catch (ReferenceNumberNotFoundException e)
						{
							FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
							if (form != null)
							{
								ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_3_100"), e.Name));
								form.FDLogger.Write(string.Format("The reference no. '{0}' does not exist on node {1}.", e.Name, e.RelevantNode.Name), System.Diagnostics.TraceLevel.Error);
							}
						}
						catch (MappingFunctionParseException e)
						{
							FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
							if (form != null)
							{
								ExceptionHelper.PopupErrorMessage(string.Format(form.FDResourceManager.GetString("FD_TXT_METHOD_CHECKING_100"), e.RelevantNode.Name, e.FunctionPart));
								form.FDLogger.Write(string.Format("Mapping method syntax error with node {0}: '{1}'", e.RelevantNode.Name, e.FunctionPart), System.Diagnostics.TraceLevel.Error);
							}
						}
						catch (System.Exception e)
						{
							FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
							if (form != null)
							{
								form.FDLogger.Write("Error happens when generating the mapping rule. \r\n" + e.ToString(), System.Diagnostics.TraceLevel.Error);
							}
						}
				    }
				    else
				    {
					    // With no method, the source is the field's own node path. Atom fields are
					    // not redirected to their parent here.
					    mf = new MappingOperand(OperandType.NODE, fld.GetFullPath());
				    }
                }
                else
                {
                    // Same FD_Const shape as the bulk build: the node path as operand 1 and the
                    // constant value as operand 2.
                    MappingFunction mfConst = new MappingFunction("FD_Const", FunctionType.FD);
                    mfConst.AddOperand(1, new MappingOperand(OperandType.NODE, fld.GetFullPath()));
                    mfConst.AddOperand(2, new MappingOperand(OperandType.RETURN, fld.MappingConstantValue));
                    mf = mfConst;
                }

                // The method did not parse; the error has been shown above.
                if (mf == null)
                    return false;

				bool bDuplicate = false;
				IMappingUnit mfSrc = ni.Source;
				if (fld.MappingTargetOffset > 0)
				{
					MappingFunction mfNew;
					// When the target is free or already owned by this field, a new concat holding
					// only this field replaces the old source, including any concat that held
					// other fields.
					if (mfSrc == null
						|| ni.NodeMappingFrom == fld)
					{
						try
						{
							mfNew = new MappingFunction("concat", FunctionType.FD);
							mfNew.AddOperand(fld.MappingTargetOffset, mf);
							mfNew.AddOperand(fld.MappingTargetOffset + 0.5, new MappingOperand(OperandType.CONSTANT, " "));
							mf = mfNew;

							ni.Source = mf;
							ni.NodeMappingFrom = fld;
						}
						catch
						{
							// AddOperand throwing is reported as an existing target sequence.
							// Whatever was added before the throw stays.
							ExceptionHelper.PopupErrorMessage("target sequence " + fld.MappingTargetOffset + " exists.");
						}
					}
					else
					{
						if (mfSrc is MappingFunction)
						{
							// An existing FD concat gains this field's value and space.
							// NodeMappingFrom keeps the earlier owner, and any other kind of
							// existing source is left as it is.
							mfNew = (MappingFunction)mfSrc;
							if (mfNew.Type == FunctionType.FD
								&& mfNew.Name == "concat")
							{
								try
								{
									mfNew.AddOperand(fld.MappingTargetOffset, mf);
									mfNew.AddOperand(fld.MappingTargetOffset + 0.5, new MappingOperand(OperandType.CONSTANT, " "));
								}
								catch
								{
									ExceptionHelper.PopupErrorMessage("target sequence " + fld.MappingTargetOffset + " exists.");
								}
								mf = mfNew;
								ni.Source = mf;
							}
						}
					}
				}
				else if (ni.NodeMappingFrom != fld && mfSrc != null)
				{
					bDuplicate = true;
				}
				else
				{
					// A free target, or one already owned by this field, is simply overwritten.
					ni.Source = mf;
					ni.NodeMappingFrom = fld;
				}

				if (bDuplicate)
				{
					string str = field;
					int nIndex = field.LastIndexOf("\\");
					if (nIndex != -1 )
						str = str.Substring(nIndex+1);

					
					// The dialog names the current owner and the last path part of the target
					// field.
					FormMappingAction line = new FormMappingAction(m_root.FDResourceManager, ni.NodeMappingFrom.Name, str);
					DialogResult tmpResult  = line.ShowDialog();
					if( tmpResult == DialogResult.Yes)
                    {
						ni.Source = mf;
                        ni.NodeMappingFrom.HasMapping = false;
						ni.NodeMappingFrom = fld;
                     }
					else if( tmpResult == DialogResult.No )
                    {
                        // The field copy starts as an empty node without cloned children.
                        // Duplicate supplies the NodeInfo that receives this field's source.
                        TreeNode tnSubTgt = new TreeNode();

                        NodeInfo nf = ni.Duplicate(tnSubTgt);
                        nf.NodeMappingFrom = fld;
                        nf.Source = mf;

                        TreeNode tnNext = tn.NextNode;
                        string szTable = tn.FullPath;
                        int nBracketIndex = szTable.LastIndexOf("(");
                        if (nBracketIndex != -1)
                            szTable = szTable.Substring(0, nBracketIndex);

                        // Skips existing numbered siblings so that the copy follows the last of
                        // them.
                        Regex reg = new Regex(szTable.Replace("\\", "\\\\") + "\\(\\d+\\)");
                        while (tnNext != null && reg.Match(tnNext.FullPath).Success)
    						tnNext = tnNext.NextNode;

                        if (tnNext != null)
						{
                            TreeNode tnParent = tn.Parent;
							tnParent.Nodes.Insert( tnParent.Nodes.IndexOf(tnNext), tnSubTgt );
							// The field now points at the copy's path, which is indexed by the
							// rebuild below.
							fld.MappingTargetField = tnSubTgt.FullPath;
						}
						else
						{
                            TreeNode tnParent = tn.Parent;
							tnParent.Nodes.Insert( tnParent.Nodes.Count, tnSubTgt );
							fld.MappingTargetField = tnSubTgt.FullPath;
						}

                        m_alTables.Clear();
                        m_htFieldsInTables.Clear();
                        m_htTargetNodes.Clear();
				        this.ReBuildTargetTree(m_tvTarget.Nodes[0]);
					}
                    else
                    {
                        // Cancel leaves the target unchanged.
                        bContinue = false;
                    }
                }
			}
            return bContinue;
		}

		/// <summary>
		/// Adjust the target tree
		/// </summary>
		/// <param name="table">table name</param>
		public void AdjustTargetTree(string table)
		{
			// An empty table name is ignored; an unknown one is logged as an error.
			if (table.Length == 0)
			{
				return;
			}

			if (!m_htTargetNodes.Contains(table))
			{
				FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (form != null)
				{
					form.FDLogger.Write("target table '" + table + "' doesn't exist in the target tree.", System.Diagnostics.TraceLevel.Error);
				}
				return;
			}
			TreeNode tn = (TreeNode)m_htTargetNodes[table];
			NodeInfo ni = (NodeInfo)tn.Tag;
			
			// When AdjustDuplicates reports true, the whole subtree is dropped. Its sources first
			// lose HasMapping, then the node is removed and every index is rebuilt.
			if (ni.AdjustDuplicates())
			{
				ResetMapping(tn);
				tn.Parent.Nodes.Remove(tn);
				m_alTables.Clear();
				m_htFieldsInTables.Clear();
				m_htTargetNodes.Clear();
				ReBuildTargetTree(m_tvTarget.Nodes[0]);
			}
		}
		#endregion


		#region IMappingTargetManager Members

		/// <summary>
		/// Get the tables of the target tree
		/// </summary>
		/// <returns>list of table paths</returns>
		public System.Collections.IList GetTables()
		{
			// Returns the live list rather than a copy. Rebuilds clear and refill this same
			// instance, so callers see later changes.
			return m_alTables;
		}

		/// <summary>
		/// Get the fields registered for a table of the target tree
		/// </summary>
		/// <param name="table">table path</param>
		/// <returns>list of field paths</returns>
		public System.Collections.IList GetFieldsInTable(string table)
		{
			try
			{
				// An unknown table gives null without an exception. A returned list is replaced,
				// not refilled, on the next rebuild, so it can go stale.
				return (ArrayList)m_htFieldsInTables[table];
			}
			catch (System.Exception e)
			{
				ExceptionHelper.PopupErrorMessage(e.ToString());
				return null;
			}
		}

		/// <summary>
		/// No description is provided for target elements
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public string GetDescription(string element)
		{
			// Always null.
			return null;
		}

		#endregion
	}
}
