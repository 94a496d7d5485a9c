/*
 * Shows a node's conditions as rows of a DataGrid, lets the user edit, validate and delete them,
 * and writes the rows back into the node's condition list. DisplayData copies each Condition into
 * a new DataTable and binds it with a table style whose combo-box columns draw on lookup tables
 * built from localized resources. ValidateUserInput checks the bound rows one at a time. SaveData
 * then reuses or creates Condition objects in row order and replaces the node's list only when
 * something differs. Localize and the ParentForm setter must run before DisplayData, because the
 * lookup tables, headers, messages and log entries read what they store.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Data;

namespace FormatDefinition.UserControls 
{
	/// <summary>
	/// Summary description for ConditionUserCtrl.
	/// </summary>
	public class ConditionUserCtrl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.DataGrid dgConditions;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Resource manager given by Localize; the lookup tables, the delete prompt and the
		/// validation messages take their text from it.
		/// </summary>
		private ResourceManager m_rm = null;
		/// <summary>
		/// Lookup tables for the combo-box columns are built on the first DisplayData and reused
		/// afterwards, so a later Localize does not change their text.
		/// </summary>
		private DataTable m_tbArguTypes = null;
		private DataTable m_tbOperators = null;
		private DataTable m_tbBoolRelation = null;
		/// <summary>
		/// Node last passed to DisplayData; the mapping-method check during validation parses
		/// against it.
		/// </summary>
		private Data.NormalNode m_node = null;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem miDelete;
		private FormFDT m_frmFDT = null;

		public ConditionUserCtrl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}
		/// <summary>
		/// The form whose resource manager supplies the column headers and whose logger records
		/// validation warnings; DisplayData and ValidateUserInput dereference it without a null
		/// check.
		/// </summary>
		public FormFDT ParentForm
		{
			get
			{
				return m_frmFDT;
			}
			set
			{
				m_frmFDT = value;
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dgConditions = new System.Windows.Forms.DataGrid();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.miDelete = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dgConditions)).BeginInit();
			this.SuspendLayout();
			// 
			// dgConditions
			// 
			this.dgConditions.BackgroundColor = System.Drawing.Color.White;
			this.dgConditions.CaptionVisible = false;
			this.dgConditions.DataMember = "";
			this.dgConditions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgConditions.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgConditions.Location = new System.Drawing.Point(0, 0);
			this.dgConditions.Name = "dgConditions";
			this.dgConditions.Size = new System.Drawing.Size(330, 292);
			this.dgConditions.TabIndex = 2;
			this.dgConditions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgConditions_MouseDown);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.miDelete});
			// 
			// miDelete
			// 
			this.miDelete.Index = 0;
			this.miDelete.Text = "Delete";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// ConditionUserCtrl
			// 
			this.Controls.Add(this.dgConditions);
			this.DockPadding.Bottom = 20;
			this.DockPadding.Right = 20;
			this.Name = "ConditionUserCtrl";
			this.Size = new System.Drawing.Size(350, 312);
			this.Enter += new System.EventHandler(this.ConditionUserCtrl_Enter);
			((System.ComponentModel.ISupportInitialize)(this.dgConditions)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
        		
		/// <summary>
		/// Rebuilds the grid from scratch for the given node: a new eight-column table filled from
		/// its conditions, then a new table style replacing the old one.
		/// </summary>
		public void DisplayData(Data.NormalNode node)
		{
			m_node = node;
			DataTable tb = new DataTable();
			DataColumn colArgu11 = new DataColumn("Arg11");
			DataColumn colArgu12 = new DataColumn("Arg12");
			DataColumn colArgType1 = new DataColumn("Type1");
			DataColumn colOperator1 = new DataColumn("Operator1");
			DataColumn colArgu21 = new DataColumn("Arg21");
			DataColumn colArgu22 = new DataColumn("Arg22");
			DataColumn colArgType2 = new DataColumn("Type2");
			DataColumn colOperator2 = new DataColumn("Operator2");
			// A row added in the grid starts with 0 in the relation column, while rows copied from
			// conditions keep their own value.
			colOperator2.DefaultValue = 0;
			
			tb.Columns.Add(colArgu11);
			tb.Columns.Add(colArgu12);
			tb.Columns.Add(colArgType1);
			tb.Columns.Add(colOperator1);
			tb.Columns.Add(colArgu21);
			tb.Columns.Add(colArgu22);
			tb.Columns.Add(colArgType2);
			tb.Columns.Add(colOperator2);

			// Each Condition becomes one row in list order; SaveData later pairs table row i with
			// condition i by that same index.
			ArrayList conditions = node.Conditions;
			IEnumerator enm = conditions.GetEnumerator();
			while(enm.MoveNext())
			{
				Data.Mapping.Condition cond = (Data.Mapping.Condition)enm.Current;
				DataRow row = tb.NewRow();
				row["Arg11"] = cond.Arg11;
				row["Arg12"] = cond.Arg12;
				row["Type1"] = cond.Type1;
				row["Operator1"] = cond.Operator1;
				row["Arg21"] = cond.Arg21;
				row["Arg22"] = cond.Arg22;
				row["Type2"] = cond.Type2;
				row["Operator2"] = cond.Operator2;
				tb.Rows.Add(row);
			}
			// The old binding is dropped before the new table is bound.
			dgConditions.DataSource = null;
			DataView view = tb.DefaultView;
			dgConditions.DataSource = tb;

			DataGridTableStyle cTable = new DataGridTableStyle();
			DataGridEnabledTextBoxColumn dbcArg11 = new DataGridEnabledTextBoxColumn();
			// The Arg11 cell is editable only while the row's first type is the DATABASE argument
			// type, as decided by tcArg11_checkEnabled.
			dbcArg11.checkEnabled += new CheckEnabledEventHandler(tcArg11_checkEnabled);
			dbcArg11.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_ARGUMENT1_SUBFIELD1_8");
			dbcArg11.MappingName = "Arg11";
			dbcArg11.NullText = "";
			dbcArg11.Width = 42;
			DataGridTextBoxColumn dbcArg12 = new DataGridTextBoxColumn();
			dbcArg12.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_ARGUMENT1_SUBFIELD2_8");
			dbcArg12.MappingName = "Arg12";
			dbcArg12.NullText = "";
			dbcArg12.Width = 42;
			// The first DisplayData builds the table through GetArgumentTypes, which reads m_rm,
			// so Localize has to have been called by then.
			if(m_tbArguTypes == null)
			{
				m_tbArguTypes = GetArgumentTypes();
			}
			// The combo box shows the Type text and stores the matching Type_Id integer in the
			// Type1 cell.
			DataGridComboBoxColumn dbcArgType = new DataGridComboBoxColumn(m_tbArguTypes.DefaultView, "Type", "Type_Id");
			dbcArgType.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_ARGUMENT1_TYPE_7");
			dbcArgType.MappingName = "Type1";
			dbcArgType.NullText = "";
			dbcArgType.Width = 100;
			if(m_tbOperators == null)
			{
				m_tbOperators = GetOperators();
			}
			DataGridComboBoxColumn dbcOperator = new DataGridComboBoxColumn(m_tbOperators.DefaultView, "Operator", "Op_Id");
			dbcOperator.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_OPERATOR_12"); ;
			dbcOperator.MappingName = "Operator1";
			dbcOperator.NullText = "";
			dbcOperator.Width = 150;
			DataGridEnabledTextBoxColumn dbcArg21 = new DataGridEnabledTextBoxColumn();
			dbcArg21.checkEnabled += new CheckEnabledEventHandler(tcArg21_checkEnabled);
			dbcArg21.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_ARGUMENT2_SUBFIELD1_8");
			dbcArg21.MappingName = "Arg21";
			dbcArg21.NullText = "";
			dbcArg21.Width = 42;
			DataGridTextBoxColumn dbcArg22 = new DataGridTextBoxColumn();
			dbcArg22.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_ARGUMENT2_SUBFIELD2_8");
			dbcArg22.MappingName = "Arg22";
			dbcArg22.NullText = "";
			dbcArg22.Width = 42;
			// The table was built a few lines above, so both type columns share one table and
			// view.
			if(m_tbArguTypes == null)
			{
				m_tbArguTypes = GetArgumentTypes();
			}
			DataGridComboBoxColumn dbcArgType2 = new DataGridComboBoxColumn(m_tbArguTypes.DefaultView, "Type", "Type_Id");
			dbcArgType2.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_ARGUMENT2_TYPE_7"); ;
			dbcArgType2.MappingName = "Type2";
			dbcArgType2.NullText = "";
			dbcArgType2.Width = 100;
			if(m_tbBoolRelation == null)
			{
				m_tbBoolRelation = GetBoolRelations();
			}
			DataGridComboBoxColumn dbcRelation = new DataGridComboBoxColumn(m_tbBoolRelation.DefaultView, "Relation", "Rel_Id");
			dbcRelation.HeaderText = m_frmFDT.FDResourceManager.GetString("FD_TXT_CON_AND_OR_8"); ;
			dbcRelation.MappingName = "Operator2";
			dbcRelation.Width = 42;

			// The style order differs from the table's column order and fixes the grid column
			// indexes used elsewhere: 0 Type1, 1 Arg11, 2 Arg12, 3 Operator1, 4 Type2, 5 Arg21, 6
			// Arg22, 7 Operator2.
			cTable.GridColumnStyles.Add(dbcArgType);
			cTable.GridColumnStyles.Add(dbcArg11);
			cTable.GridColumnStyles.Add(dbcArg12);
			cTable.GridColumnStyles.Add(dbcOperator);
			cTable.GridColumnStyles.Add(dbcArgType2);
			cTable.GridColumnStyles.Add(dbcArg21);
			cTable.GridColumnStyles.Add(dbcArg22);
			cTable.GridColumnStyles.Add(dbcRelation);


			cTable.SelectionBackColor = Color.FromArgb(255, 207, 49);
			cTable.BackColor = Color.FromArgb(253, 253, 243);
			cTable.AlternatingBackColor = cTable.BackColor;
			cTable.GridLineColor = Color.FromArgb(239, 235, 222);
			// With sorting off, grid row i stays table row i, which DeleteCondition and SaveData
			// rely on when they index the table by grid row.
			cTable.AllowSorting = false;
			// The style of the node shown before goes first: a grid holds one style per mapping name.
			dgConditions.TableStyles.Clear();
			dgConditions.TableStyles.Add(cTable);
		}
		/// <summary>
		/// Copies the grid rows back into node.Conditions and returns whether anything differed.
		/// Rows are matched to existing conditions by position. Those conditions are updated in
		/// place, extra rows become new Condition objects, and surplus conditions are dropped.
		/// </summary>
		public bool SaveData(ref Data.NormalNode node)
		{
			// Moving focus off the grid ends a cell edit still in progress, so the table holds the
			// typed value before it is read.
			dgConditions.Parent.Focus();
			bool bChanged = false;		
			ArrayList conditions = node.Conditions;
			ArrayList newConds = new ArrayList();
			DataTable tb = (DataTable)dgConditions.DataSource;

			Data.Mapping.Condition cond = null;
			// A different row count alone marks a change. For example, three conditions against
			// two unchanged rows still returns true and leaves two conditions.
			if(tb.Rows.Count != conditions.Count)
			{
				bChanged = true;
			}
			for(int i=0; i < tb.Rows.Count; i++)
			{
				DataRow row = tb.Rows[i];
				string arg11 = row["Arg11"].ToString();
				string arg12 = row["Arg12"].ToString();	
				// int.Parse throws on an empty Type1, Operator1 or Type2 cell; the public
				// ValidateUserInput rejects those empty cells before saving.
				int type1 = int.Parse(row["Type1"].ToString());
				int operator1 = int.Parse(row["Operator1"].ToString());
				string arg21 = row["Arg21"].ToString();
				string arg22 = row["Arg22"].ToString();
				int type2 = int.Parse(row["Type2"].ToString());
				// Only the relation may be empty here; an empty relation is stored as -1.
				object objRelation = row["Operator2"];
				int operator2 = -1;
				if(!(objRelation is DBNull))
				{
					operator2 =  int.Parse(objRelation.ToString());
				}

				// An existing Condition is changed only if one of its eight values differs, so an
				// untouched row leaves the object as it was.
				if(i < conditions.Count)
				{
					cond = (Data.Mapping.Condition)conditions[i];
					if(arg11 != cond.Arg11 || arg12 != cond.Arg12
						|| type1 != cond.Type1 
						|| operator1 != cond.Operator1
						|| arg21 != cond.Arg21
						|| arg22 != cond.Arg22
						|| type2 != cond.Type2
						|| operator2 != cond.Operator2)
					{
						cond.Arg11 = arg11;
						cond.Arg12 = arg12;
						cond.Type1 = type1;
						cond.Operator1 = operator1;
						cond.Arg21 = arg21;
						cond.Arg22 = arg22;
						cond.Operator2 = operator2;
						cond.Type2 = type2;
						bChanged = true;					
					}
				}
				else
				{
					bChanged = true;
					cond = new Data.Mapping.Condition();
					cond.Arg11 = arg11;
					cond.Arg12 = arg12;
					cond.Type1 = type1;
					cond.Operator1 = operator1;
					cond.Arg21 = arg21;
					cond.Arg22 = arg22;
					cond.Operator2 = operator2;
					cond.Type2 = type2;
				}
				newConds.Add(cond);
			}
			// The node's own ArrayList is cleared and refilled rather than replaced, so anything
			// holding that list sees the new contents. When nothing changed, the list is not
			// touched.
			if(bChanged)
			{
				conditions.Clear();
				conditions.AddRange(newConds);
			}
			return bChanged;
		}

		#region Implemented to Enable/Disable Datagrid Cell Textboxes
		/// <summary>
		/// Asked by the Arg11 column whether a cell may be edited.
		/// </summary>
		private void tcArg11_checkEnabled(object sender, DataGridEnableEventArgs e)
		{
			try
			{
				// Grid column 0 is the Type1 combo column, so this reads the row's first argument
				// type. A failed parse or lookup disables the cell.
				int argType = int.Parse(dgConditions[e.RowNumber, 0].ToString());
				if(argType == Data.ArgumentType.DATABASE)
					e.EnableValue = true;
				else
					e.EnableValue = false;
			}
			catch { e.EnableValue = false; }
		}

		private void tcArg21_checkEnabled(object sender, DataGridEnableEventArgs e)
		{
			try
			{
				// Grid column 4 is the Type2 combo column; the cell follows the same rule as
				// Arg11.
				int argType = int.Parse(dgConditions[e.RowNumber, 4].ToString());
				if(argType == Data.ArgumentType.DATABASE)
					e.EnableValue = true;
				else
					e.EnableValue = false;
			}
			catch { e.EnableValue = false; }
		}
		#endregion

		/// <summary>
		/// Validates every row of the grid and stops at the first invalid one, which has already
		/// shown its message and received focus. A reference equal to my_ref is accepted even when
		/// no node is found for it.
		/// </summary>
		public bool ValidateUserInput(string my_ref)
		{
			bool bValid = true;
			DataTable tb = (DataTable)dgConditions.DataSource;
			CurrencyManager cm = (CurrencyManager)dgConditions.BindingContext[tb];
			// Ending the current edit pushes a half-typed or newly added row into the table, so
			// the loop below checks it too.
			cm.EndCurrentEdit();
			DataView dv = tb.DefaultView;
			// The loop walks the default view, which has no sort or filter here, so view index
			// equals grid row number.
			for(int i = 0; i < dv.Count; i++)
			{
				bValid &= ValidateUserInput(i, my_ref);
				if(!bValid) break;
			}
			return bValid;
		}
		/// <summary>
		/// Builds the five argument types offered in both type columns, pairing resource text with
		/// ArgumentType constants; m_rm must be set.
		/// </summary>
		private DataTable GetArgumentTypes()
		{
			DataTable tb = new DataTable("ArgTypes");
			tb.Columns.Add("Type", System.Type.GetType("System.String"));
			tb.Columns.Add("Type_Id", System.Type.GetType("System.Int32"));
			DataRow row = tb.NewRow();
			row["Type"] = m_rm.GetString("FD_TXT_ARG_CONSTANT_25");
			row["Type_Id"] = Data.ArgumentType.CONST;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Type"] = m_rm.GetString("FD_TXT_ARG_TARGET_FIELD_25");
			row["Type_Id"] = Data.ArgumentType.DATABASE;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Type"] = m_rm.GetString("FD_TXT_ARG_REFERENCE_25");
			row["Type_Id"] = Data.ArgumentType.REFERENCE;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Type"] = m_rm.GetString("FD_TXT_ARG_SYSTEM_25");
			row["Type_Id"] = Data.ArgumentType.SYSTEMPARAMETER;
			tb.Rows.Add(row);
			
			row = tb.NewRow();
			row["Type"] = m_rm.GetString("FD_TXT_MAPPING_METHOD_20");
			row["Type_Id"] = Data.ArgumentType.MAPPINGMETHOD;
			tb.Rows.Add(row);
			return tb;			
		}
		/// <summary>
		/// Builds the eight comparison operators for the Operator1 column from OperatorType
		/// constants and resource text.
		/// </summary>
		private DataTable GetOperators()
		{
			DataTable tb = new DataTable("Operators");
			tb.Columns.Add("Operator", System.Type.GetType("System.String"));
			tb.Columns.Add("Op_Id", System.Type.GetType("System.Int32"));
			DataRow row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_EQ_32");
			row["Op_Id"] = Data.OperatorType.EQ;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_NE_32");
			row["Op_Id"] = Data.OperatorType.NE;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_GE_32");
			row["Op_Id"] = Data.OperatorType.GE;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_LE_32");
			row["Op_Id"] = Data.OperatorType.LE;
			tb.Rows.Add(row);
			
			row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_GT_32");
			row["Op_Id"] = Data.OperatorType.GT;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_LT_32");
			row["Op_Id"] = Data.OperatorType.LT;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_CS_32");
			row["Op_Id"] = Data.OperatorType.CS;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Operator"] = m_rm.GetString("FD_TXT_OPERATOR_NS_32");
			row["Op_Id"] = Data.OperatorType.NS;
			tb.Rows.Add(row);

			return tb;

		}
		/// <summary>
		/// Builds the two choices for the relation column from BoolRelationType constants.
		/// </summary>
		private DataTable GetBoolRelations()
		{
			DataTable tb = new DataTable("Relations");
			tb.Columns.Add("Relation", System.Type.GetType("System.String"));
			tb.Columns.Add("Rel_Id", System.Type.GetType("System.Int32"));
			DataRow row = tb.NewRow();
			row["Relation"] = m_rm.GetString("FD_TXT_AND_5");
			row["Rel_Id"] = Data.BoolRelationType.AND;
			tb.Rows.Add(row);

			row = tb.NewRow();
			row["Relation"] = m_rm.GetString("FD_TXT_OR_5");
			row["Rel_Id"] = Data.BoolRelationType.OR;
			tb.Rows.Add(row);

			return tb;
		}
		/// <summary>
		/// Writes the ComboBox's selected item, as text, into the grid's current cell.
		/// </summary>
		private void cbox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			dgConditions[dgConditions.CurrentCell] = ((ComboBox)sender).SelectedItem.ToString();
		}
		/// <summary>
		/// Stores the resource manager used by the lookup tables, messages and prompts, and
		/// translates the context-menu item.
		/// </summary>
		public void Localize(ResourceManager rm)
		{
			m_rm = rm;
			miDelete.Text = rm.GetString("FD_TXT_EDITDELETE_10");
		}
		/// <summary>
		/// Checks one row in a fixed order: Arg12, Type1, the rules for that type, Operator1,
		/// Arg22, Type2, then the rules for that type. Each step runs only if all earlier ones
		/// passed, so at most one message is shown. The failing cell is then made current.
		/// </summary>
		private bool ValidateUserInput(int rowNo, string my_ref)
		{
			bool bValid = true;
			DataTable tb = (DataTable)dgConditions.DataSource;
			DataView dv = tb.DefaultView;
			DataRowView rv = dv[rowNo];
			DataRow row = rv.Row;
			
			string arg11 = row["Arg11"].ToString();
			string arg12 = row["Arg12"].ToString();
			int type1 = -1;
			int type2 = -1;
			string arg21 = row["Arg21"].ToString();
			string arg22 = row["Arg22"].ToString();

			if(bValid)
			{
				// Arg12 is required for every type; on failure focus goes to grid column 2.
				if(arg12.Length <= 0)
				{
					bValid = false;
					Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_1_100"), m_rm.GetString("FD_TXT_CON_ARGUMENT1_SUBFIELD2_8")));
					m_frmFDT.FDLogger.Write(string.Format("Column '{0}' doesn't allow nulls.", "Arg1-2"), System.Diagnostics.TraceLevel.Warning);
					dgConditions.Focus();
					dgConditions.CurrentCell = new DataGridCell(rowNo, 2);
				}
			}	
			
			if(bValid)
			{
				if(row["Type1"] is DBNull)
				{
					bValid = false;
					Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_1_100"), m_rm.GetString("FD_TXT_CON_ARGUMENT1_TYPE_7")));
					m_frmFDT.FDLogger.Write(string.Format("Column '{0}' doesn't allow nulls.", "Type1"), System.Diagnostics.TraceLevel.Warning);
					dgConditions.Focus();
					dgConditions.CurrentCell = new DataGridCell(rowNo, 0);
				}
				else
					type1 = int.Parse(row["Type1"].ToString());
			}

			// A type of 3 is accepted only when Arg12 is exactly CompanyCurrency. Any other text
			// shows rule 2 with that text.
			if(bValid && type1 == 3 && arg12 != "CompanyCurrency")
			{
				bValid = false;
				Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_2_100"), arg12));
				m_frmFDT.FDLogger.Write(string.Format("The system parameter '{0}' does not exist.", arg12), System.Diagnostics.TraceLevel.Warning);
				dgConditions.Focus();
				dgConditions.CurrentCell = new DataGridCell(rowNo, 2);
			}
			// A type of 2 needs Arg12 to resolve through Node.GetByReference or to equal my_ref.
			// For example, with my_ref "R1", Arg12 "R1" passes even if no node has that reference.
			if(bValid && type1 == 2)
			{
				Data.IData  node = Data.Node.GetByReference(arg12);
				if(node == null && arg12 != my_ref)
				{
					bValid = false;
					Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_3_100"), arg12));
					m_frmFDT.FDLogger.Write(string.Format("The reference No. '{0}' does not exist.", arg12), System.Diagnostics.TraceLevel.Warning);
					dgConditions.Focus();
					dgConditions.CurrentCell = new DataGridCell(rowNo, 2);
				}
			}
			
			// A type of 1 is always rejected with rule 4. The message names the argument-type
			// header and the target-field label.
			if(bValid && type1 == 1)
			{
				bValid = false;
				Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_4_100"), m_rm.GetString("FD_TXT_CON_ARGUMENT1_TYPE_7"), m_rm.GetString("FD_TXT_ARG_TARGET_FIELD_25")));
				m_frmFDT.FDLogger.Write(string.Format("Column '{0}' does not allow value '{1}' in bank statement format.", "Type1", "Database Field"), System.Diagnostics.TraceLevel.Warning);
				dgConditions.Focus();
				dgConditions.CurrentCell = new DataGridCell(rowNo, 0);
			}
			// A type of 4 leaves the decision to the mapping-function parser, which checks Arg12
			// against the node from DisplayData.
			if(bValid && type1 == 4)
			{
				bValid = Data.Mapping.MappingFunctionParser.Validate(arg12, m_node);
			}

			
			if(bValid)
			{
				if(row["Operator1"] is DBNull)
				{
					bValid = false;
					Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_1_100"), m_rm.GetString("FD_TXT_CON_OPERATOR_12")));
					m_frmFDT.FDLogger.Write(string.Format("Column '{0}' doesn't allow nulls.", "Operator1"), System.Diagnostics.TraceLevel.Warning);
					dgConditions.Focus();
					dgConditions.CurrentCell = new DataGridCell(rowNo, 3);
				}
				else
				{
					int operator1 = int.Parse(row["Operator1"].ToString());
				}
			}			

			// The second argument repeats the same checks on Arg22 and Type2, with focus going to
			// grid columns 6 and 4.
			if(bValid)
			{
				if(arg22.Length <= 0)
				{
					bValid = false;
					Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_1_100"), m_rm.GetString("FD_TXT_CON_ARGUMENT2_SUBFIELD2_8")));
					m_frmFDT.FDLogger.Write(string.Format("Column '{0}' doesn't allow nulls.", "Arg2-2"), System.Diagnostics.TraceLevel.Warning);
					dgConditions.Focus();
					dgConditions.CurrentCell = new DataGridCell(rowNo, 6);
				}
			}		

			if(bValid)
			{
				if(row["Type2"] is DBNull)
				{
					bValid = false;
					Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_1_100"), m_rm.GetString("FD_TXT_CON_ARGUMENT2_TYPE_7")));
					m_frmFDT.FDLogger.Write(string.Format("Column '{0}' doesn't allow nulls.", "Type2"), System.Diagnostics.TraceLevel.Warning);
					dgConditions.Focus();
					dgConditions.CurrentCell = new DataGridCell(rowNo, 4);
				}
				else
					type2 = int.Parse(row["Type2"].ToString());
			}	
			if(bValid && type2 == 3 && arg22 != "CompanyCurrency")
			{
				bValid = false;
				Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_2_100"), arg22));
				m_frmFDT.FDLogger.Write(string.Format("The system parameter '{0}' does not exist.", arg22), System.Diagnostics.TraceLevel.Warning);
				dgConditions.Focus();
				dgConditions.CurrentCell = new DataGridCell(rowNo, 6);
			}
			if(bValid && type2 == 2)
			{
				Data.IData balance = Data.Node.GetByReference(arg22);
				if(balance == null && arg22 != my_ref)
				{
					bValid = false;
					Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_3_100"), arg22));
					m_frmFDT.FDLogger.Write(string.Format("The reference no. '{0}' does not exist.", arg22), System.Diagnostics.TraceLevel.Warning);
					dgConditions.Focus();
					dgConditions.CurrentCell = new DataGridCell(rowNo, 6);
				}
			}
			
			if(bValid && type2 == 1)
			{
				bValid = false;
				Data.ExceptionHelper.PopupErrorMessage(string.Format(m_rm.GetString("FD_TXT_CONDITION_RULE_4_100"), m_rm.GetString("FD_TXT_CON_ARGUMENT2_TYPE_7"), m_rm.GetString("FD_TXT_ARG_TARGET_FIELD_25")));
				m_frmFDT.FDLogger.Write(string.Format("Column '{0}' does not allow value '{1}' in bank statement format.", "Type2", "Database Field"), System.Diagnostics.TraceLevel.Warning);
				dgConditions.Focus();
				dgConditions.CurrentCell = new DataGridCell(rowNo, 4);
			}
			if(bValid && type2 == 4)
			{
				bValid = Data.Mapping.MappingFunctionParser.Validate(arg22, m_node);
			}


			return bValid;
		}
		/// <summary>
		/// Deletes the grid's current row. A row already in the table is deleted only after the
		/// user confirms. A new row still held only by the view is removed without asking.
		/// </summary>
		public void DeleteCondition()
		{
			DataTable tb = (DataTable)dgConditions.DataSource;
			dgConditions.Select(dgConditions.CurrentCell.RowNumber);
			// Row numbers below the table's row count point at committed rows, because the view
			// and the table keep the same order.
			if(dgConditions.CurrentCell.RowNumber < tb.Rows.Count)
			{
				System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(this, m_rm.GetString("FD_TXT_DELETE_A_CONDITION_70"), "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if(result == System.Windows.Forms.DialogResult.Yes)
				{
					tb.Rows[dgConditions.CurrentCell.RowNumber].Delete();
					dgConditions.DataSource = tb;
				}
			}
			else
			{
				// The row past the last committed one is the grid's pending new row. A current
				// cell beyond the view count deletes nothing.
				if(dgConditions.CurrentCell.RowNumber < tb.DefaultView.Count)
				{
					tb.DefaultView[dgConditions.CurrentCell.RowNumber].Delete();
					dgConditions.DataSource = tb;
				}
			}
		}
		private void miDelete_Click(object sender, System.EventArgs e)
		{
			DeleteCondition();
		}

		/// <summary>
		/// The grid fills the control from its top-left corner, so the mouse position in the grid
		/// can be reused to place the context menu on this control.
		/// </summary>
		private void dgConditions_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
				contextMenu.Show(this, new Point(e.X, e.Y));
		}

		/// <summary>
		/// Entering the control puts the cursor on row 0, grid column 1, which is the Arg11 cell.
		/// </summary>
		private void ConditionUserCtrl_Enter(object sender, System.EventArgs e)
		{
			this.dgConditions.CurrentCell = new DataGridCell(0, 1);
		}
	}
}
