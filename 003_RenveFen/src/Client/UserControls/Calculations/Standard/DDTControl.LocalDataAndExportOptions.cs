/*
 * Loads and rebuilds the DDT calculation's state from server XML and supplies its print and export
 * choices. LoadLists posts the current tax period, view, valuation allowance flag, currency
 * settings, lock info and roles to the server and passes the reply to ParseReceivedXML. It then
 * reads from LocalData the same keys that ProcessUpdateLocalData fills, and only after that runs
 * Workflow. The export overrides build file names from the company, calculation type and tax
 * period. CheckMapping and CanShow open dialogs before work goes ahead.
 */
using DevExpress.XtraGrid.RepositoryItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors.Repository;
using RenveFen.Client.Forms.Dialogs;
using DevExpress.XtraGrid.Columns;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using DevExpress.Utils;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DDT;
using System.Collections.Concurrent;
using DevExpress.XtraEditors;
using DevExpress.XtraPivotGrid;
using System.ComponentModel.DataAnnotations;
using DevExpress.XtraDiagram;
using System.Diagnostics.Eventing.Reader;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraGrid.Export;
using DevExpress.XtraGrid.Views.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DDTControl : ExportableControl
    {
        /// <summary>
        /// To process special objects to deserialize from local data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // The base dictionary is extended rather than replaced, so when data is null only the
            // base entries come back.
            Dictionary<string, object> result = base.ProcessUpdateLocalData(data);
            if (data == null)
                return result;

            // These keys must match the casts in LoadLists: CalcOptions is cast to DDTCalcOptions,
            // and both currency entries are cast to Currency.
            result["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<DDTCalcOptions>(data);
            result["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            result["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
            // The second argument names the list's element, so the two lists are read from
            // separate parts of the same navigator.
            result["Views"] = XmlHelpers.ParseAndCreateListFromXML<MultiViewItem>(data, "Views");
            result["ViewGroupMappings"] = XmlHelpers.ParseAndCreateListFromXML<ViewGroupMapping>(data, "ViewGroupMappings");

            return result;
        }

        /// <summary>
        /// To process special objects to deserialize for node data
        /// </summary>
        /// <param name="rowIndex">The index of the row that has this local data</param>
        /// <param name="data">The XML data</param>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Row data gets its own entries, separate from the whole-control data, keyed by the
            // row index the base receives.
            Dictionary<string, object> result = base.ProcessRowLocalData(rowIndex, data);
            if (data == null)
                return result;

            result["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
            result["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
            result["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
            result["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
            return result;
        }

        protected override object GetPrintExportOptions()
        {
            // Fields are joined with pipes in a fixed order, with an empty last field when there
            // is no reporting currency. For example, the values True, RC and 12 give "True|RC|12",
            // while True, RC and no ID give "True|RC|".
            string options = _showValuationAllowance + "|" + _curType + "|" + (_reportingCurrencyID.HasValue ? _reportingCurrencyID.Value.ToString() : string.Empty);
            // Only the CBCPptyPayroll selection carries these options.
            return new Dictionary<CalculationSelection, string>
                       {
                           { CalculationSelection.CBCPptyPayroll, options }
                       };
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // Which choices the selector offers depends on the calc options, and cancelling
            // returns None, so nothing is printed.
            AccCalculationSelector selector = new AccCalculationSelector() { AllowCBC = ThisCalcOptions.CBCAvailable, AllowRoyalty = ThisCalcOptions.RoyaltyAvailable};
            if (selector.ShowDialog(this) != DialogResult.OK) return CalculationSelection.None;

            return selector.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Export also allows a workbook, unlike the print selector.
            AccCalculationSelector selector = new AccCalculationSelector() { AllowCBC = ThisCalcOptions.CBCAvailable, AllowRoyalty = ThisCalcOptions.RoyaltyAvailable, AllowWorkbook = true};
            if (selector.ShowDialog(this) != DialogResult.OK) return CalculationSelection.None;

            return selector.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the type value become spaces. For example, company X, type
            // Deferred_Tax and period P1 give "X - Deferred Tax - P1.xlsx".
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

        public bool CanShow(IWin32Window parent)
        {
            // The form is always set up for the GloBEInformationReturn type, whatever calculation
            // this control shows.
            MissingExchangeRates form = new MissingExchangeRates {CurrentCalculationType = ERCalculationSelection.GloBEInformationReturn, CurrentCalculationID = CurrentTaxPeriodID, CurrentCompanyID = CurrentCompanyID};
            if (_curType == CurrencyType.RC)
            {
                // The reporting currency is passed only in RC mode, so in other modes the form
                // checks without it.
                form.CurrentReportingCurrencyID = _reportingCurrencyID;
            }
            // Only a Cancel result blocks the caller, so any other result returns true.
            return form.MaybeShow(parent) != DialogResult.Cancel;
        }

        /// <summary>
        /// Shows the user the mapping form if they need to do the mapping
        /// </summary>
        internal void CheckMapping()
        {
            // When ThisCalcOptions is null, neither dialog opens. The current-year mapping is
            // offered before the previous-year one, and the view ID falls back to 0.
            if (ThisCalcOptions?.CurrentYearMappingRequired == true)
            {
                new DDTMapping(false) { CurrentCompanyID = CurrentCompanyID, CurrentTaxPeriodID = CurrentTaxPeriodID, CurrentViewID = ThisCalcOptions?.CurrentViewId ?? 0 }.ShowDialog(this);
            }
            // The previous-year dialog needs mapping to be both available and required.
            if (ThisCalcOptions?.PreviousYearMappingAvailable == true && ThisCalcOptions.PreviousYearMappingRequired)
            {
                new DDTMapping(true) { CurrentCompanyID = CurrentCompanyID, CurrentTaxPeriodID = CurrentTaxPeriodID, CurrentViewID = ThisCalcOptions?.CurrentViewId ?? 0 }.ShowDialog(this);
            }
        }

        private void LoadLists()
        {
            // The same view ID fallback of 0 is sent here, and the lock info goes out before the
            // lock ID below is updated.
            ParseReceivedXML(
                Utils.ServerPostCall<string>("DDT/GetDDTXML",
                    new Dictionary<string, object>
                        {
                            { "TaxPeriodID", CurrentTaxPeriodID },
                            { "ViewID", ThisCalcOptions?.CurrentViewId ?? 0 },
                            { "VA", _showValuationAllowance },
                            { "CurrencyType", _curType},
                            { "ReportingCurrencyID", _reportingCurrencyID },
                            { nameof(LockInfo), LockInfo },
                            { nameof(Program.Roles), Program.Roles }
                        }));

            // This is assigned only after the reply is parsed, so the request above carries the
            // lock info as it stood before this load.
            LockInfo.LockID = ThisLock.ID;

            // The fields are read from the entries ProcessUpdateLocalData stores, under the same
            // key names.
            ThisCalcOptions = (DDTCalcOptions)LocalData["CalcOptions"];
            Views = (List<MultiViewItem>)LocalData["Views"];
            ViewGroupMappings = (List<ViewGroupMapping>)LocalData["ViewGroupMappings"];
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];

            // Workflow runs last, after all the fields it may read have been set.
            Workflow();
        }
    }
}
