/*
 * xUnit tests that drive a live FormFDT window through Ui.Run. Each case starts with miNew_Click
 * and then checks one area: node nesting rules, mapping targets, node tabs, the edit menu, drag
 * and drop, or saving and loading. Helpers from FormTests and Ui add named nodes, read private
 * fields and call private methods by name, and answer dialogs. Each Ui.Answer is placed before the
 * step that opens its dialog. Temporary files go under the temp folder and are deleted after use.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using FormatDefinition.Data;
using FormatDefinition.Data.Mapping;
using FormatDefinition.UserControls;
using Xunit;

namespace FormatDefinition.Tests
{
	public class FormatTreeTests
	{
		/// <summary>A root holding a node of every kind, made as the add menus make them.</summary>
		internal static IData[] NewTreeOfEveryKind(FormFDT fdt)
		{
			// The root is read only after the New command has run, so it is the root that command
			// left on the window.
			fdt.miNew_Click(null, EventArgs.Empty);
			Root root = fdt.FormatRoot;
			IData group = root.AddChildNode(NodeType.SEGGROUP);
			IData seg = group.AddChildNode(NodeType.NORMALSEG);
			IData fld = seg.AddChildNode(NodeType.NORMALFLD);
			IData con = seg.AddChildNode(NodeType.CONFLD);
			IData calc = seg.AddChildNode(NodeType.TECHFLD);
			// The result node is added under the conditional field, not under the segment.
			IData result = con.AddChildNode(NodeType.ATOMFLD);
			return new IData[] { root, group, seg, fld, con, calc, result };
		}

		[Fact]
		public void NodesHoldOnlyTheKindsTheAddMenusOffer()
		{
			Ui.Run(fdt =>
			{
				IData[] n = NewTreeOfEveryKind(fdt);
				// root, group, segment, field, conditional, calculated, result
				string[] expected = {
					"0110000", "0110000", "0001110", "0000000", "0000001", "0000000", "0000000" };
				// Row i, column j is 1 when n[i] may contain n[j]. For example, the segment row
				// 0001110 allows field, conditional and calculated children, and the conditional
				// row 0000001 allows only result nodes.
				for (int i = 0; i < n.Length; i++)
				{
					StringBuilder row = new StringBuilder();
					foreach (IData child in n)
						row.Append(Node.CanContain(n[i], child) ? '1' : '0');
					Assert.Equal(expected[i], row.ToString());
				}
			});
		}

		[Fact]
		public void NewFormatListsTheThreeTargetTables()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				// The order matters: the tables are expected from the outermost path to the
				// innermost.
				Assert.Equal(new[] {
					"BankStatements\\BankStatement",
					"BankStatements\\BankStatement\\Rows\\BankStatementRow",
					"BankStatements\\BankStatement\\Rows\\BankStatementRow\\Payments\\MultiPayment" },
					fdt.FormatRoot.MappingTargetManager.GetTables().Cast<string>());
				Assert.Contains("BankStatements\\BankStatement\\Rows\\BankStatementRow\\Amount",
					fdt.FormatRoot.MappingTargetManager.GetFieldsInTable("BankStatements\\BankStatement\\Rows\\BankStatementRow").Cast<string>());
			});
		}

		[Fact]
		public void DuplicatedTargetTableIsRegisteredBesideFoldersAndFields()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				string xml = Path.GetTempFileName();
				// In this target file, BankStatements and Extra carry abstract="true", and the
				// table BankStatement sits between the leaf Note and the folder Extra.
				File.WriteAllText(xml, "<MappingTargets><target><BankStatements abstract=\"true\"><Note/><BankStatement><Amount/></BankStatement>"
					+ "<Extra abstract=\"true\"><Text/></Extra></BankStatements></target></MappingTargets>");
				MappingTargetManager targets = new MappingTargetManager(xml, fdt.FormatRoot);
				// The file is deleted right after construction, so everything below relies only on
				// what the constructor read.
				File.Delete(xml);
				string table = "BankStatements\\BankStatement";
				Segment first = (Segment)FormTests.Add(fdt.FormatRoot, NodeType.NORMALSEG, "A");
				Segment second = (Segment)FormTests.Add(fdt.FormatRoot, NodeType.NORMALSEG, "B");
				// The segment is passed by ref because the call takes it as a ref parameter.
				Assert.True(targets.BuildMappingStructure(ref first, table));
				// the second segment asks for a copy of the table, which lands before the folder Extra
				Ui.Answer("FormMappingAction", DialogResult.No, null);
				Assert.True(targets.BuildMappingStructure(ref second, table));
				// The copy is named after the table path plus (1), and its field becomes
				// BankStatement(1)\Amount.
				Assert.Equal(table + "(1)", second.MappingTargetTable);
				Assert.Equal(new[] { table, table + "(1)" }, targets.GetTables().Cast<string>());
				Assert.Equal(new[] { table + "(1)\\Amount" }, targets.GetFieldsInTable(table + "(1)").Cast<string>());
				// The private node table is read by name to check that the folder Extra is still
				// registered after the copy was inserted.
				Assert.True(((System.Collections.Hashtable)Ui.Get(targets, "m_htTargetNodes")).Contains("BankStatements\\Extra"));

				// Removing a copy renumbers a later one that has no source yet.
				NodeInfo head = new NodeInfo(MappingTargetType.STRUCTURE, "Row");
				TreeNode copy1 = new TreeNode(), copy2 = new TreeNode();
				// Only the first copy gets a source, so removing it through AdjustDuplicates must
				// rename the second copy's tree node to Row(1).
				NodeInfo removed = head.Duplicate(copy1);
				removed.NodeMappingFrom = (NormalNode)first;
				head.Duplicate(copy2);
				Assert.True(removed.AdjustDuplicates());
				Assert.Equal("Row(1)", copy2.Text);
			});
		}

		[Fact]
		public void MappingRuleKeepsEachFieldsSourceAndIsWrittenToThePathGiven()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				Root root = fdt.FormatRoot;
				string statement = "BankStatements\\BankStatement";
				NormalNode seg = FormTests.Add(root, NodeType.NORMALSEG, "HDR");
				seg.HasMapping = true;
				seg.MappingTargetTable = statement;
				// Each call adds a field located by \d+ under the segment and maps it to a field
				// of the statement table. The offset is passed through unchanged; the calls below
				// use -1 and 2.
				Func<string, int, Field> mapped = (field, offset) =>
				{
					Field f = (Field)FormTests.Add(seg, NodeType.NORMALFLD, "\\d+");
					f.HasMapping = true;
					f.MappingTargetTable = statement;
					f.MappingTargetField = statement + "\\" + field;
					f.MappingTargetOffset = offset;
					return f;
				};
				Field plain = mapped("AccountNumber", -1);
				mapped("AccountNumber", 2);
				Field currency = mapped("Currency", -1);
				root.MappingTargetManager.BuildMappingStructure();
				// This is the first table node under the first top node. Its first child must keep
				// the offset -1 field, not the offset 2 one, and its fourth child must get the
				// Currency field.
				TreeNode target = ((MappingTargetManager)root.MappingTargetManager).m_tvTarget.Nodes[0].Nodes[0];
				Assert.Same(plain, ((NodeInfo)target.Nodes[0].Tag).NodeMappingFrom);
				Assert.Same(currency, ((NodeInfo)target.Nodes[3].Tag).NodeMappingFrom);

				string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xsl");
				root.MappingTargetManager.GenerateMappingRule(path);
				XmlDocument rule = new XmlDocument();
				rule.Load(path);
				File.Delete(path);
				// Only the root element's local name of the written file is checked.
				Assert.Equal("stylesheet", rule.DocumentElement.LocalName);

				// A method naming a reference number that no node holds is reported, not dropped.
				Field named = mapped("Currency", -1);
				named.MappingMethod = "%R1";
				bool shown = false;
				// The handler sets shown when the message box opens, which proves the build
				// reported the unknown reference.
				Ui.Answer("MessageBoxForm", DialogResult.OK, box => shown = true);
				root.MappingTargetManager.BuildMappingStructure();
				Assert.True(shown);

				// A source path with no bound ancestor fails instead of looping.
				Exception error = null;
				// A separate background thread with a 10-second Join turns an endless loop into a
				// failed assertion instead of a hung run, and IsBackground keeps such a thread
				// from holding the process open.
				System.Threading.Thread generate = new System.Threading.Thread(() =>
				{
					try { new MappingOperand(OperandType.NODE, "/X/Y").GenerateMappingRule(new XmlDocument().CreateElement("r"), new System.Collections.Hashtable(), new System.Collections.ArrayList()); }
					catch (Exception e) { error = e; }
				});
				generate.Name = Guid.NewGuid().ToString();
				generate.IsBackground = true;
				generate.Start();
				Assert.True(generate.Join(TimeSpan.FromSeconds(10)));
				Assert.IsType<ArgumentOutOfRangeException>(error);
			});
		}

		[Fact]
		public void NodeTabsKeepEveryPageWhenTheNodeChanges()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				TreeView tree = ((FormatTreeUserCtrl)Ui.Get(fdt, "ucFormatTree")).TreeView;
				object tabs = Ui.Get(fdt, "ucNodeInfoTabCtrl");
				TabControl tabctrl = (TabControl)Ui.Get(tabs, "tabctrl");
				// Joins the tab page names with their first two characters removed, so tpGeneral
				// gives General.
				Func<string> pages = () => string.Join(",", tabctrl.TabPages.Cast<TabPage>().Select(p => p.Name.Substring(2)));
				// DoEvents after PerformClick lets the queued UI messages run before the next
				// check.
				Action<string> click = item => { ((MenuItem)Ui.Get(fdt, item)).PerformClick(); Application.DoEvents(); };
				tree.SelectedNode = tree.Nodes[0];
				// Switches an attributes control to manual locating and types a regex into it,
				// focusing the box first as typing would.
				Action<string, string> locate = (attributes, regex) =>
				{
					object attr = Ui.Get(tabs, attributes);
					Ui.Call(attr, "set_LocatingOption", LocatingOptions.MANUAL);
					TextBox box = (TextBox)Ui.Get(attr, "txtboxRegex");
					box.Focus();
					box.Text = regex;
					Application.DoEvents();
				};
				click("miAddSeg");
				TreeNode seg = tree.SelectedNode;
				locate("ucNormSegAttr", "ROW");
				click("miAddTechFld");
				// A calculated field shows Aggregation in place of Attributes, and selecting the
				// segment again must bring Attributes back.
				Assert.Equal("General,Aggregation,Conditions,Mapping", pages());
				tree.SelectedNode = seg;
				Assert.Equal("General,Attributes,Conditions,Mapping", pages());

				click("miAddConFld");
				// Attributes is the selected page when the result node is added, which has no
				// Attributes page. The checks below show that no page is lost afterwards.
				tabctrl.SelectedTab = (TabPage)Ui.Get(tabs, "tpAttributes");
				locate("ucNormFldAttr", "[CD]");
				click("miAddAtomFld");
				Assert.Equal("General,Conditions,Mapping", pages());
				// The tree node's ImageIndex holds the node type constant, as the tree nodes built
				// in the drag test also do.
				Assert.Equal(NodeType.ATOMFLD, tree.SelectedNode.ImageIndex);
				tree.SelectedNode = seg;
				Application.DoEvents();
				Assert.Equal("General,Attributes,Conditions,Mapping", pages());
			});
		}

		[Fact]
		public void EditMenuCopiesMovesAndDeletesTreeNodes()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				FormTests.Add(FormTests.Add(fdt.FormatRoot, NodeType.NORMALSEG, "A"), NodeType.NORMALFLD, "A");
				FormTests.Add(fdt.FormatRoot, NodeType.NORMALSEG, "A");
				fdt.FormatRoot.FormatCode = "EDIT";
				string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bfp");
				fdt.FormatRoot.SaveFormatTree(path);
				FormatTreeUserCtrl ctrl = (FormatTreeUserCtrl)Ui.Get(fdt, "ucFormatTree");
				// Opening the saved file builds the TreeView, giving tree nodes whose Tag holds
				// the data nodes.
				Assert.True(ctrl.OpenFormatTree(path));
				File.Delete(path);
				TreeView tree = ctrl.TreeView;
				TreeNode seg1 = tree.Nodes[0].Nodes[0], seg2 = tree.Nodes[0].Nodes[1];
				Action<TreeNode, string> edit = (node, item) =>
				{
					tree.SelectedNode = node;
					tree.Focus();
					Application.DoEvents();
					((MenuItem)Ui.Get(fdt, item)).PerformClick();
				};
				// Formats the tree child count and the data child count, such as 1/1, so any
				// mismatch between the view and the data shows.
				Func<TreeNode, string> children = node => node.Nodes.Count + "/" + ((IData)node.Tag).ChildList.Count;

				edit(seg1.Nodes[0], "miCopy");
				edit(seg2, "miPaste");
				Assert.Equal("1/1", children(seg1));
				Assert.Equal("1/1", children(seg2));
				// Pasting a copy must create a new data node, not share the copied one.
				Assert.NotSame(seg1.Nodes[0].Tag, seg2.Nodes[0].Tag);

				edit(seg1.Nodes[0], "miCut");
				edit(seg2, "miPaste");
				// Cut followed by Paste moves the field: seg1 keeps none, and seg2 holds its copy
				// plus the moved field.
				Assert.Equal("0/0", children(seg1));
				Assert.Equal("2/2", children(seg2));

				// The delete confirmation is answered Yes ahead of time. After the delete, the
				// selection must fall back to the parent segment.
				Ui.Answer("MessageBoxForm", DialogResult.Yes, null);
				edit(seg2.Nodes[0], "miDelete");
				Assert.Equal("1/1", children(seg2));
				Assert.Same(seg2, tree.SelectedNode);
			});
		}

		[Fact]
		public void FormatWithAPartThatCannotBeReadDoesNotOpen()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				FormTests.Add(fdt.FormatRoot, NodeType.NORMALSEG, "A");
				fdt.FormatRoot.FormatCode = "BAD";
				string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bfp");
				fdt.FormatRoot.SaveFormatTree(path);
				string saved = File.ReadAllText(path);
				// The encoding is saved as the code page number 28591. Replacing it with the name
				// Latin-1 must make OpenFormatTree return false.
				Assert.Contains("<Encoding>28591</Encoding>", saved);
				File.WriteAllText(path, saved.Replace("<Encoding>28591</Encoding>", "<Encoding>Latin-1</Encoding>"));
				FormatTreeUserCtrl ctrl = (FormatTreeUserCtrl)Ui.Get(fdt, "ucFormatTree");
				Assert.False(ctrl.OpenFormatTree(path));
				File.Delete(path);
			});
		}

		[Fact]
		public void DragOverRefusesToMoveANodeIntoItsOwnSubtree()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				FormatTreeUserCtrl ctrl = (FormatTreeUserCtrl)Ui.Get(fdt, "ucFormatTree");
				TreeView tree = ctrl.TreeView;
				IData group = fdt.FormatRoot.AddChildNode(NodeType.SEGGROUP);
				TreeNode groupNode = new TreeNode(group.Name, NodeType.SEGGROUP, NodeType.SEGGROUP);
				groupNode.Tag = group;
				tree.Nodes[0].Nodes.Add(groupNode);
				IData seg = group.AddChildNode(NodeType.NORMALSEG);
				TreeNode segNode = new TreeNode(seg.Name, NodeType.NORMALSEG, NodeType.NORMALSEG);
				segNode.Tag = seg;
				groupNode.Nodes.Add(segNode);
				tree.ExpandAll();
				Application.DoEvents();
				Func<int, DragDropEffects> dragGroupOverItsSegment = keyState =>
				{
					System.Drawing.Rectangle b = segNode.Bounds;
					// Aims at the middle of the segment's row, converted to screen coordinates as
					// DragEventArgs carries them.
					System.Drawing.Point p = tree.PointToScreen(new System.Drawing.Point(b.X + b.Width / 2, b.Y + b.Height / 2));
					DragEventArgs args = new DragEventArgs(new DataObject(groupNode), keyState, p.X, p.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
					// The private DragOver handler is called by name, and it writes its decision
					// to args.Effect.
					Ui.Call(ctrl, "tvFormatTree_DragOver", tree, args);
					return args.Effect;
				};
				// Key state 0 is a plain drag, which asks for a move. Key state 8 is the Ctrl bit,
				// which asks for a copy.
				Assert.Equal(DragDropEffects.None, dragGroupOverItsSegment(0));
				// with Ctrl a copy may still go there
				Assert.Equal(DragDropEffects.Copy, dragGroupOverItsSegment(8));
			});
		}

		[Fact]
		public void KeywordsAndTextsKeepWhatIsTyped()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				NormalNode seg = (NormalNode)fdt.FormatRoot.AddChildNode(NodeType.NORMALSEG);
				seg.LocatingOption = LocatingOptions.KEYWORD;
				// The braces are meant as literal text, so the generated regex must not read {2}
				// as a repeat count.
				seg.StartingKeyword = ":X{2}";
				// "\t" is the tab symbol that Insert > Symbols writes
				seg.EndingKeyword = "\\t";
				seg.LengthWhenKeyword = 8;
				seg.MaxLengthWhenKeyword = -1;
				seg.GenerateConversionRule();
				// A match runs from the starting keyword through the tab, 8 characters in all,
				// matching LengthWhenKeyword. The 7-character ":X{2}b\t" therefore gives no match.
				Assert.Equal(":X{2}bc\t", Regex.Match("a:X{2}bc\tz", seg.Regex).Value);
				Assert.Equal("", Regex.Match("a:X{2}b\tz", seg.Regex).Value);

				// XmlEscaping turns a quote into &quot; and back again.
				Assert.Equal("a&quot;b", XmlEscaping.Escape("a\"b"));
				Assert.Equal("a\"b", XmlEscaping.Unescape("a&quot;b"));

				TechnicalField calc = (TechnicalField)seg.AddChildNode(NodeType.TECHFLD);
				calc.ReferredNodeID = seg.NodeID;
				calc.CalculationType = CalculationType.SUM;
				// The clone must carry both the referred node ID and the calculation type.
				TechnicalField copy = (TechnicalField)calc.Clone();
				Assert.Equal(seg.NodeID, copy.ReferredNodeID);
				Assert.Equal(CalculationType.SUM, copy.CalculationType);
			});
		}

		/// <summary>
		/// Serializes a node through WriteAsXML so two trees can be compared as plain text.
		/// </summary>
		static string AsXml(IData node)
		{
			StringWriter sw = new StringWriter();
			node.WriteAsXML(new XmlTextWriter(sw));
			return sw.ToString();
		}

		[Fact]
		public void SavedFormatOpensAsTheSameTree()
		{
			Ui.Run(fdt =>
			{
				IData[] n = NewTreeOfEveryKind(fdt);
				Root root = (Root)n[0];
				root.FormatCode = "MT940";
				root.FileWithLines = true;
				// The line feed is stored as the typed escape text with backslashes, not as
				// control characters.
				root.LineFeed = "\\r\\n";
				((SegmentGroup)n[1]).LocatingOption = LocatingOptions.KEYWORD;
				((SegmentGroup)n[1]).StartingKeyword = ":20:";
				((NormalSegment)n[2]).LocatingOption = LocatingOptions.DELIMITER;
				((NormalSegment)n[2]).Delimiter = ";";
				((NormalSegment)n[2]).SplittingIndex = 2;
				((NormalNode)n[3]).LocatingOption = LocatingOptions.POSITION;
				((NormalNode)n[3]).Position = 3;
				((NormalNode)n[3]).LengthWhenPosition = 8;
				((NormalNode)n[4]).LocatingOption = LocatingOptions.MANUAL;
				((NormalNode)n[4]).ManualRegex = "[CD]";
				((TechnicalField)n[5]).ReferredNodeID = n[3].NodeID;
				((TechnicalField)n[5]).CalculationType = CalculationType.SUM;
				((Field)n[6]).HasMapping = true;
				((Field)n[6]).MappingTargetTable = "BankStatements\\BankStatement\\Rows\\BankStatementRow";
				((Field)n[6]).MappingTargetField = "BankStatements\\BankStatement\\Rows\\BankStatementRow\\DebitCredit";
				((Field)n[6]).MappingMethod = "'D'";
				string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bfp");
				try
				{
					// A tree that cannot be written keeps its own error, which the save shows.
					Assert.Throws<UnauthorizedAccessException>(() => root.SaveFormatTree(Path.GetTempPath()));
					root.SaveFormatTree(path);
					IData loaded = Root.LoadFormatTreeFromXML(path);
					Assert.NotNull(loaded);
					// The two XML texts must be equal, so every value set above must survive a
					// save and a load.
					Assert.Equal(AsXml(root), AsXml(loaded));
				}
				finally
				{
					// This runs in finally, so the file is removed even when an assertion fails.
					File.Delete(path);
				}
			});
		}
	}
}
