/*
 * A dialog that links each entry in a left-hand list to any number of entries from an "available"
 * list, with the links stored on the server. DoRefresh fetches one XML payload;
 * ProcessUpdateLocalData splits it into the available entries, the target entries and each
 * target's current links, and LoadLists copies these into fields. PopulateItems then fills the
 * left and available lists. Selecting a target fills the mapped pane from those fields. The arrow
 * buttons and item activation post map or unmap requests, then reload everything, so the fields
 * are always replaced wholesale and never edited in place.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DDT
{
	public partial class DDTMapping : GridBaseForm
	{
        /// <summary>
        /// ThisDDTIs and ThisMIs are parallel lists: ThisMIs[i] holds the links of ThisDDTIs[i],
        /// because both are appended in the same loop iteration in ProcessUpdateLocalData.
        /// </summary>
        private List<DTCInfo> ThisDTIs;
        private List<MapInfo> ThisDDTIs;
        private List<List<MapInfo>> ThisMIs;
        private bool Editable;

        public int CurrentCompanyID { get; set; }
        public int CurrentTaxPeriodID { get; set; }
        public int CurrentViewID { get; set; }

        /// <summary>
        /// Fixed at construction and sent with every load, map and unmap request, so one instance
        /// only ever works on one year's links.
        /// </summary>
        private readonly bool _forPreviousYear;

        public DDTMapping(bool forPreviousYear = false)
		{
			InitializeComponent();

			DoubleBuffered = true;

            _forPreviousYear = forPreviousYear;

            Text += " - " + (_forPreviousYear ? "Previous Year" : "Current Year");

            btnPriorYearItems.Visible = forPreviousYear;
        }

		private void DDTMapping_Load(object sender, EventArgs e)
		{
			try
			{
				// LockInfo must be filled before DoRefresh, because LoadLists sends it to the
				// server and stores the returned lock ID in it.
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompanyID;
				LockInfo.Screen = "DDTMap";

				// The identity is set here so that later Program.DoRefresh(Identity) calls after a
				// change can describe this window by tax period.
				_identity = new Dictionary<string, string>
				{
					{"TaxPeriodID", CurrentTaxPeriodID.ToString()},
					{"Window", "DDTMapping" }
				};

				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}
		public override void DoRefresh()
		{
			base.DoRefresh();

		    LoadLists();
			PopulateItems();
		}

        /// <summary>
        /// Reads "dtil" as the available entries. It then takes each element under "ddtil" both as
        /// a target MapInfo and, through its nested "mil" children, as that target's link list. For
        /// example, two targets where the first has three "mil" children and the second has none
        /// give DDTInfos [A, B] and MapInfos [[3 links], []].
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            MapInfo ddtInfo;
            List<MapInfo> ddtInfos;
            List<List<MapInfo>> mis;

            Dictionary<string, object> getLocalData = base.ProcessUpdateLocalData(data);

            getLocalData["DTInfos"] = XmlHelpers.ParseAndCreateListFromXML<DTCInfo>(data, "dtil");

            // This instance only supplies XmlElementName for the XPath below; the loop replaces
            // it.
            ddtInfo = new MapInfo();
            ddtInfos = new List<MapInfo>();
            mis = new List<List<MapInfo>>();

            foreach (XPathNavigator nav in data.Select("ddtil/" + ddtInfo.XmlElementName))
            {
                ddtInfo = XmlHelpers.CreateFromXML<MapInfo>(nav);
                ddtInfos.Add(ddtInfo);

                List<MapInfo> result = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(nav, "mil");
                mis.Add(result);
            }
            getLocalData["DDTInfos"] = ddtInfos;
            getLocalData["MapInfos"] = mis;

            return getLocalData;
        }

		private void LoadLists()
		{
            // ParseReceivedXML fills LocalData, whose "DTInfos", "DDTInfos" and "MapInfos" keys
            // are the ones written in ProcessUpdateLocalData.
            ParseReceivedXML(Utils.ServerPostCall<string>("DDT/GetDDTMappingXML", new Dictionary<string, object>()
                    {
                        {"ViewID", CurrentViewID },
                        {"ForPreviousYear", _forPreviousYear },
                        {"LockInfo", LockInfo },
                        {"Roles", Program.Roles }
                    })
                );
            // Taken from the lock returned by this load, so later map and unmap requests carry the
            // current lock.
            LockInfo.LockID = ThisLock.ID;

            ThisDTIs = (List<DTCInfo>)LocalData["DTInfos"];
			ThisDDTIs = (List<MapInfo>)LocalData["DDTInfos"];
            ThisMIs = (List<List<MapInfo>>)LocalData["MapInfos"];

			// Must run before PopulateItems, which enables the arrow buttons from Editable.
			Workflow();
		}

        private void Workflow()
        {
            Editable = ThisCalculation.Editable;
        }

        private void PopulateItems()
		{
			// Cleared because its contents belong to the previously selected target, and the
			// rebuilt lvItems starts with no selection.
			lvMapped.Items.Clear();

			lvItems.BeginUpdate();
			try
			{
				lvItems.Items.Clear();
                for (int i = 0; i < ThisDDTIs.Count; i++)
                {
                    MapInfo mit = ThisDDTIs[i];
                    List<MapInfo> mis = ThisMIs[i];

                    ListViewItem lvi = new ListViewItem(mit.Name);
                    // An empty link list shows "No"; one or more links show "Yes".
                    if (mis.Count == 0)
                    {
                        lvi.SubItems.Add("No");
                    }
                    else
                    {
                        lvi.SubItems.Add("Yes");
                    }
					// The tag lets lvItems_SelectedIndexChanged and MoveRight recover the MapInfo,
					// whose ID locates its links.
					lvi.Tag = mit;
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
                for (int i = 0; i < ThisDTIs.Count; i++)
                {
                    DTCInfo dtci = ThisDTIs[i];

                    ListViewItem lvi = new ListViewItem(dtci.Name);
					lvi.Tag = dtci;
					lvAvailable.Items.Add(lvi);
				}
			}
			finally
			{
				lvAvailable.EndUpdate();
			}

			AutoResizeColumns();

			// Both arrows follow Editable here; the selection handlers then narrow this to one
			// direction at a time.
			btnLeft.Enabled = Editable;
			btnRight.Enabled = Editable;
		}

		private void MoveRight()
		{
			if (lvAvailable.SelectedItems.Count > 0)
			{
				// lvItems has a selection here, since the right pane is enabled only while one
				// exists. All selected available entries go to the server in one request against
				// this single target.
				MapInfo ddti = (MapInfo)lvItems.SelectedItems[0].Tag;
                List<DTCInfo> dtis = new List<DTCInfo>();
				foreach (ListViewItem lvi in lvAvailable.SelectedItems)
				{
                    DTCInfo dti = (DTCInfo)lvi.Tag;
                    dtis.Add(dti);
				}

                Utils.ServerPostCall<string>("DDT/MapItems", new Dictionary<string, object>()
                    {
                        {"ViewID", CurrentViewID },
                        {"ForPreviousYear", _forPreviousYear },
                        {"DDTItemID", ddti.ID },
                        {"DTItems", dtis },
                        {"LockInfo", LockInfo }
                    });
                Program.DoRefresh(Identity);

				// The reload clears the lvItems selection, so the pane is disabled to match until
				// the user picks a target again.
				btnRight.Enabled = false;
				scItems.Panel2.Enabled = false;
				DoRefresh();
			}
		}

		private void MoveLeft()
		{
			if (lvMapped.SelectedItems.Count > 0)
			{
				// Each tag is a link MapInfo from ThisMIs, sent back as-is so the server can
				// identify the links to remove.
				List<MapInfo> mis = new List<MapInfo>();
				foreach (ListViewItem lvi in lvMapped.SelectedItems)
				{
					MapInfo mi = (MapInfo)lvi.Tag;
					mis.Add(mi);
				}

                Utils.ServerPostCall<string>("DDT/UnmapItems", new Dictionary<string, object>()
                    {
                        {"ViewID", CurrentViewID },
                        {"ForPreviousYear", _forPreviousYear },
                        {"MapItems", mis },
                        {"LockInfo", LockInfo }
                    });
                Program.DoRefresh(Identity);

				btnLeft.Enabled = false;
				scItems.Panel2.Enabled = false;
				DoRefresh();
			}
		}

		/// <summary>
		/// Each list with no rows is sized to its headers; otherwise it is sized to its content.
		/// The Yes/No column of lvItems is always sized to its header, since "Mapped" is wider than
		/// either value.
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

		private void btnClose_Click(object sender, EventArgs e)
		{
			try
			{
				// OK is returned only when the available list is empty at closing; any remaining
				// available entry gives Cancel.
				if (ThisDTIs.Count == 0)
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
						MapInfo ddti = (MapInfo)lvItems.SelectedItems[0].Tag;

                        // The selected target is matched by ID, and the index found is reused in
                        // ThisMIs. The loop stops at the first match.
                        for (int i = 0; i < ThisDDTIs.Count; i++)
                        {
                            if (ThisDDTIs[i].ID == ddti.ID)
                            {
                                var mis = ThisMIs[i];

                                for (int j = 0; j < mis.Count; j++)
                                {
                                    ListViewItem lvi = new ListViewItem(mis[j].Name);
                                    lvi.Tag = mis[j];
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
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void lvAvailable_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Selecting in one pane disables the opposite arrow, so only one move direction is
				// offered at a time.
				btnRight.Enabled = Editable && lvAvailable.SelectedItems.Count > 0;
				btnLeft.Enabled = false;

				AutoResizeColumns();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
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
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void btnRight_Click(object sender, EventArgs e)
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

		private void btnLeft_Click(object sender, EventArgs e)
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

		private void lvAvailable_ItemActivate(object sender, EventArgs e)
		{
			try
			{
				// Activation bypasses the buttons, so Editable is checked here directly.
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

		private void lvMapped_ItemActivate(object sender, EventArgs e)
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

		private void btnPriorYearItems_Click(object sender, EventArgs e)
		{
		    // Yes sets Overwrite to true, No sets it to false, and Cancel sends nothing.
		    DialogResult overwrite = XtraMessageBox.Show("RenveFen can attempt to automatically map prior year items, based on current year items.  Would you like " +
                   "to overwrite any existing prior mappings if another match is found?\n\n" +
                   "Click \"Yes\" to attempt to match items and overwrite similar existing mappings..\n" +
                   "Click \"No\" to attempt to match items, but not overwrite any similar existing mappings...\n" +
                   "Click \"Cancel\" to cancel attempting to match prior year items.", "Try and automatically map prior year items...",
                   MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
		    if (overwrite != DialogResult.Cancel)
		    {
		        var ow = overwrite == DialogResult.Yes;
		        Utils.ServerPostCall<string>("DDT/TryMapPriorYearItems", new Dictionary<string, object>()
		        {
		            {"ViewID", CurrentViewID},
		            {"Overwrite", ow}
		        });

		        // The shared refresh runs first, then this dialog reloads its own lists so that
		        // new links appear.
		        Program.DoRefresh(Identity);

		        DoRefresh();
            }
        }
	}
}
