/*
 * Shows a dialog for mapping entries from an available list onto entries of a second list. The
 * work runs through a server round trip. On load the lock and window identity are set, then
 * DoRefresh posts to the server. The returned XML is parsed into three lists (available entries,
 * target entries, and per-target mapped entries), and the list views are rebuilt from them. Each
 * move posts the selection to the server and then reloads everything, so the screen always
 * reflects server state rather than local edits. ThisDSMIs and ThisMIs are parallel lists: index i
 * of each describes the same target row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;

using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DISBS
{
    /// <summary>
    /// Form that displays negative income allocations by income category
    /// </summary>
    public class DISBSSplitMapping : GridBaseForm
    {
        #region Local Variables

        /// <summary>
        /// ID of selected company
        /// </summary>
        public int CurrentCompanyID { get; set; }
        /// <summary>
        /// ID of selected tax period
        /// </summary>
        public int CurrentTaxPeriodID { get; set; }
        /// <summary>
        /// ID of selected DISBS calculation
        /// </summary>
        public int CurrentViewID { get; set; }

        /// <summary>
        /// List of available income categories (left hand side of mapping screen)
        /// </summary>
        private List<MapInfo> ThisICs;
        /// <summary>
        /// List of negative income categories (top half of right hand side of mapping screen)
        /// </summary>
        private List<MapInfo> ThisDSMIs;
        /// <summary>
        /// List of mapped income categories (bottom have of right hand side of mapping screen)
        /// </summary>
        private List<List<MapInfo>> ThisMIs;
        /// <summary>
        /// Is this DISBS calculation editable by user
        /// </summary>
        bool Editable;

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.SplitContainer scItems;
        private System.Windows.Forms.Button btnLeft;
        private System.Windows.Forms.Button btnRight;
        private System.Windows.Forms.TableLayoutPanel tlpMap;
        private System.Windows.Forms.ListView lvItems;
        private System.Windows.Forms.ColumnHeader Item;
        private System.Windows.Forms.ColumnHeader Mapped;
        private System.Windows.Forms.ListView lvMapped;
        private System.Windows.Forms.ListView lvAvailable;
        private System.Windows.Forms.ColumnHeader CTMappedItem;
        private System.Windows.Forms.ColumnHeader CTItem;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        public DISBSSplitMapping()
        {
            InitializeComponent();

            // Double buffering reduces flicker while the list views are cleared and refilled on
            // each refresh.
            DoubleBuffered = true;
        }

        /// <summary>
        /// Event hit when form loads
        /// </summary>
        private void DISBSSplitMapping_Load(object sender, EventArgs e)
        {
            try
            {
                // The lock fields must be set before DoRefresh, because LoadLists sends LockInfo
                // to the server. LockID is filled in only after the reply arrives.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "DISBSSplMap";

                // Identifies this window by tax period and window name; the moves pass Identity to
                // Program.DoRefresh after each server change.
                _identity = new Dictionary<string, string>()
                {
                    { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                    { "Window", "DISBSSplitMapping" }
                };

                // LoadLists and PopulateItems rethrow their exceptions, so a failed first load
                // ends up in the handler below.
                DoRefresh();
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Gets and populates the data to be displayed
        /// </summary>
        public override void DoRefresh()
        {
            // The order matters: LoadLists must fill ThisICs, ThisDSMIs and ThisMIs before
            // PopulateItems reads them. On the first load those fields are still null.
            base.DoRefresh();
            LoadLists();
            PopulateItems();
        }

        /// <summary>
        /// Once data is retrieved and parsed this processes that converted data to get it ready for users
        /// </summary>
        /// <param name="data"></param>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Starts from the base result so that entries added by the base class are kept
            // alongside the three lists added here.
            Dictionary<string, object> TheLocalData = base.ProcessUpdateLocalData(data);

            // The flat list of available entries comes from the "icil" element and feeds the
            // left-hand list view.
            TheLocalData["ICInfos"] = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(data, "icil");

            // This first instance exists only to supply XmlElementName for the XPath below; inside
            // the loop it is replaced by each parsed row.
            MapInfo mi = new MapInfo();
            List<MapInfo> miil = new List<MapInfo>();
            List<List<MapInfo>> mimil = new List<List<MapInfo>>();

            // Each row under "dsmil" adds one target entry to miil and its nested "mil" list to
            // mimil, keeping both lists the same length and order. For example, two rows, the
            // first with three "mil" children and the second with none, give miil of 2 entries and
            // mimil of [3 entries, empty list].
            foreach (XPathNavigator row in data.Select("dsmil/" + mi.XmlElementName))
            {
                mi = XmlHelpers.CreateFromXML<MapInfo>(row);
                miil.Add(mi);

                List<MapInfo> mil = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(row, "mil");
                mimil.Add(mil);
            }

            // These key names and value types must match the casts in LoadLists, which read them
            // back from LocalData.
            TheLocalData["DSMInfos"] = miil;
            TheLocalData["MapInfos"] = mimil;


            return TheLocalData;
        }
        #endregion

        #region Data Manipulation

        /// <summary>
        /// Loads the lists with required information
        /// </summary>
        private void LoadLists()
        {
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    { "ViewID", CurrentViewID },
                    {"LockInfo", LockInfo },
                    {"Roles", Program.Roles }
                };

                // The request carries the view, the lock and the user's roles; the reply is the
                // XML that ProcessUpdateLocalData turns into lists.
                string returnedXML = Utils.ServerPostCall<string>("DISBS/GetDISBSSplitMappingXML", parameters);
                
                // The lines below rely on this call having filled LocalData and ThisLock.
                ParseReceivedXML(returnedXML);

                // Copying the lock ID into LockInfo lets the later map and unmap requests carry
                // the lock obtained by this load.
                LockInfo.LockID = ThisLock.ID;

                // If the stored types in ProcessUpdateLocalData change, these casts throw
                // InvalidCastException.
                ThisICs = (List<MapInfo>)LocalData["ICInfos"];
                ThisDSMIs = (List<MapInfo>)LocalData["DSMInfos"];
                ThisMIs = (List<List<MapInfo>>)LocalData["MapInfos"];

                // Runs only after parsing, since the editable flag comes from ThisCalculation.
                Workflow();
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace; the error reaches the event handler
                // that started the refresh.
                throw;
            }
        }

        /// <summary>
        /// Runs workflow keeper based on roles.
        /// </summary>
        private void Workflow()
        {
            try
            {
                // Editable gates the arrow buttons and the double-click moves; the server requests
                // themselves do not check it.
                Editable = ThisCalculation.Editable;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion Data Manipulation
        #region List View Interactions and Populators

        /// <summary>
        /// Populates the the three lists after changes have been made to the mappings
        /// </summary>
        private void PopulateItems()
        {
            try
            {
                // The mapped list depends on a selection in lvItems, which the rebuild below
                // discards, so it is emptied until the user selects again.
                lvMapped.Items.Clear();

                lvItems.BeginUpdate();
                try
                {
                    lvItems.Items.Clear();

                    // Index i pairs ThisDSMIs with ThisMIs, so both must have the same length;
                    // ProcessUpdateLocalData builds them that way.
                    for (int i = 0; i < ThisDSMIs.Count; i++)
                    {
                        MapInfo mp1 = ThisDSMIs[i];
                        List<MapInfo> mil = ThisMIs[i];

                        ListViewItem lvi = new ListViewItem(mp1.Name);
                        // The second column shows whether the target has any mapped entries. For
                        // example, an empty list shows "No" and a list of two shows "Yes".
                        if (mil.Count == 0)
                        {
                            lvi.SubItems.Add("No");
                        }
                        else
                        {
                            lvi.SubItems.Add("Yes");
                        }
                        // Storing the MapInfo in Tag lets the selection handlers and the moves
                        // read it back without searching the lists.
                        lvi.Tag = mp1;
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

                    for (int i = 0; i < ThisICs.Count; i++)
                    {
                        MapInfo mp1 = ThisICs[i];

                        ListViewItem lvi = new ListViewItem(mp1.Name);
                        lvi.Tag = mp1;
                        lvAvailable.Items.Add(lvi);
                    }
                }
                finally
                {
                    lvAvailable.EndUpdate();
                }

                // Runs after both lists are filled, so that column widths fit the new contents.
                AutoResizeColumns();

                // Both buttons start enabled when editable. The selection handlers then narrow
                // this down to the button for the list that has a selection.
                btnLeft.Enabled = Editable;
                btnRight.Enabled = Editable;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Moves the income categories over to the right hand side and links them to the DISBS category
        /// </summary>
        private void MoveRight()
        {
            try
            {
                // With nothing selected in the available list the method does nothing.
                if (lvAvailable.SelectedItems.Count > 0)
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();

                    // lvItems allows a single selection, so the target is its only selected row.
                    // Panel2, which holds this list and the buttons, is enabled only while lvItems
                    // has a selection.
                    MapInfo DSMI = (MapInfo)lvItems.SelectedItems[0].Tag;

                    List<MapInfo> MIs = new List<MapInfo>();
                    // Every selected available entry is sent in one request, mapped to the same
                    // target.
                    foreach (ListViewItem lvi in lvAvailable.SelectedItems)
                    {
                        MapInfo MI = (MapInfo)lvi.Tag;
                        MIs.Add(MI);
                    }

                    parameters["ViewID"] = CurrentViewID;
                    parameters["DISBSSplitMappingItemID"] = (int)DSMI.ID;
                    parameters["Items"] = MIs;

                    parameters["LockInfo"] = LockInfo;

                    string returnedXML = Utils.ServerPostCall<string>("DISBS/MapSplitItems", parameters);

                    Program.DoRefresh(Identity);

                    // DoRefresh rebuilds lvItems and drops its selection. The button and Panel2
                    // are therefore disabled until the user picks a target again, which re-enables
                    // Panel2 through lvItems_SelectedIndexChanged.
                    btnRight.Enabled = false;
                    scItems.Panel2.Enabled = false;
                    // The reload moves the entries between the lists on screen; nothing is moved
                    // locally.
                    DoRefresh();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Moves the income categories over to the left hand side and unlinks them to the negative income category
        /// </summary>
        private void MoveLeft()
        {
            try
            {
                // With nothing selected in the mapped list the method does nothing.
                if (lvMapped.SelectedItems.Count > 0)
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();

                    List<MapInfo> MIs = new List<MapInfo>();
                    foreach (ListViewItem lvi in lvMapped.SelectedItems)
                    {
                        MapInfo MI = (MapInfo)lvi.Tag;
                        MIs.Add(MI);
                    }

                    // Unlike MoveRight, this request carries only the selected mapped entries and
                    // the lock, with no view or target ID.
                    parameters["Items"] = MIs;

                    parameters["LockInfo"] = LockInfo;

                    string returnedXML = Utils.ServerPostCall<string>("DISBS/UnmapSplitItems", parameters);

                    Program.DoRefresh(Identity);

                    // The same reasoning as in MoveRight applies: the refresh clears the target
                    // selection, so the controls stay off until a new target is picked.
                    btnLeft.Enabled = false;
                    scItems.Panel2.Enabled = false;
                    DoRefresh();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resizes the listview control to that it's probably width and only requires left to right scrolling in rare cases of huge text
        /// </summary>
        private void AutoResizeColumns()
        {
            try
            {
                lvItems.BeginUpdate();
                try
                {
                    // An empty list is sized to its headers so the column titles stay readable
                    // instead of collapsing to the width of no content.
                    if (lvItems.Items.Count == 0)
                    {
                        lvItems.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                    else
                    {
                        // The name column fits its content. The "Mapped" column holds only "Yes"
                        // or "No", so it is sized to its header.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the Click event of btnClose
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // OK is returned only when no available entries remain after the last refresh. For
                // example, three unmapped entries left give Cancel.
                if (ThisICs.Count == 0)
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }

                Close();
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of lvItems
        /// </summary>
        private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                lvMapped.BeginUpdate();
                try
                {
                    // Emptied on every selection change, including deselection, so it never shows
                    // entries of a previously selected target.
                    lvMapped.Items.Clear();

                    if (lvItems.SelectedItems.Count > 0)
                    {
                        // The mapping side is usable only while a target is selected, and the
                        // moves depend on that.
                        scItems.Panel2.Enabled = true;

                        MapInfo mp1 = (MapInfo)lvItems.SelectedItems[0].Tag;

                        // A linear search by ID finds the target's index into the parallel
                        // ThisMIs; it stops at the first match. With no match the mapped list
                        // stays empty.
                        for (int i = 0; i < ThisDSMIs.Count; i++)
                        {
                            if (ThisDSMIs[i].ID == mp1.ID)
                            {
                                foreach (MapInfo mp2 in ThisMIs[i])
                                {
                                    ListViewItem lvi = new ListViewItem(mp2.Name);
                                    lvi.Tag = mp2;
                                    lvMapped.Items.Add(lvi);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        scItems.Panel2.Enabled = false;
                    }
                }
                finally
                {
                    lvMapped.EndUpdate();
                }

                AutoResizeColumns();
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of lvAvailable
        /// </summary>
        private void lvAvailable_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Selecting in one list enables only that list's button and turns the other off,
                // so the two moves never apply to the same selection.
                btnRight.Enabled = Editable && lvAvailable.SelectedItems.Count > 0;
                btnLeft.Enabled = false;

                AutoResizeColumns();
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of lvMapped
        /// </summary>
        private void lvMapped_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // This mirrors lvAvailable_SelectedIndexChanged: only the unmap button can be
                // active while mapped entries are selected.
                btnLeft.Enabled = Editable && lvMapped.SelectedItems.Count > 0;
                btnRight.Enabled = false;

                AutoResizeColumns();
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Handles the Click event of btnRight
        /// </summary>
        private void btnRight_Click(object sender, EventArgs e)
        {
            try
            {
                MoveRight();
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Handles the Click event of btnLeft
        /// </summary>
        private void btnLeft_Click(object sender, EventArgs e)
        {
            try
            {
                MoveLeft();
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Handles the ItemActivate event of lvAvailable
        /// </summary>
        private void lvAvailable_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                // Activating an item moves it only when editable, matching the button rules.
                if (Editable)
                {
                    MoveRight();
                }
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }

        /// <summary>
        /// Handles the ItemActivate event of lvMapped
        /// </summary>
        private void lvMapped_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                // Activating a mapped item unmaps it only when editable, as with the left button.
                if (Editable)
                {
                    MoveLeft();
                }
            }
            catch (Exception EUI)
            {
                Program.HandleError(EUI);
            }
        }
        #endregion List View Interactions and Populators
        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // This is the standard dispose pattern: the designer container is released only on an
            // explicit dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.scItems = new System.Windows.Forms.SplitContainer();
            this.lvItems = new System.Windows.Forms.ListView();
            this.Item = new System.Windows.Forms.ColumnHeader();
            this.Mapped = new System.Windows.Forms.ColumnHeader();
            this.tlpMap = new System.Windows.Forms.TableLayoutPanel();
            this.lvMapped = new System.Windows.Forms.ListView();
            this.CTMappedItem = new System.Windows.Forms.ColumnHeader();
            this.lvAvailable = new System.Windows.Forms.ListView();
            this.CTItem = new System.Windows.Forms.ColumnHeader();
            this.btnRight = new System.Windows.Forms.Button();
            this.btnLeft = new System.Windows.Forms.Button();
            this.mainPanel.SuspendLayout();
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
            // DISBSSplitMapping
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 323);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 350);
            this.Name = "DISBSSplitMapping";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Map Income Categories";
            this.Load += new System.EventHandler(this.DISBSSplitMapping_Load);
            this.mainPanel.ResumeLayout(false);
            this.scItems.Panel1.ResumeLayout(false);
            this.scItems.Panel2.ResumeLayout(false);
            this.scItems.ResumeLayout(false);
            this.tlpMap.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
