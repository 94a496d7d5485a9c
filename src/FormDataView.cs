/*
 * Shows how the owner form's current format definition parses a sample text file, in a grid. When
 * MappingTargetManager.OpenMappingFunction is off, the node tree is walked with each node's regex
 * to fill one flat DataTable, where each occurrence of a normal segment becomes one row and each
 * field becomes a column. When it is on, Convert turns the text into an XML document held in
 * xmlCResult, Calculate adds the calculated fields to it, and Map runs the generated mapping XSLT
 * and a filter XSLT through files in a temp folder. Map then binds the resulting DataSet, and
 * Details and Back move between the BankStatement, BankStatementRow and MultiPayment levels.
 * Convert, Calculate and Map must run in that order because each works on the document the
 * previous one left.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using FormatDefinition.Data;
using FormatDefinition.Data.Mapping;
using System.Text.RegularExpressions;

namespace FormatDefinition
{
    /// <summary>
    /// The layout has a path bar docked on top, the grid filling the middle and the Details/Back
    /// panel at the bottom. A right-click context menu repeats these commands.
    /// </summary>
    public class FormDataView : System.Windows.Forms.Form
    {
        #region __Controls

        private System.Windows.Forms.Panel pnlSampleFile;
        private System.Windows.Forms.Button btnBrowseFile;
        private System.Windows.Forms.TextBox txtboxFilePath;
        private System.Windows.Forms.Label lblSampleFile;
        private System.Windows.Forms.OpenFileDialog openFileDlg;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Panel pnlNavigate;
        private System.Windows.Forms.Button btnDetails;
        private System.Windows.Forms.Panel pnlData;
        private System.Windows.Forms.DataGrid dgData;
        /// <summary>
        /// Its Details and Back items are kept enabled exactly as the two buttons are, so each
        /// handler copies the buttons' Enabled state onto miDetails and miBack.
        /// </summary>
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem miBar1;
        private System.Windows.Forms.MenuItem miBar0;
        private System.Windows.Forms.MenuItem miBrowse;
        private System.Windows.Forms.MenuItem miRefresh;
        private System.Windows.Forms.MenuItem miSysPara;
        private System.Windows.Forms.MenuItem miDetails;
        private System.Windows.Forms.MenuItem miBack;

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The owner form supplies the format tree (FormatRoot), the logger and the resource
        /// manager. Most methods dereference it without a null check.
        /// </summary>
        private FormFDT m_frmFDT;
        /// <summary>
        /// Full text of the sample file that every parse starts from. The constructor turns null
        /// into "", and Preview does nothing while it is empty.
        /// </summary>
        private string m_fileText = null;
        /// <summary>
        /// Folder for the intermediate XML and XSL files. It is fixed in the constructor and
        /// re-created before each write in case it has been deleted meanwhile.
        /// </summary>
        private readonly string m_tempDir;
        
        /// <summary>
        /// Conversion result, rebuilt from scratch by each Convert on the root. Calculate adds to
        /// it and Map transforms it, so it only holds meaningful data after a Convert.
        /// </summary>
        private XmlDocument xmlCResult;
  
        /// <summary>
        /// Value passed to the mapping XSLT as its CompanyCurrency parameter on the next Map.
        /// </summary>
        public string ParameterCompanyCurrency
        {
            get { return sParaCompanyCurrency; }
            set { sParaCompanyCurrency = value; }
        }
        private string sParaCompanyCurrency = "";
        /// <summary>
        /// Currency value as of the last rerun triggered by miSysPara_Click. It lets that handler
        /// tell whether the value changed while the dialog was open.
        /// </summary>
        private string sParaCompanyCurrencyBackup = "";

        /// <summary>
        /// Gives typed access to the owner form passed to the constructor.
        /// </summary>
        public FormFDT ParentForm
        {
            get { return m_frmFDT; }
            set { m_frmFDT = value; }
        }

        #region __Constructor

        /// <summary>
        /// Expects fdt to be non-null, since its resource manager and logger are used here. A null
        /// text becomes "", so the Load handler then skips the first preview.
        /// </summary>
        public FormDataView(FormFDT fdt, string text, string path)
        {
            InitializeComponent();

            m_frmFDT = fdt;
            m_fileText = text ?? "";
            // The grid is made read-only here. The designer sets pnlNavigate invisible, and the
            // constructor shows it further down.
            txtboxFilePath.Text = FormatDefinition.Data.Utility.Clone(path);
            dgData.ReadOnly = true;
            Localize(fdt.FDResourceManager);

            // The log folder lives under the "temp" environment variable. If that is unset or
            // empty, it falls back to a "temp" folder next to the local application data folder,
            // that is, under that folder's parent.
            string tempDir = Environment.GetEnvironmentVariable("temp");
            if (tempDir == null || tempDir.Length == 0)
            {
                tempDir = new System.IO.DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)).Parent.FullName + "\\temp";
            }
            tempDir += @"\SAP Business One Log\FormatDefinition";
            if (!System.IO.Directory.Exists(tempDir))
            {
                System.IO.Directory.CreateDirectory(tempDir);
            }
            m_tempDir = tempDir;
            m_frmFDT.FDLogger.Write("A data preview window was opened, default sample file is " + path,
                System.Diagnostics.TraceLevel.Info);

            // The designer leaves this panel hidden, so it must be shown and re-docked here, or
            // Details and Back are unreachable.
            pnlNavigate.Visible = true; pnlNavigate.Dock = DockStyle.Bottom;

            // Runs after InitializeComponent so the grid exists. It replaces any table styles the
            // designer left.
            CustomizeDataGridTableStyle();
        }

        /// <summary>
        /// Table styles apply by MappingName, so these three only take effect on DataSet tables
        /// with exactly these names, as produced by Map.
        /// </summary>
        private void CustomizeDataGridTableStyle()
        {
            DataGridTableStyle ts1 = new DataGridTableStyle();
            // Alternating rows use the same colour as the back colour, so rows are not striped.
            // The same four colours recur in every style in this form.
            ts1.SelectionBackColor = Color.FromArgb(255, 207, 49);
            ts1.BackColor = Color.FromArgb(253, 253, 243);
            ts1.AlternatingBackColor = ts1.BackColor;
            ts1.GridLineColor = Color.FromArgb(239, 235, 222);
            ts1.MappingName = "BankStatement";
            dgData.TableStyles.Clear();
            dgData.TableStyles.Add(ts1);
            // Mono's DataGrid.NavigateTo throws at the next paint when it switches to a style of
            // the child table (it binds the style before it builds the rows), so under Mono the
            // child tables keep the BankStatement style and get none of their own.
            if (Type.GetType("Mono.Runtime") != null)
                return;

            // The child-level styles are added only when not running under Mono.
            DataGridTableStyle ts2 = new DataGridTableStyle();
            ts2.SelectionBackColor = Color.FromArgb(255, 207, 49);
            ts2.BackColor = Color.FromArgb(253, 253, 243);
            ts2.AlternatingBackColor = ts1.BackColor;
            ts2.GridLineColor = Color.FromArgb(239, 235, 222);
            ts2.MappingName = "BankStatementRow";
            dgData.TableStyles.Add(ts2);

            DataGridTableStyle ts3 = new DataGridTableStyle();
            ts3.SelectionBackColor = Color.FromArgb(255, 207, 49);
            ts3.BackColor = Color.FromArgb(253, 253, 243);
            ts3.AlternatingBackColor = ts1.BackColor;
            ts3.GridLineColor = Color.FromArgb(239, 235, 222);
            ts3.MappingName = "MultiPayment";
            dgData.TableStyles.Add(ts3);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed designer components are released, and only when disposing explicitly.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region __InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormDataView));
            this.pnlSampleFile = new System.Windows.Forms.Panel();
            this.btnBrowseFile = new System.Windows.Forms.Button();
            this.txtboxFilePath = new System.Windows.Forms.TextBox();
            this.lblSampleFile = new System.Windows.Forms.Label();
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.pnlNavigate = new System.Windows.Forms.Panel();
            this.btnDetails = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.pnlData = new System.Windows.Forms.Panel();
            this.dgData = new System.Windows.Forms.DataGrid();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.miDetails = new System.Windows.Forms.MenuItem();
            this.miBack = new System.Windows.Forms.MenuItem();
            this.miBar0 = new System.Windows.Forms.MenuItem();
            this.miBrowse = new System.Windows.Forms.MenuItem();
            this.miRefresh = new System.Windows.Forms.MenuItem();
            this.miBar1 = new System.Windows.Forms.MenuItem();
            this.miSysPara = new System.Windows.Forms.MenuItem();
            this.pnlSampleFile.SuspendLayout();
            this.pnlNavigate.SuspendLayout();
            this.pnlData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgData)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlSampleFile
            // 
            this.pnlSampleFile.Controls.Add(this.btnBrowseFile);
            this.pnlSampleFile.Controls.Add(this.txtboxFilePath);
            this.pnlSampleFile.Controls.Add(this.lblSampleFile);
            this.pnlSampleFile.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSampleFile.Location = new System.Drawing.Point(0, 0);
            this.pnlSampleFile.Name = "pnlSampleFile";
            this.pnlSampleFile.Size = new System.Drawing.Size(632, 24);
            this.pnlSampleFile.TabIndex = 7;
            // 
            // btnBrowseFile
            // 
            this.btnBrowseFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.btnBrowseFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnBrowseFile.Location = new System.Drawing.Point(558, 0);
            this.btnBrowseFile.Name = "btnBrowseFile";
            this.btnBrowseFile.Size = new System.Drawing.Size(73, 20);
            this.btnBrowseFile.TabIndex = 12;
            this.btnBrowseFile.Text = "Browse";
            this.btnBrowseFile.Click += new System.EventHandler(this.btnBrowseFile_Click);
            // 
            // txtboxFilePath
            // 
            this.txtboxFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            this.txtboxFilePath.Location = new System.Drawing.Point(149, 0);
            this.txtboxFilePath.Name = "txtboxFilePath";
            this.txtboxFilePath.ReadOnly = true;
            this.txtboxFilePath.Size = new System.Drawing.Size(385, 20);
            this.txtboxFilePath.TabIndex = 10;
            this.txtboxFilePath.Text = "";
            // 
            // lblSampleFile
            // 
            this.lblSampleFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSampleFile.Location = new System.Drawing.Point(5, 5);
            this.lblSampleFile.Name = "lblSampleFile";
            this.lblSampleFile.Size = new System.Drawing.Size(136, 19);
            this.lblSampleFile.TabIndex = 9;
            this.lblSampleFile.Text = "File Path";
            // 
            // openFileDlg
            // 
            this.openFileDlg.Filter = "Text Documents (*.txt)|*.txt|All Files|*.*";
            // 
            // pnlNavigate
            // 
            this.pnlNavigate.Controls.Add(this.btnDetails);
            this.pnlNavigate.Controls.Add(this.btnBack);
            this.pnlNavigate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlNavigate.Location = new System.Drawing.Point(0, 413);
            this.pnlNavigate.Name = "pnlNavigate";
            this.pnlNavigate.Size = new System.Drawing.Size(632, 40);
            this.pnlNavigate.TabIndex = 10;
            this.pnlNavigate.Visible = false;
            // 
            // btnDetails
            // 
            this.btnDetails.Location = new System.Drawing.Point(16, 8);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(80, 23);
            this.btnDetails.TabIndex = 11;
            this.btnDetails.Text = "Details";
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // btnBack
            // 
            this.btnBack.Enabled = false;
            this.btnBack.Location = new System.Drawing.Point(104, 8);
            this.btnBack.Name = "btnBack";
            this.btnBack.TabIndex = 10;
            this.btnBack.Text = "Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // pnlData
            // 
            this.pnlData.Controls.Add(this.dgData);
            this.pnlData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlData.DockPadding.Bottom = 5;
            this.pnlData.Location = new System.Drawing.Point(0, 24);
            this.pnlData.Name = "pnlData";
            this.pnlData.Size = new System.Drawing.Size(632, 389);
            this.pnlData.TabIndex = 11;
            // 
            // dgData
            // 
            this.dgData.AllowSorting = false;
            this.dgData.BackgroundColor = System.Drawing.Color.White;
            this.dgData.CaptionVisible = false;
            this.dgData.DataMember = "";
            this.dgData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgData.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgData.Location = new System.Drawing.Point(0, 0);
            this.dgData.Name = "dgData";
            this.dgData.Size = new System.Drawing.Size(632, 384);
            this.dgData.TabIndex = 9;
            this.dgData.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgData_MouseDown);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                        this.miDetails,
                        this.miBack,
                        this.miBar0,
                        this.miBrowse,
                        this.miRefresh,
                        this.miBar1,
                        this.miSysPara});
            // 
            // miDetails
            // 
            this.miDetails.Index = 0;
            this.miDetails.Text = "Details";
            this.miDetails.Click += new System.EventHandler(this.miDetails_Click);
            // 
            // miBack
            // 
            this.miBack.Enabled = false;
            this.miBack.Index = 1;
            this.miBack.Text = "Back";
            this.miBack.Click += new System.EventHandler(this.miBack_Click);
            // 
            // miBar0
            // 
            this.miBar0.Index = 2;
            this.miBar0.Text = "-";
            // 
            // miBrowse
            // 
            this.miBrowse.Index = 3;
            this.miBrowse.Text = "Browse...";
            this.miBrowse.Click += new System.EventHandler(this.miBrowse_Click);
            // 
            // miRefresh
            // 
            this.miRefresh.Index = 4;
            this.miRefresh.Text = "Refresh";
            this.miRefresh.Click += new System.EventHandler(this.miRefresh_Click);
            // 
            // miBar1
            // 
            this.miBar1.Index = 5;
            this.miBar1.Text = "-";
            // 
            // miSysPara
            // 
            this.miSysPara.Index = 6;
            this.miSysPara.Text = "System Parameter...";
            this.miSysPara.Click += new System.EventHandler(this.miSysPara_Click);
            // 
            // FormDataView
            // 
            this.AcceptButton = this.btnDetails;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(632, 453);
            this.Controls.Add(this.pnlData);
            this.Controls.Add(this.pnlNavigate);
            this.Controls.Add(this.pnlSampleFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormDataView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SAP Business One Format Definition";
            this.Load += new System.EventHandler(this.FormDataView_Load);
            this.pnlSampleFile.ResumeLayout(false);
            this.pnlNavigate.ResumeLayout(false);
            this.pnlData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgData)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Does nothing if the dialog is cancelled. Otherwise it replaces the sample text, using
        /// the format's declared encoding, and previews again.
        /// </summary>
        private void btnBrowseFile_Click(object sender, System.EventArgs e)
        {
            DialogResult dr = openFileDlg.ShowDialog(this);
            if (dr == DialogResult.OK)
            {
                txtboxFilePath.Text = openFileDlg.FileName;
                m_fileText = EncodingUtil.ReadFile(openFileDlg.FileName,
                    m_frmFDT.FormatRoot.Encoding, m_frmFDT.FDResourceManager);
                m_frmFDT.FDLogger.Write("A sample file for data preview window is opened from " + openFileDlg.FileName,
                    System.Diagnostics.TraceLevel.Info);
                // Preview always reruns on a new file, even if the file is empty, in which case
                // Preview returns at once.
                Preview();
            }
        }

        /// <summary>
        /// Picks the flat regex preview or the full conversion and mapping pipeline, according to
        /// MappingTargetManager.OpenMappingFunction.
        /// </summary>
        private void Preview()
        {
            // An empty sample leaves the grid as it was.
            if (m_fileText.Length <= 0) return;
            // Without mapping, errors are only logged inside FindNode and no message box appears.
            if (!MappingTargetManager.OpenMappingFunction)
            {
                DrawDataTable();
            }
            else
            {
                try
                {
                    // Passing the root with no parent element makes Convert start a new
                    // xmlCResult. Per-node regex errors are logged inside Convert and do not reach
                    // the catch below.
                    Convert(m_frmFDT.FormatRoot, null, m_fileText, false, -1);
                    // Must follow Convert, since it reads xmlCResult by tag name. A calculated
                    // field's referred value that is not a number throws into the catch below.
                    Calculate();
                    // Map rethrows its failures, so errors in the XSLT steps and ReadXml surface
                    // as the message box here.
                    Map();
                    // Map rebinds the grid to the top level, so Back starts disabled and Details
                    // enabled, in the buttons and the context menu alike.
                    btnBack.Enabled = false; btnDetails.Enabled = true;
                    miBack.Enabled = false; miDetails.Enabled = true;
                }
                catch (Exception err)
                {
                    // Shows a localized message box with the exception message, and writes the
                    // full exception to the log.
                    ExceptionHelper.PopupErrorMessage(m_frmFDT.FDResourceManager.GetString("FD_TXT_PREVIEW_ERROR_100") +
                        "\r\n" + err.Message);
                    m_frmFDT.FDLogger.Write("Data Preview Error: " + err.ToString(),
                        System.Diagnostics.TraceLevel.Error);
                }
            }
        }

        /// <summary>
        /// Builds the flat preview. Each NormalSegment occurrence becomes a row, and each field
        /// becomes a string column named by its NodeID.
        /// </summary>
        private void DrawDataTable()
        {
            Root rt = m_frmFDT.FormatRoot;
            // On a later call the grid is already bound to the DataTable built on the first call.
            DataTable table = (DataTable)dgData.DataSource;
            DataGridTableStyle ts = null;
            if (table == null)
            {
                table = new DataTable("DataPreview");
                ts = new DataGridTableStyle();
                ts.MappingName = "DataPreview";
                ts.SelectionBackColor = Color.FromArgb(255, 207, 49);
                ts.BackColor = Color.FromArgb(253, 253, 243);
                ts.AlternatingBackColor = ts.BackColor;
                ts.GridLineColor = Color.FromArgb(239, 235, 222);
                // Columns and column styles are created only once. Changing the format tree's
                // fields after the first preview does not change the table's columns.
                AddColumnInTable(rt, table, ts);
            }
            else
            {
                // Reuse keeps the columns and the already-registered style and drops only the
                // rows. ts stays null on this path.
                table.Clear();                
            }

            // Each top-level node searches the whole sample text. It is split by delimiter when
            // its LocatingOption is DELIMITER, using its own SplittingIndex, and matched by regex
            // otherwise.
            for (int i = 0; i < rt.ChildList.Count; i++)
            {
                NormalNode nd = (NormalNode)rt.ChildList.GetByIndex(i);
                FindNode(nd, m_fileText,
                    nd.LocatingOption == LocatingOptions.DELIMITER, nd.SplittingIndex, table, null);
            }

            dgData.DataSource = table;
            // The style is added only on the first call, when ts was built. Later calls find it
            // already registered.
            if (!dgData.TableStyles.Contains("DataPreview"))
            {
                dgData.TableStyles.Add(ts);
            }
        }
        /// <summary>
        /// Add a DataColumn and a GridColumnStyle for a node in Tree (referred to a member in Property).
        /// </summary>
        /// <param name="nd">concerned node</param>
        /// <param name="dt">concerned DataTable</param>
        /// <param name="ts">concerned DataGridTableStyle</param>
        private void AddColumnInTable(Node nd, DataTable dt, DataGridTableStyle ts)
        {
            // Only NormalField and ConditionalField nodes get a column. The recursion is
            // depth-first, so column order follows the tree order of the fields.
            if (nd is NormalField || nd is ConditionalField)
            {
                DataColumn dc = new DataColumn(nd.NodeID, typeof(string));
                dt.Columns.Add(dc);
                DataGridTextBoxColumn tsc = new DataGridTextBoxColumn();
                tsc.HeaderText = nd.Name;
                tsc.MappingName = nd.NodeID;
                tsc.NullText = "";
                ts.GridColumnStyles.Add(tsc);
            }
            // Every node, field or not, is descended into, so fields nested at any depth get
            // columns.
            for (int i = 0; i < nd.ChildList.Count; i++)
            {
                AddColumnInTable((Node)nd.ChildList.GetByIndex(i), dt, ts);
            }
        }

        /// <summary>
        /// Match the context according to the regex in the node, and insert the matched segment into the datatable.
        /// </summary>
        /// <param name="nd">node to be processed</param>
        /// <param name="context">context to be found</param>
        /// <param name="isSplit">indicated whether to be splited</param>
        /// <param name="index">indexed matched segment</param>
        /// <param name="dt">concerned DataTable</param>
        /// <param name="dr">concerned DataRow</param>
        private void FindNode(Node nd, string context, bool isSplit, int index, DataTable dt, DataRow dr)
        {
            // Technical and atom fields are never filled from the text. Here they take no part in
            // the parse.
            if (nd is TechnicalField || nd is AtomField)
            {
                return;
            }
            try
            {
                // The node's regex is built anew on each call. An invalid pattern throws into the
                // catch, and this node and its subtree then add nothing.
                Regex reg = new Regex(nd.Regex);
                string[] result;
                if (isSplit)
                {
                    // In split mode the regex matches the delimiters, and the pieces between
                    // matches are the values.
                    MatchCollection mc = reg.Matches(context);
                    if (index == -1)
                    {
                        //Do not specify the index, so all the matched segment are saved in result[].
                        result = new string[mc.Count + 1];
                        // Worked example with context "a,b,c" and regex ",": there are 2 matches
                        // at 1 and 3. The loop fills result[1] from position 2 for length 1,
                        // giving "b". The lines after it give result[0]="a" and result[2]="c".
                        for (int i = 1; i <= mc.Count - 1; i++)
                        {
                            int len = mc[i - 1].Index + mc[i - 1].Length;
                            result[i] = context.Substring(len, mc[i].Index - len);
                        }
                        // With no delimiter match, mc[0] throws into the catch, so an unsplit
                        // context yields nothing here rather than one whole piece.
                        result[0] = context.Substring(0, mc[0].Index);
                        result[mc.Count] = context.Substring(mc[mc.Count - 1].Index + mc[mc.Count - 1].Length);
                    }
                    else
                    {
                        //one specified index to indicate the segment to be saved.
                        result = new string[1];
                        // SplittingIndex is 1-based, so with 2 delimiters the valid indexes are 1
                        // to 3. Index 1 is the text before the first delimiter and index Count+1
                        // is the text after the last one.
                        if (index == 1)
                        {
                            result[0] = context.Substring(0, mc[0].Index);
                        }
                        else if (index == mc.Count + 1)
                        {
                            result[0] = context.Substring(mc[mc.Count - 1].Index + mc[mc.Count - 1].Length);
                        }
                        else if (index > 1 && index <= mc.Count)
                        {
                            // Worked example for "a,b,c" and index 2: the piece starts at the end
                            // of match 0 (1+1=2) and runs to the start of match 1 (3), giving "b".
                            int len = mc[index - 2].Index + mc[index - 2].Length;
                            result[0] = context.Substring(len, mc[index - 1].Index - len);
                        }
                        else
                        {
                            // An index outside 1..Count+1 yields one empty string, not an error,
                            // so the field still gets a (blank) value.
                            result[0] = "";
                        }
                    }
                }
                else
                {
                    // In match mode every regex match is one occurrence, in text order. No match
                    // gives an empty array and nothing below runs.
                    MatchCollection mc = reg.Matches(context);
                    result = new string[mc.Count];

                    int k1 = 0;
                    foreach (Match ma in mc)
                    {
                        result[k1] = ma.ToString();
                        k1++;
                    }
                }

                // Only the first occurrence fills the row passed in by the enclosing segment.
                // Later occurrences of a field are dropped from the flat table.
                if (dr != null && result.Length > 0)
                {
                    dr[nd.NodeID] = result[0];
                }
                for (int j = 0; j < result.Length; j++)
                {
                    // Each occurrence of a NormalSegment starts its own row, which its children
                    // then fill. Any other node passes null down, so its children do not write
                    // into any row.
                    if (nd is NormalSegment)
                    {
                        dr = dt.NewRow();
                    }
                    else
                    {
                        dr = null; //make the DataRow available 
                    }

                    for (int i = 0; i < nd.ChildList.Count; i++)
                    {
                        NormalNode mychild = (NormalNode)nd.ChildList.GetByIndex(i);
                        FindNode(mychild, result[j],
                            mychild.LocatingOption == LocatingOptions.DELIMITER, mychild.SplittingIndex, dt, dr);
                    }

                    // The row is added only after all children have written their columns. Rows of
                    // nested segments are therefore added before the enclosing segment's row.
                    if (dr != null)
                    {
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception err)
            {
                // Regex and indexing errors are logged and swallowed, so the preview shows
                // whatever rows were completed before the failure.
                m_frmFDT.FDLogger.Write("Finding node failed with regex.\r\n" + err.ToString(),
                    System.Diagnostics.TraceLevel.Error);
            }
        }

        #endregion

        #region __SelfDefinedMethod-preview

        /// <summary>
        /// Apply the current format definition to convert the specified file to a XML document.
        /// </summary>
        /// <param name="nd">the node to be processed</param>
        /// <param name="xeContext">the concerned XmlElement in the XmlDocument</param>
        /// <param name="context">the context for the node to find the corresponding string</param>
        /// <param name="isSplit">whether the string to splitted or matched with the regex of the node</param>
        /// <param name="index">the index of the splitted string</param>
        private void Convert(Node nd, XmlElement xeContext, string context, bool isSplit, int index)
        {
            // The root branch resets xmlCResult. Its document element is named by the root's
            // NodeID and carries the display name in an "alias" attribute, as every element does.
            if (nd is FormatDefinition.Data.Root)
            {
                xmlCResult = new XmlDocument();
                XmlElement xeNew = xmlCResult.CreateElement(nd.NodeID);
                xeNew.SetAttribute("alias", nd.Name);
                xmlCResult.AppendChild(xeNew);
                for (int j = 0; j < nd.ChildList.Count; j++)
                {
                    NormalNode mychild = (NormalNode)nd.ChildList.GetByIndex(j);
                    // Children of the root always take the whole sample text as their context,
                    // whatever context was passed in.
                    Convert(mychild, xeNew, m_fileText, mychild.LocatingOption == LocatingOptions.DELIMITER, mychild.SplittingIndex);
                }

                if (!System.IO.Directory.Exists(m_tempDir))
                {
                    System.IO.Directory.CreateDirectory(m_tempDir);
                }
                // The conversion result is saved to the temp folder for inspection. Map works from
                // xmlCResult in memory, not from this file.
                xmlCResult.Save(m_tempDir + "\\ConverionResult.xml");
            }

            else if (nd is TechnicalField || nd is AtomField)
            {
                // No element is written for technical or atom fields here. Calculate adds the
                // technical fields that have a referred node afterwards.
                return;
            }
            else
            {
                try
                {
                    // The splitting and matching below follow the same rules as in FindNode: a
                    // 1-based SplittingIndex, -1 for all pieces, and a missing first match
                    // throwing into the catch.
                    Regex reg = new Regex(nd.Regex);
                    string[] result;
                    if (isSplit)
                    {
                        MatchCollection mc = reg.Matches(context);
                        if (index == -1)
                        {
                            result = new string[mc.Count + 1];
                            for (int i = 1; i <= mc.Count - 1; i++)
                            {
                                int len = mc[i - 1].Index + mc[i - 1].Length;
                                result[i] = context.Substring(len, mc[i].Index - len);
                            }
                            result[0] = context.Substring(0, mc[0].Index);
                            result[mc.Count] = context.Substring(mc[mc.Count - 1].Index + mc[mc.Count - 1].Length);
                        }
                        else
                        {
                            result = new string[1];
                            if (index == 1)
                            {
                                result[0] = context.Substring(0, mc[0].Index);
                            }
                            else if (index == mc.Count + 1)
                            {
                                result[0] = context.Substring(mc[mc.Count - 1].Index + mc[mc.Count - 1].Length);
                            }
                            else if (index > 1 && index <= mc.Count)
                            {
                                int len = mc[index - 2].Index + mc[index - 2].Length;
                                result[0] = context.Substring(len, mc[index - 1].Index - len);
                            }
                            else
                            {
                                result[0] = "";
                            }
                        }
                    }
                    else
                    {
                        MatchCollection mc = reg.Matches(context);
                        result = new string[mc.Count];

                        int k1 = 0;
                        foreach (Match ma in mc)
                        {
                            result[k1] = ma.ToString();
                            k1++;
                        }
                    }

                    // One element is created per occurrence, so a field matched three times yields
                    // three sibling elements with the same name.
                    for (int k = 0; k < result.Length; k++)
                    {
                        XmlElement xeNew = xeContext.OwnerDocument.CreateElement(nd.NodeID);
                        xeNew.SetAttribute("alias", nd.Name);
                        xeContext.AppendChild(xeNew);
                        // Fields take the matched text. Any other node instead passes its matched
                        // text down as the context its children search.
                        if (nd is NormalField || nd is ConditionalField)
                        {
                            xeNew.InnerText = result[k];
                        }
                        else
                        {
                            // Children are converted inside xeNew, so the XML nesting mirrors the
                            // format tree. Each child searches only its parent's matched text.
                            for (int j = 0; j < nd.ChildList.Count; j++)
                            {
                                NormalNode mychild = (NormalNode)nd.ChildList.GetByIndex(j);
                                Convert(mychild, xeNew, result[k], mychild.LocatingOption == LocatingOptions.DELIMITER, mychild.SplittingIndex);
                            }
                        }
                    }

                }
                catch (Exception err)
                {
                    // The error is logged with the node and its regex. Elements already appended
                    // for earlier occurrences stay in the document.
                    this.m_frmFDT.FDLogger.Write("Conversion for data preview failed at node '" + nd.Name + "' \r\n, regex is " +
                        nd.Regex + "\r\n" + err.ToString(),
                        System.Diagnostics.TraceLevel.Error);
                }
            }
        }

        /// <summary>
        /// Adds the value of every calculated field to the conversion result: under each element
        /// of the field's parent segment, an element named by the field's NodeID holds the number
        /// of the referred node's elements, or the sum or the sum of absolute values of their
        /// numbers. A value that is not a number throws.
        /// </summary>
        private void Calculate()
        {
            // Runs over every node in the format, not only the children of the root.
            foreach (object o in m_frmFDT.FormatRoot.AllNodes.Values)
            {
                TechnicalField fld = o as TechnicalField;
                // Only technical fields with a referred node, whose CalculationType lies within
                // the SUM to ABS_SUM range of the enum, are calculated. All others are skipped.
                if (fld == null || fld.ReferredNodeID == null || fld.ReferredNodeID.Length == 0
                    || fld.CalculationType < CalculationType.SUM || fld.CalculationType > CalculationType.ABS_SUM)
                {
                    continue;
                }
                // GetElementsByTagName searches the whole document. The total therefore covers
                // every element of the referred node, not only those under one parent.
                XmlNodeList referred = xmlCResult.GetElementsByTagName(fld.ReferredNodeID);
                decimal value = 0;
                // Worked example with referred texts "10.5" and "-2": OCCURRENCE gives 2, ABS_SUM
                // gives 12.5, and any other type in the range adds them up to 8.5.
                if (fld.CalculationType == CalculationType.OCCURRENCE)
                {
                    value = referred.Count;
                }
                else
                {
                    foreach (XmlElement xe in referred)
                    {
                        // The number is read in invariant culture with Float style. "1.5" and
                        // "-2e3" parse, while "1,5", "1 000" or an empty string throw out of
                        // Calculate.
                        decimal d = decimal.Parse(xe.InnerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                        value += fld.CalculationType == CalculationType.ABS_SUM ? Math.Abs(d) : d;
                    }
                }
                // The same value is appended under every element of the field's parent node. If
                // the parent has no elements, the value is computed but appears nowhere.
                foreach (XmlElement xeParent in xmlCResult.GetElementsByTagName(fld.Parent.NodeID))
                {
                    XmlElement xeNew = xmlCResult.CreateElement(fld.NodeID);
                    xeNew.SetAttribute("alias", fld.Name);
                    // The value is written in invariant culture, so a later XSLT sees "." as the
                    // decimal separator.
                    xeNew.InnerText = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    xeParent.AppendChild(xeNew);
                }
            }
        }

        /// <summary>
        /// Apply the mapping rule to the conversion result and show the mapped data.
        /// </summary>
        private void Map()
        {
            try
            {
                XmlWriter xw = null;
                XmlDocument xmlMapping = null;
                // This resolver is used only for the filter stylesheet in step 2, so that files it
                // refers to can be fetched with the user's default credentials.
                XmlUrlResolver res = new XmlUrlResolver();
                res.Credentials = System.Net.CredentialCache.DefaultCredentials;
                try
                {
                    #region 1. Apply mapping rule to get the result

                    if (!System.IO.Directory.Exists(m_tempDir))
                    {
                        System.IO.Directory.CreateDirectory(m_tempDir);
                    }
                    XslCompiledTransform myXslTrans = new XslCompiledTransform();

                    xmlMapping = new XmlDocument();
                    XmlElement xeMapping = xmlMapping.CreateElement("MappingRule");

                    // The mapping structure is rebuilt before the rule is generated, so the rule
                    // reflects the mapping target as it stands at this preview.
                    m_frmFDT.FormatRoot.MappingTargetManager.BuildMappingStructure();
                    m_frmFDT.FormatRoot.MappingTargetManager.GenerateMappingRule(xeMapping);

                    // Only the inner XML of the wrapper element is kept. The single element
                    // generated inside MappingRule becomes the stylesheet document itself.
                    xmlMapping.InnerXml = xeMapping.InnerXml;
                    xmlMapping.Save(m_tempDir + "\\MappingRule.xsl");

                    // The stylesheet is compiled from the in-memory document, so the saved
                    // MappingRule.xsl is a copy for inspection only. XsltSettings.Default leaves
                    // the document() function and embedded script disabled.
                    myXslTrans.Load(xmlMapping, XsltSettings.Default, null);

                    // The transform output goes to an intermediate file, which step 2 reads back.
                    xw = XmlWriter.Create(m_tempDir + "\\MappingResult_Temp.xml");

                    // Create an XsltArgumentList.
                    System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();
                    // Add the default param "CompanyCurrency" to object XsltArgumentList.
                    xslArg.AddParam("CompanyCurrency", "", sParaCompanyCurrency);
                    // Transform the conversion result by using the mapping rule.
                    myXslTrans.Transform(xmlCResult, xslArg, xw);
                    // Flushing before the finally closes the writer ensures the whole temp file is
                    // on disk before step 2 loads it.
                    xw.Flush();

                    #endregion
                }
                catch (Exception err)
                {
                    throw err;
                }
                finally
                {
                    if (xw != null)
                    {
                        xw.Close();
                    }
                    xmlMapping = null;
                }

                try
                {
                    #region 2. Clear the unuseful nodes, i.e., whose value is empty.

                    XslCompiledTransform myXslTran4Filter = new XslCompiledTransform();
                    // The filter stylesheet is read from the application folder on every preview.
                    // If it is missing, the step throws and the preview fails.
                    myXslTran4Filter.Load(Application.StartupPath + "\\FilterAbstractElements.xslt",
                        XsltSettings.Default, res);

                    xmlMapping = new XmlDocument();
                    xmlMapping.Load(m_tempDir + "\\MappingResult_Temp.xml");

                    if (!System.IO.Directory.Exists(m_tempDir))
                    {
                        System.IO.Directory.CreateDirectory(m_tempDir);
                    }
                    // The final file is what the grid is built from, and it replaces the previous
                    // preview's file.
                    xw = XmlWriter.Create(m_tempDir + "\\MappingResult_Final.xml");
                    myXslTran4Filter.Transform(xmlMapping, xw);
                    xw.Flush();
                    xw.Close();

                    #endregion

                    #region 3. Show the result to the end user

                    DataSet ds = new DataSet();
                    // XmlReadMode.Auto infers tables from the element names. Nested elements
                    // become tables joined by relations named Parent_Child, which Navigate relies
                    // on, such as BankStatement_BankStatementRow.
                    ds.ReadXml(m_tempDir + "\\MappingResult_Final.xml", XmlReadMode.Auto);
                    dgData.AllowSorting = true;
                    // Navigation stays off so that clicks in the grid do not change level. Only
                    // Navigate and btnBack_Click switch it on briefly.
                    dgData.AllowNavigation = false; dgData.ReadOnly = true;
                    dgData.DataSource = ds;
                    // When the mapped result has no BankStatement table, the DataMember keeps its
                    // previous value.
                    if (ds.Tables.Contains("BankStatement"))
                    {
                        dgData.DataMember = "BankStatement";
                    }
                    #endregion
                }
                catch (Exception err)
                {
                    throw err;
                }
                finally
                {
                    if (xw != null && xw.WriteState != WriteState.Closed)
                    {
                        xw.Close();
                    }
                    xmlMapping = null;
                }
                m_frmFDT.FDLogger.Write("Mapping for data preview finished successfully.",
                    System.Diagnostics.TraceLevel.Info);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        
        /// <summary>
        /// Navigate the current row in the datagrid to its detail.
        /// </summary>
        private void Navigate()
        {
            // With the mapping function off the grid shows a DataTable; ds is then null and the
            // navigation below fails into the log.
            DataSet ds = dgData.DataSource as DataSet;
            // The AllowNavigation setting is saved so the finally can restore it, whatever path
            // the navigation takes.
            bool allowNav = dgData.AllowNavigation;
            try
            {
                // Without a current row there is nothing to navigate to, and the buttons are left
                // unchanged.
                if (dgData.CurrentRowIndex >= 0)
                {
                    dgData.AllowNavigation = true;
                    // The binding manager's Position gives the selected row at the current level,
                    // and that is the row whose details are opened.
                    BindingManagerBase myManager = dgData.BindingContext[ds, dgData.DataMember];
                    string
                        strName = dgData.DataMember;
                    // A dotted DataMember is treated as a child level, whose last part names the
                    // relation used to reach it. A DataMember without a dot is the top
                    // BankStatement level.
                    int lastDot = strName.LastIndexOf(".");
                    if (lastDot != -1)
                    {
                        strName = strName.Substring(lastDot + 1);
                        // From the row level, Details goes on to the payments of the current row.
                        // It does so only when the relation reached was the one into
                        // BankStatementRow and a MultiPayment relation exists.
                        DataRelation relation = ds.Relations[strName];
                        if (relation != null && relation.ChildTable.TableName.Equals("BankStatementRow"))
                        {
                            strName = "BankStatementRow_MultiPayment";
                            if (ds.Relations.Contains(strName))
                            {
                                // At the payment level there is nothing further down, so Details
                                // is disabled and Back enabled.
                                dgData.NavigateTo(myManager.Position, strName);
                                btnBack.Enabled = true; btnDetails.Enabled = false;
                            }
                        }
                    }
                    else
                    {
                        // The top level always goes to the statement rows of the current
                        // statement.
                        strName = "BankStatement_BankStatementRow";
                        dgData.NavigateTo(myManager.Position, strName);
                        // Details stays available only if the row level shows some rows and the
                        // mapped data has payment rows to drill into.
                        btnDetails.Enabled = dgData.VisibleRowCount > 0; 
                        btnDetails.Enabled &= ds.Relations.Contains("BankStatementRow_MultiPayment");
                        btnBack.Enabled = true;
                    }
                    // The menu items copy the buttons' states. At any other level, nothing
                    // navigates and both keep the states they had.
                    miDetails.Enabled = btnDetails.Enabled;
                    miBack.Enabled = btnBack.Enabled;
                }
            }
            catch (Exception err)
            {
                m_frmFDT.FDLogger.Write("Navigation in Data Preview Window failed.\r\n" + err.ToString(),
                    System.Diagnostics.TraceLevel.Error);
            }
            finally
            {
                // Navigation is switched off again even after a failure, so clicks in the grid
                // cannot change level.
                dgData.AllowNavigation = allowNav;
            }
        }

        #endregion


        /// <summary>
        /// The first preview runs once the form loads, and only when a non-empty text was passed to
        /// the constructor.
        /// </summary>
        private void FormDataView_Load(object sender, System.EventArgs e)
        {
            if (m_fileText != "")
            {
                Preview();
            }
        }

        /// <summary>
        /// Replaces the designer's English captions with resource strings. The Details and Back
        /// menu items reuse the button captions.
        /// </summary>
        private void Localize(System.Resources.ResourceManager rm)
        {
            this.Text = rm.GetString("FD_TXT_PREVIEW_DATA_WINDOW_30");
            lblSampleFile.Text = rm.GetString("FD_TXT_FILEVIEW_PATH_15");
            btnBrowseFile.Text = rm.GetString("FD_TXT_FILEVIEW_PATHBROWSE_9");
            btnDetails.Text = rm.GetString("FD_TXT_PREVIEW_DETAILS_13");
            btnBack.Text = rm.GetString("FD_TXT_PREVIEW_BACK_10");

            miDetails.Text = btnDetails.Text;
            miBack.Text = btnBack.Text;
            miBrowse.Text = rm.GetString("FD_TXT_BROWSE_FILE_20");
            miSysPara.Text = rm.GetString("FD_TXT_INPUT_PARAMETER_40");
            miRefresh.Text = rm.GetString("FD_TXT_REFRESH_15");
        }
        
        /// <summary>
        /// Goes up one level. Back stays enabled unless the top BankStatement level has been
        /// reached, and Details is always re-enabled, because one level down was just left.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            // The DataGrid refuses NavigateBack while navigation is off, so it is allowed only for
            // this call.
            dgData.AllowNavigation = true;
            dgData.NavigateBack();
            btnBack.Enabled = !dgData.DataMember.Equals("BankStatement");
            btnDetails.Enabled = true;
            miBack.Enabled = btnBack.Enabled;
            miDetails.Enabled = btnDetails.Enabled;
            dgData.AllowNavigation = false;
        }

        /// <summary>
        /// Details acts only when the grid has a current row.
        /// </summary>
        private void btnDetails_Click(object sender, System.EventArgs e)
        {
            if (dgData.CurrentCell.RowNumber >= 0)
                Navigate();
        }

        /// <summary>
        /// The menu item does exactly what the Browse button does.
        /// </summary>
        private void miBrowse_Click(object sender, System.EventArgs e)
        {
            btnBrowseFile_Click(sender, e);
        }

        /// <summary>
        /// Refresh reparses the current text with the current format and parameters. It does not
        /// reread the file from disk.
        /// </summary>
        private void miRefresh_Click(object sender, System.EventArgs e)
        {
            Preview();
        }

        private void miDetails_Click(object sender, System.EventArgs e)
        {
            btnDetails_Click(sender, e);
        }

        private void miBack_Click(object sender, System.EventArgs e)
        {
            btnBack_Click(sender, e);
        }

        /// <summary>
        /// The context menu opens on a right click, at the mouse position relative to the grid.
        /// </summary>
        private void dgData_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                contextMenu.Show(dgData, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// The preview is rerun only when CompanyCurrency differs from the value recorded at the
        /// last such rerun. Cancelling or keeping the same value does nothing.
        /// </summary>
        private void miSysPara_Click(object sender, System.EventArgs e)
        {
            FormParameters f = new FormParameters();
            f.ShowDialog(this);
            f.Dispose();
            if (sParaCompanyCurrency != sParaCompanyCurrencyBackup)
            {
                this.m_frmFDT.FDLogger.Write("System parameter CompanyCurrency changed from '" + sParaCompanyCurrencyBackup +
                    "' to '" + sParaCompanyCurrency + "'.", System.Diagnostics.TraceLevel.Info);
                Preview();
                // The new value is recorded only after Preview, so the next comparison is made
                // against the value just used.
                sParaCompanyCurrencyBackup = sParaCompanyCurrency;
            }
        }        
    }
}
