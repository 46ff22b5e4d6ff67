/*
 * Lets the user attach entries from a pool of available items to a chosen calculation item, and
 * detach them again, with every change made through server calls. On load, the lock and identity
 * are set and DoRefresh runs: LoadLists posts to the server, reads the parsed lists back out of
 * LocalData, and PopulateItems fills the left list and the available list. Selecting a left-hand
 * row fills the mapped list from the mapping list at the same index. Each move posts the selected
 * items to the server and then reloads everything. ThisDTIs and ThisMIs are kept in step by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
    /// <summary>
    /// Dialog built on GridBaseForm; the lock, LocalData, ThisLock and ThisCalculation it uses come
    /// from that base.
    /// </summary>
    public class TRDTMapping : GridBaseForm
    {
        /// <summary>
        /// Every member wraps its body in log.Indent with a traceLevel, so calls nest in the trace;
        /// the level is 1 for DoRefresh, 2 for most methods and 3 for the property accessors.
        /// </summary>
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TRDTMapping));

        #region Input

        private int currentCompanyID;

        /// <summary>
        /// Set before the form loads; TRDTMapping_Load copies it into LockInfo.ItemID.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                using (log.Indent(new Dictionary<string, string> { { "traceLevel", "3" } }))
                {
                    int companyID = this.currentCompanyID;
                    return companyID;
                }
            }

            set
            {
                using (log.Indent(new Dictionary<string, string> { { "traceLevel", "3" } }, new { value }))
                {
                    this.currentCompanyID = value;
                }
            }
        }


        private int currentCalculationID;

        /// <summary>
        /// Sent as TRYearID in the load and map calls and stored in the form identity, so it must
        /// be set before the form loads.
        /// </summary>
        public int CurrentCalculationID
        {
            get
            {
                using (log.Indent(new Dictionary<string, string> { { "traceLevel", "3" } }))
                {
                    int calculationID = this.currentCalculationID;
                    return calculationID;
                }
            }

            set
            {
                using (log.Indent(new Dictionary<string, string> { { "traceLevel", "3" } }, new { value }))
                {
                    this.currentCalculationID = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Items not yet mapped, shown in lvAvailable and read from LocalData["CTInfos"];
        /// btnClose_Click uses its count to choose the dialog result.
        /// </summary>
        private List<MapInfo> ThisCTIs;
        /// <summary>
        /// ThisMIs[i] holds the mappings of ThisDTIs[i]; PopulateItems and
        /// lvItems_SelectedIndexChanged depend on this index pairing.
        /// </summary>
        private List<DTCInfo> ThisDTIs;
        private List<List<MapInfo>> ThisMIs;

        /// <summary>
        /// Copied from ThisCalculation in Workflow; it gates both move buttons and the double-click
        /// moves.
        /// </summary>
        private Boolean Editable;

        public TRDTMapping()
        {
            InitializeComponent();
            // Double buffering cuts flicker while the lists are cleared and refilled.
            DoubleBuffered = true;
        }

        private void TRDTMapping_Load(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    // The lock fields must be filled before DoRefresh, because LoadLists sends
                    // LockInfo with its first server call.
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    LockInfo.Screen = "TRDTMap";
                    // Identifies this window by tax year; the move methods pass Identity to
                    // Program.DoRefresh after each change.
                    this._identity = new Dictionary<string, string> { { "TRYearID", CurrentCalculationID.ToString() }, { "Window", "TRDTMapping" } };
                    DoRefresh();
                }
                catch (Exception ex)
                {
                    // Load errors go to the shared handler instead of escaping the Load event.
                    Program.HandleError(ex);
                }
            }
        }

        #region Form Load Methods

        /// <summary>
        /// Order matters: LoadLists fills the fields that PopulateItems reads.
        /// </summary>
        public override void DoRefresh()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "1" } }))
            {
                base.DoRefresh();
                LoadLists();
                PopulateItems();
            }
        }
        /// <summary>
        /// Adds the lists that LoadLists reads. It reads CTInfos from "ctil", then visits each
        /// DTCInfo element under "dtil" and reads that item and its own "mil" list together. So a
        /// file with two elements, the second with three mappings, yields dtis[1] paired with a
        /// three-entry mis[1].
        /// </summary>
        protected override Dictionary<string, Object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { data }))
            {
                var LocalData = base.ProcessUpdateLocalData(data);
                LocalData["CTInfos"] = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(data, "ctil");
                // This first instance is only used for its XmlElementName in the XPath; the loop
                // replaces it.
                DTCInfo dti = new DTCInfo();
                List<DTCInfo> dtis = new List<DTCInfo>();
                List<List<MapInfo>> mis = new List<List<MapInfo>>();
                foreach (XPathNavigator dtiData in data.Select("dtil/" + dti.XmlElementName))
                {
                    dti = XmlHelpers.CreateFromXML<DTCInfo>(dtiData);
                    dtis.Add(dti);

                    List<MapInfo> mi = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(dtiData, "mil");
                    mis.Add(mi);
                }
                LocalData["DTInfos"] = dtis;
                LocalData["MapInfos"] = mis;

                // Parsed with a null element name; nothing in this class reads TRYear.
                LocalData["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data, null);

                return (LocalData);
            }
        }

        private void LoadLists()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }))
            {
                // Fetches the mapping data with the current lock and the user's roles; the
                // returned XML is parsed into LocalData.
                ParseReceivedXML(Utils.ServerPostCall<String>("TRDTC/GetDTMappingXML", 
                    new Dictionary<String, Object>{{"TRYearID", CurrentCalculationID},
                    { "LockInfo", LockInfo },
                    { "Roles", Program.Roles }
                    }));
                // Keeps the lock ID from the server so the later MapItems and UnmapItems calls
                // send the same lock.
                LockInfo.LockID = ThisLock.ID;
                // These casts depend on ProcessUpdateLocalData storing exactly these types under
                // these keys.
                ThisCTIs = (List<MapInfo>)LocalData["CTInfos"];
                ThisDTIs = (List<DTCInfo>)LocalData["DTInfos"];
                ThisMIs = (List<List<MapInfo>>)LocalData["MapInfos"];
                // Runs after parsing because it reads ThisCalculation from the freshly loaded
                // data.
                Workflow();
            } 
        }
        private void Workflow()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }))
            {
                Editable = ThisCalculation.Editable;
            }
        }
        private void PopulateItems()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }))
            {
                // lvMapped belongs to the old lvItems selection, which is lost when lvItems is
                // rebuilt below, so it is emptied here.
                lvMapped.Items.Clear();

                lvItems.BeginUpdate();
                try
                {
                    lvItems.Items.Clear();
                    for (int i = 0; i < ThisDTIs.Count; i++)
                    {
                        DTCInfo dti = ThisDTIs[i];
                        var mi = ThisMIs[i];
                        ListViewItem lvi = new ListViewItem(dti.Name);
                        // The Mapped column reads "No" when the item's paired mapping list is
                        // empty and "Yes" otherwise.
                        if (mi.Count == 0)
                        {
                            lvi.SubItems.Add("No");
                        }
                        else
                        {
                            lvi.SubItems.Add("Yes");
                        }
                        // The DTCInfo in Tag is what MoveRight and the selection handler read
                        // back.
                        lvi.Tag = dti;
                        lvItems.Items.Add(lvi);
                    }
                }
                finally
                {
                    lvItems.EndUpdate();
                }

                lvAvailable.BeginUpdate();
                try
                {
                    lvAvailable.Items.Clear();
                    for (int i = 0; i < ThisCTIs.Count; i++)
                    {
                        MapInfo ci = ThisCTIs[i];
                        ListViewItem lvi = new ListViewItem(ci.Name);
                        lvi.Tag = ci;
                        lvAvailable.Items.Add(lvi);
                    }
                }
                finally
                {
                    lvAvailable.EndUpdate();
                }

                AutoResizeColumns();
                // Buttons follow Editable here even with nothing selected; MoveRight and MoveLeft
                // check their own selection counts before acting.
                btnLeft.Enabled = Editable;
                btnRight.Enabled = Editable;
            }
        }

        /// <summary>
        /// Maps the selected available items to the item selected in lvItems. It relies on an
        /// lvItems row being selected, which holds because lvAvailable sits in scItems.Panel2, and
        /// that panel is enabled only while lvItems has a selection.
        /// </summary>
        private void MoveRight()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }))
            {
                if (lvAvailable.SelectedItems.Count > 0)
                {
                    DTCInfo dti = (DTCInfo)lvItems.SelectedItems[0].Tag;
                    var ciArray = new List<MapInfo>();
                    foreach (ListViewItem li in lvAvailable.SelectedItems)
                    {
                        var ci = (MapInfo)li.Tag;
                        ciArray.Add(ci);
                    }
                    // The server reply is ignored. All selected available items go in one call,
                    // keyed by the chosen item's ID.
                    Utils.ServerPostCall<String>("TRDTC/MapItems", new Dictionary<string, object> { { "TRYearID", CurrentCalculationID }, { "TRDTCalculationItemID", dti.ID }, { "Items", ciArray }, { "LockInfo", LockInfo } });
                    // Other open windows with this identity are refreshed before this one reloads
                    // itself.
                    Program.DoRefresh(Identity);
                    
                    // The reload clears every selection, so the button and the mapping panel are
                    // switched off to match.
                    btnRight.Enabled = false;
                    scItems.Panel2.Enabled = false;

                    DoRefresh();
                }
            }
        }
        private void MoveLeft()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }))
            {
                if (lvMapped.SelectedItems.Count > 0)
                {
                    var ciArray = new List<MapInfo>();
                    foreach (ListViewItem li in lvMapped.SelectedItems)
                    {
                        var ci = (MapInfo)li.Tag;
                        ciArray.Add(ci);
                    }
                    // Only the mapped items and the lock are sent, so no item or year ID is
                    // included.
                    Utils.ServerPostCall<String>("TRDTC/UnmapItems", new Dictionary<string, object> { { "Items", ciArray }, { "LockInfo", LockInfo } });
                    Program.DoRefresh(Identity);

                    btnLeft.Enabled = false;
                    scItems.Panel2.Enabled = false;

                    DoRefresh();
                }
            }
        }

        /// <summary>
        /// Empty lists are sized to their headers so the columns stay readable. Filled lists are
        /// sized to their content, except the Mapped column of lvItems: it holds only "Yes" or "No"
        /// and is sized to its header.
        /// </summary>
        private void AutoResizeColumns()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }))
            {
                lvItems.BeginUpdate();
                try
                {
                    if (lvItems.Items.Count == 0)
                    {
                        lvItems.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                    else
                    {
                        lvItems.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
                        lvItems.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                }
                finally
                {
                    lvItems.EndUpdate();
                }

                lvAvailable.BeginUpdate();
                try
                {
                    if (lvAvailable.Items.Count == 0)
                    {
                        lvAvailable.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                    else
                    {
                        lvAvailable.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                    }
                }
                finally
                {
                    lvAvailable.EndUpdate();
                }

                lvMapped.BeginUpdate();
                try
                {
                    if (lvMapped.Items.Count == 0)
                    {
                        lvMapped.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                    else
                    {
                        lvMapped.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                    }
                }
                finally
                {
                    lvMapped.EndUpdate();
                }
            }
        }
        #endregion

        #region Event Handlers

        private void btnClose_Click(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    // OK only when every available item has been mapped (count 0); with items
                    // left, for example 2, the result is Cancel.
                    if (ThisCTIs.Count == 0)
                    {
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        DialogResult = DialogResult.Cancel;
                    }
                    Close();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Rebuilds lvMapped for the single selected row; lvItems has MultiSelect off. The row is
        /// matched by ID in ThisDTIs, and the same index is then used in ThisMIs. The loop stops at
        /// the first match.
        /// </summary>
        private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    lvMapped.BeginUpdate();
                    try
                    {
                        lvMapped.Items.Clear();
                        if (lvItems.SelectedItems.Count > 0)
                        {
                            scItems.Panel2.Enabled = true;
                            var dti = (DTCInfo)(lvItems.SelectedItems[0]).Tag;
                            for (int i = 0; i < ThisDTIs.Count; i++)
                            {
                                if (ThisDTIs[i].ID == dti.ID)
                                {
                                    var ci = ThisMIs[i];
                                    for (int j = 0; j < ci.Count; j++)
                                    {
                                        ListViewItem mi = new ListViewItem(ci[j].Name);
                                        mi.Tag = ci[j];
                                        lvMapped.Items.Add(mi);
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no row selected, the mapping panel is disabled, which keeps
                            // MoveRight from being reached without a target item.
                            scItems.Panel2.Enabled = false;
                        }
                    }
                    finally
                    {
                        lvMapped.EndUpdate();
                    }
                    AutoResizeColumns();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void lvAvailable_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    // Selecting on one side disables the other side's button, so only one move
                    // direction is offered at a time.
                    btnRight.Enabled = Editable && (lvAvailable.SelectedItems.Count > 0);
                    btnLeft.Enabled = false;
                    AutoResizeColumns();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void lvMapped_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    // Same rule as lvAvailable: the left move is allowed only when editable and
                    // something is selected.
                    btnLeft.Enabled = Editable && (lvMapped.SelectedItems.Count > 0);
                    btnRight.Enabled = false;
                    AutoResizeColumns();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    MoveRight();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void btnLeft_Click(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    MoveLeft();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// ItemActivate (double-click or Enter on an item) moves items only when the calculation is
        /// editable; the buttons enforce the same rule through their Enabled state.
        /// </summary>
        private void lvAvailable_ItemActivate(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    if (Editable)
                    {
                        MoveRight();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Activating mapped items unmaps them, under the same Editable rule.
        /// </summary>
        private void lvMapped_ItemActivate(object sender, EventArgs e)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { sender, e }))
            {
                try
                {
                    if (Editable)
                    {
                        MoveLeft();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Disposes the designer container when disposing from code, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }, new { disposing }))
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        #region Generated by Designer

        /// <summary>
        /// Builds the layout. scItems splits lvItems from tlpMap. tlpMap has two 50% columns around
        /// a 50-pixel middle column holding the arrow buttons, with padding rows above and below.
        /// Panel2 and both buttons start disabled until there is a selection.
        /// </summary>
        private void InitializeComponent()
        {
            using (log.Indent(new Dictionary<string, string> { { "traceLevel", "2" } }))
            {
                btnClose = new Button();
                mainPanel = new Panel();
                scItems = new SplitContainer();
                lvItems = new ListView();
                Item = new ColumnHeader();
                Mapped = new ColumnHeader();
                tlpMap = new TableLayoutPanel();
                lvMapped = new ListView();
                CTMappedItem = new ColumnHeader();
                lvAvailable = new ListView();
                CTItem = new ColumnHeader();
                btnRight = new Button();
                btnLeft = new Button();
                mainPanel.SuspendLayout();
                scItems.Panel1.SuspendLayout();
                scItems.Panel2.SuspendLayout();
                scItems.SuspendLayout();
                tlpMap.SuspendLayout();
                this.SuspendLayout();
                // 
                // btnClose
                // 
                btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnClose.Location = new Point(601, 288);
                btnClose.Name = "btnClose";
                btnClose.Size = new Size(75, 23);
                btnClose.TabIndex = 1;
                btnClose.Text = "Close";
                btnClose.UseVisualStyleBackColor = true;
                btnClose.Click += new EventHandler(btnClose_Click);
                // 
                // mainPanel
                // 
                mainPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                mainPanel.Controls.Add(scItems);
                mainPanel.Location = new Point(12, 12);
                mainPanel.Name = "mainPanel";
                mainPanel.Size = new Size(668, 270);
                mainPanel.TabIndex = 3;
                // 
                // scItems
                // 
                scItems.Dock = DockStyle.Fill;
                scItems.Location = new Point(0, 0);
                scItems.Name = "scItems";
                // 
                // scItems.Panel1
                // 
                scItems.Panel1.Controls.Add(lvItems);
                // 
                // scItems.Panel2
                // 
                scItems.Panel2.Controls.Add(tlpMap);
                scItems.Panel2.Enabled = false;
                scItems.Size = new Size(668, 270);
                scItems.SplitterDistance = 226;
                scItems.TabIndex = 0;
                // 
                // lvItems
                // 
                lvItems.Columns.AddRange(new ColumnHeader[] { Item, Mapped });
                lvItems.Dock = DockStyle.Fill;
                lvItems.FullRowSelect = true;
                lvItems.HideSelection = false;
                lvItems.Location = new Point(0, 0);
                lvItems.MultiSelect = false;
                lvItems.Name = "lvItems";
                lvItems.Size = new Size(226, 270);
                lvItems.TabIndex = 0;
                lvItems.UseCompatibleStateImageBehavior = false;
                lvItems.View = View.Details;
                lvItems.SelectedIndexChanged += new EventHandler(lvItems_SelectedIndexChanged);
                // 
                // Item
                // 
                Item.Text = "Item";
                Item.Width = 150;
                // 
                // Mapped
                // 
                Mapped.Text = "Mapped";
                // 
                // tlpMap
                // 
                tlpMap.ColumnCount = 3;
                tlpMap.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                tlpMap.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
                tlpMap.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                tlpMap.Controls.Add(lvMapped, 2, 0);
                tlpMap.Controls.Add(lvAvailable, 0, 0);
                tlpMap.Controls.Add(btnRight, 1, 1);
                tlpMap.Controls.Add(btnLeft, 1, 2);
                tlpMap.Dock = DockStyle.Fill;
                tlpMap.Location = new Point(0, 0);
                tlpMap.Name = "tlpMap";
                tlpMap.RowCount = 4;
                tlpMap.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                tlpMap.RowStyles.Add(new RowStyle());
                tlpMap.RowStyles.Add(new RowStyle());
                tlpMap.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                tlpMap.Size = new Size(438, 270);
                tlpMap.TabIndex = 0;
                // 
                // lvMapped
                // 
                lvMapped.Columns.AddRange(new ColumnHeader[] { CTMappedItem });
                lvMapped.Dock = DockStyle.Fill;
                lvMapped.FullRowSelect = true;
                lvMapped.HeaderStyle = ColumnHeaderStyle.Nonclickable;
                lvMapped.HideSelection = false;
                lvMapped.Location = new Point(247, 3);
                lvMapped.Name = "lvMapped";
                tlpMap.SetRowSpan(lvMapped, 4);
                lvMapped.Size = new Size(188, 264);
                lvMapped.TabIndex = 3;
                lvMapped.UseCompatibleStateImageBehavior = false;
                lvMapped.View = View.Details;
                lvMapped.ItemActivate += new EventHandler(lvMapped_ItemActivate);
                lvMapped.SelectedIndexChanged += new EventHandler(lvMapped_SelectedIndexChanged);
                // 
                // CTMappedItem
                // 
                CTMappedItem.Text = "Mapped";
                CTMappedItem.Width = 170;
                // 
                // lvAvailable
                // 
                lvAvailable.Columns.AddRange(new ColumnHeader[] { CTItem });
                lvAvailable.Dock = DockStyle.Fill;
                lvAvailable.FullRowSelect = true;
                lvAvailable.HeaderStyle = ColumnHeaderStyle.Nonclickable;
                lvAvailable.HideSelection = false;
                lvAvailable.Location = new Point(3, 3);
                lvAvailable.Name = "lvAvailable";
                tlpMap.SetRowSpan(lvAvailable, 4);
                lvAvailable.Size = new Size(188, 264);
                lvAvailable.TabIndex = 0;
                lvAvailable.UseCompatibleStateImageBehavior = false;
                lvAvailable.View = View.Details;
                lvAvailable.ItemActivate += new EventHandler(lvAvailable_ItemActivate);
                lvAvailable.SelectedIndexChanged += new EventHandler(lvAvailable_SelectedIndexChanged);
                // 
                // CTItem
                // 
                CTItem.Text = "Available";
                CTItem.Width = 170;
                // 
                // btnRight
                // 
                btnRight.Anchor = AnchorStyles.None;
                btnRight.Enabled = false;
                btnRight.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
                btnRight.Location = new Point(199, 107);
                btnRight.Name = "btnRight";
                btnRight.Size = new Size(40, 25);
                btnRight.TabIndex = 1;
                btnRight.Text = "&>";
                btnRight.UseVisualStyleBackColor = true;
                btnRight.Click += new EventHandler(btnRight_Click);
                // 
                // btnLeft
                // 
                btnLeft.Anchor = AnchorStyles.None;
                btnLeft.Enabled = false;
                btnLeft.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
                btnLeft.Location = new Point(199, 138);
                btnLeft.Name = "btnLeft";
                btnLeft.Size = new Size(40, 25);
                btnLeft.TabIndex = 2;
                btnLeft.Text = "&<";
                btnLeft.UseVisualStyleBackColor = true;
                btnLeft.Click += new EventHandler(btnLeft_Click);
                // 
                // TRDTMapping
                // 
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.ClientSize = new Size(692, 323);
                this.Controls.Add(mainPanel);
                this.Controls.Add(btnClose);
                this.Text = "Map Movement in Current Tax Calculation";
                this.MinimizeBox = false;
                this.MinimumSize = new Size(600, 350);
                this.Name = "TRDTMapping";
                this.StartPosition = FormStartPosition.CenterParent;
                this.Load += new EventHandler(TRDTMapping_Load);
                mainPanel.ResumeLayout(false);
                scItems.Panel1.ResumeLayout(false);
                scItems.Panel2.ResumeLayout(false);
                scItems.ResumeLayout(false);
                tlpMap.ResumeLayout(false);
                this.ResumeLayout(false);
            }
        }
        #endregion
        private Button btnClose;
        private Panel mainPanel;
        /// <summary>
        /// Panel1 holds lvItems; Panel2 holds the available and mapped lists with the arrow buttons
        /// and is toggled by the selection handlers.
        /// </summary>
        private SplitContainer scItems;
        private Button btnLeft;
        private Button btnRight;
        private TableLayoutPanel tlpMap;
        /// <summary>
        /// Single-select list of calculation items; each Tag is a DTCInfo.
        /// </summary>
        private ListView lvItems;
        private ColumnHeader Item;
        private ColumnHeader Mapped;
        /// <summary>
        /// Mappings of the selected lvItems row; each Tag is a MapInfo sent to UnmapItems.
        /// </summary>
        private ListView lvMapped;
        /// <summary>
        /// Multi-select pool of unmapped items; each Tag is a MapInfo sent to MapItems.
        /// </summary>
        private ListView lvAvailable;
        private ColumnHeader CTMappedItem;
        private ColumnHeader CTItem;
        private IContainer components;
        #endregion
    }
}
