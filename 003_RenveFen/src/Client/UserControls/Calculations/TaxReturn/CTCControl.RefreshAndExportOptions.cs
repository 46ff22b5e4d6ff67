using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Export;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraTab;
using SourceGrid;
using SourceGrid.Cells;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Extensions;
using RenveFen.Data.Objects;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : MappableControl
    {
        #region Overrides

        public override void DoRefresh()
        {
            // The lists must be loaded before the grid is populated, because the grid reads the
            // currencies, options and year that LoadLists sets.
            LoadLists();
            PopulateGrid(true);
            // The split panel holds a ManageCfcs only when it is open; an empty panel skips this
            // step. Any other control type there gives a null from the cast and throws.
            if (this.splitContainerControl1.Panel2.Controls.Count > 0)
            {
                (splitContainerControl1.Panel2.Controls[0] as ManageCfcs).DoRefresh();
            }
            base.DoRefresh();
        }

        /// <summary>
        /// Determines whether this window should be brought to the front
        /// or create a new window, when a match the passed values exists.
        /// </summary>
        /// <param name="matchList">A dictionary of values, to match against the open windows.</param>
        /// <returns>True if this window should be brought to the front.</returns>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool result;
            // The base match is tried first. This check only adds a second way to match, for
            // requests aimed at this calculation's year.
            result = base.CanBringToFront(matchList);
            try
            {
                if (!result && matchList != null
                    && matchList.ContainsKey("RequestedWindowType")
                    && matchList["RequestedWindowType"] == "TRCTC"
                    && matchList.ContainsKey("TRYearID")
                    && matchList["TRYearID"] == CalculationID.ToString())
                {
                    result = true;
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium, null);
            }
            return result;
        }

        /// <summary>
        /// Refreshes and updates an open window based on a message that
        /// has been passed. This method can be used to send messages to
        /// a specific window or all windows, based on the type, content
        /// and receiver of the event args passed.
        /// </summary>
        /// <param name="sender">The object that is sending the refresh event.</param>
        /// <param name="e">The instructions and data on how to refresh the form.</param>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                // The base class sees every message first, including ones this method then ignores
                // by returning early.
                base.RefreshForm(sender, e);

                bool refresh = false;
                bool navigate = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES")
                        && IsMatch(e.Objects))
                    {
                        refresh = true;
                    }

                    if (e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED")
                        && e.Objects.ContainsKey("TRYearID")
                        && e.Objects["TRYearID"] == CalculationID.ToString())
                    {
                        refresh = true;
                    }

                    if (e.Objects.ContainsKey("TRCTC-NAVIGATE")
                        && IsMatch(e.Objects))
                    {
                        navigate = true;
                    }

                    string window = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];
                        // Only these windows can trigger a refresh here. A "Window" key naming any
                        // other window returns at once, before the navigate step below, so such a
                        // message never moves the selection even if it carries "TRCTC-NAVIGATE".
                        if (window == "TRRTC" || window == "TRGeneralComments" || window == "TRAttachments" || window == "TRReviewComment" || window == "ExchangeRateManager" || window == "TRCFC")
                        {
                            // An exchange-rate change matters only when it links this
                            // calculation's local and functional currencies. The pair is checked
                            // in both directions, so a rate entered either way round triggers a
                            // refresh. int.Parse throws if either currency key is absent; the
                            // catch below then reports it.
                            if (window == "ExchangeRateManager")
                            {
                                var originID = int.Parse(e.Objects["OriginCurrencyID"]);
                                var destinationID = int.Parse(e.Objects["DestinationCurrencyID"]);

                                if ((originID == ThisLC.ID && destinationID == ThisFC.ID) || (originID == ThisFC.ID && destinationID == ThisLC.ID))
                                {
                                    refresh = true;
                                }
                            }
                            // This is a separate if, not an else-if after the exchange-rate check.
                            // An "ExchangeRateManager" message therefore also reaches the else
                            // branch and refreshes when its TRYearID equals this calculation.
                            if (window == "TRReviewComment")
                            {
                                // Review comments are shared by several calculation types, so both
                                // the type and the year must match. Indexing without ContainsKey
                                // throws if either key is missing.
                                var type = e.Objects["CalculationType"];
                                var id = e.Objects["TRYearID"];
                                if(type == "CTC")
                                {
                                    if (id == CalculationID.ToString())
                                    {
                                        refresh = true;
                                    }
                                }
                            }
                            else
                            {
                                if (e.Objects.ContainsKey("TRYearID"))
                                {
                                    // This reuses the window variable to hold the year id; the
                                    // window name is not read again after this point.
                                    window = e.Objects["TRYearID"];
                                    if (window == CalculationID.ToString())
                                    {
                                        refresh = true;
                                    }
                                }
                            }

                        }
                        else
                        {
                            return;
                        }
                    }

                    if (refresh)
                    {
                        // The missing-exchange-rate check runs before every refresh. If the user
                        // cancels it, this window is closed rather than redrawn with incomplete
                        // rates.
                        if (!CanShow(this))
                        {
                            Program.MainTCForm.CloseWindowByID(ScreenId);
                            return;
                        }

                        DoRefresh();
                    }

                    if (navigate)
                    {
                        // Navigation runs after any refresh, so the item is selected in the
                        // freshly populated grid.
                        var itemID = Convert.ToInt64(e.Objects["ItemID"]);
                        SelectCell(itemID);
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Processes the updated XPath navigator with local data.
        /// </summary>
        /// <param name="data">The updated XPath navigator.</param>
        /// <returns>A dictionary of the processed local data.</returns>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);
            // With no data, only the base entries exist. LoadLists then throws when it casts keys
            // that were never added.
            if (data == null) { return localData; }
            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<CTCCalcOptions>(data, null);
            localData["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data, null);
            localData["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data, null);
            // Income categories are a list read under the "cicl" element; the other entries are
            // single objects.
            localData["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");
            localData["FixedRebate"] = XmlHelpers.ParseAndCreateFromXML<FixedRebate>(data, null);
            localData["TaskHeader"] = XmlHelpers.ParseAndCreateFromXML<TaskHeader>(data, null);
            localData["TaskMessage"] = XmlHelpers.ParseAndCreateFromXML<TaskMessage>(data, null);
            localData["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data, null);
            localData["SystemMessages"] = XmlHelpers.ParseAndCreateFromXML<MetaMessage>(data, null);
            return localData;
        }

        /// <summary>
        /// Processes the updated XPath navigator with row-level local data.
        /// </summary>
        /// <param name="rowIndex">The row index to process for.</param>
        /// <param name="data">The updated XPath navigator.</param>
        /// <returns>A dictionary of the processed local data.</returns>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var localData = base.ProcessRowLocalData(rowIndex, data);
            if (data == null) { return localData; }
            localData["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data, null);
            localData["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data, null);
            localData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);
            localData["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data, null);
            return localData;
        }

        /// <summary>
        /// Gets the print and export options to add to the existing exports.
        /// </summary>
        /// <returns>A dictionary of additional format options.</returns>
        protected override object GetPrintExportOptions()
        {
            // This tells the print and export code whether the functional-currency conversions are
            // shown, as "True" or "False".
            return new Dictionary<CalculationSelection, string>()
            {
                {
                    CalculationSelection.Conversions,
                    _showFC.ToString()
                }
            };
        }

        /// <summary>
        /// Gets the print calculations component, which displays all available
        /// calculations through a selector form.
        /// </summary>
        /// <returns>The selected calculation types to print.</returns>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            TRCalculationSelector selector = new TRCalculationSelector()
            {
                AllowRTC = _thisCtcCalcOptions.RoyaltyAvailable,
            };
            // Cancelling the selector returns no selection (0), so nothing is printed.
            return selector.ShowDialog(this) != DialogResult.OK ? 0 : selector.SelectedCalculations;
        }

        /// <summary>
        /// Gets the export calculations of the user control.
        /// </summary>
        /// <returns>The selected calculation types to export.</returns>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            TRCalculationSelector selector = new TRCalculationSelector()
            {
                AllowRTC = _thisCtcCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true,
            };
            // Unlike printing, exporting also offers the whole-workbook option.
            return selector.ShowDialog(this) != DialogResult.OK ? 0 : selector.SelectedCalculations;
        }

        /// <summary>
        /// Gets the individual file name for the calculations in this user control.
        /// </summary>
        /// <returns>The individual file name.</returns>
        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type value become spaces in the file name. For
            // example, a value "CT_Calc" gives "Co - CT Calc - 2020.xlsx".
            return ThisCompany.Name + " - " +
                ThisCalculationType.Value.Replace("_", " ") + " - " +
                ThisTRYear.Description + ".xlsx";
        }

        /// <summary>
        /// Gets the workbook file name for the calculations in this user control.
        /// </summary>
        /// <returns>The workbook file name.</returns>
        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - " +
                "Workbook - " +
                ThisTRYear.Description + ".xlsx";
        }

        /// <summary>
        /// Gets the combined file name when all calculations are being exported.
        /// </summary>
        /// <returns>The combined file name.</returns>
        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - " +
                "TR - " +
                ThisTRYear.Description + ".xlsx";
        }
        #endregion          

        /// <summary>
        /// Indicates whether this control can be shown. This method should be
        /// used for scenarios where the user should be prevented from viewing
        /// this control, if a condition is not met for instance.
        /// </summary>
        /// <param name="parent">The parent window of this user control.</param>
        public bool CanShow(IWin32Window parent)
        {
            MissingExchangeRates form = new MissingExchangeRates()
            {
                CurrentCalculationType = ERCalculationSelection.CTC,
                CurrentCalculationID = CalculationID,
                CurrentCompanyID = CurrentCompanyID
            };
            // The missing-rates form decides for itself whether to appear. Only Cancel blocks
            // showing; any other result, including when the form is not shown, allows it.
            return form.MaybeShow(parent) != DialogResult.Cancel;
        }

        /// <summary>
        /// Load various lists used in this user control.
        /// </summary>
        private void LoadLists()
        {
            // The server call sends the current lock info and roles with the request. The reply is
            // parsed into LocalData before the fields below are read from it.
            var xml = Utils.ServerPostCall<string>("TRCTC/GetCTXML", new Dictionary<string, object>()
            {
                { "TRYearID", CalculationID }, { "ShowFC", _showFC }, { "LockInfo", LockInfo },{ "Roles", Program.Roles }
            });
            ParseReceivedXML(xml);
            // The lock id returned in the reply is copied back into LockInfo, so the next request
            // sends the current lock.
            LockInfo.LockID = ThisLock.ID;
            _thisCtcCalcOptions = (CTCCalcOptions)LocalData["CalcOptions"];
            ThisLC = (LocalCurrency)LocalData["LocalCurrency"];
            ThisFC = (FunctionalCurrency)LocalData["FunctionalCurrency"];
            ThisICs = (List<CompanyIncomeCategory>)LocalData["CompanyIncomeCategories"];
            ThisFixedRebate = (FixedRebate)LocalData["FixedRebate"];
            ThisTaskHeader = (TaskHeader)LocalData["TaskHeader"];
            ThisTaskMessage = (TaskMessage)LocalData["TaskMessage"];
            ThisTRYear = (TRYear)LocalData["TRYear"];
            // Workflow runs last, after every field it may read has been set from this reply.
            Workflow();
        }
    }
}
