/*
 * A Windows Forms user control that edits the general properties of a format-definition node:
 * name, reference ID, node ID, type, description, and the mandatory and repetitive flags. The
 * DisplayData overloads copy a field or segment into the controls, and the SaveData overloads copy
 * the edited values back, returning whether anything changed. Localize should run before
 * DisplayData, because it loads the localized type names and the resource manager. SaveData for a
 * Field also needs ParentForm set, since it checks reference IDs against the parent form's format
 * root. IsField and IsVirtualField hide checkboxes so one layout serves fields and segments.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace FormatDefinition.UserControls
{
	/// <summary>
	///    Summary description for NodeGeneral.
	/// </summary>
	public class NodeGeneral : System.Windows.Forms.UserControl
	{
		private CheckBox cboxRepetitive;
		private CheckBox cboxMandatory;
		private TextBox tboxNodeType;
		private TextBox txtboxNodeDesc;
		private TextBox txtboxRefID;
		private TextBox txtboxNodeName;
		private Label lblDesc;
		private Label lblRefID;
		private Label lblType;
		private Label lblName;

		/// <summary>
		/// Localized type names shown in the disabled type box by DisplayData; each stays null
		/// until Localize assigns it.
		/// </summary>
		private string m_localString_SegGrp;
		private string m_localString_Seg;
		private string m_localString_Fld;
		private string m_localString_TechFld;
		private string m_localString_ConFld;
		private string m_localString_AtomFld;
		private Label lblNodeID;
		private TextBox tboxNodeID;
		/// <summary>
		/// Kept by Localize; SaveData(Field) reads its duplicate-reference message from here, so
		/// that path needs Localize to have run first.
		/// </summary>
		private System.Resources.ResourceManager rm;

		//////////////////////////////////////////////////////////////////////
		/// Members
		//////////////////////////////////////////////////////////////////////
		private System.ComponentModel.Container components;
		/// <summary>
		/// Owner form, assigned through ParentForm; SaveData(Field) reaches
		/// FormatRoot.ReferredNodes through it.
		/// </summary>
		private FormFDT m_frmFDT;
		public FormFDT ParentForm {
			get {
				return m_frmFDT;
			}
			set {
				m_frmFDT = value;
			}
		}

		//////////////////////////////////////////////////////////////////////
		/// Construction/Initialization
		//////////////////////////////////////////////////////////////////////

		public NodeGeneral()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		//
		// Clean up any resources being used.
		//
		protected override void Dispose( bool disposing)
		{
			if(disposing && components != null)
            {
				components.Dispose();
            }
            base.Dispose(disposing);
		}


		#region Component Designer generated code
		//////////////////////////////////////////////////////////////////////
		/// Method:		InitializeComponent()
		/// Descrip:	Required method for Designer support - do not modify
		///				the contents of this method with the code editor.
		//////////////////////////////////////////////////////////////////////
		private void InitializeComponent()
		{
			this.cboxRepetitive = new System.Windows.Forms.CheckBox();
			this.cboxMandatory = new System.Windows.Forms.CheckBox();
			this.txtboxNodeDesc = new System.Windows.Forms.TextBox();
			this.lblDesc = new System.Windows.Forms.Label();
			this.lblRefID = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.tboxNodeType = new System.Windows.Forms.TextBox();
			this.txtboxRefID = new System.Windows.Forms.TextBox();
			this.txtboxNodeName = new System.Windows.Forms.TextBox();
			this.lblNodeID = new System.Windows.Forms.Label();
			this.tboxNodeID = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cboxRepetitive
			// 
			this.cboxRepetitive.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cboxRepetitive.Location = new System.Drawing.Point(0, 192);
			this.cboxRepetitive.Name = "cboxRepetitive";
			this.cboxRepetitive.Size = new System.Drawing.Size(312, 24);
			this.cboxRepetitive.TabIndex = 28;
			this.cboxRepetitive.Text = "&Repetitive";
			// 
			// cboxMandatory
			// 
			this.cboxMandatory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cboxMandatory.Location = new System.Drawing.Point(0, 168);
			this.cboxMandatory.Name = "cboxMandatory";
			this.cboxMandatory.Size = new System.Drawing.Size(312, 24);
			this.cboxMandatory.TabIndex = 27;
			this.cboxMandatory.Text = "&Mandatory";
			// 
			// txtboxNodeDesc
			// 
			this.txtboxNodeDesc.Location = new System.Drawing.Point(144, 96);
			this.txtboxNodeDesc.Multiline = true;
			this.txtboxNodeDesc.Name = "txtboxNodeDesc";
			this.txtboxNodeDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtboxNodeDesc.Size = new System.Drawing.Size(168, 72);
			this.txtboxNodeDesc.TabIndex = 26;
			this.txtboxNodeDesc.Text = "";
			// 
			// lblDesc
			// 
			this.lblDesc.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblDesc.Location = new System.Drawing.Point(0, 96);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(136, 23);
			this.lblDesc.TabIndex = 25;
			this.lblDesc.Text = "Description";
			// 
			// lblRefID
			// 
			this.lblRefID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblRefID.Location = new System.Drawing.Point(0, 48);
			this.lblRefID.Name = "lblRefID";
			this.lblRefID.Size = new System.Drawing.Size(136, 23);
			this.lblRefID.TabIndex = 24;
			this.lblRefID.Text = "Reference ID";
			// 
			// lblType
			// 
			this.lblType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblType.Location = new System.Drawing.Point(0, 72);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(136, 23);
			this.lblType.TabIndex = 23;
			this.lblType.Text = "Type";
			// 
			// lblName
			// 
			this.lblName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblName.Location = new System.Drawing.Point(0, 0);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(136, 23);
			this.lblName.TabIndex = 22;
			this.lblName.Text = "Name";
			// 
			// tboxNodeType
			// 
			this.tboxNodeType.Enabled = false;
			this.tboxNodeType.Location = new System.Drawing.Point(144, 72);
			this.tboxNodeType.Name = "tboxNodeType";
			this.tboxNodeType.Size = new System.Drawing.Size(168, 20);
			this.tboxNodeType.TabIndex = 21;
			this.tboxNodeType.Text = "";
			// 
			// txtboxRefID
			// 
			this.txtboxRefID.Location = new System.Drawing.Point(144, 48);
			this.txtboxRefID.Name = "txtboxRefID";
			this.txtboxRefID.Size = new System.Drawing.Size(168, 20);
			this.txtboxRefID.TabIndex = 20;
			this.txtboxRefID.Text = "";
			// 
			// txtboxNodeName
			// 
			this.txtboxNodeName.Location = new System.Drawing.Point(144, 0);
			this.txtboxNodeName.Name = "txtboxNodeName";
			this.txtboxNodeName.Size = new System.Drawing.Size(168, 20);
			this.txtboxNodeName.TabIndex = 18;
			this.txtboxNodeName.Text = "";
			// 
			// lblNodeID
			// 
			this.lblNodeID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblNodeID.Location = new System.Drawing.Point(0, 24);
			this.lblNodeID.Name = "lblNodeID";
			this.lblNodeID.Size = new System.Drawing.Size(136, 23);
			this.lblNodeID.TabIndex = 30;
			this.lblNodeID.Text = "Node ID";
			// 
			// tboxNodeID
			// 
			this.tboxNodeID.Location = new System.Drawing.Point(144, 24);
			this.tboxNodeID.Name = "tboxNodeID";
			this.tboxNodeID.ReadOnly = true;
			this.tboxNodeID.Size = new System.Drawing.Size(168, 20);
			this.tboxNodeID.TabIndex = 19;
			this.tboxNodeID.Text = "";
			// 
			// NodeGeneral
			// 
			this.Controls.Add(this.txtboxNodeDesc);
			this.Controls.Add(this.lblNodeID);
			this.Controls.Add(this.tboxNodeID);
			this.Controls.Add(this.cboxRepetitive);
			this.Controls.Add(this.cboxMandatory);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.lblRefID);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.tboxNodeType);
			this.Controls.Add(this.txtboxRefID);
			this.Controls.Add(this.txtboxNodeName);
			this.Name = "NodeGeneral";
			this.Size = new System.Drawing.Size(350, 240);
			this.ResumeLayout(false);

		}
		#endregion

		//////////////////////////////////////////////////////////////////////
		/// Interfaces
		//////////////////////////////////////////////////////////////////////
		public bool IsField
		{
			// Setting true hides the Repetitive checkbox. The getter reports the inverse of
			// Visible, and WinForms also reports Visible as false while any parent is hidden, so
			// it can read true before the control is shown.
			set
			{
				cboxRepetitive.Visible = !value;
			}
			get
			{
				bool brepetitive = !cboxRepetitive.Visible;
				return brepetitive;
			}
		}

		/// <summary>
		/// Same pattern for the Mandatory checkbox; setting true hides it.
		/// </summary>
		public bool IsVirtualField
		{
			set
			{
				cboxMandatory.Visible = !value;
			}
			get
			{
				bool mandatory = !cboxMandatory.Visible;
				return mandatory;
			}
		}

		//////////////////////////////////////////////////////////////////////
		/// Member: NodeName
		//////////////////////////////////////////////////////////////////////
		public string NodeName
		{
			set
			{
				txtboxNodeName.Text = value;
			}
			get
			{
				string nodename = txtboxNodeName.Text;
				return nodename;
			}
		}
		public string ReferenceID
		{
			set
			{
				txtboxRefID.Text = value;
			}
			get
			{
				string refid = txtboxRefID.Text;
				return refid;
			}
		}	
		/// <summary>
		/// Write-only; the box is disabled and no SaveData overload reads it back.
		/// </summary>
		public string NodeType
		{
			set
			{
				tboxNodeType.Text = value;
			}
		}
		public string Description
		{
			set
			{
				txtboxNodeDesc.Text = value;
			}
			get
			{
				string desc = txtboxNodeDesc.Text;
				return desc;
			}
		}
		//////////////////////////////////////////////////////////////////////
		/// Member: IsMandatory
		//////////////////////////////////////////////////////////////////////
		public bool IsMandatory
		{
			set
			{
				cboxMandatory.Checked = value;
			}
			get
			{
				bool mandatory = cboxMandatory.Checked;
				return mandatory;
			}
		}
		//////////////////////////////////////////////////////////////////////
		/// Member: IsRepetitive
		//////////////////////////////////////////////////////////////////////
		public bool IsRepetitive
		{
			set
			{
				cboxRepetitive.Checked = value;
			}
			get
			{
				bool repetitive = cboxRepetitive.Checked;
				return repetitive;
			}
		}

		/// <summary>
		/// Shown in a read-only box; no SaveData overload writes it back to the node.
		/// </summary>
		public string NodeID
		{
			set
			{
				tboxNodeID.Text = value;
			}
			get
			{
				return tboxNodeID.Text;
			}
		}

		/// <summary>
		/// Replaces the designer captions with resource strings and loads the six node-type names
		/// used by DisplayData.
		/// </summary>
		public void Localize( System.Resources.ResourceManager rm )
		{
			this.lblName.Text = rm.GetString("FD_TXT_NODE_NAME_23");//"Name";
			this.lblNodeID.Text = rm.GetString("FD_TXT_NODE_ID_23");//"Node ID";
			this.lblDesc.Text = rm.GetString("FD_TXT_NODE_DESCRIPTION_23");//"Description";
			this.lblRefID.Text = rm.GetString("FD_TXT_NODE_REFID_23");//"Reference ID";
			this.lblType.Text = rm.GetString("FD_TXT_NODE_TYPE_23");//"Type";
			this.cboxMandatory.Text = rm.GetString("FD_TXT_NODE_MANDATORY_23");//"Mandatory";
			this.cboxRepetitive.Text = rm.GetString("FD_TXT_NODE_REPETITIVE_23");//"Repetitive";

			// Other strings
			m_localString_SegGrp = rm.GetString("FD_TXT_SEGMENT_GROUP_20");
			m_localString_Seg = rm.GetString("FD_TXT_STANDARD_SEGMENT_20");
			m_localString_Fld = rm.GetString("FD_TXT_STANDARD_FIELD_20");
			m_localString_TechFld = rm.GetString("FD_TXT_CALCULATED_FIELD_25");
			m_localString_ConFld = rm.GetString("FD_TXT_CONDITIONAL_FIELD_25");
			m_localString_AtomFld = rm.GetString("FD_TXT_RESULT_FIELD_20");

			this.rm = rm;
		}

		/// <summary>
		/// Saves a field. A changed reference ID is trimmed and then matched against every value in
		/// ReferredNodes. On a match, a message is shown and false is returned before any property
		/// is touched. For example, with stored "A" and typed " B ", "B" is checked; if it is
		/// already referred, nothing is saved. A false result can therefore mean either a rejection
		/// or no edits. IsRepetitive is not saved here.
		/// </summary>
		public bool SaveData( ref FormatDefinition.Data.Field fld )
		{
			bool edited = false;

			if( fld.ReferenceID != this.ReferenceID.Trim() )
			{
				IEnumerator en = m_frmFDT.FormatRoot.ReferredNodes.Values.GetEnumerator();
				while( en.MoveNext() )
				{
					string cur = (string) en.Current;
					if( cur.Equals( this.ReferenceID.Trim() ) )
					{
						// show already defined message
						string texty = this.rm.GetString("FD_TXT_DUPLICATE_REF_ID_120");
						// The message template carries a %s placeholder; it is filled with the
						// trimmed ID in double quotes.
						texty = texty.Replace( "%s", "\"" + this.ReferenceID.Trim() + "\"" );
						MessageBox.Show( this, texty, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );

						return false;
					}
				}
				// if name is okay then set it
				fld.ReferenceID = this.ReferenceID.Trim();
				edited = true;
			}

			// Name and description are compared and stored untrimmed, unlike the reference ID.
			if( fld.Name != this.NodeName )
			{
				fld.Name = this.NodeName;
				edited = true;
			}
			
			if( fld.Description != this.Description )
			{
				fld.Description = this.Description;
				edited = true;
			}
			
			if( fld.IsMandatory != this.IsMandatory )
			{
				fld.IsMandatory = this.IsMandatory;
				edited = true;
			}

			return edited;

		}
		/// <summary>
		/// Fills the controls from a field and hides Repetitive. NodeType is first set to the
		/// standard-field text and then replaced by the data-type chain.
		/// </summary>
		public void DisplayData( FormatDefinition.Data.Field fld )
		{
			this.NodeName = fld.Name;
			this.ReferenceID = fld.ReferenceID;
			this.NodeID = fld.NodeID;
			this.NodeType = m_localString_Fld;
			this.Description = fld.Description;
			this.IsMandatory = fld.IsMandatory;
			this.IsField = true;

			// NORMALFLD, CONFLD and ATOMFLD each get their own label; any other data type falls
			// through to the calculated-field text.
			if( fld.DataType == FormatDefinition.Data.NodeType.NORMALFLD )
				this.NodeType = m_localString_Fld;
			else if( fld.DataType == FormatDefinition.Data.NodeType.CONFLD )
				this.NodeType = m_localString_ConFld;
			else if( fld.DataType == FormatDefinition.Data.NodeType.ATOMFLD )
				this.NodeType = m_localString_AtomFld;
			else 
				this.NodeType = m_localString_TechFld;
		}
    
		/// <summary>
		/// Saves a normal segment. Unlike the Field overload, the reference ID is stored as typed,
		/// without trimming or a duplicate check, and IsRepetitive is saved too.
		/// </summary>
		public bool SaveData( ref FormatDefinition.Data.NormalSegment fld )
		{
			bool edited = false;

			if( fld.Name != this.NodeName )
			{
				fld.Name = this.NodeName;
				edited = true;
			}

			if( fld.ReferenceID != this.ReferenceID )
			{
				fld.ReferenceID = this.ReferenceID;
				edited = true;
			}
			
			if( fld.Description != this.Description )
			{
				fld.Description = this.Description;
				edited = true;
			}
			
			if( fld.IsMandatory != this.IsMandatory )
			{
				fld.IsMandatory = this.IsMandatory;
				edited = true;
			}
			
			if( fld.IsRepetitive != this.IsRepetitive )
			{
				fld.IsRepetitive = this.IsRepetitive;
				edited = true;
			}

			return edited;

		}
		/// <summary>
		/// Fills the controls from a segment and keeps Repetitive visible. Only NORMALSEG gets the
		/// segment label; every other data type is shown with the segment-group label.
		/// </summary>
		public void DisplayData( FormatDefinition.Data.Segment fld )
		{
			this.NodeName = fld.Name;
			this.ReferenceID = fld.ReferenceID;
			this.NodeID = fld.NodeID;
			this.NodeType = m_localString_Fld;
			this.Description = fld.Description;
			this.IsMandatory = fld.IsMandatory;
			this.IsRepetitive = fld.IsRepetitive;
			this.IsField = false;

			if( fld.DataType == FormatDefinition.Data.NodeType.NORMALSEG )
				this.NodeType = m_localString_Seg;
			else
				this.NodeType = m_localString_SegGrp;
		}
    
		/// <summary>
		/// Same field-by-field comparison as the NormalSegment overload: each differing value is
		/// copied to the group and marks the result as edited.
		/// </summary>
		public bool SaveData( ref FormatDefinition.Data.SegmentGroup fld )
		{
			bool edited = false;

			if( fld.Name != this.NodeName )
			{
				fld.Name = this.NodeName;
				edited = true;
			}

			if( fld.ReferenceID != this.ReferenceID )
			{
				fld.ReferenceID = this.ReferenceID;
				edited = true;
			}
			
			if( fld.Description != this.Description )
			{
				fld.Description = this.Description;
				edited = true;
			}
			
			if( fld.IsMandatory != this.IsMandatory )
			{
				fld.IsMandatory = this.IsMandatory;
				edited = true;
			}
			
			if( fld.IsRepetitive != this.IsRepetitive )
			{
				fld.IsRepetitive = this.IsRepetitive;
				edited = true;
			}

			return edited;

		}

		/// <summary>
		/// Gives the name box focus and selects its whole text, so typing replaces the current
		/// name.
		/// </summary>
		public void FocusNodeName()
		{
			this.txtboxNodeName.Focus();

			// select the text
			this.txtboxNodeName.SelectionStart = 0;
			this.txtboxNodeName.SelectionLength = this.txtboxNodeName.Text.Length;
			
		}
	}
}
