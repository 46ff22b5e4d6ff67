/*
 * Shows a dialog for mapping DISBS items to CT items for one view, for either the current or the
 * previous year. On load it posts to the server for the mapping XML. ProcessUpdateLocalData splits
 * that XML into three lists: CT items, DISBS items, and a parallel list holding each DISBS item's
 * mapped items. PopulateItems then fills the list views from those lists. Selecting a DISBS item
 * shows its mapped items, and moving items right or left posts a map or unmap call and then
 * reloads everything from the server. The Editable flag, copied from the current calculation,
 * gates the move buttons and the double-click actions.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DISBS
{
    public partial class DISBSMapping
        : Base.GridBaseForm
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DISBSMapping));
#nullable enable
        /// <summary>
        /// Reads and writes go through trace-level logging around the backing field. The Load
        /// handler copies this value into LockInfo, so it must be set before the form is shown.
        /// </summary>
        public int CurrentCompanyID {
            get => log.FunctionTraceLevel(3, () => internalCurrentCompanyID, nameof(this.CurrentCompanyID));
            set => log.Function(3, () => this.internalCurrentCompanyID = value, nameof(this.CurrentCompanyID), new { value });
        }
        #nullable restore
        private int internalCurrentCompanyID;

#nullable enable
        /// <summary>
        /// The Load handler puts this value into the window identity dictionary as text, so it has
        /// to be assigned before Load runs.
        /// </summary>
        public int CurrentTaxPeriodID {
            get => log.FunctionTraceLevel(3, () => internalCurrentTaxPeriodID, nameof(this.CurrentTaxPeriodID));
            set => log.Function(3, () => this.internalCurrentTaxPeriodID = value, nameof(this.CurrentTaxPeriodID), new { value });
        }
        #nullable restore
        private int internalCurrentTaxPeriodID;

#nullable enable
        /// <summary>
        /// Every server call in this form (load, map, unmap and prior-year matching) sends this
        /// value as ViewID.
        /// </summary>
        public int CurrentViewID {
            get => log.FunctionTraceLevel(3, () => internalCurrentViewID, nameof(this.CurrentViewID));
            set => log.Function(3, () => this.internalCurrentViewID = value, nameof(this.CurrentViewID), new { value });
        }
        #nullable restore
        private int internalCurrentViewID;

        /// <summary>
        /// These are the CT items the server reports as available for mapping. They fill
        /// lvAvailable, and btnClose checks whether any remain.
        /// </summary>
        private List<MapInfo> ThisCTIs;
        /// <summary>
        /// These are the DISBS items in server order. Index i here pairs with index i in ThisMIs,
        /// so both lists must be replaced together.
        /// </summary>
        private List<MapInfo> ThisDISBSIs;

        // ThisMIs maps to those CT items based on indexes in ThisDISBSIs
        private List<List<MapInfo>> ThisMIs;
        /// <summary>
        /// This is copied from ThisCalculation in Workflow on every refresh. When false, the move
        /// buttons stay disabled and double-click does nothing.
        /// </summary>
        private bool Editable;

        /// <summary>
        /// This is fixed at construction and sent as ForPreviousYear on each load, map and unmap
        /// call.
        /// </summary>
        private readonly bool _forPreviousYear;

        public DISBSMapping(bool forPreviousYear = false)
        {
            // InitializeComponent sets the designer title, so the year suffix below must be
            // appended after this call or it would be overwritten.
            InitializeComponent();
            // Double buffering reduces flicker while the three list views are cleared and
            // refilled.
            DoubleBuffered = true;

            _forPreviousYear = forPreviousYear;

            Text += " - " + (_forPreviousYear ? "Previous Year" : "Current Year");
            // The prior-year matching button is shown only in the previous-year mode.
            btnPriorYearItems.Visible = forPreviousYear;
        }

        private void DISBSMapping_Load(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    // LockInfo must be filled before DoRefresh, because LoadLists sends it with
                    // the load request and then stores the returned lock ID in it.
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    LockInfo.Screen = "DISBSMap";
                    _identity = new Dictionary<string, string>
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID .ToString() },
                        { "Window", "DISBSMapping" }
                    };
                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method DISBSMapping_Load

        /// <summary>
        /// The base refresh runs first, then LoadLists fetches and unpacks the data, and only then
        /// does PopulateItems rebuild the list views from the new lists.
        /// </summary>
        public override void DoRefresh()
        {
            log.FunctionTraceLevel(1, () =>
            {
                base.DoRefresh();

                LoadLists();

                PopulateItems();
            });
        }

        /// <summary>
        /// This extends the base parsing with three entries. CTInfos comes from the ctil list.
        /// DISBSInfos and MapInfos are built in step from the disbsil elements: each DISBS element
        /// adds one entry to each list.
        /// </summary>
        protected override Dictionary<string, Object> ProcessUpdateLocalData(XPathNavigator data)
        {
            return log.Function(2, () =>
            {
                Dictionary<string, Object> lData = base.ProcessUpdateLocalData(data);

                lData["CTInfos"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<MapInfo>(data, "ctil");

                // This instance is used only to get XmlElementName for the XPath. It is replaced
                // by the parsed item on each pass.
                MapInfo itemInfo = new MapInfo();
                List<MapInfo> ii = new List<MapInfo>();
                List<List<MapInfo>> mii = new List<List<MapInfo>>();

                // For example, two DISBS elements, the first with three mil children and the
                // second with none, give ii with 2 items and mii holding a 3-item list and an
                // empty list.
                foreach (XPathNavigator itemN in data.Select("disbsil/" + itemInfo.XmlElementName))
                {
                    itemInfo = RenveFen.Utilities.Xml.XmlHelpers.CreateFromXML<MapInfo>(itemN);
                    ii.Add(itemInfo);

                    List<MapInfo> mapInfo = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<MapInfo>(itemN, "mil");
                    mii.Add(mapInfo);
                }   // foreach

                lData["DISBSInfos"] = ii;
                lData["MapInfos"] = mii;

                return lData;
            });
        }

        #region List Management
        private void LoadLists()
        {
            log.FunctionTraceLevel(2, () =>
            {
                // The reply is parsed into LocalData. The casts below expect the same three keys
                // that ProcessUpdateLocalData writes.
                ParseReceivedXML(Utils.ServerPostCall<string>("DISBS/GetDISBSMappingXML", new Dictionary<string, Object>
                {
                    { "ViewID", CurrentViewID},
                    { "ForPreviousYear", _forPreviousYear },
                    { "LockInfo", LockInfo},
                    { "Roles", Program.Roles }
                }));

                // The lock ID comes back with the reply, so it is copied in after parsing. Later
                // map and unmap calls then carry it in LockInfo.
                LockInfo.LockID = ThisLock.ID;

                ThisCTIs = (List<MapInfo>)LocalData["CTInfos"];
                ThisDISBSIs = (List<MapInfo>)LocalData["DISBSInfos"];
                ThisMIs = (List<List<MapInfo>>)LocalData["MapInfos"];

                Workflow();
            });
        }   // method LoadLists
        #endregion // List Management

        private void Workflow()
        {
            log.FunctionTraceLevel(2, () =>
            {
                Editable = ThisCalculation.Editable;
            });
        }   // method Workflow

        private void PopulateItems()
        {
            log.FunctionTraceLevel(2, () =>
            {
                #region Initialize
                // Clearing lvMapped here means no mapped items are shown until a DISBS row is
                // selected again.
                lvMapped.Items.Clear();

                lvItems.BeginUpdate();
                try
                {
                    lvItems.Items.Clear();

                    // Walking by index keeps each DISBS item paired with its mapped list. For
                    // example, an empty ThisMIs[i] gives "No" in the Mapped column. The Tag holds
                    // the item so handlers can recover it after sorting.
                    for (int i = 0; i < ThisDISBSIs.Count; i++)
                    {
                        MapInfo item = ThisDISBSIs[i];
                        List<MapInfo> items = ThisMIs[i];

                        ListViewItem lvi = new ListViewItem(item.Name);
                        lvi.SubItems.Add(items.Count == 0 ? "No" : "Yes");
                        lvi.Tag = item;

                        lvItems.Items.Add(lvi);
                    }   // for
                }   // try
                finally
                {
                    lvItems.EndUpdate();
                }   // try-finally

                lvAvailable.BeginUpdate();
                try
                {
                    lvAvailable.Items.Clear();

                    foreach (MapInfo item in ThisCTIs)
                    {
                        ListViewItem lvi = new ListViewItem(item.Name)
                        {
                            Tag = item
                        };
                        lvAvailable.Items.Add(lvi);
                    }   // foreach
                }   // try
                finally
                {
                    lvAvailable.EndUpdate();
                }   // try-finally

                AutoResizeColumns();

                // Both buttons start in the editable state. The selection handlers narrow this
                // further, and they also require a selection.
                btnLeft.Enabled = Editable;
                btnRight.Enabled = Editable;
                #endregion // Initialize
            });
        }   // method PopulateItems

        private void MoveRight()
        {
            log.FunctionTraceLevel(2, () =>
            {
                // lvItems allows only one selection, so index 0 is the DISBS row being mapped to.
                // Every selected available item is sent in a single MapItems call.
                if (lvAvailable.SelectedItems.Count > 0)
                {
                    MapInfo DISBSItem = (MapInfo)(lvItems.SelectedItems[0].Tag);

                    List<MapInfo> items = new List<MapInfo>();

                    foreach (ListViewItem lvi in lvAvailable.SelectedItems)
                    {
                        MapInfo mapInfo = (MapInfo)lvi.Tag;

                        items.Add(mapInfo);
                    }   // foreach

                    Utils.ServerPostCall<string>("DISBS/MapItems", new Dictionary<string, Object>
                    {
                        { "ViewID", CurrentViewID },
                        { "ForPreviousYear", _forPreviousYear },
                        { "DISBSItemID", DISBSItem.ID },
                        { "Items", items },
                        { "LockInfo", LockInfo }
                    });

                    Program.DoRefresh(Identity);

                    // DoRefresh rebuilds lvItems and clears lvMapped, so the selection is lost.
                    // The right panel stays disabled until a DISBS row is selected again.
                    btnRight.Enabled = false;
                    scItems.Panel2.Enabled = false;

                    DoRefresh();
                }   // if
            });
        }   // method MoveRight

        private void MoveLeft()
        {
            log.FunctionTraceLevel(2, () =>
            {
                // All selected mapped items are sent in one UnmapItems call. No DISBS ID is sent,
                // unlike MapItems.
                if (lvMapped.SelectedItems.Count > 0)
                {
                    List<MapInfo> items = new List<MapInfo>();

                    foreach (ListViewItem lvi in lvMapped.SelectedItems)
                    {
                        MapInfo mapInfo = (MapInfo)lvi.Tag;

                        items.Add(mapInfo);
                    }   // foreach

                    Utils.ServerPostCall<string>("DISBS/UnmapItems", new Dictionary<string, Object>
                    {
                        { "ViewID", CurrentViewID },
                        { "ForPreviousYear", _forPreviousYear },
                        { "Items", items },
                        { "LockInfo", LockInfo }
                    });

                    Program.DoRefresh(Identity);

                    // The button and panel are disabled for the same reason as after a move right:
                    // the refresh that follows drops the selection.
                    btnLeft.Enabled = false;
                    scItems.Panel2.Enabled = false;

                    DoRefresh();
                }   // if
            });
        }   // method MoveLeft

        private void AutoResizeColumns()
        {
            log.FunctionTraceLevel(2, () =>
            {
                lvItems.BeginUpdate();
                try
                {
                    // When a list is empty it is sized to its headers, since sizing to content
                    // would leave nothing to measure. The Mapped column holds only Yes or No, so
                    // it is always header-sized.
                    if (lvItems.Items.Count == 0)
                    {
                        lvItems.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                    else
                    {
                        lvItems.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
                        lvItems.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.HeaderSize);
                    }   // if-else
                }   // try
                finally
                {
                    lvItems.EndUpdate();
                }   // try-finally

                lvAvailable.BeginUpdate();
                try
                {
                    lvAvailable.AutoResizeColumns(lvAvailable.Items.Count == 0 ? ColumnHeaderAutoResizeStyle.HeaderSize : ColumnHeaderAutoResizeStyle.ColumnContent);
                }   // try
                finally
                {
                    lvAvailable.EndUpdate();
                }   // try-finally

                lvMapped.BeginUpdate();
                try
                {
                    lvMapped.AutoResizeColumns(lvMapped.Items.Count == 0 ? ColumnHeaderAutoResizeStyle.HeaderSize : ColumnHeaderAutoResizeStyle.ColumnContent);
                }   // try
                finally
                {
                    lvMapped.EndUpdate();
                }   // try-finally
            });
        }   // method AutoResizeColumns

        #region Events
        private void btnClose_Click(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    // Returns OK when no available CT items remain, and Cancel otherwise.
                    DialogResult = ThisCTIs.Count == 0 ? DialogResult.OK : DialogResult.Cancel;
                    Close();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method btnClose_Click

        private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    // lvMapped is rebuilt on every selection change. With no selection, the right
                    // panel is disabled and the mapped list stays empty.
                    lvMapped.BeginUpdate();
                    try
                    {
                        lvMapped.Items.Clear();

                        if (lvItems.SelectedItems.Count > 0)
                        {
                            scItems.Panel2.Enabled = true;
                            MapInfo DISBSItem = (MapInfo)lvItems.SelectedItems[0].Tag;

                            // Because lvItems is sorted, its row index does not match the index in
                            // ThisDISBSIs. The match is therefore made by ID, which gives the
                            // index into ThisMIs.
                            for (int i = 0; i < ThisDISBSIs.Count; i++)
                            {
                                if (ThisDISBSIs[i].ID == DISBSItem.ID)
                                {
                                    foreach (MapInfo item in ThisMIs[i])
                                    {
                                        ListViewItem lvi = new ListViewItem(item.Name)
                                        {
                                            Tag = item
                                        };
                                        lvMapped.Items.Add(lvi);
                                    }   // foreach
                                    break;
                                }   // if
                            }   // for
                        }
                        else
                            scItems.Panel2.Enabled = false;
                    }   // try
                    finally
                    {
                        lvMapped.EndUpdate();
                    }   // try-finally

                    AutoResizeColumns();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method lvItems_SelectedIndexChanged

        private void lvAvailable_SelectedIndexChanged(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    // Selecting on one side turns off the opposite move button, so only one
                    // direction can be used at a time.
                    btnRight.Enabled = Editable && lvAvailable.SelectedItems.Count > 0;
                    btnLeft.Enabled = false;
                    AutoResizeColumns();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method lvAvailable_SelectedIndexChanged

        private void lvMapped_SelectedIndexChanged(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    // This mirrors the available-list handler: a mapped selection enables only the
                    // left move, and only when the form is editable.
                    btnLeft.Enabled = Editable && lvMapped.SelectedItems.Count > 0;
                    btnRight.Enabled = false;
                    AutoResizeColumns();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method lvMapped_SelectedIndexChanged

        private void btnRight_Click(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    MoveRight();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method btnRight_Click

        private void btnLeft_Click(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    MoveLeft();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method btnLeft_Click

        private void lvAvailable_ItemActivate(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    // Double-clicking an available item maps it, but only when editable. MoveRight
                    // itself does not check Editable.
                    if (Editable)
                        MoveRight();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method lvAvailable_ItemActivate

        private void lvMapped_ItemActivate(object sender, EventArgs e)
        {
            log.FunctionTraceLevel(2, () =>
            {
                try
                {
                    // Double-clicking a mapped item unmaps it, under the same Editable check.
                    if (Editable)
                        MoveLeft();
                }   // try
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }   // try
            }, new { sender, e });
        }   // method lvMapped_ItemActivate

        private void btnPriorYearItems_Click(object sender, EventArgs e) => log.FunctionTraceLevel(2, () =>
        {
            // Yes means overwrite existing mappings, No means keep them, and Cancel returns before
            // any server call is made.
            var result = XtraMessageBox.Show(
                "RenveFen can attempt to automatically map prior year items, based on current year items." +
                "  Would you like to overwrite any existing prior mappings if another match is found?" +
                "\n\nClick \"Yes\" to attempt to match items and overwrite similar existing mappings.." +
                "\nClick \"No\" to attempt to match items, but not overwrite any similar existing mappings..." +
                "\nClick \"Cancel\" to cancel attempting to match prior year items.",
                "Try and automatically map prior year items...",
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question);

            if (result == DialogResult.Cancel)
                return;

            bool overwrite = result == DialogResult.Yes;
            try
            {
            // This request carries only ViewID and Overwrite. After it returns, Program and this
            // form are both refreshed to show the new mappings.
            _=RenveFen.Client.Helpers.Utils.ServerPostCall<string>("DISBS/TryMapPriorYearItems",
                new Dictionary<string, Object> 
                { 
                    { "ViewID", CurrentViewID }, 
                    { "Overwrite", overwrite } 
                });

            Program.DoRefresh(Identity);

            DoRefresh();
            }   // try
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }   // try
        }, new {sender, e});
        #endregion // Events

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            log.FunctionTraceLevel(2, () =>
            {
                // Designer components are disposed only on an explicit dispose, and only when the
                // container was created.
                if (disposing && components != null)
                {
                    components.Dispose();
                }   // if
                base.Dispose(disposing);
            }, new { disposing });
        }   // method Dispose
        #endregion // Dispose

        #region Component Designer generated code

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            log.FunctionTraceLevel(2, () =>
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DISBSMapping));
                this.btnClose = new System.Windows.Forms.Button();
                this.mainPanel = new System.Windows.Forms.Panel();
                this.scItems = new System.Windows.Forms.SplitContainer();
                this.lvItems = new System.Windows.Forms.ListView();
                this.Item = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
                this.Mapped = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
                this.tlpMap = new System.Windows.Forms.TableLayoutPanel();
                this.lvMapped = new System.Windows.Forms.ListView();
                this.CTMappedItem = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
                this.lvAvailable = new System.Windows.Forms.ListView();
                this.CTItem = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
                this.btnRight = new System.Windows.Forms.Button();
                this.btnLeft = new System.Windows.Forms.Button();
                this.btnPriorYearItems = new System.Windows.Forms.Button();
                this.mainPanel.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.scItems)).BeginInit();
                this.scItems.Panel1.SuspendLayout();
                this.scItems.Panel2.SuspendLayout();
                this.scItems.SuspendLayout();
                this.tlpMap.SuspendLayout();
                this.SuspendLayout();
                // 
                // btnClose
                // 
                this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                this.btnClose.Location = new System.Drawing.Point(601, 288);
                this.btnClose.Name = "btnClose";
                this.btnClose.Size = new System.Drawing.Size(75, 23);
                this.btnClose.TabIndex = 1;
                this.btnClose.Text = "Close";
                this.btnClose.UseVisualStyleBackColor = true;
                this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
                // 
                // mainPanel
                // 
                this.mainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
                this.mainPanel.Controls.Add(this.scItems);
                this.mainPanel.Location = new System.Drawing.Point(12, 12);
                this.mainPanel.Name = "mainPanel";
                this.mainPanel.Size = new System.Drawing.Size(668, 270);
                this.mainPanel.TabIndex = 3;
                // 
                // scItems
                // 
                this.scItems.Dock = System.Windows.Forms.DockStyle.Fill;
                this.scItems.Location = new System.Drawing.Point(0, 0);
                this.scItems.Name = "scItems";
                // 
                // scItems.Panel1
                // 
                this.scItems.Panel1.Controls.Add(this.lvItems);
                // 
                // scItems.Panel2
                // 
                this.scItems.Panel2.Controls.Add(this.tlpMap);
                this.scItems.Panel2.Enabled = false;
                this.scItems.Size = new System.Drawing.Size(668, 270);
                this.scItems.SplitterDistance = 226;
                this.scItems.TabIndex = 0;
                // 
                // lvItems
                // 
                this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                    this.Item,
                    this.Mapped});
                this.lvItems.Dock = System.Windows.Forms.DockStyle.Fill;
                this.lvItems.FullRowSelect = true;
                this.lvItems.HideSelection = false;
                this.lvItems.Location = new System.Drawing.Point(0, 0);
                this.lvItems.MultiSelect = false;
                this.lvItems.Name = "lvItems";
                this.lvItems.Size = new System.Drawing.Size(226, 270);
                this.lvItems.Sorting = System.Windows.Forms.SortOrder.Ascending;
                this.lvItems.TabIndex = 0;
                this.lvItems.UseCompatibleStateImageBehavior = false;
                this.lvItems.View = System.Windows.Forms.View.Details;
                this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
                // 
                // Item
                // 
                this.Item.Text = "Item";
                this.Item.Width = 150;
                // 
                // Mapped
                // 
                this.Mapped.Text = "Mapped";
                // 
                // tlpMap
                // 
                this.tlpMap.ColumnCount = 3;
                this.tlpMap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
                this.tlpMap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
                this.tlpMap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
                this.tlpMap.Controls.Add(this.lvMapped, 2, 0);
                this.tlpMap.Controls.Add(this.lvAvailable, 0, 0);
                this.tlpMap.Controls.Add(this.btnRight, 1, 1);
                this.tlpMap.Controls.Add(this.btnLeft, 1, 2);
                this.tlpMap.Dock = System.Windows.Forms.DockStyle.Fill;
                this.tlpMap.Location = new System.Drawing.Point(0, 0);
                this.tlpMap.Name = "tlpMap";
                this.tlpMap.RowCount = 4;
                this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
                this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
                this.tlpMap.Size = new System.Drawing.Size(438, 270);
                this.tlpMap.TabIndex = 0;
                // 
                // lvMapped
                // 
                this.lvMapped.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                    this.CTMappedItem});
                this.lvMapped.Dock = System.Windows.Forms.DockStyle.Fill;
                this.lvMapped.FullRowSelect = true;
                this.lvMapped.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                this.lvMapped.HideSelection = false;
                this.lvMapped.Location = new System.Drawing.Point(247, 3);
                this.lvMapped.Name = "lvMapped";
                this.tlpMap.SetRowSpan(this.lvMapped, 4);
                this.lvMapped.Size = new System.Drawing.Size(188, 264);
                this.lvMapped.Sorting = System.Windows.Forms.SortOrder.Ascending;
                this.lvMapped.TabIndex = 3;
                this.lvMapped.UseCompatibleStateImageBehavior = false;
                this.lvMapped.View = System.Windows.Forms.View.Details;
                this.lvMapped.ItemActivate += new System.EventHandler(this.lvMapped_ItemActivate);
                this.lvMapped.SelectedIndexChanged += new System.EventHandler(this.lvMapped_SelectedIndexChanged);
                // 
                // CTMappedItem
                // 
                this.CTMappedItem.Text = "Mapped";
                this.CTMappedItem.Width = 170;
                // 
                // lvAvailable
                // 
                this.lvAvailable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                    this.CTItem});
                this.lvAvailable.Dock = System.Windows.Forms.DockStyle.Fill;
                this.lvAvailable.FullRowSelect = true;
                this.lvAvailable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                this.lvAvailable.HideSelection = false;
                this.lvAvailable.Location = new System.Drawing.Point(3, 3);
                this.lvAvailable.Name = "lvAvailable";
                this.tlpMap.SetRowSpan(this.lvAvailable, 4);
                this.lvAvailable.Size = new System.Drawing.Size(188, 264);
                this.lvAvailable.Sorting = System.Windows.Forms.SortOrder.Ascending;
                this.lvAvailable.TabIndex = 0;
                this.lvAvailable.UseCompatibleStateImageBehavior = false;
                this.lvAvailable.View = System.Windows.Forms.View.Details;
                this.lvAvailable.ItemActivate += new System.EventHandler(this.lvAvailable_ItemActivate);
                this.lvAvailable.SelectedIndexChanged += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
                // 
                // CTItem
                // 
                this.CTItem.Text = "Available";
                this.CTItem.Width = 170;
                // 
                // btnRight
                // 
                this.btnRight.Anchor = System.Windows.Forms.AnchorStyles.None;
                this.btnRight.Enabled = false;
                this.btnRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.btnRight.Location = new System.Drawing.Point(199, 107);
                this.btnRight.Name = "btnRight";
                this.btnRight.Size = new System.Drawing.Size(40, 25);
                this.btnRight.TabIndex = 1;
                this.btnRight.Text = "&>";
                this.btnRight.UseVisualStyleBackColor = true;
                this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
                // 
                // btnLeft
                // 
                this.btnLeft.Anchor = System.Windows.Forms.AnchorStyles.None;
                this.btnLeft.Enabled = false;
                this.btnLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.btnLeft.Location = new System.Drawing.Point(199, 138);
                this.btnLeft.Name = "btnLeft";
                this.btnLeft.Size = new System.Drawing.Size(40, 25);
                this.btnLeft.TabIndex = 2;
                this.btnLeft.Text = "&<";
                this.btnLeft.UseVisualStyleBackColor = true;
                this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
                // 
                // btnPriorYearItems
                // 
                this.btnPriorYearItems.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                this.btnPriorYearItems.Location = new System.Drawing.Point(12, 288);
                this.btnPriorYearItems.Name = "btnPriorYearItems";
                this.btnPriorYearItems.Size = new System.Drawing.Size(150, 23);
                this.btnPriorYearItems.TabIndex = 5;
                this.btnPriorYearItems.Text = "Try Map Prior Year Items...";
                this.btnPriorYearItems.UseVisualStyleBackColor = true;
                this.btnPriorYearItems.Click += new System.EventHandler(this.btnPriorYearItems_Click);
                // 
                // DISBSMapping
                // 
                this.Appearance.Options.UseFont = true;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(692, 323);
                this.Controls.Add(this.btnPriorYearItems);
                this.Controls.Add(this.mainPanel);
                this.Controls.Add(this.btnClose);
                this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("DISBSMapping.IconOptions.Icon")));
                this.MinimizeBox = false;
                this.MinimumSize = new System.Drawing.Size(600, 350);
                this.Name = "DISBSMapping";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Map Current Tax Calculation Items";
                this.Load += new System.EventHandler(this.DISBSMapping_Load);
                this.mainPanel.ResumeLayout(false);
                this.scItems.Panel1.ResumeLayout(false);
                this.scItems.Panel2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.scItems)).EndInit();
                this.scItems.ResumeLayout(false);
                this.tlpMap.ResumeLayout(false);
                this.ResumeLayout(false);
            }, new { });
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.SplitContainer scItems;
        private System.Windows.Forms.Button btnLeft;
        private System.Windows.Forms.Button btnRight;
        private System.Windows.Forms.TableLayoutPanel tlpMap;
        /// <summary>
        /// This list is single-select and sorted ascending, so its rows do not follow the order of
        /// ThisDISBSIs.
        /// </summary>
        private System.Windows.Forms.ListView lvItems;
        private System.Windows.Forms.ColumnHeader Item;
        private System.Windows.Forms.ColumnHeader Mapped;
        /// <summary>
        /// Multi-select is left at the ListView default, so several mapped items can be unmapped in
        /// one call.
        /// </summary>
        private System.Windows.Forms.ListView lvMapped;
        /// <summary>
        /// Multi-select is left at the default here too, so MoveRight can map several available
        /// items to one DISBS item at once.
        /// </summary>
        private System.Windows.Forms.ListView lvAvailable;
        private System.Windows.Forms.ColumnHeader CTMappedItem;
        private System.Windows.Forms.ColumnHeader CTItem;
        private System.Windows.Forms.Button btnPriorYearItems;
        #endregion
    }
}
