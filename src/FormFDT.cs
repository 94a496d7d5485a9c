/*
 * Provides the main editor window for bank format projects (.bfp files): a format tree on the
 * left, a node-detail tab control at top right and a sample-file view at bottom right, all wired
 * to each other and to this form in the constructor. The form keeps the open format's root node,
 * its save path and a modified flag, and the File handlers move these between a no-format state
 * and an open-format state. The gray background panel being visible marks the no-format state.
 * Close, exit and window closing each validate the selected node's input, store it, and ask about
 * unsaved changes before giving up the format. Menu text comes from the FDString resources for the
 * requested UI language.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Threading;
using FormatDefinition.Data;
using FormatDefinition.Utility;
using FormatDefinition.Data.Mapping;
using FormatDefinition.UserControls;
using SAPB1.Addon;
#endregion

namespace FormatDefinition
{
	/// <summary>
	/// Summary description for FormFDT.
	/// </summary>
	public class FormFDT : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miBar3;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MenuItem miHelp;
		private System.Windows.Forms.Panel pnlBody;
		private System.Windows.Forms.Panel pnlLeft;
		private System.Windows.Forms.Panel pnlRight;
		private System.Windows.Forms.Splitter splitter1;

		private System.Windows.Forms.Panel pnlTopRight;
		private System.Windows.Forms.Panel pnlBottomRight;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel pnlBottom;
		/// <summary>
		/// Panel 0 shows status and match messages; panel 1 shows the caret position in the file
		/// preview.
		/// </summary>
		private System.Windows.Forms.StatusBar statusBar;


		private FormatDefinition.UserControls.FileViewUserCtrl ucFileView;

		private FormatDefinition.UserControls.FormatTreeUserCtrl ucFormatTree;

		private FormatDefinition.UserControls.NodeInfoTabCtrl ucNodeInfoTabCtrl;

		/// <summary>
		/// Thin bar docked at the top; it is shown only while a format is open.
		/// </summary>
		private System.Windows.Forms.GroupBox grpboxHbar;

		private System.Windows.Forms.MenuItem miNew;
		private System.Windows.Forms.OpenFileDialog openFormatDlg;
        private System.Windows.Forms.SaveFileDialog saveFormatDlg;
		private MenuItem miOpen;
		private MenuItem miSave;
		private MenuItem miSaveAs;
		private MenuItem miView;

		private MenuItem miExpand;
		private MenuItem miCollapse;
		private MenuItem miExpandAll;
		private MenuItem miCollapseAll;
        private MenuItem miData;
		private MenuItem miAddSegGrp;
		private MenuItem miAddSeg;
		private MenuItem miAddFld;
		private MenuItem miAddTechFld;
        private MenuItem miAddAtomFld;
        private MenuItem miOnlineHelp;
		private MenuItem miAbout;
		private MenuItem miClose;
		private MenuItem miDataPre;
		private MenuItem miEdit;
		private MenuItem miCut;
		private MenuItem miCopy;
		private MenuItem miPaste;
		private MenuItem miDelete;
		private MenuItem miAddConFld;
		private MenuItem miInsert;
		private MenuItem miBar0;
		private MenuItem miBar2;
		private MenuItem miCr;
		private MenuItem miLf;
		private MenuItem miBackslash;
        private MenuItem miTab;
        private MenuItem miBar1;
        private StatusBarPanel statusBarPnlText;
        private MenuItem miTestMapping;
        private StatusBarPanel statusBarPnlPosition;
        private StatusBarPanel statusBarPnlVacancy;
        /// <summary>
        /// Gray panel that fills the client area while no format is open; the close and exit paths
        /// test its Visible flag to tell whether a format is open.
        /// </summary>
        private Panel pnlBgGray;

        #region Fields

        /// <summary>
        /// Culture name passed to the constructor, such as "fr-FR"; used for the UI culture and to
        /// pick the help file.
        /// </summary>
        private String m_language;
		/// <summary>
		/// Created by Localize and shared with the user controls and dialogs through
		/// FDResourceManager.
		/// </summary>
		private ResourceManager m_resMngr;
        
        /// <summary>
        /// Path of the .bfp file that Save writes to; null for a new format or after Reset, which
        /// makes Save ask for a file name.
        /// </summary>
        private String m_savingPath;

		/// <summary>
		/// True when the format has unsaved changes; it drives the save prompt on close, exit and
		/// window closing.
		/// </summary>
		private bool m_bChanged;	 

		/// <summary>
		/// Root of the format's data tree; set by miNew_Click and through the public setter,
		/// cleared by Reset.
		/// </summary>
		private FormatDefinition.Data.Root m_FormatRoot;
        
        private SAPB1.Addon.Logger m_logger;
        

        #endregion
        #region Constructor
        /// <summary>
        /// The logger is fetched before Localize runs because Localize writes to it when the
        /// language name is not a valid culture.
        /// </summary>
        public FormFDT(String lang)
		{
			// InitializeComponent sets the user controls' cross references to null, so they are
			// assigned below, after it returns.
			InitializeComponent();
            m_logger = SAPB1.Addon.Logger.GetLogger();
            //Write a blank line log file
            m_logger.Write("----------------------------------------", TraceLevel.Off);
			m_language = lang;
			
            //Localize the GUI
            Localize();

			//Initialize the UserControls
			ucFormatTree.NodeInfoTabCtrl = ucNodeInfoTabCtrl;
			// The tree gets direct references to the detail tabs and the file view so it can
			// update them when a node changes, and the tabs get the raw TreeView.
			ucFormatTree.FileViewCtrl = ucFileView;
			ucNodeInfoTabCtrl.FormatTree = ucFormatTree.TreeView;

			// Each control gets this form so it can call DisplayStatus, FormatChanged and the
			// other public members.
			ucFormatTree.ParentForm = this;
			ucNodeInfoTabCtrl.ParentForm = this;
			ucFileView.ParentForm = this;

			//Fill in the whole screen
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

			//Hide the color bar above the toolbar
			grpboxHbar.Visible = false;
            
            // Activate gives the maximized window focus; FormFDT_Load flashes the taskbar button
            // if it is still not the active form.
            this.Activate();
		}
		#endregion
        #region Properties

        /// <summary>
        /// Null until Localize has run in the constructor.
        /// </summary>
        public ResourceManager FDResourceManager
		{
			get
			{
				return m_resMngr;
			}
		}

		public FormatDefinition.Data.Root FormatRoot
		{
			get
			{
				return m_FormatRoot;
			}
			set
			{
				m_FormatRoot = value;
			}
		}

		/// <summary>
		/// Public so that other code can mark the format as edited; the save prompts read the same
		/// flag.
		/// </summary>
		public bool FormatChanged
		{
			get
			{
				return m_bChanged;
			}
			set
			{
				m_bChanged = value;
			}
		}

        /// <summary>
        /// Shared logger obtained in the constructor.
        /// </summary>
        public SAPB1.Addon.Logger FDLogger
        {
            get
            {
                return m_logger;
            }            
        }
        private MenuItem miBar4;
        private MenuItem miEnableFileView;
        private System.ComponentModel.Container components;
		#endregion
		#region Dispose resources
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are disposed only on an explicit Dispose, not during
			// finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormFDT));
			this.menu = new System.Windows.Forms.MainMenu();
			this.miFile = new System.Windows.Forms.MenuItem();
			this.miNew = new System.Windows.Forms.MenuItem();
			this.miOpen = new System.Windows.Forms.MenuItem();
			this.miSave = new System.Windows.Forms.MenuItem();
			this.miSaveAs = new System.Windows.Forms.MenuItem();
			this.miClose = new System.Windows.Forms.MenuItem();
			this.miBar0 = new System.Windows.Forms.MenuItem();
			this.miDataPre = new System.Windows.Forms.MenuItem();
			this.miBar3 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
            this.miTestMapping = new System.Windows.Forms.MenuItem();
			this.miEdit = new System.Windows.Forms.MenuItem();
			this.miCut = new System.Windows.Forms.MenuItem();
			this.miCopy = new System.Windows.Forms.MenuItem();
			this.miPaste = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.miView = new System.Windows.Forms.MenuItem();
			this.miExpand = new System.Windows.Forms.MenuItem();
			this.miCollapse = new System.Windows.Forms.MenuItem();
			this.miBar2 = new System.Windows.Forms.MenuItem();
			this.miExpandAll = new System.Windows.Forms.MenuItem();
			this.miCollapseAll = new System.Windows.Forms.MenuItem();
			this.miBar4 = new System.Windows.Forms.MenuItem();
			this.miEnableFileView = new System.Windows.Forms.MenuItem();
            this.miData = new System.Windows.Forms.MenuItem();
			this.miInsert = new System.Windows.Forms.MenuItem();
			this.miCr = new System.Windows.Forms.MenuItem();
			this.miLf = new System.Windows.Forms.MenuItem();
			this.miBackslash = new System.Windows.Forms.MenuItem();
			this.miTab = new System.Windows.Forms.MenuItem();
            this.miBar1 = new System.Windows.Forms.MenuItem();
			this.miAddSegGrp = new System.Windows.Forms.MenuItem();
			this.miAddSeg = new System.Windows.Forms.MenuItem();
			this.miAddFld = new System.Windows.Forms.MenuItem();
			this.miAddTechFld = new System.Windows.Forms.MenuItem();
			this.miAddConFld = new System.Windows.Forms.MenuItem();
			this.miAddAtomFld = new System.Windows.Forms.MenuItem();
			this.miHelp = new System.Windows.Forms.MenuItem();
			this.miOnlineHelp = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.grpboxHbar = new System.Windows.Forms.GroupBox();
			this.pnlBody = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pnlRight = new System.Windows.Forms.Panel();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.pnlBottomRight = new System.Windows.Forms.Panel();
			this.ucFileView = new FormatDefinition.UserControls.FileViewUserCtrl();
			this.pnlTopRight = new System.Windows.Forms.Panel();
			this.ucNodeInfoTabCtrl = new FormatDefinition.UserControls.NodeInfoTabCtrl();
			this.pnlLeft = new System.Windows.Forms.Panel();
			this.ucFormatTree = new FormatDefinition.UserControls.FormatTreeUserCtrl();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPnlText = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPnlPosition = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPnlVacancy = new System.Windows.Forms.StatusBarPanel();
			this.openFormatDlg = new System.Windows.Forms.OpenFileDialog();
			this.saveFormatDlg = new System.Windows.Forms.SaveFileDialog();
			this.pnlBgGray = new System.Windows.Forms.Panel();
			this.pnlBody.SuspendLayout();
			this.pnlRight.SuspendLayout();
			this.pnlBottomRight.SuspendLayout();
			this.pnlTopRight.SuspendLayout();
			this.pnlLeft.SuspendLayout();
			this.pnlBottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPnlText)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPnlPosition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPnlVacancy)).BeginInit();
			this.SuspendLayout();
			// 
			// menu
			// 
			this.menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				 this.miFile,
																				 this.miEdit,
																				 this.miView,
																				 this.miData,
																				 this.miHelp});
			// 
			// miFile
			// 
			this.miFile.Index = 0;
            this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miNew,
            this.miOpen,
            this.miSave,
            this.miSaveAs,
            this.miClose,
            this.miBar0,
            this.miDataPre,
            this.miBar3,
            this.miExit,
            this.miTestMapping});
			this.miFile.Text = "File";
			// 
			// miNew
			// 
			this.miNew.Index = 0;
			this.miNew.Text = "&New Format";
			this.miNew.Click += new System.EventHandler(this.miNew_Click);
			// 
			// miOpen
			// 
			this.miOpen.Index = 1;
			this.miOpen.Text = "&Open Format";
			this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// miSave
			// 
			this.miSave.Index = 2;
			this.miSave.Text = "&Save Format";
			this.miSave.Click += new System.EventHandler(this.miSave_Click);
			// 
			// miSaveAs
			// 
			this.miSaveAs.Index = 3;
			this.miSaveAs.Text = "Save Format &As";
			this.miSaveAs.Click += new System.EventHandler(this.miSaveAs_Click);
			// 
			// miClose
			// 
			this.miClose.Index = 4;
			this.miClose.Text = "&Close Format";
			this.miClose.Click += new System.EventHandler(this.miClose_Click);
			// 
			// miBar0
			// 
			this.miBar0.Index = 5;
			this.miBar0.Text = "-";
			// 
			// miDataPre
			// 
			this.miDataPre.Index = 6;
			this.miDataPre.Text = "&Preview Data...";
			this.miDataPre.Click += new System.EventHandler(this.miDataPre_Click);
			// 
			// miBar3
			// 
			this.miBar3.Index = 7;
			this.miBar3.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 8;
			this.miExit.Text = "E&xit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// miTestMapping
			// 
			this.miTestMapping.Index = 9;
			this.miTestMapping.Text = "Generate MRule";
			this.miTestMapping.Visible = false;
			this.miTestMapping.Click += new System.EventHandler(this.miTestMapping_Click);
			// 
			// miEdit
			// 
			this.miEdit.Index = 1;
            this.miEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miCut,
            this.miCopy,
            this.miPaste,
            this.miDelete});
			this.miEdit.Text = "Edit";
			this.miEdit.Popup += new System.EventHandler(this.miEdit_Popup);
			// 
			// miCut
			// 
			this.miCut.Index = 0;
			this.miCut.Text = "Cu&t";
			this.miCut.Click += new System.EventHandler(this.miCut_Click);
			// 
			// miCopy
			// 
			this.miCopy.Index = 1;
			this.miCopy.Text = "&Copy";
			this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
			// 
			// miPaste
			// 
			this.miPaste.Index = 2;
			this.miPaste.Text = "&Paste";
			this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
			// 
			// miDelete
			// 
			this.miDelete.Index = 3;
			this.miDelete.Text = "&Delete";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// miView
			// 
			this.miView.Index = 2;
            this.miView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miExpand,
            this.miCollapse,
            this.miBar2,
            this.miExpandAll,
            this.miCollapseAll,
            this.miBar4,
            this.miEnableFileView});
			this.miView.Text = "&View";
			this.miView.Popup += new System.EventHandler(this.miView_Popup);
			// 
			// miExpand
			// 
			this.miExpand.Index = 0;
			this.miExpand.Text = "E&xpand";
			this.miExpand.Click += new System.EventHandler(this.miExpand_Click);
			// 
			// miCollapse
			// 
			this.miCollapse.Index = 1;
			this.miCollapse.Text = "C&ollapse";
			this.miCollapse.Click += new System.EventHandler(this.miCollapse_Click);
			// 
			// miBar2
			// 
			this.miBar2.Index = 2;
			this.miBar2.Text = "-";
			// 
			// miExpandAll
			// 
			this.miExpandAll.Index = 3;
			this.miExpandAll.Text = "&Expand All";
			this.miExpandAll.Click += new System.EventHandler(this.miExpandAll_Click);
			// 
			// miCollapseAll
			// 
			this.miCollapseAll.Index = 4;
			this.miCollapseAll.Text = "&Collapse All";
			this.miCollapseAll.Click += new System.EventHandler(this.miCollapseAll_Click);
			// 
			// miBar4
			// 
			this.miBar4.Index = 5;
			this.miBar4.Text = "-";
			// 
			// miEnableFileView
			// 
			this.miEnableFileView.Checked = true;
			this.miEnableFileView.Index = 6;
			this.miEnableFileView.Text = "Enable File View";
			this.miEnableFileView.Click += new System.EventHandler(this.miEnableFileView_Click);
			// 
			// miData
			// 
			this.miData.Index = 3;
			this.miData.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                        this.miInsert,
                                        this.miBar1,
                                        this.miAddSegGrp,
                                        this.miAddSeg,
                                        this.miAddFld,
                                        this.miAddTechFld,
                                        this.miAddConFld,
                                        this.miAddAtomFld});
			this.miData.Text = "Insert";
			this.miData.Popup += new System.EventHandler(this.miData_Popup);
			// 
			// miInsert
			// 
			this.miInsert.Index = 0;
            this.miInsert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miCr,
            this.miLf,
            this.miBackslash,
            this.miTab});
			this.miInsert.Text = "Symbols";
			// 
			// miCr
			// 
			this.miCr.Index = 0;
			this.miCr.Shortcut = System.Windows.Forms.Shortcut.ShiftF1;
			this.miCr.Text = "Carriage Return";
			this.miCr.Click += new System.EventHandler(this.miCr_Click);
			// 
			// miLf
			// 
			this.miLf.Index = 1;
			this.miLf.Shortcut = System.Windows.Forms.Shortcut.ShiftF2;
			this.miLf.Text = "Line Feed";
			this.miLf.Click += new System.EventHandler(this.miLf_Click);
			// 
			// miBackslash
			// 
			this.miBackslash.Index = 2;
			this.miBackslash.Shortcut = System.Windows.Forms.Shortcut.ShiftF3;
			this.miBackslash.Text = "Backslash";
			this.miBackslash.Click += new System.EventHandler(this.miBackslash_Click);
			// 
			// miTab
			// 
			this.miTab.Index = 3;
			this.miTab.Shortcut = System.Windows.Forms.Shortcut.ShiftF4;
			this.miTab.Text = "Tab";
			this.miTab.Click += new System.EventHandler(this.miTab_Click);
			// 
			// miBar1
			// 
			this.miBar1.Index = 1;
			this.miBar1.Text = "-";
			// 
			// miAddSegGrp
			// 
			this.miAddSegGrp.Index = 2;
			this.miAddSegGrp.Text = "Segment &Group";
			// 
			// miAddSeg
			// 
			this.miAddSeg.Index = 3;
			this.miAddSeg.Text = "Standard &Segment";
			// 
			// miAddFld
			// 
			this.miAddFld.Index = 4;
			this.miAddFld.Text = "Standard &Field";
			// 
			// miAddTechFld
			// 
			this.miAddTechFld.Index = 5;
			this.miAddTechFld.Text = "Calc&ulated Field";
			this.miAddTechFld.Visible = false;
			// 
			// miAddConFld
			// 
			this.miAddConFld.Index = 6;
			this.miAddConFld.Text = "Conditio&nal Field";
			// 
			// miAddAtomFld
			// 
			this.miAddAtomFld.Index = 7;
			this.miAddAtomFld.Text = "&Result Field";
			// 
			// miHelp
			// 
			this.miHelp.Index = 4;
            this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miOnlineHelp,
            this.miAbout});
			this.miHelp.Text = "&Help";
			// 
			// miOnlineHelp
			// 
			this.miOnlineHelp.Index = 0;
			this.miOnlineHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.miOnlineHelp.Text = "Online &Help";
			this.miOnlineHelp.Click += new System.EventHandler(this.miOnlineHelp_Click);
			// 
			// miAbout
			// 
			this.miAbout.Index = 1;
			this.miAbout.Text = "&About...";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// grpboxHbar
			// 
			this.grpboxHbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.grpboxHbar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpboxHbar.Location = new System.Drawing.Point(0, 0);
			this.grpboxHbar.Name = "grpboxHbar";
			this.grpboxHbar.Size = new System.Drawing.Size(632, 2);
			this.grpboxHbar.TabIndex = 2;
			this.grpboxHbar.TabStop = false;
			this.grpboxHbar.Visible = false;
			// 
			// pnlBody
			// 
			this.pnlBody.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.splitter1,
																				  this.pnlRight,
																				  this.pnlLeft});
			this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBody.Location = new System.Drawing.Point(0, 2);
			this.pnlBody.Name = "pnlBody";
			this.pnlBody.Size = new System.Drawing.Size(632, 451);
			this.pnlBody.TabIndex = 3;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.ControlLight;
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitter1.Location = new System.Drawing.Point(200, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 451);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			this.splitter1.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoving);
			// 
			// pnlRight
			// 
			this.pnlRight.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.splitter2,
																				   this.pnlBottomRight,
																				   this.pnlTopRight});
			this.pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlRight.Location = new System.Drawing.Point(200, 0);
			this.pnlRight.Name = "pnlRight";
			this.pnlRight.Size = new System.Drawing.Size(432, 451);
			this.pnlRight.TabIndex = 1;
			// 
			// splitter2
			// 
			this.splitter2.BackColor = System.Drawing.Color.Gainsboro;
			this.splitter2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(0, 288);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(432, 4);
			this.splitter2.TabIndex = 2;
			this.splitter2.TabStop = false;
			this.splitter2.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.splitter2_SplitterMoving);
			// 
			// pnlBottomRight
			// 
			this.pnlBottomRight.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.ucFileView});
			this.pnlBottomRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBottomRight.DockPadding.Bottom = 40;
			this.pnlBottomRight.DockPadding.Left = 14;
			this.pnlBottomRight.DockPadding.Right = 10;
			this.pnlBottomRight.DockPadding.Top = 14;
			this.pnlBottomRight.Location = new System.Drawing.Point(0, 288);
			this.pnlBottomRight.Name = "pnlBottomRight";
			this.pnlBottomRight.Size = new System.Drawing.Size(432, 163);
			this.pnlBottomRight.TabIndex = 1;
			// 
			// ucFileView
			// 
			this.ucFileView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucFileView.EnablePreview = true;
			this.ucFileView.Location = new System.Drawing.Point(14, 14);
			this.ucFileView.Name = "ucFileView";
			this.ucFileView.ParentForm = null;
			this.ucFileView.Size = new System.Drawing.Size(408, 109);
			this.ucFileView.TabIndex = 0;
			// 
			// pnlTopRight
			// 
			this.pnlTopRight.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.ucNodeInfoTabCtrl});
			this.pnlTopRight.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTopRight.DockPadding.Bottom = 14;
			this.pnlTopRight.DockPadding.Left = 14;
			this.pnlTopRight.DockPadding.Right = 10;
			this.pnlTopRight.DockPadding.Top = 14;
			this.pnlTopRight.Location = new System.Drawing.Point(0, 0);
			this.pnlTopRight.Name = "pnlTopRight";
			this.pnlTopRight.Size = new System.Drawing.Size(432, 288);
			this.pnlTopRight.TabIndex = 0;
			// 
			// ucNodeInfoTabCtrl
			// 
			this.ucNodeInfoTabCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucNodeInfoTabCtrl.Location = new System.Drawing.Point(14, 14);
			this.ucNodeInfoTabCtrl.Name = "ucNodeInfoTabCtrl";
			this.ucNodeInfoTabCtrl.ParentForm = null;
			this.ucNodeInfoTabCtrl.Size = new System.Drawing.Size(408, 260);
			this.ucNodeInfoTabCtrl.TabIndex = 0;
			// 
			// pnlLeft
			// 
			this.pnlLeft.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.ucFormatTree});
			this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlLeft.DockPadding.Bottom = 40;
			this.pnlLeft.DockPadding.Left = 10;
			this.pnlLeft.DockPadding.Right = 10;
			this.pnlLeft.DockPadding.Top = 10;
			this.pnlLeft.Location = new System.Drawing.Point(0, 0);
			this.pnlLeft.Name = "pnlLeft";
			this.pnlLeft.Size = new System.Drawing.Size(200, 451);
			this.pnlLeft.TabIndex = 0;
			// 
			// ucFormatTree
			// 
			this.ucFormatTree.BackColor = System.Drawing.SystemColors.Control;
			this.ucFormatTree.Caption = "Format Tree";
			this.ucFormatTree.Cursor = System.Windows.Forms.Cursors.Default;
			this.ucFormatTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucFormatTree.DockPadding.Bottom = 2;
			this.ucFormatTree.DockPadding.Left = 2;
			this.ucFormatTree.DockPadding.Right = 2;
			this.ucFormatTree.DockPadding.Top = 15;
			this.ucFormatTree.FileViewCtrl = null;
			this.ucFormatTree.FillingColor = System.Drawing.SystemColors.Info;
			this.ucFormatTree.Location = new System.Drawing.Point(10, 10);
			this.ucFormatTree.Name = "ucFormatTree";
			this.ucFormatTree.NodeInfoTabCtrl = null;
			this.ucFormatTree.ParentForm = null;
			this.ucFormatTree.Size = new System.Drawing.Size(180, 401);
			this.ucFormatTree.TabIndex = 0;
			// 
			// pnlBottom
			// 
			this.pnlBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.statusBar});
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 429);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(632, 24);
			this.pnlBottom.TabIndex = 4;
			// 
			// statusBar
			// 
			this.statusBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusBar.Location = new System.Drawing.Point(0, 0);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                                                this.statusBarPnlText,
                                                this.statusBarPnlPosition,
                                                this.statusBarPnlVacancy});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(628, 20);
			this.statusBar.SizingGrip = false;
			this.statusBar.TabIndex = 0;
			// 
			// statusBarPnlText
			// 
			this.statusBarPnlText.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPnlText.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPnlText.Width = 498;
			// 
			// statusBarPnlPosition
			// 
			this.statusBarPnlPosition.MinWidth = 120;
			this.statusBarPnlPosition.Width = 120;
			// 
			// statusBarPnlVacancy
			// 
			this.statusBarPnlVacancy.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPnlVacancy.Width = 10;
			// 
			// pnlBgGray
			// 
			this.pnlBgGray.BackColor = System.Drawing.SystemColors.GrayText;
			this.pnlBgGray.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBgGray.Location = new System.Drawing.Point(0, 2);
			this.pnlBgGray.Name = "pnlBgGray";
			this.pnlBgGray.Size = new System.Drawing.Size(632, 427);
			this.pnlBgGray.TabIndex = 5;
			// 
			// FormFDT
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(632, 453);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnlBgGray,
																		  this.pnlBottom,
																		  this.pnlBody,
																		  this.grpboxHbar});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.menu;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "FormFDT";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SAP Business One Format Definition";
			this.Resize += new System.EventHandler(this.FormFDT_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormFDT_Closing);
			this.Load += new System.EventHandler(this.FormFDT_Load);
			this.Activated += new System.EventHandler(this.FormFDT_Activated);
			this.pnlBody.ResumeLayout(false);
			this.pnlRight.ResumeLayout(false);
			this.pnlBottomRight.ResumeLayout(false);
			this.pnlTopRight.ResumeLayout(false);
			this.pnlLeft.ResumeLayout(false);
			this.pnlBottom.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPnlText)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPnlPosition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPnlVacancy)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		#region localize texts

		/// <summary>
		/// Sets the thread's UI culture first, so every GetString call below and in the user
		/// controls resolves to that language's resources.
		/// </summary>
		private void Localize()
		{
			ResourceManager resMngr = null;
			try
			{
				// An invalid culture name makes CultureInfo throw; the error is logged and the
				// thread keeps its current UI culture.
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(m_language);
			}
			catch
			{
				FDLogger.Write(m_language + " is not a valid language in VS.net.", TraceLevel.Error);
			}
			
			// Reads the "FDString" resource set from this assembly; the suffix number on each key
			// is part of the key name.
			resMngr = new ResourceManager("FDString",typeof(FormFDT).Assembly);
			this.m_resMngr = resMngr;
			
			this.Text						= resMngr.GetString("FD_TXT_FORMTITLE_45");

			miFile.Text						= resMngr.GetString("FD_TXT_FILE_10");
			miNew.Text						= resMngr.GetString("FD_TXT_FILENEW_15");
			miOpen.Text						= resMngr.GetString("FD_TXT_FILEOPEN_15");
			miSave.Text						= resMngr.GetString("FD_TXT_FILESAVE_15");
			miSaveAs.Text					= resMngr.GetString("FD_TXT_FILESAVEAS_20");
			miClose.Text					= resMngr.GetString("FD_TXT_FILECLOSE_15");
			miDataPre.Text					= resMngr.GetString("FD_TXT_FILEPREVIEW_20");
			miExit.Text						= resMngr.GetString("FD_TXT_FILEEXIT_10");
			miEnableFileView.Text			= resMngr.GetString("FD_TXT_ENABLE_FILE_VIEW_25");

			miEdit.Text						= resMngr.GetString("FD_TXT_EDIT_10");
			miCut.Text						= resMngr.GetString("FD_TXT_EDITCUT_10");
			miCopy.Text						= resMngr.GetString("FD_TXT_EDITCOPY_10");
			miPaste.Text					= resMngr.GetString("FD_TXT_EDITPASTE_10");
			miDelete.Text					= resMngr.GetString("FD_TXT_EDITDELETE_10");

			miView.Text						= resMngr.GetString("FD_TXT_VIEW_10");
			miExpand.Text					= resMngr.GetString("FD_TXT_VIEWEXPAND_10");
			miCollapse.Text					= resMngr.GetString("FD_TXT_VIEWCOLLAPSE_10");
			miExpandAll.Text				= resMngr.GetString("FD_TXT_VIEWEXPANDALL_15");
			miCollapseAll.Text				= resMngr.GetString("FD_TXT_VIEWCOLLAPSEALL_16");

			miData.Text						= resMngr.GetString("FD_TXT_INSERT_10");
			miInsert.Text					= resMngr.GetString("FD_TXT_INSERTSYMBOLS_10");
			miCr.Text						= resMngr.GetString("FD_TXT_INSERTCR_20");
			miLf.Text						= resMngr.GetString("FD_TXT_INSERTLF_20");
			miBackslash.Text				= resMngr.GetString("FD_TXT_INSERTBACKSLASH_20");
			miTab.Text						= resMngr.GetString("FD_TXT_INSERTTAB_20");

			miAddSegGrp.Text				= resMngr.GetString("FD_TXT_SEGMENT_GROUP_20");
			miAddSeg.Text					= resMngr.GetString("FD_TXT_STANDARD_SEGMENT_20");
			miAddFld.Text					= resMngr.GetString("FD_TXT_STANDARD_FIELD_20");
			miAddTechFld.Text				= resMngr.GetString("FD_TXT_CALCULATED_FIELD_25");
			miAddConFld.Text				= resMngr.GetString("FD_TXT_CONDITIONAL_FIELD_25");
			miAddAtomFld.Text				= resMngr.GetString("FD_TXT_RESULT_FIELD_20");

			miHelp.Text						= resMngr.GetString("FD_TXT_HELP_10");
			miOnlineHelp.Text				= resMngr.GetString("FD_TXT_HELPONLINE_20");
			miAbout.Text					= resMngr.GetString("FD_TXT_HELPABOUT_20");

			//Localise the UserControls
			ucFormatTree.Localize(resMngr);
			// Each user control gets the same resource manager, so the whole window uses one
			// language.
			ucNodeInfoTabCtrl.Localize(resMngr);
			ucFileView.Localize(resMngr);
		}

		#endregion
        
        #region Event Handlers

        /// <summary>
        /// Sets up the no-format menu state, connects the Insert items to the tree, then shows the
        /// welcome dialog modally.
        /// </summary>
        private void FormFDT_Load(object sender, System.EventArgs e)
		{
            m_logger.Write("A New Format Defintion Window [" + Thread.CurrentThread.Name + "] is Opened.", TraceLevel.Info);
            m_logger.Write("Language is " + m_language, TraceLevel.Info);

            #region Initialize menu items and bars
			//Set the enable/disable status of the menu items and the slide bar
			
			this.miSave.Enabled = false;
			// Only New, Open, Help and Exit stay usable until a format is created or opened.
			this.miSaveAs.Enabled = false;
			this.miClose.Enabled = false;
			this.miDataPre.Enabled = false;
			this.miEdit.Enabled = false;
            this.miView.Enabled = false;
            this.miData.Enabled = false;
            this.miEnableFileView.Enabled = false;
            #endregion

            #region Register eventHandler for TreeView Control

            // These Insert menu items call the tree control's handlers directly; the form has no
            // handler of its own for them.
            this.miAddSegGrp.Click+= new EventHandler(ucFormatTree.miAddSegGrp_Click);
			
			this.miAddSeg.Click+= new EventHandler(ucFormatTree.miAddSeg_Click);
			
			this.miAddFld.Click+= new EventHandler(ucFormatTree.miAddFld_Click);
			
			this.miAddTechFld.Click+= new EventHandler(ucFormatTree.miAddTechFld_Click);
			
			this.miAddConFld.Click+= new EventHandler(ucFormatTree.miAddConFld_Click);
			
			this.miAddAtomFld.Click+= new EventHandler(ucFormatTree.miAddAtomFld_Click);

            #endregion

            // The taskbar button flashes when another window has focus, so the user notices the
            // welcome dialog.
            if (this != Form.ActiveForm)
                FlashWindowWin32.FlashWindow(this);

			//Display the welcome window
			FormWelcome fwlc = new FormWelcome(this,m_resMngr);
			// The welcome dialog gets this form and the resource manager.
			DialogResult rv = fwlc.ShowDialog();
			// The node count check keeps Nodes[0] from throwing when the dialog ends with no tree
			// loaded.
			if(rv == DialogResult.OK && ucFormatTree.TreeView.Nodes.Count > 0)
			{
				ucFormatTree.TreeView.SelectedNode = ucFormatTree.TreeView.Nodes[0];	

				ucFormatTree.TreeView.Focus();
			}
		}

		/// <summary>
		/// Keeps the upper right pane at least 288 pixels tall: a drag to Y = 200 is pinned to 288.
		/// </summary>
		private void splitter2_SplitterMoving(object sender, SplitterEventArgs e)
		{
			if(e.Y < 288)
				e.SplitY = 288;
		}

		/// <summary>
		/// Keeps at least 430 pixels to the right of the vertical splitter. With a Width of 1000, a
		/// drag to X = 700 gives 1130 &gt;= 1000, so SplitX becomes 570.
		/// </summary>
		private void splitter1_SplitterMoving(object sender, SplitterEventArgs e)
		{
			if(e.X + 430 >= this.Width)
				e.SplitX = this.Width - 430;
		}

        #region Handlers for FileMenu Items
        /// <summary>
        /// Public like miOpen_Click. Switches the window to the open-format state and builds a new
        /// tree.
        /// </summary>
        public void miNew_Click(object sender, System.EventArgs e)
		{
			//Set the back color of the main window
			this.BackColor = SystemColors.Control;

			//Enable/Disable the menu items and tool bar icons
			miNew.Enabled = false;
			// New and Open are disabled while a format is open; Reset enables them again after
			// Close.
			miOpen.Enabled = false;
			miSave.Enabled = true;
			miSaveAs.Enabled = true;
			miClose.Enabled = true;
			miDataPre.Enabled = true;
            miEnableFileView.Enabled = true;

			miEdit.Enabled = true;
			miView.Enabled = true;
			miData.Enabled = true;
		
			this.grpboxHbar.Visible = true;

			//Create a new format tree within ucFormatTree
			FormatDefinition.Data.Root root = FormatDefinition.Data.Node.CreateNewFormatTree();
			// The new root is localized before it reaches the tree control, so the default node
			// texts appear in the UI language.
			root.Localize(FDResourceManager);
			ucFormatTree.CreateNewFormatTree(root);
			
			
			// The same root object is kept here as FormatRoot, for example for
			// miTestMapping_Click.
			m_FormatRoot =root;
			
			//Clear the m_savingPath
			m_savingPath = null;

			//Set the modified flag
			m_bChanged = true;

			//Update the status bar
			DisplayStatus("");

			//Hide the gray background
			pnlBgGray.Visible = false;
            // The modified flag was set above, so closing a new format prompts to save even if
            // nothing was edited, and the null path makes Save show the file dialog.
            FDLogger.Write("User chooses to create a new format.", TraceLevel.Info);
		}

		/// <summary>
		/// A visible gray panel means no format is open, so the validation and save prompt are
		/// skipped and the application exits at once.
		/// </summary>
		private void miExit_Click(object sender, System.EventArgs e)
		{
            //return if the this.pnlBgGray.Visible is true
            if (!this.pnlBgGray.Visible)
            {
                //Validate the input of the last selected node
                if (!ucNodeInfoTabCtrl.ValidateUserInput())
                {
                    //Return to Form
                    return;
                }

                //Save the current node information
                ucNodeInfoTabCtrl.SaveNodeInfo();
                //
                //If the format tree has been modified, ask if it should be saved or not
                if (m_bChanged)
                {
                    // Yes saves and exits only if Save returns true; No exits without saving;
                    // Cancel keeps the window.
                    DialogResult rv = MessageBox.Show(this, this.m_resMngr.GetString("FD_TXT_FORMAT_UPDATED_LINE1_50") + "\r\n" + this.m_resMngr.GetString("FD_TXT_FORMAT_UPDATED_LINE2_50"), "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    if (rv == DialogResult.Yes)
                    {
                        //return if saving is not successful
                        if (!Save())
                            return;
                    }
                    else if (rv == DialogResult.Cancel)
                        return;
                }
            }

            //Close the application
            try
            {
                // Any exception from logging, collection or ExitThread is swallowed, so Exit never
                // shows an error.
                FDLogger.Write("Format Definition window [" + Thread.CurrentThread.Name + "] is closed.", TraceLevel.Info);
                System.GC.Collect();
                // ExitThread ends the message loop of the current thread only; the thread name is
                // logged because each window runs on a named thread.
                Application.ExitThread();
            }
            catch
            { }
		}

		/// <summary>
		/// Same validate, store and prompt sequence as Exit, but it ends in Reset, which keeps the
		/// window open in the no-format state.
		/// </summary>
		private void miClose_Click(object sender, System.EventArgs e)
		{
            //Validate the input of the last selected node
            if (!ucNodeInfoTabCtrl.ValidateUserInput())
            {
                //Return to Form
                return;
            }

            //Save the current node information
            ucNodeInfoTabCtrl.SaveNodeInfo();
            //
			//If the format tree has been modified, ask if it should be saved or not
			if(m_bChanged)
			{
				// Cancel, or a save that is cancelled or fails, leaves the format open.
				DialogResult rv = MessageBox.Show(this,this.m_resMngr.GetString("FD_TXT_FORMAT_UPDATED_LINE1_50") + "\r\n" + this.m_resMngr.GetString("FD_TXT_FORMAT_UPDATED_LINE2_50"),"",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
				if(rv == DialogResult.Yes)
				{
                    //return if saving is not successful
                    if (!Save())
                        return;
				}
				else if(rv == DialogResult.Cancel)
					return ;
			}
			
            // For a format that was never saved the path is null, which string concatenation turns
            // into empty text.
            FDLogger.Write("Format " + m_savingPath + " is closed.", TraceLevel.Info);
            //Reset the layout to close the format tree
			Reset();
		}

		/// <summary>
		/// Returns the window to the state set in FormFDT_Load: the gray panel is shown, file items
		/// disabled, and path, flag and root cleared.
		/// </summary>
		private void Reset()
		{
			this.grpboxHbar.Visible = false;
			
			this.pnlBgGray.Visible = true;
			
			//Toggle the menu items and tool bar icons
			miNew.Enabled = true;
			miOpen.Enabled = true;
			miSave.Enabled = false;
			miSaveAs.Enabled = false;
			miClose.Enabled = false;
			miDataPre.Enabled = false;

			miEdit.Enabled = false;
			miView.Enabled = false;
            miData.Enabled = false;
            miEnableFileView.Enabled = false;
			
			// Clears the detail tabs and file view; the tree control itself is not reset here.
			ucNodeInfoTabCtrl.ResetDisplay();			
			ucFileView.Reset();

			//Clear the saving path
			m_savingPath = null;

			//Clear the modified flag
			m_bChanged = false;

			m_FormatRoot = null;

			// Removes the file name that Open or Save added to the title.
			this.Text = m_resMngr.GetString("FD_TXT_FORMTITLE_45");

			//Update the status bar
            DisplayStatus("");
		}

		/// <summary>
		/// Public like miNew_Click. Shows the open dialog and switches to the open-format state
		/// only if the tree control loads the file.
		/// </summary>
		public void miOpen_Click(object sender, System.EventArgs e)
		{
			//Display the openFileDlg
			this.openFormatDlg.Filter = "Bank Format Project(*.bfp)|*.bfp";
			DialogResult rv = openFormatDlg.ShowDialog(this);

			//Open the file selected if the user clicked OK
			if(rv == DialogResult.OK)
			{
                // The tree control parses the file and returns false if it cannot load it.
                FDLogger.Write("Open an existent format from " + openFormatDlg.FileName, TraceLevel.Info);
				//Open the file by calling ucFormatTree.OpenFormatTree
				if(ucFormatTree.OpenFormatTree(openFormatDlg.FileName))
				{
					//Set the back color of the main window
					this.BackColor = SystemColors.Control;

					//Enable/Disable the menu items and tool bar icons
					miNew.Enabled = false;
					// Same menu state as miNew_Click; the modified flag is left as it is.
					miOpen.Enabled = false;
					miSave.Enabled = true;
					miSaveAs.Enabled = true;
					miClose.Enabled = true;
					miDataPre.Enabled = true;
					miEnableFileView.Enabled = true;

					miEdit.Enabled = true;
					miView.Enabled = true;
					miData.Enabled = true;
				
					// The opened file becomes the save target, so Save writes back to it without a
					// dialog.
					this.grpboxHbar.Visible = true;

					//Save the path of saving
					m_savingPath = openFormatDlg.FileName;

					//Set the form title
					this.Text = m_resMngr.GetString("FD_TXT_FORMTITLE_45") + " - " + m_savingPath.Substring(m_savingPath.LastIndexOf("\\")+1);

					//Update the status bar
                    DisplayStatus("");
					

					//Hide the gray background
					pnlBgGray.Visible = false;
                    	
					//Select the Root Node
					   this.ucFormatTree.TreeView.SelectedNode = this.ucFormatTree.TreeView.Nodes[0];	

					   // The title shows only the file name after the last backslash:
					   // "C:\Formats\Bank.bfp" gives "Bank.bfp".
					   this.ucFormatTree.TreeView.Focus();
				}
				else
				{
					// On a failed load the window stays in the no-format state; the error is shown
					// in a box and on the status bar, and logged.
					MessageBox.Show(this,m_resMngr.GetString("FD_TXT_STATUS_PROJECT_CORRUPT_75"),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1);
					
					DisplayStatus(m_resMngr.GetString("FD_TXT_STATUS_PROJECT_CORRUPT_75"));
                    FDLogger.Write("Format is corrupted and can not be opened.", TraceLevel.Error);
				}
				

			}
		}

		

		/// <summary>
		/// The selected node's pending edits are checked and stored into the tree before Save
		/// writes the file; invalid input stops the save.
		/// </summary>
		private void miSave_Click(object sender, System.EventArgs e)
		{
            //Validate the input of the last selected node
            if (!ucNodeInfoTabCtrl.ValidateUserInput())
            {
                //Return to Form
                return;
            }

            //Save the current node information
            ucNodeInfoTabCtrl.SaveNodeInfo();
            //

            //Save the format tree
            Save();
		}

        /// <summary>
        /// Returns true only when the tree was written. If the flag is clear it returns false at
        /// once without writing, so callers check m_bChanged before calling.
        /// </summary>
        private bool Save()
        {
            // An unchanged format is not written again.
            if (!m_bChanged)
                return false;

            //Display a Save File Dialog only if the file is not found in the specified path
            if (m_savingPath == null || !File.Exists(m_savingPath))
            {
                // A dialog is needed for a new format (null path) and also when the file was moved
                // or deleted since it was opened or saved.
                this.saveFormatDlg.Filter = "Bank Format Project(*.bfp)|*.bfp";
                DialogResult rv = saveFormatDlg.ShowDialog(this);
                //Save the file if the user clicked OK
                if (rv == DialogResult.OK)
                {
                    //Save the path of saving
                    m_savingPath = saveFormatDlg.FileName;

                    //Set the form title
                    this.Text = m_resMngr.GetString("FD_TXT_FORMTITLE_45") + " - " + m_savingPath.Substring(m_savingPath.LastIndexOf("\\") + 1);
                }
                else if (rv == DialogResult.Cancel)
                {
                    // Cancel in the dialog aborts the save, so Close, Exit and window closing stay
                    // open.
                    return false;
                }
            }

            //Save the format tree
            if (ucFormatTree.SaveFormatTree(m_savingPath))
            {
                //Clear the modified flag
                m_bChanged = false;

                // The flag is cleared only after a successful write, so a failed write keeps the
                // save prompt.
                DisplayStatus(m_resMngr.GetString("FD_TXT_STATUS_PROJECT_SAVED_60"));
                FDLogger.Write("Format has been saved successfully to " + m_savingPath + ".", TraceLevel.Info);
            }
            else
                return false;
            return true;
        }

		/// <summary>
		/// Always asks for a file name, even if the current path exists, and the chosen file
		/// becomes the new save target.
		/// </summary>
		private void miSaveAs_Click(object sender, System.EventArgs e)
		{
            //Validate the input of the last selected node
            if (!ucNodeInfoTabCtrl.ValidateUserInput())
            {
                //Return to Form
                return;
            }

			// Same filter as Open and Save, so only .bfp projects are offered.
			this.saveFormatDlg.Filter = "Bank Format Project(*.bfp)|*.bfp";
			DialogResult dRv = saveFormatDlg.ShowDialog(this);
            try
            {
                // Exceptions from writing or building the title are logged only; no message box is
                // shown.
                if (dRv == DialogResult.OK)
                {
                    //Save the path of saving
                    m_savingPath = saveFormatDlg.FileName;

                    //Save the format tree
                    if (ucFormatTree.SaveFormatTree(m_savingPath))
                    {
                        // Status and modified flag change only when the write succeeds.
                        DisplayStatus(m_resMngr.GetString("FD_TXT_STATUS_PROJECT_SAVED_60"));
                        m_bChanged = false;
                    }

                    //Set the form title
                    this.Text = m_resMngr.GetString("FD_TXT_FORMTITLE_45") + " - " + m_savingPath.Substring(m_savingPath.LastIndexOf("\\") + 1);
                    // Title and log are updated once OK is chosen, after the write attempt.
                    FDLogger.Write("Format has been saved as to " + m_savingPath + ".", TraceLevel.Info);
                }
            }
            catch(Exception exp)
            {
                FDLogger.Write(exp.ToString() , TraceLevel.Error);
            }
		}

		/// <summary>
		/// Opens a preview only when a node is selected and its input validates; the input is
		/// stored first so the preview uses the current values.
		/// </summary>
		private void miDataPre_Click(object sender, System.EventArgs e)
		{
			if(ucFormatTree.TreeView.SelectedNode != null && ucNodeInfoTabCtrl.ValidateUserInput())
			{
				ucNodeInfoTabCtrl.SaveNodeInfo();

                // The preview gets the file view's sample statement and its path; Show is
                // modeless, so the editor stays usable.
                FormDataView fdv = new FormDataView(this, ucFileView.SampleBankStatement,ucFileView.SampleBankStatementPath);
				fdv.Show();
			}//End of If
		}//End of miDataPre_Click 

		/// <summary>
		/// Runs whenever the form closes. With no format open it closes without asking; otherwise
		/// invalid input or a declined or failed save sets Cancel.
		/// </summary>
		private void FormFDT_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(pnlBgGray.Visible)
				return;
			
			
            // Cancel keeps the window open so the user can fix the highlighted input.
            if (!ucNodeInfoTabCtrl.ValidateUserInput())
            {
                e.Cancel = true;
                return;
            }

            ucNodeInfoTabCtrl.SaveNodeInfo();

			//If the format tree has been modified, ask if it should be saved or not
			if(m_bChanged)
			{
                // Flashes the taskbar button when another window is active, for example when the
                // close came from outside, so the prompt is noticed.
                if (this != Form.ActiveForm)
                    FlashWindowWin32.FlashWindow(this);

                // Same prompt as Close and Exit.
                DialogResult rv = MessageBox.Show(this, this.m_resMngr.GetString("FD_TXT_FORMAT_UPDATED_LINE1_50") + "\r\n" + this.m_resMngr.GetString("FD_TXT_FORMAT_UPDATED_LINE2_50"), "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (rv == DialogResult.Yes)
                {
                    // A save that is cancelled or fails keeps the window open, as on exit.
                    if (!Save())
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else if (rv == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
			}

            // Logged only when the close goes ahead; every cancelling branch returns before this.
            FDLogger.Write("Format Definiton window [" + Thread.CurrentThread.Name + "] is closed.", TraceLevel.Info);
            System.GC.Collect();
        }
        #endregion
        #region Handlers for EditMenu Items

        /// <summary>
        /// Follows ActiveControl down through nested UserControls until the active child is not a
        /// UserControl; that child is the focused field.
        /// </summary>
        private void miCr_Click(object sender, System.EventArgs e)
		{
            //Find the actrive textbox
            Control ctrl = this.ActiveControl;
            // Example: form → detail tab control → inner page control → TextBox stops at the inner
            // page control, whose ActiveControl is the TextBox.
            while (ctrl is System.Windows.Forms.UserControl)
            {
                if (!(((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.UserControl))
                    break;
                ctrl = ((System.Windows.Forms.UserControl)ctrl).ActiveControl;
            }

            //Insert string "\r" into the textbox
            if (((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.TextBox)
            {
                System.Windows.Forms.TextBox tb = (System.Windows.Forms.TextBox)((System.Windows.Forms.UserControl)ctrl).ActiveControl;
                // Replaces the selection with two characters, a backslash and "r", not a real
                // carriage return. With Text "AB" and the caret at 1, the result is "A\rB", four
                // characters long.
                tb.Text = tb.Text.Substring(0,tb.SelectionStart) + "\\r" + tb.Text.Substring(tb.SelectionStart+tb.SelectionLength);
                // The caret goes to the end of the text, not just after the inserted symbol.
                tb.SelectionStart = tb.Text.Length;
            }

		}

		/// <summary>
		/// Same search as miCr_Click; it inserts a backslash and "n".
		/// </summary>
		private void miLf_Click(object sender, System.EventArgs e)
		{
			//Find the actrive textbox
            Control ctrl = this.ActiveControl;
            while (ctrl is System.Windows.Forms.UserControl)
            {
                if (!(((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.UserControl))
                    break;
                ctrl = ((System.Windows.Forms.UserControl)ctrl).ActiveControl;
            }

            //Insert string "\n" into the textbox
            if (((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.TextBox)
            {
                System.Windows.Forms.TextBox tb = (System.Windows.Forms.TextBox)((System.Windows.Forms.UserControl)ctrl).ActiveControl;
                // The selection is replaced; with nothing selected the two characters are inserted
                // at the caret.
                tb.Text = tb.Text.Substring(0,tb.SelectionStart) + "\\n" + tb.Text.Substring(tb.SelectionStart+tb.SelectionLength);
                tb.SelectionStart = tb.Text.Length;
            } 
		}

		/// <summary>
		/// Same search as miCr_Click; it inserts two backslash characters, the escaped form of one
		/// backslash.
		/// </summary>
		private void miBackslash_Click(object sender, System.EventArgs e)
		{
			//Find the actrive textbox
            Control ctrl = this.ActiveControl;
            while (ctrl is System.Windows.Forms.UserControl)
            {
                if (!(((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.UserControl))
                    break;
                ctrl = ((System.Windows.Forms.UserControl)ctrl).ActiveControl;
            }

            //Insert string "\\" into the textbox
            if (((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.TextBox)
            {
                System.Windows.Forms.TextBox tb = (System.Windows.Forms.TextBox)((System.Windows.Forms.UserControl)ctrl).ActiveControl;
                // The literal "\\\\" is two backslash characters in the text box.
                tb.Text = tb.Text.Substring(0,tb.SelectionStart) + "\\\\" + tb.Text.Substring(tb.SelectionStart+tb.SelectionLength);
                tb.SelectionStart = tb.Text.Length;
            } 
		}

        /// <summary>
        /// Same search as miCr_Click; it inserts a backslash and "t".
        /// </summary>
        private void miTab_Click(object sender, System.EventArgs e)
        {
            //Find the actrive textbox
            Control ctrl = this.ActiveControl;
            while (ctrl is System.Windows.Forms.UserControl)
            {
                if (!(((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.UserControl))
                    break;
                ctrl = ((System.Windows.Forms.UserControl)ctrl).ActiveControl;
            }

            //Insert string "\t" into the textbox
            if (((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.TextBox)
            {
                System.Windows.Forms.TextBox tb = (System.Windows.Forms.TextBox)((System.Windows.Forms.UserControl)ctrl).ActiveControl;
                tb.Text = tb.Text.Substring(0,tb.SelectionStart) + "\\t" + tb.Text.Substring(tb.SelectionStart+tb.SelectionLength);
                tb.SelectionStart = tb.Text.Length;
            }
        }

		/// <summary>
		/// Recomputes the Insert menu each time it opens: Symbols depends on the focused text box,
		/// and the add items depend on the selected tree node's icon.
		/// </summary>
		private void miData_Popup(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Control ctrl = this.ActiveControl;
			while(ctrl is System.Windows.Forms.UserControl)
			{
				if(!(((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.UserControl))
					break;
				ctrl = ((System.Windows.Forms.UserControl)ctrl).ActiveControl;
			}

			if(((System.Windows.Forms.UserControl)ctrl).ActiveControl is System.Windows.Forms.TextBox)
			{
				System.Windows.Forms.TextBox tb = (System.Windows.Forms.TextBox)((System.Windows.Forms.UserControl)ctrl).ActiveControl;

				// Only text boxes whose Tag is the string "Insertable" accept symbols; other text
				// boxes keep Symbols disabled.
				if(tb.Tag != null && tb.Tag.Equals("Insertable"))
					miInsert.Enabled = true;
				else
					miInsert.Enabled = false;
			}
			else
			{
				miInsert.Enabled = false;
			}

			// When the tree is not focused the add items keep the states they had the last time
			// they were set.
			if(ucFormatTree.TreeView.Focused)
			{
				// The image index gives the kind of node; each case allows only the children that
				// node kind may hold.
				switch(ucFormatTree.TreeView.SelectedNode.ImageIndex)
				{
					// Disabled and normal segment groups take the same children: segment groups
					// and segments.
					case 0://Disabled Segment Group Node
						this.miAddSegGrp.Enabled = true;
						this.miAddSeg.Enabled = true;
						this.miAddFld.Enabled = false;
						this.miAddConFld.Enabled = false;
						this.miAddAtomFld.Enabled = false;
                        this.miAddTechFld.Enabled = false;
                        break;
					case 1:	//Segment Group Node
						this.miAddSegGrp.Enabled = true;
						this.miAddSeg.Enabled = true;
						this.miAddFld.Enabled = false;
						this.miAddConFld.Enabled = false;
						this.miAddAtomFld.Enabled = false;
                        this.miAddTechFld.Enabled = false;
                        break;
					// A segment takes standard, conditional and calculated fields; the calculated
					// item is hidden by the designer, so only its enabled state changes.
					case 2:	//Segment Node
						this.miAddSegGrp.Enabled = false;
						this.miAddSeg.Enabled = false;
						this.miAddFld.Enabled = true;
						this.miAddConFld.Enabled = true;
						this.miAddAtomFld.Enabled = false;
                        this.miAddTechFld.Enabled = true;
                        break;
					case 3:	//Field Node
						this.miAddSegGrp.Enabled = false;
						this.miAddSeg.Enabled = false;
						this.miAddFld.Enabled = false;
						this.miAddConFld.Enabled = false;
						this.miAddAtomFld.Enabled = false;
                        this.miAddTechFld.Enabled = false;
                        break;
					case 6:	//Conditional Node
						this.miAddSegGrp.Enabled = false;
						this.miAddSeg.Enabled = false;
						this.miAddFld.Enabled = false;
						this.miAddConFld.Enabled = false;
						this.miAddAtomFld.Enabled = false;
                        this.miAddTechFld.Enabled = false;
                        break;
					// An atomic field takes only result fields.
					case 4:	//Atomic Field Node
						this.miAddSegGrp.Enabled = false;
						this.miAddSeg.Enabled = false;
						this.miAddFld.Enabled = false;
						this.miAddConFld.Enabled = false;
						this.miAddAtomFld.Enabled = true;
                        this.miAddTechFld.Enabled = false;
                        break;
					case 5://Disabled Field Node
						this.miAddSegGrp.Enabled = false;
						this.miAddSeg.Enabled = false;
						this.miAddFld.Enabled = false;
						this.miAddConFld.Enabled = false;
						this.miAddAtomFld.Enabled = false;
                        this.miAddTechFld.Enabled = false;
                        break;
                    // Any other image index leaves the items as they were.
                    default:
                        break;
				}
			}
			
		}

		/// <summary>
		/// Sets the Edit items for the focused area: tree operations when the tree has focus,
		/// otherwise Delete for a condition editor.
		/// </summary>
		private void miEdit_Popup(object sender, System.EventArgs e)
		{
			if(ucFormatTree.TreeView.Focused)
			{
				//Disable "Delete" and "Cut" if the root node is selected
				if(ucFormatTree.TreeView.SelectedNode == ucFormatTree.TreeView.Nodes[0])
				{
					this.miDelete.Enabled = false;
					this.miCut.Enabled = false;
					this.miCopy.Enabled = false;
				}
				else
				{
					this.miDelete.Enabled = true;
					this.miCut.Enabled = true;
					this.miCopy.Enabled = true;
				}

				if(ucFormatTree.NodeInClipboard != null)
				{
					// Paste is allowed only if the selected node may hold the node kind in the
					// clipboard, as decided by Node.CanContain.
					this.miPaste.Enabled = Node.CanContain((Node)ucFormatTree.TreeView.SelectedNode.Tag,ucFormatTree.NodeInClipboard);
				}
				else
				{
					this.miPaste.Enabled = false;
				}
			}
			else
			{
				// Walks down the nested UserControls as miCr_Click does, stopping at the first
				// ConditionUserCtrl; only that case enables Delete, and the other items keep their
				// previous states.
				System.Windows.Forms.Control ctrl = this.ActiveControl;
				while(ctrl is System.Windows.Forms.UserControl)
				{
					System.Windows.Forms.UserControl ctrl2 = ((System.Windows.Forms.UserControl)ctrl).ActiveControl as System.Windows.Forms.UserControl;
					if(ctrl2 == null)
						break;
					if(ctrl2 is ConditionUserCtrl)
					{
						this.miDelete.Enabled = true;
						break;
					}
					ctrl = ctrl2;
				}
			}//End of if(ucFormatTree.TreeView.Focused)
		}//End of miEdit_Popup

		/// <summary>
		/// Expand and Collapse follow the selected node's own state; Expand All and Collapse All
		/// are judged only by whether the root is expanded.
		/// </summary>
		private void miView_Popup(object sender, System.EventArgs e)
		{
			if(ucFormatTree.TreeView.Focused)
			{
				if(ucFormatTree.TreeView.SelectedNode.IsExpanded)
				{
					this.miExpand.Enabled = false;
					this.miCollapse.Enabled = true;
				}
				else
				{
					this.miExpand.Enabled = true;
					this.miCollapse.Enabled = false;
				}

				if(ucFormatTree.TreeView.Nodes[0].IsExpanded)
				{
					this.miExpandAll.Enabled = false;
					this.miCollapseAll.Enabled = true;
				}
				else
				{
					this.miExpandAll.Enabled = true;
					this.miCollapseAll.Enabled = false;
				}
			}//End of if(ucFormatTree.TreeView.Focused)
		}//End of miView_Popup

		/// <summary>
		/// Writes conversion rules through the tree control, passing the current save path.
		/// </summary>
		private void miGenerate_Click(object sender, System.EventArgs e)
		{
			this.ucFormatTree.GenerateConversionRules(this.m_savingPath);
		}//End of miGenerate_Click

		private void miCut_Click(object sender, System.EventArgs e)
		{
			ucFormatTree.miCut_Click(sender,e);
		}

		private void miCopy_Click(object sender, System.EventArgs e)
		{
			ucFormatTree.miCopy_Click(sender,e);
		}

		private void miPaste_Click(object sender, System.EventArgs e)
		{
			ucFormatTree.miPaste_Click(sender,e);
      

		}

		/// <summary>
		/// Delete goes to the focused area: the tree deletes a node, otherwise the detail tabs
		/// delete the current condition, matching the states set in miEdit_Popup.
		/// </summary>
		private void miDelete_Click(object sender, System.EventArgs e)
		{
			if(ucFormatTree.TreeView.Focused)
				ucFormatTree.miDelete_Click(sender,e);
			else
				ucNodeInfoTabCtrl.DeleteCondition();
		}

		private void miExpand_Click(object sender, System.EventArgs e)
		{
			ucFormatTree.miExpand_Click(sender,e);
		}

		private void miCollapse_Click(object sender, System.EventArgs e)
		{
			ucFormatTree.miCollapse_Click(sender,e);
		}

		private void miExpandAll_Click(object sender, System.EventArgs e)
		{
			// ExpandAll opens the root and every node below it.
			ucFormatTree.TreeView.Nodes[0].ExpandAll();
		}

		private void miCollapseAll_Click(object sender, System.EventArgs e)
		{
			// Collapsing the root hides every node below it.
			TreeNode RootNode = ucFormatTree.TreeView.Nodes[0];
			RootNode.Collapse();
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			FormAbout fa = new FormAbout(this);
            fa.ShowDialog(this);
        }

        #endregion
        #endregion

		/// <summary>
		/// Writes to panel 0, the wide spring panel, replacing any earlier message.
		/// </summary>
		public void DisplayStatus(String text)
		{
            statusBar.Panels[0].Text = text;
		}

        public void DisplayPositionInFilePreview( int line, int col, int sel)
        {
            statusBar.Panels[1].Text = "Ln " + line + ", " + "Col " + col + ", " + "Sel. " + sel;
            statusBar.Panels[1].ToolTipText = statusBar.Panels[1].Text;
        }

        /// <summary>
        /// If panel 0 already shows the node-change warning for the selected node, the match result
        /// is added after it; otherwise it replaces the text.
        /// </summary>
        public void DisplayMatchResult(String text)
        {
            // The resource uses "%s" as its placeholder, which becomes "{0}" for String.Format and
            // is filled with the selected node's text. The result must equal the panel text
            // exactly for the append case.
            String nodeHitinWarning = String.Format( m_resMngr.GetString("FD_TXT_STATUS_BAR_NODE_CHANGE_40").Replace("%s","{0}"), this.ucFormatTree.TreeView.SelectedNode.Text);
            if(nodeHitinWarning == this.statusBar.Panels[0].Text)
                this.statusBar.Panels[0].Text = this.statusBar.Panels[0].Text + ". " + text;
            else
                this.statusBar.Panels[0].Text = text;

        }

        /// <summary>
        /// Clears panel 1 and leaves the status text.
        /// </summary>
        public void ClearPositionInFilePreview()
        {
            statusBar.Panels[1].Text = "";
        }

		/// <summary>
		/// Applies the splitter limits after a resize: the right side keeps 430 pixels and the tree
		/// panel keeps at least a fifth of the form width.
		/// </summary>
		private void FormFDT_Resize(object sender, System.EventArgs e)
		{
			//Ensure the width of the TreeView and FileView
			FormFDT form = (FormFDT)sender;

			// With Width 1000 and the splitter at 600, 1030 >= 1000, so the tree panel gets 1000 -
			// 430 - 4 = 566 pixels (4 is the splitter width).
			if(form.splitter1.Left + 430 >= form.Width)
			{
				int width = form.Width - 430 - form.splitter1.Width;
				// If the form is too narrow for a positive width, the panel width stays as it is.
				form.pnlLeft.Width = (width > 0) ? width : form.pnlLeft.Width;
			}

			// Then a lower bound: at Width 1000 the tree panel is at least 200 pixels, and this
			// can override the 430 limit above.
			if(form.pnlLeft.Width < form.Width / 5)
				form.pnlLeft.Width = form.Width / 5;
		}

		/// <summary>
		/// Each tree node's Tag holds its data Node, which the file view uses to locate the node's
		/// text in the sample file.
		/// </summary>
		public void PreviewNodeInFile()
		{
			if(ucFormatTree.TreeView.SelectedNode != null)
			{
				ucFileView.FindNode((Node)ucFormatTree.TreeView.SelectedNode.Tag);
			}
		}

		/// <summary>
		/// Passes the encoding value on to the file view unchanged.
		/// </summary>
		public void RefreshFileView(int encode)
		{
			ucFileView.RefreshFileView(encode);
		}

        private void miOnlineHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The help file name is built from the two-letter code of the language. For example,
				// "fr-FR" gives Help_SBOFormatDefinition_FR.chm in the startup folder. If that file
				// cannot be started, the English file is tried.
				Process.Start(HelpFilePath(m_language));
			}
			catch
			{
				// A culture name that CultureInfo rejects also lands here, because HelpFilePath
				// throws before Process.Start runs.
				FormatDefinition.Data.ExceptionHelper.PopupErrorMessage(FDResourceManager.GetString("FD_TXT_NO_ONLINE_HELP_100"));
                FDLogger.Write("Online help of the specified language '" + m_language + "' is not found.", TraceLevel.Error);
                try
                {
                    // The English fallback failing is logged only; the user has already seen the
                    // error popup.
                    Process.Start(Application.StartupPath + "\\Help_SBOFormatDefinition_EN.chm");
                }
                catch(Exception exp)
                {
                    FDLogger.Write("Online help of english is not found. \r\n" + exp.ToString() , TraceLevel.Error);
                }                
            }
            
           
		}

        /// <summary>
        /// The language part is the culture's two-letter ISO code in upper case, and the file is
        /// looked up in the startup folder.
        /// </summary>
        private static string HelpFilePath(string language)
        {
            return Path.Combine(Application.StartupPath, "Help_SBOFormatDefinition_" + new System.Globalization.CultureInfo(language).TwoLetterISOLanguageName.ToUpper() + ".chm");
        }

        /// <summary>
        /// The menu item is hidden by the designer. When it runs, it stores the current node's
        /// input and builds a mapping rule from FormatRoot with an empty string argument.
        /// </summary>
        private void miTestMapping_Click(object sender, EventArgs e)
        {
            //Validate the input of the last selected node
            if (ucFormatTree.TreeView.SelectedNode != null && ucNodeInfoTabCtrl.ValidateUserInput())
            {
                ucNodeInfoTabCtrl.SaveNodeInfo();
                this.FormatRoot.MappingTargetManager.GenerateMappingRule("");
            }
        }
        /// <summary>
        /// Turns the whole menu bar and both the tree and file views on or off together; the detail
        /// tabs are not touched.
        /// </summary>
        public void EnableControls(Boolean enable )
        {
            miFile.Enabled = enable;
            miEdit.Enabled = enable;
            miView.Enabled = enable;
            miData.Enabled = enable;
            miHelp.Enabled = enable;
            ucFileView.Enabled = enable;
            ucFormatTree.Enabled = enable;
        }

        /// <summary>
        /// When the file view is showing progress, its progress window is brought back each time
        /// this form is activated.
        /// </summary>
        private void FormFDT_Activated(object sender, EventArgs e)
        {
            if (this.ucFileView.ShowProgress)
                this.ucFileView.ActivateProgressWindow();
        }
        /// <summary>
        /// Sets the Edit, Insert and View items in one call; the popup handlers recompute some of
        /// them the next time their menu opens while the tree is focused.
        /// </summary>
        public void EnableMenuItems( Boolean enable)
        {
            miCut.Enabled = enable;
            miCopy.Enabled = enable;
            miPaste.Enabled = enable;
            miDelete.Enabled = enable;
            miAddSeg.Enabled = enable;
			miAddSegGrp.Enabled =enable;
			miAddFld.Enabled = enable;
			miAddTechFld.Enabled = enable;
			miAddConFld.Enabled = enable;
			miAddAtomFld.Enabled = enable;
			miCollapse.Enabled = enable;
			miCollapseAll.Enabled = enable;
			miExpand.Enabled = enable;
            miExpandAll.Enabled = enable;
        }
        /// <summary>
        /// Passes the new state, the opposite of the current check mark, to the file view, then
        /// flips the check so both stay in step.
        /// </summary>
        private void miEnableFileView_Click(object sender, EventArgs e)
        {
            this.ucFileView.EnableFileView(!miEnableFileView.Checked);
            miEnableFileView.Checked = !miEnableFileView.Checked;
        }

        /// <summary>
        /// Set-only; it changes just the check mark and does not call the file view, so the caller
        /// keeps the view in step.
        /// </summary>
        public Boolean EnableFileView
        {
            set
            {
                miEnableFileView.Checked = value;
            }
        }

    }//End of main class FormFDT

}//End of namespace
