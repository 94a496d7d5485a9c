using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Resources;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Summary description for GroupBox.
	/// </summary>
	public class GroupBox : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		private string m_text;
		private Color m_fillcolor;

		public GroupBox()
		{	
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public GroupBox(string text)
		{	
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_text = text;
		}

		public GroupBox(string text, Color fillcolor, int dockall)
		{	
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_text = text;
			m_fillcolor = fillcolor;
			this.DockPadding.All = dockall;
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// dimensions
			int left_start = 0, left_top = 6;
			// Dark lines run along x/y of 0 and Width-2/Height-2, and light lines are offset by
			// one, so both fit inside the client area and give an etched look.
			int right_end = this.Width-2, right_btm = 6;
			int bottom_start = 0, bottom_end = this.Height-2;
			int right_end2 = this.Width-2, bottom_end2 = this.Height-2;
			
			// calculate width of text
			int text_size = Convert.ToInt32(g.MeasureString(m_text, this.Font).Width);
			// The caption starts 4 pixels in so it overlaps the top line at y=6 and does not touch
			// the left corner.
			int text_start = 4;

			// backlighting filling
			SolidBrush fillcolor = new SolidBrush(m_fillcolor);
			SolidBrush controldark = new SolidBrush(SystemColors.ControlDark);
			SolidBrush white = new SolidBrush(Color.White);
			// The fill starts at y=7, just under the top line, and is Height-8 tall, so the
			// caption drawn at y=0 sits partly above the filled area.
			Rectangle rectangle = new Rectangle(left_start, left_top + 1, this.Width - 2, this.Height - 8);
			
			g.FillRectangle(fillcolor, rectangle);
			g.DrawString(m_text, this.Font, Brushes.Black, text_start, 0);

			// draw frame 
			Pen lightpen = new Pen(white, 1);
			g.DrawLine (lightpen, new Point(left_start + 1, left_top + 1), new Point(bottom_start + 1, bottom_end + 1));				// Left Line1
			g.DrawLine (lightpen, new Point(bottom_start + 1, bottom_end + 1), new Point(right_end2 + 1, bottom_end2 + 1));			// Bottom Line1
			g.DrawLine (lightpen, new Point(right_end2 + 1, bottom_end2 + 1), new Point(right_end + 1, right_btm + 1));				// Right Line1

			// The top edge is split at the caption: it stops at x=4 and resumes at 4 plus the
			// measured text width, leaving a gap where the caption sits. A 60-pixel caption leaves
			// pixels 4 to 64 open.
			g.DrawLine (lightpen, new Point(left_start + 1, left_top + 1), new Point(text_start + 1, 7));				// Text Line1
			g.DrawLine (lightpen, new Point(text_start + text_size + 1, 7), new Point(right_end + 1, right_btm + 1));					// Text Line2

			Pen darkpen = new Pen(controldark, 1);
			g.DrawLine (darkpen, new Point(left_start, left_top), new Point(bottom_start, bottom_end));				// Left Line
			g.DrawLine (darkpen, new Point(bottom_start, bottom_end), new Point(right_end2, bottom_end2));			// Bottom Line
			g.DrawLine (darkpen, new Point(right_end2, bottom_end2), new Point(right_end, right_btm));				// Right Line

			g.DrawLine (darkpen, new Point(left_start, left_top), new Point(text_start, 6));				// Text Line1
			g.DrawLine (darkpen, new Point(text_start + text_size, 6), new Point(right_end, right_btm));					// Text Line2

			lightpen.Dispose();
			darkpen.Dispose();
			fillcolor.Dispose();
			controldark.Dispose();
			white.Dispose();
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "GroupBox";
			this.Size = new System.Drawing.Size(344, 552);
			this.SizeChanged += new System.EventHandler(this.GroupBox_SizeChanged);
		}
		#endregion

		private void GroupBox_SizeChanged(object sender, System.EventArgs e)
		{
			// The drawn frame depends on Width and Height, so the whole control is repainted on
			// every resize, not only the newly exposed strip.
			this.Invalidate(new System.Drawing.Rectangle(0,0, this.Width, this.Height));
		}

		#region Properties
		public string Caption
		{
			set
			{
				// The caption is repainted at once, with the gap in the top line.
				m_text = value;
				this.Invalidate();
			}
			get
			{
				return m_text;
			}
		}

		public Color FillingColor
		{
			set
			{
				m_fillcolor = value;
			}
			get
			{
				return m_fillcolor;
			}
		}
		#endregion

		protected void Localize(ResourceManager rm)
		{
			m_text			= rm.GetString("FD_TXT_FORMAT_TREE_20");

			// Refresh repaints at once so the loaded caption shows straight away.
			this.Refresh();
		}
	}
}
