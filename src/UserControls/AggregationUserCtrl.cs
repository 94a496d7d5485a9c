/*
 * Edits the aggregation settings of one technical field: the node it refers to and its calculation
 * type. Display builds a one-row table from the field and binds it to a grid. The grid has two
 * combo columns: candidate nodes from the parent form's format root, and the sum, occurrence and
 * absolute-sum types. Localize and ParentForm must be set before Display, because it reads both.
 * ValidateUserInput and SaveData then read row 0 back, and SaveData copies changed values into the
 * field.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using FormatDefinition;
using FormatDefinition.Data;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Summary description for AggregationUserCtrl.
	/// </summary>
	public class AggregationUserCtrl : System.Windows.Forms.UserControl
	{
		//gui controls
		private System.Windows.Forms.DataGrid dgAggregate;
		//container control
		private System.ComponentModel.Container components = null;
		//member variables
		private System.Data.DataTable dt;
		/// <summary>
		/// Set by Localize; Display reads every header and combo text from it, so Display fails if
		/// Localize was not called first.
		/// </summary>
		private System.Resources.ResourceManager rm;
		/// <summary>
		/// Display reads FormatRoot from this form to fill the node combo.
		/// </summary>
		private FormFDT m_frmFDT;

		//constructor
		public AggregationUserCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		//parent form member
		public FormFDT ParentForm
		{
			get{return m_frmFDT;}
			set{m_frmFDT = value;}
		}
	
		//display
		public void Display(TechnicalField fld)
		{
		
			// A new table on each call replaces the previous binding, so edits not written back
			// through SaveData are lost.
			dt = new DataTable();

			//intitalize the base table
			DataColumn dcRefID = new System.Data.DataColumn("ReferenceID");
			// These columns have no explicit type, so values are held as strings, which is why
			// SaveData parses AggType back to int.
			DataColumn dcAggType = new System.Data.DataColumn("AggType");
			// 4 is not one of the three listed types; ValidateUserInput rejects it and SaveData
			// falls back to it when AggType is null.
			dcAggType.DefaultValue = 4;

			dt.Columns.Add(dcRefID);
			dt.Columns.Add(dcAggType);

			DataRow dr = dt.NewRow();

			dr["ReferenceID"]= fld.ReferredNodeID;
			dr["AggType"]= fld.CalculationType;

			dt.Rows.Add(dr);

			DataView dv = dt.DefaultView;
			// Keeps the grid at one row, the row 0 that SaveData and ValidateUserInput index
			// directly.
			dv.AllowNew = false;
			dgAggregate.DataSource = dv;
			
			DataGridTableStyle dgTs = new DataGridTableStyle();
			
			DataTable dtNodeRefIDs = new DataTable("ReferedNodes");
			dtNodeRefIDs.Columns.Add("ReferenceID",System.Type.GetType("System.String"));
			dtNodeRefIDs.Columns.Add("NodeID",System.Type.GetType("System.String"));

			System.Collections.IEnumerator enu = m_frmFDT.FormatRoot.ReferredNodes.GetEnumerator();
			
			while(enu.MoveNext())
			{
				object objRef = ((DictionaryEntry)enu.Current).Value;
				object objNID = ((DictionaryEntry)enu.Current).Key  ;
				
				// Leaves out the entry whose reference id equals the field's own, and nodes that
				// are technical or atom fields. Only the stored reference id is trimmed before the
				// comparison.
				if (!(objRef).ToString().Trim().Equals(fld.ReferenceID)
					&& !(m_frmFDT.FormatRoot.AllNodes[objNID.ToString()] is TechnicalField)
					&& !(m_frmFDT.FormatRoot.AllNodes[objNID.ToString()] is AtomField))
				{
					DataRow dr1 = dtNodeRefIDs.NewRow();
					dr1["ReferenceID"] = objRef;
					dr1["NodeID"] = ((DictionaryEntry)enu.Current).Key  ;
					dtNodeRefIDs.Rows.Add(dr1);
				}
			}


			// The combo shows the reference id and stores the node id in ReferenceID, so
			// ReferredNodeID ends up holding a node id.
			DataGridComboBoxColumn referenceIDCol = new DataGridComboBoxColumn(dtNodeRefIDs.DefaultView,"ReferenceID","NodeID");
			referenceIDCol.HeaderText = rm.GetString("FD_TXT_NODE_REFID_23");
			referenceIDCol.MappingName = "ReferenceID";
			referenceIDCol.NullText = "";
			// This width lasts only until the grid is resized, when dgAggregate_SizeChanged sets
			// every column to width / 2.5.
			referenceIDCol.Width = dgAggregate.Width / 3;
			
			//aggregation types
			DataTable dtAggTypes = new DataTable("CalcType");
			dtAggTypes.Columns.Add("Name",System.Type.GetType("System.String"));
			dtAggTypes.Columns.Add("ID",System.Type.GetType("System.Int32"));

			dr = dtAggTypes.NewRow();
			dr["Name"] = rm.GetString("FD_TXT_CALCULATION_SUM_38");
			// The ID column is typed Int32, so each enum value is stored as its integer.
			dr["ID"] = CalculationType.SUM;
			dtAggTypes.Rows.Add(dr);

			dr = dtAggTypes.NewRow();
			dr["Name"] = rm.GetString("FD_TXT_CALCULATION_Occur_38");
			dr["ID"] = CalculationType.OCCURRENCE;
			dtAggTypes.Rows.Add(dr);
		
			dr = dtAggTypes.NewRow();
			dr["Name"] = rm.GetString("FD_TXT_CALCULATION_SUM_ABS_38");
			dr["ID"] = CalculationType.ABS_SUM;
			dtAggTypes.Rows.Add(dr);

			DataGridComboBoxColumn aggTypeCol = new DataGridComboBoxColumn(dtAggTypes.DefaultView,"Name","ID");
			aggTypeCol.HeaderText = rm.GetString("FD_TXT_CALCULATION_TYPE_21");
			aggTypeCol.MappingName = "AggType";
			aggTypeCol.NullText = "";
			aggTypeCol.Width = dgAggregate.Width / 2;

			// Adding columns to the table
			dgTs.GridColumnStyles.Add(referenceIDCol);
			dgTs.GridColumnStyles.Add(aggTypeCol);

			//set the style for datagrid
			dgTs.SelectionBackColor = System.Drawing.Color.FromArgb(255,207,49);
			dgTs.BackColor=System.Drawing.Color.FromArgb(253,253,243);
			dgTs.AlternatingBackColor = dgTs.BackColor;
			dgTs.GridLineColor= System.Drawing.Color.FromArgb(239,235,222);

			dgTs.PreferredColumnWidth = dgAggregate.Width / 2;
			dgTs.AllowSorting = false;
			dgTs.PreferredRowHeight = 20;

			// The style of the node shown before goes first: a grid holds one style per mapping name.
			dgAggregate.TableStyles.Clear();
			dgAggregate.TableStyles.Add(dgTs);
		}
		
		//update the field member from user control
		public bool SaveData(ref Field fld)
		{
			bool blnChanged = false;
			TechnicalField objTechField = fld as TechnicalField;
			
			DataView dv = (DataView)dgAggregate.DataSource;
			
			// Row 0 always exists once Display has run; it holds the node id chosen through the
			// combo's value member.
			string nodeRefId = dv.Table.Rows[0]["ReferenceID"].ToString();
			int aggType = 4;
			
			// The cell is DBNull when the combo was cleared; the fallback 4 is the value
			// ValidateUserInput rejects.
			if (!(dv.Table.Rows[0]["AggType"] is DBNull))
			{
				aggType = int.Parse(dv.Table.Rows[0]["AggType"].ToString());
			}

			// Each property is assigned only when it differs, so the result is true only if
			// something actually changed.
			if (objTechField.ReferredNodeID != nodeRefId)
			{
				objTechField.ReferredNodeID = nodeRefId;
				blnChanged = true;
			}

			if (objTechField.CalculationType != aggType)
			{
				objTechField.CalculationType = aggType;
				blnChanged = true;
			}
			
			return blnChanged;
		}

		//release resorces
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
			this.dgAggregate = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dgAggregate)).BeginInit();
			this.SuspendLayout();
			// 
			// dgAggregate
			// 
			this.dgAggregate.AllowSorting = false;
			this.dgAggregate.BackgroundColor = System.Drawing.Color.White;
			this.dgAggregate.CaptionVisible = false;
			this.dgAggregate.DataMember = "";
			this.dgAggregate.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgAggregate.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgAggregate.Location = new System.Drawing.Point(0, 0);
			this.dgAggregate.Name = "dgAggregate";
			this.dgAggregate.Size = new System.Drawing.Size(324, 172);
			this.dgAggregate.TabIndex = 3;
			this.dgAggregate.SizeChanged += new System.EventHandler(this.dgAggregate_SizeChanged);
			// 
			// AggregationUserCtrl
			// 
			this.Controls.Add(this.dgAggregate);
			this.DockPadding.Bottom = 20;
			this.DockPadding.Right = 20;
			this.Name = "AggregationUserCtrl";
			this.Size = new System.Drawing.Size(344, 192);
			((System.ComponentModel.ISupportInitialize)(this.dgAggregate)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void dgAggregate_SizeChanged(object sender, System.EventArgs e)
		{
			if (dgAggregate.TableStyles.Count > 0)
			{
				// Only the first table style is adjusted, which is the single style that Display
				// adds.
				foreach(System.Windows.Forms.DataGridColumnStyle dgStyle in dgAggregate.TableStyles[0].GridColumnStyles)
				{
					//divide by 2.5 insted of 2 so thst scroll bar is hidden
					dgStyle.Width  = System.Convert.ToInt32(dgAggregate.Width/2.5);
				}
			}
		}

		
		//set the resource manager
		//depends on the language the UI ahs to be created.
		public void Localize(System.Resources.ResourceManager rm)
		{
			this.rm = rm;
		}

		//validates the data durng save
		public bool ValidateUserInput()
		{
			bool blnResult = true;
			DataView dv = (DataView)dgAggregate.DataSource;
			// No data source means Display has not run yet, and that case counts as valid.
			if (dv == null)
			{
				return blnResult;
			}

			// Fails when the type is still 4 or no node is chosen, for example when a field is
			// shown with CalculationType 4 and saved unchanged.
			if(dv.Table.Rows[0]["AggType"].ToString().Trim().Equals(4.ToString()) || 
				dv.Table.Rows[0]["ReferenceID"].ToString().Trim().Length <= 0)
			{
				blnResult = false;
			}
			return blnResult;

		}
	}
}
