/*
 * Keeps a control's worksheet cell and mapping lists in step with the server or with pushed local
 * data. RefreshMappingsFromServerWorkbook fetches both lists as XML, and ProcessUpdateLocalData
 * parses them from data supplied by the base class. Both paths strip mappings whose ItemType
 * starts with one of three PH: prefixes before storing the lists. RefreshForm starts a server
 * refresh only when the refresh event asks for updated mappings and IsMatch accepts its objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Data;
using WorksheetCell = RenveFen.Data.WorksheetCell;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;
using WorksheetMapping = RenveFen.Data.WorksheetMapping;

namespace RenveFen.Client.UserControls.Base
{
    public partial class MappableControl : ExportableControl
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(MappableControl));

        /// <summary>
        /// Stays null until one of the two loaders or ReAssignWorksheetCells assigns it.
        /// </summary>
        private List<WorksheetCell> _thisWorksheetCells;
        private List<WorksheetMapping> _thisWorksheetMappings;

        #region Constructors

        public MappableControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public List<WorksheetCell> ThisWorksheetCells
        {
            get
            {
                using (logger.TraceMethodScope())
                {
                    return _thisWorksheetCells;
                }
            }
            private set
            {
                using (logger.TraceMethodScope())
                {
                    _thisWorksheetCells = value;
                }
            }
        }

        [Browsable(false)]
        public List<WorksheetMapping> ThisWorksheetMappings
        {
            get
            {
                using (logger.TraceMethodScope())
                {
                    return _thisWorksheetMappings;
                }
            }
            private set
            {
                using (logger.TraceMethodScope())
                {
                    _thisWorksheetMappings = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// MapSheetRowID defaults to -1, the value RefreshForm also passes when the event names no
        /// focus row; it is only forwarded to RefreshMapBankMappings.
        /// </summary>
        protected virtual void RefreshMappingsFromServerWorkbook(int MapSheetRowID = -1)
        {
            using (logger.TraceMethodScope(MapSheetRowID))
            {
                XPathNavigator nav;
                string xmlString;

                // The reply is read as XML with a wml root whose cl and ml children hold the cells
                // and mappings.
                xmlString = Utils.ServerPostCall<string>("Workbook/GetWorkbookMappingListXML", new Dictionary<string, object>()
                {
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID }
                });

                XPathDocument document = new XPathDocument(new StringReader(xmlString));
                nav = document.CreateNavigator();

                ThisWorksheetCells = nav.ParseAndCreateListFromXML<WorksheetCell>("wml/cl");
                LocalData["WorksheetCells"] = ThisWorksheetCells;
                ThisWorksheetMappings = nav.ParseAndCreateListFromXML<WorksheetMapping>("wml/ml");
                // Filtering runs before the LocalData assignment and the map bank refresh, so both
                // receive the list without the PH entries; filtering mutates the list in place.
                CleanUpProvHeaderEndpointMappings();
                LocalData["WorksheetMappings"] = ThisWorksheetMappings;
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, MapSheetRowID);
            }
        }

        /// <summary>
        /// Extends the base result with the two lists; when data is null only the base entries come
        /// back and the current lists stay as they were.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (logger.TraceMethodScope(data))
            {
                Dictionary<string, object> returnData = base.ProcessUpdateLocalData(data);
                if (data != null)
                {
                    // Paths here are relative to the supplied node (wcl, wml), unlike the wml/cl
                    // and wml/ml paths used for the server reply.
                    ThisWorksheetCells = data.ParseAndCreateListFromXML<WorksheetCell>("wcl");
                    returnData["WorksheetCells"] = ThisWorksheetCells;
                    ThisWorksheetMappings = data.ParseAndCreateListFromXML<WorksheetMapping>("wml");
                    CleanUpProvHeaderEndpointMappings();
                    returnData["WorksheetMappings"] = ThisWorksheetMappings;
                }
                return returnData;
            }
        }

        private void CleanUpProvHeaderEndpointMappings()
        {
            using (logger.TraceMethodScope())
            {
                // Matches are collected first and removed afterwards, because removing from a List
                // while a foreach enumerates it throws InvalidOperationException.
                List<WorksheetMapping> prevProvHeaderMappings = new List<WorksheetMapping>();
                foreach (var worksheetMapping in ThisWorksheetMappings)
                {
                    // Example: ItemType "PH:PH_APB2" starts with "PH:PH_APB" and is removed, while
                    // "PH:PH_B" matches no prefix and stays.
                    if (worksheetMapping.ItemType.StartsWith("PH:PH_AA") ||
                        worksheetMapping.ItemType.StartsWith("PH:PH_BF") ||
                        worksheetMapping.ItemType.StartsWith("PH:PH_APB"))
                    {
                        prevProvHeaderMappings.Add(worksheetMapping);
                    }
                }

                if (prevProvHeaderMappings.Count > 0)
                {
                    foreach (var worksheetMapping in prevProvHeaderMappings)
                    {
                        ThisWorksheetMappings.Remove(worksheetMapping);
                    }
                }
            }
        }

        /// <summary>
        /// The base refresh runs first; any exception from it or from the mapping refresh goes to
        /// Program.HandleError instead of reaching the caller.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            using (logger.TraceMethodScope(sender, e))
            {
                try
                {
                    base.RefreshForm(sender, e);

                    int mapSheetRowID = -1;
                    bool refreshMappings = false;
                    // Example: Objects holding UPDATE-MAPPINGS and FocusMapSheetRowID "12", with
                    // IsMatch true, refreshes with row 12; without the focus key the row stays -1,
                    // and a non-numeric value makes Convert.ToInt32 throw into the catch below.
                    if (e.Objects != null && e.Objects.ContainsKey("UPDATE-MAPPINGS"))
                    {
                        if (IsMatch(e.Objects))
                        {
                            refreshMappings = true;
                            if (e.Objects.ContainsKey("FocusMapSheetRowID"))
                                mapSheetRowID = Convert.ToInt32(e.Objects["FocusMapSheetRowID"]);
                        }
                    }

                    if (refreshMappings)
                    {
                        this.RefreshMappingsFromServerWorkbook(MapSheetRowID: mapSheetRowID);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Replaces only the property; LocalData["WorksheetCells"] keeps whatever the last loader
        /// stored there.
        /// </summary>
        public void ReAssignWorksheetCells(List<WorksheetCell> NewThisWorksheetCells)
        {
            using (logger.TraceMethodScope(NewThisWorksheetCells))
            {
                ThisWorksheetCells = NewThisWorksheetCells;
            }
        }

        /// <summary>
        /// Shows a modal message box with fixed text describing how to create a mapping; it reads
        /// and changes no state.
        /// </summary>
        public void DisplayMapCellHelp()
        {
            using (logger.TraceMethodScope())
            {
                XtraMessageBox.Show("To map a workbook cell, open the Mapping Manager flyout (located on the right edge of the screen), click and drag the item you wish to map to the cell on the template and confirm your action.",
                    "New Mapping Process:");
            }
        }

        #endregion
    }
}
