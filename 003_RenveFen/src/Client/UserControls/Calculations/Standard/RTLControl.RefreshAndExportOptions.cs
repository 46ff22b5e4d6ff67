/*
 * Handles refresh notifications for the RTL grid, turns server XML into the form, column, row and
 * cell local-data dictionaries, and supplies print/export choices and Excel file names. LoadLists
 * posts the current tax period, lock info and roles to the server and parses the reply. It then
 * reads back the "CalcOptions", "RTL" and "LastAcceptedYear" keys, the same keys
 * ProcessUpdateLocalData stores, into the control's state before running Workflow. The print and
 * export selectors read ThisCalcOptions, so they depend on LoadLists having filled it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Logic;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTLControl : MappableControl
    {
        /// <summary>
        /// Sets two flags from the keys in e.Objects: one reloads the period, the other selects a
        /// cell. For example, {"CALCULATION-STATE-CHANGED", "TaxPeriodID":"42"} with
        /// CurrentTaxPeriodID 42 triggers DoRefresh. IDs are matched by comparing strings against
        /// CurrentTaxPeriodID.ToString().
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            // Any exception is reported through Program.HandleError at Medium severity and is not
            // rethrown.
            try
            {
                base.RefreshForm(sender, e);

                bool refreshTaxPeriod = false;
                bool internalNavigateRTL = false;

                if (e.Objects != null)
                {
                    //Manage refresh of the transaction mapping
                    if ((e.Objects.ContainsKey("UPDATE-MAPPING-VALUES")) && (IsMatch(e.Objects)))
                        refreshTaxPeriod = true;

                    //Check if refresh window is called from the calculations grid
                    else if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && (e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString()))
                        refreshTaxPeriod = true;

                    //Check if internal navigation has been received (user navigated to the RTL calc from somewhere else, ie. Account Management)
                    if (e.Objects.ContainsKey("RTL-NAVIGATE"))
                    {
                        // Navigation counts as targeting this calculation if either TaxPeriodID or
                        // CalculationID equals the current tax period ID.
                        if (e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                            internalNavigateRTL = true;
                        else if (!internalNavigateRTL && e.Objects.ContainsKey("CalculationID") && e.Objects["CalculationID"] == CurrentTaxPeriodID.ToString())
                            internalNavigateRTL = true;
                    }

                    //Check if refresh window is called from the Adjustment Check
                    string adjustmentsToRefresh = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        adjustmentsToRefresh = e.Objects["Window"];
                        // Any other "Window" value ends the method here, so no refresh or cell
                        // selection happens, even if flags were already set above.
                        if ((adjustmentsToRefresh == "CTC") || (adjustmentsToRefresh == "RTC") || (adjustmentsToRefresh == "AccReviewComments"))
                        {
                            if (adjustmentsToRefresh == "AccReviewComments")
                            {
                                // These keys are read without a ContainsKey check, so a message
                                // for "AccReviewComments" has to carry both CalculationType and
                                // CalculationID.
                                string calculationType = e.Objects["CalculationType"];
                                string calculationID = e.Objects["CalculationID"];
                                if ((calculationType == "RTL") && (calculationID == CurrentTaxPeriodID.ToString()))
                                    refreshTaxPeriod = true;
                            }
                            else if (e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                                refreshTaxPeriod = true;
                        }
                        else return;
                    }
                }

                //Refresh tax period
                if (refreshTaxPeriod) DoRefresh();

                // This runs after DoRefresh, so the cell is selected in the reloaded grid. ItemID
                // must be present and numeric; otherwise Convert.ToInt64 throws and the catch
                // below reports the error.
                if (internalNavigateRTL)
                {
                    long itemID = Convert.ToInt64(e.Objects["ItemID"]);
                    SelectCell(itemID);
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Adds the whole-form objects to the base dictionary. When data is null, the base result
        /// comes back unchanged, with none of these keys present.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> localData = base.ProcessUpdateLocalData(data);
            if (data == null) return localData;

            localData["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
            localData["RTL"] = data.ParseAndCreateFromXML<RTL>();
            localData["LastAcceptedYear"] = data.ParseAndCreateFromXML<TaxYear>();

            return localData;
        }

        /// <summary>
        /// Adds the per-column tax year and add/delete settings on top of whatever the base class
        /// returns for that column.
        /// </summary>
        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            Dictionary<string, object> localData = base.ProcessColumnLocalData(colIndex, data);
            if (data == null) return localData;

            localData["TaxYear"] = data.ParseAndCreateFromXML<TaxYear>();
            localData["AddDeleteColumn"] = data.ParseAndCreateFromXML<AddDeleteColumn>();

            return localData;
        }

        /// <summary>
        /// Adds the annotation, group, item, journal, add/delete and validation objects parsed from
        /// a row's XML to the base row dictionary.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Dictionary<string, object> localData = base.ProcessRowLocalData(rowIndex, data);
            if (data == null) return localData;

            localData["Annotation"] = data.ParseAndCreateFromXML<Annotation>();
            localData["CalculationGroup"] = data.ParseAndCreateFromXML<CalculationGroup>();
            localData["CalculationItem"] = data.ParseAndCreateFromXML<CalculationItem>();
            localData["CompanyJournal"] = data.ParseAndCreateFromXML<CompanyJournal>();
            localData["AddDelete"] = data.ParseAndCreateFromXML<AddDelete>();
            localData["Validate"] = data.ParseAndCreateFromXML<Validate>();

            return localData;
        }

        /// <summary>
        /// Adds per-cell RTLInfo. A null node leaves only the base entries.
        /// </summary>
        protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            Dictionary<string, object> localData = base.ProcessCellLocalData(rowIndex, columnIndex, data);
            if (data == null) return localData;

            localData["RTLInfo"] = data.ParseAndCreateFromXML<RTLInfo>();

            return localData;
        }

        /// <summary>
        /// Returns an empty dictionary, so there are no preset print or export options for any
        /// calculation.
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            Dictionary<CalculationSelection, string> options = new Dictionary<CalculationSelection, string>();
            return options;
        }

        /// <summary>
        /// If the dialog is cancelled, the method returns 0 as the CalculationSelection. Royalty is
        /// always offered, and CBC only when the loaded options allow it.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            AccCalculationSelector accSelector = new AccCalculationSelector();

            accSelector.AllowRoyalty = true;
            accSelector.AllowCBC = ThisCalcOptions.CBCAvailable;

            if (accSelector.ShowDialog(this) != DialogResult.OK) return 0;
            else return accSelector.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Unlike printing, export also offers the workbook option.
            AccCalculationSelector accSelector = new AccCalculationSelector();

            accSelector.AllowRoyalty = true;
            accSelector.AllowWorkbook = true;
            accSelector.AllowCBC = ThisCalcOptions.CBCAvailable;

            if (accSelector.ShowDialog(this) != DialogResult.OK) return 0;
            else return accSelector.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces. For example, Name "Alpha", type
            // "Group_Calc" and period "P1" give "Alpha - Group Calc - P1.xlsx".
            string fileName = ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
            return fileName;
        }

        protected override string GetWorkbookExportFileName()
        {
            // Same pattern, with the literal "Workbook" in place of the calculation type.
            string fileName = ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
            return fileName;
        }

        protected override string GetCombinedExportFileName()
        {
            // The combined export name leaves out the calculation type.
            string fileName = ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
            return fileName;
        }

        /// <summary>
        /// Loads the data for CurrentTaxPeriodID and copies the parsed objects into typed fields.
        /// </summary>
        private void LoadLists()
        {
            ParseReceivedXML(Utils.ServerPostCall<string>("RTL/GetRTLXML", new Dictionary<string, object>
            {
                { "TaxPeriodID", CurrentTaxPeriodID }, { "LockInfo", LockInfo }, { "Roles", Program.Roles }
            }));

            // LockID is assigned after the server call, so the request above sends whatever LockID
            // LockInfo held before.
            LockInfo.LockID = ThisLock.ID;
            CalculationID = CurrentTaxPeriodID;

            // These casts expect the parsed reply to have stored objects of these types under
            // these keys.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisRTL = (RTL)LocalData["RTL"];
            ThisLastAcceptedYear = (TaxYear)LocalData["LastAcceptedYear"];

            // Runs last, so it sees the options, RTL and last accepted year just loaded.
            Workflow();
        }
    }
}
