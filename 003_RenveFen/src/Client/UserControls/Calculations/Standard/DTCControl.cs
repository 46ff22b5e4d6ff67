/*
 * Extends the mappable calculation control for the DTC window of one company and tax period.
 * CanBringToFront matches open-window requests, and RefreshForm reads broadcast event keys into
 * refresh and navigate flags. The refresh flag is acted on first, and only after CanShow lets the
 * missing exchange rate dialog pass; otherwise the window closes. The Process*LocalData overrides
 * add parsed XML objects to the base dictionaries at update, row and cell level. The remaining
 * members feed the print and export dialogs and build file names, and CheckMapping recalculates
 * after the mapping dialog makes changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using CalcOptions = RenveFen.Data.CalcOptions;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// The base match wins when it succeeds; otherwise the request must name window type "DTC"
        /// and the same tax period. The period is compared as text, so period 42 must arrive as
        /// "42". On an exception the error is reported and the result computed so far is returned.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool result = base.CanBringToFront(matchList);

            try
            {
                if (!result && matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "DTC" && matchList.ContainsKey("TaxPeriodID") && matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                {
                    result = true;
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }

            return result;
        }

        /// <summary>
        /// The base refresh runs first, then the event keys only set flags. Refresh is handled
        /// before navigation, and any exception, such as a missing or non-numeric value, is
        /// reported through Program.HandleError.
        /// </summary>
        protected override void RefreshForm(object sender, Client.Helpers.Events.RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool refresh = false;
                bool navigate = false;

                if (e.Objects != null)
                {
                    // A mapping update counts only when IsMatch accepts the event's objects.
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                    {
                        refresh = true;
                    }

                    if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                    {
                        refresh = true;
                    }

                    if (e.Objects.ContainsKey("DTC-NAVIGATE") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                    {
                        navigate = true;
                    }


                    // Only these five window names are acted on; events from any other window
                    // leave the flags unchanged.
                    var window = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];
                        if (window == "CTC" || window == "DTCMapping" || window == "DTCJournalEditor" || window == "AccReviewComments" || window == "ExchangeRateManager")
                        {
                            if (window == "ExchangeRateManager")
                            {
                                var OriginCurrency = int.Parse(e.Objects["OriginCurrencyID"]);
                                var DestinationCurrency = int.Parse(e.Objects["DestinationCurrencyID"]);

                                // The currency pair matches in either direction. With local
                                // currency 7 and functional currency 3, origin 3 with destination
                                // 7 refreshes, and so does origin 7 with destination 3.
                                if (((OriginCurrency == ThisLC.ID) && (DestinationCurrency == ThisFC.ID)) ||
                                    ((OriginCurrency == ThisFC.ID) && (DestinationCurrency == ThisLC.ID)))
                                {
                                    refresh = true;
                                }
                            }
                            else if (window == "AccReviewComments")
                            {
                                // Both keys are read without a ContainsKey check, so a missing key
                                // throws and ends the whole refresh in the catch.
                                var CalculationType = e.Objects["CalculationType"];
                                var CalculationID = e.Objects["CalculationID"];

                                if ((CalculationType == "DTC") && CalculationID == CurrentTaxPeriodID.ToString())
                                {
                                    refresh = true;

                                }
                            }
                            else if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                // For the CTC, mapping and journal editor windows, the variable is
                                // reused to hold the event's tax period ID.
                                window = e.Objects["TaxPeriodID"];
                                if (window == CurrentTaxPeriodID.ToString())
                                {
                                    refresh = true;

                                }
                            }
                        }
                    }

                    if (e.Objects.ContainsKey("ROLLBACK"))
                    {
                        // A rollback on a first calculation clears the refresh flag, so DoRefresh
                        // is not run on a closed window. The window is closed and replaced by
                        // ShowDTCOB, using the lock ID read before the close.
                        if (ThisCalcOptions.FirstCalculation)
                        {
                            refresh = false;
                            var lid = this.ThisLock.ID;
                            Program.MainTCForm.CloseWindowByID(ScreenId);
                            Program.MainTCForm.ShowDTCOB(CurrentCompanyID, CurrentTaxPeriodID, lid);
                        }
                    }
                }   
                
                if (refresh)
                {
                    // Check if calc can still be shown
                    if(!CanShow(this))
                    {
                        // If the missing exchange rate dialog is cancelled, the window closes and
                        // the return also skips any pending navigation.
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        return;
                    }

                    DoRefresh();
                }
           
                if (navigate)
                {
                    // ItemID and Qualifier are required here; Convert.ToInt64 throws on
                    // non-numeric text.
                    long ItemID = Convert.ToInt64(e.Objects["ItemID"]);
                    string Qualifier = e.Objects["Qualifier"];
                    SelectCell(ItemID, Qualifier);
                }

            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// When data is null, the base dictionary is returned unchanged. Otherwise three objects
        /// are parsed from the same navigator and stored by key, replacing any base entry with the
        /// same key.
        /// </summary>
        protected override Dictionary<string, Object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, Object> dataDictionary = base.ProcessUpdateLocalData(data);

            if (data == null)
            {
                return dataDictionary;
            }

            dataDictionary["CalcOptions"]
                = XmlHelpers.ParseAndCreateFromXML<CalcOptions.DTCCalcOptions>(data); 

            dataDictionary["LocalCurrency"] 
                = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);

            dataDictionary["FunctionalCurrency"] 
                = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);

            return dataDictionary;
        }

        protected override Dictionary<string, Object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Dictionary<string, Object> dataDictionary = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)
            {
                return dataDictionary;
            }

            // Seven row-level objects are parsed from one row navigator. The "DTInfo" key holds a
            // DTCInfo instance.
            dataDictionary["Annotation"] 
                 = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);

            dataDictionary["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data);

            dataDictionary["CalculationGroup"] 
                 = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data);

            dataDictionary["DTFCAInfo"]  
                  = XmlHelpers.ParseAndCreateFromXML<DTFCAInfo>(data);

            dataDictionary["AddDelete"]
                = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);

            dataDictionary["Move"] 
                = XmlHelpers.ParseAndCreateFromXML<Move>(data);

            dataDictionary["Validate"]   
                = XmlHelpers.ParseAndCreateFromXML<Validate>(data); 

            return dataDictionary;
        }

        protected override Dictionary<string, Object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            Dictionary<string, Object> dataDictionary = base.ProcessCellLocalData(rowIndex, columnIndex, data);

            if (data == null)
            {
                return dataDictionary;
            }

            // At cell level only DTFCAInfo is added, under the same key the row level uses.
            dataDictionary["DTFCAInfo"] 
                = XmlHelpers.ParseAndCreateFromXML<DTFCAInfo>(data);

            return dataDictionary;
        }

        protected override object GetPrintExportOptions()
        {
            // The single option passes the text form of _showFC under ExchangeRateFC.
            return new Dictionary<CalculationSelection, string> { { CalculationSelection.ExchangeRateFC, _showFC.ToString() } };
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // The CBC and royalty choices are enabled from the calculation options.
            var selector = new Client.Forms.Dialogs.Calculations.Accrual.AccCalculationSelector()
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
            };

            // Any result other than OK, including closing the dialog, means nothing is printed.
            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return CalculationSelection.None;
            }

            return selector.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Export offers the same choices as printing plus a workbook; any result other than OK
            // returns None.
            var selector = new Client.Forms.Dialogs.Calculations.Accrual.AccCalculationSelector()
            {
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true,
                AllowCBC = ThisCalcOptions.CBCAvailable,
            };

            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return CalculationSelection.None;
            }

            return selector.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces, so type "Deferred_Tax" gives
            // "<company> - Deferred Tax - <period>.xlsx".
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        /// <summary>
        /// Only a Cancel result from MaybeShow blocks the window; every other result, including the
        /// dialog not appearing, returns true. RefreshForm calls this before each refresh.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            Forms.Dialogs.Calculations.MissingExchangeRates dlg = new Forms.Dialogs.Calculations.MissingExchangeRates()
            {
                CurrentCalculationType = Forms.Dialogs.Calculations.ERCalculationSelection.DTC,
                CurrentCalculationID = CurrentTaxPeriodID,
                CurrentCompanyID = CurrentCompanyID,
            };

            if (dlg.MaybeShow(parent) == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        internal void CheckMapping()
        {
            // Without MappingRequired this does nothing. The modal mapping dialog triggers a
            // forced recalculation only when it reports ChangesMade.
            if (ThisCalcOptions.MappingRequired)
            {
                var frm = new Forms.Dialogs.Calculations.Accrual.DTC.DTCMapping()
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CurrentTaxPeriodID
                };

                frm.ShowDialog(this);
                if (frm.ChangesMade)
                {
                    ForceRecalculateAndRefresh();
                }
            }
        }
    }
}
