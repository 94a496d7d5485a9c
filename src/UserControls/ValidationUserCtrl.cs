/*
 * A user control for one validation rule: a DataGrid of condition rows, a choice between warning
 * and error when the condition fails, and a message box. The constructor builds an unbound
 * DataTable of five text columns and a matching table style. The SizeChanged handler and Localize
 * both reach that style through TableStyles[0], so DrawValidationTable must run before either.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace FormatDefinition.UserControls
{
	public delegate void CheckEnabledEventHandler(object sender, DataGridEnableEventArgs e);
	/// <summary>
	/// Summary description for ValidationUserCtrl.
	/// </summary>
	public class ValidationUserCtrl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.DataGrid dgValidation;
		private System.Windows.Forms.TextBox tboxMsg;
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.RadioButton rbtnError;
		private System.Windows.Forms.RadioButton rbtnWarn;
		private System.Windows.Forms.Label lblPrompt;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ValidationUserCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Must follow InitializeComponent, which creates the dgValidation grid that the table
			// and style attach to.
			DrawValidationTable();

		}
		private void DrawValidationTable()
		{
			// These column names are the MappingName values of the style columns below; a style
			// column binds only to a column whose name matches exactly.
			DataTable validationTable = new DataTable();
			DataColumn operator1Col = new DataColumn("Operator1");
			DataColumn arg1Col = new DataColumn("Arg11");
			DataColumn arg2Col = new DataColumn("Arg12");
			DataColumn typeCol = new DataColumn("Type1");
			DataColumn operator2Col = new DataColumn("Operator2");

			validationTable.Columns.Add(operator1Col);
			validationTable.Columns.Add(arg1Col);
			validationTable.Columns.Add(arg2Col);
			validationTable.Columns.Add(typeCol);
			validationTable.Columns.Add(operator2Col);

			this.dgValidation.DataSource = validationTable;

			DataGridTableStyle tblStyle = new DataGridTableStyle();
			DataGridTextBoxColumn colOp1 = new DataGridTextBoxColumn();
			colOp1.HeaderText = "Operator";
			colOp1.MappingName = "Operator1";
			// Empty NullText makes cells with no value show blank rather than the grid's default
			// null text.
			colOp1.NullText = "";
			
			DataGridTextBoxColumn colArg1 = new DataGridTextBoxColumn();
			colArg1.HeaderText = "Arg1";
			colArg1.MappingName = "Arg11";
			colArg1.NullText = "";

			DataGridTextBoxColumn colArg2 = new DataGridTextBoxColumn();
			colArg2.HeaderText = "Arg2";
			colArg2.MappingName = "Arg12";
			colArg2.NullText = "";

			DataGridTextBoxColumn colType = new DataGridTextBoxColumn();
			colType.HeaderText = "Type";
			colType.MappingName = "Type1";
			colType.NullText = "";

			DataGridTextBoxColumn colOp2 = new DataGridTextBoxColumn();
			colOp2.HeaderText = "And/Or";
			colOp2.MappingName = "Operator2";
			colOp2.NullText = "";

			// The order of addition fixes the indexes 0 to 4 that Localize uses for header text.
			tblStyle.GridColumnStyles.Add(colOp1);
			tblStyle.GridColumnStyles.Add(colArg1);
			tblStyle.GridColumnStyles.Add(colArg2);
			tblStyle.GridColumnStyles.Add(colType);
			tblStyle.GridColumnStyles.Add(colOp2);

			tblStyle.SelectionBackColor = Color.FromArgb(255, 207, 49);
			tblStyle.BackColor = Color.FromArgb(253, 253, 243);
			// Alternating rows use the same colour, so the rows are not striped.
			tblStyle.AlternatingBackColor = tblStyle.BackColor;
			tblStyle.GridLineColor = Color.FromArgb(239, 235, 222);
			// The initial width splits the grid five ways, e.g. 380 / 5 = 76 pixels.
			tblStyle.PreferredColumnWidth = this.dgValidation.Width/5;

			this.dgValidation.TableStyles.Add(tblStyle);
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
			this.dgValidation = new System.Windows.Forms.DataGrid();
			this.tboxMsg = new System.Windows.Forms.TextBox();
			this.lblMsg = new System.Windows.Forms.Label();
			this.rbtnError = new System.Windows.Forms.RadioButton();
			this.rbtnWarn = new System.Windows.Forms.RadioButton();
			this.lblPrompt = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dgValidation)).BeginInit();
			this.SuspendLayout();
			// 
			// dgValidation
			// 
			this.dgValidation.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.dgValidation.CaptionVisible = false;
			this.dgValidation.DataMember = "";
			this.dgValidation.Dock = System.Windows.Forms.DockStyle.Top;
			this.dgValidation.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgValidation.Location = new System.Drawing.Point(0, 0);
			this.dgValidation.Name = "dgValidation";
			this.dgValidation.Size = new System.Drawing.Size(380, 72);
			this.dgValidation.TabIndex = 0;
			this.dgValidation.SizeChanged += new System.EventHandler(this.dgValidation_SizeChanged);
			// 
			// tboxMsg
			// 
			this.tboxMsg.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)); 
			this.tboxMsg.Location = new System.Drawing.Point(144, 136);
			this.tboxMsg.Multiline = true;
			this.tboxMsg.Name = "tboxMsg";
			this.tboxMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tboxMsg.Size = new System.Drawing.Size(240, 56);
			this.tboxMsg.TabIndex = 3;
			this.tboxMsg.Text = "";
			// 
			// lblMsg
			// 
			this.lblMsg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblMsg.Location = new System.Drawing.Point(0, 136);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(136, 23);
			this.lblMsg.TabIndex = 11;
			this.lblMsg.Text = "With Message";
			// 
			// rbtnError
			// 
			this.rbtnError.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbtnError.Location = new System.Drawing.Point(0, 116);
			this.rbtnError.Name = "rbtnError";
			this.rbtnError.Size = new System.Drawing.Size(136, 20);
			this.rbtnError.TabIndex = 2;
			this.rbtnError.Text = "Error";
			// 
			// rbtnWarn
			// 
			this.rbtnWarn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbtnWarn.Location = new System.Drawing.Point(0, 96);
			this.rbtnWarn.Name = "rbtnWarn";
			this.rbtnWarn.Size = new System.Drawing.Size(136, 20);
			this.rbtnWarn.TabIndex = 1;
			this.rbtnWarn.Text = "Warning";
			// 
			// lblPrompt
			// 
			this.lblPrompt.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblPrompt.Location = new System.Drawing.Point(0, 80);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.Size = new System.Drawing.Size(384, 23);
			this.lblPrompt.TabIndex = 8;
			this.lblPrompt.Text = "System Response When Condition is Not Met";
			// 
			// ValidationUserCtrl
			// 
			this.Controls.Add(this.dgValidation);
			this.Controls.Add(this.tboxMsg);
			this.Controls.Add(this.lblMsg);
			this.Controls.Add(this.rbtnError);
			this.Controls.Add(this.rbtnWarn);
			this.Controls.Add(this.lblPrompt);
			this.DockPadding.Right = 20;
			this.Name = "ValidationUserCtrl";
			this.Size = new System.Drawing.Size(400, 208);
			((System.ComponentModel.ISupportInitialize)(this.dgValidation)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void dgValidation_SizeChanged(object sender, System.EventArgs e)
		{
			// Each resize sets every column to a sixth of the grid width with integer division,
			// e.g. 380 / 6 = 63, replacing the preferred width from DrawValidationTable.
			foreach(DataGridColumnStyle style in this.dgValidation.TableStyles[0].GridColumnStyles)
			{
				style.Width = this.dgValidation.Width/6;
			}
		}
		public void Localize(System.Resources.ResourceManager rm)
		{
			// Labels and radio buttons take their text from the resource manager; the grid headers
			// are then set by column index.
			this.lblPrompt.Text = rm.GetString("FD_TXT_VALIDATION_OPERATOR_75");
			this.lblMsg.Text = rm.GetString("FD_TXT_VALIDATION_MESSAGE_20");
			this.rbtnError.Text = rm.GetString("FD_TXT_VALIDATION_ERROR_12");
			this.rbtnWarn.Text = rm.GetString("FD_TXT_VALIDATION_WARNING_12");
			this.dgValidation.TableStyles[0].GridColumnStyles[0].HeaderText =	rm.GetString("FD_TXT_VALIDATION_OPERATOR_12");
			this.dgValidation.TableStyles[0].GridColumnStyles[1].HeaderText =	rm.GetString("FD_TXT_VALIDATION_ARGUMENT1_5");
			this.dgValidation.TableStyles[0].GridColumnStyles[2].HeaderText =	rm.GetString("FD_TXT_VALIDATION_ARGUMENT2_5");
			this.dgValidation.TableStyles[0].GridColumnStyles[3].HeaderText =	rm.GetString("FD_TXT_VALIDATION_TYPE_6");
			this.dgValidation.TableStyles[0].GridColumnStyles[4].HeaderText =	rm.GetString("FD_TXT_VALIDATION_AND_OR_8");
		}
	}
}
