/*
 * Provides WinForms DataGrid column styles and a user control for a file's layout settings. The
 * combo box column stores a value from a bound DataView and paints that row's display text in the
 * cell. Edit places one shared, hidden combo box over the active cell, and only a user selection
 * marks the cell as edited, so that Commit writes the chosen value back. The enabled text box
 * column asks subscribers, row by row, whether a cell may be edited. FileSetting pairs two check
 * boxes with panels for line feed, fixed line length and delimiter, and exposes them as
 * properties.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using SAPB1.Addon;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Every cell of this column shares the single combo box below. Cells are painted as text, and
	/// the box is shown only over the cell being edited.
	/// </summary>
	public class DataGridComboBoxColumn : DataGridColumnStyle
	{
		/// <summary>
		/// Added to the grid's Controls in SetDataGridInColumn, so it can be placed over a cell
		/// using grid coordinates.
		/// </summary>
		private System.Windows.Forms.ComboBox myComboBox=new System.Windows.Forms.ComboBox(); 
		private DataView ChoiceDataViewSource;
		private string ChoiceDisplayField;
		private string ChoiceValueField;
		/// <summary>
		/// Set only by the SelectedIndexChanged handler, so Commit writes a value only after a user
		/// selection, not after Edit's own selection.
		/// </summary>
		private bool isEditing;
		private SAPB1.Addon.Logger _logger;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ChoiceDataViewSource"></param>
		/// <param name="ChoiceDisplayField"></param>
		/// <param name="ChoiceValueField"></param>
		public DataGridComboBoxColumn(DataView ChoiceDataViewSource, 
			string ChoiceDisplayField,
			string ChoiceValueField)
		{
			this.ChoiceDataViewSource = ChoiceDataViewSource;
			this.ChoiceDisplayField = ChoiceDisplayField;
			this.ChoiceValueField = ChoiceValueField;			
			myComboBox.Height=20;
			myComboBox.DropDownStyle=ComboBoxStyle.DropDownList;
			myComboBox.Visible = false;
			myComboBox.DataSource = this.ChoiceDataViewSource;			
			myComboBox.DisplayMember = this.ChoiceDisplayField;
			myComboBox.ValueMember = this.ChoiceValueField;	
			_logger = null;
		}
		private void ComboBoxLeave(object sender,EventArgs e)
		{		
			try
			{
				object myListItem=myComboBox.SelectedValue??DBNull.Value;
				DataGrid grid = this.DataGridTableStyle.DataGrid;
			}
			catch(Exception ex)
			{
				string s = string.Format("Error happened in DataGridComboBoxColumn[{0}]::ComboBoxLeave().\r\n", this.MappingName);
				this.Log(s + ex.ToString(), System.Diagnostics.TraceLevel.Error);
			}
		}

		/// <summary>
		/// Implement ConcedeFocus
		/// </summary>
		protected override void ConcedeFocus()
		{
			// An empty selection leaves nothing worth showing, so the box is hidden when focus
			// leaves the column.
			if(myComboBox.SelectedIndex == -1)
				myComboBox.Visible = false;			
			base.ConcedeFocus ();
		}

		/// <summary>
		/// Implement Abort
		/// </summary>
		/// <param name="rowNum"></param>
		protected override void Abort(int rowNum)
		{
			isEditing = false;
			// Detaching the handler stops later programmatic selection changes from marking the
			// cell as edited.
			myComboBox.SelectedIndexChanged -= new EventHandler(ComboBoxSelectedIndexChanged);		
			this.Invalidate();       
		}

		/// <summary>
		/// Implement Commit
		/// </summary>
		/// <param name="dataSource"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			// Empty bounds shrink the box to nothing, which takes it off the cell before the value
			// is written.
			myComboBox.Bounds = Rectangle.Empty;
			myComboBox.SelectedIndexChanged -= new EventHandler(ComboBoxSelectedIndexChanged);
			// With no user selection since Edit, nothing has changed and the stored value is kept.
			if(!isEditing)
				return true;
		
			isEditing = false;
			try
			{
				object myListItem=myComboBox.SelectedValue;
				// With no selection, the column receives -1 rather than a null SelectedValue.
				if(myComboBox.SelectedIndex==-1)
					myListItem=-1;
				SetColumnValueAtRow(dataSource,rowNum,myListItem);
				myComboBox.SelectedIndex=-1 ;	
                myComboBox.SelectedIndex=-1 ;
			}
			catch(Exception ex)
			{
				// Abort clears isEditing and detaches the handler, so a failed write leaves the
				// cell as it was.
				Abort(rowNum);
				string s = string.Format("Error happened in DataGridComboBoxColumn[{0}]::Commit(). Commit aborted.\r\n", this.MappingName);
				this.Log(s + ex.ToString(), System.Diagnostics.TraceLevel.Error);
				return false ;
			}
			Invalidate();
			return true;
		}

		/// <summary>
		/// Implement Edit
		/// </summary>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="bounds"></param>
		/// <param name="readOnly"></param>
		/// <param name="instantText"></param>
		/// <param name="cellIsVisible"></param>
		protected override void Edit(CurrencyManager source, int rowNum,
			Rectangle bounds,
			bool readOnly,
			string instantText,
			bool cellIsVisible)
		{
			// While a change is pending, repeated Edit calls leave the box and its selection
			// untouched.
			if (!isEditing)
			{
				object listItem = GetColumnValueAtRow(source,rowNum);
				if (cellIsVisible)
				{
					// The handler is detached while the current value is selected, so this
					// selection does not count as a user edit.
					myComboBox.SelectedIndexChanged -= new EventHandler(ComboBoxSelectedIndexChanged);
					myComboBox.Visible =true;
					myComboBox.SelectedIndex=-1 ;
					myComboBox.SelectedIndex=-1 ;
					// The box is inset 2 pixels on each side. For example, a cell at (10,40) of
					// size 100x20 gets the box at (12,42) with size 96x16.
					myComboBox.Bounds =new Rectangle(bounds.X+2, bounds.Y+2, bounds.Width-4, bounds.Height-4);													
					int idx =Find(listItem);				
					// A value that does not appear in the DataView leaves the box with no
					// selection.
					if(myComboBox.Items.Count>idx && idx>=0)
						myComboBox.SelectedIndex=idx;		
					this.DataGridTableStyle.DataGrid.Invalidate(bounds);					
					// From here on, any selection change raises ColumnStartedEditing, and Commit
					// then writes it.
					myComboBox.SelectedIndexChanged += new EventHandler(ComboBoxSelectedIndexChanged);
				}
				else
					myComboBox.Visible = false;
			
			}
		}

		/// <summary>
		/// Helper method for find the specified value
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected int Find(object value)
		{
			int i;
			int count = ChoiceDataViewSource.Count;
			if(count<=0)
				return -1;
			for(i=0; i<count; i++)
			{
				if(ChoiceDataViewSource[i][myComboBox.ValueMember].ToString().Trim()==value.ToString().Trim())
					return i;
			}
		    return -1;
		}

		/// <summary>
		/// Implement GetPreferredSize
		/// </summary>
		/// <param name="g"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override Size GetPreferredSize(Graphics g,object value)
		{
			// Only the height follows the combo box. The width stays at 100 whatever the value is.
			return new Size(100,myComboBox.PreferredHeight+2);
		}

		/// <summary>
		/// Implement GetMinimumHeight
		/// </summary>
		/// <returns></returns>
		protected override int GetMinimumHeight()
		{
			return myComboBox.PreferredHeight+2;
		}

		/// <summary>
		/// Implement GetPreferredHeight
		/// </summary>
		/// <param name="g"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return myComboBox.PreferredHeight+2;
		}

		/// <summary>
		/// Implement Paint
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		protected override void Paint(Graphics g, Rectangle bounds,
			CurrencyManager source,
			int rowNum) 
		{ 
			// Delegates to the overload with alignToRight set to false.
			Paint (g, bounds, source, rowNum, false);   
		}

		/// <summary>
		/// Implement Paint
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="alignToRight"></param>
		protected override void Paint(Graphics g, Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			bool alignToRight) 
		{ 
			// Fills the cell with a red background and draws blue text.
			Paint (g, bounds, source, rowNum, System.Drawing.Brushes.Red, 
				System.Drawing.Brushes.Blue, alignToRight);   
		}

		/// <summary>
		/// Implement Paint
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="backBrush"></param>
		/// <param name="foreBrush"></param>
		/// <param name="alignToRight"></param>
		protected override void Paint(Graphics g, Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			Brush backBrush,
			Brush foreBrush,
			bool alignToRight)
		{
			// The cell shows the display field of the matching row, or nothing if Find returns -1.
			object listItem = GetColumnValueAtRow(source,rowNum);
			int pos =Find(listItem);
			string text="";
			if(pos>=0 )
				text=ChoiceDataViewSource[pos][myComboBox.DisplayMember].ToString();
			Rectangle  Textbounds = bounds;
			g.FillRectangle(backBrush,Textbounds);
			// The text starts 2 pixels lower than the cell, and its height drops by the same
			// amount so it stays inside the cell.
			Textbounds.Offset(0,2);
			Textbounds.Height -=2;
			g.DrawString(text,DataGridTableStyle.DataGrid.Font,foreBrush,Textbounds);
		}

		/// <summary>
		/// Handle SetDataGridInColumn
		/// </summary>
		/// <param name="value"></param>
		protected override void SetDataGridInColumn(DataGrid value)
		{   
			// The box is detached from any previous grid before it joins the new one, so it
			// belongs to only one grid at a time.
			base.SetDataGridInColumn(value);
			if(myComboBox.Parent!=null)
				myComboBox.Parent.Controls.Remove(myComboBox);
			if(value != null)
			{
				
				value.Controls.Add(myComboBox);
			}
		}

		private void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			isEditing = true;
			this.ColumnStartedEditing(this.myComboBox);
		}
		/// <summary>
		/// The logger is looked up lazily from the form registered under the current thread's name
		/// and is cached once found. It writes only when this column's MappingName is "Type1".
		/// </summary>
		private void Log(string msg, System.Diagnostics.TraceLevel level)
		{
			if(_logger == null)
			{
				FormFDT frm = Startup.AllFDForms[System.Threading.Thread.CurrentThread.Name] as FormFDT;
				if(frm != null)
					_logger = frm.FDLogger;
			}
			if(_logger != null && this.MappingName.Equals("Type1"))
			{
				_logger.Write(msg, level);
			}
		}

	}

	/// <summary>
	/// Before editing, raises checkEnabled with the row number, -1 and true. If a handler sets
	/// EnableValue to false, the base Edit is skipped and the cell stays closed.
	/// </summary>
	public class DataGridEnabledTextBoxColumn : DataGridTextBoxColumn
	{
		public event CheckEnabledEventHandler checkEnabled;

		protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			bool enableStatus = true;
			if(this.checkEnabled != null)
			{
				DataGridEnableEventArgs args = new DataGridEnableEventArgs(rowNum,-1,enableStatus);
				checkEnabled(this, args);           
				enableStatus = args.EnableValue;
			}
			if (enableStatus)
				base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
		}
	}

	/// <summary>
	/// Check boxes turn their panels on and off. The properties let callers load and read the line
	/// feed, fixed line length and delimiter settings.
	/// </summary>
	public class FileSetting : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel pnlLineSetting;
		private System.Windows.Forms.Panel pnlDelimiterSetting;
		private System.Windows.Forms.Label lblFixedLineLen;
		private System.Windows.Forms.Label lblLinefeed;
		private System.Windows.Forms.CheckBox chkboxFileWithLines;
		private System.Windows.Forms.CheckBox chkboxFieldsWithDelimiters;
		private System.Windows.Forms.TextBox txtboxDilimiter;
		private System.Windows.Forms.Label lblDelimiter;
		private System.Windows.Forms.TextBox txtLineFeed;
		private System.Windows.Forms.TextBox txtLineLength;
		/// <summary>The last text of txtLineLength that parses as a line length.</summary>
		private string m_lineLengthText = "";

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public FileSetting()
		{
			// Required for designer support.
			InitializeComponent();
		}
		
		/// <summary>
		/// Releases the designer container, then lets the base class dispose the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if ( components != null ) 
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
			this.pnlLineSetting = new System.Windows.Forms.Panel();
			this.txtLineFeed = new System.Windows.Forms.TextBox();
			this.txtLineLength = new System.Windows.Forms.TextBox();
			this.lblFixedLineLen = new System.Windows.Forms.Label();
			this.lblLinefeed = new System.Windows.Forms.Label();
			this.pnlDelimiterSetting = new System.Windows.Forms.Panel();
			this.txtboxDilimiter = new System.Windows.Forms.TextBox();
			this.lblDelimiter = new System.Windows.Forms.Label();
			this.chkboxFileWithLines = new System.Windows.Forms.CheckBox();
			this.chkboxFieldsWithDelimiters = new System.Windows.Forms.CheckBox();
			this.pnlLineSetting.SuspendLayout();
			this.pnlDelimiterSetting.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlLineSetting
			// 
			this.pnlLineSetting.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.txtLineFeed,
            this.txtLineLength,
            this.lblFixedLineLen,
            this.lblLinefeed});
			this.pnlLineSetting.Enabled = false;
			this.pnlLineSetting.Location = new System.Drawing.Point(0, 20);
			this.pnlLineSetting.Name = "pnlLineSetting";
			this.pnlLineSetting.Size = new System.Drawing.Size(344, 50);
			this.pnlLineSetting.TabIndex = 3;
			// 
			// txtLineFeed
			// 
			this.txtLineFeed.Location = new System.Drawing.Point(160, 0);
			this.txtLineFeed.Name = "txtLineFeed";
			this.txtLineFeed.Size = new System.Drawing.Size(168, 20);
			this.txtLineFeed.TabIndex = 2;
			this.txtLineFeed.Tag = "Insertable";
			this.txtLineFeed.Text = "";
			// 
			// txtLineLength
			// 
			this.txtLineLength.Location = new System.Drawing.Point(160, 25);
			this.txtLineLength.Name = "txtLineLength";
			this.txtLineLength.Size = new System.Drawing.Size(168, 20);
			this.txtLineLength.TabIndex = 3;
			this.txtLineLength.Text = "";
			this.txtLineLength.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLineLength_KeyPress);
			this.txtLineLength.TextChanged += new System.EventHandler(this.txtLineLength_TextChanged);
			// 
			// lblFixedLineLen
			// 
			this.lblFixedLineLen.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblFixedLineLen.Location = new System.Drawing.Point(16, 25);
			this.lblFixedLineLen.Name = "lblFixedLineLen";
			this.lblFixedLineLen.Size = new System.Drawing.Size(124, 23);
			this.lblFixedLineLen.TabIndex = 2;
			this.lblFixedLineLen.Text = "Fixed Line Length";
			// 
			// lblLinefeed
			// 
			this.lblLinefeed.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLinefeed.Location = new System.Drawing.Point(16, 0);
			this.lblLinefeed.Name = "lblLinefeed";
			this.lblLinefeed.Size = new System.Drawing.Size(136, 23);
			this.lblLinefeed.TabIndex = 0;
			this.lblLinefeed.Text = "Line Feed";
			// 
			// pnlDelimiterSetting
			// 
			this.pnlDelimiterSetting.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.txtboxDilimiter,
            this.lblDelimiter});
			this.pnlDelimiterSetting.Enabled = false;
			this.pnlDelimiterSetting.Location = new System.Drawing.Point(0, 92);
			this.pnlDelimiterSetting.Name = "pnlDelimiterSetting";
			this.pnlDelimiterSetting.Size = new System.Drawing.Size(344, 24);
			this.pnlDelimiterSetting.TabIndex = 11;
			// 
			// txtboxDilimiter
			// 
			this.txtboxDilimiter.Location = new System.Drawing.Point(160, 0);
			this.txtboxDilimiter.Name = "txtboxDilimiter";
			this.txtboxDilimiter.Size = new System.Drawing.Size(168, 20);
			this.txtboxDilimiter.TabIndex = 10;
			this.txtboxDilimiter.Tag = "Insertable";
			this.txtboxDilimiter.Text = "";
			// 
			// lblDelimiter
			// 
			this.lblDelimiter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblDelimiter.Location = new System.Drawing.Point(16, 0);
			this.lblDelimiter.Name = "lblDelimiter";
			this.lblDelimiter.TabIndex = 2;
			this.lblDelimiter.Text = "Delimiter";
			// 
			// chkboxFileWithLines
			// 
			this.chkboxFileWithLines.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.chkboxFileWithLines.Location = new System.Drawing.Point(0, 0);
			this.chkboxFileWithLines.Name = "chkboxFileWithLines";
			this.chkboxFileWithLines.Size = new System.Drawing.Size(280, 16);
			this.chkboxFileWithLines.TabIndex = 1;
			this.chkboxFileWithLines.Text = "Line Breakers";
			this.chkboxFileWithLines.CheckedChanged += new System.EventHandler(this.chkboxFileWithLines_CheckedChanged);
			// 
			// chkboxFieldsWithDelimiters
			// 
			this.chkboxFieldsWithDelimiters.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.chkboxFieldsWithDelimiters.Location = new System.Drawing.Point(0, 64);
			this.chkboxFieldsWithDelimiters.Name = "chkboxFieldsWithDelimiters";
			this.chkboxFieldsWithDelimiters.Size = new System.Drawing.Size(248, 24);
			this.chkboxFieldsWithDelimiters.TabIndex = 9;
			this.chkboxFieldsWithDelimiters.Text = "Delimited Fields";
			this.chkboxFieldsWithDelimiters.CheckedChanged += new System.EventHandler(this.chkboxFieldsWithDelimiters_CheckedChanged);
			// 
			// FileSetting
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnlLineSetting,
            this.pnlDelimiterSetting,
            this.chkboxFileWithLines,
            this.chkboxFieldsWithDelimiters});
			this.Name = "FileSetting";
			this.Size = new System.Drawing.Size(504, 288);
			this.pnlLineSetting.ResumeLayout(false);
			this.pnlDelimiterSetting.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Checking the box enables the line panel and moves focus to the line feed box. Unchecking
		/// it keeps the texts and only disables the panel.
		/// </summary>
		private void chkboxFileWithLines_CheckedChanged(object sender, System.EventArgs e)
		{
			this.pnlLineSetting.Enabled = this.chkboxFileWithLines.Checked;
			if(this.pnlLineSetting.Enabled)
				this.txtLineFeed.Focus();
		}

		private void chkboxFieldsWithDelimiters_CheckedChanged(object sender, System.EventArgs e)
		{
			this.pnlDelimiterSetting.Enabled = this.chkboxFieldsWithDelimiters.Checked;
			if(this.pnlDelimiterSetting.Enabled)
				this.txtboxDilimiter.Focus();
		}

		/// <summary>
		/// Backspace always passes. Any other key is rejected unless the resulting text parses as
		/// an int, so a non-digit is rejected both by the digit check and by the parse.
		/// </summary>
		private void txtLineLength_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == '\b')
				return;
			if(!char.IsDigit(e.KeyChar))
				e.Handled = true;
			try
			{
				// Build the text as it would look after the key replaces the current selection.
				// Parsing it rejects input that overflows int: "2147483647" plus another digit
				// fails and is discarded. This keeps the FixedLineLength getter from throwing.
				string snew = this.txtLineLength.Text.Substring(0,this.txtLineLength.SelectionStart)
					+ e.KeyChar.ToString()
					+ this.txtLineLength.Text.Substring(this.txtLineLength.SelectionStart + this.txtLineLength.SelectionLength,
					this.txtLineLength.Text.Length-this.txtLineLength.SelectionStart - this.txtLineLength.SelectionLength);
				int ilen = int.Parse(snew);
			}
			catch
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Text pasted into the box passes the KeyPress filter: a text that is not a whole number
		/// in int range is undone, so the FixedLineLength getter does not throw.
		/// </summary>
		private void txtLineLength_TextChanged(object sender, System.EventArgs e)
		{
			// NumberStyles.None allows no sign or whitespace, so "-5" or " 12" is undone.
			// Restoring the old text raises this handler again, and that text passes.
			int len;
			if(this.txtLineLength.Text.Length == 0 || int.TryParse(this.txtLineLength.Text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out len))
				m_lineLengthText = this.txtLineLength.Text;
			else
				this.txtLineLength.Text = m_lineLengthText;
		}

		#region public method

		/// <summary>
		/// Each label and check box caption is loaded from the given resource manager under a fixed
		/// key.
		/// </summary>
		public void Localize(System.Resources.ResourceManager rm)
		{
			this.chkboxFileWithLines.Text = rm.GetString("FD_TXT_FILEWITHLINES_20");
			this.chkboxFieldsWithDelimiters.Text = rm.GetString("FD_TXT_FIELDSDELIMITED_20");
			this.lblDelimiter.Text = rm.GetString("FD_TXT_DELIMITER_20");
			this.lblLinefeed.Text = rm.GetString("FD_TXT_LINEFEED_20");
			this.lblFixedLineLen.Text = rm.GetString("FD_TXT_LINELENGTH_20");
		}
		#endregion

		#region property

		public bool FileWithLines
		{
			set
			{
				// The setter clears both line texts. Set this flag before LineFeed and
				// FixedLineLength, or their values are wiped.
				this.chkboxFileWithLines.Checked = value;
				this.pnlLineSetting.Enabled = value;
				this.txtLineFeed.Text = "";
				this.txtLineLength.Text = "";
			}
			get
			{
				return this.chkboxFileWithLines.Checked;
			}
		}

		public string LineFeed
		{
			set
			{
				this.txtLineFeed.Text = value;
			}
			get
			{
				return this.txtLineFeed.Text;
			}
		}

		public int FixedLineLength
		{
			set
			{
				// -1 means no fixed length and is shown as an empty box. Other negative values are
				// written as text, and TextChanged then reverts them to the previous text.
				if(value == -1)
				{
					this.txtLineLength.Text = "";
					return;
				}
				this.txtLineLength.Text = value.ToString();
			}
			get
			{
				// An empty box reads back as -1, which matches the setter.
				if(this.txtLineLength.Text.Length == 0)
					return -1;
				// The KeyPress filter and the TextChanged check keep this text digits-only and
				// within int range. Text set through the setter is likewise a formatted int.
				return int.Parse(this.txtLineLength.Text);
			}
		}

		public bool FieldsWithDelimiter
		{
			// Clears the delimiter text, so FieldDelimiter must be set after this flag.
			set
			{
				this.chkboxFieldsWithDelimiters.Checked = value;
				this.pnlDelimiterSetting.Enabled = value;
				this.txtboxDilimiter.Text = "";
			}
			get
			{
				return this.chkboxFieldsWithDelimiters.Checked;
			}
		}

		public string FieldDelimiter
		{
			set
			{
				this.txtboxDilimiter.Text = value;
			}
			get
			{
				return this.txtboxDilimiter.Text;
			}
		}
		#endregion
	}
}
