/*
 * Lets the user choose how a field's value is found in its text (by starting and ending strings,
 * by position, by delimiter and index, or by a hand-written regular expression) and pick its data
 * type and format string. The combo box selection shows one option panel directly under it, moves
 * the data format group below that panel and records the chosen mode in m_locationOption.
 * DisplayData copies a Field into the panels, CheckRegexIntegrity validates the current entries,
 * and SaveData writes them back and reports whether anything changed. Localize must run before a
 * data type is selected or the delimiter prompt appears, because both read strings through the
 * resource manager it stores.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using FormatDefinition.Data;
using FormatDefinition.Data.Mapping;

namespace FormatDefinition.UserControls
{
	public class NormalFieldAttributes : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel pnlOpt4;
		private System.Windows.Forms.TextBox txtboxRegex;
		private System.Windows.Forms.Label lblRegex;
		private System.Windows.Forms.Label lblLength;
		private System.Windows.Forms.Label lblPosition;
		private System.Windows.Forms.Label lblIndex;
		private System.Windows.Forms.Label lblDelimiter;
		private System.Windows.Forms.Label lblStartString;
		private System.Windows.Forms.Label lblPrevStr;
		private System.Windows.Forms.Label lblNextStr;
		private System.Windows.Forms.Label lblStringLen;
		private System.Windows.Forms.Label lblEndString;
		private System.Windows.Forms.Label lblFormatStr;
		private System.Windows.Forms.Label lblDataType;

		/// <summary>
		/// Current locating mode. The combo box handler and the LocatingOption setter write it;
		/// SaveData and CheckRegexIntegrity read it to decide which panel's values count.
		/// </summary>
		private LocatingOptions m_locationOption;
		private System.Windows.Forms.ComboBox combOptions;
		private System.Windows.Forms.Panel pnlOpt2;
		private System.Windows.Forms.TextBox txtboxPosTillPostfix;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.TextBox txtboxLenFromPos;
		private System.Windows.Forms.TextBox txtboxPos;
		private System.Windows.Forms.Panel pnlOpt3;
		private System.Windows.Forms.CheckBox cboxUsingRegex;
		private System.Windows.Forms.TextBox txtboxIndex;
		private System.Windows.Forms.TextBox txtboxDelmtr;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.Panel pnlOpt1;
		private System.Windows.Forms.TextBox txtboxPrefix;
		private System.Windows.Forms.TextBox txtboxPostfix;
		private System.Windows.Forms.TextBox txtboxLen;
		private System.Windows.Forms.TextBox txtboxStartKW;
		private System.Windows.Forms.TextBox txtboxEndKW;
		private System.Windows.Forms.GroupBox pnlFormat;
		private System.Windows.Forms.ComboBox cboxFormatString;
		private System.Windows.Forms.ComboBox cboxDataType;

		/// <summary>
		/// Private notification used only to resync the combo box when LocatingOption is assigned;
		/// h holds the subscribers and the LocatingOption setter invokes it directly.
		/// </summary>
		private delegate void LocationOptionChangedHandler();
		private LocationOptionChangedHandler h;
		private event LocationOptionChangedHandler LocationOptionChanged
		{
			add { h += value; }
			remove { h -= value; }
		}


		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set only by Localize; the data type handler and the delimiter prompt in SaveData
		/// dereference it, so they fail until Localize has been called.
		/// </summary>
		private ResourceManager m_resMngr = null;

		/// <summary>
		/// InitializeComponent has to run first because both the handler subscription and Initial
		/// touch controls it creates.
		/// </summary>
		public NormalFieldAttributes()
		{
			// 디자인 요구사항에 따른 생성자 호출입니다.
			InitializeComponent();
			LocationOptionChanged += new LocationOptionChangedHandler(this.OnLocationOptionChanged);

			Initial();
		}

		/// <summary>
		/// Hides every option panel and lifts the data format group to y=25, just under the combo
		/// box, so with no mode chosen only the selector and the format group show; the format
		/// group appears only when MappingTargetManager.OpenMappingFunction is true.
		/// </summary>
		private void Initial()
		{
			pnlOpt1.Visible = false;
			pnlOpt2.Visible = false;
			pnlOpt3.Visible = false;
			pnlOpt4.Visible = false;
			pnlFormat.Location = new Point(0, 25);
			pnlFormat.Visible = MappingTargetManager.OpenMappingFunction;
		}

		/// <summary>
		/// Maps the stored mode to a combo box index; changing that index raises
		/// combOptions_SelectedIndexChanged, which shows the matching panel. KEYWORD is 0, POSITION
		/// 1, DELIMITER 2 and MANUAL 3.
		/// </summary>
		private void OnLocationOptionChanged()
		{
			switch ( m_locationOption )
			{
				case LocatingOptions.NONE:
					// Index -1 matches no case in the selection handler, so the panels would stay
					// as they were; Initial is called here to reset the layout itself.
					combOptions.SelectedIndex = -1;
					Initial();
					break;
				case LocatingOptions.KEYWORD:
					combOptions.SelectedIndex = 0;
					break;
				case LocatingOptions.POSITION:
					combOptions.SelectedIndex = 1;
					break;
				case LocatingOptions.DELIMITER:
					combOptions.SelectedIndex = 2;
					break;
				case LocatingOptions.MANUAL:
					combOptions.SelectedIndex = 3;
					break;
				// BOTTOMUP has no entry in the combo box, so the selection and visible panel are
				// left unchanged.
				case LocatingOptions.BOTTOMUP:
					break;
			}
		}

		/// <summary>
		/// 사용중인 모든 리소스를 정리합니다.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 구성 요소 디자이너에서 생성한 코드
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlOpt4 = new System.Windows.Forms.Panel();
			this.lblRegex = new System.Windows.Forms.Label();
			this.txtboxRegex = new System.Windows.Forms.TextBox();
			this.combOptions = new System.Windows.Forms.ComboBox();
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
			this.lblLocation = new System.Windows.Forms.Label();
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
			this.pnlFormat = new System.Windows.Forms.GroupBox();
			this.cboxFormatString = new System.Windows.Forms.ComboBox();
			this.lblFormatStr = new System.Windows.Forms.Label();
			this.cboxDataType = new System.Windows.Forms.ComboBox();
			this.lblDataType = new System.Windows.Forms.Label();
			this.pnlOpt4.SuspendLayout();
			this.pnlOpt2.SuspendLayout();
			this.pnlOpt3.SuspendLayout();
			this.pnlOpt1.SuspendLayout();
			this.pnlFormat.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlOpt4
			// 
			this.pnlOpt4.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.lblRegex,
			this.txtboxRegex});
			this.pnlOpt4.Location = new System.Drawing.Point(0, 360);
			this.pnlOpt4.Name = "pnlOpt4";
			this.pnlOpt4.Size = new System.Drawing.Size(320, 76);
			this.pnlOpt4.TabIndex = 90;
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
			this.txtboxRegex.TabIndex = 10;
			this.txtboxRegex.Tag = "Insertable";
			this.txtboxRegex.Text = "";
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
			// pnlOpt2
			// 
			this.pnlOpt2.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.txtboxPosTillPostfix,
			this.label45,
			this.lblLength,
			this.txtboxLenFromPos,
			this.lblPosition,
			this.txtboxPos});
			this.pnlOpt2.Location = new System.Drawing.Point(0, 304);
			this.pnlOpt2.Name = "pnlOpt2";
			this.pnlOpt2.Size = new System.Drawing.Size(320, 48);
			this.pnlOpt2.TabIndex = 92;
			this.pnlOpt2.Visible = false;
			// 
			// txtboxPosTillPostfix
			// 
			this.txtboxPosTillPostfix.BackColor = System.Drawing.SystemColors.HighlightText;
			this.txtboxPosTillPostfix.Location = new System.Drawing.Point(144, 48);
			this.txtboxPosTillPostfix.Name = "txtboxPosTillPostfix";
			this.txtboxPosTillPostfix.Size = new System.Drawing.Size(168, 20);
			this.txtboxPosTillPostfix.TabIndex = 77;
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
			this.txtboxLenFromPos.TabIndex = 9;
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
			this.txtboxPos.TabIndex = 8;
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
			this.pnlOpt3.Location = new System.Drawing.Point(0, 168);
			this.pnlOpt3.Name = "pnlOpt3";
			this.pnlOpt3.Size = new System.Drawing.Size(320, 88);
			this.pnlOpt3.TabIndex = 91;
			this.pnlOpt3.Visible = false;
			// 
			// cboxUsingRegex
			// 
			this.cboxUsingRegex.Location = new System.Drawing.Point(0, 56);
			this.cboxUsingRegex.Name = "cboxUsingRegex";
			this.cboxUsingRegex.Size = new System.Drawing.Size(312, 20);
			this.cboxUsingRegex.TabIndex = 53;
			this.cboxUsingRegex.Text = "Regular Expression in Separator";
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
			// lblLocation
			// 
			this.lblLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLocation.Location = new System.Drawing.Point(0, 0);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(136, 23);
			this.lblLocation.TabIndex = 93;
			this.lblLocation.Text = "Locate by";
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
			this.pnlOpt1.Location = new System.Drawing.Point(0, 40);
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
			// pnlFormat
			// 
			this.pnlFormat.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.cboxFormatString,
			this.lblFormatStr,
			this.cboxDataType,
			this.lblDataType});
			this.pnlFormat.Location = new System.Drawing.Point(0, 432);
			this.pnlFormat.Name = "pnlFormat";
			this.pnlFormat.Size = new System.Drawing.Size(320, 72);
			this.pnlFormat.TabIndex = 94;
			this.pnlFormat.TabStop = false;
			this.pnlFormat.Text = "Data Format";
			// 
			// cboxFormatString
			// 
			this.cboxFormatString.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxFormatString.DropDownWidth = 168;
			this.cboxFormatString.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cboxFormatString.ItemHeight = 14;
			this.cboxFormatString.Location = new System.Drawing.Point(144, 41);
			this.cboxFormatString.MaxDropDownItems = 20;
			this.cboxFormatString.Name = "cboxFormatString";
			this.cboxFormatString.Size = new System.Drawing.Size(168, 22);
			this.cboxFormatString.TabIndex = 12;
			// 
			// lblFormatStr
			// 
			this.lblFormatStr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblFormatStr.Location = new System.Drawing.Point(8, 40);
			this.lblFormatStr.Name = "lblFormatStr";
			this.lblFormatStr.Size = new System.Drawing.Size(128, 23);
			this.lblFormatStr.TabIndex = 6;
			this.lblFormatStr.Text = "Format String";
			// 
			// cboxDataType
			// 
			this.cboxDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxDataType.ItemHeight = 13;
			this.cboxDataType.Items.AddRange(new object[] {
			"String",
			"Numeric",
			"Date",
			"[null]"});
			this.cboxDataType.Location = new System.Drawing.Point(144, 16);
			this.cboxDataType.Name = "cboxDataType";
			this.cboxDataType.Size = new System.Drawing.Size(168, 21);
			this.cboxDataType.TabIndex = 11;
			this.cboxDataType.SelectedIndexChanged += new System.EventHandler(this.cboxDataType_SelectedIndexChanged);
			// 
			// lblDataType
			// 
			this.lblDataType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblDataType.Location = new System.Drawing.Point(8, 16);
			this.lblDataType.Name = "lblDataType";
			this.lblDataType.Size = new System.Drawing.Size(128, 23);
			this.lblDataType.TabIndex = 4;
			this.lblDataType.Text = "Data Type";
			// 
			// NormalFieldAttributes
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.pnlFormat,
			this.pnlOpt4,
			this.combOptions,
			this.pnlOpt2,
			this.pnlOpt3,
			this.lblLocation,
			this.pnlOpt1});
			this.Name = "NormalFieldAttributes";
			this.Size = new System.Drawing.Size(336, 536);
			this.pnlOpt4.ResumeLayout(false);
			this.pnlOpt2.ResumeLayout(false);
			this.pnlOpt3.ResumeLayout(false);
			this.pnlOpt1.ResumeLayout(false);
			this.pnlFormat.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows only the chosen option panel, places it at y=25 and puts the format group right
		/// below it. For example, pnlOpt1 is 120 high, so the format group lands at y=145; pnlOpt2
		/// (48) gives 73, pnlOpt3 (88) gives 113 and pnlOpt4 (76) gives 101. An index of -1 matches
		/// no case and changes nothing.
		/// </summary>
		private void combOptions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch ( combOptions.SelectedIndex )
			{
				case 0:
					pnlOpt1.Location = new Point(0, 25);
					pnlOpt1.Visible = true;
					pnlOpt2.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt4.Visible = false;
					m_locationOption = LocatingOptions.KEYWORD;
					this.pnlFormat.Location = new Point(pnlOpt1.Location.X, pnlOpt1.Location.Y+pnlOpt1.Size.Height);
					break;
				case 1:
					pnlOpt2.Location = new Point(0, 25);
					pnlOpt2.Visible = true;
					pnlOpt1.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt4.Visible = false;
					m_locationOption = LocatingOptions.POSITION;
					this.pnlFormat.Location = new Point(pnlOpt2.Location.X, pnlOpt2.Location.Y+pnlOpt2.Size.Height);
					break;
				case 2:
					pnlOpt3.Location = new Point(0, 25);
					pnlOpt3.Visible = true;
					pnlOpt2.Visible = false;
					pnlOpt1.Visible = false;
					pnlOpt4.Visible = false;
					m_locationOption = LocatingOptions.DELIMITER;
					this.pnlFormat.Location = new Point(pnlOpt3.Location.X, pnlOpt3.Location.Y+pnlOpt3.Size.Height);
					break;
				case 3:
					pnlOpt4.Location = new Point(0, 25);
					pnlOpt4.Visible = true;
					pnlOpt2.Visible = false;
					pnlOpt3.Visible = false;
					pnlOpt1.Visible = false;
					m_locationOption = LocatingOptions.MANUAL;
					this.pnlFormat.Location = new Point(pnlOpt4.Location.X, pnlOpt4.Location.Y+pnlOpt4.Size.Height);
					break;
			}
		}

		/// <summary>
		/// Lets through backspace, at most one comma, and digits, and only if the resulting text
		/// still parses in each non-empty part around the comma. This keeps every value under int.MaxValue so
		/// the later int.Parse calls do not throw.
		/// </summary>
		private void txtboxLen_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( e.KeyChar == 0x08 )
				return;

			// A comma is let through when none is present yet, so the text can take the forms "n",
			// ",n", "n," or "n,m" that GetLengthWhenKeyword parses.
			if ( e.KeyChar == ',' )
			{
				// A comma is refused when the text already holds one.
				if ( txtboxLen.Text.IndexOf(",") >= 0 )
					e.Handled = true;

				return;
			}

			if ( Char.IsDigit(e.KeyChar) == false )
			{
				e.Handled = true;
				return;
			}

			try
			{
				// Builds the text as it would read after the key replaces the current selection;
				// for "12" with nothing selected and the caret at the end, typing 3 gives "123".
				string str = txtboxLen.Text.Substring(0, txtboxLen.SelectionStart) + e.KeyChar.ToString() + txtboxLen.Text.Substring(txtboxLen.SelectionStart+txtboxLen.SelectionLength);
				int pos = str.IndexOf(",");
				if ( pos == -1 )
					int.Parse(str);
				else
				{
					// A side of the comma may be empty, as in ",5" and "5,".
					if ( pos > 0 ) int.Parse(str.Substring(0, pos));
					if ( pos < str.Length-1 ) int.Parse(str.Substring(pos+1));
				}
			}
			catch{ e.Handled = true; }
		}

		/// <summary>
		/// Accepts only backspace and digits, and only while the resulting text still parses as an
		/// int, so an overflowing value such as a tenth digit past 2147483647 is refused.
		/// </summary>
		private void txtboxIndex_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( e.KeyChar == 0x08 )
				return;

			if ( Char.IsDigit(e.KeyChar) == false )
			{
				e.Handled = true;
				return;
			}

			try
			{
				// Same candidate text as the length box: the selection is replaced by the typed
				// digit, so "123" with "2" selected and 9 typed becomes "193".
				string	str = txtboxIndex.Text.Substring(0, txtboxIndex.SelectionStart) + e.KeyChar.ToString() + txtboxIndex.Text.Substring(txtboxIndex.SelectionStart+txtboxIndex.SelectionLength);
				int.Parse(str);
			}
			catch{ e.Handled = true; }
		}

		/// <summary>
		/// Same digit-only filter as the index box, applied to the position text so the Position
		/// getter can parse it.
		/// </summary>
		private void txtboxPos_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( e.KeyChar == 0x08 )
				return;

			if ( Char.IsDigit(e.KeyChar) == false )
			{
				e.Handled = true;
				return;
			}

			try
			{
				string str = this.txtboxPos.Text.Substring(0, this.txtboxPos.SelectionStart) + e.KeyChar.ToString() + this.txtboxPos.Text.Substring(this.txtboxPos.SelectionStart+this.txtboxPos.SelectionLength);
				int.Parse(str);
			}
			catch{ e.Handled = true; }
		}

		/// <summary>
		/// Same rules as txtboxLen_KeyPress, for the length used with the position mode: one comma
		/// at most and each non-empty side must parse as an int, so "5,12" is accepted and a side
		/// reaching 3000000000 is refused.
		/// </summary>
		private void txtboxLenFromPos_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( e.KeyChar == 0x08 )
				return;

			if ( e.KeyChar == ',' )
			{
				if ( txtboxLenFromPos.Text.IndexOf(",") >= 0 )
					e.Handled = true;

				return;
			}

			if ( Char.IsDigit(e.KeyChar) == false )
			{
				e.Handled = true;
				return;
			}

			try
			{
				string str = this.txtboxLenFromPos.Text.Substring(0, this.txtboxLenFromPos.SelectionStart) + e.KeyChar.ToString() + this.txtboxLenFromPos.Text.Substring(this.txtboxLenFromPos.SelectionStart+this.txtboxLenFromPos.SelectionLength);
				int pos = str.IndexOf(",");
				if ( pos == -1 )
					int.Parse(str);
				else
				{
					if ( pos > 0 ) int.Parse(str.Substring(0, pos));
					if ( pos < str.Length-1 ) int.Parse(str.Substring(pos+1));
				}
			}
			catch{ e.Handled = true; }
		}

		/// <summary>
		/// Unlike the private LocatingOption, this setter only stores the value and does not invoke
		/// h, so the combo box and visible panel are not updated.
		/// </summary>
		public LocatingOptions LocationOption
		{
			get{ return m_locationOption; }
			set{ m_locationOption = value; }
		}

		/// <summary>
		/// Stores the manager for later use and replaces the texts of labels and list entries;
		/// every item index written here must already exist, which the designer lists guarantee.
		/// </summary>
		public void Localize(ResourceManager rm)
		{
			m_resMngr = rm;

			lblLocation.Text = rm.GetString("FD_TXT_LOCATE_PROMPT_23");
			combOptions.Items[0] = rm.GetString("FD_TXT_LOCATE_OPT2_23");
			combOptions.Items[1] = rm.GetString("FD_TXT_LOCATE_OPT3_23");
			combOptions.Items[2] = rm.GetString("FD_TXT_LOCATE_OPT4_23");
			combOptions.Items[3] = rm.GetString("FD_TXT_LOCATE_OPT5_23");
			lblStartString.Text = rm.GetString("FD_TXT_LOC_OPT2_START_STRING_23");
			lblEndString.Text = rm.GetString("FD_TXT_LOC_OPT2_END_STRING_23");
			lblStringLen.Text = rm.GetString("FD_TXT_LOC_OPT2_STR_LENGTH_23");
			lblPrevStr.Text = rm.GetString("FD_TXT_LOC_OPT2_PREV_STRING_23");
			lblNextStr.Text = rm.GetString("FD_TXT_LOC_OPT2_NEXT_STRING_23");
			lblPosition.Text = rm.GetString("FD_TXT_LOC_OPT3_POSITION_23");
			lblLength.Text = rm.GetString("FD_TXT_LOC_OPT3_LENGTH_23");
			lblDelimiter.Text = rm.GetString("FD_TXT_LOC_OPT4_DELIMITER_23");
			// Inserts the delimiter label's text into the check box caption, so lblDelimiter must
			// be localized on the line before.
			cboxUsingRegex.Text = rm.GetString("FD_TXT_USING_REGEX_IN_SPLIT_45").Replace("%s", lblDelimiter.Text);
			lblIndex.Text = rm.GetString("FD_TXT_LOC_OPT4_INDEX_23");
			lblRegex.Text = rm.GetString("FD_TXT_LOCATE_OPT5_23");
			pnlFormat.Text = rm.GetString("FD_TXT_DATA_FORMAT_15");
			lblDataType.Text = rm.GetString("FD_TXT_DATA_TYPE_15");
			lblFormatStr.Text = rm.GetString("FD_TXT_DATA_FORMAT_STRING_15");
			cboxDataType.Items[0] = rm.GetString("FD_TXT_DATA_TYPE_STRING_15");
			cboxDataType.Items[1] = rm.GetString("FD_TXT_DATA_TYPE_NUMERIC_15");
			cboxDataType.Items[2] = rm.GetString("FD_TXT_DATA_TYPE3_DATE_15");
			// The last data type entry is shown as an empty string, giving the user a blank
			// choice.
			cboxDataType.Items[cboxDataType.Items.Count-1] = "";
		}

		/// <summary>
		/// Assigning this raises h, which makes OnLocationOptionChanged select the matching combo
		/// entry, which in turn shows the matching panel and sets m_locationOption again.
		/// </summary>
		private LocatingOptions LocatingOption
		{
			get{ return m_locationOption; }
			set
			{
				m_locationOption = value;

				if ( h != null ) h();
			}
		}

		private string StartingKeyword
		{
			get{ return this.txtboxStartKW.Text; }
			set{ this.txtboxStartKW.Text = value; }
		}
		private string EndingKeyword
		{
			get{ return this.txtboxEndKW.Text; }
			set{ this.txtboxEndKW.Text = value; }
		}
		/// <summary>
		/// An empty box reads as -1 and -1 writes an empty box; the same convention holds for
		/// Position, LengthWhenPosition and SplittingIndex.
		/// </summary>
		private int LengthWhenKeyword
		{
			get
			{ 
				if ( this.txtboxLen.Text.Length <= 0 ) return -1;
				return int.Parse(this.txtboxLen.Text);
			}
			set
			{
				if ( value == -1 )
					this.txtboxLen.Text = "";
				else
					this.txtboxLen.Text = value.ToString();
			}
		}
		private string PrecedingKeyword
		{
			get{ return this.txtboxPrefix.Text; }
			set{ this.txtboxPrefix.Text = value; }
		}
		private string FollowingKeyword
		{
			get{ return this.txtboxPostfix.Text; }
			set{ this.txtboxPostfix.Text = value; }
		}

		private int Position
		{
			get
			{
				if ( this.txtboxPos.Text.Length <= 0 ) return -1;
				return int.Parse(this.txtboxPos.Text);
			}
			set
			{
				if ( value == -1 ) 
					this.txtboxPos.Text = "";
				else
					this.txtboxPos.Text = value.ToString();
			}
		}
		private int LengthWhenPosition
		{
			get
			{ 
				if ( this.txtboxLenFromPos.Text.Length <= 0 ) return -1;
				return int.Parse(this.txtboxLenFromPos.Text);
			}
			set
			{
				if ( value == -1 )
					this.txtboxLenFromPos.Text = "";
				else
					this.txtboxLenFromPos.Text = value.ToString();
			}
		}

		private string Delimiter
		{
			get{ return this.txtboxDelmtr.Text; }
			set{ this.txtboxDelmtr.Text = value; }
		}
		private int SplittingIndex
		{
			get
			{ 
				if ( this.txtboxIndex.Text.Length <= 0 ) return -1;
				return int.Parse(this.txtboxIndex.Text);
			}
			set
			{
				if ( value == -1 )
					this.txtboxIndex.Text = "";
				else
					this.txtboxIndex.Text = value.ToString();
			}
		}

		private string ManualRegex
		{
			get{ return this.txtboxRegex.Text; }
			set{ this.txtboxRegex.Text = value; }
		}
		private bool DelimiterIsRegex
		{
			get{ return this.cboxUsingRegex.Checked; }
			set{ this.cboxUsingRegex.Checked = value; }
		}

		// return true - changed
		//		 false - no changed
		private bool GetLengthWhenKeyword(ref int min, ref int max)
		{
			// Turns the length text into a range and reports whether it differs from the values
			// passed in. "5" gives 5,5; ",7" gives 0,7; "," alone gives 0,int.MaxValue; "3," gives
			// 3,-1 (no upper bound); "9,4" gives 4,9 after the swap; an empty box gives -1,-1.
			int prevMin = min;
			int prevMax = max;

			if ( this.txtboxLen.Text.Length <= 0 )
			{
				min = -1;
				max = -1;
			}
			else
			{
				int pos = this.txtboxLen.Text.IndexOf(",");
				// if not exist the delimiter
				if ( pos == -1 )
				{
					min = int.Parse(this.txtboxLen.Text);
					max = min;
				}
					// starts at the first char
				else if ( pos == 0 )
				{
					if ( this.txtboxLen.Text.Length > 1 )
					{
						min = 0;
						max = int.Parse(this.txtboxLen.Text.Substring(1));
					}
					else
					{
						min = 0;
						max = int.MaxValue;
					}						
				}
					// pointer ends at the last char...
				else if ( pos == this.txtboxLen.Text.Length - 1 )
				{
					min = int.Parse(this.txtboxLen.Text.Substring(0, this.txtboxLen.Text.Length-1));
					max = -1;
				}
					// we have both number
				else
				{
					min = int.Parse(this.txtboxLen.Text.Substring(0, pos));
					max = int.Parse(this.txtboxLen.Text.Substring(pos+1));

					// minimum value is set to be grater than max value, swap them
					if ( min > max )
					{
						int tmp = max;
						max = min;
						min = tmp;

					}
				}
			}

			// The incoming min and max are the field's stored values, so a true result means the
			// text describes a different range.
			return ( prevMin != min || prevMax != max );
		}
		/// <summary>
		/// Inverse of GetLengthWhenKeyword: -1 as min clears the box, -1 as max writes "3,", equal
		/// bounds write a single number and otherwise "4,9" is written.
		/// </summary>
		private void SetLengthWhenKeyword(int min, int max)
		{
			if ( min == -1 )
			{
				this.txtboxLen.Text = "";
			}
			else
			{
				if ( max == -1 )
				{
					this.txtboxLen.Text = min.ToString() + ",";
				}
				else
				{
					if ( min == max )
						this.txtboxLen.Text = min.ToString();
					else
						this.txtboxLen.Text = min.ToString() + "," + max.ToString();
				}
			}
		}
		// return true - changed
		//		 false - no changed
		private bool GetLengthWhenPosition(ref int min, ref int max)
		{
			// Parses the position-mode length box with exactly the same rules as
			// GetLengthWhenKeyword, for example "2,8" gives 2,8 and "8," gives 8,-1.
			int prevMin = min;
			int prevMax = max;

			if ( this.txtboxLenFromPos.Text.Length <= 0 )
			{
				min = -1;
				max = -1;
			}
			else
			{
				int pos = this.txtboxLenFromPos.Text.IndexOf(",");
				// if not exist the delimiter
				if ( pos == -1 )
				{
					min = int.Parse(this.txtboxLenFromPos.Text);
					max = min;
				}
					// starts at the first char
				else if ( pos == 0 )
				{
					if ( this.txtboxLenFromPos.Text.Length > 1 )
					{
						min = 0;
						max = int.Parse(this.txtboxLenFromPos.Text.Substring(1));
					}
					else
					{
						min = 0;
						max = int.MaxValue;
					}						
				}
					// pointer ends at the last char...
				else if ( pos == this.txtboxLenFromPos.Text.Length - 1 )
				{
					min = int.Parse(this.txtboxLenFromPos.Text.Substring(0, this.txtboxLenFromPos.Text.Length-1));
					max = -1;
				}
					// we have both number
				else
				{
					min = int.Parse(this.txtboxLenFromPos.Text.Substring(0, pos));
					max = int.Parse(this.txtboxLenFromPos.Text.Substring(pos+1));

					// minimum value is set to be grater than max value, swap them
					if ( min > max )
					{
						int tmp = max;
						max = min;
						min = tmp;

					}
				}
			}

			return ( prevMin != min || prevMax != max );
		}
		/// <summary>
		/// Formats a position-mode range back into text with the same rules as
		/// SetLengthWhenKeyword.
		/// </summary>
		private void SetLengthWhenPosition(int min, int max)
		{
			if ( min == -1 )
			{
				this.txtboxLenFromPos.Text = "";
			}
			else
			{
				if ( max == -1 )
				{
					this.txtboxLenFromPos.Text = min.ToString() + ",";
				}
				else
				{
					if ( min == max )
						this.txtboxLenFromPos.Text = min.ToString();
					else
						this.txtboxLenFromPos.Text = min.ToString() + "," + max.ToString();
				}
			}
		}
	
		// return true - changed
		//		  false - no changed
		public bool SaveData(ref Data.Field fld)
		{
			// Every branch writes only values that differ and sets changed for them, so a save
			// with untouched panels returns false.
			bool changed = false;
	
			switch ( m_locationOption )
			{
				case	LocatingOptions.KEYWORD:
				{
					if ( fld.StartingKeyword != this.StartingKeyword )
					{
						fld.StartingKeyword = this.StartingKeyword;
						changed = true;
					}
					if ( fld.EndingKeyword != this.EndingKeyword )
					{
						fld.EndingKeyword = this.EndingKeyword;
						changed = true;
					}

					if ( fld.PrecedingKeyword != this.PrecedingKeyword )
					{
						fld.PrecedingKeyword = this.PrecedingKeyword;
						changed = true;
					}
					if ( fld.FollowingKeyword != this.FollowingKeyword )
					{
						fld.FollowingKeyword = this.FollowingKeyword;
						changed = true;
					}

					// The field's current range is passed in so GetLengthWhenKeyword can report a
					// change while also writing the new bounds.
					int min = fld.LengthWhenKeyword;
					int max = fld.MaxLengthWhenKeyword;
					changed |= this.GetLengthWhenKeyword(ref min, ref max);
					fld.LengthWhenKeyword = min;
					fld.MaxLengthWhenKeyword = max;

					// clear other options
					fld.Position = -1;
					fld.LengthWhenPosition = -1;
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					fld.ManualRegex = "";
					break;
				}
				case	LocatingOptions.POSITION:
				{
					if ( fld.Position != this.Position )
					{
						fld.Position = this.Position;
						changed = true;
					}

					int min = fld.LengthWhenPosition;
					int max = fld.MaxLengthWhenPosition;
					changed |= this.GetLengthWhenPosition(ref min, ref max);
					fld.LengthWhenPosition = min;
					fld.MaxLengthWhenPosition = max;

					// clear other options
					fld.StartingKeyword = "";
					fld.EndingKeyword = "";
					fld.LengthWhenKeyword = -1;	// not applied
					fld.PrecedingKeyword = "";
					fld.FollowingKeyword = "";
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					fld.ManualRegex = "";
					break;
				}
				case	LocatingOptions.DELIMITER:
				{
					// Delimiter settings are shared by the sibling fields under the same parent;
					// the cast requires the parent to be a NormalNode.
					bool siblingsApplying = false;
					NormalNode parent = (NormalNode) fld.Parent;

					// A prompt is needed only when the mode, the regex flag or the delimiter text
					// changes and the parent has more than one child; changing only the split
					// index never prompts.
					if ( this.m_locationOption != fld.LocatingOption || DelimiterIsRegex != fld.DelimiterUsingRegex || Delimiter != fld.Delimiter )
					{
						// delimiter로 설정하는 것은 부모에서 결정해준다
						if ( parent.ChildList.Count > 1 ) siblingsApplying = true;
					}
					System.Windows.Forms.DialogResult dlgRslt = System.Windows.Forms.DialogResult.None;
					if ( siblingsApplying )
					{
						dlgRslt = System.Windows.Forms.MessageBox.Show(this, m_resMngr.GetString("FD_TXT_APPLY_LOCOPT2_SIBLING_140"), this.Text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1);
					}

					// No prompt was shown, so only this field is updated.
					if ( !siblingsApplying )
					{
						if ( fld.DelimiterUsingRegex != DelimiterIsRegex )
						{
							fld.DelimiterUsingRegex = DelimiterIsRegex;
							changed = true;
						}
						if ( fld.Delimiter != Delimiter )
						{
							fld.Delimiter = Delimiter;
							changed = true;
						}
						if ( fld.SplittingIndex != SplittingIndex )
						{
							fld.SplittingIndex = SplittingIndex;
							changed = true;
						}
					}
					else if ( dlgRslt == System.Windows.Forms.DialogResult.Yes )
					{
						if ( fld.DelimiterUsingRegex != DelimiterIsRegex )
						{
							fld.DelimiterUsingRegex = DelimiterIsRegex;
							changed = true;
						}
						if ( fld.Delimiter != Delimiter )
						{
							fld.Delimiter = Delimiter;
							changed = true;
						}
						if ( fld.SplittingIndex != SplittingIndex )
						{
							fld.SplittingIndex = SplittingIndex;
							changed = true;
						}

						// apply delimiter option for siblings
						if ( siblingsApplying )
						{
							// Each child of the parent is switched to the delimiter mode with the
							// same delimiter settings; a child without a split index gets its
							// one-based place, for example the third child gets 3, while an
							// existing index is kept.
							for ( int i = 0; i < parent.ChildList.Count; i++ )
							{
								NormalNode sibling = (NormalNode) parent.ChildList.GetByIndex(i);
								sibling.LocatingOption = LocatingOptions.DELIMITER;
								sibling.DelimiterUsingRegex = DelimiterIsRegex;
								sibling.Delimiter = Delimiter;
								if ( sibling.SplittingIndex <= 0 ) sibling.SplittingIndex = i+1;

								// clear other options
								sibling.StartingKeyword = "";
								sibling.EndingKeyword = "";
								sibling.LengthWhenKeyword = -1;	// not applied
								sibling.PrecedingKeyword = "";
								sibling.FollowingKeyword = "";
								sibling.Position = -1;
								sibling.LengthWhenPosition = -1;
								sibling.ManualRegex = "";
							}
						}
					}
					// 'No' selected..
					else if ( dlgRslt == System.Windows.Forms.DialogResult.No )
					{
						// pnlOption에 원래값을 다시 보여준다
						// this refresh the area below..
						this.LocatingOption = fld.LocatingOption;
					}
					break;
				}
				case	LocatingOptions.MANUAL:
				{
					if ( fld.ManualRegex != ManualRegex )
					{
						fld.ManualRegex = ManualRegex;
						changed = true;
					}
					// clear other options
					fld.StartingKeyword = "";
					fld.EndingKeyword = "";
					fld.LengthWhenKeyword = -1;	// not applied
					fld.PrecedingKeyword = "";
					fld.FollowingKeyword = "";
					fld.Position = -1;
					fld.LengthWhenPosition = -1;
					fld.DelimiterUsingRegex = false;
					fld.Delimiter = "";
					fld.SplittingIndex = -1;
					break;
				}
			}

			// The mode is written after the switch so the delimiter case above can still compare
			// against the field's previous mode.
			if ( fld.LocatingOption != m_locationOption )
			{
				fld.LocatingOption = m_locationOption;
				changed = true;
			}

			// The stored data type is the combo index plus one, so the first entry is stored as 1
			// and no selection as 0.
			if ( fld.FieldDataType != this.cboxDataType.SelectedIndex+1 )
			{
				fld.FieldDataType = this.cboxDataType.SelectedIndex+1;
				changed = true;
			}
			if ( this.cboxFormatString.SelectedIndex != -1 )
			{
				// The selected item's Key holds the format number; the blank entry added by the
				// data type handler has key "0".
				if ( fld.FormatStringIndex != int.Parse(((DropDownListItem) this.cboxFormatString.SelectedItem).Key) )
				{
					fld.FormatStringIndex = int.Parse(((DropDownListItem) this.cboxFormatString.SelectedItem).Key);
					changed = true;
				}
			}
			else if ( fld.FormatStringIndex != -1 )
			{
				fld.FormatStringIndex = -1;
				changed = true;
			}

			return changed;
		}

		/// <summary>
		/// Clears every panel first so values from a previously shown field do not remain in panels
		/// of other modes, then fills only the panel of the field's mode.
		/// </summary>
		public void DisplayData(Field fld)
		{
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

			switch ( fld.LocatingOption )
			{
				case	LocatingOptions.KEYWORD:
					StartingKeyword = fld.StartingKeyword;
					EndingKeyword = fld.EndingKeyword;
					
					// fld has to be updated to dialog
					SetLengthWhenKeyword(fld.LengthWhenKeyword, fld.MaxLengthWhenKeyword);
					
					PrecedingKeyword = fld.PrecedingKeyword;
					FollowingKeyword = fld.FollowingKeyword;
					break;
				case	LocatingOptions.POSITION:
					Position = fld.Position;
					SetLengthWhenPosition(fld.LengthWhenPosition, fld.MaxLengthWhenPosition);
					break;
				case	LocatingOptions.DELIMITER:
					// column index is calculated by 1's base..

					DelimiterIsRegex = fld.DelimiterUsingRegex;
					Delimiter = fld.Delimiter;
					SplittingIndex = fld.SplittingIndex;
					break;
				case	LocatingOptions.MANUAL:
					ManualRegex = fld.ManualRegex;
					break;
			}

			// Assigning the mode here raises h, which selects the combo entry and shows the panel
			// filled in above.
			LocatingOption = fld.LocatingOption;

			// Setting the data type refills the format list through
			// cboxDataType_SelectedIndexChanged, so it must come before the loop that selects a
			// format by key.
			this.cboxDataType.SelectedIndex = fld.FieldDataType-1;
			if ( fld.FieldDataType == FieldDataTypes.NONE ) this.cboxDataType.SelectedIndex = -1;
			this.cboxFormatString.SelectedIndex = -1;
			
			this.cboxFormatString.SelectedIndex = -1;
			// Selects the format entry whose key equals the field's format number; if none
			// matches, the selection stays at -1.
			for ( int i = 0; i < this.cboxFormatString.Items.Count; i++ )
			{
				DropDownListItem item = (DropDownListItem) this.cboxFormatString.Items[i];
				if ( item.Key.Equals(fld.FormatStringIndex.ToString()) )
					this.cboxFormatString.SelectedIndex = i;
			}
		}

		/// <summary>
		/// Returns the first problem found in the entries of the current mode, or SUCCESS; nothing
		/// is written to the node.
		/// </summary>
		public RegexError CheckRegexIntegrity(Node nd)
		{
			RegexError err = RegexError.SUCCESS;

			switch ( LocatingOption )
			{
				case	LocatingOptions.NONE:
					err = RegexError.UNDEFINED_LOCATING_OPTION;
					break;
				case	LocatingOptions.KEYWORD:
				{
					// Only the parsed bounds matter here; the change flag returned by
					// GetLengthWhenKeyword is ignored.
					int min = 0;
					int max = 0;
					this.GetLengthWhenKeyword(ref min, ref max);
					// A length shorter than the starting and ending strings together is rejected;
					// with "AB" and "CD" a length of 3 is invalid because 3 < 4.
					if ( min != -1 && (min < StartingKeyword.Length + EndingKeyword.Length) )
					{
						err = RegexError.INVALID_LENGTH;
					}
					else
					{
						// Matches a backslash not preceded by another backslash and not followed
						// by r, n, t or a backslash, so "a\n" and "a\\" pass while "a\d" gives
						// INVALID_CHARACTER.
						Regex regex = new Regex(@"(?<!\\)\\(?![rnt\\])");
						if ( regex.Matches(StartingKeyword).Count > 0 )
							err = RegexError.INVALID_CHARACTER;
						else if ( regex.Matches(EndingKeyword).Count > 0 )
							err = RegexError.INVALID_CHARACTER;
						else if ( regex.Matches(PrecedingKeyword).Count > 0 )
							err = RegexError.INVALID_CHARACTER;
						else if ( regex.Matches(FollowingKeyword).Count > 0 )
							err = RegexError.INVALID_CHARACTER;
					}
					
					break;
				}
				case	LocatingOptions.POSITION:
					// An empty box reads as -1, so a missing position is rejected along with 0.
					if ( Position <= 0 )
						err = RegexError.INVALID_POSITION;
					break;
				case	LocatingOptions.DELIMITER:
				{
					System.Text.RegularExpressions.Regex regex = null;

					// When the delimiter is marked as a regular expression it must compile;
					// otherwise the plain text gets the same backslash check as the keyword
					// strings.
					if ( cboxUsingRegex.Checked )
					{
						try
						{
							regex = new System.Text.RegularExpressions.Regex(txtboxDelmtr.Text);
						}
						catch
						{
							err = RegexError.PARSING_ERROR;
						}
					}
					else
					{
						regex = new System.Text.RegularExpressions.Regex(@"(?<!\\)\\(?![rnt\\])");

						if ( regex.Matches(Delimiter).Count > 0 )
						{
							err = RegexError.INVALID_CHARACTER;
						}
					}
					break;
				}
				case	LocatingOptions.MANUAL:
					// The expression is built only to see whether it compiles; a parse exception
					// becomes PARSING_ERROR.
					try
					{
						System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(txtboxRegex.Text);
					}
					catch
					{
						err = RegexError.PARSING_ERROR;
					}
					break;
			}

			return err;
		}

		/// <summary>
		/// Rebuilds the format list for the chosen type: keys 1 to 4 for strings, 1 to 22 for
		/// numbers and 1 to 34 for dates, with key 35 inserted after key 18, and each list ends
		/// with a blank entry of key "0". The last, blank type matches no case and leaves the list
		/// empty.
		/// </summary>
		private void cboxDataType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( cboxDataType.SelectedIndex < 0 ) return;

			this.cboxFormatString.Items.Clear();
			switch ( this.cboxDataType.SelectedIndex )
			{
				case 0:
					for ( int i = 1; i <= 4; i++ )
					{
						this.cboxFormatString.Items.Add(new DropDownListItem(i.ToString(), m_resMngr.GetString("FD_TXT_FORMATSTRING_STRING" + i.ToString() + "_85")));
					}
					this.cboxFormatString.Items.Add(new DropDownListItem("0", ""));
					break;
				case 1:
					for ( int i = 1; i <= 22; i++ )
					{
						this.cboxFormatString.Items.Add(new DropDownListItem(i.ToString(), m_resMngr.GetString("FD_TXT_FORMATSTRING_NUMERIC" + i.ToString() + "_85")));
					}
					this.cboxFormatString.Items.Add(new DropDownListItem("0", ""));
					break;
				case 2:
					for ( int i = 1; i <= 34; i++ )
					{
						this.cboxFormatString.Items.Add(new DropDownListItem(i.ToString(), m_resMngr.GetString("FD_TXT_FORMATSTRING_DATE" + i.ToString() + "_85")));
						
						if ( i == 18 )
							this.cboxFormatString.Items.Add(new DropDownListItem("35", m_resMngr.GetString("FD_TXT_FORMATSTRING_DATE35_85")));
					}
					this.cboxFormatString.Items.Add(new DropDownListItem("0", ""));
					break;
			}
		}
	}
}
