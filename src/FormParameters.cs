/*
 * Dialog that edits one value, the company currency, of the form that owns it. The owner must be a
 * FormDataView. On Load, the texts are localized through that owner's ParentForm resource manager
 * and the box is filled from its current value. OK writes the box back. Cancel closes without
 * writing, because only btnOK has a Click handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace FormatDefinition
{
	/// <summary>
	/// Edits the system parameters of the data preview that owns it (FormDataView).
	/// </summary>
	public class FormParameters : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCompanyCurrency;
		private System.Windows.Forms.TextBox tboxCompanyCurrency;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormParameters()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblCompanyCurrency = new System.Windows.Forms.Label();
			this.tboxCompanyCurrency = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblCompanyCurrency
			// 
			this.lblCompanyCurrency.Location = new System.Drawing.Point(16, 19);
			this.lblCompanyCurrency.Name = "lblCompanyCurrency";
			this.lblCompanyCurrency.Size = new System.Drawing.Size(128, 16);
			this.lblCompanyCurrency.TabIndex = 0;
			this.lblCompanyCurrency.Text = "Company Currency";
			// 
			// tboxCompanyCurrency
			// 
			this.tboxCompanyCurrency.Location = new System.Drawing.Point(152, 16);
			this.tboxCompanyCurrency.Name = "tboxCompanyCurrency";
			this.tboxCompanyCurrency.Size = new System.Drawing.Size(184, 20);
			this.tboxCompanyCurrency.TabIndex = 1;
			this.tboxCompanyCurrency.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(168, 52);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(256, 52);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// FormParameters
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(348, 86);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tboxCompanyCurrency);
			this.Controls.Add(this.lblCompanyCurrency);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormParameters";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.FormParameters_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// This runs at Load rather than in the constructor because Owner is read here. An owner
		/// that is not a FormDataView makes the cast throw InvalidCastException.
		/// </summary>
		private void FormParameters_Load(object sender, System.EventArgs e)
		{
			FormDataView fdv = (FormDataView)this.Owner;
			ResourceManager rm = fdv.ParentForm.FDResourceManager;
			this.Text = rm.GetString("FD_TXT_INPUT_PARAMETER_40");
			lblCompanyCurrency.Text = rm.GetString("FD_TXT_PARAMETER_CURRENCY_20");
			btnOK.Text = rm.GetString("FD_TXT_WELCOME_BTN1_8");
			btnCancel.Text = rm.GetString("FD_TXT_WELCOME_BTN2_8");
			tboxCompanyCurrency.Text = fdv.ParameterCompanyCurrency;
		}

		/// <summary>
		/// This runs before the dialog closes with the OK result set on btnOK. The text is stored
		/// exactly as typed, including an empty string.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			((FormDataView)this.Owner).ParameterCompanyCurrency = tboxCompanyCurrency.Text;
		}
	}
}
