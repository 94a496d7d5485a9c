/*
 * Edits how a normal segment is located, through one of four panels: string keywords, position,
 * delimiter or regular expression. The combo box shows the matching panel and records the choice
 * in m_locationOption. DisplayData fills the boxes from a NormalSegment and then sets
 * LocatingOption, whose setter raises a private event that moves the combo box, which in turn
 * shows the panel. SaveData writes the active option's boxes back, clears the fields of the other
 * options and reports whether anything changed. Localize must run before a delimiter save that
 * prompts about siblings, because it supplies the resource manager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace FormatDefinition.UserControls {
	/// <summary>
	/// NormalSegmentAttributes¿¡ ´ëÇÑ ¿ä¾àÀÔ´Ï´Ù.
	/// </summary>
	public class NormalSegmentAttributes : System.Windows.Forms.UserControl{
		private System.Windows.Forms.Panel pnlOpt4;
		private System.Windows.Forms.Panel pnlOpt2;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.Panel pnlOpt3;
		private System.Windows.Forms.Panel pnlOpt1;
		private System.Windows.Forms.ComboBox combOptions;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.TextBox txtboxRegex;
		private System.Windows.Forms.TextBox txtboxPosTillPostfix;
		private System.Windows.Forms.TextBox txtboxLenFromPos;
		private System.Windows.Forms.TextBox txtboxPos;
		private System.Windows.Forms.TextBox txtboxIndex;
		private System.Windows.Forms.TextBox txtboxDelmtr;
		private System.Windows.Forms.TextBox txtboxLen;
		private System.Windows.Forms.TextBox txtboxStartKW;
		private System.Windows.Forms.TextBox txtboxEndKW;
		/// <summary>
		/// The active locating option, written by the combo handler and the LocatingOption setter
		/// and read by SaveData and CheckRegexIntegrity.
		/// </summary>
		private FormatDefinition.Data.LocatingOptions m_locationOption;
		private System.Windows.Forms.TextBox txtboxPrefix;
		private System.Windows.Forms.TextBox txtboxPostfix;
		private System.Windows.Forms.Label lblStartString;
		private System.Windows.Forms.Label lblEndString;
		private System.Windows.Forms.Label lblRegex;
		private System.Windows.Forms.Label lblLength;
		private System.Windows.Forms.Label lblPosition;
		private System.Windows.Forms.Label lblIndex;
		private System.Windows.Forms.Label lblDelimiter;
		private System.Windows.Forms.Label lblPrevStr;
		private System.Windows.Forms.Label lblNextStr;
		private System.Windows.Forms.Label lblStringLen;
		private System.Windows.Forms.CheckBox cboxUsingRegex;


		/// <summary>
		/// ÇÊ¿äÇÑ µðÀÚÀÌ³Ê º¯¼öÀÔ´Ï´Ù.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// ·ÎÄÉÀÌ¼Ç ¿É¼Ç ÀÌº¥Æ® 
		/// </summary>
		private delegate void LocationOptionChangedHandler();
		/// <summary>
		/// Raised by the LocatingOption setter; the constructor wires OnLocationOptionChanged as
		/// its only subscriber.
		/// </summary>
		private event LocationOptionChangedHandler LocationOptionChanged;

		//Resource manager
		private ResourceManager m_resMngr;


		/// <summary>
		/// InitializeComponent must run first, because Initial and the event handler touch the
		/// panels and combo box that it creates.
		/// </summary>
		public NormalSegmentAttributes() {
			/// Windows Æû µðÀÚÀÌ³Ê Áö¿ø¿¡ ÇÊ¿äÇÔ.
			InitializeComponent();

			// NormalSegment¿¡ ´ëÇØ ¾²±â ÀÛ¾÷
			LocationOptionChanged += new LocationOptionChangedHandler(OnLocationOptionChanged);

			Initial();
		}

		// ÃÊ±âÈ­¸¦ ÇÑ´Ù. ½Ã°¢È­¸é¿¡ µû¸¥ visible propertyÀÇ °ü¸®µµ ÀÌ·ïÁø´Ù. combo boxÀÇ ÂÊ Ä÷³²ÀÇ layoutÀº ¹Ù²î°í ÀÖ´Â »óÅÂÀÌ´Ù
		private void Initial(){
			// The designer leaves pnlOpt1 visible, so all four are hidden here and no panel shows
			// until an option is chosen.
			pnlOpt1.Visible = false;
			pnlOpt2.Visible = false;
			pnlOpt3.Visible = false;
			pnlOpt4.Visible = false;
		}

		private void OnLocationOptionChanged(){
			// Maps the enum onto the combo order String, Position, Delimited, Regular Expression;
			// setting SelectedIndex lets combOptions_SelectedIndexChanged show the panel and store
			// the same option back.
			switch(m_locationOption){
				case FormatDefinition.Data.LocatingOptions.NONE:	//-1
					// Index -1 has no case in the combo handler, so the panels are hidden
					// explicitly by Initial.
					combOptions.SelectedIndex = -1;
					Initial();
 					break;
				case FormatDefinition.Data.LocatingOptions.KEYWORD:	//0
					combOptions.SelectedIndex = 0;
					break;
				case FormatDefinition.Data.LocatingOptions.POSITION:
					combOptions.SelectedIndex = 1;
					break;
				case FormatDefinition.Data.LocatingOptions.DELIMITER:
					combOptions.SelectedIndex = 2;
					break;
				// BOTTOMUP has no combo entry, so the selection and visible panel stay as they
				// were.
				case FormatDefinition.Data.LocatingOptions.BOTTOMUP:
					break;
				case FormatDefinition.Data.LocatingOptions.MANUAL:
					combOptions.SelectedIndex = 3;
					break;
			}
		}

		/// <summary>
		/// »ç¿ëµÈ ¸®¼Ò½º¸¦ Á¤¸®ÇÕ´Ï´Ù.
		/// </summary>
		protected override void Dispose( bool disposing ){
			// components is only non-null when the designer adds non-visual components, so the
			// null check guards the common case.
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// µðÀÚÀÌ³Ê Áö¿ø¿¡ ÇÊ¿äÇÑ ¸Þ¼­µåÀÔ´Ï´Ù. 
		/// ÀÌ ¸Þ¼­µåÀÇ ³»¿ëÀ» ÄÚµå ÆíÁýÀ¸·Î ¼öÁ¤ÇÏÁö ¸¶¼¼¿ä.
		/// </summary>
		private void InitializeComponent() {
			this.pnlOpt4 = new System.Windows.Forms.Panel();
			this.lblRegex = new System.Windows.Forms.Label();
			this.txtboxRegex = new System.Windows.Forms.TextBox();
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
			this.combOptions = new System.Windows.Forms.ComboBox();
			this.lblLocation = new System.Windows.Forms.Label();
			this.pnlOpt4.SuspendLayout();
			this.pnlOpt2.SuspendLayout();
			this.pnlOpt3.SuspendLayout();
			this.pnlOpt1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlOpt4
			// 
			this.pnlOpt4.Controls.Add(this.lblRegex);
			this.pnlOpt4.Controls.Add(this.txtboxRegex);
			this.pnlOpt4.Location = new System.Drawing.Point(0, 392);
			this.pnlOpt4.Name = "pnlOpt4";
			this.pnlOpt4.Size = new System.Drawing.Size(320, 88);
			this.pnlOpt4.TabIndex = 84;
			this.pnlOpt4.Visible = false;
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
			// txtboxRegex
			// 
			this.txtboxRegex.Location = new System.Drawing.Point(144, 0);
			this.txtboxRegex.Multiline = true;
			this.txtboxRegex.Name = "txtboxRegex";
			this.txtboxRegex.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtboxRegex.Size = new System.Drawing.Size(168, 72);
			this.txtboxRegex.TabIndex = 13;
			this.txtboxRegex.Tag = "Insertable";
			this.txtboxRegex.Text = "";
			// 
			// pnlOpt2
			// 
			this.pnlOpt2.Controls.Add(this.txtboxPosTillPostfix);
			this.pnlOpt2.Controls.Add(this.label45);
			this.pnlOpt2.Controls.Add(this.lblLength);
			this.pnlOpt2.Controls.Add(this.txtboxLenFromPos);
			this.pnlOpt2.Controls.Add(this.lblPosition);
			this.pnlOpt2.Controls.Add(this.txtboxPos);
			this.pnlOpt2.Location = new System.Drawing.Point(0, 312);
			this.pnlOpt2.Name = "pnlOpt2";
			this.pnlOpt2.Size = new System.Drawing.Size(320, 72);
			this.pnlOpt2.TabIndex = 86;
			this.pnlOpt2.Visible = false;
			// 
			// txtboxPosTillPostfix
			// 
			this.txtboxPosTillPostfix.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxPosTillPostfix.Location = new System.Drawing.Point(144, 48);
			this.txtboxPosTillPostfix.Name = "txtboxPosTillPostfix";
			this.txtboxPosTillPostfix.Size = new System.Drawing.Size(168, 20);
			this.txtboxPosTillPostfix.TabIndex = 12;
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
			this.txtboxLenFromPos.TabIndex = 11;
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
			this.txtboxPos.TabIndex = 10;
			this.txtboxPos.Text = "";
			this.txtboxPos.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtboxPos_KeyPress);
			// 
			// pnlOpt3
			// 
			this.pnlOpt3.Controls.Add(this.cboxUsingRegex);
			this.pnlOpt3.Controls.Add(this.txtboxIndex);
			this.pnlOpt3.Controls.Add(this.lblIndex);
			this.pnlOpt3.Controls.Add(this.lblDelimiter);
			this.pnlOpt3.Controls.Add(this.txtboxDelmtr);
			this.pnlOpt3.Location = new System.Drawing.Point(0, 160);
			this.pnlOpt3.Name = "pnlOpt3";
			this.pnlOpt3.Size = new System.Drawing.Size(320, 112);
			this.pnlOpt3.TabIndex = 85;
			this.pnlOpt3.Visible = false;
			// 
			// cboxUsingRegex
			// 
			this.cboxUsingRegex.Location = new System.Drawing.Point(0, 72);
			this.cboxUsingRegex.Name = "cboxUsingRegex";
			this.cboxUsingRegex.Size = new System.Drawing.Size(312, 20);
			this.cboxUsingRegex.TabIndex = 78;
			this.cboxUsingRegex.Text = "Using Regular Expression in Separator";
			// 
			// txtboxIndex
			// 
			this.txtboxIndex.Location = new System.Drawing.Point(144, 24);
			this.txtboxIndex.Name = "txtboxIndex";
			this.txtboxIndex.Size = new System.Drawing.Size(168, 20);
			this.txtboxIndex.TabIndex = 7;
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
			this.txtboxDelmtr.TabIndex = 6;
			this.txtboxDelmtr.Tag = "Insertable";
			this.txtboxDelmtr.Text = "";
			// 
			// pnlOpt1
			// 
			this.pnlOpt1.Controls.Add(this.lblStartString);
			this.pnlOpt1.Controls.Add(this.txtboxPrefix);
			this.pnlOpt1.Controls.Add(this.txtboxPostfix);
			this.pnlOpt1.Controls.Add(this.lblPrevStr);
			this.pnlOpt1.Controls.Add(this.lblNextStr);
			this.pnlOpt1.Controls.Add(this.txtboxLen);
			this.pnlOpt1.Controls.Add(this.txtboxStartKW);
			this.pnlOpt1.Controls.Add(this.lblStringLen);
			this.pnlOpt1.Controls.Add(this.lblEndString);
			this.pnlOpt1.Controls.Add(this.txtboxEndKW);
			this.pnlOpt1.Location = new System.Drawing.Point(0, 40);
			this.pnlOpt1.Name = "pnlOpt1";
			this.pnlOpt1.Size = new System.Drawing.Size(320, 120);
			this.pnlOpt1.TabIndex = 83;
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
			this.txtboxPrefix.TabIndex = 4;
			this.txtboxPrefix.Tag = "Insertable";
			this.txtboxPrefix.Text = "";
			// 
			// txtboxPostfix
			// 
			this.txtboxPostfix.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxPostfix.Location = new System.Drawing.Point(144, 96);
			this.txtboxPostfix.Name = "txtboxPostfix";
			this.txtboxPostfix.Size = new System.Drawing.Size(168, 20);
			this.txtboxPostfix.TabIndex = 5;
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
			this.txtboxLen.TabIndex = 3;
			this.txtboxLen.Text = "";
			this.txtboxLen.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtboxLen_KeyPress);
			// 
			// txtboxStartKW
			// 
			this.txtboxStartKW.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxStartKW.Location = new System.Drawing.Point(144, 0);
			this.txtboxStartKW.Name = "txtboxStartKW";
			this.txtboxStartKW.Size = new System.Drawing.Size(168, 20);
			this.txtboxStartKW.TabIndex = 1;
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
			this.txtboxEndKW.TabIndex = 2;
			this.txtboxEndKW.Tag = "Insertable";
			this.txtboxEndKW.Text = "";
			// 
			// combOptions
			// 
			this.combOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.combOptions.ItemHeight = 13;
			this.combOptions.Items.AddRange(new object[] {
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
			// lblLocation
			// 
			this.lblLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLocation.Location = new System.Drawing.Point(0, 0);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(136, 23);
			this.lblLocation.TabIndex = 87;
			this.lblLocation.Text = "Locate by";
			// 
			// NormalSegmentAttributes
			// 
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.pnlOpt4);
			this.Controls.Add(this.pnlOpt2);
			this.Controls.Add(this.pnlOpt3);
			this.Controls.Add(this.pnlOpt1);
			this.Controls.Add(this.combOptions);
			this.Name = "NormalSegmentAttributes";
			this.Size = new System.Drawing.Size(336, 512);
			this.pnlOpt4.ResumeLayout(false);
			this.pnlOpt2.ResumeLayout(false);
			this.pnlOpt3.ResumeLayout(false);
			this.pnlOpt1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Combobox¿¡¼­ ·ÎÄÉÀÌÆÃ ¿É¼ÇÀ» Àç¼³Á¤ÇÒ °æ¿ì
		/// ±âÁ¸ÀÇ ·ÎÄÉÀÌ¼Ç ¿É¼ÇÀÇ ÀúÀå ÆÐ³ÎÀ» »èÁ¦ÇÏ°í 
		/// Àç¼³Á¤µÈ ·ÎÄÉÀÌ¼Ç ¿É¼ÇÀÇ ÀúÀå/º¸¿© ÁÖ±â ÆÐ³ÎÀ» È°¼ºÈ­
		/// </summary>
		private void combOptions_SelectedIndexChanged(object sender, System.EventArgs e){
			// Each case moves its panel to y=25, just under the 21-pixel combo, because the
			// designer stacks the panels at different heights; the other three are hidden so only
			// one panel shows at a time.
			switch(combOptions.SelectedIndex){
				case 0:	// keyword
					pnlOpt1.Location = new System.Drawing.Point(0, 25);
					pnlOpt1.Visible = true;

					pnlOpt2.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt4.Visible = false;

					m_locationOption = FormatDefinition.Data.LocatingOptions.KEYWORD;
					break;
				case 1:	//Position
					pnlOpt2.Location = new System.Drawing.Point(0, 25);
					pnlOpt2.Visible = true;

					pnlOpt1.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt4.Visible = false;

					m_locationOption = FormatDefinition.Data.LocatingOptions.POSITION;
					break;
				case 2:	//Delmimiter
					pnlOpt3.Location = new System.Drawing.Point(0, 25);
					pnlOpt3.Visible = true;

					pnlOpt2.Visible = false;
					pnlOpt1.Visible = false;
					pnlOpt4.Visible = false;

					m_locationOption = FormatDefinition.Data.LocatingOptions.DELIMITER;
					break;
				case 3:
					pnlOpt4.Location = new System.Drawing.Point(0, 25);
					pnlOpt4.Visible = true;

					pnlOpt2.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt1.Visible = false;

					m_locationOption = FormatDefinition.Data.LocatingOptions.MANUAL;
					break;
			}
		}
		#region KeyPress »ç°ÇÀ» Ã³¸®ÇÏ´Â 3.5¡Ü­ ¿Ü¡Ù³Ý¸ Áø¡÷ÀÇ 2ÀÚ¸® ÀÌ»ó Ã³¸®
		/// <summary>
		/// txtboxLen Control¿¡ ÀÔ·Â °¡´ÉÇÑ Å°¸¦ ÀüÃ¼ ¼ýÀÚ·Î¸¸ ÇÑÁ¤.
		/// Max Length¸¦ ÀÔ·Â¹Þ´Â TextboxÀÌ¹Ç·Î ','¸¦ Çã¿ë ÇÏ¸ç (0,5) ÆÄ½Ì °¡´É
		/// ','°¡ Á¤»óÀûÀ¸·Î Çà¼Ó±â ÀÌÀü¿¡ ÀÔ·Â µÇ¾úÀ»¶§ TextboxÀÇ ±æÀÌ ¿¡·¯Ã¼Å© ÇÔ¼ö¸¦ È£Ãâ.
		/// </summary>
		private void txtboxLen_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e){
			// Character 8 is backspace, which is always let through so text can be deleted.
			if(e.KeyChar == 8){
				return;
			}
			else if(e.KeyChar == ','){
				// A second comma is rejected wherever the first one sits.
				if(txtboxLen.Text.IndexOf(",") >= 0){
					e.Handled = true;
				}
				return;
			}
			else if(!char.IsDigit(e.KeyChar)){
				e.Handled = true;
				return;
			}

			try{
				// The text is rebuilt as it would look after the keystroke, replacing any selected
				// text, so the digit is refused if either side of the comma would not fit in an
				// int. A side may be empty, as in "5," or ",5".
				string txt = txtboxLen.Text.Substring(0, txtboxLen.SelectionStart) + e.KeyChar +
					txtboxLen.Text.Substring(txtboxLen.SelectionStart + txtboxLen.SelectionLength);

				int index = txt.IndexOf(",");
				if(index == -1){
					// int.Parse throws on overflow, and the catch then discards the key; typing 8
					// after "214748364" would give 2147483648 and is refused.
					int.Parse(txt);
				}
				else{
					// For "12," with 5 typed at the end, txt is "12,5", index is 2, and both "12"
					// and "5" parse, so the key is kept.
					if(index > 0) int.Parse(txt.Substring(0, index));
					if(index < txt.Length-1) int.Parse(txt.Substring(index+1));
				}
			}
			catch{
				e.Handled = true;
			}
		}

		/// <summary>
		/// txtboxIndex Control¿¡ ÀÔ·Â °¡´ÉÇÑ Å°¸¦ ÀüÃ¼ ¼ýÀÚ·Î¸¸ ÇÑÁ¤
		/// ±æÀÌ°¡ Á¤»óÀûÀ¸·Î Çà¼Ó±â ÀÌÀü¿¡ ÀÔ·Â µÇ¾úÀ»¶§ TextboxÀÇ ±æÀÌ ¿¡·¯Ã¼Å© ÇÔ¼ö¸¦ È£Ãâ.
		/// </summary>
		private void txtboxIndex_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e){
			// Same rules as the length box, but with no comma allowed, so the text is always a
			// single non-negative int.
			if(e.KeyChar == 8){
				return;
			}
			else if(!char.IsDigit(e.KeyChar)){
				e.Handled = true;
				return;
			}

			try{
				string txt = txtboxIndex.Text.Substring(0, txtboxIndex.SelectionStart) + e.KeyChar +
					txtboxIndex.Text.Substring(txtboxIndex.SelectionStart + txtboxIndex.SelectionLength);

				// Parsing the would-be text catches overflow; any exception discards the
				// keystroke.
				int.Parse(txt);
			}
			catch{
				e.Handled = true;
			}
		}

		/// <summary>
		/// txtboxPos Control¿¡ ÀÔ·Â °¡´ÉÇÑ Å°¸¦ ÀüÃ¼ ¼ýÀÚ·Î¸¸ ÇÑÁ¤
		/// ±æÀÌ°¡ Á¤»óÀûÀ¸·Î Çà¼Ó±â ÀÌÀü¿¡ ÀÔ·Â µÇ¾úÀ»¶§ TextboxÀÇ ±æÀÌ ¿¡·¯Ã¼Å© ÇÔ¼ö¸¦ È£Ãâ.
		/// </summary>
		private void txtboxPos_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e){
			// Identical to txtboxIndex_KeyPress but for the position box.
			if(e.KeyChar == 8){
				return;
			}
			else if(!char.IsDigit(e.KeyChar)){
				e.Handled = true;
				return;
			}

			try{
				string txt = txtboxPos.Text.Substring(0, txtboxPos.SelectionStart) + e.KeyChar +
					txtboxPos.Text.Substring(txtboxPos.SelectionStart + txtboxPos.SelectionLength);

				int.Parse(txt);
			}
			catch{
				e.Handled = true;
			}
		}

		/// <summary>
		/// txtboxLenFromPos Control¿¡ ÀÔ·Â °¡´ÉÇÑ Å°¸¦ ÀüÃ¼ ¼ýÀÚ·Î¸¸ ÇÑÁ¤.
		/// Max Length¸¦ ÀÔ·Â¹Þ´Â TextboxÀÌ¹Ç·Î ','¸¦ Çã¿ë ÇÏ¿© (0,5) ÆÄ½Ì °¡´É
		/// ','°¡ Á¤»óÀûÀ¸·Î Çà¼Ó±â ÀÌÀü¿¡ ÀÔ·Â µÇ¾úÀ»¶§ TextboxÀÇ ±æÀÌ ¿¡·¯Ã¼Å© ÇÔ¼ö¸¦ È£Ãâ.
		/// </summary>
		private void txtboxLenFromPos_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e){
			// Same comma rules as txtboxLen_KeyPress, applied to the length box of the position
			// panel.
			if(e.KeyChar == 8){
				return;
			}
			else if(e.KeyChar == ','){
				if(txtboxLenFromPos.Text.IndexOf(",") >= 0){
					e.Handled = true;
				}
				return;
			}
			else if(!char.IsDigit(e.KeyChar)){
				e.Handled = true;
				return;
			}

			try{
				string txt = txtboxLenFromPos.Text.Substring(0, txtboxLenFromPos.SelectionStart) + e.KeyChar +
					txtboxLenFromPos.Text.Substring(txtboxLenFromPos.SelectionStart + txtboxLenFromPos.SelectionLength);

				int index = txt.IndexOf(",");
				if(index == -1){
					int.Parse(txt);
				}
				else{
					if(index > 0) int.Parse(txt.Substring(0, index));
					if(index < txt.Length-1) int.Parse(txt.Substring(index+1));
				}
			}
			catch{
				e.Handled = true;
			}
		}
		#endregion

		/// <summary>
		/// ¹«Á¶°Ç text > 0
		/// [¿¹]
		/// 5,   ¡ä min = 5; max = -1
		/// 5    ¡ä min = 5; max = 5
		/// ,5   ¡ä min = 0; max = 5
		/// 5,2  ¡ä min = 2; max = 5
		/// </summary>
		private bool GetLengthWhenKeyword(ref int min, ref int max){
			// The incoming values are kept so the return value can tell whether the parsed box
			// differs from them.
			int tmpMin = min;
			int tmpMax = max;

			// An empty box means no length limit, stored as -1 for both bounds.
			if(txtboxLen.Text.Length < 1){
				min = max = -1;
			}
			else{
				int index = txtboxLen.Text.IndexOf(",");
				if(index == -1){
					// A single number is an exact length: "5" gives min = max = 5.
					min = max = int.Parse(txtboxLen.Text);
				}
				else{
					// A leading comma means no lower bound: ",5" gives 0 and 5, and "," alone
					// gives 0 and int.MaxValue.
					if(index == 0){
						if(txtboxLen.Text.Length > 1){
							min = 0;
							max = int.Parse(txtboxLen.Text.Substring(1));
						}
						else{
							min = 0;
							max = int.MaxValue;
						}
					}
					else{
						// A trailing comma means no upper bound: "5," gives min 5 and max -1.
						if(index == txtboxLen.Text.Length - 1){
							min = int.Parse(txtboxLen.Text.Substring(0, txtboxLen.Text.Length - 1));
							max = -1;
						}
						else{
							min = int.Parse(txtboxLen.Text.Substring(0, index));
							max = int.Parse(txtboxLen.Text.Substring(index+1));
							// Bounds typed in reverse are swapped, so "5,2" gives min 2 and max 5.
							if(min > max){
								int tmp = max;
								max = min;
								min = tmp;
							}
						}
					}
				}
			}

			// SaveData passes in the stored bounds, so true here means the user edited the length.
			if( (tmpMin!=min)||(tmpMax!=max) ){
				return true;
			}
			else{
				return false;
			}
		}


		/// <summary>
		/// Reverses GetLengthWhenKeyword: (-1, any) gives "", (5, -1) gives "5,", (5, 5) gives "5",
		/// (2, 5) gives "2,5"; (0, int.MaxValue) comes back as "0,2147483647".
		/// </summary>
		private void SetLengthWhenKeyword(int min, int max){
			if(min == -1){
				txtboxLen.Text = "";
				return;
			}
			if(max == -1){
				txtboxLen.Text = min.ToString() + ",";
				return;
			}
			if(min == max){
				txtboxLen.Text = min.ToString();
				return;
			}
			txtboxLen.Text = min.ToString()+ "," + max.ToString();
		}

		/// <summary>
		/// Parses txtboxLenFromPos with the same rules and -1 conventions as GetLengthWhenKeyword.
		/// </summary>
		private bool GetLengthWhenPosition(ref int min, ref int max){
			int oldMin = min;
			int oldMax = max;
			string text = txtboxLenFromPos.Text;

			if(text.Length < 1){
				min = max = -1;
			}
			else{
				int comma = text.IndexOf(",");
				if(comma == -1){
					min = max = int.Parse(text);
				}
				else if(comma == 0){
					min = 0;
					max = (text.Length > 1) ? int.Parse(text.Substring(1)) : int.MaxValue;
				}
				else if(comma == text.Length - 1){
					min = int.Parse(text.Substring(0, comma));
					max = -1;
				}
				else{
					min = int.Parse(text.Substring(0, comma));
					max = int.Parse(text.Substring(comma+1));
					if(min > max){
						int swap = min;
						min = max;
						max = swap;
					}
				}
			}

			return (oldMin != min) || (oldMax != max);
		}

		/// <summary>
		/// Reverses GetLengthWhenPosition with the same text forms as SetLengthWhenKeyword.
		/// </summary>
		private void SetLengthWhenPosition(int min, int max){
			if(min == -1){
				txtboxLenFromPos.Text = "";
			}
			else if(max == -1){
				txtboxLenFromPos.Text = min.ToString() + ",";
			}
			else if(min == max){
				txtboxLenFromPos.Text = min.ToString();
			}
			else{
				txtboxLenFromPos.Text = min.ToString() + "," + max.ToString();
			}
		}

		/// <summary> 
		/// Á¤ÀÇ: ¼³¡ÙÙÌ¡ôì µ¥ÀÌÅ¸ÀÇ º¯°æ«ó Àüé­ÇöÙ¯ ÇÊ¿äÇÑ ºÎºÐ¡ç·Îß÷ ¾÷µ¥ÀÌÆ®
		/// param : ¼³¡ÙÙÌ¡ôì µ¥ÀÌÅ¸
		/// return: true  if Data¿¡ º¯°æÀÌ ÀÖÀ»°æ¿ì
		///         false otherwise
		/// </summary>
		public bool SaveData(ref FormatDefinition.Data.NormalSegment fld){
			// Collects whether any stored field was altered; each branch ORs its own comparisons
			// into it.
			bool changed = false;

			// Branches on the option chosen in the control, not on the option the segment held
			// before.
			switch(m_locationOption){
				case FormatDefinition.Data.LocatingOptions.KEYWORD:
					// ¼¼ÆÃ
					if(fld.StartingKeyword != StartingKeyword){
						fld.StartingKeyword = StartingKeyword;
						changed = true;
					}
					// ¼¼ÆÃ
					if(fld.EndingKeyword != EndingKeyword){
						fld.EndingKeyword = EndingKeyword;
						changed = true;
					}
					// ¼¼ÆÃ
					if(fld.PrecedingKeyword != PrecedingKeyword){
						fld.PrecedingKeyword = PrecedingKeyword;
						changed = true;
					}
					// ¼¼ÆÃ
					if(fld.FollowingKeyword != FollowingKeyword){
						fld.FollowingKeyword = FollowingKeyword;
						changed = true;
					}

					// The stored bounds go in so GetLengthWhenKeyword can report a change; writing
					// them back is harmless when nothing changed.
					int ltemp = fld.LengthWhenKeyword;			//ÀÌÀü·»Áú
					int mtemp = fld.MaxLengthWhenKeyword;		//ÀÌÀü¸Æ½º
					//±æÀÌ  ¹Ù²¸¸é true
					changed |= GetLengthWhenKeyword(ref ltemp, ref mtemp);

					//·»Áú¹Ù²ñ
					fld.LengthWhenKeyword = ltemp;
					fld.MaxLengthWhenKeyword = mtemp;

					// ±âÁ¸ÀÇ Position °ü·Ã ¿É¼ÇÀº invalid·Î setting
					fld.Position = -1;
					fld.LengthWhenPosition = -1;
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					fld.ManualRegex = "";
					fld.MaxLengthWhenPosition = -1;
					break;
				case FormatDefinition.Data.LocatingOptions.POSITION:
					// ¼¼ÆÃ
					if(fld.Position != Position){
						fld.Position = Position;
						changed = true;
					}

					// Same pattern as the keyword length: the stored bounds go in, and the parsed
					// bounds are written back.
					int lo_temp = fld.LengthWhenPosition;		//ÀÌÀü·»Áú
					int max_temp = fld.MaxLengthWhenPosition;	//ÀÌÀü¸Æ½º
							  //±æÀÌ  ¹Ù²¸¸é true
					changed |= GetLengthWhenPosition( ref lo_temp, ref max_temp);

					// ·»Áú¹Ù²ñ
					fld.LengthWhenPosition = lo_temp;
					fld.MaxLengthWhenPosition = max_temp;

					// ±âÁ¸ÀÇ "String ±¸ºÐÀÚ" °ü·Ã ¿É¼ÇÀº invalid·Î setting
					fld.StartingKeyword = "";
					fld.EndingKeyword = "";
					fld.LengthWhenKeyword = -1;
					fld.PrecedingKeyword = "";
					fld.FollowingKeyword = "";

					// ±âÁ¸ÀÇ Delimiter °ü·Ã ¿É¼ÇÀº invalid·Î setting
					// ±âÁ¸ÀÇ Manual Option °ü·Ã ¿É¼ÇÀº invalid·Î setting
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					fld.ManualRegex = "";
					break;
				case FormatDefinition.Data.LocatingOptions.DELIMITER:
					// Sibling syncing is only offered when the segment has a non-Root parent, its
					// delimiter settings or option differ from what is stored, and the parent has
					// more than one child.
					bool siblingAdjust = false;
					FormatDefinition.Data.NormalNode parentNode = null;

					if(!(fld.Parent is FormatDefinition.Data.Root)){
						parentNode = (FormatDefinition.Data.NormalNode)fld.Parent;

						// 1. Delimiter°ü·Ã °ª¡ª ±âÁ¸ÀÇ Locating optionÀÇ Delimiter ¿É¼Ç°ú ´Ù¸¥ °æ¿ì
						if((m_locationOption != fld.LocatingOption) || 
							(DelimiterIsRegex != fld.DelimiterUsingRegex) || 
							(Delimiter != fld.Delimiter)){
							// 2. ÀÌ¹Ì Parent °ü°èÀÓ¡ö, ´Ù¸¥ Á¾¼ºÀ» °¡Áø ÇüÁ¦³ëµå¡ª°¡ Á¸Àç
							if(parentNode.ChildList.Count > 1){
								siblingAdjust = true;
							}
						}
					}

					// Stays None when no prompt is shown; then neither the Yes branch nor the No
					// branch runs.
					DialogResult result = DialogResult.None;
					if(siblingAdjust){
						// 2a. »ç¿ëÀÚ¿¡°Ô ÇüÁ¦³ëµåÀÇ Delimiter Á¤º¸º¯°æ¿©ºÎ ÇÁ·ÒÇÁÆ®
						result = MessageBox.Show(
							this, 
							m_resMngr.GetString("FD_TXT_APPLY_LOCOPT2_SIBLING_140"), "", 
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button1);
					}

					// Without siblings to sync, the delimiter fields are written with the usual
					// per-field change checks.
					if(!siblingAdjust){
						// ¼¼ÆÃ -> 1. -> Node Update count
						if(fld.DelimiterUsingRegex != DelimiterIsRegex){
							fld.DelimiterUsingRegex = DelimiterIsRegex;
							changed = true;
						}
						// ¼¼ÆÃ -> 1. -> Node Update count
						if(fld.Delimiter != Delimiter){
							fld.Delimiter = Delimiter;
							changed = true;
						}
						// ¼¼ÆÃ -> 1. -> Node Update count
						if(fld.SplittingIndex != SplittingIndex){
							fld.SplittingIndex = SplittingIndex;
							changed = true;
						}
					}
					else if(result == DialogResult.Yes){
						// ¼¼ÆÃ -> 2b.
						if(fld.DelimiterUsingRegex != DelimiterIsRegex){
							fld.DelimiterUsingRegex = DelimiterIsRegex;
							changed = true;
						}
						// ¼¼ÆÃ -> 2b.
						if(fld.Delimiter != Delimiter){
							fld.Delimiter = Delimiter;
							changed = true;
						}
						// ¼¼ÆÃ -> 2b.
						if(fld.SplittingIndex != SplittingIndex){
							fld.SplittingIndex = SplittingIndex;
							changed = true;
						}

						// ¼¼ÆÃ -> 2b.¡¤2b.i.1
						if(siblingAdjust){
							// Every child of the parent gets the delimiter option and settings; a
							// SplittingIndex of 0 or less is replaced by its 1-based place, so the
							// third child with -1 gets 3. Edits to siblings do not set changed.
							for(int i=0; i<parentNode.ChildList.Count; i++){
								FormatDefinition.Data.NormalNode brother = 
									(FormatDefinition.Data.NormalNode)parentNode.ChildList.GetByIndex(i);

								// ¼¼ÆÃ -> LocattionOption
								brother.LocatingOption = 
									FormatDefinition.Data.LocatingOptions.DELIMITER;

								// ¼¼ÆÃ -> 2a.
								brother.DelimiterUsingRegex = DelimiterIsRegex;
								// ¼¼ÆÃ -> 2a.
								brother.Delimiter = Delimiter;
								// ¼¼ÆÃ -> 2a.
								if(brother.SplittingIndex <= 0){
									brother.SplittingIndex = i+1;
								}

								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.StartingKeyword = "";
								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.EndingKeyword = "";
								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.LengthWhenKeyword = -1;
								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.PrecedingKeyword = "";
								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.FollowingKeyword = "";
	
								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.Position = -1;
								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.LengthWhenPosition = -1;
	
								// ¼¼ÆÃ -> 2a.¡¤invalid
								brother.ManualRegex = "";
							}
						}
					}
					else if(result == DialogResult.No){
						//2b.i¡¤2b.i.2
						LocatingOption = fld.LocatingOption;
					}
					break;
				case FormatDefinition.Data.LocatingOptions.MANUAL:
					// ¼¼ÆÃ
					if(fld.ManualRegex != ManualRegex){
						fld.ManualRegex = ManualRegex;
						changed = true;
					}

					// ±âÁ¸ÀÇ "String ±¸ºÐÀÚ" °ü·Ã ¿É¼ÇÀº invalid·Î setting
					fld.StartingKeyword = "";
					fld.EndingKeyword = "";
					fld.LengthWhenKeyword = -1;
					fld.MaxLengthWhenKeyword = -1;
					fld.PrecedingKeyword = "";
					fld.FollowingKeyword = "";

					//±âÁ¸ÀÇ Position °ü·Ã ¿É¼ÇÀº invalid·Î setting
					fld.Position = -1;
					fld.LengthWhenPosition = -1;
					fld.MaxLengthWhenPosition = -1;

					// ±âÁ¸ÀÇ Delimiter °ü·Ã ¿É¼ÇÀº invalid·Î setting
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					break;
			}

			// ¼¼ÆÃ
			if(fld.LocatingOption != m_locationOption){
				fld.LocatingOption = m_locationOption;
				changed = true;
			}

			return changed;
		}

		//µðˆí·¹ÀÌ
		public void DisplayData(FormatDefinition.Data.NormalSegment fld){
			//invalidÇÏ°Ôƒñµ­
			StartingKeyword = "";
			// Every box is cleared first so that values from a previously shown segment do not
			// linger in the hidden panels.
			EndingKeyword = "";
			LengthWhenKeyword = -1;
			PrecedingKeyword = "";
			FollowingKeyword = "";
			Position = -1;
			LengthWhenPosition = -1;
			Delimiter = "";
			SplittingIndex = -1;
			ManualRegex ="";

			// Only the fields that belong to the stored option are loaded; the rest stay cleared.
			switch(fld.LocatingOption){
				case FormatDefinition.Data.LocatingOptions.KEYWORD:
					//µðˆí·¹ÀÌ
					StartingKeyword = fld.StartingKeyword;
					EndingKeyword = fld.EndingKeyword;
					PrecedingKeyword = fld.PrecedingKeyword;
					FollowingKeyword = fld.FollowingKeyword;
					SetLengthWhenKeyword(fld.LengthWhenKeyword, fld.MaxLengthWhenKeyword);
					break;
				case FormatDefinition.Data.LocatingOptions.POSITION:
					//µðˆí·¹ÀÌ
					Position = fld.Position;
					SetLengthWhenPosition(fld.LengthWhenPosition, fld.MaxLengthWhenPosition);
					break;
				case FormatDefinition.Data.LocatingOptions.DELIMITER:
					DelimiterIsRegex = fld.DelimiterUsingRegex;
					Delimiter = fld.Delimiter;
					SplittingIndex = fld.SplittingIndex;
					break;
				case FormatDefinition.Data.LocatingOptions.MANUAL:
					ManualRegex = fld.ManualRegex;
					break;
			}
			// Set last: the setter raises the event, which moves the combo box and shows the
			// matching panel.
			LocatingOption = fld.LocatingOption;
		}

		/// <summary>
		/// ÇÁ·ÎÆÛÆ¼ »ç¿ë½Ã ÇÑ±Û/¿µ¾î¸¦ ¼±ÅÃÇß´ÂÁö ¼Íޡ(.rsc ÆÄÀÏÀ» »ç¿ëÇßÀ½)
		/// </summary>
		public void Localize(ResourceManager rm){
			// Kept for SaveData's sibling prompt; until this runs, m_resMngr is null.
			m_resMngr = rm;

			// locating option
			lblLocation.Text = rm.GetString("FD_TXT_LOCATE_PROMPT_23");
			// Items are replaced in place, so combo indices keep mapping to the same options.
			combOptions.Items[0] = rm.GetString("FD_TXT_LOCATE_OPT2_23");
			combOptions.Items[1] = rm.GetString("FD_TXT_LOCATE_OPT3_23");
			combOptions.Items[2] = rm.GetString("FD_TXT_LOCATE_OPT4_23");
			combOptions.Items[3] = rm.GetString("FD_TXT_LOCATE_OPT5_23");

			// LocatingOption == KEYWORD
			lblStartString.Text = rm.GetString("FD_TXT_LOC_OPT2_START_STRING_23");
			lblEndString.Text = rm.GetString("FD_TXT_LOC_OPT2_END_STRING_23");
			lblStringLen.Text = rm.GetString("FD_TXT_LOC_OPT2_STR_LENGTH_23");
			lblPrevStr.Text = rm.GetString("FD_TXT_LOC_OPT2_PREV_STRING_23");
			lblNextStr.Text = rm.GetString("FD_TXT_LOC_OPT2_NEXT_STRING_23");

			// LocatingOption == POSITION
			lblPosition.Text = rm.GetString("FD_TXT_LOC_OPT3_POSITION_23");
			lblLength.Text = rm.GetString("FD_TXT_LOC_OPT3_LENGTH_23");

			// LocatingOption == DELIMITER
			lblDelimiter.Text = rm.GetString("FD_TXT_LOC_OPT4_DELIMITER_23");
			// The "%s" in the checkbox text is replaced with the delimiter label, so lblDelimiter
			// must already be localized.
			cboxUsingRegex.Text = rm.GetString("FD_TXT_USING_REGEX_IN_SPLIT_45").Replace("%s", lblDelimiter.Text);
			lblIndex.Text = rm.GetString("FD_TXT_LOC_OPT4_INDEX_23");

			// LocatingOption == MANUAL
			lblRegex.Text = rm.GetString("FD_TXT_LOCATE_OPT5_23");
		}

		#region Regular expression syntax check
		/// <summary>
		/// Checks the control's current input for the active option and returns the first problem
		/// found, or SUCCESS; nd is used only to inspect its parent's option.
		/// </summary>
		public FormatDefinition.Data.RegexError CheckRegexIntegrity(FormatDefinition.Data.Node nd){
			FormatDefinition.Data.RegexError result = FormatDefinition.Data.RegexError.SUCCESS;
			
			switch (LocatingOption){
				case FormatDefinition.Data.LocatingOptions.NONE:
					result = FormatDefinition.Data.RegexError.UNDEFINED_LOCATING_OPTION;
					break;
				case FormatDefinition.Data.LocatingOptions.KEYWORD:
					int minLength = 0;
					int maxLength = 0;
					// minLength comes back as -1 when the length box is empty, which skips the
					// check below.
					GetLengthWhenKeyword( ref minLength, ref maxLength);

					// The length must hold both keywords: with "AB" and "CD", a minimum of 3 is
					// less than 4 and gives INVALID_LENGTH.
					if( (minLength != -1) && (minLength < this.StartingKeyword.Length + this.EndingKeyword.Length)){
						result = FormatDefinition.Data.RegexError.INVALID_LENGTH;
						break;
					}

					// Matches a backslash that is not itself escaped and is not followed by r, n,
					// t or another backslash; "a\n" passes, "a\x" fails, and "\\d" passes because
					// the backslash is doubled.
					System.Text.RegularExpressions.Regex escapeCharChecker = new System.Text.RegularExpressions.Regex(@"(?<!\\)\\(?![rnt\\])");
					if(escapeCharChecker.Matches(StartingKeyword).Count > 0){
						result = FormatDefinition.Data.RegexError.INVALID_CHARACTER;
					}
					else if(escapeCharChecker.Matches(EndingKeyword).Count > 0){
						result = FormatDefinition.Data.RegexError.INVALID_CHARACTER;
					}
					else if(escapeCharChecker.Matches(PrecedingKeyword).Count > 0){
						result = FormatDefinition.Data.RegexError.INVALID_CHARACTER;
					}
					else if(escapeCharChecker.Matches(FollowingKeyword).Count > 0){
						result = FormatDefinition.Data.RegexError.INVALID_CHARACTER;
					}
					break;
				case FormatDefinition.Data.LocatingOptions.POSITION:
					// Position is -1 when the box is empty, so an empty box also gives
					// INVALID_POSITION.
					if(Position <= 0){
						result = FormatDefinition.Data.RegexError.INVALID_POSITION;
					}
					else if(!(nd.Parent is FormatDefinition.Data.Root)){
						FormatDefinition.Data.NormalNode pNode = (FormatDefinition.Data.NormalNode)nd.Parent;
						if(pNode.LocatingOption == FormatDefinition.Data.LocatingOptions.BOTTOMUP){
							result = FormatDefinition.Data.RegexError.PARENT_LOCATING_OPTION_DISALLOW;
						}
					}
					break;
				case FormatDefinition.Data.LocatingOptions.DELIMITER:
					System.Text.RegularExpressions.Regex targetRegx = null;
					if(!(nd.Parent is FormatDefinition.Data.Root)){
						FormatDefinition.Data.NormalNode pNode = (FormatDefinition.Data.NormalNode)nd.Parent;
						if(pNode.LocatingOption == FormatDefinition.Data.LocatingOptions.BOTTOMUP){
							result = FormatDefinition.Data.RegexError.PARENT_LOCATING_OPTION_DISALLOW;
							break;
						}
					}

					// With the checkbox on, the delimiter text must compile as a regular
					// expression; otherwise it gets the same stray-backslash check as keywords.
					if(this.cboxUsingRegex.Checked){
						try{
							targetRegx = new System.Text.RegularExpressions.Regex(this.txtboxDelmtr.Text);
						}
						catch{
							result = FormatDefinition.Data.RegexError.PARSING_ERROR;
						}
					}
					else{
						targetRegx = new System.Text.RegularExpressions.Regex(@"(?<!\\)\\(?![rnt\\])");
						if(targetRegx.Matches(this.Delimiter).Count > 0){
							result = FormatDefinition.Data.RegexError.INVALID_CHARACTER;
						}
					}
						break;
				case FormatDefinition.Data.LocatingOptions.MANUAL:
					try{
						// The pattern is only compiled to test it; any construction exception
						// becomes PARSING_ERROR.
						new System.Text.RegularExpressions.Regex(this.txtboxRegex.Text);
					}
					catch{
						result = FormatDefinition.Data.RegexError.PARSING_ERROR;
					}
					break;
				}
				
				return result;
		}
		#endregion

		#region Å×½ºÆ® ¿ë ÇÁ·ÎÆÛÆ¼
		/// <summary>
		/// The setter raises LocationOptionChanged on every assignment, even when the value is
		/// unchanged, so the combo box and panels are resynced.
		/// </summary>
		public FormatDefinition.Data.LocatingOptions LocatingOption{
			get{
				return m_locationOption;
			}
			set{
				m_locationOption = value;
				if(LocationOptionChanged != null){
					LocationOptionChanged();
				}
			}
		}

		public string StartingKeyword{
			get{
				return txtboxStartKW.Text;
			}
			set{
				txtboxStartKW.Text = value;
			}
		}

		public string EndingKeyword{
			get{
				return txtboxEndKW.Text;
			}
			set{
				txtboxEndKW.Text = value;
			}
		}

		/// <summary>
		/// The int properties share one convention: an empty box reads as -1, and -1 writes an
		/// empty box.
		/// </summary>
		public int LengthWhenKeyword{
			get{
				if(txtboxLen.Text.Length < 1) return -1;
				return int.Parse(txtboxLen.Text);
			}
			set{
				if(value == -1) txtboxLen.Text = "";
				else txtboxLen.Text = value.ToString();
			}
		}

		public string PrecedingKeyword{
			get{
				return txtboxPrefix.Text;
			}
			set{
				txtboxPrefix.Text = value;
			}
		}

		public string FollowingKeyword{
			get{
				return txtboxPostfix.Text;
			}
			set{
				txtboxPostfix.Text = value;
			}
		}

		public int Position{
			get{
				if(txtboxPos.Text.Length < 1) return -1;
				return int.Parse(txtboxPos.Text);
			}
			set{
				if(value == -1) txtboxPos.Text = "";
				else txtboxPos.Text = value.ToString();
			}
		}

		public int LengthWhenPosition{
			get{
				if(txtboxLenFromPos.Text.Length < 1) return -1;
				return int.Parse(txtboxLenFromPos.Text);
			}
			set{
				if(value == -1) txtboxLenFromPos.Text = "";
				else txtboxLenFromPos.Text = value.ToString();
			}
		}

		/// <summary>
		/// Private because the checkbox state is only read and written inside this control, by
		/// DisplayData, SaveData and the checks.
		/// </summary>
		private bool DelimiterIsRegex{
			get{
				return cboxUsingRegex.Checked;
			}
			set{
				cboxUsingRegex.Checked = value;
			}
		}

		public string Delimiter{
			get{
				return txtboxDelmtr.Text;
			}
			set{
				txtboxDelmtr.Text = value;
			}
		}

		/// <summary>
		/// SplittingIndex follows the same empty-is--1 convention, which the sibling loop in
		/// SaveData treats as unassigned.
		/// </summary>
		public int SplittingIndex{
			get{
				if(txtboxIndex.Text.Length < 1) return -1;
				return int.Parse(txtboxIndex.Text);
			}
			set{
				if(value == -1) txtboxIndex.Text = "";
				else txtboxIndex.Text = value.ToString();
			}
		}

		public string ManualRegex{
			get{
				return txtboxRegex.Text;
			}
			set{
				txtboxRegex.Text = value;
			}
		}
		#endregion
	}

}
