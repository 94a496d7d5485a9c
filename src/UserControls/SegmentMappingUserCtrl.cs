using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using FormatDefinition.Data;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Summary description for SegmentMappingUserCtrl.
	/// </summary>
	public class SegmentMappingUserCtrl : System.Windows.Forms.UserControl
	{

	private System.Windows.Forms.RadioButton rbtnNormalMapping;
	private System.Windows.Forms.Panel pnlMappingSetting;
	private System.Windows.Forms.RadioButton rbtnNoMapping;
	private System.Windows.Forms.ComboBox cboxTargetTables;
	private System.Windows.Forms.Label lblTargetTable;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	private FormFDT m_frmFDT;
	private NormalNode m_NodeToDisplay;

	/// <summary>
	/// Starts with "No Mapping" checked, so the target panel stays disabled until the user picks
	/// normal mapping.
	/// </summary>
	public SegmentMappingUserCtrl()
	{
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();

		//initial display
		this.rbtnNoMapping.Checked = true;
	}

	/// <summary>
	/// This hides Control.ParentForm; callers must set it before any save or before normal mapping
	/// is checked, since BindData and Save read FormatRoot through it.
	/// </summary>
	public FormFDT ParentForm
	{
		get{ return m_frmFDT;}
		set{ m_frmFDT = value;}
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


	public void Localize(System.Resources.ResourceManager rm)
	{
		this.rbtnNormalMapping.Text = rm.GetString("FD_TXT_MAPPING_OPT1_20");
		this.lblTargetTable.Text = rm.GetString("FD_TXT_MAPPING_TARGET_TABLE_20");
		this.rbtnNoMapping.Text = rm.GetString("FD_TXT_MAPPING_OPT2_20");
	}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbtnNoMapping = new System.Windows.Forms.RadioButton();
			this.rbtnNormalMapping = new System.Windows.Forms.RadioButton();
			this.pnlMappingSetting = new System.Windows.Forms.Panel();
			this.cboxTargetTables = new System.Windows.Forms.ComboBox();
			this.lblTargetTable = new System.Windows.Forms.Label();
			this.pnlMappingSetting.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbtnNoMapping
			// 
			this.rbtnNoMapping.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbtnNoMapping.Location = new System.Drawing.Point(0, 40);
			this.rbtnNoMapping.Name = "rbtnNoMapping";
			this.rbtnNoMapping.Size = new System.Drawing.Size(144, 24);
			this.rbtnNoMapping.TabIndex = 4;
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
			this.pnlMappingSetting.Controls.Add(this.cboxTargetTables);
			this.pnlMappingSetting.Controls.Add(this.lblTargetTable);
			this.pnlMappingSetting.Enabled = false;
			this.pnlMappingSetting.Location = new System.Drawing.Point(0, 24);
			this.pnlMappingSetting.Name = "pnlMappingSetting";
			this.pnlMappingSetting.Size = new System.Drawing.Size(336, 24);
			this.pnlMappingSetting.TabIndex = 2;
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
			// lblTargetTable
			// 
			this.lblTargetTable.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblTargetTable.Location = new System.Drawing.Point(16, 0);
			this.lblTargetTable.Name = "lblTargetTable";
			this.lblTargetTable.Size = new System.Drawing.Size(136, 23);
			this.lblTargetTable.TabIndex = 6;
			this.lblTargetTable.Text = "Target Table";
			// 
			// SegmentMappingUserCtrl
			// 
			this.Controls.Add(this.rbtnNoMapping);
			this.Controls.Add(this.rbtnNormalMapping);
			this.Controls.Add(this.pnlMappingSetting);
			this.Name = "SegmentMappingUserCtrl";
			this.Size = new System.Drawing.Size(350, 264);
			this.pnlMappingSetting.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region user function
		/// <summary>
		/// Checking normal mapping rebuilds the table list; any other state disables the panel and
		/// leaves the list untouched.
		/// </summary>
		private void rbtnNormalMapping_CheckedChanged(object sender, System.EventArgs e)
		{
			//only when normal mapping is selected, target selection panel is enabled, 
			//and corresponding targettable combo box is populated with available
			//tables
			this.pnlMappingSetting.Enabled = this.rbtnNormalMapping.Checked;
			if(this.pnlMappingSetting.Enabled == true)
			{
				//RefreshList
				cboxTargetTables.Items.Clear();
				BindData();
				// A node that already has a mapping keeps whatever DisplayData selects next;
				// otherwise the combo box is cleared so no table looks chosen.
				if(this.m_NodeToDisplay != null && this.m_NodeToDisplay.HasMapping)
				{
					//keep the current selection
				}
				else
				{
					//reset the selection
					this.cboxTargetTables.SelectedIndex = -1;		//strange, need to reset everytime to avoid auto-select
					// The reset is done twice on purpose, as the comment above notes; removing one
					// call has let the first table appear selected.
					this.cboxTargetTables.SelectedIndex = -1;
				}
			}
		}

		private void BindData()
		{
			// Each item keeps the full table path as its key and shows only the part after the
			// last backslash, e.g. "A\B\Tbl" shows "Tbl" but matches on "A\B\Tbl".
			IList ls = this.m_frmFDT.FormatRoot.MappingTargetManager.GetTables();
			IEnumerator en = ls.GetEnumerator();
			string key = "";
			string val = "";
			//refresh
			this.cboxTargetTables.Items.Clear();

			while(en.MoveNext())
			{
				string str = (string)en.Current;
				int lastindex = str.LastIndexOf("\\");
				// A path with no backslash is used whole for both key and display text.
				if(lastindex == -1)
				{
					key = str;
					val = str;
				}
				else
				{
					key = str;
					val = str.Substring(lastindex+1);
				}

				DropDownListItem item = new DropDownListItem(key, val);
				this.cboxTargetTables.Items.Add(item);
			}
		}

		/// <summary>
		/// Setting the radio buttons first fires rbtnNormalMapping_CheckedChanged, which refills
		/// the list before the search below runs.
		/// </summary>
		public void DisplayData(Segment seg)
		{
			this.m_NodeToDisplay = seg;		//save a copy just in case
			
			this.rbtnNormalMapping.Checked = seg.HasMapping; 
			this.rbtnNoMapping.Checked = !seg.HasMapping;

			//refresh combo box
			this.cboxTargetTables.SelectedIndex = -1;		//strange, need to reset everytime to avoid auto-select
			this.cboxTargetTables.SelectedIndex = -1;

			if(this.rbtnNormalMapping.Checked)
			{
				//search for the targettable
				string key = seg.MappingTargetTable;
				string val = key;

				// Only the key is compared below; val is computed but the display text plays no
				// part in the match.
				int lastidx = val.LastIndexOf("\\");
				if( lastidx != -1 )
					val = val.Substring(lastidx+1);		//the rest of the substring

				IEnumerator en = this.cboxTargetTables.Items.GetEnumerator();
				while(en.MoveNext())
				{
					DropDownListItem item = (DropDownListItem)en.Current;
					// Matching is by exact full path, so a table that is no longer listed leaves
					// nothing selected.
					if(item.Key == key)
						this.cboxTargetTables.SelectedItem = item;
				}
			}
		}

		/// <summary>
		/// Both overloads widen to Segment so one Save routine serves normal segments and segment
		/// groups.
		/// </summary>
		public bool SaveData(ref NormalSegment seg)
		{
			Segment transactionSeg = seg as Segment;
			return Save(ref transactionSeg);
		}

		public bool SaveData(ref SegmentGroup seg)
		{
			Segment transactionSeg = seg as Segment;
			return Save(ref transactionSeg);
		}

		//we need to remove/build mapping tree according to target table
		private bool Save(ref Segment seg)
		{
			// Returns true only when the target tree or HasMapping actually changed.
			bool bChanged = false;				//by default, there is no change to be saved

			// Switching to no mapping removes the old target structure before clearing HasMapping,
			// because AdjustTargetTree needs the old table name.
			if(this.rbtnNormalMapping.Checked == false)
			{
				//remove
				//first save new value
				if(seg.HasMapping != this.rbtnNormalMapping.Checked)
				{
					//only do the save & delete when the selection has changed
					//adjust the target tree (remove the relevant targetstructure)
					this.m_frmFDT.FormatRoot.MappingTargetManager.AdjustTargetTree(seg.MappingTargetTable);
					
					seg.HasMapping = this.rbtnNormalMapping.Checked;
					
					bChanged = true;
				}
			}
			else
			{
				//make sure we do have selected something
				if(this.cboxTargetTables.SelectedIndex != -1)
				{
					//cast it back to its original
					//what we store here is key
					DropDownListItem item = (DropDownListItem)this.cboxTargetTables.SelectedItem;

					//adjust the tree only when another target table has been selected
					if(item.Key != seg.MappingTargetTable)
					{
						//adjust the target tree
						//first adjust the tree to remove previous strucutre
						//basically deletion on current instance may not fully clean-up the tree, a
						//complementary remedy is applied later
						this.m_frmFDT.FormatRoot.MappingTargetManager.AdjustTargetTree(seg.MappingTargetTable);
						//then try to build a new structure according to new target table,
						//if fail, don't proceed, return to the former screen
						if(this.m_frmFDT.FormatRoot.MappingTargetManager.BuildMappingStructure(ref seg, item.Key))
						{
							//proceed to save
							if(seg.HasMapping != this.rbtnNormalMapping.Checked)
							{
								//only do the save when the selection has changed
								//make sure sage is saved with the no-mapping radio button, cause
								//the tree has been built already, no matter successful or not
								seg.HasMapping = this.rbtnNormalMapping.Checked;
							}
						
							// The table list is rebuilt because building the structure may change
							// what GetTables returns.
							BindData();

							bChanged = true;
						}
						else 
						{
							// When the build fails, HasMapping and the list stay as they were and
							// the caller sees no change.
							bChanged = false;
						}
					}
				
					//just display the last info
					DisplayData(seg);
				}
			}	//else

			return bChanged;
		}


		#endregion

		private void cboxTargetTables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

	}
}
