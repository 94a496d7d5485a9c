/*
 * Welcome dialog that offers a choice between a new format and an existing one, then runs the
 * matching menu handler of the FormFDT passed in. The texts come from the given resource manager
 * after the designer layout is built. OK has no DialogResult of its own, so the dialog closes with
 * OK only after btnOK_Click has run the handler. Cancel and Escape close it with Cancel without
 * calling the FormFDT.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace FormatDefinition
{
	/// <summary>
	/// Shown when a Format Definition window opens: creates a new format or opens an existing one.
	/// </summary>
	public class FormWelcome : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblWelcome;
		private System.Windows.Forms.RadioButton rbNew;
		private System.Windows.Forms.RadioButton rbOpen;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The window whose New and Open handlers the OK button forwards to.
		/// </summary>
		private FormFDT m_frmFDT;

		public FormWelcome(FormFDT fdt, ResourceManager rm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_frmFDT = fdt;
			this.Text = rm.GetString("FD_TXT_WELCOME_TITLE_45");
			lblWelcome.Text = rm.GetString("FD_TXT_WELCOME_TEXT_100");
			rbNew.Text = rm.GetString("FD_TXT_WELCOME_NEW_40");
			rbOpen.Text = rm.GetString("FD_TXT_WELCOME_OPEN_40");
			btnOK.Text = rm.GetString("FD_TXT_WELCOME_BTN1_8");
			btnCancel.Text = rm.GetString("FD_TXT_WELCOME_BTN2_8");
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
			this.lblWelcome = new System.Windows.Forms.Label();
			this.rbNew = new System.Windows.Forms.RadioButton();
			this.rbOpen = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblWelcome
			// 
			this.lblWelcome.Location = new System.Drawing.Point(16, 8);
			this.lblWelcome.Name = "lblWelcome";
			this.lblWelcome.Size = new System.Drawing.Size(320, 32);
			this.lblWelcome.TabIndex = 0;
			this.lblWelcome.Text = "What do you want to do?";
			// 
			// rbNew
			// 
			this.rbNew.Checked = true;
			this.rbNew.Location = new System.Drawing.Point(20, 40);
			this.rbNew.Name = "rbNew";
			this.rbNew.Size = new System.Drawing.Size(316, 24);
			this.rbNew.TabIndex = 1;
			this.rbNew.TabStop = true;
			this.rbNew.Text = "Create a new format";
			// 
			// rbOpen
			// 
			this.rbOpen.Location = new System.Drawing.Point(20, 64);
			this.rbOpen.Name = "rbOpen";
			this.rbOpen.Size = new System.Drawing.Size(316, 24);
			this.rbOpen.TabIndex = 2;
			this.rbOpen.Text = "Open an existing format";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(164, 100);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(252, 100);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// FormWelcome
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(348, 135);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.rbOpen);
			this.Controls.Add(this.rbNew);
			this.Controls.Add(this.lblWelcome);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormWelcome";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// rbNew starts checked, so pressing Enter without changing the choice creates a new
		/// format.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (rbNew.Checked)
				m_frmFDT.miNew_Click(sender, e);
			else
				m_frmFDT.miOpen_Click(sender, e);
			// This is set only after the handler returns, which closes the dialog with OK whatever
			// the handler did. If the handler throws, this line is skipped and the dialog stays
			// open.
			this.DialogResult = DialogResult.OK;
		}
	}
}
