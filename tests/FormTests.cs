using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using FormatDefinition.Data;
using FormatDefinition.Data.Mapping;
using FormatDefinition.UserControls;
using Xunit;

namespace FormatDefinition.Tests
{
	public class FormTests
	{
		/// <summary>
		/// Adds a child of the given node type located by the manual regex; the tests then run
		/// GenerateAllRegex before the preview or search uses it.
		/// </summary>
		internal static NormalNode Add(IData parent, int type, string manualRegex)
		{
			NormalNode node = (NormalNode)parent.AddChildNode(type);
			node.LocatingOption = LocatingOptions.MANUAL;
			node.ManualRegex = manualRegex;
			return node;
		}

		[Fact]
		public void FileViewHighlightsEachMatchOfTheSelectedField()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				NormalNode seg = Add(fdt.FormatRoot, NodeType.NORMALSEG, "ROW[^\\r\\n]*");
				NormalNode fld = Add(seg, NodeType.NORMALFLD, "-?\\d+\\.\\d+");
				fdt.FormatRoot.GenerateAllRegex();
				FormatTreeUserCtrl tree = (FormatTreeUserCtrl)Ui.Get(fdt, "ucFormatTree");
				// The tree gets the nodes by hand, each holding its data node in Tag, so selecting
				// fldNode below sets off the search in the file view.
				TreeNode segNode = new TreeNode(seg.Name, NodeType.NORMALSEG, NodeType.NORMALSEG);
				segNode.Tag = seg;
				tree.TreeView.Nodes[0].Nodes.Add(segNode);
				TreeNode fldNode = new TreeNode(fld.Name, NodeType.NORMALFLD, NodeType.NORMALFLD);
				fldNode.Tag = fld;
				segNode.Nodes.Add(fldNode);

				string text = "HDR 1.0\r\nROW 10.5\r\nROW -2.75\r\n";
				string path = Path.GetTempFileName();
				File.WriteAllText(path, text);
				FileViewUserCtrl view = (FileViewUserCtrl)Ui.Get(fdt, "ucFileView");
				Ui.Call(view, "LoadFile", path, fdt.FormatRoot.Encoding);
				// The view keeps the text it read, so the file can go before the search.
				File.Delete(path);
				Assert.Equal(text, view.SampleBankStatement);

				tree.TreeView.SelectedNode = fldNode;

