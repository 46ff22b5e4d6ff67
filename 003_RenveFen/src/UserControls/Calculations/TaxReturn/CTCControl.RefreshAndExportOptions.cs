/*
 * Lets this part of the CTC window decide when it reacts to refresh broadcasts, turn server XML
 * into typed LocalData entries, and supply print and export choices and file names. LoadLists
 * posts to the server and passes the reply to ParseReceivedXML. It then reads back the LocalData
 * keys that ProcessUpdateLocalData writes and stores them in fields. RefreshForm and the export
 * methods rely on those fields (CalculationID, ThisLC, ThisFC, _thisCtcCalcOptions, ThisTRYear),
 * so LoadLists must have run first. A refresh always passes through CanShow, which can close the
 * window instead of refreshing it.
 */
#region Dependencies
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Events;
using RenveFen.UserControls.Base;
#endregion

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : MappableControl
    {
        #region Callbacks
        /// <summary>
        /// Check if a window can become a MDI child of this window.
        /// </summary>
        /// <param name="matchList">A list with properties which the window should match to be allowed as a MDI child.</param>
        /// <returns>True if the window can be a MDI child.</returns>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base rule runs first; this override only widens it and never turns a base true
            // into false.
            bool result = base.CanBringToFront(matchList);
            try
            {
                // A request for a "TRCTC" window is accepted only when it names this window's tax
                // return year.
                if (!result &&
                    matchList != null &&
                    matchList.ContainsKey("RequestedWindowType") &&
                    matchList["RequestedWindowType"] == "TRCTC" &&
                    matchList.ContainsKey("TRYearID"))
                {
                    // The comparison is on strings: CalculationID 42 matches "42" but not "042".
                    if (matchList["TRYearID"] == this.CalculationID.ToString())
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
            return result;
        }
        /// <summary>
        /// Whether the form needs to be refreshed.
        /// </summary>
        /// <param name="sender">The sender of these arguments.</param>
        /// <param name="e">The event arguments containing a dictionary of property-value pairs that can be inspected to determine update and refresh requirements.</param>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                // The flags are only collected here; refreshing and navigating happen after every
                // key has been inspected.
                bool MustRefresh = false;
                bool NavigateToCell = false;
                string currentTargetWindow = string.Empty;
                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") &&
                        IsMatch(e.Objects))
                    {
                        MustRefresh = true;
                    }
                    if (e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED") &&
                        e.Objects.ContainsKey("TRYearID"))
                    {
                        if (e.Objects["TRYearID"] == this.CalculationID.ToString())
                        {
                            MustRefresh = true;
                        }
                    }
                    if (e.Objects.ContainsKey("TRCTC-NAVIGATE") &&
                       IsMatch(e.Objects))
                    {
                        NavigateToCell = true;
                    }
                    // When a "Window" key is present but names a window outside this list, the
                    // method returns at once. Any refresh or navigation already flagged by the
                    // earlier keys is then dropped.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        currentTargetWindow = e.Objects["Window"];
                        if (currentTargetWindow == "TRRTC" ||
                            currentTargetWindow == "TRGeneralComments" ||
                            currentTargetWindow == "TRAttachments" ||
                            currentTargetWindow == "TRReviewComment" ||
                            currentTargetWindow == "ExchangeRateManager" ||
                            currentTargetWindow == "TRCFC")
                        {
                            // A rate change counts only for this window's own currency pair, in
                            // either direction. For example, with LC 1 and FC 5, origin 5 and
                            // destination 1 triggers a refresh. A missing or non-numeric ID makes
                            // Int32.Parse throw, and the catch below logs it at Medium severity.
                            if (currentTargetWindow == "ExchangeRateManager")
                            {
                                int current1 = Int32.Parse(e.Objects["OriginCurrencyID"]);
                                int current2 = Int32.Parse(e.Objects["DestinationCurrencyID"]);
                                if ((current1 == this.ThisLC.ID && current2 == this.ThisFC.ID) ||
                                    (current1 == this.ThisFC.ID && current2 == this.ThisLC.ID))
                                {
                                    MustRefresh = true;
                                }
                            }
                            // This if/else is separate from the exchange-rate check above, so an
                            // "ExchangeRateManager" message also reaches the else branch and can
                            // refresh through a matching TRYearID.
                            if (currentTargetWindow == "TRReviewComment")
                            {
                                string current1 = e.Objects["CalculationType"];
                                string current2 = e.Objects["TRYearID"];
                                // A review comment counts only when it belongs to a CTC
                                // calculation of this same year.
                                if (current1 == "CTC")
                                {
                                    if (current2 == this.CalculationID.ToString())
                                    {
                                        MustRefresh = true;
                                    }
                                }
                            }
                            else
                            {
                                if (e.Objects.ContainsKey("TRYearID"))
                                {
                                    // currentTargetWindow is reused here to hold the year ID
                                    // instead of the window name.
                                    currentTargetWindow = e.Objects["TRYearID"];
                                    if (currentTargetWindow == this.CalculationID.ToString())
                                    {
                                        MustRefresh = true;
                                    }
                                }
                            }

                        }
                        else
                        {
                            return;
                        }
                    }
                }
                if (MustRefresh)
                {
                    // If CanShow is cancelled, the window is closed by its ScreenId and the method
                    // returns, so a pending navigation is skipped as well.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(this.ScreenId);
                        return;
                    }
                    this.DoRefresh();
                }
                if (NavigateToCell)
                {
                    // "ItemID" must be present whenever "TRCTC-NAVIGATE" is sent; a missing key
                    // throws and is logged by the catch below.
                    long id = Convert.ToInt64(e.Objects["ItemID"]);
                    SelectCell(id);
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }
        /// <summary>
        /// Extends the base result with typed objects parsed from the same XML node, under the keys
        /// that LoadLists casts back. For null data, only the base entries are returned.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(System.Xml.XPath.XPathNavigator data)
        {
            Dictionary<string, object> result = base.ProcessUpdateLocalData(data);
            if (data == null)
            {
                return result;
            }
            result["CalcOptions"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<CTCCalcOptions>(data, null);
            result["LocalCurrency"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data, null);
            result["FunctionalCurrency"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data, null);
            // Income categories are read as a list under the "cicl" element, while every other
            // entry is parsed as a single object.
            result["CompanyIncomeCategories"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");
            result["FixedRebate"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<FixedRebate>(data, null);
            result["TaskHeader"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<TaskHeader>(data, null);
            result["TaskMessage"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<TaskMessage>(data, null);
            result["TRYear"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<TRYear>(data, null);
            return result;
        }
        /// <summary>
        /// Per-row counterpart of ProcessUpdateLocalData: it adds the annotation, move, add/delete
        /// and validation objects for the row. For null data, only the base entries are returned.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, System.Xml.XPath.XPathNavigator data)
        {
            Dictionary<string, object> result = base.ProcessRowLocalData(rowIndex, data);
            if (data == null)
            {
                return result;
            }
            result["Annotation"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<Annotation>(data, null);
            result["Move"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<Move>(data, null);
            result["AddDelete"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);
            result["Validate"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<Validate>(data, null);
            return result;
        }
        protected override object GetPrintExportOptions()
        {
            // The only option passed to print and export is the functional-currency display
            // setting, keyed to the CTC calculation.
            var opts = new Dictionary<CalculationSelection, string>
            {
                { CalculationSelection.Calculation_TRCTC, _showFC.ToString() }
            };
            return opts;
        }
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // The RTC choice is offered only when the calculation options report royalties as
            // available. _thisCtcCalcOptions must already be loaded by LoadLists.
            var dlg = new TRCalculationSelector
            {
                AllowRTC = ((GeneralCalcOptions)_thisCtcCalcOptions).RoyaltyAvailable
            };
            // Any result other than OK, including closing the dialog, means nothing is printed.
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return CalculationSelection.None;
            var calcToPrint = dlg.SelectedCalculations;
            return calcToPrint;
        }
        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Same as the print selector, except that a workbook may also be chosen for export.
            var dlg = new TRCalculationSelector
            {
                AllowRTC = ((GeneralCalcOptions)_thisCtcCalcOptions).RoyaltyAvailable,
                AllowWorkbook = true
            };
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return CalculationSelection.None;
            var calcToExport = dlg.SelectedCalculations;
            return calcToExport;
        }
        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces. For example, company "Alpha",
            // type "A_B" and year "Y1" give "Alpha - A B - Y1.xlsx".
            string name = ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTRYear.Description + ".xlsx";
            return name;
        }
        protected override string GetWorkbookExportFileName()
        {
            // Unlike the individual name, the workbook and combined names use fixed labels instead
            // of the calculation type.
            string name = ThisCompany.Name + " - Workbook - " + ThisTRYear.Description + ".xlsx";
            return name;
        }
        protected override string GetCombinedExportFileName()
        {
            string name = ThisCompany.Name + " - TR - " + ThisTRYear.Description + ".xlsx";
            return name;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Check if this window can be created.
        /// </summary>
        /// <returns>True, if the window can be created, false otherwise.</returns>
        public bool CanShow(IWin32Window parent)
        {
            // The check covers the CTR, CTC, CIT and CFC calculations of this year and company.
            var missingExchangeRatesDlg = new MissingExchangeRates()
            {
                CurrentCalculationType = ERCalculationSelection.CTR_CTC_CIT_CFC,
                CurrentCalculationID = this.CalculationID,
                CurrentCompanyID = this.CurrentCompanyID
            };
            var dlgResult = missingExchangeRatesDlg.MaybeShow(parent);
            // Only Cancel blocks the window; any other dialog result lets it open or refresh.
            if (dlgResult == DialogResult.Cancel)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Load all the drop down lists.
        /// </summary>
        private void LoadLists()
        {
            try
            {
                // Fetches this year's data together with the FC flag, the current lock information
                // and the user's roles. ParseReceivedXML fills LocalData from the reply.
                ParseReceivedXML
                (
                    RenveFen.Helpers.Utils.ServerPostCall<string>
                    (
                        "TRCTC/GetCTXML",
                        new Dictionary<string, object>
                        {
                            { "TRYearID", CalculationID },
                            { "ShowFC", _showFC },
                            { "LockInfo", LockInfo },
                            { "Roles", Program.Roles }
                        }
                    )
                );
                // Records the lock returned with this load, so that the lock information sent on
                // later calls carries its ID.
                LockInfo.LockID = ThisLock.ID;
                // Each cast depends on ProcessUpdateLocalData having stored the key. A missing key
                // or a wrong type throws, and the fields set before it are kept.
                _thisCtcCalcOptions = (CTCCalcOptions)LocalData["CalcOptions"];
                ThisLC = (Currency)LocalData["LocalCurrency"];
                ThisFC = (Currency)LocalData["FunctionalCurrency"];
                ThisICs = (List<CompanyIncomeCategory>)LocalData["CompanyIncomeCategories"];
                ThisFixedRebate = (FixedRebate)LocalData["FixedRebate"];
                ThisTaskHeader = (TaskHeader)LocalData["TaskHeader"];
                ThisTaskMessage = (TaskMessage)LocalData["TaskMessage"];
                ThisTRYear = (TRYear)LocalData["TRYear"];
                // Workflow runs only after every field above has been assigned.
                Workflow();
            }
            catch (Exception)
            {
                // Rethrowing keeps the original stack trace and leaves error handling to the
                // caller.
                throw;
            }
        }
        #endregion
    }
}
