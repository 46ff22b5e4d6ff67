/*
 * Reacts to refresh broadcasts, parses server XML into local data, supplies print and export
 * hooks, and loads the lists for the DTC tax-return calculation view. RefreshForm reads the
 * event's string map to decide whether to reload the view, jump to a cell, or both. A reload first
 * runs the missing-exchange-rate check and closes the window if the user cancels it. LoadLists
 * posts the current year, the functional-currency flag, lock info and roles to the server and
 * passes the reply to ParseReceivedXML. It then reads the options, currencies and year back from
 * LocalData under the keys that ProcessUpdateLocalData writes, and finally calls Workflow.
 */
using AutoMapper;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Services;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {
        #region Events

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // Reload and navigation are decided separately, so one event can set both; the
                // reload runs first, so the cell is selected on the refreshed sheet.
                bool FormReload = false;
                bool NavigateTo = false;
                if (e.Objects != null)
                {
                    #region Check If Should Reload
                    // Check For Mapping Changes First
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
                    {
                        // A mapping update reloads the view only when IsMatch accepts the event's
                        // contents.
                        if (IsMatch(e.Objects))
                        {
                            FormReload = true;
                        }
                    }

                    // Check For Tax Return State Change
                    if (e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED") && e.Objects.ContainsKey("TRYearID"))
                    {
                        // Years are compared as strings against CurrentTRYearID.ToString(), so the
                        // sender must format the ID the same way; for example, "042" would not
                        // match year 42.
                        if (e.Objects["TRYearID"] == CurrentTRYearID.ToString())
                        {
                            FormReload = true;
                        }
                    }

                    // Check For NavigateTo
                    if (e.Objects.ContainsKey("TRDTC-NAVIGATE") && e.Objects.ContainsKey("TRYearID"))
                    {
                        if (e.Objects["TRYearID"] == CurrentTRYearID.ToString())
                        {
                            NavigateTo = true;
                        }
                    }

                    // Check For Related Other Data Updates, And Handle
                    string strRefreshWindow = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        strRefreshWindow = e.Objects["Window"];
                        // Any other Window value is ignored here, though other keys in the same
                        // event may still trigger a reload or navigation.
                        if (strRefreshWindow == "TRCTC" || strRefreshWindow == "TRDTMapping" || strRefreshWindow == "TRReviewComment" || strRefreshWindow == "ExchangeRateManager")
                        {
                            if (strRefreshWindow == "ExchangeRateManager")
                            {
                                // int.Parse throws if either key is missing or not numeric; the
                                // outer catch reports it and the view is left as it was.
                                int intOriginCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                                int intDestinationCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);

                                // A rate change matters in either direction between this view's
                                // two currencies, LC to FC or FC to LC.
                                if ((intOriginCurrencyID == ThisLC.ID && intDestinationCurrencyID == ThisFC.ID) || (intOriginCurrencyID == ThisFC.ID && intDestinationCurrencyID == ThisLC.ID))
                                {
                                    FormReload = true;
                                }
                            }

                            // Check For TR Review Comment, And Handle
                            if (strRefreshWindow == "TRReviewComment")
                            {
                                // A review-comment event must carry CalculationType and TRYearID;
                                // if either key is absent, the indexer throws into the catch.
                                string strCalculationType = e.Objects["CalculationType"];
                                string strTRYearID = e.Objects["TRYearID"];
                                if (strCalculationType == "DTC" && strTRYearID == CurrentTRYearID.ToString())
                                {
                                    FormReload = true;
                                }
                            }
                            else if (e.Objects.ContainsKey("TRYearID"))
                            {
                                // For TRCTC, TRDTMapping and ExchangeRateManager, strRefreshWindow
                                // is reused to hold the year, so an exchange-rate event for this
                                // year reloads the view even when the currency pair does not
                                // match.
                                strRefreshWindow = e.Objects["TRYearID"];
                                if (strRefreshWindow == CurrentTRYearID.ToString())
                                {
                                    FormReload = true;
                                }
                            }
                        }
                    }
                    #endregion

                    #region If Should Reload, Reload Form
                    if (FormReload)
                    {
                        // CanShow may display the missing-exchange-rates dialog; if it is
                        // cancelled, the window closes and the return also skips any pending
                        // navigation.
                        if (CanShow(this))
                        {
                            DoRefresh();
                        }
                        else
                        {
                            Program.MainTCForm.CloseWindowByID(ScreenId);
                            return;
                        }
                    }
                    #endregion

                    if (NavigateTo)
                    {
                        // ItemID and Qualifier must both be present for a navigate event, or the
                        // lookup throws into the catch.
                        long ItemID = Convert.ToInt64(e.Objects["ItemID"]);
                        string Qualifier = e.Objects["Qualifier"];

                        SelectCell(ItemID, Qualifier);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the handler is reported at medium severity rather than
                // propagated, so one malformed event cannot break the caller's broadcast.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion Events

        #region Base MappableControl - LocalData Functions

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);
            // With no XML, only the base entries are returned and none of this view's keys are
            // added.
            if (data == null)
            {
                return localData;
            }
            // These key names are the ones LoadLists casts back out, so renaming one here requires
            // the same change there.
            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<DTCCalcOptions>(data);

            localData["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            localData["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
            localData["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);

            return localData;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var localData = base.ProcessRowLocalData(rowIndex, data);
            if (data == null)
            {
                return localData;
            }
            // These entries are built for each row from that row's navigator, on top of whatever
            // the base class returned for the same row index.
            localData["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
            localData["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data);

            localData["CalculationGroup"] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);
            localData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
            localData["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
            localData["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);

            return localData;
        }

        #endregion Base MappableControl - LocalData Functions

        #region Base UserControl - Print/Export Functions

        protected override object GetPrintExportOptions()
        {
            // The TRDTC entry carries the current functional-currency flag as text, for example
            // "True" when FC values are shown.
            return new Dictionary<CalculationSelection, string>() {
                {CalculationSelection.TRDTC, _showFC.ToString()}
            };
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var DialogSelect = new TRCalculationSelector() { AllowRTC = ThisCalcOptions.RoyaltyAvailable };
            if (DialogSelect.ShowDialog(this) != DialogResult.OK)
            {
                // If the dialog is cancelled, 0 is returned, meaning that no calculations are
                // selected.
                return 0;
            }
            return DialogSelect.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Export uses the same selector as print but also lets the user choose the workbook
            // option.
            var DialogSelect = new TRCalculationSelector() { AllowRTC = ThisCalcOptions.RoyaltyAvailable, AllowWorkbook = true };
            if (DialogSelect.ShowDialog(this) != DialogResult.OK)
            {
                return 0;
            }
            return DialogSelect.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces, so a type value "A_B" yields
            // "Company - A B - Year.xlsx".
            return $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisTRYear.Description}.xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return $"{ThisCompany.Name} - Workbook - {ThisTRYear.Description}.xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return $"{ThisCompany.Name} - TR - {ThisTRYear.Description}.xlsx";
        }

        #endregion Base UserControl - Print/Export Functions

        #region Calculation Specific Functions

        /// <summary>
        /// This returns false only on Cancel; any other result from MaybeShow lets the view show.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            var FormMissingExchangeRates = new MissingExchangeRates()
            {
                CurrentCalculationType = ERCalculationSelection.TRDTC,
                CurrentCalculationID = CurrentTRYearID,
                CurrentCompanyID = CurrentCompanyID
            };
            // The check is scoped to this company, this year and the TRDTC calculation type.
            return FormMissingExchangeRates.MaybeShow(parent) != DialogResult.Cancel;
        }

        internal void CheckMapping()
        {
            // The mapping dialog opens only when the options flag mapping as required; its result
            // is not examined.
            if (ThisCalcOptions.MappingRequired)
            {
                TRDTMapping DialogTRDTMapping = new TRDTMapping() { CurrentCompanyID = CurrentCompanyID, CurrentCalculationID = CurrentTRYearID };
                DialogTRDTMapping.ShowDialog(this);
            }
        }

        #endregion Calculation Specific Functions

        #region Custom Functions

        private void LoadLists()
        {
            // The LockInfo object itself is sent, so the lock ID set on it after the previous load
            // goes with this request.
            var PostParameters = new Dictionary<string, object>()
            {
                { "TRYearID", CurrentTRYearID },
                { "ShowFC", _showFC },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            };

            ParseReceivedXML(Utils.ServerPostCall<string>(@"TRDTC/GetDTXML", PostParameters));
            // The lock ID is copied from ThisLock only after parsing, so that later posts of
            // LockInfo refer to the current lock.
            LockInfo.LockID = ThisLock.ID;

            // These casts assume the parse stored all four keys, so a missing key throws; the
            // currency entries must be Currency instances for the casts from object to succeed.
            ThisCalcOptions = (DTCCalcOptions)LocalData["CalcOptions"];
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];
            ThisTRYear = (TRYear)LocalData["TRYear"];

            // Workflow runs last, once options, currencies and year are assigned.
            Workflow();
        }

        #endregion Custom Functions
    }
}
