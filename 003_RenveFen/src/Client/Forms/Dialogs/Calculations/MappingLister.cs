/*
 * Lists the worksheet cells mapped to the numeric cells of a host grid, so the user can pick one
 * cell and its mapping. LoadData asks the server for the mappable cell list as XML and parses it
 * into CurrentCells. PopulateList then walks the DGV rows and matches each numeric cell's CellTag
 * to CurrentMappings by ItemID, and each mapping to a worksheet cell by ID. DoSelect either stores
 * the chosen cell and mapping directly or hands several of them to MappedCellLocator, which
 * reports back through extraSelect. Callers set DGV, the calculation type and ID, and optionally
 * CurrentMappings; LoadData must fill CurrentCells before any grid cell can match.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Logic.Calculations;
using RenveFen.Tracer.Serilog.Adapters;
using System.Xml.XPath;
using RenveFen.Utilities.Xml;
using System.IO;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public class MappingLister : SelectorBaseForm
    {
        private int currentCompanyID;
        private string currentCalculationType;
        private int currentCalculationID;
        private WorksheetCell selectedCell;
        private WorksheetMapping selectedMapping;
        private List<WorksheetMapping> currentMappings;
        /// <summary>
        /// Parsed server cell list; stays null until LoadData runs, and PopulateList searches it
        /// for each matching mapping.
        /// </summary>
        List<WorksheetCell> CurrentCells = null;

        public List<WorksheetCell> ThisWorksheetCells = null;
        /// <summary>
        /// Host grid whose tagged rows and cells drive PopulateList; it must be assigned first, or
        /// reading DGV.Rows throws.
        /// </summary>
        public DataGridView DGV;
        public int CurrentCompanyID
        {
            get
            {
                return currentCompanyID;
            }
            set
            {
                currentCompanyID = value;
            }
        }

        /// <summary>
        /// Sent to the server as "CalculationType" when LoadData requests the cell list.
        /// </summary>
        public string CurrentCalulationType
        {
            get
            {
                return currentCalculationType;
            }
            set
            {
                currentCalculationType = value;
            }
        }

        public int CurrentCalculationID
        {
            get
            {
                return currentCalculationID;
            }
            set
            {
                currentCalculationID = value;
            }
        }

        /// <summary>
        /// Outside code can only read this; DoSelect or extraSelect sets it together with
        /// SelectedMapping.
        /// </summary>
        public WorksheetCell SelectedCell
        {
            get
            {
                return selectedCell;
            }
            private set
            {
                selectedCell = value;
            }
        }

        public WorksheetMapping SelectedMapping
        {
            get
            {
                return selectedMapping;
            }
            private set
            {
                selectedMapping = value;
            }
        }

        /// <summary>
        /// Outside code can only write this; PopulateList swaps a null value for an empty list.
        /// </summary>
        public List<WorksheetMapping> CurrentMappings
        {
            private get
            {
                return currentMappings;
            }
            set
            {
                currentMappings = value;
            }
        }

        public List<string> DestDescriptions = new List<string>();

        public MappingLister()
        {
            InitializeComponent();
        }

        protected override void LoadData()
        {
            // The calculation type and ID go in the request, and the returned string is read
            // through a StringReader; a reply that is not well-formed XML makes XPathDocument
            // throw an XmlException.
            XPathDocument docNav = new XPathDocument(new StringReader(Client.Helpers.Utils.ServerPostCall<string>("Workbook/GetWorkbookMappableCellListXML", new Dictionary<string, object>() { { "CalculationType", CurrentCalulationType }, { "CalculationID", CurrentCalculationID } })));
            XPathNavigator nav = docNav.CreateNavigator();
            // Passes the element name "wcl" to the helper, which builds the WorksheetCell list the
            // matching loops below search.
            CurrentCells = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<WorksheetCell>(nav, "wcl");
            base.LoadData();
        }

        protected override void PopulateList()
        {
            // With no mappings the loops below run zero times, so the list ends up empty instead
            // of throwing.
            if (CurrentMappings == null)
            {
                CurrentMappings = new List<WorksheetMapping>();
            }

            lvItems.Items.Clear();
            // Each item's second sub-item (the "1" count) lands in the column at index 2, so
            // collapsing that column to zero width keeps the count hidden.
            lvItems.Columns[2].Width = 0;
            foreach (DataGridViewRow r in DGV.Rows)
            {
                // Only rows that carry a Tag are scanned.
                if (r.Tag != null)
                {
                    foreach (DataGridViewCell c in r.Cells)
                    {
                        // Column 0 holds the row label used in the item text, so it is skipped;
                        // image and string columns are skipped too, leaving the value cells.
                        if (c.Tag != null && c.ColumnIndex != 0 && c.ValueType.Name != "Image" && c.ValueType.Name != "String")
                        {
                            CellTag ct = (CellTag)c.Tag;

                            // An empty value cell adds nothing, even when a mapping matches its
                            // ItemID.
                            if (c.Value != null)
                            {
                                // Get list of mappings for this row
                                foreach (WorksheetMapping m in CurrentMappings)
                                {
                                    // A grid cell and a mapping belong together when they share
                                    // the same ItemID.
                                    if (m.ItemID == ct.ItemID)
                                    {
                                        foreach (WorksheetCell wc in CurrentCells)
                                        {
                                            // The mapping's WorksheetRow holds the ID of a server
                                            // cell; only the first cell with that ID is used.
                                            if (wc.ID == m.WorksheetRow)
                                            {
                                                List<CellMapTag> tags = new List<CellMapTag>();
                                                ListViewItem item = new ListViewItem();
                                                // The cell's Value must be a boxed decimal, or this
                                                // cast throws InvalidCastException.
                                                decimal value = (decimal)c.Value;

                                                // For example, SheetLocation "B12", row label
                                                // "Sales" and LocationName "Revenue" give "B12
                                                // [Sales] : Revenue".
                                                item.Text = wc.SheetLocation + " [" + r.Cells[0].Value.ToString() + "] : " + wc.LocationName;

                                                bool duplicate = false;

                                                //now, we need to see if we have already inserted an equal description
                                                foreach (ListViewItem item2 in lvItems.Items)
                                                {
                                                    if (item2.Text == item.Text)
                                                    {
                                                        duplicate = true;
                                                    }
                                                }

                                                if (duplicate)
                                                {
                                                    // This break leaves only the cell search; the outer
                                                    // loop still goes on to the next mapping.
                                                    break;
                                                }

                                                lvItems.Items.Add(item);

                                                bool swapit = m.SignChange;

                                                // Each item built here holds exactly one CellMapTag,
                                                // so DoSelect takes its single-tag path for these
                                                // items.
                                                tags.Add(new CellMapTag { Cell = wc, Mapping = m, Description = "" });

                                                item.Tag = tags;
                                                item.ImageIndex = 0;

                                                // The second column shows "Yes" when the mapping
                                                // changes the sign.
                                                if (swapit)
                                                {
                                                    item.SubItems.Add("Yes");
                                                }
                                                else
                                                {
                                                    item.SubItems.Add(string.Empty);
                                                }

                                                item.SubItems.Add("1");

                                                // This stops after the first matching server cell,
                                                // matching the single tag stored above.
                                                break;
                                            }
                                        }

                                    }

                                }
                            }
                        }
                    }
                }
            }
            base.PopulateList();
        }

        /// <summary>
        /// Builds one item per server cell rather than per grid cell. It collects every mapping
        /// whose WorksheetRow equals the cell ID and shows how many there were. Cells with no
        /// mapping are left out, and items with several tags lead DoSelect to its MappedCellLocator
        /// path.
        /// </summary>
        protected void PopulateListOld()
        {
            if (CurrentMappings == null)
            {
                CurrentMappings = new List<WorksheetMapping>();
            }

            lvItems.Items.Clear();
            foreach (WorksheetCell wc in CurrentCells)
            {
                int cellCount = 0;
                List<CellMapTag> tags = new List<CellMapTag>();
                ListViewItem item = new ListViewItem();
                bool swapit = false;

                // Get list of mappings for this row
                foreach (WorksheetMapping m in CurrentMappings)
                {
                    if (m.WorksheetRow == wc.ID)
                    {
                        string value = "";

                        // Scans every grid cell, so when several cells share the ItemID, the last
                        // one's row label becomes the description; with no match it stays empty.
                        foreach (DataGridViewRow r in DGV.Rows)
                        {
                            foreach (DataGridViewCell c in r.Cells)
                            {
                                CellTag ct = (CellTag)c.Tag;
                                if (ct != null)
                                {
                                    if (ct.ItemID == m.ItemID)
                                    {
                                        value = ((DGV.Rows[c.RowIndex].Tag as Row).Cells[0]).Value.ToString();
                                    }
                                }
                            }
                        }

                        // With several mappings, only the last one's SignChange decides the "Yes"
                        // column.
                        swapit = m.SignChange;

                        tags.Add(new CellMapTag { Cell = wc, Mapping = m, Description = value });

                        cellCount++;
                    }
                }

                // Item text is "LocationName (SheetLocation)" when a name exists, such as "Revenue
                // (B12)", and otherwise just the sheet location.
                if (!string.IsNullOrEmpty(wc.LocationName))
                {
                    item.Text = wc.LocationName + " (" + wc.SheetLocation + ")";
                }
                else
                {
                    item.Text = wc.SheetLocation;
                }


                if (swapit)
                {
                    item.SubItems.Add("Yes");
                }
                else
                {
                    item.SubItems.Add(string.Empty);
                }

                if (cellCount > 0)
                {
                    item.Tag = tags;
                    item.SubItems.Add(cellCount.ToString());
                    item.ImageIndex = 0;
                    lvItems.Items.Add(item);
                }
            }
            base.PopulateList();
        }

        protected override void DoSelect()
        {
            if (lvItems.SelectedItems.Count > 0)
            {
                // Only the first selected item counts, and its Tag is the CellMapTag list attached
                // in PopulateList.
                List<CellMapTag> tags = (List<CellMapTag>)lvItems.SelectedItems[0].Tag;

                // A single tag is resolved here and now; base.DoSelect finishes the selection with
                // SelectedCell and SelectedMapping already set.
                if (tags.Count == 1)
                {
                    CellMapTag tag = tags[0];

                    SelectedCell = tag.Cell;
                    SelectedMapping = tag.Mapping;
                    base.DoSelect();
                }
                else
                {
                    // Cells and Mappings are filled in the same order, so index i in one pairs
                    // with index i in the other.
                    List<WorksheetCell> Cells = new List<WorksheetCell>();
                    List<WorksheetMapping> Mappings = new List<WorksheetMapping>();

                    foreach (CellMapTag c in tags)
                    {
                        Cells.Add(c.Cell);
                        Mappings.Add(c.Mapping);
                    }

                    // baseForm lets the locator call extraSelect on this form once the user picks
                    // a pair.
                    MappedCellLocator locate = new MappedCellLocator { CellsMapped = Cells, MappingList = Mappings, baseForm = this };

                    locate.BuildListNew();
                    // Show is modeless, so this dialog stays open while the locator is visible.
                    locate.Show();

                }
            }

        }

        /// <summary>
        /// Callback for MappedCellLocator: stores the chosen pair, completes the selection through
        /// the base class, then closes this dialog.
        /// </summary>
        public void extraSelect(WorksheetCell theCell, WorksheetMapping theMapping)
        {
            SelectedCell = theCell;
            SelectedMapping = theMapping;
            base.DoSelect();
            base.Close();

        }

        /// <summary>
        /// Select is enabled only while an item is selected; any exception here goes to
        /// Program.HandleError instead of escaping the event.
        /// </summary>
        private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lvItems.SelectedItems.Count > 0)
                {
                    btnSelect.Enabled = true;
                }
                else
                {
                    btnSelect.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container exists only after InitializeComponent, so the null check also
            // covers a partly built form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingLister));
            this.colSign = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // lvItems
            // 
            this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSign,
            this.columnHeader1});
            this.lvItems.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.lvItems.Size = new System.Drawing.Size(872, 596);
            this.lvItems.SmallImageList = this.imageList;
            this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
            // 
            // lblListTitle
            // 
            this.lblListTitle.Size = new System.Drawing.Size(95, 17);
            this.lblListTitle.Text = "Mapped Cells :";
            // 
            // BtnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(799, 635);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            // 
            // BtnSelect
            // 
            this.btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSelect.Location = new System.Drawing.Point(17, 636);
            this.btnSelect.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // colName
            // 
            this.colName.Width = 335;
            // 
            // colSign
            // 
            this.colSign.Text = "Swap Sign";
            this.colSign.Width = 64;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Mapped Count";
            this.columnHeader1.Width = 145;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "MappedCell_ListIcon.png");
            this.imageList.Images.SetKeyName(1, "BalanceGroupingOpen_ListIcon.png");
            this.imageList.Images.SetKeyName(2, "BalanceGroupingClose_ListIcon.png");
            // 
            // MappingLister
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.ClientSize = new System.Drawing.Size(899, 678);
            this.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.Name = "MappingLister";
            this.Text = "Mapped Cells";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(MappingLister));
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader colSign;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ImageList imageList;
        #endregion

    }
}
