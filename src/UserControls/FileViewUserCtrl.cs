using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FormatDefinition.Data;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Shows a sample bank statement file and highlights what the selected node matches in it.
	/// </summary>
	public class FileViewUserCtrl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lblPath;
		private System.Windows.Forms.TextBox tboxPath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.RichTextBox rtboxFile;
		private System.Windows.Forms.OpenFileDialog openFileDlg;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private static readonly Color s_highlightColor = Color.FromArgb(255, 207, 49);
		/// <summary>
		/// Files of this many characters or more are read and searched with the progress window.
		/// </summary>
		private const long LONG_TEXT = 100000;

		private FormFDT m_frmFDT;
		private bool m_enablePreview = true;
		private ResourceManager m_resMngr;
		private string m_text;
		private string m_path;
		/// <summary>
		/// The highlighted ranges, each {start, length} in the file text.
		/// </summary>
		private ArrayList m_highlighted = new ArrayList();
		private bool m_busy;
		private Form m_progressWindow;

		public FileViewUserCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Properties

		public new FormFDT ParentForm
		{
			get { return m_frmFDT; }
			set { m_frmFDT = value; }
		}

		public bool EnablePreview
		{
			get { return m_enablePreview; }
			set { m_enablePreview = value; }
		}

		/// <summary>
		/// The text of the loaded sample file; null when none is loaded.
		/// </summary>
		public string SampleBankStatement
		{
			get { return m_text; }
		}

		/// <summary>
		/// The full path of the loaded sample file; null when none is loaded.
		/// </summary>
		public string SampleBankStatementPath
		{
			get { return m_path; }
		}

		public bool ShowProgress
		{
			get { return m_progressWindow != null; }
		}

		#endregion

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
			this.lblPath = new System.Windows.Forms.Label();
			this.tboxPath = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.rtboxFile = new System.Windows.Forms.RichTextBox();
			this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// lblPath
			// 
			this.lblPath.Location = new System.Drawing.Point(0, 4);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(80, 16);
			this.lblPath.TabIndex = 0;
			this.lblPath.Text = "File Path";
			// 
			// tboxPath
			// 
			this.tboxPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tboxPath.Location = new System.Drawing.Point(80, 0);
			this.tboxPath.Name = "tboxPath";
			this.tboxPath.ReadOnly = true;
			this.tboxPath.Size = new System.Drawing.Size(216, 20);
			this.tboxPath.TabIndex = 1;
			this.tboxPath.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Location = new System.Drawing.Point(304, 0);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(72, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// rtboxFile
			// 
			this.rtboxFile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rtboxFile.DetectUrls = false;
			this.rtboxFile.Font = new System.Drawing.Font("Courier New", 9F);
			this.rtboxFile.HideSelection = false;
			this.rtboxFile.Location = new System.Drawing.Point(0, 28);
			this.rtboxFile.Name = "rtboxFile";
			this.rtboxFile.ReadOnly = true;
			this.rtboxFile.Size = new System.Drawing.Size(376, 172);
			this.rtboxFile.TabIndex = 3;
			this.rtboxFile.Text = "";
			this.rtboxFile.WordWrap = false;
			this.rtboxFile.SelectionChanged += new System.EventHandler(this.rtboxFile_SelectionChanged);
			// 
			// openFileDlg
			// 
			this.openFileDlg.Filter = "Text Documents (*.txt)|*.txt|All Files|*.*";
			// 
			// FileViewUserCtrl
			// 
			this.Controls.Add(this.rtboxFile);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.tboxPath);
			this.Controls.Add(this.lblPath);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Name = "FileViewUserCtrl";
			this.Size = new System.Drawing.Size(376, 200);
			this.ResumeLayout(false);
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Runs before ParentForm is set, so the manager is kept for the progress window.
		/// </summary>
		public void Localize(ResourceManager rm)
		{
			m_resMngr = rm;
			lblPath.Text = rm.GetString("FD_TXT_FILEVIEW_PATH_15");
			btnBrowse.Text = rm.GetString("FD_TXT_FILEVIEW_PATHBROWSE_9");
		}

		/// <summary>
		/// Highlights in the file text every range that the node matches, following the chain of
		/// nodes from the root's child down to the node with the rules of the data preview.
		/// </summary>
		public void FindNode(Node node)
		{
			if (!m_enablePreview || m_text == null || node == null)
				return;

			BeginProgress(m_text.Length);
			try
			{
				ClearHighlight();
				if (node is Root || node is TechnicalField || node is AtomField)
					return;

				ArrayList chain = new ArrayList();
				for (IData nd = node; nd != null && !(nd is Root); nd = nd.Parent)
					chain.Insert(0, nd);

				// Each range is {start, length} in the file text.
				ArrayList ranges = new ArrayList();
				ranges.Add(new int[] { 0, m_text.Length });
				foreach (NormalNode nd in chain)
				{
					Regex reg = new Regex(nd.Regex);
					ArrayList found = new ArrayList();
					foreach (int[] range in ranges)
						MatchRanges(reg, nd, range[0], m_text.Substring(range[0], range[1]), found);
					ranges = found;
				}

				Highlight(ranges);
				m_frmFDT.DisplayMatchResult(string.Format(m_resMngr.GetString("FD_TXT_FILEVIEW_MATCHES_40"), ranges.Count));
			}
			catch (Exception err)
			{
				m_frmFDT.FDLogger.Write("Finding node '" + node.Name + "' in the file view failed, regex is " + node.Regex + "\r\n" + err.ToString(),
					System.Diagnostics.TraceLevel.Error);
			}
			finally
			{
				EndProgress();
			}
		}

		/// <summary>
		/// Reads the loaded file again with the code page given and highlights the selected node.
		/// </summary>
		public void RefreshFileView(int codePage)
		{
			if (m_path == null)
				return;
			LoadFile(m_path, codePage);
		}

		public void EnableFileView(bool on)
		{
			m_enablePreview = on;
			if (on)
				m_frmFDT.PreviewNodeInFile();
			else
				ClearHighlight();
		}

		public void ActivateProgressWindow()
		{
			if (m_progressWindow != null)
				m_progressWindow.Activate();
		}

		public void Reset()
		{
			EndProgress();
			m_text = null;
			m_path = null;
			m_highlighted.Clear();
			tboxPath.Text = "";
			rtboxFile.Text = "";
			m_frmFDT.ClearPositionInFilePreview();
		}

		#endregion

		#region Event handlers

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			if (openFileDlg.ShowDialog(this) == DialogResult.OK)
			{
				LoadFile(openFileDlg.FileName, m_frmFDT.FormatRoot.Encoding);
				m_frmFDT.FDLogger.Write("A sample file for the file view is opened from " + openFileDlg.FileName,
					System.Diagnostics.TraceLevel.Info);
			}
		}

		private void rtboxFile_SelectionChanged(object sender, System.EventArgs e)
		{
			if (m_busy || m_frmFDT == null)
				return;
			if (rtboxFile.TextLength == 0)
			{
				m_frmFDT.ClearPositionInFilePreview();
				return;
			}
			int pos = rtboxFile.SelectionStart;
			int line = rtboxFile.GetLineFromCharIndex(pos);
			m_frmFDT.DisplayPositionInFilePreview(line + 1, pos - rtboxFile.GetFirstCharIndexFromLine(line) + 1, rtboxFile.SelectionLength);
		}

		#endregion

		#region Private methods

		private void LoadFile(string path, int codePage)
		{
			// A file that is gone is reported by ReadFile.
			BeginProgress(System.IO.File.Exists(path) ? new System.IO.FileInfo(path).Length : 0);
			try
			{
				m_text = EncodingUtil.ReadFile(path, codePage, m_frmFDT.FDResourceManager);
				m_path = path;
				m_highlighted.Clear();
				tboxPath.Text = path;
				rtboxFile.Text = m_text;
			}
			finally
			{
				EndProgress();
			}
			m_frmFDT.PreviewNodeInFile();
		}

		/// <summary>
		/// Adds to found the ranges that the node matches in context, which starts at offset in
		/// the file text. A delimiter node's regex matches the separators and SplittingIndex picks
		/// the piece (1-based, -1 for all); any other node gives each match.
		/// </summary>
		private static void MatchRanges(Regex reg, NormalNode nd, int offset, string context, ArrayList found)
		{
			MatchCollection mc = reg.Matches(context);
			if (nd.LocatingOption != LocatingOptions.DELIMITER)
			{
				foreach (Match m in mc)
					found.Add(new int[] { offset + m.Index, m.Length });
				return;
			}
			// Without a separator the preview's conversion fails for this context.
			if (mc.Count == 0)
				return;
			int index = nd.SplittingIndex;
			for (int i = 1; i <= mc.Count + 1; i++)
			{
				if (index != -1 && index != i)
					continue;
				int start = (i == 1) ? 0 : mc[i - 2].Index + mc[i - 2].Length;
				int end = (i == mc.Count + 1) ? context.Length : mc[i - 1].Index;
				found.Add(new int[] { offset + start, end - start });
			}
		}

		/// <summary>
		/// Maps an offset in the file text to the control's, which counts "\r\n" as one character.
		/// </summary>
		private int ToControlOffset(int offset)
		{
			if (rtboxFile.TextLength == m_text.Length)
				return offset;
			int crlf = 0;
			for (int i = m_text.IndexOf("\r\n"); i >= 0 && i < offset; i = m_text.IndexOf("\r\n", i + 2))
				crlf++;
			return offset - crlf;
		}

		private void Highlight(ArrayList ranges)
		{
			m_busy = true;
			try
			{
				foreach (int[] range in ranges)
					Paint(range, s_highlightColor, Color.Red);
				m_highlighted = ranges;
				if (ranges.Count > 0)
				{
					rtboxFile.Select(ToControlOffset(((int[])ranges[0])[0]), 0);
					rtboxFile.ScrollToCaret();
				}
			}
			finally
			{
				m_busy = false;
			}
		}

		private void ClearHighlight()
		{
			if (m_highlighted.Count == 0)
				return;
			m_busy = true;
			foreach (int[] range in m_highlighted)
				Paint(range, rtboxFile.BackColor, rtboxFile.ForeColor);
			rtboxFile.Select(0, 0);
			m_highlighted = new ArrayList();
			m_busy = false;
		}

		/// <summary>
		/// Colours a range's background and text; Mono's RichTextBox shows only the text colour.
		/// </summary>
		private void Paint(int[] range, Color back, Color fore)
		{
			int start = ToControlOffset(range[0]);
			rtboxFile.Select(start, ToControlOffset(range[0] + range[1]) - start);
			rtboxFile.SelectionBackColor = back;
			rtboxFile.SelectionColor = fore;
		}

		/// <summary>
		/// Shows the progress window and disables the main window while the file is read or
		/// searched.
		/// </summary>
		private void BeginProgress(long size)
		{
			if (size < LONG_TEXT || m_progressWindow != null || !m_frmFDT.Visible)
				return;
			m_progressWindow = new Form();
			m_progressWindow.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			m_progressWindow.StartPosition = FormStartPosition.CenterParent;
			m_progressWindow.ShowInTaskbar = false;
			m_progressWindow.ControlBox = false;
			m_progressWindow.Text = m_frmFDT.Text;
			m_progressWindow.ClientSize = new Size(240, 40);
			Label lblWait = new Label();
			lblWait.Dock = DockStyle.Fill;
			lblWait.TextAlign = ContentAlignment.MiddleCenter;
			lblWait.Text = m_resMngr.GetString("FD_TXT_FILEVIEW_PROGRESS_40");
			m_progressWindow.Controls.Add(lblWait);
			m_frmFDT.EnableControls(false);
			m_progressWindow.Show(m_frmFDT);
			m_progressWindow.Refresh();
		}

		private void EndProgress()
		{
			if (m_progressWindow == null)
				return;
			m_progressWindow.Close();
			m_progressWindow = null;
			m_frmFDT.EnableControls(true);
		}

		#endregion
	}
}
