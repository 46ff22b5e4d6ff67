/*
 * Lets the user assign entries from two source lists to GLR items held on the server. A single
 * server call returns XML that ProcessUpdateLocalData splits into four lists in LocalData;
 * LoadLists copies them into fields, and PopulateItems fills the item list (with a Yes/No mapped
 * flag) and the Available list. Selecting an item fills the Mapped list from the matching entry in
 * ThisMIs. The arrow buttons, or activating a row, post MapItems or UnmapItems and then reload
 * everything through DoRefresh. Editable, taken from the calculation, decides whether any change
 * can be made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Forms.Base;
using System.Diagnostics;

using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Extensions;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.GLR
{
    public partial class GLRMapping : GridBaseForm
    {
        /// <summary>
        /// Sent as the lock's ItemID, so it must be set before the form loads.
        /// </summary>
        public int CurrentCompanyID { [DebuggerStepThrough]get; [DebuggerStepThrough]set; }
        /// <summary>
        /// Set to true after each map or unmap post; this form never sets it back to false.
        /// </summary>
        public bool NeedsRefresh { [DebuggerStepThrough]get; [DebuggerStepThrough]set;  }
        /// <summary>
        /// Sent as GLRHeaderID in every server call and stored in the window identity.
        /// </summary>
        public int CurrentGLRID { [DebuggerStepThrough]get; [DebuggerStepThrough]set; }
        /// <summary>
        /// Sent only with the load request, as CalcHeaderID.
        /// </summary>
        public int CurrentCalculationID { [DebuggerStepThrough]get; [DebuggerStepThrough]set; }
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(GLRMapping));

        /// <summary>
        /// Its count decides the dialog result when Close is clicked.
        /// </summary>
        List<MapInfo> ThisDISBSs;
        List<MapInfo> ThisDDTs;
        List<GLRInfo> ThisGLRs;
        /// <summary>
        /// Parallel to ThisGLRs: ThisMIs[i] holds the entries mapped to ThisGLRs[i]. Both are built
        /// in the same loop, so they have the same count and order.
        /// </summary>
        List<List<MapInfo>> ThisMIs;
        /// <summary>
        /// Copied from ThisCalculation in Workflow on each reload; it gates the arrow buttons and
        /// row activation.
        /// </summary>
        bool Editable;

        public GLRMapping()
        {
            InitializeComponent();
            DoubleBuffered = true;
        }

        #region Base Methods
        private void GLRMapping_Load(object sender, EventArgs e)
        {
            try
            {
                // Lock details must be filled before DoRefresh, because LoadLists sends LockInfo
                // with the load request.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "GLRMap";

                _identity = new Dictionary<string, string>()
                {
                    { "GLRHeaderID", CurrentGLRID.ToString()},
                    { "Window", "GLRMapping" },
                };
                DoRefresh();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// The order matters: LoadLists fills the fields that PopulateItems reads. Running
        /// PopulateItems first would show stale or null lists.
        /// </summary>
        public override void DoRefresh()
        {
            base.DoRefresh();
            LoadLists();
            PopulateItems();
        }

        /// <summary>
        /// Reads the "disbsil" and "ddtil" lists directly. Each "glrl" child yields one GLRInfo
        /// plus its nested "mil" list of mapped entries.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var ret = base.ProcessUpdateLocalData(data);

            ret["DISBSInfos"] = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(data, "disbsil");
            ret["DDTInfos"] = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(data, "ddtil");

            // This instance is created only to supply XmlElementName for the XPath; the loop then
            // replaces it.
            GLRInfo ti = new GLRInfo();

            List<GLRInfo> gLRInfos = new List<GLRInfo>();
            List<List<MapInfo>> mapInfos = new List<List<MapInfo>>();
            // Each mapped list is appended at the same index as its GLRInfo, which keeps the two
            // result lists parallel.
            foreach (XPathNavigator nav in data.Select("glrl/" + ti.XmlElementName))
            {
                ti = XmlHelpers.CreateFromXML<GLRInfo>(nav);
                gLRInfos.Add(ti);
                List<MapInfo> mil = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(nav, "mil");
                mapInfos.Add(mil);
            }
            ret["GLRInfos"] = gLRInfos;
            ret["MapInfos"] = mapInfos;

            return ret;
        }

        private void LoadLists()
        {
            // The server reply becomes LocalData, from which the four lists are read below. The
            // server's reply to the lock also supplies ThisLock, whose ID is copied into LockInfo
            // for later posts.
            ParseReceivedXML(Utils.ServerPostCall<string>("GLR/GetGLRMappingXML", new Dictionary<string, object> { { "GLRHeaderID", CurrentGLRID }, { "CalcHeaderID", CurrentCalculationID }, { "LockInfo", LockInfo }, { "Roles", Program.Roles } }));

            LockInfo.LockID = ThisLock.ID;
            ThisDISBSs = (List<MapInfo>)LocalData["DISBSInfos"];
            ThisDDTs = (List<MapInfo>)LocalData["DDTInfos"];
            ThisGLRs = (List<GLRInfo>)LocalData["GLRInfos"];
            ThisMIs = (List<List<MapInfo>>)LocalData["MapInfos"];

            Workflow();
        }

        private void Workflow()
        {
            Editable = ThisCalculation.Editable;
        }

        private void PopulateItems()
        {
            // Rebuilding lvItems drops its selection, so the Mapped list is cleared to match.
            lvMapped.Items.Clear();

            lvItems.BeginUpdate();
            try
            {
                lvItems.Items.Clear();
                for (int i = 0; i < ThisGLRs.Count; i++)
                {
                    GLRInfo ii = ThisGLRs[i];
                    List<MapInfo> mi = ThisMIs[i];

                    ListViewItem item = new ListViewItem(ii.Description);
                    // Shows "Yes" when at least one entry is mapped to the item. For example, an
                    // item with two mapped entries shows "Yes", and one with none shows "No".
                    item.SubItems.Add(mi.Count == 0 ? "No" : "Yes");
                    item.Tag = ii;

                    lvItems.Items.Add(item);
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
                foreach (MapInfo map in ThisDISBSs)
                {
                    // Only the text before the first "##=##" separator is displayed. For example,
                    // a Name of "Alpha##=##7" shows "Alpha". The Tag keeps the whole MapInfo for
                    // posting back to the server.
                    ListViewItem item = new ListViewItem(map.Name.Split(new string[] { "##=##" }, StringSplitOptions.RemoveEmptyEntries)[0])
                    {
                        Tag = map
                    };
                    lvAvailable.Items.Add(item);
                }

                // DDT entries are appended after the DISBS entries, so the Available list mixes
                // both kinds in that order.
                foreach (MapInfo map in ThisDDTs)
                {
                    ListViewItem item = new ListViewItem(map.Name.Split(new string[] { "##=##" }, StringSplitOptions.RemoveEmptyEntries)[0])
                    {
                        Tag = map
                    };
                    lvAvailable.Items.Add(item);
                }
            }
            finally
            {
                lvAvailable.EndUpdate();
            }

            AutoResizeColumns();

            // Both arrows follow Editable here, but Panel2 stays disabled until an item is
            // selected in lvItems.
            btnLeft.Enabled = Editable;
            btnRight.Enabled = Editable;
        }

        private void MoveRight()
        {
            if (lvAvailable.SelectedItems.Count > 0)
            {
                // This is only reachable while Panel2 is enabled, which requires a selection in
                // lvItems. MultiSelect is off there, so index 0 is the single selected item.
                GLRInfo ii = (GLRInfo)lvItems.SelectedItems[0].Tag;
                List<MapInfo> mil = new List<MapInfo>();
                foreach (ListViewItem item in lvAvailable.SelectedItems)
                {
                    MapInfo mi = (MapInfo)item.Tag;
                    mil.Add(mi);
                }
                // All selected Available entries are sent in one call, and the reply is ignored.
                Utils.ServerPostCall<string>("GLR/MapItems", new Dictionary<string, object> { { "GLRHeaderID", CurrentGLRID }, { "GLRItemID", ii.ID }, { "Items", mil }, { "LockInfo", LockInfo } });
                // Notifies other windows through the identity, then reloads this form. The reload
                // clears the item selection, which is why Panel2 is disabled before it.
                Program.DoRefresh(Identity);
                NeedsRefresh = true;
                btnRight.Enabled = false;

                scItems.Panel2.Enabled = false;
                DoRefresh();
            }
        }

        private void MoveLeft()
        {
            if (lvMapped.SelectedItems.Count > 0)
            {
                List<MapInfo> mil = new List<MapInfo>();
                foreach (ListViewItem item in lvMapped.SelectedItems)
                {
                    MapInfo mi = (MapInfo)item.Tag;
                    mil.Add(mi);
                }
                // Unlike MapItems, no GLRItemID is sent; only the entries themselves are listed.
                Utils.ServerPostCall<string>("GLR/UnmapItems", new Dictionary<string, object> { { "GLRHeaderID", CurrentGLRID }, { "Items", mil }, { "LockInfo", LockInfo } });
                Program.DoRefresh(Identity);
                NeedsRefresh = true;
                btnLeft.Enabled = false;

                scItems.Panel2.Enabled = false;
                DoRefresh();
            }
        }

        /// <summary>
        /// An empty list is sized to its headers; otherwise columns fit their content. The Mapped
        /// column of lvItems always fits its header, because "Yes" and "No" are short.
        /// </summary>
        private void AutoResizeColumns()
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
        #endregion

        #region Events
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Returns OK only when the DISBS list holds no entries at the last reload;
                // otherwise it returns Cancel. DDT entries do not affect the result.
                if (ThisDISBSs.Count == 0)
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }
                Close();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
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

                        GLRInfo ii = (GLRInfo)lvItems.SelectedItems[0].Tag;
                        // The item is looked up by ID to find its index in ThisMIs. The loop stops
                        // at the first match; if no ID matches, the Mapped list stays empty.
                        for (int i = 0; i < ThisGLRs.Count; i++)
                        {
                            if (ThisGLRs[i].ID == ii.ID)
                            {
                                foreach (MapInfo mi in ThisMIs[i])
                                {
                                    ListViewItem item = new ListViewItem(mi.Name.Split(new string[] { "##=##" }, StringSplitOptions.RemoveEmptyEntries)[0])
                                    {
                                        Tag = mi
                                    };
                                    lvMapped.Items.Add(item);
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
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void lvAvailable_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Selecting in one list disables the opposite arrow, so only one direction is
                // active at a time.
                btnRight.Enabled = Editable && lvAvailable.SelectedItems.Count > 0;
                btnLeft.Enabled = false;
                AutoResizeColumns();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void lvMapped_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                btnLeft.Enabled = Editable && lvMapped.SelectedItems.Count > 0;
                btnRight.Enabled = false;
                AutoResizeColumns();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            try
            {
                MoveRight();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void btnLeft_Click(object sender, EventArgs e)
        {
            try
            {
                MoveLeft();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void lvAvailable_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                if (Editable)
                {
                    // MoveRight returns without action when nothing is selected in Available.
                    MoveRight();
                }
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void lvMapped_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                if (Editable)
                {
                    // MoveLeft likewise does nothing when no Mapped row is selected.
                    MoveLeft();
                }
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }
        #endregion
    }
}
