/*
 * Handles refresh broadcasts, matching of open windows, XML parsing into local data, print and
 * export settings, and the checks run before the calculation window is shown. RefreshForm reads
 * the event's keys and sets two flags. An update flag first runs CanShow, which either closes the
 * window or lets DoRefresh run. A navigate flag selects the cell for the event's ItemID. The print
 * and export overrides build an options string and Excel file names from the current company,
 * calculation type and tax period, and return 0 when the selector dialog is cancelled.
 */
using RenveFen.Tracer.Serilog.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DISBS;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        /// <summary>
        /// Decides whether an open instance matches a request. The base result wins. Otherwise the
        /// instance matches only when RequestedWindowType is "DISBS" and CompanyID and TaxPeriodID
        /// both parse to this control's current IDs. For example, {RequestedWindowType:"DISBS",
        /// CompanyID:"5", TaxPeriodID:"12"} matches a control on company 5 and period 12.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool matching = base.CanBringToFront(matchList);

            try
            {
                if (!matching && matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "DISBS" && matchList.ContainsKey("TaxPeriodID") && matchList.ContainsKey("CompanyID"))
                {
                    // int.Parse throws on non-numeric text, and the catch then reports it, so
                    // matching keeps its false value.
                    var cID = int.Parse(matchList["CompanyID"]);
                    var tpID = int.Parse(matchList["TaxPeriodID"]);
                    if (cID == CurrentCompanyID && tpID == CurrentTaxPeriodID)
                    {
                        matching = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            return matching;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            base.RefreshForm(sender, e);

            try
            {
                // Every trigger below only sets a flag, so several triggers in one event still
                // cause a single refresh, and that refresh runs after all checks.
                var forceUpdate = false;
                var forceNavigate = false;

                if (e.Objects != null)
                {
                    // Mapping-value updates count only when IsMatch accepts the event objects.
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                    {
                        forceUpdate = true;
                    }

                    // The period is compared as text against CurrentTaxPeriodID.ToString(), so
                    // "012" does not match period 12.
                    if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                    {
                        forceUpdate = true;
                    }

                    // A navigation request needs a matching period, and its ItemID is read only
                    // after any refresh has run.
                    if (e.Objects.ContainsKey("DISBS-NAVIGATE") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                    {
                        forceNavigate = true;
                    }

                    var window = string.Empty;

                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];

                        // Only the listed window names are examined; any other name leaves both
                        // flags unchanged.
                        switch (window)
                        {
                            case "CTC":
                            case "RTC":
                            case "DTC":
                            case "DTCJournalEditor":
                            case "DTCOB":
                            case "CTL":
                            case "RTL":
                            case "DISBSMapping":
                            case "DISBSSplitMapping":
                            case "AccReviewComments":
                            case "ExchangeRateManager":
                                // An exchange-rate change counts in either direction between the
                                // local and functional currencies. With local ID 1 and functional
                                // ID 2, origin 2 to destination 1 triggers a refresh. A pair
                                // between the local and reporting currencies also counts, but only
                                // when a reporting currency is set.
                                if (window == "ExchangeRateManager")
                                {
                                    // A missing currency key or non-numeric value throws here, and
                                    // the outer catch handles it.
                                    var originCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                                    var destinationCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);

                                    if ((originCurrencyID == ThisLC.ID && destinationCurrencyID == ThisFC.ID) || (originCurrencyID == ThisFC.ID && destinationCurrencyID == ThisLC.ID))
                                    {
                                        forceUpdate = true;
                                    }

                                    if (_reportingCurrencyID.HasValue && ((originCurrencyID == ThisLC.ID && destinationCurrencyID == _reportingCurrencyID.Value) || (originCurrencyID == _reportingCurrencyID.Value && destinationCurrencyID == ThisLC.ID)))
                                    {
                                        forceUpdate = true;
                                    }
                                }
                                else if (window == "AccReviewComments")
                                {
                                    // The review-comment target matches only for type "DISBS" with
                                    // a CalculationID equal to the current tax period ID as text.
                                    var calculationType = e.Objects["CalculationType"];
                                    var calculationID = e.Objects["CalculationID"];

                                    if (calculationType == "DISBS" && calculationID == CurrentTaxPeriodID.ToString())
                                    {
                                        forceUpdate = true;
                                    }
                                }
                                else if (e.Objects.ContainsKey("TaxPeriodID"))
                                {
                                    // The window variable is reused here to hold the event's tax
                                    // period ID.
                                    window = e.Objects["TaxPeriodID"];

                                    if (window == CurrentTaxPeriodID.ToString())
                                    {
                                        forceUpdate = true;
                                    }
                                }
                                else if (e.Objects.ContainsKey("CompanyID") && e.Objects.ContainsKey("CompanyID"))
                                {
                                    // The company check applies only to listed windows whose event
                                    // carries no TaxPeriodID.
                                    window = e.Objects["CompanyID"];

                                    if (window == CurrentCompanyID.ToString())
                                    {
                                        forceUpdate = true;
                                    }
                                }

                                break;
                        }
                    }
                }

                if (forceUpdate)
                {
                    // If the missing-exchange-rate check is cancelled, the window is closed by its
                    // ScreenId. The return also skips any pending navigation.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(this.ScreenId);
                        return;
                    }
                    else
                    {
                        DoRefresh();
                    }
                }

                if (forceNavigate)
                {
                    // Convert.ToInt64 throws on a missing or non-numeric ItemID, and the catch
                    // below reports the error.
                    var itemID = Convert.ToInt64(e.Objects["ItemID"]);
                    SelectCell(itemID);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// A null navigator returns the base dictionary unchanged. Otherwise five parsed objects
        /// are stored by name, replacing any base entries that use the same keys.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var result = base.ProcessUpdateLocalData(data);

            if (data == null)
            {
                return result;
            }

            result["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<DISBSCalcOptions>(data);
            result["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            result["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
            result["Views"] = XmlHelpers.ParseAndCreateListFromXML<MultiViewItem>(data, "Views");
            result["ViewGroupMappings"] = XmlHelpers.ParseAndCreateListFromXML<ViewGroupMapping>(data, "ViewGroupMappings");

            return result;
        }

        /// <summary>
        /// Adds six objects parsed from one row's XML to the base row dictionary, and returns the
        /// base dictionary untouched when data is null.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var result = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)
            {
                return result;
            }

            result["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
            result["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
            result["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
            result["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
            result["CalculationGroup"] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);
            result["CalculationItem"] = XmlHelpers.ParseAndCreateFromXML<CalculationItem>(data);

            return result;
        }

        protected override object GetPrintExportOptions()
        {
            // The three fields are joined with "|". With reporting currency ID 7 the last segment
            // is "7"; without one the string ends in "|".
            var options = _split + "|" + _curType + "|" + (_reportingCurrencyID.HasValue ? _reportingCurrencyID.Value.ToString() : string.Empty);
            var printExportOptions = new Dictionary<CalculationSelection, string> { { CalculationSelection.DISBS, options } };

            return printExportOptions;
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // The print selector offers CBC and royalty only when the calc options allow them.
            var form = new AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
            };
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                // A dialog that is not confirmed yields 0, the zero value of CalculationSelection.
                return 0;
            }

            return form.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Unlike the print selector, export also offers the workbook choice.
            var form = new AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return 0;
            }

            return form.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces. Company "North", type "DIS_BS"
            // and period "FY1" give "North - DIS BS - FY1.xlsx".
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            // The workbook name drops the calculation type and uses the fixed word "Workbook".
            return ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            // The combined export name uses only the company and the tax period.
            return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        /// <summary>
        /// Returns false only when the missing-exchange-rate dialog ends in Cancel; any other
        /// result allows the window. The reporting currency is passed only when _curType is Both.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            // Check for missing ERs
            var missingER = new MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.DISBS,
                CurrentCalculationID = CurrentTaxPeriodID,
                CurrentCompanyID = CurrentCompanyID
            };
            if (_curType == CurrencyType.Both)
            {
                missingER.CurrentReportingCurrencyID = _reportingCurrencyID;
            }
            if (missingER.MaybeShow(parent) == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows up to two modal mapping dialogs in order: the current year first, then the
        /// previous year. Each blocks until it is closed. The previous-year dialog needs both its
        /// available and required options set, and both dialogs receive the current view ID.
        /// </summary>
        internal void CheckMapping()
        {
            // Show mapping window
            if (ThisCalcOptions.CurrentYearMappingRequired)
            {
                var mapper = new DISBSMapping(false)
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CurrentTaxPeriodID,
                    CurrentViewID = ThisCalcOptions.CurrentViewId
                };
                mapper.ShowDialog(this);
            }
            if (ThisCalcOptions.PreviousYearMappingAvailable && ThisCalcOptions.PreviousYearMappingRequired)
            {
                var mapper = new DISBSMapping(true)
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CurrentTaxPeriodID,
                    CurrentViewID = ThisCalcOptions.CurrentViewId
                };
                mapper.ShowDialog(this);
            }
        }
    }
}
