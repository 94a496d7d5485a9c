/*
 * Modal dialog that tells the user a node is already mapped to a target and asks whether to
 * replace that mapping or duplicate the target. The caller reads the choice from the value
 * ShowDialog returns: Yes for replace, No for duplicate, Cancel for Cancel, because each radio
 * button's CheckedChanged handler rewrites the OK button's DialogResult. The constructor loads all
 * visible text from the ResourceManager, then resizes the label and form to fit it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Resources;

namespace FormatDefinition
{
	/// <summary>
	/// Summary description for FormMappingAction.
	/// </summary>
	public class FormMappingAction : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelTip;
		private System.Windows.Forms.Panel pnlAction;
		private System.Windows.Forms.RadioButton rbReplace;
		private System.Windows.Forms.Label lblTip2;
		private System.Windows.Forms.RadioButton rbDuplicate;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormMappingAction(ResourceManager rm, string oldNode, string target)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			string s = rm.GetString("FD_TXT_PROMPT_MAP_ACTION_LN1_100");
			// The resource string's {0} receives oldNode and {1} receives target.
			labelTip.Text = string.Format(s, oldNode, target);

			SizeF size;
			using (Graphics g = this.CreateGraphics())
				size = g.MeasureString (labelTip.Text, labelTip.Font, labelTip.Width);
			// Height is the measured height times the ceiling of measured width over label width,
			// e.g. a 300 by 26 block in the 320-wide label gives ceil(0.94) = 1, so 26 pixels.
			labelTip.Height = (int) (Math.Ceiling ((double) (size.Width / labelTip.Width)) * size.Height);
			// Keeps the panel 4 pixels below the label however tall the label becomes.
			pnlAction.Top = labelTip.Top + labelTip.Height + 4;

			lblTip2.Text = rm.GetString ("FD_TXT_PROMPT_MAP_ACTION_LN2_100");
			rbDuplicate.Text = rm.GetString ("FD_TXT_MAP_ACTION_DUPLICATE_50");
			rbReplace.Text = rm.GetString ("FD_TXT_MAP_ACTION_REPLACE_50");

			btnOK.Text = rm.GetString ("FD_TXT_WELCOME_BTN1_8");
			btnCancel.Text = rm.GetString ("FD_TXT_WELCOME_BTN2_8");

			if (pnlAction.Bottom >= ClientSize.Height)
			{
				// The designer fixes both size limits at 360 by 160, so they must grow before
				// ClientSize can; e.g. panel bottom 150 against client height 135 raises the
				// height limit by 15.
				this.MaximumSize = new Size (this.MaximumSize.Width, this.Height + pnlAction.Bottom - ClientSize.Height);
				this.MinimumSize = this.MaximumSize;
				ClientSize = new Size (ClientSize.Width, pnlAction.Bottom);
			}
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
			this.labelTip = new System.Windows.Forms.Label();
			this.pnlAction = new System.Windows.Forms.Panel();
			this.rbReplace = new System.Windows.Forms.RadioButton();
			this.lblTip2 = new System.Windows.Forms.Label();
			this.rbDuplicate = new System.Windows.Forms.RadioButton();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.pnlAction.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelTip
			// 
			this.labelTip.Location = new System.Drawing.Point(16, 8);
			this.labelTip.Name = "labelTip";
			this.labelTip.Size = new System.Drawing.Size(320, 32);
			this.labelTip.TabIndex = 4;
			this.labelTip.Text = "A node (\'{0}\') is mapped to the target (\'{1}\').";
			// 
			// pnlAction
			// 
			this.pnlAction.Controls.Add(this.rbReplace);
			this.pnlAction.Controls.Add(this.lblTip2);
			this.pnlAction.Controls.Add(this.rbDuplicate);
			this.pnlAction.Controls.Add(this.btnCancel);
			this.pnlAction.Controls.Add(this.btnOK);
			this.pnlAction.Location = new System.Drawing.Point(16, 40);
			this.pnlAction.Name = "pnlAction";
			this.pnlAction.Size = new System.Drawing.Size(336, 96);
			this.pnlAction.TabIndex = 8;
			// 
			// rbReplace
			// 
			this.rbReplace.Checked = true;
			this.rbReplace.Location = new System.Drawing.Point(4, 16);
			this.rbReplace.Name = "rbReplace";
			this.rbReplace.Size = new System.Drawing.Size(272, 24);
			this.rbReplace.TabIndex = 10;
			this.rbReplace.TabStop = true;
			this.rbReplace.Text = "Replace the original mapping";
			this.rbReplace.CheckedChanged += new System.EventHandler(this.rbReplace_CheckedChanged);
			// 
			// lblTip2
			// 
			this.lblTip2.Location = new System.Drawing.Point(0, 0);
			this.lblTip2.Name = "lblTip2";
			this.lblTip2.Size = new System.Drawing.Size(320, 24);
			this.lblTip2.TabIndex = 12;
			this.lblTip2.Text = "What do you want to do?";
			// 
			// rbDuplicate
			// 
			this.rbDuplicate.Location = new System.Drawing.Point(4, 40);
			this.rbDuplicate.Name = "rbDuplicate";
			this.rbDuplicate.Size = new System.Drawing.Size(272, 24);
			this.rbDuplicate.TabIndex = 11;
			this.rbDuplicate.Text = "Duplicate the target";
			this.rbDuplicate.CheckedChanged += new System.EventHandler(this.rbDuplicate_CheckedChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(236, 64);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnOK.Location = new System.Drawing.Point(148, 64);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "OK";
			// 
			// FormMappingAction
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(354, 135);
			this.Controls.Add(this.pnlAction);
			this.Controls.Add(this.labelTip);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(360, 160);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(360, 160);
			this.Name = "FormMappingAction";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.pnlAction.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void rbReplace_CheckedChanged(object sender, System.EventArgs e)
		{
			// Yes tells the caller to replace the original mapping.
			btnOK.DialogResult = System.Windows.Forms.DialogResult.Yes;
		}

		private void rbDuplicate_CheckedChanged(object sender, System.EventArgs e)
		{
			btnOK.DialogResult = System.Windows.Forms.DialogResult.No;
		}
	}
}
