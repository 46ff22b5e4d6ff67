/*
 * Handles several jobs for the DISBS calculation window: deciding whether the open window answers
 * a request, reacting to refresh broadcasts, turning XML data into option objects, and supplying
 * print and export choices and file names. RefreshForm reads the event's Objects dictionary and
 * sets two flags. When a refresh is due, it first runs CanShow, which checks for missing exchange
 * rates, and closes the window if that check is cancelled; otherwise it calls DoRefresh and then
 * selects any requested item. The two Process methods add parsed objects, under fixed keys, to the
 * dictionaries built by the base class. CheckMapping opens the current-year mapping dialog and
 * then the previous-year one, each only when the calculation options ask for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Events;
using RenveFen.UserControls.Base;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        /// <summary>
        /// The base class is asked first. Only when it declines does the method accept a DISBS
        /// request for the same company and tax period. For example, RequestedWindowType "DISBS",
        /// CompanyID "5" and TaxPeriodID "12" return true when the current IDs are 5 and 12.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            using (logger.BeginTraceScope(new { matchList }))
            {
                var retval=base.CanBringToFront(matchList);
                try
                {
                    if (!retval && matchList != null)
                        if ((matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "DISBS") &&
                            matchList.ContainsKey("TaxPeriodID") && matchList.ContainsKey("CompanyID"))
                        {
                            // If either ID is not a valid integer, int.Parse throws, the catch
                            // reports the error, and the base result is returned.
                            var companyID = int.Parse(matchList["CompanyID"]);
                            var taxPeriodId = int.Parse(matchList["TaxPeriodID"]);

                            if (companyID == CurrentCompanyID && taxPeriodId == CurrentTaxPeriodID)
                                retval = true;
                        }
                }
                catch (Exception e)
                {
                    Program.HandleError(e);
                }

                return retval;
            }
        }

        /// <summary>
        /// Sets a refresh flag and a navigate flag from the broadcast keys, so one event can do
        /// both; the refresh always runs before the navigation.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            using (logger.BeginTraceScope(new { sender, e }))
            {
                try
                {
                    base.RefreshForm(sender, e);

                    var shouldRefresh = false;
                    var navigateToItem = false;
                    if (e.Objects != null)
                    {
                        // A mapping-value update refreshes the window only when IsMatch accepts
                        // the event's objects.
                        if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                        {
                            shouldRefresh = true;
                        }

                        // Tax periods are compared as text against CurrentTaxPeriodID.ToString(),
                        // so "12" matches period 12 but "012" does not.
                        if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID"))
                            if ((string) e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                                shouldRefresh = true;

                        if (e.Objects.ContainsKey("DISBS-NAVIGATE") && e.Objects.ContainsKey("TaxPeriodID"))
                            if ((string) e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                                navigateToItem = true;

                        // This variable holds the window name only until the branches below reuse
                        // it for the tax period or company text they compare.
                        var window = string.Empty;
                        if (e.Objects.ContainsKey("Window"))
                        {
                            window = (string) e.Objects["Window"];
                            // The listed windows are the ones whose changes can affect this
                            // calculation; any other window name leaves shouldRefresh unchanged.
                            switch ((string) e.Objects["Window"])
                            {
                                case "CTC":
                                case "RTC":
                                case "DTC":
                                case "DTCJournalEditor":
                                case "DTCOB":
                                case "ITL":
                                case "RTL":
                                case "DISBSMapping":
                                case "DISBSSplitMapping":
                                case "AccReviewComments":
                                case "ExchangeRateManager":
                                    // Refreshes when the changed rate pairs the local and
                                    // functional currencies in either direction, or the local and
                                    // reporting currencies when a reporting currency is set. For
                                    // example, with local ID 1 and functional ID 2, origin 2 and
                                    // destination 1 trigger a refresh.
                                    if (window == "ExchangeRateManager")
                                    {
                                        var origin = int.Parse(e.Objects["OriginCurrencyID"]);
                                        var destination = int.Parse(e.Objects["DestinationCurrencyID"]);

                                        if ((origin == ThisLC.ID && destination == ThisFC.ID) ||
                                            (origin == ThisFC.ID && destination == ThisLC.ID))
                                            shouldRefresh = true;
                                        if (_reportingCurrencyID.HasValue &&
                                            ((origin == ThisLC.ID && destination == _reportingCurrencyID.Value) ||
                                             (origin == _reportingCurrencyID.Value && destination == ThisLC.ID)))
                                            shouldRefresh = true;
                                    }
                                    else if (window == "AccReviewComments")
                                    {
                                        // A review comment refreshes the window only when it
                                        // belongs to a DISBS calculation whose ID equals this tax
                                        // period.
                                        var calculation = (string) e.Objects["CalculationType"];
                                        var calculationId = (string) e.Objects["CalculationID"];

                                        if (calculation == "DISBS" && calculationId == CurrentTaxPeriodID.ToString())
                                            shouldRefresh = true;
                                    }
                                    else if (e.Objects.ContainsKey("TaxPeriodID"))
                                    {
                                        // The remaining windows are matched by tax period when
                                        // they send one.
                                        window = (string) e.Objects["TaxPeriodID"];

                                        if (window == CurrentTaxPeriodID.ToString())
                                            shouldRefresh = true;
                                    }
                                    else if (e.Objects.ContainsKey("CompanyID") && e.Objects.ContainsKey("CompanyID"))
                                    {
                                        // Windows that send no tax period are matched by company
                                        // instead.
                                        window = (string) e.Objects["CompanyID"];
                                        if (window == CurrentCompanyID.ToString())
                                            shouldRefresh = true;
                                    }

                                    break;
                            }
                        }
                    }

                    if (shouldRefresh)
                    {
                        // When the missing-rates check is cancelled, the window is closed by
                        // ScreenId and the method returns, so neither DoRefresh nor the navigation
                        // runs.
                        if (!CanShow(this))
                        {
                            Program.MainTCForm.CloseWindowByID(ScreenId);
                            return;
                        }

                        DoRefresh();
                    }

                    if (navigateToItem)
                    {
                        // ItemID is read only for a navigate request. A missing key or a
                        // non-numeric value throws here and is passed to Program.HandleError.
                        var itemId = Convert.ToInt64(e.Objects["ItemID"]);
                        SelectCell(itemId);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// With null data the base dictionary is returned unchanged. Otherwise, calculation
        /// options, both currencies, and the Views and ViewGroupMappings lists are added, and each
        /// list is named by its second argument.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (logger.BeginTraceVerboseScope(new { data }))
            {
                var retval = base.ProcessUpdateLocalData(data);
                if (data == null) return retval;

                retval["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<DISBSCalcOptions>(data);
                retval["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
                retval["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
                retval["Views"] = XmlHelpers.ParseAndCreateListFromXML<MultiViewItem>(data,"Views");
                retval["ViewGroupMappings"] = XmlHelpers.ParseAndCreateListFromXML<ViewGroupMapping>(data,"ViewGroupMappings");

                return retval;
            }
        }

        /// <summary>
        /// Per-row data gets six entries added to the base result, one for each row-level object
        /// type parsed from the same navigator.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            using (logger.BeginTraceVerboseScope(new { rowIndex, data }))
            {
                var retval = base.ProcessRowLocalData(rowIndex, data);
                if (data == null) return retval;

                retval["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
                retval["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
                retval["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
                retval["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
                retval["CalculationGroup"] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);
                retval["CalculationItem"] = XmlHelpers.ParseAndCreateFromXML<CalculationItem>(data);

                return retval;
            }
        }

        /// <summary>
        /// Maps DISBS to the split setting, the currency type and the reporting currency ID, joined
        /// with "|". Without a reporting currency the string ends with a trailing "|", so all three
        /// positions remain.
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            using (logger.BeginTraceScope())
            {
                return new Dictionary<CalculationSelection, string>
                       {
                           {
                               CalculationSelection.DISBS, string.Join("|", _split.ToString(),
                                                                       _curType.ToString(),
                                                                       _reportingCurrencyID.HasValue
                                                                           ? _reportingCurrencyID.Value.ToString()
                                                                           : string.Empty)
                           }
                       };
            }
        }
        
        /// <summary>
        /// The print selector offers the CBC and royalty options only when the calculation options
        /// make them available. Any dialog result other than OK returns 0, meaning no calculations.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            using (logger.BeginTraceScope())
            {
                var selector = new AccCalculationSelector{
                                                             AllowCBC=ThisCalcOptions.CBCAvailable,
                                                             AllowRoyalty=ThisCalcOptions.RoyaltyAvailable
                                                         };
                return selector.ShowDialog(this) != DialogResult.OK ? 0 : selector.SelectedCalculations;
            }
        }

        /// <summary>
        /// Same as the print selection, but the workbook option is always offered for export.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            using (logger.BeginTraceScope())
            {
                var selector = new AccCalculationSelector{
                                                             AllowCBC=ThisCalcOptions.CBCAvailable,
                                                             AllowRoyalty=ThisCalcOptions.RoyaltyAvailable,
                                                             AllowWorkbook=true
                                                         };
                return selector.ShowDialog(this) != DialogResult.OK ? 0 : selector.SelectedCalculations;
            }
        }

        protected override string GetIndividualExportFileName()
        {
            using (logger.BeginTraceScope())
            {
                // Joins the company name, the calculation type with underscores turned into
                // spaces, and the period description. For example, "Alpha", "X_Y" and "P1" give
                // "Alpha - X Y - P1.xlsx".
                return ThisCompany.Name +
                       " - " + ThisCalculationType.Value.Replace("_", " ")
                       + " - " + ThisTaxPeriod.Description + ".xlsx";
            }
        }

        protected override string GetWorkbookExportFileName()
        {
            using (logger.BeginTraceScope())
            {
                // The workbook name puts "Workbook" in place of the calculation type.
                return ThisCompany.Name + " - Workbook" + " - " + ThisTaxPeriod.Description + ".xlsx";
            }
        }

        protected override string GetCombinedExportFileName()
        {
            using (logger.BeginTraceScope())
            {
                // The combined export name has only the company and the period.
                return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
            }
        }

        /// <summary>
        /// Sets up the missing-exchange-rates dialog for this DISBS period and company. The
        /// reporting currency is passed only when the view shows reporting currency. Any result
        /// except Cancel counts as allowed.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            using (logger.BeginTraceScope(new { parent }))
            {
                var erDialog = new MissingExchangeRates
                               {
                                   CurrentCalculationType = ERCalculationSelection.DISBS,
                                   CurrentCalculationID = CurrentTaxPeriodID,
                                   CurrentCompanyID = CurrentCompanyID
                               };
                if (_curType == CurrencyType.Reporting)
                    erDialog.CurrentReportingCurrencyID = _reportingCurrencyID;

                return erDialog.MaybeShow(parent) != DialogResult.Cancel;
            }
        }

        /// <summary>
        /// The current-year mapping dialog comes first. The previous-year dialog follows only when
        /// previous-year mapping is both available and required. Both are modal and use the same
        /// company, period and current view.
        /// </summary>
        internal void CheckMapping()
        {
            using (logger.BeginTraceDebugScope())
            {
                if (ThisCalcOptions.CurrentYearMappingRequired)
                    new DISBSMapping(isPrevious: false)
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentTaxPeriodID = CurrentTaxPeriodID,
                        CurrentViewID=ThisCalcOptions.CurrentViewId
                    }.ShowDialog(this);
                if (ThisCalcOptions.PreviousYearMappingAvailable &&
                    ThisCalcOptions.PreviousYearMappingRequired)
                    new DISBSMapping(isPrevious: true)
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentTaxPeriodID = CurrentTaxPeriodID,
                        CurrentViewID = ThisCalcOptions.CurrentViewId
                    }.ShowDialog(this);
            }
        }
    }
}
