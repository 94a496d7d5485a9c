/*
 * Shows one format field's mapping settings, lets the user edit them, and writes them back to the
 * field. DisplayData loads a field into the controls and sets the radio buttons, whose handler
 * enables the settings panel. BindTables fills the table list from the parent form's
 * MappingTargetManager, and picking a table refills the field list through BindFields. SaveData
 * copies the controls back into the field, reports whether anything changed, and undoes its edits
 * when the mapping structure cannot be built. ParentForm must be assigned before a mapped field is
 * shown or saved, because those paths read its FormatRoot.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using FormatDefinition.Data;
using FormatDefinition.Data.Mapping;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Lets the user define how a format field is mapped to a target table and field.
	/// </summary>
	public class MappingUserCtrl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RadioButton rbtnNormalMapping;
		private System.Windows.Forms.Panel pnlMappingSetting;
		private System.Windows.Forms.RadioButton rbtnNoMapping;
		private System.Windows.Forms.ComboBox cboxTargetTables;
		private System.Windows.Forms.ComboBox cboxTargetFields;
		private System.Windows.Forms.Label lblTargetTable;
		private System.Windows.Forms.Label lblMappingMethod;
		private System.Windows.Forms.Label lblTargetField;
		private System.Windows.Forms.CheckBox cboxUseConstant;
		private System.Windows.Forms.TextBox txtboxConstant;
		private System.Windows.Forms.TextBox txtboxMappingMethods;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Field last passed to DisplayData; null until then, so the handlers check it before
		/// reading its mapping or walking its parents.
		/// </summary>
		private Field m_FieldToDisplay;
		private System.Windows.Forms.TextBox txtboxTargetOffset;
		private System.Windows.Forms.Label lblTargetOffset;
		/// <summary>
		/// Source of FormatRoot.MappingTargetManager, which supplies the table and field lists and
		/// builds the saved mapping; assigned only through ParentForm.
		/// </summary>
		private FormFDT m_frmFDT;

		public MappingUserCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Starting on No Mapping matches the settings panel, which the designer creates
			// disabled.
			rbtnNoMapping.Checked = true;
		}

		public FormFDT ParentForm
		{
			get{ return m_frmFDT; }
			set{ m_frmFDT = value; }
		}

		#region Component Designer generated code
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

		/// <summary>
		/// Replaces the designer's default captions with resource strings; the text boxes and combo
		/// boxes are left untouched.
		/// </summary>
		public void Localize( ResourceManager rm )
		{
			rbtnNormalMapping.Text = rm.GetString( "FD_TXT_MAPPING_OPT1_20" );
			lblTargetTable.Text = rm.GetString( "FD_TXT_MAPPING_TARGET_TABLE_20" );
			lblTargetField.Text = rm.GetString( "FD_TXT_MAPPING_TARGET_FIELD_20" );
			lblMappingMethod.Text = rm.GetString( "FD_TXT_MAPPING_METHOD_20" );
			lblTargetOffset.Text = rm.GetString( "FD_TXT_MAPPING_TARGET_OFFSET_20" );
			cboxUseConstant.Text = rm.GetString("FD_TXT_MAPPING_USE_CONSTANT_50");
			rbtnNoMapping.Text = rm.GetString( "FD_TXT_MAPPING_OPT2_20" );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbtnNoMapping = new System.Windows.Forms.RadioButton();
			this.rbtnNormalMapping = new System.Windows.Forms.RadioButton();
			this.pnlMappingSetting = new System.Windows.Forms.Panel();
			this.txtboxMappingMethods = new System.Windows.Forms.TextBox();
			this.txtboxConstant = new System.Windows.Forms.TextBox();
			this.cboxUseConstant = new System.Windows.Forms.CheckBox();
			this.cboxTargetTables = new System.Windows.Forms.ComboBox();
			this.cboxTargetFields = new System.Windows.Forms.ComboBox();
			this.lblMappingMethod = new System.Windows.Forms.Label();
			this.lblTargetField = new System.Windows.Forms.Label();
			this.lblTargetTable = new System.Windows.Forms.Label();
			this.txtboxTargetOffset = new System.Windows.Forms.TextBox();
			this.lblTargetOffset = new System.Windows.Forms.Label();
			this.pnlMappingSetting.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbtnNoMapping
			// 
			this.rbtnNoMapping.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbtnNoMapping.Location = new System.Drawing.Point(0, 168);
			this.rbtnNoMapping.Name = "rbtnNoMapping";
			this.rbtnNoMapping.Size = new System.Drawing.Size(144, 24);
			this.rbtnNoMapping.TabIndex = 9;
			this.rbtnNoMapping.Text = "No Mapping";
			// 
			// rbtnNormalMapping
			// 
			this.rbtnNormalMapping.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbtnNormalMapping.Location = new System.Drawing.Point(0, 0);
			this.rbtnNormalMapping.Name = "rbtnNormalMapping";
			this.rbtnNormalMapping.Size = new System.Drawing.Size(144, 24);
			this.rbtnNormalMapping.TabIndex = 1;
			this.rbtnNormalMapping.Text = "Normal Mapping";
			this.rbtnNormalMapping.CheckedChanged += new System.EventHandler(this.rbtnNormalMapping_CheckedChanged);
			// 
			// pnlMappingSetting
			// 
			this.pnlMappingSetting.Controls.Add(this.txtboxConstant);
			this.pnlMappingSetting.Controls.Add(this.txtboxMappingMethods);
			this.pnlMappingSetting.Controls.Add(this.cboxUseConstant);
			this.pnlMappingSetting.Controls.Add(this.cboxTargetTables);
			this.pnlMappingSetting.Controls.Add(this.cboxTargetFields);
			this.pnlMappingSetting.Controls.Add(this.lblMappingMethod);
			this.pnlMappingSetting.Controls.Add(this.lblTargetField);
			this.pnlMappingSetting.Controls.Add(this.lblTargetTable);
			this.pnlMappingSetting.Enabled = false;
			this.pnlMappingSetting.Location = new System.Drawing.Point(0, 24);
			this.pnlMappingSetting.Name = "pnlMappingSetting";
			this.pnlMappingSetting.Size = new System.Drawing.Size(340, 144);
			this.pnlMappingSetting.TabIndex = 2;
			// 
			// txtboxMappingMethods
			// 
			this.txtboxMappingMethods.Location = new System.Drawing.Point(160, 48);
			this.txtboxMappingMethods.Multiline = true;
			this.txtboxMappingMethods.Name = "txtboxMappingMethods";
			this.txtboxMappingMethods.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtboxMappingMethods.Size = new System.Drawing.Size(168, 48);
			this.txtboxMappingMethods.TabIndex = 6;
			this.txtboxMappingMethods.Text = "";
			// 
			// txtboxConstant
			// 
			this.txtboxConstant.Enabled = false;
			this.txtboxConstant.Location = new System.Drawing.Point(40, 120);
			this.txtboxConstant.Name = "txtboxConstant";
			this.txtboxConstant.Size = new System.Drawing.Size(288, 20);
			this.txtboxConstant.TabIndex = 8;
			this.txtboxConstant.Text = "";
			// 
			// cboxUseConstant
			// 
			this.cboxUseConstant.Location = new System.Drawing.Point(16, 96);
			this.cboxUseConstant.Name = "cboxUseConstant";
			this.cboxUseConstant.Size = new System.Drawing.Size(312, 24);
			this.cboxUseConstant.TabIndex = 7;
			this.cboxUseConstant.Text = "Use Constant Instead of Source Value";
			this.cboxUseConstant.CheckedChanged += new System.EventHandler(this.cboxUseConstant_CheckedChanged);
			// 
			// cboxTargetTables
			// 
			this.cboxTargetTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxTargetTables.ItemHeight = 13;
			this.cboxTargetTables.Location = new System.Drawing.Point(160, 0);
			this.cboxTargetTables.Name = "cboxTargetTables";
			this.cboxTargetTables.Size = new System.Drawing.Size(168, 21);
			this.cboxTargetTables.TabIndex = 3;
			this.cboxTargetTables.SelectedIndexChanged += new System.EventHandler(this.cboxTargetTables_SelectedIndexChanged);
			// 
			// cboxTargetFields
			// 
			this.cboxTargetFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxTargetFields.ItemHeight = 13;
			this.cboxTargetFields.Location = new System.Drawing.Point(160, 24);
			this.cboxTargetFields.Name = "cboxTargetFields";
			this.cboxTargetFields.Size = new System.Drawing.Size(168, 21);
			this.cboxTargetFields.TabIndex = 4;
			// 
			// lblMappingMethod
			// 
			this.lblMappingMethod.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblMappingMethod.Location = new System.Drawing.Point(16, 48);
			this.lblMappingMethod.Name = "lblMappingMethod";
			this.lblMappingMethod.Size = new System.Drawing.Size(136, 23);
			this.lblMappingMethod.TabIndex = 10;
			this.lblMappingMethod.Text = "Mapping Method";
			// 
			// lblTargetField
			// 
			this.lblTargetField.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblTargetField.Location = new System.Drawing.Point(16, 24);
			this.lblTargetField.Name = "lblTargetField";
			this.lblTargetField.Size = new System.Drawing.Size(136, 23);
			this.lblTargetField.TabIndex = 8;
			this.lblTargetField.Text = "Target Field";
			// 
			// lblTargetTable
			// 
			this.lblTargetTable.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblTargetTable.Location = new System.Drawing.Point(16, 0);
			this.lblTargetTable.Name = "lblTargetTable";
			this.lblTargetTable.Size = new System.Drawing.Size(136, 23);
			this.lblTargetTable.TabIndex = 6;
			this.lblTargetTable.Text = "Target Table";
			// 
			// txtboxTargetOffset
			// 
			this.txtboxTargetOffset.Location = new System.Drawing.Point(160, 232);
			this.txtboxTargetOffset.Name = "txtboxTargetOffset";
			this.txtboxTargetOffset.Size = new System.Drawing.Size(168, 20);
			this.txtboxTargetOffset.TabIndex = 15;
			this.txtboxTargetOffset.Text = "";
			this.txtboxTargetOffset.Visible = false;
			// 
			// lblTargetOffset
			// 
			this.lblTargetOffset.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblTargetOffset.Location = new System.Drawing.Point(16, 232);
			this.lblTargetOffset.Name = "lblTargetOffset";
			this.lblTargetOffset.Size = new System.Drawing.Size(136, 23);
			this.lblTargetOffset.TabIndex = 16;
			this.lblTargetOffset.Text = "Target Offset";
			this.lblTargetOffset.Visible = false;
			// 
			// MappingUserCtrl
			// 
			this.Controls.Add(this.txtboxTargetOffset);
			this.Controls.Add(this.lblTargetOffset);
			this.Controls.Add(this.rbtnNoMapping);
			this.Controls.Add(this.rbtnNormalMapping);
			this.Controls.Add(this.pnlMappingSetting);
			this.Name = "MappingUserCtrl";
			this.Size = new System.Drawing.Size(350, 264);
			this.pnlMappingSetting.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The panel's Enabled state follows the radio button. When DisplayData checks this button
		/// for an already mapped field, the early return leaves the loading to DisplayData itself;
		/// for an unmapped field the lists are rebuilt and every input is cleared.
		/// </summary>
		private void rbtnNormalMapping_CheckedChanged(object sender, System.EventArgs e)
		{
			pnlMappingSetting.Enabled = rbtnNormalMapping.Checked;
			if( pnlMappingSetting.Enabled )
			{
				if( m_FieldToDisplay != null && m_FieldToDisplay.HasMapping )
					return;
				cboxTargetTables.Items.Clear();
				BindTables();
				//look for the nearest parent node that has a mapping table
				NormalNode parentNode = null;
				if( m_FieldToDisplay != null )
					parentNode = (NormalNode)m_FieldToDisplay.Parent;
				// Example: field -> A -> B, where B's parent is not a NormalNode. If A is mapped
				// and has a table, the loop stops on A; otherwise it moves to B and then exits
				// because of B's parent. In that case B's table goes to FindTable, which selects
				// nothing when no item key matches it.
				while( parentNode != null && parentNode.Parent is NormalNode )
				{
					if( parentNode.HasMapping && parentNode.MappingTargetTable.Length > 0 )
						break;
					else
						parentNode = (NormalNode)parentNode.Parent;
				}
				//if a parent node is found, display its mapping table
				if( parentNode != null )
				{
					// A successful selection raises SelectedIndexChanged, which reloads the field
					// list for that table.
					FindTable( parentNode.MappingTargetTable );
				}
				else
				{
					cboxTargetTables.SelectedIndex = -1;        // Stupid workaround to get DropDownList into "no selection" mode.
					cboxTargetTables.SelectedIndex = -1;
				}

				//always clear out mapped field selection
				cboxTargetFields.SelectedIndex = -1;        // Stupid workaround to get DropDownList into "no selection" mode.
				cboxTargetFields.SelectedIndex = -1;
				// Resetting the remaining inputs makes a new mapping start blank, apart from the
				// inherited table.
				txtboxMappingMethods.Text = "";
				txtboxTargetOffset.Text = "";
				cboxUseConstant.Checked = false;
				txtboxConstant.Text = "";
			}
		}

		/// <summary>
		/// Fills the table list from GetTables. Each name is split at its last backslash:
		/// "Sales\Orders" gives the full string plus "Orders", and a name with no backslash is used
		/// for both parts. Both parts go into a DropDownListItem, whose Key is what FindTable
		/// matches and SaveData stores.
		/// </summary>
		private void BindTables()
		{
			IList tableNames = m_frmFDT.FormatRoot.MappingTargetManager.GetTables();
			IEnumerator tableNamesEnumerator = tableNames.GetEnumerator();
			string fqName = "";
			string baseName = "";

			cboxTargetTables.Items.Clear();
			while( tableNamesEnumerator.MoveNext() )
			{
				string tableName = (string) tableNamesEnumerator.Current;

				// Split out the fully qualified name into the UserString and the RealTableName
				int pos = tableName.LastIndexOf( "\\" );
				if( pos == -1 )
				{
					fqName = tableName;
					baseName = tableName;
				}
				else
				{
					fqName = tableName;
					baseName = tableName.Substring( pos + 1 );
				}
				
				// Add the object that the DropDownList expects

				DropDownListItem item = new DropDownListItem( fqName, baseName );
				cboxTargetTables.Items.Add( item );
			}
		}

		/// <summary>
		/// Needs a selected table, because it reads SelectedItem's Key; it is only called from the
		/// table selection handler when the index is 0 or more. Field names are split at the last
		/// backslash in the same way as table names.
		/// </summary>
		private void BindFields()
		{
			DropDownListItem table = (DropDownListItem) cboxTargetTables.SelectedItem;

			IList fieldNames = m_frmFDT.FormatRoot.MappingTargetManager.GetFieldsInTable( table.Key );
			IEnumerator fieldNamesEnumerator = fieldNames.GetEnumerator();
			string fqName = "";
			string baseName = "";

			cboxTargetFields.Items.Clear();
			while( fieldNamesEnumerator.MoveNext() )
			{
				string fieldName = (string) fieldNamesEnumerator.Current;

				// Split out the fully qualified name into the UserString and the RealTableName
				int pos = fieldName.LastIndexOf( "\\" );
				if( pos == -1 )
				{
					fqName = fieldName;
					baseName = fieldName;
				}
				else
				{
					fqName = fieldName;
					baseName = fieldName.Substring( pos + 1 );
				}
				
				// Add the object that the DropDownList expects

				DropDownListItem item = new DropDownListItem( fqName, baseName );
				cboxTargetFields.Items.Add( item );
			}
		}

		/// <summary>
		/// Clears the selection, then selects the item whose Key equals the key. If several items
		/// match, the last one wins. If none match, the list stays unselected. Any selection
		/// rebuilds and clears the field list, so FindField has to run after this.
		/// </summary>
		private void FindTable(string key)
		{
			cboxTargetTables.SelectedIndex = -1;        // Stupid workaround to get DropDownList into "no selection" mode.
			cboxTargetTables.SelectedIndex = -1;
			IEnumerator cboxTargetTablesEnumerator = cboxTargetTables.Items.GetEnumerator();
			while( cboxTargetTablesEnumerator.MoveNext() )
			{
				DropDownListItem item = (DropDownListItem) cboxTargetTablesEnumerator.Current;
				if( item.Key == key )
					cboxTargetTables.SelectedItem = item;
			}
		}

		/// <summary>
		/// Matches the field list the same way as FindTable; call it only after the field list has
		/// been built for the current table.
		/// </summary>
		private void FindField(string key)
		{
			cboxTargetFields.SelectedIndex = -1;        // Stupid workaround to get DropDownList into "no selection" mode.
			cboxTargetFields.SelectedIndex = -1;
			IEnumerator cboxTargetFieldsEnumerator = cboxTargetFields.Items.GetEnumerator();
			while( cboxTargetFieldsEnumerator.MoveNext() )
			{
				DropDownListItem item = (DropDownListItem) cboxTargetFieldsEnumerator.Current;
				if( item.Key == key )
					cboxTargetFields.SelectedItem = item;
			}
		}

		private void txtboxTargetOffset_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if( e.KeyChar == 8 )
				return;
			if( !Char.IsDigit( e.KeyChar ) )
			{
				e.Handled = true;
				return;
			}
			try
			{
				string teststring = txtboxTargetOffset.Text.Substring( 0, txtboxTargetOffset.SelectionStart );
				teststring += e.KeyChar;
				teststring += txtboxTargetOffset.Text.Substring( txtboxTargetOffset.SelectionStart + txtboxTargetOffset.SelectionLength );
				int.Parse( teststring );
			}
			catch (Exception)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// A constant and a mapping method exclude each other. The method box is re-enabled only
		/// after a field has been displayed.
		/// </summary>
		private void cboxUseConstant_CheckedChanged(object sender, System.EventArgs e)
		{
			txtboxConstant.Enabled = cboxUseConstant.Checked;
			if( cboxUseConstant.Checked )
			{
				txtboxMappingMethods.Enabled = false;
				return;
			}
			if( m_FieldToDisplay != null )
				txtboxMappingMethods.Enabled = true;
		}

		/// <summary>
		/// Clears every input first, so an unmapped field shows a blank form. For a mapped field
		/// the order is fixed: BindTables, FindTable, which rebuilds the fields, and then
		/// FindField.
		/// </summary>
		public void DisplayData(Field fld)
		{
			m_FieldToDisplay = fld;
			rbtnNormalMapping.Checked = fld.HasMapping;
			rbtnNoMapping.Checked = !fld.HasMapping;
			cboxTargetTables.SelectedIndex = -1;        // Stupid workaround to get DropDownList into "no selection" mode.
			cboxTargetTables.SelectedIndex = -1;
			cboxTargetFields.SelectedIndex = -1;        // Stupid workaround to get DropDownList into "no selection" mode.
			cboxTargetFields.SelectedIndex = -1;
			txtboxMappingMethods.Text = "";
			txtboxTargetOffset.Text = "";
			cboxUseConstant.Checked = false;
			txtboxConstant.Text = "";

			if( rbtnNormalMapping.Checked )
			{
				BindTables();
				FindTable( fld.MappingTargetTable );
				FindField( fld.MappingTargetField );
				// Setting this raises the checkbox handler, which enables the constant box and
				// disables the method box when the flag is true.
				cboxUseConstant.Checked = fld.MappingUseConstant;
				// An offset of -1 means none and shows as an empty box.
				txtboxTargetOffset.Text = fld.MappingTargetOffset == -1 ? "" : fld.MappingTargetOffset.ToString();
				txtboxConstant.Text = fld.MappingConstantValue;
				txtboxMappingMethods.Text = fld.MappingMethod;
			}
		}

		/// <summary>
		/// Returns true only when the field changed and, in mapping mode, the mapping structure was
		/// built; on failure the field is restored and false is returned.
		/// </summary>
		public bool SaveData(ref Field fld)
		{
			bool dirty = false;

			// In No Mapping mode only HasMapping is cleared, after AdjustTargetTree receives the
			// current target field; the other mapping values stay on the field.
			if( !rbtnNormalMapping.Checked )
			{
				if( fld.HasMapping )
				{
					m_frmFDT.FormatRoot.MappingTargetManager.AdjustTargetTree( fld.MappingTargetField );
					fld.HasMapping = false;
					dirty = true;
				}
				return dirty;
			}

			// Save current settings of field to cache, so they can be reset in case where mapping derivation fails.
			bool hasMapping = fld.HasMapping;
			int targetOffset = fld.MappingTargetOffset;
			bool useConstant = fld.MappingUseConstant;
			string mappingMethod = fld.MappingMethod;
			string targetTable = fld.MappingTargetTable;
			string targetField = fld.MappingTargetField;
			string constantValue = fld.MappingConstantValue;

			// At this point normal mapping is checked, so this only turns HasMapping on for a
			// field that had no mapping.
			if( fld.HasMapping != rbtnNormalMapping.Checked )
			{
				fld.HasMapping = rbtnNormalMapping.Checked;
				dirty = true;
			}
			// When a list has no selection, the field keeps its stored table or target field.
			if( cboxTargetTables.SelectedIndex != -1 )
			{
				DropDownListItem tableProperties = (DropDownListItem) cboxTargetTables.SelectedItem;
				if( fld.MappingTargetTable != tableProperties.Key )
				{
					fld.MappingTargetTable = tableProperties.Key;
					dirty = true;
				}
			}
			if( cboxTargetFields.SelectedIndex != -1 )
			{
				DropDownListItem fieldProperties = (DropDownListItem) cboxTargetFields.SelectedItem;
				if( fld.MappingTargetField != fieldProperties.Key )
				{
					// AdjustTargetTree receives the old target field before it is replaced.
					m_frmFDT.FormatRoot.MappingTargetManager.AdjustTargetTree( fld.MappingTargetField );
					fld.MappingTargetField = fieldProperties.Key;
					dirty = true;
				}
			}
			// An empty box is stored as -1, the value DisplayData shows as empty; "12" is stored
			// as 12.
			if( txtboxTargetOffset.Text == "" )
			{
				if( fld.MappingTargetOffset != -1 )
				{
					fld.MappingTargetOffset = -1;
					dirty = true;
				}
			}
			else if( fld.MappingTargetOffset != int.Parse( txtboxTargetOffset.Text ) )
			{
				fld.MappingTargetOffset = int.Parse( txtboxTargetOffset.Text );
				dirty = true;
			}
			
			if( fld.MappingMethod != txtboxMappingMethods.Text )
			{
				fld.MappingMethod = txtboxMappingMethods.Text;
				dirty = true;
			}
			if( fld.MappingUseConstant != cboxUseConstant.Checked )
			{
				fld.MappingUseConstant = cboxUseConstant.Checked;
				dirty = true;
			}
			if( fld.MappingConstantValue != txtboxConstant.Text )
			{
				fld.MappingConstantValue = txtboxConstant.Text;
				dirty = true;
			}

			if( dirty )
			{
				// The structure is rebuilt only when something changed. On failure every cached
				// value is written back, dirty is reset, and the controls are reloaded so they
				// show the restored settings.
				bool success = m_frmFDT.FormatRoot.MappingTargetManager.BuildMappingStructure( ref fld, fld.MappingTargetTable, fld.MappingTargetField );
				if( !success )
				{
					// Derive failed... so return the data to it's original state...
					fld.HasMapping = hasMapping;
					fld.MappingTargetOffset = targetOffset;
					fld.MappingUseConstant = useConstant;
					fld.MappingMethod = mappingMethod;
					fld.MappingTargetTable = targetTable;
					fld.MappingTargetField = targetField;
					fld.MappingConstantValue = constantValue;
					dirty = false;
					DisplayData( fld );
				}
			}

			// Reloading after a successful save shows the settings exactly as stored.
			if( dirty )
				DisplayData( fld );
			
			return dirty;
		}

		/// <summary>
		/// Resetting the index to -1 also raises this event; the check skips that case, so the
		/// current field list is kept.
		/// </summary>
		private void cboxTargetTables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( cboxTargetTables.SelectedIndex >= 0 )
			{
				cboxTargetFields.Items.Clear();
				BindFields();
				cboxTargetFields.SelectedIndex = -1;        // Stupid workaround to get DropDownList into "no selection" mode.
				cboxTargetFields.SelectedIndex = -1;
			}
		}

		/// <summary>
		/// The mapping method text is validated against the displayed field only when no constant
		/// is used, so constant mode always passes. On failure the method box gets focus so the
		/// user can correct it.
		/// </summary>
		public bool ValidateUserInput()
		{
			bool returnValue = true;
			if( !cboxUseConstant.Checked )
				returnValue = MappingFunctionParser.Validate( txtboxMappingMethods.Text, m_FieldToDisplay );
			if( !returnValue )
				txtboxMappingMethods.Focus();
			return returnValue;
		}

		public void FocusOnMappingMethod()
		{
			txtboxMappingMethods.Focus();
		}
	}
}
