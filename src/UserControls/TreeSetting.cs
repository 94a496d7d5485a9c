/*
 * Edits the top-level settings of a format tree: a read-only node ID, the tree type, format name,
 * description and encoding. The tree type is held in a field. A private TypeChanged event, handled
 * by OnTypeChanged, selects the matching entry in a disabled combo box. Localize fills the
 * encoding list from EncodingUtil and resource strings, so it must run before Encoding is set.
 * Choosing an encoding asks the hosting FormFDT to refresh its file view.
 */
using System;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using FormatDefinition.Data;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Summary description for TreeSetting.
	/// </summary>
	public class TreeSetting : System.Windows.Forms.UserControl
	{

	private System.Windows.Forms.ComboBox cboxCodepage;
	private System.Windows.Forms.ComboBox cboxTreeType;
	private System.Windows.Forms.Label lblFormatCode;
	private System.Windows.Forms.Label lblTreeType;
	private System.Windows.Forms.Label lblEncode;
	private System.Windows.Forms.Label lblDesc;	
	private System.Windows.Forms.TextBox txtDesc;
	private System.Windows.Forms.TextBox txtFormatCode;

	//user-defined event
	private delegate void TypeChangedHandler();
	private FormatDefinition.Data.TreeType treeType;
		private System.Windows.Forms.Label lblNodeID;
		private System.Windows.Forms.TextBox tboxNodeID;

		private event TypeChangedHandler TypeChanged;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	/// <summary>
	/// Leaves treeType at its default BKST without firing TypeChanged, so the type combo shows no
	/// selection until Type is set.
	/// </summary>
	public TreeSetting()
	{
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();

		//add event handler
		this.TypeChanged += new TypeChangedHandler(this.OnTypeChanged);
	}

	public TreeSetting(TreeType type)
	{
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();

		//add event handler
		this.TypeChanged += new TypeChangedHandler(this.OnTypeChanged);
		// Stored before TypeChanged fires, since OnTypeChanged reads the field to choose the combo
		// entry.
		this.treeType = type;						//init
		//fire the event initially
		if( TypeChanged != null)
			TypeChanged();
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
			this.cboxCodepage = new System.Windows.Forms.ComboBox();
			this.lblEncode = new System.Windows.Forms.Label();
			this.cboxTreeType = new System.Windows.Forms.ComboBox();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.lblDesc = new System.Windows.Forms.Label();
			this.txtFormatCode = new System.Windows.Forms.TextBox();
			this.lblFormatCode = new System.Windows.Forms.Label();
			this.lblTreeType = new System.Windows.Forms.Label();
			this.lblNodeID = new System.Windows.Forms.Label();
			this.tboxNodeID = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cboxCodepage
			// 
			this.cboxCodepage.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right); 
			this.cboxCodepage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxCodepage.DropDownWidth = 168;
			this.cboxCodepage.ItemHeight = 13;
			this.cboxCodepage.Location = new System.Drawing.Point(144, 136);
			this.cboxCodepage.MaxDropDownItems = 40;
			this.cboxCodepage.Name = "cboxCodepage";
			this.cboxCodepage.Size = new System.Drawing.Size(168, 21);
			this.cboxCodepage.TabIndex = 24;
			this.cboxCodepage.SelectedIndexChanged += new System.EventHandler(this.cboxCodepage_SelectedIndexChanged);
			// 
			// lblEncode
			// 
			this.lblEncode.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblEncode.Location = new System.Drawing.Point(0, 136);
			this.lblEncode.Name = "lblEncode";
			this.lblEncode.Size = new System.Drawing.Size(136, 23);
			this.lblEncode.TabIndex = 23;
			this.lblEncode.Text = "Encoding";
			// 
			// cboxTreeType
			// 
			this.cboxTreeType.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right); 
			this.cboxTreeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxTreeType.Enabled = false;
			this.cboxTreeType.IntegralHeight = false;
			this.cboxTreeType.ItemHeight = 13;
			this.cboxTreeType.Items.AddRange(new object[] {
															  "Bank Statement",
															  "Payment"});
			this.cboxTreeType.Location = new System.Drawing.Point(144, 24);
			this.cboxTreeType.Name = "cboxTreeType";
			this.cboxTreeType.Size = new System.Drawing.Size(168, 21);
			this.cboxTreeType.TabIndex = 19;
			// 
			// txtDesc
			// 
			this.txtDesc.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right); 
			this.txtDesc.Location = new System.Drawing.Point(144, 72);
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDesc.Size = new System.Drawing.Size(168, 63);
			this.txtDesc.TabIndex = 21;
			this.txtDesc.Text = "";
			// 
			// lblDesc
			// 
			this.lblDesc.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblDesc.Location = new System.Drawing.Point(0, 72);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(136, 23);
			this.lblDesc.TabIndex = 20;
			this.lblDesc.Text = "Description";
			// 
			// txtFormatCode
			// 
			this.txtFormatCode.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right); 
			this.txtFormatCode.Location = new System.Drawing.Point(144, 48);
			this.txtFormatCode.Name = "txtFormatCode";
			this.txtFormatCode.Size = new System.Drawing.Size(168, 20);
			this.txtFormatCode.TabIndex = 20;
			this.txtFormatCode.Text = "";
			// 
			// lblFormatCode
			// 
			this.lblFormatCode.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblFormatCode.Location = new System.Drawing.Point(0, 48);
			this.lblFormatCode.Name = "lblFormatCode";
			this.lblFormatCode.Size = new System.Drawing.Size(136, 23);
			this.lblFormatCode.TabIndex = 18;
			this.lblFormatCode.Text = "Format Name";
			// 
			// lblTreeType
			// 
			this.lblTreeType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblTreeType.Location = new System.Drawing.Point(0, 24);
			this.lblTreeType.Name = "lblTreeType";
			this.lblTreeType.Size = new System.Drawing.Size(136, 23);
			this.lblTreeType.TabIndex = 17;
			this.lblTreeType.Text = "Tree Type";
			// 
			// lblNodeID
			// 
			this.lblNodeID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblNodeID.Location = new System.Drawing.Point(0, 0);
			this.lblNodeID.Name = "lblNodeID";
			this.lblNodeID.Size = new System.Drawing.Size(136, 23);
			this.lblNodeID.TabIndex = 32;
			this.lblNodeID.Text = "Node ID";
			// 
			// tboxNodeID
			// 
			this.tboxNodeID.Location = new System.Drawing.Point(144, 0);
			this.tboxNodeID.Name = "tboxNodeID";
			this.tboxNodeID.ReadOnly = true;
			this.tboxNodeID.Size = new System.Drawing.Size(168, 20);
			this.tboxNodeID.TabIndex = 18;
			this.tboxNodeID.Text = "";
			// 
			// TreeSetting
			// 
			this.Controls.Add(this.lblNodeID);
			this.Controls.Add(this.tboxNodeID);
			this.Controls.Add(this.cboxCodepage);
			this.Controls.Add(this.lblEncode);
			this.Controls.Add(this.cboxTreeType);
			this.Controls.Add(this.txtDesc);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.txtFormatCode);
			this.Controls.Add(this.lblFormatCode);
			this.Controls.Add(this.lblTreeType);
			this.Name = "TreeSetting";
			this.Size = new System.Drawing.Size(350, 184);
			this.Load += new System.EventHandler(this.TreeSetting_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region event handler
		private void OnTypeChanged()
		{
			// Indexes 0 and 1 follow the order of the designer items; any value other than BKST,
			// such as PAYM, selects index 1.
			if(this.treeType == TreeType.BKST)
				this.cboxTreeType.SelectedIndex = 0;
			else
				this.cboxTreeType.SelectedIndex = 1;
		}
		#endregion

		#region property implementation
		public string FormatCode
		{
			get{return this.txtFormatCode.Text;}
			set{this.txtFormatCode.Text = value;}
		}

		public string Description
		{
			get{return this.txtDesc.Text;}
			set{this.txtDesc.Text = value;}
		}

		//update event handler combox display
		public FormatDefinition.Data.TreeType Type
		{
			get{return this.treeType;}
			set{this.treeType = value;
				//fire the event when setting
				if( TypeChanged != null)
					TypeChanged();
			}
		}

		public int Encoding
		{
			get	
			{
				// Returns -1 when nothing is selected; otherwise it parses the item key, so a key
				// of "123" yields 123.
				if(cboxCodepage.SelectedIndex == -1) 
					return -1;
				else
				{
					DropDownListItem ddli = (DropDownListItem)(cboxCodepage.SelectedItem); 
					return int.Parse(ddli.Key);
				}
			}
			set
			{
				for(int i = 0; i < cboxCodepage.Items.Count; i++)
				{
					//force a cast
					DropDownListItem ddli = (DropDownListItem)cboxCodepage.Items[i];
					// Keys are compared as text with value.ToString(). If none matches, the
					// selection stays as it was, and with duplicate keys the last one wins.
					if( ddli.Key.Equals(value.ToString()) )
					{
						cboxCodepage.SelectedIndex = i;		//this will automatically change format panel
					}
				}
			}
		}

		public string NodeID
		{
			get { return this.tboxNodeID.Text; }
			set { this.tboxNodeID.Text = value; }
		}

		#endregion

		public void Localize(System.Resources.ResourceManager rm)
		{
			//Localize control
			this.lblTreeType.Text = rm.GetString("FD_TXT_TREETYPE_15");
			this.lblFormatCode.Text = rm.GetString("FD_TXT_FORMATNAME_15");
			this.lblEncode.Text = rm.GetString("FD_TXT_ENCODE_15");
			this.lblDesc.Text = rm.GetString("FD_TXT_DESC_15");

			// Only the first tree type entry is localized; the second keeps its designer text.
			this.cboxTreeType.Items[0] = rm.GetString("FD_TXT_TREETYPE1_15");

			this.lblNodeID.Text = rm.GetString("FD_TXT_NODE_ID_23");

			// Clearing and refilling the list drops any selected encoding, so Encoding must be set
			// again afterwards.
			LoadEncodingList(rm);
		}

		private void TreeSetting_Load(object sender, System.EventArgs e)
		{
		
		}
		#region user defined method
		private void LoadEncodingList(System.Resources.ResourceManager rm)
		{
			this.cboxCodepage.Items.Clear();
				
			int[] code = EncodingUtil.SupportedEncodingList;
			// Each item keeps the code page number as its key and shows the resource string
			// FD_TXT_ENCODING_<code>_60, e.g. code 123 looks up FD_TXT_ENCODING_123_60.
			for(int i = 0; i < code.Length; i++)
			{
				//add a localized description after each encode entry
				this.cboxCodepage.Items.Add
					(new DropDownListItem(code[i].ToString(), rm.GetString("FD_TXT_ENCODING_"+code[i].ToString()+"_60")));
			}
		}

		private void cboxCodepage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.cboxCodepage.SelectedIndex != -1)
			{
				DropDownListItem item = (DropDownListItem)this.cboxCodepage.SelectedItem;
				// Requires the hosting form to be a FormFDT. This also runs when the Encoding
				// setter changes the selection.
				int encoding = int.Parse(item.Key );
				((FormFDT)this.ParentForm).RefreshFileView(encoding);
			}
		}

		#endregion
	}
}
