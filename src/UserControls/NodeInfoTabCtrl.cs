/*
 * Shows and edits the settings of the selected format tree node in a tab control whose pages are
 * added, removed and reordered to suit the node kind. The kind comes from the selected TreeNode's
 * ImageIndex, and the node object comes from its Tag. LoadNodeInfo copies that object into the
 * child editors. SaveNodeInfo copies editor values back and reports whether anything changed, and
 * ValidateUserInput checks the editors before a save. FormatTree and the parent form must be set
 * before these are called, since they read m_treeview and report through m_frmFDT; Localize
 * supplies the status text that SaveNodeInfo formats.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

using FormatDefinition.Data;
using FormatDefinition.Data.Mapping;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Tab control showing and editing the settings of the selected format tree node.
	/// </summary>
	public class NodeInfoTabCtrl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TabControl tabctrl;
		private System.Windows.Forms.TabPage tpGeneral;
		/// <summary>
		/// Both General editors sit at the same spot on tpGeneral, and LoadNodeInfo shows only one
		/// of them: ucTreeSetting for the root, ucNodeGeneral for every other kind.
		/// </summary>
		private FormatDefinition.UserControls.NodeGeneral ucNodeGeneral;
		private FormatDefinition.UserControls.TreeSetting ucTreeSetting;
		private System.Windows.Forms.TabPage tpAttributes;
		/// <summary>
		/// The four attribute editors are stacked at the same location on tpAttributes.
		/// LoadNodeInfo sets Visible so that only the one matching the node kind shows.
		/// </summary>
		private FormatDefinition.UserControls.NormalSegmentAttributes ucNormSegAttr;
		private FormatDefinition.UserControls.FileSetting ucFileSetting;
		private FormatDefinition.UserControls.SegmentGroupAttributes ucSegGrpAttr;
		private System.Windows.Forms.TabPage tpConditions;
		private FormatDefinition.UserControls.ConditionUserCtrl ucCondition;
		private System.Windows.Forms.TabPage tpMapping;
		private FormatDefinition.UserControls.MappingUserCtrl ucMapping;
		private System.Windows.Forms.TabPage tpAggregation;
		private FormatDefinition.UserControls.AggregationUserCtrl ucAggregation;
		private System.Windows.Forms.TabPage tpValidation;
		private FormatDefinition.UserControls.ValidationUserCtrl ucValidation;
		private FormatDefinition.UserControls.NormalFieldAttributes ucNormFldAttr;

		/// <summary>
		/// The tree whose SelectedNode drives every load, save and validation. It must be set
		/// through FormatTree first, because those methods dereference it without a null check.
		/// </summary>
		private System.Windows.Forms.TreeView m_treeview;
		private FormFDT m_frmFDT;
		/// <summary>
		/// Status-bar template with a {0} placeholder for the node name. It is set only by Localize
		/// and used by SaveNodeInfo when a change is stored.
		/// </summary>
		private string m_localString_status;
		/// <summary>
		/// Shares tpMapping with ucMapping at the same location. Segment group and normal segment
		/// nodes show this one, while normal, technical and atom fields show ucMapping.
		/// </summary>
		private FormatDefinition.UserControls.SegmentMappingUserCtrl ucSegMapping;
		private System.ComponentModel.Container components = null;
		
		#region Properties
		#region FormatTree
		/// <summary>
		/// Write-only; the tree is only read back through m_treeview.
		/// </summary>
		public System.Windows.Forms.TreeView FormatTree
		{
			set
			{
				m_treeview = value;
			}
		}
		#endregion FormatTree

		public FormFDT ParentForm
		{
			get
			{
				return m_frmFDT;
			}
			set
			{
				// Besides keeping the form, the setter passes it on to the five child editors that
				// need it. The constructor taking a parent only stores m_frmFDT and does not do
				// this forwarding.
				m_frmFDT = value;
				ucMapping.ParentForm = value;
                ucSegMapping.ParentForm = value;
				ucAggregation.ParentForm = value;
				ucNodeGeneral.ParentForm = value;
				ucCondition.ParentForm = value;
			}
		}
		#endregion Properties
		/// <summary>
		/// Read once when the control is created. When false, the Conditions and Mapping pages are
		/// withheld from segments and fields (atom fields still get Conditions), and condition and
		/// mapping data are neither shown nor saved for those kinds.
		/// </summary>
		private bool bWithMapping = MappingTargetManager.OpenMappingFunction;

		public NodeInfoTabCtrl(FormFDT parent)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_frmFDT = parent;
		}

		public NodeInfoTabCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; child controls are released by the
			// base UserControl disposal.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.tabctrl = new System.Windows.Forms.TabControl();
			this.tpGeneral = new System.Windows.Forms.TabPage();
			this.ucNodeGeneral = new FormatDefinition.UserControls.NodeGeneral();
			this.ucTreeSetting = new FormatDefinition.UserControls.TreeSetting();
			this.tpConditions = new System.Windows.Forms.TabPage();
			this.ucCondition = new FormatDefinition.UserControls.ConditionUserCtrl();
			this.tpAttributes = new System.Windows.Forms.TabPage();
			this.ucNormSegAttr = new FormatDefinition.UserControls.NormalSegmentAttributes();
			this.ucFileSetting = new FormatDefinition.UserControls.FileSetting();
			this.ucSegGrpAttr = new FormatDefinition.UserControls.SegmentGroupAttributes();
			this.ucNormFldAttr = new FormatDefinition.UserControls.NormalFieldAttributes();
			this.tpMapping = new System.Windows.Forms.TabPage();
            this.ucSegMapping = new SegmentMappingUserCtrl();
			this.ucMapping = new FormatDefinition.UserControls.MappingUserCtrl();
			this.tpAggregation = new System.Windows.Forms.TabPage();
			this.ucAggregation = new FormatDefinition.UserControls.AggregationUserCtrl();
			this.tpValidation = new System.Windows.Forms.TabPage();
			this.ucValidation = new FormatDefinition.UserControls.ValidationUserCtrl();
			this.tabctrl.SuspendLayout();
			this.tpGeneral.SuspendLayout();
			this.tpConditions.SuspendLayout();
			this.tpAttributes.SuspendLayout();
			this.tpMapping.SuspendLayout();
			this.tpAggregation.SuspendLayout();
			this.tpValidation.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabctrl
			// 
			this.tabctrl.Controls.Add(this.tpGeneral);
			this.tabctrl.Controls.Add(this.tpConditions);
			this.tabctrl.Controls.Add(this.tpAttributes);
			this.tabctrl.Controls.Add(this.tpMapping);
			this.tabctrl.Controls.Add(this.tpAggregation);
			this.tabctrl.Controls.Add(this.tpValidation);
			this.tabctrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabctrl.Location = new System.Drawing.Point(0, 0);
			this.tabctrl.Name = "tabctrl";
			this.tabctrl.SelectedIndex = 0;
			this.tabctrl.Size = new System.Drawing.Size(392, 264);
			this.tabctrl.TabIndex = 1;
			// 
			// tpGeneral
			// 
			this.tpGeneral.Controls.Add(this.ucNodeGeneral);
			this.tpGeneral.Controls.Add(this.ucTreeSetting);
			this.tpGeneral.Location = new System.Drawing.Point(4, 22);
			this.tpGeneral.Name = "tpGeneral";
			this.tpGeneral.Size = new System.Drawing.Size(384, 238);
			this.tpGeneral.TabIndex = 0;
			this.tpGeneral.Text = "General    ";
			// 
			// ucNodeGeneral
			// 
			this.ucNodeGeneral.Description = "";
			this.ucNodeGeneral.IsField = true;
			this.ucNodeGeneral.IsMandatory = false;
			this.ucNodeGeneral.IsRepetitive = false;
			this.ucNodeGeneral.IsVirtualField = true;
			this.ucNodeGeneral.Location = new System.Drawing.Point(5, 8);
			this.ucNodeGeneral.Name = "ucNodeGeneral";
			this.ucNodeGeneral.NodeID = "";
			this.ucNodeGeneral.NodeName = "";
			this.ucNodeGeneral.ReferenceID = "";
			this.ucNodeGeneral.Size = new System.Drawing.Size(350, 216);
			this.ucNodeGeneral.TabIndex = 0;
			// 
			// ucTreeSetting
			// 
			this.ucTreeSetting.Description = "";
			this.ucTreeSetting.FormatCode = "";
			this.ucTreeSetting.Location = new System.Drawing.Point(5, 8);
			this.ucTreeSetting.Name = "ucTreeSetting";
			this.ucTreeSetting.NodeID = "";
			this.ucTreeSetting.Size = new System.Drawing.Size(350, 216);
			this.ucTreeSetting.TabIndex = 1;
			this.ucTreeSetting.Type = FormatDefinition.Data.TreeType.BKST;
			// 
			// tpConditions
			// 
			this.tpConditions.Controls.Add(this.ucCondition);
			this.tpConditions.DockPadding.Bottom = 8;
			this.tpConditions.DockPadding.Left = 8;
			this.tpConditions.DockPadding.Right = 20;
			this.tpConditions.DockPadding.Top = 8;
			this.tpConditions.Location = new System.Drawing.Point(4, 22);
			this.tpConditions.Name = "tpConditions";
			this.tpConditions.Size = new System.Drawing.Size(384, 238);
			this.tpConditions.TabIndex = 2;
			this.tpConditions.Text = "Conditions";
			this.tpConditions.Visible = false;
			// 
			// ucCondition
			// 
			this.ucCondition.DockPadding.Bottom = 20;
			this.ucCondition.DockPadding.Right = 20;
			this.ucCondition.Location = new System.Drawing.Point(5, 8);
			this.ucCondition.Name = "ucCondition";
			this.ucCondition.Size = new System.Drawing.Size(388, 200);
			this.ucCondition.TabIndex = 0;
			// 
			// tpAttributes
			// 
			this.tpAttributes.Controls.Add(this.ucNormSegAttr);
			this.tpAttributes.Controls.Add(this.ucFileSetting);
			this.tpAttributes.Controls.Add(this.ucSegGrpAttr);
			this.tpAttributes.Controls.Add(this.ucNormFldAttr);
			this.tpAttributes.Location = new System.Drawing.Point(4, 22);
			this.tpAttributes.Name = "tpAttributes";
			this.tpAttributes.Size = new System.Drawing.Size(384, 238);
			this.tpAttributes.TabIndex = 1;
			this.tpAttributes.Text = "Attributes";
			this.tpAttributes.Visible = false;
			// 
			// ucNormSegAttr
			// 
			this.ucNormSegAttr.Delimiter = "";
			this.ucNormSegAttr.EndingKeyword = "";
			this.ucNormSegAttr.FollowingKeyword = "";
			this.ucNormSegAttr.LengthWhenKeyword = -1;
			this.ucNormSegAttr.LengthWhenPosition = -1;
			this.ucNormSegAttr.LocatingOption = FormatDefinition.Data.LocatingOptions.NONE;
			this.ucNormSegAttr.Location = new System.Drawing.Point(5, 8);
			this.ucNormSegAttr.ManualRegex = "";
			this.ucNormSegAttr.Name = "ucNormSegAttr";
			this.ucNormSegAttr.Position = -1;
			this.ucNormSegAttr.PrecedingKeyword = "";
			this.ucNormSegAttr.Size = new System.Drawing.Size(350, 448);
			this.ucNormSegAttr.SplittingIndex = -1;
			this.ucNormSegAttr.StartingKeyword = "";
			this.ucNormSegAttr.TabIndex = 0;
			// 
			// ucFileSetting
			// 
			this.ucFileSetting.FieldDelimiter = "";
			this.ucFileSetting.FieldsWithDelimiter = false;
			this.ucFileSetting.FileWithLines = false;
			this.ucFileSetting.FixedLineLength = -1;
			this.ucFileSetting.LineFeed = "";
			this.ucFileSetting.Location = new System.Drawing.Point(5, 8);
			this.ucFileSetting.Name = "ucFileSetting";
			this.ucFileSetting.Size = new System.Drawing.Size(350, 144);
			this.ucFileSetting.TabIndex = 0;
			// 
			// ucSegGrpAttr
			// 
			this.ucSegGrpAttr.ChildrenAlternative = false;
			this.ucSegGrpAttr.ChildrenSequential = true;
			this.ucSegGrpAttr.Delimiter = "";
			this.ucSegGrpAttr.EndingKeyword = "";
			this.ucSegGrpAttr.FollowingKeyword = "";
			this.ucSegGrpAttr.LengthWhenKeyword = -1;
			this.ucSegGrpAttr.LengthWhenPosition = -1;
			this.ucSegGrpAttr.LocatingOption = FormatDefinition.Data.LocatingOptions.BOTTOMUP;
			this.ucSegGrpAttr.Location = new System.Drawing.Point(5, 8);
			this.ucSegGrpAttr.ManualRegex = "";
			this.ucSegGrpAttr.Name = "ucSegGrpAttr";
			this.ucSegGrpAttr.Position = -1;
			this.ucSegGrpAttr.PrecedingKeyword = "";
			this.ucSegGrpAttr.Size = new System.Drawing.Size(440, 488);
			this.ucSegGrpAttr.SplittingIndex = -1;
			this.ucSegGrpAttr.StartingKeyword = "";
			this.ucSegGrpAttr.TabIndex = 0;
			// 
			// ucNormFldAttr
			// 
			this.ucNormFldAttr.Location = new System.Drawing.Point(5, 8);
			this.ucNormFldAttr.LocationOption = FormatDefinition.Data.LocatingOptions.NONE;
			this.ucNormFldAttr.Name = "ucNormFldAttr";
			this.ucNormFldAttr.Size = new System.Drawing.Size(350, 448);
			this.ucNormFldAttr.TabIndex = 0;
			// 
			// tpMapping
			// 
			this.tpMapping.Controls.Add(this.ucSegMapping);
			this.tpMapping.Controls.Add(this.ucMapping);
			this.tpMapping.Location = new System.Drawing.Point(4, 22);
			this.tpMapping.Name = "tpMapping";
			this.tpMapping.Size = new System.Drawing.Size(384, 238);
			this.tpMapping.TabIndex = 3;
			this.tpMapping.Text = "Mapping";
			this.tpMapping.Visible = false;
			// 
			// ucSegMapping
			// 
			this.ucSegMapping.Location = new System.Drawing.Point(5, 8);
			this.ucSegMapping.Name = "ucSegMapping";
			this.ucSegMapping.Size = new System.Drawing.Size(350, 264);
			this.ucSegMapping.TabIndex = 2;
			// 
			// ucMapping
			// 
			this.ucMapping.Location = new System.Drawing.Point(5, 8);
			this.ucMapping.Name = "ucMapping";
			this.ucMapping.Size = new System.Drawing.Size(350, 264);
			this.ucMapping.TabIndex = 0;
			// 
			// tpAggregation
			// 
			this.tpAggregation.Controls.Add(this.ucAggregation);
			this.tpAggregation.Location = new System.Drawing.Point(4, 22);
			this.tpAggregation.Name = "tpAggregation";
			this.tpAggregation.Size = new System.Drawing.Size(384, 238);
			this.tpAggregation.TabIndex = 4;
			this.tpAggregation.Text = "Aggregation";
			this.tpAggregation.Visible = false;
			// 
			// ucAggregation
			// 
			this.ucAggregation.DockPadding.Bottom = 20;
			this.ucAggregation.DockPadding.Right = 20;
			this.ucAggregation.Location = new System.Drawing.Point(5, 8);
			this.ucAggregation.Name = "ucAggregation";
			this.ucAggregation.Size = new System.Drawing.Size(388, 200);
			this.ucAggregation.TabIndex = 0;
			// 
			// tpValidation
			// 
			this.tpValidation.Controls.Add(this.ucValidation);
			this.tpValidation.DockPadding.All = 8;
			this.tpValidation.Location = new System.Drawing.Point(4, 22);
			this.tpValidation.Name = "tpValidation";
			this.tpValidation.Size = new System.Drawing.Size(384, 238);
			this.tpValidation.TabIndex = 5;
			this.tpValidation.Text = "Validation";
			this.tpValidation.Visible = false;
			// 
			// ucValidation
			// 
			this.ucValidation.DockPadding.Right = 20;
			this.ucValidation.Location = new System.Drawing.Point(5, 8);
			this.ucValidation.Name = "ucValidation";
			this.ucValidation.Size = new System.Drawing.Size(388, 200);
			this.ucValidation.TabIndex = 0;
			// 
			// NodeInfoTabCtrl
			// 
			this.Controls.Add(this.tabctrl);
			this.Name = "NodeInfoTabCtrl";
			this.Size = new System.Drawing.Size(392, 264);
			this.Resize += new System.EventHandler(this.NodeInfoTabCtrl_Resize);
			this.tabctrl.ResumeLayout(false);
			this.tpGeneral.ResumeLayout(false);
			this.tpConditions.ResumeLayout(false);
			this.tpAttributes.ResumeLayout(false);
			this.tpMapping.ResumeLayout(false);
			this.tpAggregation.ResumeLayout(false);
			this.tpValidation.ResumeLayout(false);
			this.ResumeLayout(false);
			
		}
		#endregion

		/// <summary>
		/// Rebuilds the page set and fills the editors for the selected node. Each case removes
		/// pages that do not apply, adds those that do, toggles the stacked editors and then casts
		/// Tag to the node type for that ImageIndex. Errors are logged rather than thrown, and the
		/// focused control is restored in every outcome.
		/// </summary>
		public void LoadNodeInfo()
		{		
			// Declared outside the try so the finally block can refocus it even after an early
			// return or an exception.
			Control activeControl = null;
			try
			{
				if(m_treeview.SelectedNode == null)
					return;

				m_frmFDT.FDLogger.Write("Select node '" + m_treeview.SelectedNode.Text + "' from format tree", TraceLevel.Info);
				// store the currently selected controls to restore it later as the TabPage does NOT keep its focus
				activeControl = m_frmFDT.ActiveControl;
				// Kept so the user stays on the same page when moving to another node that still
				// has that page.
				TabPage selectedTab = tabctrl.SelectedTab;
				// General, which is never removed, is selected while the pages change: Mono keeps
				// the old selected index when the selected page is removed, and its next focus
				// messages then ask for a tab past the end and throw.
				tabctrl.SelectedTab = tpGeneral;
				// ImageIndex selects the node kind, as shown by the casts below: 0 root, 1 segment
				// group, 2 normal segment, 3 normal field, 4 conditional field, 5 atom field, 6
				// technical field. Any other index changes no pages or editors.
				switch(m_treeview.SelectedNode.ImageIndex)
				{
						// Bankstatement
					case 0:
						if(tabctrl.TabPages.Contains(tpMapping))
							tabctrl.TabPages.Remove(tpMapping);
						if(tabctrl.TabPages.Contains(tpAggregation))
							tabctrl.TabPages.Remove(tpAggregation);
						if(tabctrl.TabPages.Contains(tpValidation))
							tabctrl.TabPages.Remove(tpValidation);
						if (tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Remove(tpConditions);
						if(!tabctrl.TabPages.Contains(tpAttributes))
							tabctrl.TabPages.Add(tpAttributes);
						// userctrl
						ucNodeGeneral.Visible = false;
						ucTreeSetting.Visible = true;
						ucFileSetting.Visible = true;
						ucSegGrpAttr.Visible = false;
						ucNormSegAttr.Visible = false;
						ucNormFldAttr.Visible = false;
						// A null Tag returns before SortTabpages runs, so General stays selected
						// and the page order is left as the removals and additions made it.
						Root root = (Root)m_treeview.SelectedNode.Tag;
						if(root == null)
						{
							m_frmFDT.FDLogger.Write(m_treeview.SelectedNode.Text + " is null", TraceLevel.Error);
							return ;
						}
						ucTreeSetting.Type = root.Type;
						ucTreeSetting.FormatCode = root.FormatCode;
						ucTreeSetting.Description = root.Description;
						ucTreeSetting.Encoding = root.Encoding;
						ucTreeSetting.NodeID = root.NodeID;
						ucFileSetting.FileWithLines = root.FileWithLines;
						// Line feed and fixed length are copied only when the file has lines, so
						// otherwise the editor keeps whatever it showed before. SaveNodeInfo
						// applies the same condition when reading them back.
						if(root.FileWithLines)
						{
							ucFileSetting.LineFeed = root.LineFeed;										
							ucFileSetting.FixedLineLength = root.FixedLineLength;
						}
						ucFileSetting.FieldsWithDelimiter = root.FieldsWithDelimiters;
						if(root.FieldsWithDelimiters)
						{
							ucFileSetting.FieldDelimiter = root.Delimiter;
						}
						break;
						// SegmentGroup
					case 1:
						// The page removals and additions run in every case so that moving from
						// any node kind leaves only the pages this kind needs. Each call is
						// guarded by Contains, so repeated loads never add a page twice.
						if(!bWithMapping && tabctrl.TabPages.Contains(tpMapping))
							tabctrl.TabPages.Remove(tpMapping);
						if(tabctrl.TabPages.Contains(tpAggregation))
							tabctrl.TabPages.Remove(tpAggregation);
						if (tabctrl.TabPages.Contains(tpValidation))
							tabctrl.TabPages.Remove(tpValidation);
						if (!bWithMapping && tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Remove(tpConditions);
						if(!tabctrl.TabPages.Contains(tpAttributes))
							tabctrl.TabPages.Add(tpAttributes);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpConditions))					
							tabctrl.TabPages.Add(tpConditions);
                        if (bWithMapping && !tabctrl.TabPages.Contains(tpMapping))
                            tabctrl.TabPages.Add(tpMapping);
						// userctrl
						ucNodeGeneral.Visible = true;
						ucTreeSetting.Visible = false;
						ucFileSetting.Visible = false;
						ucSegGrpAttr.Visible = true;
						ucNormSegAttr.Visible = false;
						ucNormFldAttr.Visible = false;
						ucNodeGeneral.IsField = false;
						ucNodeGeneral.IsVirtualField = false;
                        ucSegMapping.Visible = true;
                        ucMapping.Visible = false;
                        
						// The cast throws for a Tag of another type; the catch below logs that. A
						// null Tag gets a popup here instead.
						SegmentGroup segGrp = (SegmentGroup)m_treeview.SelectedNode.Tag;
						if(segGrp == null)
						{
							ExceptionHelper.PopupErrorMessage(m_treeview.SelectedNode.Text + " is null");
							return ;
						}

						# region show general
						ucNodeGeneral.DisplayData(segGrp);
						#endregion

						# region show segment attributes
						ucSegGrpAttr.DisplayData(segGrp);
						#endregion

						# region show condition
						// Condition and segment-mapping data are loaded only when the pages exist,
						// keeping the editors consistent with the visible tabs.
						if(bWithMapping)
                        {
                            ucCondition.DisplayData(segGrp); 
                            ucSegMapping.DisplayData(segGrp);
                        }
						#endregion
						break;
						// normal segment
					case 2:
						if(!bWithMapping && tabctrl.TabPages.Contains(tpMapping))
							tabctrl.TabPages.Remove(tpMapping);
						if(tabctrl.TabPages.Contains(tpAggregation))
							tabctrl.TabPages.Remove(tpAggregation);
						if (tabctrl.TabPages.Contains(tpValidation))
							tabctrl.TabPages.Remove(tpValidation);
						if (!bWithMapping && tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Remove(tpConditions);
						if(!tabctrl.TabPages.Contains(tpAttributes))
							tabctrl.TabPages.Add(tpAttributes);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpConditions))					
							tabctrl.TabPages.Add(tpConditions);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpMapping))					
							tabctrl.TabPages.Add(tpMapping);
						// userctrl
						ucNodeGeneral.Visible = true;
						ucTreeSetting.Visible = false;
						ucFileSetting.Visible = false;
						ucSegGrpAttr.Visible = false;
                        ucNormSegAttr.Visible = true;
						ucNormFldAttr.Visible = false;
						ucNodeGeneral.IsField = false;
						ucNodeGeneral.IsVirtualField = false;
                        ucSegMapping.Visible = true;
                        ucMapping.Visible = false;

						NormalSegment normSegment = (NormalSegment)m_treeview.SelectedNode.Tag;
						if(normSegment == null)
						{
							ExceptionHelper.PopupErrorMessage(m_treeview.SelectedNode.Text + " is null");
							return ;
						}
						#region show general
						ucNodeGeneral.DisplayData(normSegment);
						#endregion
						# region show segment attributes
						ucNormSegAttr.DisplayData(normSegment);
						#endregion
						# region show condition
                        if (bWithMapping)
                        {
                            ucCondition.DisplayData(normSegment);
                            ucSegMapping.DisplayData(normSegment);
                        }
                        #endregion
						break;
						// NormalField
					case 3:
						// Field nodes start by focusing the parent form; the focus saved earlier
						// is still restored in the finally block.
						m_frmFDT.Focus();
						if(!bWithMapping && tabctrl.TabPages.Contains(tpMapping))
							tabctrl.TabPages.Remove(tpMapping);
						if(tabctrl.TabPages.Contains(tpAggregation))
							tabctrl.TabPages.Remove(tpAggregation);
						if (tabctrl.TabPages.Contains(tpValidation))
							tabctrl.TabPages.Remove(tpValidation);
						if (!bWithMapping && tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Remove(tpConditions);
						// userctrl
						ucNodeGeneral.Visible = true;
						ucTreeSetting.Visible = false;
						ucFileSetting.Visible = false;
						ucSegGrpAttr.Visible = false;
						ucNormSegAttr.Visible = false;
                        ucNormFldAttr.Visible = true;
						ucNodeGeneral.IsField = true;
						ucNodeGeneral.IsVirtualField = false;
                        ucSegMapping.Visible = false;
                        ucMapping.Visible = true;

						if(!tabctrl.TabPages.Contains(tpAttributes))
							tabctrl.TabPages.Add(tpAttributes);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpConditions))					
							tabctrl.TabPages.Add(tpConditions);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpMapping))					
							tabctrl.TabPages.Add(tpMapping);
						Field normField = (NormalField)m_treeview.SelectedNode.Tag;
						if(normField == null)
						{
							ExceptionHelper.PopupErrorMessage(m_treeview.SelectedNode.Text + " is null");
							return ;
						}
						# region show general
						ucNodeGeneral.DisplayData(normField);
						#endregion
						# region show attribute
						ucNormFldAttr.DisplayData(normField);
						#endregion
						# region show condition
						if(bWithMapping)
                        {
                            ucCondition.DisplayData(normField); 
                            ucMapping.DisplayData(normField);
						}
						#endregion
						break;
						// TechnicalField
					case 6:
						// Technical fields show Aggregation in place of Attributes, which
						// SortTabpages then puts at index 1.
						if (tabctrl.TabPages.Contains(tpAttributes))
							tabctrl.TabPages.Remove(tpAttributes);
						if (!bWithMapping && tabctrl.TabPages.Contains(tpMapping))
							tabctrl.TabPages.Remove(tpMapping);
						if (tabctrl.TabPages.Contains(tpValidation))
							tabctrl.TabPages.Remove(tpValidation);
						if (!bWithMapping && tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Remove(tpConditions);
						// userctrl
						ucNodeGeneral.Visible = true;
						ucTreeSetting.Visible = false;
						ucFileSetting.Visible = false;
						ucSegGrpAttr.Visible = false;
						ucNormSegAttr.Visible = false;
						ucNormFldAttr.Visible = false;
						ucNodeGeneral.IsField = true;
						ucNodeGeneral.IsVirtualField = true;
                        ucSegMapping.Visible = false;
                        ucMapping.Visible = true;

						if(!tabctrl.TabPages.Contains(tpAggregation))
							tabctrl.TabPages.Add(tpAggregation);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpConditions))					
							tabctrl.TabPages.Add(tpConditions);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpMapping))					
							tabctrl.TabPages.Add(tpMapping);
						TechnicalField technicalField = (TechnicalField)m_treeview.SelectedNode.Tag;
						if(technicalField == null)
						{
							ExceptionHelper.PopupErrorMessage(m_treeview.SelectedNode.Text + " is null");
							return ;
						}
						# region show general
						ucNodeGeneral.DisplayData((Field)technicalField);
						#endregion
						# region show aggregation
						ucAggregation.Display(technicalField);
						#endregion
						# region show condition
						if(bWithMapping)
                        {
                            ucCondition.DisplayData(technicalField); 
                            ucMapping.DisplayData(technicalField);
                        }
						#endregion
						break;
						// ConditionalField
					case 4:
						// Conditional fields lose Conditions and Mapping regardless of
						// bWithMapping, and only General and Attributes are filled.
						if(tabctrl.TabPages.Contains(tpMapping))
							tabctrl.TabPages.Remove(tpMapping);
						if(tabctrl.TabPages.Contains(tpAggregation))
							tabctrl.TabPages.Remove(tpAggregation);
						if (tabctrl.TabPages.Contains(tpValidation))
							tabctrl.TabPages.Remove(tpValidation);
						if (tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Remove(tpConditions);
						// userctrl
						ucNodeGeneral.Visible = true;
						ucTreeSetting.Visible = false;
						ucFileSetting.Visible = false;
						ucSegGrpAttr.Visible = false;
						ucNormSegAttr.Visible = false;
						ucNormFldAttr.Visible = true;
						ucNodeGeneral.IsField = true;
						ucNodeGeneral.IsVirtualField = false;
						if(!tabctrl.TabPages.Contains(tpAttributes))
							tabctrl.TabPages.Add(tpAttributes);
						Field conditionField = (ConditionalField)m_treeview.SelectedNode.Tag;
						if(conditionField == null)
						{
							ExceptionHelper.PopupErrorMessage(m_treeview.SelectedNode.Text + " is null");
							return ;
						}
						# region show general
						ucNodeGeneral.DisplayData(conditionField);
						#endregion
						# region show attribute
						ucNormFldAttr.DisplayData(conditionField);
						#endregion						
						break;
						// AtomField
					case 5:
						if (tabctrl.TabPages.Contains(tpAttributes))
							tabctrl.TabPages.Remove(tpAttributes);
						if (!bWithMapping && tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Remove(tpConditions);
						if (!bWithMapping && tabctrl.TabPages.Contains(tpMapping))
							tabctrl.TabPages.Remove(tpMapping);
						if(tabctrl.TabPages.Contains(tpAggregation))
							tabctrl.TabPages.Remove(tpAggregation);
						if (tabctrl.TabPages.Contains(tpValidation))
							tabctrl.TabPages.Remove(tpValidation);
						// userctrl
						ucNodeGeneral.Visible = true;
						ucTreeSetting.Visible = false;
						ucFileSetting.Visible = false;
						ucSegGrpAttr.Visible = false;
						ucNormSegAttr.Visible = false;
						ucNormFldAttr.Visible = false;
						ucNodeGeneral.IsField = true;
						ucNodeGeneral.IsVirtualField = true;
                        ucSegMapping.Visible = false;
                        ucMapping.Visible = true;
                        
						// Atom fields get the Conditions page even without mapping, matching
						// SaveNodeInfo, which always saves conditions for them.
						if(!tabctrl.TabPages.Contains(tpConditions))
							tabctrl.TabPages.Add(tpConditions);
						if (bWithMapping && !tabctrl.TabPages.Contains(tpMapping))					
							tabctrl.TabPages.Add(tpMapping);
						AtomField atomField = (AtomField)m_treeview.SelectedNode.Tag;
						if(atomField == null)
						{
							ExceptionHelper.PopupErrorMessage(m_treeview.SelectedNode.Text + " is null");
							return ;
						}
						# region show general
						ucNodeGeneral.DisplayData((Field)atomField);
						#endregion
						# region show condition
						ucCondition.DisplayData(atomField);
						#endregion
						# region show mapping
						if(bWithMapping)
                        {
                            ucMapping.DisplayData(atomField); 
                        }
						#endregion						
						break;
				}

				
				// Every non-root node is cast to NormalNode. A non-empty reference ID is appended
				// to the tree text, e.g. Name "Amount" with ReferenceID "R1" shows as "Amount  -
				// R1".
				if (m_treeview.SelectedNode.ImageIndex != 0)
				{
					NormalNode node = (NormalNode)m_treeview.SelectedNode.Tag;
					if (node.ReferenceID.Length > 0)
					{
						m_treeview.SelectedNode.Text = node.Name + "  -  " + node.ReferenceID;
					}
				}

				// The removals and additions above append pages at the end, so the order depends
				// on past selections until it is sorted here.
				SortTabpages();

				// restore tab selection / for whatever reasons the focus is always lost when jumping between nodes of the same type 
				if(tabctrl.Contains(selectedTab))
					tabctrl.SelectedTab = selectedTab;
				else
					tabctrl.SelectedTab = tpGeneral;
			}
			catch(Exception ex)
			{
				m_frmFDT.FDLogger.Write(ex.ToString(), TraceLevel.Error);
			}
			finally
			{
				if(activeControl != null)
					activeControl.Focus();
			}
		}

		/// <summary>
		/// Writes editor values back into the selected node's object and returns true if any value
		/// changed. The root case compares each property itself, while the other kinds rely on each
		/// editor's SaveData result.
		/// </summary>
		public bool SaveNodeInfo()
		{
			try
			{
				bool isModified = false;
				if(m_treeview.SelectedNode == null)
					return isModified;

				switch(m_treeview.SelectedNode.ImageIndex)
				{
					// BKST
					case 0:
						Root root = (Root)m_treeview.SelectedNode.Tag;
						// Each property is assigned only when it differs, so isModified stays
						// false when the user changed nothing.
						if(root.FormatCode != ucTreeSetting.FormatCode)
						{
							root.FormatCode = ucTreeSetting.FormatCode;
							isModified = true;
						}
						if(root.Description != ucTreeSetting.Description)
						{
							root.Description = ucTreeSetting.Description;
							isModified = true;
						}
						if(root.Encoding != ucTreeSetting.Encoding)
						{
							root.Encoding = ucTreeSetting.Encoding;
							isModified = true;
						}
						if(root.FileWithLines != ucFileSetting.FileWithLines)
						{
							root.FileWithLines = ucFileSetting.FileWithLines;
							isModified = true;
						}
						// This tests the already-updated FileWithLines, so turning lines on stores
						// the line feed and length in the same save. Turning lines off leaves the
						// old values on the root.
						if(root.FileWithLines)
						{
							if(root.LineFeed != ucFileSetting.LineFeed)
							{
								root.LineFeed = ucFileSetting.LineFeed;
								isModified = true;
							}
							if(root.FixedLineLength != ucFileSetting.FixedLineLength)
							{
								root.FixedLineLength = ucFileSetting.FixedLineLength;
								isModified = true;
							}
						}
						if(root.FieldsWithDelimiters != ucFileSetting.FieldsWithDelimiter)
						{
							root.FieldsWithDelimiters = ucFileSetting.FieldsWithDelimiter;
							isModified = true;
						}
						if(root.FieldsWithDelimiters)
						{
							if(root.Delimiter != ucFileSetting.FieldDelimiter)
							{
								root.Delimiter = ucFileSetting.FieldDelimiter;
								isModified = true;
							}
						}
						break;
						// segment group
					case 1:
						SegmentGroup segGrp = (SegmentGroup)m_treeview.SelectedNode.Tag;
                        // The first SaveData result is assigned and the rest are OR-ed in. Every
                        // editor runs even after an earlier one reports a change.
                        isModified = ucNodeGeneral.SaveData(ref segGrp);
                        isModified |= ucSegGrpAttr.SaveData(ref segGrp);
                        if (bWithMapping)
                        {
							// ucCondition.SaveData takes a NormalNode by ref, so the segment is
							// passed through a variable of that type.
							NormalNode node = segGrp;
							isModified |= ucCondition.SaveData(ref node);
							isModified |= ucSegMapping.SaveData(ref segGrp);
                        }
						// Tree text follows the saved name; the reference suffix is re-appended
						// after the switch.
						if(segGrp.Name != m_treeview.SelectedNode.Text)
							m_treeview.SelectedNode.Text = segGrp.Name;
						break;
						// normal segment
					case 2:
						NormalSegment normSegment = (NormalSegment)m_treeview.SelectedNode.Tag;
                        isModified = ucNodeGeneral.SaveData(ref normSegment);
                        isModified |= ucNormSegAttr.SaveData(ref normSegment);
                        if (bWithMapping)
                        {
							NormalNode node = normSegment;
							isModified |= ucCondition.SaveData(ref node); 
							isModified |= ucSegMapping.SaveData(ref normSegment);
                        }
						if(normSegment.Name != m_treeview.SelectedNode.Text)
							m_treeview.SelectedNode.Text = normSegment.Name;
						break;
						// normal field
					case 3:
						Field normField = (NormalField)m_treeview.SelectedNode.Tag;
						// The non-short-circuit | makes both editors save; || would skip the
						// attribute editor whenever the general editor reported a change.
						isModified = ucNodeGeneral.SaveData(ref normField)  | ucNormFldAttr.SaveData(ref normField);
						if(bWithMapping)
                        {
							NormalNode node = normField;
							isModified |= ucCondition.SaveData(ref node);
                            isModified |= ucMapping.SaveData(ref normField);
                        }
						if(normField.Name != m_treeview.SelectedNode.Text)
							m_treeview.SelectedNode.Text = normField.Name;
						break;
						// technical field
					case 6:
						Field techField = (TechnicalField)m_treeview.SelectedNode.Tag;
						isModified = ucNodeGeneral.SaveData(ref techField) | ucAggregation.SaveData(ref techField);
                        if (bWithMapping)
                        {
							NormalNode node = techField;
							isModified |= ucCondition.SaveData(ref node);
                            isModified |= ucMapping.SaveData(ref techField);
                        }
						if(techField.Name != m_treeview.SelectedNode.Text)
							m_treeview.SelectedNode.Text = techField.Name;
						break;
						// conditional field
					case 4:
						Field condField = (ConditionalField)m_treeview.SelectedNode.Tag;
						isModified = ucNodeGeneral.SaveData(ref condField) | ucNormFldAttr.SaveData(ref condField);

						if(condField.Name != m_treeview.SelectedNode.Text)
							m_treeview.SelectedNode.Text = condField.Name;
						break;
						// atom field
					case 5:
						Field atomField = (AtomField)m_treeview.SelectedNode.Tag;
						isModified = ucNodeGeneral.SaveData(ref atomField);
						// Atom fields always save conditions, whether or not mapping is enabled.
						NormalNode typeNode = atomField;
						isModified |= ucCondition.SaveData(ref typeNode);
						if(bWithMapping)
                        {
                            isModified |= ucMapping.SaveData(ref atomField);
                        }
						if(atomField.Name != m_treeview.SelectedNode.Text)
							m_treeview.SelectedNode.Text = atomField.Name;
						break;
				}


				// Runs after the name update, so a renamed node with ReferenceID "R1" ends up as
				// "NewName  -  R1" rather than the bare name.
				if (m_treeview.SelectedNode.ImageIndex != 0)
				{
					NormalNode node = (NormalNode)m_treeview.SelectedNode.Tag;
					if (node.ReferenceID.Length > 0)
					{
						m_treeview.SelectedNode.Text = node.Name + "  -  " + node.ReferenceID;
					}
				}

				if(isModified)
				{
					// The node name fills the {0} that Localize put in place of %s. FormatChanged
					// is only ever set to true here, never cleared.
					m_frmFDT.DisplayStatus(String.Format(m_localString_status, ((IData)m_treeview.SelectedNode.Tag).Name));
					m_frmFDT.FormatChanged = true;
				}
				else if(isModified == false)
				{
					m_frmFDT.DisplayStatus("");
				}
				return isModified;
			}
			catch(Exception ex)
			{
				// A failed save is logged and reported as modified, so callers treat the node as
				// changed.
				m_frmFDT.FDLogger.Write("Saving node info failed with node '" + m_treeview.SelectedNode.Text + "'.\r\n" + ex.ToString(), TraceLevel.Error);
				return true;
			}

		}
		
		/// <summary>
		/// Selects General and focuses the node-name box, for example when a new node should be
		/// named first.
		/// </summary>
		public void ResetDisplay()
		{
			tabctrl.SelectedTab = tpGeneral;
			ucNodeGeneral.FocusNodeName();
		}

		/// <summary>
		/// Returns false at the first failing check and selects the page that holds the problem.
		/// The order is locate/regex attributes, then conditions, then mapping for Field nodes. No
		/// selection counts as valid.
		/// </summary>
		public bool ValidateUserInput()
		{
			bool blErrorFree = false;
			if(m_treeview.SelectedNode == null)
				return true;

			Node node = (Node)m_treeview.SelectedNode.Tag;
			// Kinds other than 1 to 4 keep SUCCESS, so root, atom and technical nodes skip the
			// attribute check.
			RegexError error = RegexError.SUCCESS;
			if(m_treeview.SelectedNode.ImageIndex == 1)		// segment group
			{
				error = ucSegGrpAttr.CheckRegexIntegrity(node);
			}
			else if(m_treeview.SelectedNode.ImageIndex == 2)	// normal segment
			{
				error = ucNormSegAttr.CheckRegexIntegrity(node);
			}
			else if(m_treeview.SelectedNode.ImageIndex == 3 || m_treeview.SelectedNode.ImageIndex == 4)		// normal field / Conditional field
			{
				error = ucNormFldAttr.CheckRegexIntegrity(node);
			}

			// Each error shows a localized popup and logs an English warning. SUCCESS is the only
			// case that sets blErrorFree.
			switch(error)
			{
				case RegexError.PARSING_ERROR:
					ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_INVLAID_REGEX_140"));
					m_frmFDT.FDLogger.Write("Regular Expression is not valid: " + node.Regex, TraceLevel.Warning);
					break;
				case RegexError.INVALID_LENGTH:
					ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_INVLAID_LENGTH_140"));
					m_frmFDT.FDLogger.Write("The length is less than the total length of starting and ending keywords.", TraceLevel.Warning);
					break;
				case RegexError.INVALID_SUBNODE_LOCATING_OPTION:
					ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_INVALID_SUBNODES_LOC_140"));
					m_frmFDT.FDLogger.Write("Locating by sub-nodes is not allowed when sub-nodes are located by separator or position.", TraceLevel.Warning);
					break;
				case RegexError.PARENT_LOCATING_OPTION_DISALLOW:
					ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_PARENT_DISALLOW_LOC_140"));
					m_frmFDT.FDLogger.Write("Locating by separator or position is not allowed when parent node is located by sub-nodes.", TraceLevel.Warning);
					break;
				case RegexError.UNDEFINED_LOCATING_OPTION:
					ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_UNDEFINED_LOC_140"));
					m_frmFDT.FDLogger.Write("Select a 'Locate by' method.", TraceLevel.Warning);
					break;
				case RegexError.INVALID_POSITION:
					ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_INVLAID_POSITION_140"));
					m_frmFDT.FDLogger.Write("Enter a positive value for 'Position'.", TraceLevel.Warning);
					break;
				case RegexError.INVALID_CHARACTER:
					ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_INVLAID_CHARACTER_140"));
					m_frmFDT.FDLogger.Write("Use '\\\\' instead of '\\'.", TraceLevel.Warning);
					break;
				case RegexError.SUCCESS:
					blErrorFree = true;
					break;
			}

			// Any regex or locating error points to the Attributes page, because those values are
			// edited there.
			if(blErrorFree == false)
				tabctrl.SelectedTab = tpAttributes;

			// tabctrl.Contains checks child controls, so the condition editor is validated only
			// while its page is currently shown. The general editor's reference ID is passed to
			// that check.
			if(blErrorFree == true && tabctrl.Contains(tpConditions) && ucCondition.ValidateUserInput(ucNodeGeneral.ReferenceID) == false)
			{
				blErrorFree = false;
				tabctrl.SelectedTab = tpConditions;
			}
			// Mapping is validated only for Field nodes; segment mapping is not checked here.
			if((node is Field) && blErrorFree == true && tabctrl.Contains(tpMapping) && ucMapping.ValidateUserInput() == false)
			{
				blErrorFree = false;
				tabctrl.SelectedTab = tpMapping;
				ucMapping.FocusOnMappingMethod();
			}
			return blErrorFree;
		}

        /// <summary>
        /// Sets the page captions and the status template, then passes the resource manager to each
        /// child editor. Any exception stops the remaining assignments and is logged.
        /// </summary>
        public void Localize(System.Resources.ResourceManager rm)
		{
			try
			{
				tpGeneral.Text = rm.GetString("FD_TXT_GENERALTAB_15");
				tpAttributes.Text = rm.GetString("FD_TXT_ATTRIBUTETAB_15");
				tpMapping.Text = rm.GetString("FD_TXT_MAPPINGTAB_15");
				tpAggregation.Text = rm.GetString("FD_TXT_AGGREGATIONTAB_15");
				tpValidation.Text = rm.GetString("FD_TXT_VALIDATIONTAB_15");
				tpConditions.Text = rm.GetString("FD_TXT_CONDITIONTAB_15");
				// The resource text uses %s; changing it to {0} lets String.Format in SaveNodeInfo
				// insert the node name.
				m_localString_status = rm.GetString("FD_TXT_STATUS_BAR_NODE_CHANGE_40").Replace("%s", "{0}");																			 

				ucAggregation.Localize(rm);
				ucCondition.Localize(rm);
				ucFileSetting.Localize(rm);
                ucSegMapping.Localize(rm);
                ucMapping.Localize(rm);
				ucNodeGeneral.Localize(rm);
				ucNormFldAttr.Localize(rm);
				ucNormSegAttr.Localize(rm);
				ucSegGrpAttr.Localize(rm);
				ucTreeSetting.Localize(rm);
				ucValidation.Localize(rm);
			}
			catch(Exception ex )
			{
				m_frmFDT.FDLogger.Write("Error happened when localizing.\r\n" + ex.ToString(), TraceLevel.Error);
			}
		}

		/// <summary>
		/// Reorders tabs by swapping pages, so General goes to 0, Attributes or Aggregation to 1,
		/// Conditions to 1 (2 with mapping), and Validation and Mapping to the end. Each swap moves
		/// whichever page held the target slot into the slot that was freed.
		/// </summary>
		private void SortTabpages()
		{
			// Each step below moves one page into its target slot with SwapTabpages. Later steps
			// can shift pages placed by earlier ones only within the slots they target.
			if(tabctrl.TabPages.IndexOf(tpGeneral) != 0)
			{				
				SwapTabpages(tabctrl.TabPages.IndexOf(tpGeneral), 0);
			}

			// Attributes and Aggregation both aim for index 1; LoadNodeInfo never shows both at
			// once.
			if (tabctrl.TabPages.Contains(tpAttributes))
			{				
				int nAttrIndex = tabctrl.TabPages.IndexOf(tpAttributes);
				if (nAttrIndex != 1)
				{
					SwapTabpages(nAttrIndex, 1);
				}			
			}

			if (tabctrl.TabPages.Contains(tpAggregation))
			{				
				int nAggregationIndex = tabctrl.TabPages.IndexOf(tpAggregation);
				if (nAggregationIndex != 1)
				{
					SwapTabpages(nAggregationIndex, 1);
				}			
			}

			if (tabctrl.TabPages.Contains(tpConditions))
			{				
				// Example with mapping on and pages [General, Conditions, Attributes, Mapping]:
				// Attributes at 2 is swapped to 1, giving [General, Attributes, Conditions,
				// Mapping], and Conditions is already at 2. Without mapping Conditions aims for 1
				// and can take that slot from Attributes.
				int nConditionIndex = 1;
				if (bWithMapping)
					nConditionIndex = 2;
				int nCondIndex = tabctrl.TabPages.IndexOf(tpConditions);
				if (nCondIndex != nConditionIndex)
				{
					SwapTabpages(nCondIndex, nConditionIndex);
				}			
			}

			if (tabctrl.TabPages.Contains(tpValidation))
			{
				int nValidationIndex = tabctrl.TabPages.IndexOf(tpValidation);
				// Validation goes to the last slot, and Mapping, if present, to the one before it.
				int nTabCount = tabctrl.TabPages.Count -1;
				if (nValidationIndex != nTabCount)
				{
					SwapTabpages(nValidationIndex, nTabCount);
				}

                if (tabctrl.TabPages.Contains(tpMapping))
                {
                    nValidationIndex = tabctrl.TabPages.IndexOf(tpMapping);
                    nTabCount--;
                    if (nValidationIndex != nTabCount)
                    {
                        SwapTabpages(nValidationIndex, nTabCount);
                        // Nothing follows in the method, so this return only ends it early.
                        return;
                    }
                }
			}
            else if (tabctrl.TabPages.Contains(tpMapping))
			{
                // Without Validation, Mapping goes to the last slot.
                int nMappingIndex = tabctrl.TabPages.IndexOf(tpMapping);
                int nTabCount = tabctrl.TabPages.Count - 1;
                if (nMappingIndex != nTabCount)
                {
                    SwapTabpages(nMappingIndex, nTabCount);
                }
			}
		}

		/// <summary>
		/// Swaps the pages at two indexes by removing and inserting them. Mono's TabPages[i] = page
		/// setter does not replace slot i as .NET does: it removes the page at i and moves page
		/// there, so a swap through the indexer loses a page.
		/// </summary>
		private void SwapTabpages(int nIndex1, int nIndex2)
		{
			// The higher page is removed first so the lower index still points at the same page.
			// The lower slot is filled first so the higher insert lands at its original index.
			// Example with (3, 1) on [G, A, B, C]: remove C, remove A, insert C at 1, insert A at
			// 3, giving [G, C, B, A].
			int nLow = Math.Min(nIndex1, nIndex2);
			int nHigh = Math.Max(nIndex1, nIndex2);
			TabPage tpLow = tabctrl.TabPages[nLow];
			TabPage tpHigh = tabctrl.TabPages[nHigh];
			tabctrl.TabPages.Remove(tpHigh);
			tabctrl.TabPages.Remove(tpLow);
			tabctrl.TabPages.Insert(nLow, tpHigh);
			tabctrl.TabPages.Insert(nHigh, tpLow);
		}

		/// <summary>
		/// Forwards to the condition editor, which holds the selected condition.
		/// </summary>
		public void DeleteCondition()
		{
			ucCondition.DeleteCondition();
		}

		private void NodeInfoTabCtrl_Resize(object sender, System.EventArgs e)
		{
			// The condition editor follows the control's width but never grows past 622 pixels,
			// e.g. a width of 800 gives 622 and a width of 500 gives 500.
			ucCondition.Width = this.Width > 622 ? 622 : this.Width;
			ucCondition.Refresh();
		}


    }
}