				ArrayList ranges = (ArrayList)Ui.Get(view, "m_highlighted");
				Assert.Equal(2, ranges.Count);
				// "10.5" starts at 13 and "-2.75" at 23; the "1.0" of the HDR line lies outside
				// every ROW segment and is not highlighted.
				Assert.Equal(new[] { text.IndexOf("10.5"), 4 }, (int[])ranges[0]);
				Assert.Equal(new[] { text.IndexOf("-2.75"), 5 }, (int[])ranges[1]);
				StatusBar status = (StatusBar)Ui.Get(fdt, "statusBar");
				Assert.Equal("2 match(es) in the file", status.Panels[0].Text);
			});
		}

		[Fact]
		public void WelcomeNewCreatesAFormat()
		{
			Ui.Run(fdt =>
			{
				FormWelcome welcome = new FormWelcome(fdt, fdt.FDResourceManager);
				Ui.Call(welcome, "btnOK_Click", null, EventArgs.Empty);
				Assert.Equal(DialogResult.OK, welcome.DialogResult);
				FormatTreeUserCtrl tree = (FormatTreeUserCtrl)Ui.Get(fdt, "ucFormatTree");
				Assert.Single(tree.TreeView.Nodes);
				Assert.Same(fdt.FormatRoot, tree.TreeView.Nodes[0].Tag);
			});
		}

		[Fact]
		public void ParametersOkChangesTheCompanyCurrencyAndCancelDoesNot()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				FormDataView fdv = new FormDataView(fdt, null, null);
				fdv.ParameterCompanyCurrency = "EUR";
				// Cancel runs first, so EUR must survive it before OK sets USD.
				foreach (string button in new[] { "btnCancel", "btnOK" })
				{
					FormParameters f = new FormParameters();
					// Typed and clicked once the dialog shows, so the click closes the modal
					// dialog and ShowDialog returns.
					f.Shown += delegate
					{
						((TextBox)Ui.Get(f, "tboxCompanyCurrency")).Text = "USD";
						((Button)Ui.Get(f, button)).PerformClick();
					};
					f.ShowDialog(fdv);
					Assert.Equal(button == "btnOK" ? "USD" : "EUR", fdv.ParameterCompanyCurrency);
				}
				fdv.Dispose();
			});
		}

		[Fact]
		public void PreviewComputesCalculatedFields()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				Root root = fdt.FormatRoot;
				NormalNode row = Add(root, NodeType.NORMALSEG, "ROW[^\\r\\n]*");
				NormalNode amount = Add(row, NodeType.NORMALFLD, "-?\\d+(\\.\\d+)?");
				NormalNode total = Add(root, NodeType.NORMALSEG, "TOT");
				TechnicalField sum = (TechnicalField)total.AddChildNode(NodeType.TECHFLD);
				sum.ReferredNodeID = amount.NodeID;
				sum.CalculationType = CalculationType.SUM;
				TechnicalField count = (TechnicalField)total.AddChildNode(NodeType.TECHFLD);
				count.ReferredNodeID = amount.NodeID;
				count.CalculationType = CalculationType.OCCURRENCE;
				root.GenerateAllRegex();

				string text = "ROW 10.5\r\nROW -2\r\nTOT\r\n";
				FormDataView fdv = new FormDataView(fdt, text, null);
				Ui.Call(fdv, "Convert", root, null, text, false, -1);
				Ui.Call(fdv, "Calculate");
				XmlDocument result = (XmlDocument)Ui.Get(fdv, "xmlCResult");
				XmlNode tot = result.DocumentElement.SelectSingleNode(total.NodeID);
				// The sum of the two amounts is 10.5 + -2 = 8.5, and OCCURRENCE counts them: 2.
				Assert.Equal("8.5", tot.SelectSingleNode(sum.NodeID).InnerText);
				Assert.Equal("2", tot.SelectSingleNode(count.NodeID).InnerText);
				Assert.Equal(sum.Name, ((XmlElement)tot.SelectSingleNode(sum.NodeID)).GetAttribute("alias"));

				// With an amount that is not a number the sum cannot be computed, and Calculate
				// throws.
				result.DocumentElement.SelectSingleNode(row.NodeID + "/" + amount.NodeID).InnerText = "ten";
				Assert.ThrowsAny<Exception>(() => Ui.Call(fdv, "Calculate"));
				fdv.Dispose();
			});
		}

		[Fact]
		public void PreviewDetailsShowsTheStatementRowsAndBackReturns()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				IMappingTargetManager targets = fdt.FormatRoot.MappingTargetManager;
				string statement = "BankStatements\\BankStatement", rows = statement + "\\Rows\\BankStatementRow";
				// Makes a node mapped to table, or to the field table\field; a null field makes a
				// segment, any other a field.
				Func<IData, string, string, string, NormalNode> mapped = (parent, regex, table, field) =>
				{
					NormalNode node = Add(parent, field == null ? NodeType.NORMALSEG : NodeType.NORMALFLD, regex);
					node.HasMapping = true;
					if (field == null)
					{
						Segment seg = (Segment)node;
						Assert.True(targets.BuildMappingStructure(ref seg, table));
						return node;
					}
					Field fld = (Field)node;
					fld.MappingTargetTable = table;
					fld.MappingTargetField = table + "\\" + field;
					Assert.True(targets.BuildMappingStructure(ref fld, table, fld.MappingTargetField));
					return node;
				};
				mapped(mapped(fdt.FormatRoot, "HDR[^\\r\\n]*", statement, null), "\\d+", statement, "AccountNumber");
				NormalSegment row = (NormalSegment)mapped(fdt.FormatRoot, "ROW[^\\r\\n]*", rows, null);
				row.IsRepetitive = true;
				mapped(row, "-?\\d+\\.\\d+", rows, "Amount");
				fdt.FormatRoot.GenerateAllRegex();

				FormDataView fdv = new FormDataView(fdt, "HDR 42\r\nROW 10.5\r\nROW -2.75\r\n", null);
				fdv.Show();
				Application.DoEvents();
				DataGrid grid = (DataGrid)Ui.Get(fdv, "dgData");
				Func<string> shown = () =>
				{
					CurrencyManager cm = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
					string[] values = new string[cm.Count];
					for (int i = 0; i < cm.Count; i++)
						values[i] = (string)((System.Data.DataRowView)cm.List[i]).Row[grid.DataMember.EndsWith("Row") ? "Amount" : "AccountNumber"];
					return string.Join(",", values);
				};
				// Details goes from the statement "42" to its rows, and Back returns and disables
				// the back button.
				Assert.Equal("42", shown());
				((Button)Ui.Get(fdv, "btnDetails")).PerformClick();
				Application.DoEvents();
				grid.Refresh();
				Assert.Equal("10.5,-2.75", shown());
				Assert.True(((MenuItem)Ui.Get(fdv, "miBack")).Enabled);
				((MenuItem)Ui.Get(fdv, "miBack")).PerformClick();
				Application.DoEvents();
				Assert.Equal("42", shown());
				Assert.False(((Button)Ui.Get(fdv, "btnBack")).Enabled);
				fdv.Dispose();
			});
		}

		[Fact]
		public void SymbolsGoIntoTheFocusedTextBoxAsText()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				object tabs = Ui.Get(fdt, "ucNodeInfoTabCtrl");
				((TabControl)Ui.Get(tabs, "tabctrl")).SelectedTab = (TabPage)Ui.Get(tabs, "tpAttributes");
				object fileSetting = Ui.Get(tabs, "ucFileSetting");
				((CheckBox)Ui.Get(fileSetting, "chkboxFileWithLines")).Checked = true;
				TextBox lineFeed = (TextBox)Ui.Get(fileSetting, "txtLineFeed");
				Application.DoEvents();
				lineFeed.Text = "ab";
				lineFeed.SelectionStart = 1;
				// The expected text has the first symbol at the caret between a and b and the rest
				// after b, each as its two-character escape, not a control character.
				foreach (string item in new[] { "miCr", "miLf", "miTab", "miBackslash" })
					((MenuItem)Ui.Get(fdt, item)).PerformClick();
				Assert.Equal("a\\rb\\n\\t\\\\", lineFeed.Text);
			});
		}

		[Fact]
		public void AboutShowsTheNameAndVersion()
		{
			Ui.Run(fdt =>
			{
				string text = null;
				Ui.Answer("FormAbout", DialogResult.OK, f => text = ((Label)Ui.Get(f, "lblName")).Text + " " + ((Label)Ui.Get(f, "lblVersion")).Text);
				((MenuItem)Ui.Get(fdt, "miAbout")).PerformClick();
				Assert.StartsWith("Format Definition ", text);
				Assert.EndsWith(typeof(FormFDT).Assembly.GetName().Version.ToString(), text);
			});
		}

		[Fact]
		public void EnglishClientFindsTheShippedHelpFile()
		{
			string path = (string)Ui.Call(typeof(FormFDT), "HelpFilePath", "en-US");
			Assert.EndsWith("Help_SBOFormatDefinition_EN.chm", path);
			Assert.True(File.Exists(path));
		}

		[Fact]
		public void PreviewFilterGivesTheThreeTables()
		{
			string mapped = "<BankStatements><BankStatement><AccountNumber>42</AccountNumber><Currency></Currency>"
				+ "<Rows><BankStatementRow><Amount>5</Amount><Memo/>"
				+ "<Payments><MultiPayment><PaymentAmount>5</PaymentAmount></MultiPayment></Payments>"
				+ "</BankStatementRow></Rows></BankStatement></BankStatements>";
			System.Xml.Xsl.XslCompiledTransform filter = new System.Xml.Xsl.XslCompiledTransform();
			filter.Load(Path.Combine(Ui.ProgramFolder, "FilterAbstractElements.xslt"), System.Xml.Xsl.XsltSettings.Default, new XmlUrlResolver());
			StringWriter sw = new StringWriter();
			filter.Transform(XmlReader.Create(new StringReader(mapped)), null, sw);
			System.Data.DataSet ds = new System.Data.DataSet();
			// With the wrapper elements gone, ReadXml infers one table per repeated element,
			// nested ones related by names of the form parent_child.
			ds.ReadXml(new StringReader(sw.ToString()));
			Assert.Equal(new[] { "BankStatement", "BankStatementRow", "MultiPayment" },
				new[] { ds.Tables[0].TableName, ds.Tables[1].TableName, ds.Tables[2].TableName });
			Assert.Equal(3, ds.Tables.Count);
			Assert.True(ds.Relations.Contains("BankStatement_BankStatementRow"));
			Assert.True(ds.Relations.Contains("BankStatementRow_MultiPayment"));
			Assert.False(ds.Tables["BankStatement"].Columns.Contains("Currency"));
			Assert.Equal("42", ds.Tables["BankStatement"].Rows[0]["AccountNumber"]);
		}

		static IMappingUnit Parse(string text)
		{
			IMappingUnit mu = null;
			MappingFunctionParser.Parse(text, ref mu, null);
			return mu;
		}

		[Fact]
		public void SpacesAfterTheClosingParenthesisAreIgnored()
		{
			MappingFunction plain = (MappingFunction)Parse("concat('a', substring('bc', 1))");
			// Two trailing spaces after the last parenthesis must not change the parse: same name,
			// 'a' first and substring with its 2 operands second.
			MappingFunction spaced = (MappingFunction)Parse("concat('a', substring('bc', 1))  ");
			Assert.Equal(plain.Name, spaced.Name);
			Assert.Equal(plain.MappingOperands.Count, spaced.MappingOperands.Count);
			Assert.Equal(((MappingOperand)plain.MappingOperands.GetByIndex(0)).Value, ((MappingOperand)spaced.MappingOperands.GetByIndex(0)).Value);
			Assert.Equal(2, ((MappingFunction)spaced.MappingOperands.GetByIndex(1)).MappingOperands.Count);
			Assert.True(MappingFunctionParser.Validate("concat('a', 'b') ", null));
			Assert.Equal(2, ((MappingFunction)Parse("concat(substring('bc', 1) , 'a')")).MappingOperands.Count);
			// A double-quoted text may hold a single quote, and a doubled single quote inside a
			// single-quoted text stands for one.
			MappingFunction quoted = (MappingFunction)Parse("concat('a\"', \"b'\", 'it''s')");
			Assert.Equal(new[] { "a\"", "b'", "it's" }, quoted.MappingOperands.Values.Cast<MappingOperand>().Select(o => o.Value));
		}

		[Fact]
		public void PreviewMapsTextsThatHoldQuotes()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				IMappingTargetManager targets = fdt.FormatRoot.MappingTargetManager;
				string statement = "BankStatements\\BankStatement";
				NormalNode hdr = Add(fdt.FormatRoot, NodeType.NORMALSEG, "HDR[^\\r\\n]*");
				hdr.HasMapping = true;
				Segment seg = (Segment)hdr;
				Assert.True(targets.BuildMappingStructure(ref seg, statement));
				Func<string, Field> mapped = name =>
				{
					Field f = (Field)Add(hdr, NodeType.NORMALFLD, "\\d+");
					f.HasMapping = true;
					f.MappingTargetOffset = -1;
					f.MappingTargetTable = statement;
					f.MappingTargetField = statement + "\\" + name;
					return f;
				};
				Field account = mapped("AccountNumber"), number = mapped("StatementNumber");
				account.MappingUseConstant = true;
				account.MappingConstantValue = "O'Neil \"Bank\"";
				// Both a constant and a mapping method hold quotes; "it''s" gives it's, so the row
				// shows "it's!".
				number.MappingMethod = "concat('it''s', \"!\")";
				foreach (Field f in new[] { account, number })
				{
					Field fld = f;
					Assert.True(targets.BuildMappingStructure(ref fld, statement, fld.MappingTargetField));
				}
				fdt.FormatRoot.GenerateAllRegex();
				string popup = null;
				Ui.Answer("MessageBoxForm", DialogResult.OK, f => popup = "shown");
				FormDataView fdv = new FormDataView(fdt, "HDR 42\r\n", null);
				fdv.Show();
				Application.DoEvents();
				Assert.Null(popup);
				System.Data.DataRow row = ((System.Data.DataSet)((DataGrid)Ui.Get(fdv, "dgData")).DataSource).Tables["BankStatement"].Rows[0];
				Assert.Equal("O'Neil \"Bank\"", row["AccountNumber"]);
				Assert.Equal("it's!", row["StatementNumber"]);
				fdv.Dispose();
			});
		}

		[Fact]
		public void PreviewDetailsWithoutMappingLeavesTheFlatTable()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				Add(Add(fdt.FormatRoot, NodeType.NORMALSEG, "ROW[^\\r\\n]*"), NodeType.NORMALFLD, "\\d+");
				fdt.FormatRoot.GenerateAllRegex();
				// A static setting, so the finally turns it back on for the tests that follow.
				MappingTargetManager.OpenMappingFunction = false;
				try
				{
					FormDataView fdv = new FormDataView(fdt, "ROW 1\r\nROW 2\r\n", null);
					fdv.Show();
					Application.DoEvents();
					DataGrid grid = (DataGrid)Ui.Get(fdv, "dgData");
					Assert.Equal(2, ((System.Data.DataTable)grid.DataSource).Rows.Count);
					// A current row is chosen so Details has a row to open; without a mapping the
					// grid keeps the flat table.
					grid.CurrentCell = new DataGridCell(0, 0);
					((Button)Ui.Get(fdv, "btnDetails")).PerformClick();
					Assert.IsType<System.Data.DataTable>(grid.DataSource);
					fdv.Dispose();
				}
				finally
				{
					MappingTargetManager.OpenMappingFunction = true;
				}
			});
		}

		[Fact]
		public void FileViewReadsUtf16ByItsByteOrderMark()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				FileViewUserCtrl view = (FileViewUserCtrl)Ui.Get(fdt, "ucFileView");
				string path = Path.GetTempFileName();
				Func<System.Text.Encoding, bool, int, string> read = (encoding, mark, codePage) =>
				{
					File.WriteAllBytes(path, (mark ? encoding.GetPreamble() : new byte[0]).Concat(encoding.GetBytes("AB")).ToArray());
					Ui.Call(view, "LoadFile", path, codePage);
					return view.SampleBankStatement;
				};
				// Both byte orders with a mark read as "AB" under the same code page 70000, so the
				// mark, not the code page, picks the order.
				Assert.Equal("AB", read(System.Text.Encoding.BigEndianUnicode, true, 70000));
				Assert.Equal("AB", read(System.Text.Encoding.Unicode, true, 70000));
				Assert.Equal("AB", read(System.Text.Encoding.Unicode, false, 70002));
				Assert.Equal("AB", read(System.Text.Encoding.BigEndianUnicode, true, 70001));
				File.Delete(path);

				// A file that is gone when the encoding changes is reported as such, not as a wrong
				// encoding.
				string shown = null;
				Ui.Answer("MessageBoxForm", DialogResult.OK, box => shown = (string)Ui.Get(box, "msgbox_text"));
				// The file is gone by now; the text becomes empty and the message names the file.
				view.RefreshFileView(1252);
				Assert.Equal("", view.SampleBankStatement);
				Assert.Contains(Path.GetFileName(path), shown);
			});
		}

		[Fact]
		public void ClosingKeepsTheWindowWhenTheSaveIsCancelled()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				// Mono's save dialog lists the folder on a worker thread that fails when the dialog is
				// gone before it ends, so the dialog stays open for a moment.
				Ui.Answer("MessageBoxForm", DialogResult.Yes, box => Ui.Answer("DialogForm", DialogResult.Cancel, dialog =>
				{
					// 50 rounds of 20 ms keep the save dialog open for about one second before
					// Cancel.
					for (int i = 0; i < 50; i++)
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(20);
					}
				}));
				// Yes in the message box, then Cancel in the save dialog, cancels the close: the
				// window stays.
				fdt.Close();
				Assert.False(fdt.IsDisposed);
				Assert.True(fdt.Visible);
			});
		}

		[Fact]
		public void LengthBoxesTakeWholeNumbersAndOneComma()
		{
			Ui.Run(fdt =>
			{
				fdt.miNew_Click(null, EventArgs.Empty);
				object tabs = Ui.Get(fdt, "ucNodeInfoTabCtrl");
				object fileSetting = Ui.Get(tabs, "ucFileSetting");
				TextBox lineLength = (TextBox)Ui.Get(fileSetting, "txtLineLength");
				lineLength.Text = "80";
				// as a paste, past the key filter
				lineLength.Text = "80x";
				Assert.Equal(80, (int)Ui.Call(fileSetting, "get_FixedLineLength"));

				foreach (string attributes in new[] { "ucSegGrpAttr", "ucNormSegAttr", "ucNormFldAttr" })
					foreach (string name in new[] { "txtboxLen", "txtboxLenFromPos" })
					{
						object attr = Ui.Get(tabs, attributes);
						TextBox box = (TextBox)Ui.Get(attr, name);
						box.Text = "";
						// Each key is added only when the handler leaves it unhandled; the second
						// comma is refused, so ",,5" ends as ",5" in all six boxes.
						foreach (char c in ",,5")
						{
							KeyPressEventArgs key = new KeyPressEventArgs(c);
							box.SelectionStart = box.Text.Length;
							Ui.Call(attr, name + "_KeyPress", box, key);
							if (!key.Handled)
								box.Text += c;
						}
						Assert.Equal(",5", box.Text);
					}
			});
		}
	}
}
