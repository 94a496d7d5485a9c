/*
 * Keeps a TreeView in step with a tree of format-definition data nodes, and lets the user build
 * and rearrange that tree through a context menu, a private clipboard and drag and drop. Each tree
 * node's Tag holds its data node and its image index holds the node's type. Each edit changes the
 * data tree first and then adds, inserts or removes the matching tree node. Selection changes pass
 * through the node info tab control: BeforeSelect validates and saves the outgoing node's details
 * and can cancel the change, and AfterSelect loads the incoming node and may search the file view.
 * Adds, deletes, cuts, pastes and drops set the parent form's FormatChanged flag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using FormatDefinition.Data;
using SAPB1.Addon;


namespace FormatDefinition.UserControls
{
	/// <summary>
	/// The designer code docks the tree view to fill this group box, so the box shows nothing but
	/// the tree.
	/// </summary>
	public class FormatTreeUserCtrl : GroupBox
	{
		/// <summary>
		/// Node types are used as image indexes into this list, so the icon a node shows depends on
		/// the type passed when it was created.
		/// </summary>
		private System.Windows.Forms.ImageList imageList4Tree;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Shown only by the right-click handler, which resets item visibility and enabled state
		/// for the clicked node's type before each display.
		/// </summary>
		private System.Windows.Forms.ContextMenu ctMenu;
		private System.Windows.Forms.MenuItem miAddSegGrp;
		private System.Windows.Forms.MenuItem miAddSeg;
		private System.Windows.Forms.MenuItem miAddFld;
		/// <summary>
		/// Starts hidden, and the right-click handler never makes it visible; its standard-segment
		/// case leaves it as it was.
		/// </summary>
		private System.Windows.Forms.MenuItem miAddTechFld;
		private System.Windows.Forms.MenuItem miAddConFld;
		private System.Windows.Forms.MenuItem miAddAtomFld;
		private System.Windows.Forms.MenuItem miCut;
		private System.Windows.Forms.MenuItem miCopy;
		private System.Windows.Forms.MenuItem miPaste;
		private System.Windows.Forms.MenuItem miDelete;
		private System.Windows.Forms.MenuItem miExpand;
		private System.Windows.Forms.MenuItem miCollapse;
		private TreeView tvFormatTree;
		private System.Windows.Forms.MenuItem miBar1;
		private System.Windows.Forms.MenuItem miBar2;

		/// <summary>
		/// Must be set through NodeInfoTabCtrl before any selection, add or save, because those
		/// paths call it without a null check.
		/// </summary>
		private NodeInfoTabCtrl m_nodeInfoTabCtrl;
		/// <summary>
		/// AfterSelect reads its EnablePreview flag, and the selection and double-click paths ask
		/// it to FindNode the selected data node.
		/// </summary>
		private FileViewUserCtrl m_fileView;
		/// <summary>
		/// Supplies the resource manager, logger, FormatRoot and FormatChanged flag; the ParentForm
		/// property reads and writes this same field.
		/// </summary>
		private FormFDT m_frmFDT;
		/// <summary>
		/// A clipboard private to this control that holds a data node, not a tree node. Cut and
		/// Copy set it, and Paste never clears it, so one cut or copy can be pasted many times,
		/// each time as a fresh clone.
		/// </summary>
		private IData m_nodeInClipbd;
		/// <summary>
		/// Back color for nodes whose data has a mapping. Only the FormFDT constructor sets it,
		/// copying the tree's back color, so the parameterless constructor leaves it at the default
		/// Color value.
		/// </summary>
		private Color m_bgColorOfNodeMapped;

		/// <summary>
		/// Used by the designer; it leaves the parent form unset, so ParentForm must be assigned
		/// before any handler runs.
		/// </summary>
		public FormatTreeUserCtrl() : base("", SystemColors.Info, 0)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public FormatTreeUserCtrl(FormFDT parent) : base("", SystemColors.Info, 0)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_frmFDT = parent;
			// Read after InitializeComponent so that it picks up the back color the designer gave
			// the tree.
			m_bgColorOfNodeMapped = tvFormatTree.BackColor;
		}

		public NodeInfoTabCtrl NodeInfoTabCtrl
		{
			get
			{
				return this.m_nodeInfoTabCtrl;
			}
			set
			{
				this.m_nodeInfoTabCtrl = value;
			}
		}

		public FileViewUserCtrl FileViewCtrl
		{
			get
			{
				return this.m_fileView;
			}
			set
			{
				this.m_fileView = value;
			}
		}

		public TreeView TreeView
		{
			get
			{
				return this.tvFormatTree;
			}
			// Only the field changes; the designer's event handlers and image list stay attached
			// to the previous tree instance.
			set
			{
				this.tvFormatTree = value;
			}
		}

		public FormFDT ParentForm
		{
			set
			{
				this.m_frmFDT = value;
			}
			get
			{
				return this.m_frmFDT;
			}
		}

		/// <summary>
		/// Read-only; only Cut and Copy change the clipboard node.
		/// </summary>
		public IData NodeInClipboard
		{
			get
			{
				return m_nodeInClipbd;
			}
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(FormatTreeUserCtrl));
			this.imageList4Tree = new System.Windows.Forms.ImageList(this.components);
			this.tvFormatTree = new TreeView();
			this.ctMenu = new System.Windows.Forms.ContextMenu();
			this.miAddSegGrp = new System.Windows.Forms.MenuItem();
			this.miAddSeg = new System.Windows.Forms.MenuItem();
			this.miAddFld = new System.Windows.Forms.MenuItem();
			this.miAddTechFld = new System.Windows.Forms.MenuItem();
			this.miAddConFld = new System.Windows.Forms.MenuItem();
			this.miAddAtomFld = new System.Windows.Forms.MenuItem();
			this.miBar1 = new System.Windows.Forms.MenuItem();
			this.miCut = new System.Windows.Forms.MenuItem();
			this.miCopy = new System.Windows.Forms.MenuItem();
			this.miPaste = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.miBar2 = new System.Windows.Forms.MenuItem();
			this.miExpand = new System.Windows.Forms.MenuItem();
			this.miCollapse = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();

			// 
			// imageList4Tree
			// 
			this.imageList4Tree.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList4Tree.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList4Tree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList4Tree.ImageStream")));
			this.imageList4Tree.TransparentColor = System.Drawing.Color.Cyan;
			// 
			// tvFormatTree
			// 
			this.tvFormatTree.AllowDrop = true;
			this.tvFormatTree.BackColor = System.Drawing.SystemColors.Info;
			this.tvFormatTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvFormatTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvFormatTree.HideSelection = false;
			this.tvFormatTree.ImageList = this.imageList4Tree;
			this.tvFormatTree.Location = new System.Drawing.Point(0, 0);
			this.tvFormatTree.Name = "tvFormatTree";
			this.tvFormatTree.Size = new System.Drawing.Size(464, 640);
			this.tvFormatTree.TabIndex = 1;
			this.tvFormatTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvFormatTree_MouseDown);
			this.tvFormatTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvFormatTree_MouseUp);
			this.tvFormatTree.DragOver += new System.Windows.Forms.DragEventHandler(this.tvFormatTree_DragOver);
			this.tvFormatTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFormatTree_AfterSelect);
			this.tvFormatTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFormatTree_BeforeSelect);
			this.tvFormatTree.Leave += new System.EventHandler(this.tvFormatTree_Leave);
			this.tvFormatTree.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.tvFormatTree_QueryContinueDrag);
			this.tvFormatTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvFormatTree_DragEnter);
			this.tvFormatTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvFormatTree_ItemDrag);
			this.tvFormatTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvFormatTree_DragDrop);
			this.tvFormatTree.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.tvFormatTree_GiveFeedback);

			// 
			// ctMenu
			// 
			this.ctMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.miAddSegGrp,
					this.miAddSeg,
					this.miAddFld,
					this.miAddTechFld,
					this.miAddConFld,
					this.miAddAtomFld,
					this.miBar1,
					this.miCut,
					this.miCopy,
					this.miPaste,
					this.miDelete,
					this.miBar2,
					this.miExpand,
					this.miCollapse});
			// 
			// miAddSegGrp
			// 
			this.miAddSegGrp.Index = 0;
			this.miAddSegGrp.Text = "Add Segment &Group";
			this.miAddSegGrp.Click += new System.EventHandler(this.miAddSegGrp_Click);
			// 
			// miAddSeg
			// 
			this.miAddSeg.Index = 1;
			this.miAddSeg.Text = "Add Standard &Segment";
			this.miAddSeg.Click += new System.EventHandler(this.miAddSeg_Click);
			// 
			// miAddFld
			// 
			this.miAddFld.Index = 2;
			this.miAddFld.Text = "Add Standard &Field";
			this.miAddFld.Click += new System.EventHandler(this.miAddFld_Click);
			// 
			// miAddTechFld
			// 
			this.miAddTechFld.Index = 3;
			this.miAddTechFld.Text = "Add Calc&ulated Field";
			this.miAddTechFld.Visible = false;
			this.miAddTechFld.Click += new System.EventHandler(this.miAddTechFld_Click);
			// 
			// miAddConFld
			// 
			this.miAddConFld.Index = 4;
			this.miAddConFld.Text = "Add Conditio&nal Field";
			this.miAddConFld.Click += new System.EventHandler(this.miAddConFld_Click);
			// 
			// miAddAtomFld
			// 
			this.miAddAtomFld.Index = 5;
			this.miAddAtomFld.Text = "Add &Result Field";
			this.miAddAtomFld.Click += new System.EventHandler(this.miAddAtomFld_Click);
			// 
			// miBar1
			// 
			this.miBar1.Index = 6;
			this.miBar1.Text = "-";
			// 
			// miCut
			// 
			this.miCut.Index = 7;
			this.miCut.Text = "Cu&t";
			this.miCut.Click += new System.EventHandler(this.miCut_Click);
			// 
			// miCopy
			// 
			this.miCopy.Index = 8;
			this.miCopy.Text = "&Copy";
			this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
			// 
			// miPaste
			// 
			this.miPaste.Index = 9;
			this.miPaste.Text = "&Paste";
			this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
			// 
			// miDelete
			// 
			this.miDelete.Index = 10;
			this.miDelete.Text = "&Delete";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// miBar2
			// 
			this.miBar2.Index = 11;
			this.miBar2.Text = "-";
			// 
			// miExpand
			// 
			this.miExpand.Index = 12;
			this.miExpand.Text = "E&xpand";
			this.miExpand.Click += new System.EventHandler(this.miExpand_Click);
			// 
			// miCollapse
			// 
			this.miCollapse.Index = 13;
			this.miCollapse.Text = "C&ollapse";
			this.miCollapse.Click += new System.EventHandler(this.miCollapse_Click);

			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tvFormatTree);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.Name = "FormatTreeUserCtrl";
			this.Size = new System.Drawing.Size(464, 640);
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// A right-click selects the node under the pointer and configures the context menu for
		/// that node's type before showing it. A right-click on empty space does nothing.
		/// </summary>
		private void tvFormatTree_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Right )
			{
				TreeNode node = tvFormatTree.GetNodeAt( e.X, e.Y );
				if( node != null )
				{
					// Assigning SelectedNode raises BeforeSelect, which can cancel it. The code
					// below reads SelectedNode rather than node, so the menu then matches
					// whichever node stayed selected.
					tvFormatTree.SelectedNode = node;

					// All four edit items start enabled. The ROOT case then disables cut, copy and
					// delete, and the clipboard check below decides paste.
					miCut.Enabled = true;
					miCopy.Enabled = true;
					miPaste.Enabled = true;
					miDelete.Enabled = true;

					// The image index equals the node's DataType, because every tree node is
					// created with its type as its image index.
					switch( tvFormatTree.SelectedNode.ImageIndex )
					{
						case NodeType.ROOT:
							miAddSegGrp.Visible = true;
							miAddSeg.Visible = true;
							miAddFld.Visible = false;
							miAddConFld.Visible = false;
							miAddAtomFld.Visible = false;
							miAddTechFld.Visible = false;
							miBar1.Visible = true;

							miCut.Enabled = false;
							miCopy.Enabled = false;
							miDelete.Enabled = false;
							break;

						case NodeType.SEGGROUP:
							miAddSegGrp.Visible = true;
							miAddSeg.Visible = true;
							miAddFld.Visible = false;
							miAddConFld.Visible = false;
							miAddAtomFld.Visible = false;
							miAddTechFld.Visible = false;
							miBar1.Visible = true;
							break;

						case NodeType.NORMALSEG:
							miAddSegGrp.Visible = false;
							miAddSeg.Visible = false;
							miAddFld.Visible = true;
							miAddConFld.Visible = true;
							miAddAtomFld.Visible = false;
							miBar1.Visible = true;
							break;

						case NodeType.NORMALFLD:
							miAddSegGrp.Visible = false;
							miAddSeg.Visible = false;
							miAddFld.Visible = false;
							miAddConFld.Visible = false;
							miAddAtomFld.Visible = false;
							miAddTechFld.Visible = false;
							miBar1.Visible = false;
							break;

						case NodeType.TECHFLD:
							miAddSegGrp.Visible = false;
							miAddSeg.Visible = false;
							miAddFld.Visible = false;
							miAddConFld.Visible = false;
							miAddAtomFld.Visible = false;
							miAddTechFld.Visible = false;
							miBar1.Visible = false;
							break;

						case NodeType.CONFLD:
							miAddSegGrp.Visible = false;
							miAddSeg.Visible = false;
							miAddFld.Visible = false;
							miAddConFld.Visible = false;
							miAddAtomFld.Visible = true;
							miAddTechFld.Visible = false;
							miBar1.Visible = true;
							break;

						case NodeType.ATOMFLD:
							miAddSegGrp.Visible = false;
							miAddSeg.Visible = false;
							miAddFld.Visible = false;
							miAddConFld.Visible = false;
							miAddAtomFld.Visible = false;
							miAddTechFld.Visible = false;
							miBar1.Visible = false;
							break;
					}

					// Exactly one of Expand and Collapse is enabled, matching the node's current
					// state.
					if( tvFormatTree.SelectedNode.IsExpanded )
					{
						miCollapse.Enabled = true;
						miExpand.Enabled = false;
					}
					else
					{
						miCollapse.Enabled = false;
						miExpand.Enabled = true;
					}

					// Enable/Disable Paste
					if( m_nodeInClipbd != null )
					{
						// This is the only guard for Paste; miPaste_Click checks neither the
						// clipboard nor the target itself.
						miPaste.Enabled = Node.CanContain( ( Node )tvFormatTree.SelectedNode.Tag, m_nodeInClipbd );
					}
					else
					{
						miPaste.Enabled = false;
					}

					ctMenu.Show( tvFormatTree, new Point( e.X, e.Y ) );
				}
			}
		}

		/// <summary>
		/// Replaces the whole view with a single root node for the given data. Only the root is
		/// added; its ChildList is not traversed.
		/// </summary>
		public void CreateNewFormatTree(Root root)
		{
			tvFormatTree.Nodes.Clear();

			TreeNode tn = new TreeNode( root.Name, NodeType.ROOT, NodeType.ROOT );
			tn.Tag = root;
			tvFormatTree.Nodes.Add( tn );

			// Selecting the root raises the selection events, which load its details into the node
			// info control.
			tvFormatTree.SelectedNode = tn;
		}

		/// <summary>
		/// Loads a format from an XML file and rebuilds the view from it. If loading yields null,
		/// it returns false before touching the form or the current tree.
		/// </summary>
		public bool OpenFormatTree(string path)
		{
			Cursor.Current = Cursors.AppStarting;

			IData root = Root.LoadFormatTreeFromXML( path );

			Cursor.Current = Cursors.Default;

			if( root == null )
				return false;

			Root xmlFormat  = ( Root ) root;
			// The form's FormatRoot is replaced and its mapping structure built before the view is
			// rebuilt. This way the selection made at the end, whose handlers use the form's root,
			// already works against the new format.
			ParentForm.FormatRoot = xmlFormat;
			xmlFormat.MappingTargetManager.BuildMappingStructure();

			// Load localized string into the property "caption".
			xmlFormat.Localize( m_frmFDT.FDResourceManager );

			tvFormatTree.Nodes.Clear();

			TreeNode tn = new TreeNode( xmlFormat.Name, NodeType.ROOT, NodeType.ROOT );
			tn.Tag = xmlFormat;
			tvFormatTree.Nodes.Add( tn );

			if( xmlFormat.ChildList != null )
			{
				// Children are read by position through GetByIndex, so the view shows them in
				// ChildList order.
				for( int i=0; i < xmlFormat.ChildList.Count; i++ )
				{
					LoadTreeNode( tn, xmlFormat.ChildList.GetByIndex( i ) as IData );
				}
			}

			tvFormatTree.ExpandAll();
			tvFormatTree.SelectedNode = tn;

			return true;
		}		

		/// <summary>
		/// Recursively adds a data node and all its descendants as the last child of tn.
		/// </summary>
		private void LoadTreeNode( TreeNode tn, IData node )
		{
			// A NormalNode with a reference ID gets it appended to its name; for example, a name
			// "Amount" with ID "R1" is shown as "Amount  -  R1".
			string strText = node.Name;

			if( node is NormalNode && ( (NormalNode)node ).ReferenceID.Length > 0 )
				strText += "  -  " + ( (NormalNode)node ).ReferenceID;

			// Both image indexes take the DataType, which the context menu handler later reads
			// back as the node type.
			TreeNode tempNode = new TreeNode( strText, node.DataType, node.DataType );
			tempNode.Tag = node;
			tn.Nodes.Add( tempNode );

			if( node.ChildList != null )
			{
				for( int i=0; i < node.ChildList.Count; i++ )
				{
					LoadTreeNode( tempNode, node.ChildList.GetByIndex( i ) as IData );
				}
			}

			// This runs once per recursion level, so the whole loaded subtree ends up expanded.
			tn.ExpandAll();

			// Every non-Root data node is cast to NormalNode here; any other type would throw
			// InvalidCastException.
			if( !( node is Root ) )
			{
				if( ( (NormalNode)node ).HasMapping )
				{
					tempNode.BackColor = m_bgColorOfNodeMapped;
				}
				else
				{
					tempNode.BackColor = tvFormatTree.BackColor;
				}
			}
		}

		/// <summary>
		/// Works like the other overload, but places the node at index among tn's children and
		/// selects it. This lets drag and drop put the view node at the same position as the data
		/// insertion. Descendants are still appended in order by the two-argument overload.
		/// </summary>
		private void LoadTreeNode( TreeNode tn, IData node, int index )
		{
			string strText = node.Name;

			if( node is NormalNode && ( (NormalNode)node ).ReferenceID.Length > 0 )
				strText += "  -  " + ( (NormalNode)node ).ReferenceID;

			TreeNode tempNode = new TreeNode( strText, node.DataType, node.DataType );
			tempNode.Tag = node;
			tn.Nodes.Insert( index, tempNode );

			if( node.ChildList != null )
			{
				for( int i=0; i < node.ChildList.Count; i++ )
				{
					LoadTreeNode( tempNode, node.ChildList.GetByIndex( i ) as IData );
				}
			}

			// Selecting here raises BeforeSelect and AfterSelect, which save the previous node's
			// details and load the dropped node's.
			tvFormatTree.SelectedNode = tn.Nodes[index];
			tn.ExpandAll();

			if( !( node is Root ) )
			{
				if( ( (NormalNode)node ).HasMapping )
				{
					tempNode.BackColor = m_bgColorOfNodeMapped;
				}
				else
				{
					tempNode.BackColor = tvFormatTree.BackColor;
				}
			}
		}

		/// <summary>
		/// Writes the whole format, starting from the root node's data, to path. If the write
		/// throws, it shows an error, logs it and returns false.
		/// </summary>
		public bool SaveFormatTree(string path)
		{
			// Pending edits in the node info control are first flushed into the selected data
			// node; otherwise they would be missing from the file.
			if( tvFormatTree.SelectedNode != null )
				m_nodeInfoTabCtrl.SaveNodeInfo();

			try
			{
				( (Root)tvFormatTree.Nodes[0].Tag ).SaveFormatTree( path );
			}
			catch( UnauthorizedAccessException )
			{
				// An access error gets its own message. Any other exception gets a general
				// message, with the exception's details written to the log.
				ExceptionHelper.PopupErrorMessage( ParentForm.FDResourceManager.GetString( "FD_TXT_NO_AUTHORIZATION_100" ) );
				m_frmFDT.FDLogger.Write( "The format is read-only.", System.Diagnostics.TraceLevel.Error );
				return false;
			}
			catch( Exception ex )
			{
				ExceptionHelper.PopupErrorMessage( ParentForm.FDResourceManager.GetString( "FD_TXT_ERROR_WHEN_SAVE_100" ) );
				m_frmFDT.FDLogger.Write( "An unknown error occurred, the format can not be saved.\r\n" + ex.ToString(), System.Diagnostics.TraceLevel.Error );
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Flushes pending node details, then asks the root data node to write conversion rules to
		/// path, and returns that call's success flag.
		/// </summary>
		public bool GenerateConversionRules(string path)
		{
			if( tvFormatTree.SelectedNode != null )
				m_nodeInfoTabCtrl.SaveNodeInfo();

			// The root data node is read from the first top-level tree node, which is the only one
			// CreateNewFormatTree and OpenFormatTree add.
			Root root = ( Root ) tvFormatTree.Nodes[0].Tag;
			
			if( root == null || !root.GenerateRules(path)  )
				return false;

			return true;
		}

		/// <summary>
		/// Adds a segment group under the selected node's data, mirrors it in the view and selects
		/// it. Invalid pending input in the node info control stops the add before anything
		/// changes.
		/// </summary>
		public void miAddSegGrp_Click(object sender, EventArgs e)
		{
			if( !m_nodeInfoTabCtrl.ValidateUserInput() )
				return;

			// Only when the root is selected are its details saved explicitly here. For other
			// parents, BeforeSelect saves their details when the new node is selected below.
			if( tvFormatTree.SelectedNode == tvFormatTree.Nodes[0] )
				m_nodeInfoTabCtrl.SaveNodeInfo();

			// The data node creates the child and chooses its name. The view label is that name
			// alone, with no reference ID suffix.
			IData newNode = ( ( IData )tvFormatTree.SelectedNode.Tag ).AddChildNode( NodeType.SEGGROUP );

			TreeNode tempNode = new TreeNode( newNode.Name, NodeType.SEGGROUP, NodeType.SEGGROUP );
			tempNode.Tag = newNode;
			tvFormatTree.SelectedNode.Nodes.Add( tempNode );

			// This is logged before the selection moves, so SelectedNode.Text is still the
			// parent's label.
			m_frmFDT.FDLogger.Write( "A new segment group was added under node '" + tvFormatTree.SelectedNode.Text + "'", System.Diagnostics.TraceLevel.Info );
			tvFormatTree.SelectedNode = tempNode;

			// The display is reset only after the new node is selected, so it applies to the new
			// node.
			this.NodeInfoTabCtrl.ResetDisplay();
			ParentForm.FormatChanged = true;
		}

		/// <summary>
		/// Same steps as adding a segment group, but for a standard segment.
		/// </summary>
		public void miAddSeg_Click(object sender, EventArgs e)
		{
			if( !m_nodeInfoTabCtrl.ValidateUserInput() )
				return;

			if( tvFormatTree.SelectedNode == tvFormatTree.Nodes[0] )
				m_nodeInfoTabCtrl.SaveNodeInfo();

			IData newNode = ( ( IData )tvFormatTree.SelectedNode.Tag ).AddChildNode( NodeType.NORMALSEG );

			TreeNode tempNode = new TreeNode( newNode.Name, NodeType.NORMALSEG, NodeType.NORMALSEG );
			tempNode.Tag = newNode;
			tvFormatTree.SelectedNode.Nodes.Add( tempNode );

			m_frmFDT.FDLogger.Write( "A new standard segment was added under node '" + tvFormatTree.SelectedNode.Text + "'", System.Diagnostics.TraceLevel.Info );
			tvFormatTree.SelectedNode = tempNode;

			this.NodeInfoTabCtrl.ResetDisplay();
			ParentForm.FormatChanged = true;
		}

		/// <summary>
		/// Unlike the segment adds, this does no explicit save; BeforeSelect saves the parent's
		/// details when the new field is selected.
		/// </summary>
		public void miAddFld_Click(object sender, EventArgs e)
		{
			if( !m_nodeInfoTabCtrl.ValidateUserInput() )
				return;

			IData newNode = ( ( IData )tvFormatTree.SelectedNode.Tag ).AddChildNode( NodeType.NORMALFLD );

			TreeNode tempNode = new TreeNode( newNode.Name, NodeType.NORMALFLD, NodeType.NORMALFLD );
			tempNode.Tag = newNode;
			tvFormatTree.SelectedNode.Nodes.Add( tempNode );

			m_frmFDT.FDLogger.Write( "A new standard field was added under node '" + tvFormatTree.SelectedNode.Text + "'", System.Diagnostics.TraceLevel.Info );
			tvFormatTree.SelectedNode = tempNode;

			this.NodeInfoTabCtrl.ResetDisplay();
			ParentForm.FormatChanged = true;
		}

		/// <summary>
		/// Same pattern as adding a standard field, with the calculated field type.
		/// </summary>
		public void miAddTechFld_Click(object sender, EventArgs e)
		{
			if( !m_nodeInfoTabCtrl.ValidateUserInput() )
				return;

			IData newNode = ( ( IData )tvFormatTree.SelectedNode.Tag ).AddChildNode( NodeType.TECHFLD );

			TreeNode tempNode = new TreeNode( newNode.Name, NodeType.TECHFLD, NodeType.TECHFLD );
			tempNode.Tag = newNode;
			tvFormatTree.SelectedNode.Nodes.Add( tempNode );

			m_frmFDT.FDLogger.Write( "A new calculated field was added under node '" + tvFormatTree.SelectedNode.Text + "'", System.Diagnostics.TraceLevel.Info );
			tvFormatTree.SelectedNode = tempNode;

			this.NodeInfoTabCtrl.ResetDisplay();
			ParentForm.FormatChanged = true;
		}

		/// <summary>
		/// Same pattern as adding a standard field, with the conditional field type.
		/// </summary>
		public void miAddConFld_Click(object sender, EventArgs e)
		{
			if( !m_nodeInfoTabCtrl.ValidateUserInput() )
				return;

			IData newNode = ( ( IData )tvFormatTree.SelectedNode.Tag ).AddChildNode( NodeType.CONFLD );

			TreeNode tempNode = new TreeNode( newNode.Name, NodeType.CONFLD, NodeType.CONFLD );
			tempNode.Tag = newNode;
			tvFormatTree.SelectedNode.Nodes.Add( tempNode );

			m_frmFDT.FDLogger.Write( "A new conditional field was added under node '" + tvFormatTree.SelectedNode.Text + "'", System.Diagnostics.TraceLevel.Info );
			tvFormatTree.SelectedNode = tempNode;

			this.NodeInfoTabCtrl.ResetDisplay();
			ParentForm.FormatChanged = true;
		}
	
		/// <summary>
		/// Same pattern as adding a standard field, with the result field type.
		/// </summary>
		public void miAddAtomFld_Click(object sender, EventArgs e)
		{
			if( !m_nodeInfoTabCtrl.ValidateUserInput() )
				return;

			IData newNode = ( ( IData )tvFormatTree.SelectedNode.Tag ).AddChildNode( NodeType.ATOMFLD );

			TreeNode tempNode = new TreeNode( newNode.Name, NodeType.ATOMFLD, NodeType.ATOMFLD );
			tempNode.Tag = newNode;
			tvFormatTree.SelectedNode.Nodes.Add( tempNode );

			m_frmFDT.FDLogger.Write( "A new result field was added under node '" + tvFormatTree.SelectedNode.Text + "'", System.Diagnostics.TraceLevel.Info );
			tvFormatTree.SelectedNode = tempNode;

			this.NodeInfoTabCtrl.ResetDisplay();
			ParentForm.FormatChanged = true;
		}
	
		/// <summary>
		/// Deletes the selected non-root node from both the data tree and the view, after the user
		/// confirms a Yes/No warning.
		/// </summary>
		public void miDelete_Click(object sender, EventArgs e)
		{
			if( tvFormatTree.SelectedNode == null || tvFormatTree.SelectedNode.ImageIndex == NodeType.ROOT )
				return;

			string strMessage = null;

			// Nodes with children get a different warning text. In both texts, "%s" is replaced by
			// the data node's name.
			if( tvFormatTree.SelectedNode.Nodes.Count > 0 )
			{
				strMessage = ParentForm.FDResourceManager.GetString( "FD_TXT_WARN_WHEN_DELETE_NODE2_75" );
				strMessage = strMessage.Replace( "%s", ( ( Node )tvFormatTree.SelectedNode.Tag ).Name );
			}
			else
			{
				strMessage = ParentForm.FDResourceManager.GetString( "FD_TXT_WARN_WHEN_DELETE_NODE1_75" );
				strMessage = strMessage.Replace( "%s", ( ( Node )tvFormatTree.SelectedNode.Tag ).Name );
			}

			DialogResult result = MessageBox.Show( this, strMessage, "", MessageBoxButtons.YesNo, 
				MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );

			if( result == DialogResult.Yes )
			{
				NormalNode tempNode = ( NormalNode )tvFormatTree.SelectedNode.Tag;
				// The node is removed from the data tree through its parent, at the node's own
				// Index, with true as the second argument; Cut and Move pass false.
				tempNode.Parent.RemoveChildNode( tempNode.Index, true );

				// The parent and the label are read before Remove, which detaches the node from
				// the tree.
				TreeNode parentNode = tvFormatTree.SelectedNode.Parent;
				m_frmFDT.FDLogger.Write( "Node '" + tvFormatTree.SelectedNode.Text + "' was deleted.", System.Diagnostics.TraceLevel.Info );
				
				tvFormatTree.SelectedNode.Remove();
				tvFormatTree.SelectedNode = parentNode;
				ParentForm.FormatChanged = true;
			}
		}

		public void miExpand_Click(object sender, EventArgs e)
		{
			if( tvFormatTree.SelectedNode == null )
				return;

			tvFormatTree.SelectedNode.Expand();
		}

		public void miCollapse_Click(object sender, EventArgs e)
		{
			if( tvFormatTree.SelectedNode == null )
				return;

			tvFormatTree.SelectedNode.Collapse();
		}

		/// <summary>
		/// Puts the selected node's data into the private clipboard and removes it from both the
		/// data tree and the view. Paste later inserts clones of it.
		/// </summary>
		public void miCut_Click(object sender, EventArgs e)
		{
			// root can not be cut!
			if( tvFormatTree.SelectedNode == tvFormatTree.Nodes[0] )
				return;

			// The data node's own Index is used on the next line to remove it from its parent's
			// ChildList.
			m_nodeInClipbd = ( Node )tvFormatTree.SelectedNode.Tag;
			TreeNode parentNode = tvFormatTree.SelectedNode.Parent;
			( ( Node )parentNode.Tag ).RemoveChildNode( m_nodeInClipbd.Index, false );

			m_frmFDT.FDLogger.Write( "Node '" + tvFormatTree.SelectedNode.Text + "' was cut.", System.Diagnostics.TraceLevel.Info );

			tvFormatTree.SelectedNode.Remove();
			tvFormatTree.SelectedNode = parentNode;
			ParentForm.FormatChanged = true;
		}

		/// <summary>
		/// Stores only a reference and leaves the tree and FormatChanged untouched. Paste clones
		/// whatever that node holds at paste time.
		/// </summary>
		public void miCopy_Click(object sender, EventArgs e)
		{
			// root can not be copied!
			if( tvFormatTree.SelectedNode == tvFormatTree.Nodes[0] )
				return;

			m_frmFDT.FDLogger.Write( "Node '" + tvFormatTree.SelectedNode.Text + "' was copied.", System.Diagnostics.TraceLevel.Info );

			m_nodeInClipbd = ( Node )tvFormatTree.SelectedNode.Tag;
		}

		/// <summary>
		/// Appends a clone of the clipboard node to the selected node's data and to its view node.
		/// Both appends go to the end, so positions in the data and the view stay aligned.
		/// </summary>
		public void miPaste_Click(object sender, EventArgs e)
		{
			Node parentNode = ( Node )tvFormatTree.SelectedNode.Tag;

			// Cloning on every paste gives repeated pastes independent nodes.
			IData newNode = m_nodeInClipbd.Clone();    // copy node in cliboard.
			parentNode.AppendChildNode( newNode );

			m_frmFDT.FDLogger.Write( "Node '" + newNode.Name + "' was paste under node '" + tvFormatTree.SelectedNode.Text + ".", System.Diagnostics.TraceLevel.Info );

			// The two-argument overload appends without selecting, so the selection stays on the
			// parent.
			LoadTreeNode( tvFormatTree.SelectedNode, newNode );

			ParentForm.FormatChanged = true;
		}

		/// <summary>
		/// After a selection succeeds, loads the new node's details and, if the file view's preview
		/// is on, searches the file view for the node.
		/// </summary>
		private void tvFormatTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if( tvFormatTree.SelectedNode != null )
			{
				m_nodeInfoTabCtrl.LoadNodeInfo();
				
				if( FileViewCtrl.EnablePreview )
					FileViewProcessor();
			}
		}

		/// <summary>
		/// Shows a wait cursor on this control and on the form while FindNode runs, then sets both
		/// to Arrow.
		/// </summary>
		private void FileViewProcessor()
		{
			// Change cursor to "Wait" while the file view is searched.
			this.Cursor = Cursors.WaitCursor;
			ParentForm.Cursor = Cursors.WaitCursor;

			if( tvFormatTree.SelectedNode != null )
			{
				Node node = ( Node )tvFormatTree.SelectedNode.Tag;
				m_fileView.FindNode( node );
			}

			// Restore the cursor to default icon.
			this.Cursor = Cursors.Arrow;
			ParentForm.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Runs before every selection change, including changes made by code that sets
		/// SelectedNode. Invalid input cancels the change, so the user stays on the node being
		/// edited.
		/// </summary>
		private void tvFormatTree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Validate the data in each control.
			if( !m_nodeInfoTabCtrl.ValidateUserInput() )
			{
				e.Cancel = true;
				return;
			}
			
			// Save the info of selected node to data class.
			if( tvFormatTree.SelectedNode != null )
			{
				// Save the info of selected node to its correspond data class.
				Node node = ( Node )tvFormatTree.SelectedNode.Tag;
				// Regexes for the whole format are regenerated only when the save reports success.
				if( m_nodeInfoTabCtrl.SaveNodeInfo() )
				{
					m_frmFDT.FormatRoot.GenerateAllRegex();
				}

				// If the selected node has been mapping the target string
				// display it with the mapped background color.
				if( !(node is Root) )
				{
					if( ( (NormalNode)node ).HasMapping )
					{
						tvFormatTree.SelectedNode.BackColor = m_bgColorOfNodeMapped;
					}
					else
					{
						tvFormatTree.SelectedNode.BackColor = tvFormatTree.BackColor;
					}
				}
			}
		}

		/// <summary>
		/// Builds the add-item captions from one template resource by turning its "%s" placeholder
		/// into "{0}" for string.Format. For example, a template "Add %s" with "Segment Group"
		/// gives "Add Segment Group". The other items take their text directly.
		/// </summary>
		public void Localize( ResourceManager rm )
		{
			string meunItemCaption = rm.GetString( "FD_TXT_INSERT_NODE_20" ).Replace( "%s", "{0}" );
			miAddSegGrp.Text = string.Format( meunItemCaption, rm.GetString( "FD_TXT_SEGMENT_GROUP_20" ) );
			miAddSeg.Text = string.Format( meunItemCaption, rm.GetString( "FD_TXT_STANDARD_SEGMENT_20" ) );
			miAddFld.Text = string.Format( meunItemCaption, rm.GetString( "FD_TXT_STANDARD_FIELD_20" ) );
			miAddTechFld.Text = string.Format( meunItemCaption, rm.GetString( "FD_TXT_CALCULATED_FIELD_25" ) );
			miAddConFld.Text = string.Format( meunItemCaption, rm.GetString( "FD_TXT_CONDITIONAL_FIELD_25" ) );
			miAddAtomFld.Text = string.Format( meunItemCaption, rm.GetString( "FD_TXT_RESULT_FIELD_20" ) );
			miCut.Text = rm.GetString( "FD_TXT_EDITCUT_10" );
			miCopy.Text = rm.GetString( "FD_TXT_EDITCOPY_10" );
			miPaste.Text = rm.GetString( "FD_TXT_EDITPASTE_10" );
			miDelete.Text = rm.GetString( "FD_TXT_EDITDELETE_10" );
			miExpand.Text = rm.GetString( "FD_TXT_VIEWEXPAND_10" );
			miCollapse.Text = rm.GetString( "FD_TXT_VIEWCOLLAPSE_10" );

			base.Localize( rm );
		}
		/// <summary>
		/// A drop inserts the dragged node before the target, as a sibling under the target's
		/// parent. DragOver has already refused drops on the Root, drops the parent cannot
		/// contain and moves into the dragged node's own subtree.
		/// </summary>
		private void tvFormatTree_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Validate the data type
			if( !e.Data.GetDataPresent( typeof( TreeNode ) ) )
				return;

			// Retrieve the client coordinates of the drop location.
			Point targetPoint = tvFormatTree.PointToClient( new Point( e.X, e.Y ) );
			// Retrieve the target node at the drop location.
			TreeNode targetNode = tvFormatTree.GetNodeAt( targetPoint );

			// A drop over empty space is ignored.
			if( targetNode != null )
			{
				TreeNode draggedNode = ( TreeNode )e.Data.GetData( typeof( TreeNode ) );

				Node target = ( Node )targetNode.Tag;
				Node container = ( Node )target.Parent;
				Node dragged = ( Node )draggedNode.Tag;
				
				// If the DragDropEffect is COPY, create a copy of dragged node and insert it 
				// at the position of the target node. Else, move the dragged node.
				if( e.Effect == DragDropEffects.Copy )
				{
					IData newNode = dragged.Clone();
					// The data insertion uses target.Index and the view insertion uses
					// targetNode.Index, which puts the clone in front of the target in both trees.
					container.InsertChildNode( newNode, target.Index );
					m_frmFDT.FDLogger.Write( "Dragged node '" + newNode.Name + "' was copied under node '" + targetNode.Parent.Text + "'.", System.Diagnostics.TraceLevel.Info );

					LoadTreeNode( targetNode.Parent, newNode, targetNode.Index );

					ParentForm.FormatChanged = true;
				}
				else if( e.Effect == DragDropEffects.Move )
				{
					// Remove "draggedNode" from its parent treenode only, its data class will be remained in its parent node's data class until 
					// it was inserted under the target node correctly.
					draggedNode.Parent.Nodes.Remove( draggedNode );

					// Remove "dragged" from its parent's ChildList only, if "dragged" will be moved to another node.
					dragged.Parent.RemoveChildNode( dragged.Index, false );

					// The view node was removed first, so when both nodes share a parent,
					// targetNode.Index below already reflects the removal. For example, moving the
					// child at position 0 onto the one at position 2 re-inserts it at 1, just
					// before the target.
					container.InsertChildNode( dragged, target.Index );
					m_frmFDT.FDLogger.Write( "Dragged node '" + dragged.Name + "' was dropped under node '" + targetNode.Parent.Text + "'.", System.Diagnostics.TraceLevel.Info );
						
					// The old tree node was discarded, so the moved data is rebuilt as a fresh
					// view subtree and the target parent's subtree is expanded.
					LoadTreeNode( targetNode.Parent, dragged, targetNode.Index );
					ParentForm.FormatChanged = true;
				}
			}
		}

		private void tvFormatTree_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// do nothing!
		}

		private void tvFormatTree_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// The grabbed node is dragged, even when selecting it was refused. Root can not be
			// dragged!
			TreeNode node = ( TreeNode )e.Item;
			// Returning here starts no drag for the root.
			if( node == tvFormatTree.Nodes[0] )
				return;

			if( node != null && e.Button == MouseButtons.Left )
			{
				// DoDragDrop returns only when the drag ends, so the log line is written after the
				// drop or the cancellation.
				tvFormatTree.DoDragDrop( node, DragDropEffects.Copy | DragDropEffects.Move );

				m_frmFDT.FDLogger.Write( "Node '" + node.Text + "' was dragged.", System.Diagnostics.TraceLevel.Info );
			}
		}

		/// <summary>
		/// Chooses the effect shown while dragging: Copy when Ctrl is held, otherwise Move, then
		/// None for any invalid target. DragDrop acts on whatever effect is left here.
		/// </summary>
		private void tvFormatTree_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Determine whether the data type of information been dragged is a TreeNode.
			if( !e.Data.GetDataPresent( typeof( TreeNode ) ) )
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// If user pressed "CONTROL" key and "DragDropEffects.Copy" is alowed, 
			// display the copy cursor;
			// Else if DragDropEffects.Move is alowed, on display the move cursor;
			// Else none cursor will be displayed.
			if( ( ( e.KeyState & 8 ) == 8 ) && ( e.AllowedEffect & DragDropEffects.Copy ) == DragDropEffects.Copy )
			{
				e.Effect = DragDropEffects.Copy;
			}
			else if( ( e.AllowedEffect & DragDropEffects.Move ) == DragDropEffects.Move )
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}

			// Retrieve the client coordinates of the drop location.
			Point targetPoint = tvFormatTree.PointToClient( new Point( e.X, e.Y ) );
			// Retrieve the node at the drop location.
			TreeNode targetNode = tvFormatTree.GetNodeAt( targetPoint );

			// When a node is found at the drop location.
			if( targetNode != null )
			{
				TreeNode draggedNode = ( TreeNode )e.Data.GetData( typeof( TreeNode ) );

				// The node can not be dropped on it self!
				if( draggedNode == targetNode )
				{
					// There is no return here, but every later assignment also sets None, so the
					// refusal stands.
					e.Effect = DragDropEffects.None;
				}

				// Nothing can be dropped beside the root.
				if( targetNode.Parent == null )
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				// The check uses the target's parent, because a drop inserts beside the target.
				Node target = ( Node )targetNode.Parent.Tag;
				Node dragged = ( Node )draggedNode.Tag;

				// The parent of the target node must be able to contain the dragged node.
				if( !Node.CanContain( target, dragged) )
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				// A node can not be moved into its own subtree.
				for( TreeNode receiver = targetNode.Parent; receiver != null && e.Effect == DragDropEffects.Move; receiver = receiver.Parent )
				{
					if( receiver == draggedNode )
					{
						e.Effect = DragDropEffects.None;
						return;
					}
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void tvFormatTree_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
		{
			// use default cursor.
			e.UseDefaultCursors = true;
		}

		/// <summary>
		/// A left press selects the node at once. A double-click on the node that is already
		/// selected validates and saves its input, then regenerates the regexes and searches the
		/// file view, even when preview is off.
		/// </summary>
		private void tvFormatTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left )
			{
				TreeNode node = tvFormatTree.GetNodeAt( e.X, e.Y );
				
				if( e.Clicks > 1 && node != null  )
				{
					// Short-circuiting means SaveNodeInfo runs only after validation has passed.
					if( node == tvFormatTree.SelectedNode
						&& m_nodeInfoTabCtrl.ValidateUserInput() && m_nodeInfoTabCtrl.SaveNodeInfo() )
					{
						m_frmFDT.FormatRoot.GenerateAllRegex();
						m_fileView.FindNode( ( Node )node.Tag );
					}
				}

				if( node != null )
					tvFormatTree.SelectedNode = node;
			}
		}

		private void tvFormatTree_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
		{
			// do nothing!
		}
		
		/// <summary>
		/// The form's menu items are disabled whenever focus leaves the tree.
		/// </summary>
		private void tvFormatTree_Leave(object sender, EventArgs e)
		{
			// Disable menu item when treeview has not focused.
			ParentForm.EnableMenuItems( false );
		}
	}
}
