/*
 * Edits how a segment group is located within its data, as a Windows Forms control with one option
 * panel per locating mode. DisplayData copies a SegmentGroup into the controls and then sets
 * LocatingOption. Through the private delegate l, that selects the matching combOptions entry,
 * whose handler shows one panel and writes m_LocOpt back. SaveData copies the active mode's fields
 * into the group, resets fields belonging to the other modes and reports whether anything
 * differed. CheckRegexIntegrity validates the current input against the node tree. Localize must
 * run before SaveData can prompt about sibling nodes, since it is where the resource manager is
 * supplied.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Resources;
using FormatDefinition.Data;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Five panels share one slot below combOptions: pnlOpt0 holds the BOTTOMUP radio buttons,
	/// pnlOpt1 the KEYWORD strings and length, pnlOpt2 POSITION, pnlOpt3 DELIMITER and pnlOpt4 the
	/// MANUAL regex.
	/// </summary>
	public class SegmentGroupAttributes : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.Label lblRegex;
		private System.Windows.Forms.Panel pnlOpt4;
		private System.Windows.Forms.TextBox txtboxRegex;
		private System.Windows.Forms.ComboBox combOptions;
		private System.Windows.Forms.Panel pnlOpt1;
		private System.Windows.Forms.TextBox txtboxPrefix;
		private System.Windows.Forms.Label lblStartString;
		private System.Windows.Forms.Label lblPrevStr;
		private System.Windows.Forms.Label lblNextStr;
		/// <summary>
		/// Holds a single length or a range such as "3,8"; GetLengthWhenKeyword lists the accepted
		/// forms.
		/// </summary>
		private System.Windows.Forms.TextBox txtboxLen;
		private System.Windows.Forms.TextBox txtboxStartKW;
		private System.Windows.Forms.Label lblStringLen;
		private System.Windows.Forms.Label lblEndString;
		private System.Windows.Forms.TextBox txtboxEndKW;
		private System.Windows.Forms.TextBox txtboxPostfix;
		private System.Windows.Forms.Panel pnlOpt2;
		private System.Windows.Forms.TextBox txtboxPosTillPostfix;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.Label lblLength;
		/// <summary>
		/// Holds a single length or a comma range, parsed by GetLengthWhenPosition.
		/// </summary>
		private System.Windows.Forms.TextBox txtboxLenFromPos;
		private System.Windows.Forms.Label lblPosition;
		private System.Windows.Forms.TextBox txtboxPos;
		private System.Windows.Forms.Panel pnlOpt3;
		private System.Windows.Forms.TextBox txtboxIndex;
		private System.Windows.Forms.Label lblIndex;
		private System.Windows.Forms.Label lblDelimiter;
		private System.Windows.Forms.TextBox txtboxDelmtr;
		private System.Windows.Forms.Panel pnlOpt0;
		private System.Windows.Forms.RadioButton rdbtnChildSeq;
		private System.Windows.Forms.RadioButton rdbtnChildAltrntv;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.CheckBox cboxUsingRegex;

		/// <summary>
		/// Declare event and event handler.
		/// </summary>
		private delegate void LocationOptionChangedHandler();

		/// <summary>
		/// member variables.
		/// </summary>
		private LocatingOptions m_LocOpt;
		/// <summary>
		/// Backing delegate for LocationOptionChanged. The LocatingOption setter invokes it
		/// directly, and the constructor subscribes OnLocationOptionChanged to it.
		/// </summary>
		private LocationOptionChangedHandler l;
		private event LocationOptionChangedHandler LocationOptionChanged
		{
			add
			{
				l += value;
			}
			remove
			{
				l -= value;
			}
		}
		// resource manager
		private System.Resources.ResourceManager m_resMngr = null;

		public SegmentGroupAttributes()
		{
			// InitializeComponent must run first because Initial and the handler work on the
			// panels and combo box it creates.
			InitializeComponent();
			l += new LocationOptionChangedHandler(OnLocationOptionChanged);
			Initial();
		}

		/// <summary>
		/// Set initialized value of object properties
		/// </summary>
		private void Initial()
		{
			// pnlOpt0 stays visible, so a fresh control shows the BOTTOMUP radio buttons even
			// though combOptions has no selection.
			pnlOpt1.Visible = false;
			pnlOpt2.Visible = false;
			pnlOpt3.Visible = false;
			pnlOpt4.Visible = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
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
			this.lblLocation = new System.Windows.Forms.Label();
			this.lblRegex = new System.Windows.Forms.Label();
			this.pnlOpt4 = new System.Windows.Forms.Panel();
			this.txtboxRegex = new System.Windows.Forms.TextBox();
			this.combOptions = new System.Windows.Forms.ComboBox();
			this.pnlOpt1 = new System.Windows.Forms.Panel();
			this.lblStartString = new System.Windows.Forms.Label();
			this.txtboxPrefix = new System.Windows.Forms.TextBox();
			this.txtboxPostfix = new System.Windows.Forms.TextBox();
			this.lblPrevStr = new System.Windows.Forms.Label();
			this.lblNextStr = new System.Windows.Forms.Label();
			this.txtboxLen = new System.Windows.Forms.TextBox();
			this.txtboxStartKW = new System.Windows.Forms.TextBox();
			this.lblStringLen = new System.Windows.Forms.Label();
			this.lblEndString = new System.Windows.Forms.Label();
			this.txtboxEndKW = new System.Windows.Forms.TextBox();
			this.pnlOpt2 = new System.Windows.Forms.Panel();
			this.txtboxPosTillPostfix = new System.Windows.Forms.TextBox();
			this.label45 = new System.Windows.Forms.Label();
			this.lblLength = new System.Windows.Forms.Label();
			this.txtboxLenFromPos = new System.Windows.Forms.TextBox();
			this.lblPosition = new System.Windows.Forms.Label();
			this.txtboxPos = new System.Windows.Forms.TextBox();
			this.pnlOpt3 = new System.Windows.Forms.Panel();
			this.cboxUsingRegex = new System.Windows.Forms.CheckBox();
			this.txtboxIndex = new System.Windows.Forms.TextBox();
			this.lblIndex = new System.Windows.Forms.Label();
			this.lblDelimiter = new System.Windows.Forms.Label();
			this.txtboxDelmtr = new System.Windows.Forms.TextBox();
			this.pnlOpt0 = new System.Windows.Forms.Panel();
			this.rdbtnChildSeq = new System.Windows.Forms.RadioButton();
			this.rdbtnChildAltrntv = new System.Windows.Forms.RadioButton();
			this.pnlOpt4.SuspendLayout();
			this.pnlOpt1.SuspendLayout();
			this.pnlOpt2.SuspendLayout();
			this.pnlOpt3.SuspendLayout();
			this.pnlOpt0.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblLocation
			// 
			this.lblLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLocation.Location = new System.Drawing.Point(0, 0);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(136, 23);
			this.lblLocation.TabIndex = 93;
			this.lblLocation.Text = "Locate by";
			// 
			// lblRegex
			// 
			this.lblRegex.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblRegex.Location = new System.Drawing.Point(0, 0);
			this.lblRegex.Name = "lblRegex";
			this.lblRegex.Size = new System.Drawing.Size(136, 23);
			this.lblRegex.TabIndex = 49;
			this.lblRegex.Text = "Regular Expression";
			// 
			// pnlOpt4
			// 
			this.pnlOpt4.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.lblRegex,
																				  this.txtboxRegex});
			this.pnlOpt4.Location = new System.Drawing.Point(0, 392);
			this.pnlOpt4.Name = "pnlOpt4";
			this.pnlOpt4.Size = new System.Drawing.Size(320, 88);
			this.pnlOpt4.TabIndex = 90;
			this.pnlOpt4.Visible = false;
			// 
			// txtboxRegex
			// 
			this.txtboxRegex.Location = new System.Drawing.Point(144, 0);
			this.txtboxRegex.Multiline = true;
			this.txtboxRegex.Name = "txtboxRegex";
			this.txtboxRegex.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtboxRegex.Size = new System.Drawing.Size(168, 72);
			this.txtboxRegex.TabIndex = 15;
			this.txtboxRegex.Tag = "Insertable";
			this.txtboxRegex.Text = "";
			// 
			// combOptions
			// 
			this.combOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.combOptions.ItemHeight = 13;
			this.combOptions.Items.AddRange(new object[] {
															 "Child Nodes",
															 "String",
															 "Position",
															 "Delimited",
															 "Regular Expression"});
			this.combOptions.Location = new System.Drawing.Point(144, 0);
			this.combOptions.Name = "combOptions";
			this.combOptions.Size = new System.Drawing.Size(168, 21);
			this.combOptions.TabIndex = 0;
			this.combOptions.SelectedIndexChanged += new System.EventHandler(this.combOptions_SelectedIndexChanged);
			// 
			// pnlOpt1
			// 
			this.pnlOpt1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.lblStartString,
																				  this.txtboxPrefix,
																				  this.txtboxPostfix,
																				  this.lblPrevStr,
																				  this.lblNextStr,
																				  this.txtboxLen,
																				  this.txtboxStartKW,
																				  this.lblStringLen,
																				  this.lblEndString,
																				  this.txtboxEndKW});
			this.pnlOpt1.Location = new System.Drawing.Point(0, 80);
			this.pnlOpt1.Name = "pnlOpt1";
			this.pnlOpt1.Size = new System.Drawing.Size(320, 120);
			this.pnlOpt1.TabIndex = 89;
			// 
			// lblStartString
			// 
			this.lblStartString.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblStartString.Location = new System.Drawing.Point(0, 0);
			this.lblStartString.Name = "lblStartString";
			this.lblStartString.Size = new System.Drawing.Size(136, 20);
			this.lblStartString.TabIndex = 59;
			this.lblStartString.Text = "Starting String";
			// 
			// txtboxPrefix
			// 
			this.txtboxPrefix.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxPrefix.Location = new System.Drawing.Point(144, 72);
			this.txtboxPrefix.Name = "txtboxPrefix";
			this.txtboxPrefix.Size = new System.Drawing.Size(168, 20);
			this.txtboxPrefix.TabIndex = 6;
			this.txtboxPrefix.Tag = "Insertable";
			this.txtboxPrefix.Text = "";
			// 
			// txtboxPostfix
			// 
			this.txtboxPostfix.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxPostfix.Location = new System.Drawing.Point(144, 96);
			this.txtboxPostfix.Name = "txtboxPostfix";
			this.txtboxPostfix.Size = new System.Drawing.Size(168, 20);
			this.txtboxPostfix.TabIndex = 7;
			this.txtboxPostfix.Tag = "Insertable";
			this.txtboxPostfix.Text = "";
			// 
			// lblPrevStr
			// 
			this.lblPrevStr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblPrevStr.Location = new System.Drawing.Point(0, 72);
			this.lblPrevStr.Name = "lblPrevStr";
			this.lblPrevStr.Size = new System.Drawing.Size(136, 20);
			this.lblPrevStr.TabIndex = 73;
			this.lblPrevStr.Text = "Previous String";
			// 
			// lblNextStr
			// 
			this.lblNextStr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblNextStr.Location = new System.Drawing.Point(0, 96);
			this.lblNextStr.Name = "lblNextStr";
			this.lblNextStr.Size = new System.Drawing.Size(136, 20);
			this.lblNextStr.TabIndex = 71;
			this.lblNextStr.Text = "Next String";
			// 
			// txtboxLen
			// 
			this.txtboxLen.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxLen.Location = new System.Drawing.Point(144, 48);
			this.txtboxLen.Name = "txtboxLen";
			this.txtboxLen.Size = new System.Drawing.Size(168, 20);
			this.txtboxLen.TabIndex = 5;
			this.txtboxLen.Text = "";
			this.txtboxLen.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtboxLen_KeyPress);
			// 
			// txtboxStartKW
			// 
			this.txtboxStartKW.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxStartKW.Location = new System.Drawing.Point(144, 0);
			this.txtboxStartKW.Name = "txtboxStartKW";
			this.txtboxStartKW.Size = new System.Drawing.Size(168, 20);
			this.txtboxStartKW.TabIndex = 3;
			this.txtboxStartKW.Tag = "Insertable";
			this.txtboxStartKW.Text = "";
			// 
			// lblStringLen
			// 
			this.lblStringLen.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblStringLen.Location = new System.Drawing.Point(0, 48);
			this.lblStringLen.Name = "lblStringLen";
			this.lblStringLen.Size = new System.Drawing.Size(136, 20);
			this.lblStringLen.TabIndex = 62;
			this.lblStringLen.Text = "Length";
			// 
			// lblEndString
			// 
			this.lblEndString.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblEndString.Location = new System.Drawing.Point(0, 24);
			this.lblEndString.Name = "lblEndString";
			this.lblEndString.Size = new System.Drawing.Size(136, 20);
			this.lblEndString.TabIndex = 61;
			this.lblEndString.Text = "Ending String";
			// 
			// txtboxEndKW
			// 
			this.txtboxEndKW.Location = new System.Drawing.Point(144, 24);
			this.txtboxEndKW.Name = "txtboxEndKW";
			this.txtboxEndKW.Size = new System.Drawing.Size(168, 20);
			this.txtboxEndKW.TabIndex = 4;
			this.txtboxEndKW.Tag = "Insertable";
			this.txtboxEndKW.Text = "";
			// 
			// pnlOpt2
			// 
			this.pnlOpt2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.txtboxPosTillPostfix,
																				  this.label45,
																				  this.lblLength,
																				  this.txtboxLenFromPos,
																				  this.lblPosition,
																				  this.txtboxPos});
			this.pnlOpt2.Location = new System.Drawing.Point(0, 312);
			this.pnlOpt2.Name = "pnlOpt2";
			this.pnlOpt2.Size = new System.Drawing.Size(320, 72);
			this.pnlOpt2.TabIndex = 92;
			this.pnlOpt2.Visible = false;
			// 
			// txtboxPosTillPostfix
			// 
			this.txtboxPosTillPostfix.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxPosTillPostfix.Location = new System.Drawing.Point(144, 48);
			this.txtboxPosTillPostfix.Name = "txtboxPosTillPostfix";
			this.txtboxPosTillPostfix.Size = new System.Drawing.Size(168, 20);
			this.txtboxPosTillPostfix.TabIndex = 14;
			this.txtboxPosTillPostfix.Text = "";
			this.txtboxPosTillPostfix.Visible = false;
			// 
			// label45
			// 
			this.label45.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label45.Location = new System.Drawing.Point(0, 48);
			this.label45.Name = "label45";
			this.label45.Size = new System.Drawing.Size(136, 16);
			this.label45.TabIndex = 76;
			this.label45.Text = "Postfix";
			this.label45.Visible = false;
			// 
			// lblLength
			// 
			this.lblLength.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLength.Location = new System.Drawing.Point(0, 24);
			this.lblLength.Name = "lblLength";
			this.lblLength.Size = new System.Drawing.Size(136, 23);
			this.lblLength.TabIndex = 51;
			this.lblLength.Text = "Length";
			// 
			// txtboxLenFromPos
			// 
			this.txtboxLenFromPos.Location = new System.Drawing.Point(144, 24);
			this.txtboxLenFromPos.Name = "txtboxLenFromPos";
			this.txtboxLenFromPos.Size = new System.Drawing.Size(168, 20);
			this.txtboxLenFromPos.TabIndex = 13;
			this.txtboxLenFromPos.Text = "";
			this.txtboxLenFromPos.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtboxLenFromPos_KeyPress);
			// 
			// lblPosition
			// 
			this.lblPosition.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblPosition.Location = new System.Drawing.Point(0, 0);
			this.lblPosition.Name = "lblPosition";
			this.lblPosition.Size = new System.Drawing.Size(136, 23);
			this.lblPosition.TabIndex = 49;
			this.lblPosition.Text = "Position";
			// 
			// txtboxPos
			// 
			this.txtboxPos.Location = new System.Drawing.Point(144, 0);
			this.txtboxPos.Name = "txtboxPos";
			this.txtboxPos.Size = new System.Drawing.Size(168, 20);
			this.txtboxPos.TabIndex = 12;
			this.txtboxPos.Text = "";
			this.txtboxPos.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtboxPos_KeyPress);
			// 
			// pnlOpt3
			// 
			this.pnlOpt3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.cboxUsingRegex,
																				  this.txtboxIndex,
																				  this.lblIndex,
																				  this.lblDelimiter,
																				  this.txtboxDelmtr});
			this.pnlOpt3.Location = new System.Drawing.Point(0, 208);
			this.pnlOpt3.Name = "pnlOpt3";
			this.pnlOpt3.Size = new System.Drawing.Size(320, 96);
			this.pnlOpt3.TabIndex = 91;
			this.pnlOpt3.Visible = false;
			// 
			// cboxUsingRegex
			// 
			this.cboxUsingRegex.Location = new System.Drawing.Point(0, 72);
			this.cboxUsingRegex.Name = "cboxUsingRegex";
			this.cboxUsingRegex.Size = new System.Drawing.Size(312, 20);
			this.cboxUsingRegex.TabIndex = 79;
			this.cboxUsingRegex.Text = "Using Regular Expression in Separator";
			// 
			// txtboxIndex
			// 
			this.txtboxIndex.Location = new System.Drawing.Point(144, 24);
			this.txtboxIndex.Name = "txtboxIndex";
			this.txtboxIndex.Size = new System.Drawing.Size(168, 20);
			this.txtboxIndex.TabIndex = 9;
			this.txtboxIndex.Text = "";
			this.txtboxIndex.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtboxIndex_KeyPress);
			// 
			// lblIndex
			// 
			this.lblIndex.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblIndex.Location = new System.Drawing.Point(0, 24);
			this.lblIndex.Name = "lblIndex";
			this.lblIndex.Size = new System.Drawing.Size(136, 23);
			this.lblIndex.TabIndex = 51;
			this.lblIndex.Text = "Index";
			// 
			// lblDelimiter
			// 
			this.lblDelimiter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblDelimiter.Location = new System.Drawing.Point(0, 0);
			this.lblDelimiter.Name = "lblDelimiter";
			this.lblDelimiter.Size = new System.Drawing.Size(136, 23);
			this.lblDelimiter.TabIndex = 49;
			this.lblDelimiter.Text = "Delimiter";
			// 
			// txtboxDelmtr
			// 
			this.txtboxDelmtr.Location = new System.Drawing.Point(144, 0);
			this.txtboxDelmtr.Name = "txtboxDelmtr";
			this.txtboxDelmtr.Size = new System.Drawing.Size(168, 20);
			this.txtboxDelmtr.TabIndex = 8;
			this.txtboxDelmtr.Tag = "Insertable";
			this.txtboxDelmtr.Text = "";
			// 
			// pnlOpt0
			// 
			this.pnlOpt0.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.rdbtnChildSeq,
																				  this.rdbtnChildAltrntv});
			this.pnlOpt0.Location = new System.Drawing.Point(0, 24);
			this.pnlOpt0.Name = "pnlOpt0";
			this.pnlOpt0.Size = new System.Drawing.Size(320, 56);
			this.pnlOpt0.TabIndex = 94;
			// 
			// rdbtnChildSeq
			// 
			this.rdbtnChildSeq.Checked = true;
			this.rdbtnChildSeq.Location = new System.Drawing.Point(0, 0);
			this.rdbtnChildSeq.Name = "rdbtnChildSeq";
			this.rdbtnChildSeq.Size = new System.Drawing.Size(312, 24);
			this.rdbtnChildSeq.TabIndex = 1;
			this.rdbtnChildSeq.TabStop = true;
			this.rdbtnChildSeq.Text = "Child Nodes are S&equential";
			// 
			// rdbtnChildAltrntv
			// 
			this.rdbtnChildAltrntv.Location = new System.Drawing.Point(0, 24);
			this.rdbtnChildAltrntv.Name = "rdbtnChildAltrntv";
			this.rdbtnChildAltrntv.Size = new System.Drawing.Size(312, 24);
			this.rdbtnChildAltrntv.TabIndex = 2;
			this.rdbtnChildAltrntv.Text = "Child Nodes are Al&ternative";
			// 
			// SegmentGroupAttributes
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnlOpt0,
																		  this.lblLocation,
																		  this.pnlOpt4,
																		  this.combOptions,
																		  this.pnlOpt1,
																		  this.pnlOpt2,
																		  this.pnlOpt3});
			this.Name = "SegmentGroupAttributes";
			this.Size = new System.Drawing.Size(440, 488);
			this.pnlOpt4.ResumeLayout(false);
			this.pnlOpt1.ResumeLayout(false);
			this.pnlOpt2.ResumeLayout(false);
			this.pnlOpt3.ResumeLayout(false);
			this.pnlOpt0.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Maps m_LocOpt to its combOptions index. The order 0 BOTTOMUP, 1 KEYWORD, 2 POSITION, 3
		/// DELIMITER, 4 MANUAL must match combOptions_SelectedIndexChanged and the item order in
		/// Localize. Setting SelectedIndex raises that handler, which shows the panel and writes
		/// the same value back to m_LocOpt.
		/// </summary>
		private void OnLocationOptionChanged()
		{
			switch(m_LocOpt)
			{
				case LocatingOptions.NONE:
					// Index -1 reaches the handler's default branch, which hides nothing, so
					// Initial is called here to hide panels 1 to 4.
					combOptions.SelectedIndex = -1;
					Initial();
					break;
				case LocatingOptions.BOTTOMUP:
					combOptions.SelectedIndex = 0;
					break;
				case LocatingOptions.KEYWORD:
					combOptions.SelectedIndex = 1;
					break;
				case LocatingOptions.POSITION:
					combOptions.SelectedIndex = 2;
					break;
				case LocatingOptions.DELIMITER:
					combOptions.SelectedIndex = 3;
					break;
				case LocatingOptions.MANUAL:	
					combOptions.SelectedIndex = 4;
					break;
				default:break;
			}
		}

		/// <summary>
		/// Each case moves its panel to y=25, just under combOptions, so the shown panel takes the
		/// same slot whatever its designer position (80, 208, 312 or 392). It then hides the other
		/// four and records the mode in m_LocOpt. Index -1 changes nothing here.
		/// </summary>
		private void combOptions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch(combOptions.SelectedIndex)
			{
				case 0:
					pnlOpt0.Location = new Point(0, 25);
					pnlOpt0.Visible = true;
					pnlOpt1.Visible = false;
					pnlOpt2.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt4.Visible = false;
					m_LocOpt = LocatingOptions.BOTTOMUP;
					break;
				case 1:
					pnlOpt1.Location = new Point(0, 25);
					pnlOpt1.Visible = true;
					pnlOpt0.Visible = false;
					pnlOpt2.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt4.Visible = false;
					m_LocOpt = LocatingOptions.KEYWORD;
					break;
				case 2:
					pnlOpt2.Location = new Point(0, 25);
					pnlOpt2.Visible = true;
					pnlOpt1.Visible = false;
					pnlOpt0.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt4.Visible = false;
					m_LocOpt = LocatingOptions.POSITION;
					break;
				case 3:
					pnlOpt3.Location = new Point(0, 25);
					pnlOpt3.Visible = true;
					pnlOpt1.Visible = false;
					pnlOpt2.Visible = false;
					pnlOpt0.Visible = false;
					pnlOpt4.Visible = false;
					m_LocOpt = LocatingOptions.DELIMITER;
					break;
				case 4:
					pnlOpt4.Location = new Point(0, 25);
					pnlOpt4.Visible = true;
					pnlOpt1.Visible = false;
					pnlOpt2.Visible = false;
					pnlOpt0.Visible = false;
					pnlOpt3.Visible = false;
					m_LocOpt = LocatingOptions.MANUAL;
					break;
				default:break;
			}
		}

		/// <summary>
		/// Filters keystrokes so the text stays an int or two ints around one comma. The candidate
		/// text is built as it would look after the key replaces the current selection: with "12"
		/// and the caret after "1", typing 5 gives "152".
		/// </summary>
		private void txtboxLen_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Backspace sends ASCII 8
			if (e.KeyChar == (char)8)
				return;
			// Only one comma is allowable.
			if (e.KeyChar == ',')
			{
				// A comma passes without further checks as long as the text holds none yet, so
				// ",", "5," and ",5" can all be typed.
				if (txtboxLen.Text.IndexOf(",") >= 0)
					e.Handled = true;
				return;
			}
			// Only a number is allowed.
			try
			{
				// Any other non-digit, such as a letter or a minus sign, is refused.
				if (!char.IsDigit(e.KeyChar))
				{
					e.Handled = true;
				}
				else
				{
					string strTemp = txtboxLen.Text.Substring(0, txtboxLen.SelectionStart) + e.KeyChar.ToString() + txtboxLen.Text.Substring((txtboxLen.SelectionStart + txtboxLen.SelectionLength));
					int iIndex = strTemp.IndexOf(",");
					if (iIndex == -1)
					{
						// int.Parse is used only for its exception. A value past int.MaxValue,
						// such as 2147483648, throws, and the catch drops the key.
						int.Parse(strTemp);
					}
					else
					{
						// Each side of the comma must be empty, as in ",5" and "5,", or parse as an
						// int on its own. A parse failure lands in the catch and drops the key.
						if (iIndex > 0) int.Parse(strTemp.Substring(0, iIndex));
						if (iIndex < strTemp.Length - 1) int.Parse(strTemp.Substring(iIndex + 1));
					}
				}
			}
			catch
			{
				// Setting Handled keeps the character out of the text box.
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same filter as txtboxLen_KeyPress without the comma branch, so the text stays a single
		/// non-negative int.
		/// </summary>
		private void txtboxIndex_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Backspace sends ASCII 8
			if (e.KeyChar == (char)8)
				return;
			// Only a number is allowed.
			try
			{
				if (!char.IsDigit(e.KeyChar))
				{
					e.Handled = true;
				}
				else
				{
					string strTemp = txtboxIndex.Text.Substring(0, txtboxIndex.SelectionStart) + e.KeyChar.ToString() + txtboxIndex.Text.Substring((txtboxIndex.SelectionStart + txtboxIndex.SelectionLength));
					int.Parse(strTemp);
				}
			}
			catch
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same digit-only filter as txtboxIndex_KeyPress, applied to the POSITION start box.
		/// </summary>
		private void txtboxPos_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Backspace sends ASCII 8
			if (e.KeyChar == (char)8)
				return;
			// Only a number is allowed.
			try
			{
				if (!char.IsDigit(e.KeyChar))
				{
					e.Handled = true;
				}
				else
				{
					string strTemp = txtboxPos.Text.Substring(0, txtboxPos.SelectionStart) + e.KeyChar.ToString() + txtboxPos.Text.Substring((txtboxPos.SelectionStart + txtboxPos.SelectionLength));
					int.Parse(strTemp);
				}
			}
			catch
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Mirrors txtboxLen_KeyPress for the POSITION length box and accepts the same one-comma
		/// range forms.
		/// </summary>
		private void txtboxLenFromPos_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Backspace sends ASCII 8
			if (e.KeyChar == (char)8)
				return;
			// Only one comma is allowable.
			if (e.KeyChar == ',')
			{
				if (txtboxLenFromPos.Text.IndexOf(",") >= 0)
					e.Handled = true;
				return;
			}
			// Only a number is allowed.
			try
			{
				if (!char.IsDigit(e.KeyChar))
				{
					e.Handled = true;
				}
				else
				{
					string strTemp = txtboxLenFromPos.Text.Substring(0, txtboxLenFromPos.SelectionStart) + e.KeyChar.ToString() + txtboxLenFromPos.Text.Substring((txtboxLenFromPos.SelectionStart + txtboxLenFromPos.SelectionLength));
					int iIndex = strTemp.IndexOf(",");
					if (iIndex == -1)
					{
						int.Parse(strTemp);
					}
					else
					{
						if (iIndex > 0) int.Parse(strTemp.Substring(0, iIndex));
						if (iIndex < strTemp.Length - 1) int.Parse(strTemp.Substring(iIndex + 1));
					}
				}
			}
			catch
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Parses txtboxLen into min and max, with -1 meaning unset. "" gives -1,-1; "5" gives 5,5;
		/// ",7" gives 0,7; "," gives 0,int.MaxValue; "3," gives 3,-1; and "9,4" is swapped to 4,9.
		/// Returns true when either result differs from the values passed in, which lets SaveData
		/// fold it into its change flag.
		/// </summary>
		private bool GetLengthWhenKeyword(ref int min, ref int max)
		{
			// The incoming values are kept only for the final comparison.
			int minTmp = min;
			int maxTmp = max;

			if (txtboxLen.Text.Length < 1)
			{
				min = -1;
				max = -1;
			}
			else
			{
				int iIndex = txtboxLen.Text.IndexOf(",");
				if (iIndex == -1)
				{
					min = int.Parse(txtboxLen.Text);
					max = min;
				}
				else if (iIndex == 0)
				{
					if (txtboxLen.Text.Length > 1)
					{
						min = 0;
						max = int.Parse(txtboxLen.Text.Substring(1));
					}
					else
					{
						min = 0;
						max = int.MaxValue;
					}
				}
				else if (iIndex == (txtboxLen.Text.Length - 1))
				{
					min = int.Parse(txtboxLen.Text.Substring(0, txtboxLen.Text.Length - 1));
					max = -1;
				}
				else
				{
					min = int.Parse(txtboxLen.Text.Substring(0, iIndex));
					max = int.Parse(txtboxLen.Text.Substring(iIndex + 1));
					if (min > max)
					{
						int toSwap = max;
						max = min;
						min = toSwap;
					}
				}
			}

			if (minTmp != min || maxTmp != max)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Inverse of GetLengthWhenKeyword, writing the range back into txtboxLen. Not every form
		/// comes back as typed: "," reads as 0,int.MaxValue and is written back as "0,2147483647",
		/// and ",7" comes back as "0,7".
		/// </summary>
		private void SetLengthWhenKeyword(int min, int max)
		{
			if (min == -1)
			{
				txtboxLen.Text = "";
			}
			else if (max == -1)
			{
				txtboxLen.Text = min.ToString() + ",";
			}
			else if (min == max)
			{
				txtboxLen.Text = min.ToString();
			}
			else
			{
				txtboxLen.Text = min.ToString() + "," + max.ToString();
			}
		}

		/// <summary>
		/// Same parsing and change test as GetLengthWhenKeyword, applied to txtboxLenFromPos for
		/// the POSITION mode.
		/// </summary>
		private bool GetLengthWhenPosition(ref int min, ref int max)
		{
			int minTmp = min;
			int maxTmp = max;

			if (txtboxLenFromPos.Text.Length < 1)
			{
				min = -1;
				max = -1;
			}
			else
			{
				int iIndex = txtboxLenFromPos.Text.IndexOf(",");
				if (iIndex == -1)
				{
					min = int.Parse(txtboxLenFromPos.Text);
					max = min;
				}
				else if (iIndex == 0)
				{
					if (txtboxLenFromPos.Text.Length > 1)
					{
						min = 0;
						max = int.Parse(txtboxLenFromPos.Text.Substring(1));
					}
					else
					{
						min = 0;
						max = int.MaxValue;
					}
				}
				else if (iIndex == (txtboxLenFromPos.Text.Length - 1))
				{
					min = int.Parse(txtboxLenFromPos.Text.Substring(0, txtboxLenFromPos.Text.Length - 1));
					max = -1;
				}
				else
				{
					min = int.Parse(txtboxLenFromPos.Text.Substring(0, iIndex));
					max = int.Parse(txtboxLenFromPos.Text.Substring(iIndex + 1));
					if (min > max)
					{
						int toSwap = max;
						max = min;
						min = toSwap;
					}
				}
			}

			if (minTmp != min || maxTmp != max)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Inverse of GetLengthWhenPosition, with the same text forms as SetLengthWhenKeyword.
		/// </summary>
		private void SetLengthWhenPosition(int min, int max)
		{
			if (min == -1)
			{
				txtboxLenFromPos.Text = "";
			}
			else if (max == -1)
			{
				txtboxLenFromPos.Text = min.ToString() + ",";
			}
			else if (min == max)
			{
				txtboxLenFromPos.Text = min.ToString();
			}
			else
			{
				txtboxLenFromPos.Text = min.ToString() + "," + max.ToString();
			}
		}

		/// <summary>
		/// Writes the controls into fld according to m_LocOpt and returns true when a compared
		/// field or the locating option differs. Only the active mode's fields are compared. Fields
		/// of the other modes are overwritten with "" or -1 without affecting the result.
		/// </summary>
		public bool SaveData(ref SegmentGroup fld)
		{
			bool bChanged = false;
			switch(m_LocOpt)
			{
				case LocatingOptions.BOTTOMUP:
					if (fld.ChildrenAlternative != ChildrenAlternative)
					{
						bChanged = true;
						fld.ChildrenAlternative = ChildrenAlternative;
					}
					if (fld.ChildrenSequential != ChildrenSequential)
					{
						bChanged = true;
						fld.ChildrenSequential = ChildrenSequential;
					}
					// Besides the shared fields, BOTTOMUP also resets MaxLengthWhenKeyword and
					// MaxLengthWhenPosition.
					fld.StartingKeyword = "";
					fld.EndingKeyword = "";
					fld.LengthWhenKeyword = -1;
					fld.MaxLengthWhenKeyword = -1;
					fld.MaxLengthWhenPosition = -1;
					fld.PrecedingKeyword = "";
					fld.FollowingKeyword = "";
					fld.Position = -1;
					fld.LengthWhenPosition = -1;
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					fld.ManualRegex = "";
					break;
				case LocatingOptions.KEYWORD:
					if (fld.StartingKeyword != StartingKeyword)
					{
						fld.StartingKeyword = StartingKeyword;
						bChanged = true;
					}
					if (fld.EndingKeyword != EndingKeyword)
					{
						fld.EndingKeyword = EndingKeyword;
						bChanged = true;
					}
					if (fld.PrecedingKeyword != PrecedingKeyword)
					{
						fld.PrecedingKeyword = PrecedingKeyword;
						bChanged = true;
					}
					if (fld.FollowingKeyword != FollowingKeyword)
					{
						fld.FollowingKeyword = FollowingKeyword;
						bChanged = true;
					}
					// Seeding with fld's current values makes the return of GetLengthWhenKeyword a
					// change test for both bounds at once.
					int iLengthWhenKeywordMin = fld.LengthWhenKeyword;
					int iLengthWhenKeywordMax = fld.MaxLengthWhenKeyword;
					bChanged |= GetLengthWhenKeyword(ref iLengthWhenKeywordMin, ref iLengthWhenKeywordMax);
					fld.LengthWhenKeyword = iLengthWhenKeywordMin;
					fld.MaxLengthWhenKeyword = iLengthWhenKeywordMax;
					// Each mode except BOTTOMUP sets ChildrenSequential to true when it writes its
					// fields.
					fld.ChildrenSequential = true;
					fld.Position = -1;
					fld.LengthWhenPosition = -1;
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					fld.ManualRegex = "";
					break;
				case LocatingOptions.POSITION:
					if (fld.Position != Position)
					{
						fld.Position = Position;
						bChanged = true;
					}
					int iLengthWhenPositionMin = fld.LengthWhenPosition;
					int iLengthWhenPositionMax = fld.MaxLengthWhenPosition;
					bChanged |= GetLengthWhenPosition(ref iLengthWhenPositionMin, ref iLengthWhenPositionMax);
					fld.LengthWhenPosition = iLengthWhenPositionMin;
					fld.MaxLengthWhenPosition = iLengthWhenPositionMax;
					fld.ChildrenSequential = true;
					fld.StartingKeyword = "";
					fld.EndingKeyword = "";
					fld.LengthWhenKeyword = -1;
					fld.PrecedingKeyword = "";
					fld.FollowingKeyword = "";
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					fld.ManualRegex = "";
					break;
				case LocatingOptions.DELIMITER:
					// The sibling prompt appears only for a node under a non-Root parent with more
					// than one child. It also requires the mode, the regex flag or the delimiter
					// text to differ from fld; a change to SplittingIndex alone never asks.
					bool bShowSlibngDlg = false;
					NormalNode parentTmp = null;
					if (!(fld.Parent is Root))
					{		// If there are siblings, ask whether to apply or not.
						parentTmp = (NormalNode)fld.Parent;
						if (m_LocOpt != fld.LocatingOption || DelimiterIsRegex != fld.DelimiterUsingRegex || Delimiter != fld.Delimiter)
							if (parentTmp.ChildList.Count > 1)
								bShowSlibngDlg = true;
					}

					System.Windows.Forms.DialogResult dlgResult = System.Windows.Forms.DialogResult.None;
					if (bShowSlibngDlg)
					{
						// Localize must have run first, because m_resMngr is only assigned there.
						dlgResult = System.Windows.Forms.MessageBox.Show(this, 
							m_resMngr.GetString("FD_TXT_APPLY_LOCOPT2_SIBLING_140"), "", 
							System.Windows.Forms.MessageBoxButtons.YesNo, 
							System.Windows.Forms.MessageBoxIcon.Question, 
							System.Windows.Forms.MessageBoxDefaultButton.Button1);
					}
								
					// Without a prompt the delimiter settings go to fld alone.
					if (!bShowSlibngDlg)
					{
						if (fld.DelimiterUsingRegex != DelimiterIsRegex)
						{
							fld.DelimiterUsingRegex = DelimiterIsRegex;
							bChanged = true;
						}
						if (fld.Delimiter != Delimiter)
						{
							fld.Delimiter = Delimiter;
							bChanged = true;
						}
						if (fld.SplittingIndex != SplittingIndex)
						{
							fld.SplittingIndex = SplittingIndex;
							bChanged = true;
						}
						// The other options are cleared, as for the siblings below.
						fld.ChildrenSequential = true;
						fld.StartingKeyword = "";
						fld.EndingKeyword = "";
						fld.LengthWhenKeyword = -1;
						fld.PrecedingKeyword = "";
						fld.FollowingKeyword = "";
						fld.Position = -1;
						fld.LengthWhenPosition = -1;
						fld.ManualRegex = "";
					}
					else if (dlgResult == System.Windows.Forms.DialogResult.Yes)
					{	// Apply sibling nodes.
						if (fld.DelimiterUsingRegex != DelimiterIsRegex)
						{
							fld.DelimiterUsingRegex = DelimiterIsRegex;
							bChanged = true;
						}
						if (fld.Delimiter != Delimiter)
						{
							fld.Delimiter = Delimiter;
							bChanged = true;
						}
						if (fld.SplittingIndex != SplittingIndex)
						{
							fld.SplittingIndex = SplittingIndex;
							bChanged = true;
						}

						if (bShowSlibngDlg)
						{
							// The loop covers every entry in the parent's ChildList. Each gets the
							// same delimiter and regex flag, and its keyword, position and manual
							// fields are cleared. A child whose SplittingIndex is 0 or less gets
							// its 1-based position, so the third child with no index gets 3.
							for (int iPos = 0; iPos < parentTmp.ChildList.Count; iPos++)
							{
								NormalNode siblingTmp = (NormalNode)parentTmp.ChildList.GetByIndex(iPos);
								siblingTmp.LocatingOption = LocatingOptions.DELIMITER;
								siblingTmp.DelimiterUsingRegex = DelimiterIsRegex;
								siblingTmp.Delimiter = Delimiter;
								if (siblingTmp.SplittingIndex <= 0)
									siblingTmp.SplittingIndex = iPos + 1;
								if (siblingTmp is SegmentGroup)
									((SegmentGroup)siblingTmp).ChildrenSequential = true;
								siblingTmp.StartingKeyword = "";
								siblingTmp.EndingKeyword = "";
								siblingTmp.LengthWhenKeyword = -1;
								siblingTmp.PrecedingKeyword = "";
								siblingTmp.FollowingKeyword = "";
								siblingTmp.Position = -1;
								siblingTmp.LengthWhenPosition = -1;
								siblingTmp.ManualRegex = "";
							}
						}
					}
					else if (dlgResult == System.Windows.Forms.DialogResult.No)
					{	// Rollback the property "LocatingOption"
						// Setting the property rather than m_LocOpt raises l, so combOptions and
						// the visible panel switch back to fld's stored mode, and the check below
						// finds no option change. fld's other fields are left as they were.
						LocatingOption = fld.LocatingOption;
					}

					break;
				case LocatingOptions.MANUAL:
					if (fld.ManualRegex != ManualRegex)
					{
						fld.ManualRegex = ManualRegex;
						bChanged = true;
					}
					fld.ChildrenSequential = true;
					fld.StartingKeyword = "";
					fld.EndingKeyword = "";
					fld.LengthWhenKeyword = -1;
					fld.PrecedingKeyword = "";
					fld.FollowingKeyword = "";
					fld.Position = -1;
					fld.LengthWhenPosition = -1;
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					break;
				case LocatingOptions.NONE:
				default:
					break;
			}

			// Runs after the switch, so a DELIMITER rollback is already reflected in m_LocOpt.
			if (fld.LocatingOption != m_LocOpt)
			{
				fld.LocatingOption = m_LocOpt;
				bChanged = true;
			}
			return bChanged;
		}

		/// <summary>
		/// Resets the text fields and radio buttons of every mode first, so values from a
		/// previously shown group do not linger in hidden panels. It then fills only the fields of
		/// fld's mode. LocatingOption is set last, so the panel switch happens after the values are
		/// in place.
		/// </summary>
		public void DisplayData(SegmentGroup fld)
		{			
			// Checking rdbtnChildSeq unchecks rdbtnChildAltrntv, since both radio buttons sit in
			// pnlOpt0.
			ChildrenSequential = true;
			StartingKeyword = "";
			EndingKeyword = "";
			LengthWhenKeyword = -1;
			PrecedingKeyword = "";
			FollowingKeyword = "";
			Position = -1;
			LengthWhenPosition = -1;
			Delimiter = "";
			SplittingIndex = -1;
			ManualRegex = "";
			switch(fld.LocatingOption)
			{
				case LocatingOptions.BOTTOMUP:
					ChildrenSequential = fld.ChildrenSequential;
					ChildrenAlternative = fld.ChildrenAlternative;
					break;
				case LocatingOptions.KEYWORD:
					StartingKeyword = fld.StartingKeyword;
					EndingKeyword = fld.EndingKeyword;
					PrecedingKeyword = fld.PrecedingKeyword;
					FollowingKeyword = fld.FollowingKeyword;
					// The range is shown in its compact text form, such as "3," for a minimum with
					// no maximum.
					SetLengthWhenKeyword(fld.LengthWhenKeyword, fld.MaxLengthWhenKeyword);
					break;
				case LocatingOptions.POSITION:
					Position = fld.Position;
					SetLengthWhenPosition(fld.LengthWhenPosition, fld.MaxLengthWhenPosition);
					break;
				case LocatingOptions.DELIMITER:
					Delimiter = fld.Delimiter;
					DelimiterIsRegex = fld.DelimiterUsingRegex;
					SplittingIndex = fld.SplittingIndex;
					break;
				case LocatingOptions.MANUAL:
					ManualRegex = fld.ManualRegex;
					break;
				case LocatingOptions.NONE:
				default:
					break;
			}

			LocatingOption = fld.LocatingOption;
		}

		/// <summary>
		/// Stores rm for SaveData's sibling prompt and replaces the captions of the labels, combo
		/// items and option controls. The combo items are replaced by index, so their order must
		/// stay 0 BOTTOMUP through 4 MANUAL to keep matching both switch statements.
		/// </summary>
		public void Localize(System.Resources.ResourceManager rm)
		{
			m_resMngr = rm;
			lblLocation.Text = rm.GetString("FD_TXT_LOCATE_PROMPT_23");
			combOptions.Items[0] = rm.GetString("FD_TXT_LOCATE_OPT1_23");
			combOptions.Items[1] = rm.GetString("FD_TXT_LOCATE_OPT2_23");
			combOptions.Items[2] = rm.GetString("FD_TXT_LOCATE_OPT3_23");
			combOptions.Items[3] = rm.GetString("FD_TXT_LOCATE_OPT4_23");
			combOptions.Items[4] = rm.GetString("FD_TXT_LOCATE_OPT5_23");

			// 1. BOTTOMUP options
			rdbtnChildAltrntv.Text = rm.GetString("FD_TXT_LOC_OPT1_RADIOBTN1_40");
			rdbtnChildSeq.Text = rm.GetString("FD_TXT_LOC_OPT1_RADIOBTN2_40");

			// 2. KEYWORD options
			lblStartString.Text = rm.GetString("FD_TXT_LOC_OPT2_START_STRING_23");
			lblEndString.Text = rm.GetString("FD_TXT_LOC_OPT2_END_STRING_23");
			lblStringLen.Text = rm.GetString("FD_TXT_LOC_OPT2_STR_LENGTH_23");
			lblPrevStr.Text = rm.GetString("FD_TXT_LOC_OPT2_PREV_STRING_23");
			lblNextStr.Text = rm.GetString("FD_TXT_LOC_OPT2_NEXT_STRING_23");

			// 3. POSITION options
			lblPosition.Text = rm.GetString("FD_TXT_LOC_OPT3_POSITION_23");
			lblLength.Text = rm.GetString("FD_TXT_LOC_OPT3_LENGTH_23");

			// 4. DELIMITER options
			lblDelimiter.Text = rm.GetString("FD_TXT_LOC_OPT4_DELIMITER_23");
			// lblDelimiter.Text is set first because its new caption is substituted for %s in the
			// check box text.
			cboxUsingRegex.Text = rm.GetString("FD_TXT_USING_REGEX_IN_SPLIT_45").Replace("%s", lblDelimiter.Text);
			lblIndex.Text = rm.GetString("FD_TXT_LOC_OPT4_INDEX_23");

			// 5. MANUAL options
			lblRegex.Text = rm.GetString("FD_TXT_LOCATE_OPT5_23");
		}

		/// <summary>
		/// Validates what the controls currently hold for the selected mode and returns the first
		/// problem found, or SUCCESS. nd is used only to inspect its children or its parent.
		/// </summary>
		public RegexError CheckRegexIntegrity(Node nd)
		{
			RegexError error = RegexError.SUCCESS;

			switch(LocatingOption)
			{
				case LocatingOptions.NONE:
					error = RegexError.UNDEFINED_LOCATING_OPTION;
					break;
				case LocatingOptions.BOTTOMUP:
					// If the children nodes of this node have the locating option "Delimiter" or "Position", error must be occur.
					for(int iPos = 0; iPos < nd.ChildList.Count; iPos++)
					{
						NormalNode childTmp = (NormalNode)nd.ChildList.GetByIndex(iPos);
						if (childTmp.LocatingOption == LocatingOptions.DELIMITER || childTmp.LocatingOption == LocatingOptions.POSITION)
						{
							error = RegexError.INVALID_SUBNODE_LOCATING_OPTION;
							break;
						}
					}
					break;

				case LocatingOptions.KEYWORD:
					int iMin = 0;
					int iMax = 0;
					// A minimum of -1 means no length was given, and the check below is then
					// skipped; the change flag returned is not needed here.
					GetLengthWhenKeyword(ref iMin, ref iMax); // Checking the validity of the property "LengthWhenKeyword" and "MaxLengthWhenKeyword"
					// The minimum must leave room for both delimiting keywords. With "AB" and "C"
					// as keywords, a length of 2 fails because 2 < 3, while 3 passes.
					if (iMin != -1 && iMin < (StartingKeyword.Length + EndingKeyword.Length))
					{
						error = RegexError.INVALID_LENGTH;
						break;
					}
				
					// Matches a lone backslash that has no backslash before it and no r, n, t or
					// backslash after it. Typed text "a\n" and "a\\b" passes, while "a\x" is
					// rejected.
					Regex regExTmp = new Regex(@"(?<!\\)\\(?![rnt\\])");
					if (regExTmp.Matches(StartingKeyword).Count > 0)
					{
						error = RegexError.INVALID_CHARACTER;
						break;
					}
					if (regExTmp.Matches(EndingKeyword).Count > 0)
					{
						error = RegexError.INVALID_CHARACTER;
						break;
					}
					if (regExTmp.Matches(PrecedingKeyword).Count > 0)
					{
						error = RegexError.INVALID_CHARACTER;
						break;
					}
					if (regExTmp.Matches(FollowingKeyword).Count > 0)
					{
						error = RegexError.INVALID_CHARACTER;
						break;
					}
					break;
				case LocatingOptions.POSITION:
					// An empty box reads as -1, so both an empty and a zero position fail.
					if (Position <= 0)
					{
						error = RegexError.INVALID_POSITION;
						break;
					}
					if (!(nd.Parent is Root))
					{
						// Counterpart of the BOTTOMUP check on children: a POSITION node may not
						// sit under a BOTTOMUP parent.
						if (((NormalNode)nd.Parent).LocatingOption == LocatingOptions.BOTTOMUP)
						{
							error = RegexError.PARENT_LOCATING_OPTION_DISALLOW;
							break;
						}						
					}
					break;
				case LocatingOptions.DELIMITER:
					if (!(nd.Parent is Root))
					{
						if (((NormalNode)nd.Parent).LocatingOption == LocatingOptions.BOTTOMUP)
						{
							error = RegexError.PARENT_LOCATING_OPTION_DISALLOW;
							break;
						}						
					}

					Regex regExTmp2 = null;
					// With the box ticked, the delimiter must compile as a .NET regular
					// expression. Otherwise it is literal text held to the same backslash rule as
					// the keywords.
					if (cboxUsingRegex.Checked)
					{
						try
						{
							regExTmp2 = new Regex(txtboxDelmtr.Text);
						}
						catch
						{
							error = RegexError.PARSING_ERROR;
						}
					}
					else
					{
						regExTmp2 = new Regex(@"(?<!\\)\\(?![rnt\\])");
						if (regExTmp2.Matches(Delimiter).Count > 0)
						{
							error = RegexError.INVALID_CHARACTER;
							break;
						}
					}
					break;
				case LocatingOptions.MANUAL:
					try
					{
						// The Regex is built only to see whether the pattern parses; an exception
						// becomes PARSING_ERROR.
						new Regex(txtboxRegex.Text);
					}
					catch
					{
						error = RegexError.PARSING_ERROR;
					}
					break;
				default:
					break;
			}

			return error;
		}
	
		#region Data members
		/// <summary>
		/// Setting this raises l, which selects the matching combOptions entry.
		/// combOptions_SelectedIndexChanged then shows the panel and writes m_LocOpt again.
		/// </summary>
		public LocatingOptions LocatingOption
		{
			get
			{
				return m_LocOpt;
			}
			set
			{
				m_LocOpt = value;
				if (l != null)
					l();
			}
		}

		public bool ChildrenAlternative
		{
			get{ return rdbtnChildAltrntv.Checked;}
			set{ rdbtnChildAltrntv.Checked = value;}
		}

		public bool ChildrenSequential
		{
			get{ return rdbtnChildSeq.Checked;}
			set{ rdbtnChildSeq.Checked = value;}
		}

		public string StartingKeyword
		{
			get{ return txtboxStartKW.Text;}
			set{ txtboxStartKW.Text = value;}
		}

		public string EndingKeyword
		{
			get{ return txtboxEndKW.Text;}
			set{ txtboxEndKW.Text = value;}
		}

		/// <summary>
		/// Reads and writes txtboxLen as a single number, with -1 for an empty box. Range text goes
		/// through GetLengthWhenKeyword and SetLengthWhenKeyword instead.
		/// </summary>
		public int LengthWhenKeyword
		{
			get
			{
				if (txtboxLen.Text.Length < 1)
					return -1;
				return int.Parse(txtboxLen.Text);
			}
			set
			{
				if (value == -1)
					txtboxLen.Text = "";
				else
				{
					txtboxLen.Text = value.ToString();
				}
			}
		}

		public string PrecedingKeyword
		{
			get{ return txtboxPrefix.Text;}
			set{ txtboxPrefix.Text = value;}
		}

		public string FollowingKeyword
		{
			get{ return txtboxPostfix.Text;}
			set{ txtboxPostfix.Text = value;}
		}

		/// <summary>
		/// -1 stands for an empty box in both directions, so -1 is never shown as text.
		/// </summary>
		public int Position
		{
			get
			{
				if (txtboxPos.Text.Length < 1)
					return -1;
				return int.Parse(txtboxPos.Text);
			}
			set
			{
				if (value == -1)
					txtboxPos.Text = "";
				else
				{
					txtboxPos.Text = value.ToString();
				}
			}
		}

		/// <summary>
		/// Same single-number, -1-for-empty view of txtboxLenFromPos; ranges go through
		/// GetLengthWhenPosition and SetLengthWhenPosition.
		/// </summary>
		public int LengthWhenPosition
		{
			get
			{
				if (txtboxLenFromPos.Text.Length < 1)
					return -1;
				return int.Parse(txtboxLenFromPos.Text);
			}
			set
			{
				if (value == -1)
					txtboxLenFromPos.Text = "";
				else
				{
					txtboxLenFromPos.Text = value.ToString();
				}
			}
		}

		private bool DelimiterIsRegex
		{
			// Whether delimiter uses regular expression or not.
			get{ return cboxUsingRegex.Checked;}
			set{ cboxUsingRegex.Checked = value;}
		}
		
		public string Delimiter
		{
			get{ return txtboxDelmtr.Text;}
			set{ txtboxDelmtr.Text = value;}
		}

		/// <summary>
		/// Uses the same -1-for-empty convention, and txtboxIndex_KeyPress keeps the text a
		/// non-negative int.
		/// </summary>
		public int SplittingIndex
		{
			get
			{
				if (txtboxIndex.Text.Length < 1)
					return -1;
				return int.Parse(txtboxIndex.Text);
			}
			set
			{
				if (value == -1)
					txtboxIndex.Text = "";
				else
				{
					txtboxIndex.Text = value.ToString();
				}
			}
		}

		public string ManualRegex
		{
			get{ return txtboxRegex.Text;}
			set{ txtboxRegex.Text = value;}
		}

		#endregion
	}
}
