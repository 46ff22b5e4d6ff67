/*
 * Drives the RTL window's reaction to broadcast messages, turns server XML into typed local data
 * at form, column, row and cell level, and supplies its print and export choices and file names.
 * LoadLists posts the current tax period, lock information and roles to the server and passes the
 * reply to ParseReceivedXML. It then reads the calculation options, RTL and last accepted year
 * back out of LocalData under the same keys that ProcessUpdateLocalData writes. Those keys must
 * stay in step between the two methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Events;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTLControl : MappableControl
    {
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // A match accepted by the base class wins outright, before the RTL-specific check
            // runs.
            if (base.CanBringToFront(matchList))
                return true;

            try
            {
                // The ContainsKey check comes before the indexer so that a message without a
                // window type returns false instead of throwing. Any exception from IsMatch is
                // reported and the method gives false.
                return matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "RTL" && IsMatch(matchList);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }

            return false;
        }
        
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                
                // Two separate outcomes: refreshForm reloads the whole form, while refreshCell
                // only moves the selection to one item.
                var refreshForm = false;
                var refreshCell = false;
                if (e.Objects != null)
                {
                    //Refresh the form when an object is received that updates the field mappings.
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                        refreshForm = true;

                    //Refresh the form when an object is received that the calculation state has changed to be returned.
                    if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        refreshForm = true;

                    //Refresh the form when an object is received that the RTL has been navigated to.
                    if (e.Objects.ContainsKey("RTL-NAVIGATE") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        refreshCell = true;

                    //Only CTC, RTC and review comments may refresh this window when a source window is given.
                    var refreshWindow = string.Empty;
                    // When a source window is named, every source except the three listed returns
                    // at once. This discards any refreshForm or refreshCell flag already set by
                    // the checks above.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        refreshWindow = e.Objects["Window"];
                        if (refreshWindow == "CTC" || refreshWindow == "RTC" || refreshWindow == "AccReviewComments")
                        {
                            //Review comments must belong to this RTL.
                            if (refreshWindow == "AccReviewComments")
                            {
                                // Unlike the other keys, these two are read without ContainsKey. A
                                // message that lacks them ends in the catch block below and
                                // refreshes nothing.
                                var calculationType = e.Objects["CalculationType"];
                                var calculationID = e.Objects["CalculationID"];

                                if (calculationType == "RTL" && calculationID == CurrentTaxPeriodID.ToString())
                                    refreshForm = true;
                            }
                            else if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                // refreshWindow is reused here to hold the tax period ID string
                                // rather than a window name.
                                refreshWindow = e.Objects["TaxPeriodID"];
                                if (refreshWindow == CurrentTaxPeriodID.ToString())
                                    refreshForm = true;
                            }
                        }
                        else
                            return;
                    }
                }

                // The form reload runs before the cell selection, so a message that sets both
                // selects the cell in freshly loaded data.
                if (refreshForm == true)
                    DoRefresh();

                if (refreshCell == true)
                {
                    // ItemID is read only when an RTL-NAVIGATE message for this tax period was
                    // seen. For example, "42" becomes 42 and that item's cell is selected.
                    var calcID = Convert.ToInt64(e.Objects["ItemID"]);

                    SelectCell(calcID);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // The base entries are kept, and the RTL entries are added to the same dictionary.
            // With null data only the base entries come back.
            var localData = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                // All three objects are parsed from the same navigator, and each type takes what
                // it needs from it.
                localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data, null);
                localData["RTL"] = XmlHelpers.ParseAndCreateFromXML<RTL>(data, null);
                localData["LastAcceptedYear"] = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data, null);
            }

            return localData;
        }

        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            var columnLocalData = base.ProcessColumnLocalData(colIndex, data);

            if (data != null)
            {
                // Each column gets its tax year and its add/delete column details, parsed from
                // that column's XML.
                columnLocalData["TaxYear"] = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data, null);
                columnLocalData["AddDeleteColumn"] = XmlHelpers.ParseAndCreateFromXML<AddDeleteColumn>(data, null);
            }

            return columnLocalData;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var rowLocalData = base.ProcessRowLocalData(rowIndex, data);

            if (data != null)
            {
                // Six row-level objects are parsed from the same row XML and stored by type name.
                rowLocalData["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data, null);
                rowLocalData["CalculationGroup"] = XmlHelpers.ParseAndCreateFromXML<CalculationGroup>(data, null);
                rowLocalData["CalculationItem"] = XmlHelpers.ParseAndCreateFromXML<CalculationItem>(data, null);
                rowLocalData["CompanyJournal"] = XmlHelpers.ParseAndCreateFromXML<CompanyJournal>(data, null);
                rowLocalData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);
                rowLocalData["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data, null);
            }

            return rowLocalData;
        }

        protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            var cellLocalData = base.ProcessCellLocalData(rowIndex, columnIndex, data);

            if (data != null)
            {
                // Each cell gets only its RTL information beyond what the base class supplies.
                cellLocalData["RTLInfo"] = XmlHelpers.ParseAndCreateFromXML<RTLInfo>(data, null);
            }
            
            return cellLocalData;
        }

        protected override object GetPrintExportOptions()
        {
            // An empty dictionary means no per-calculation print or export options are offered.
            return new Dictionary<CalculationSelection, string>();
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // Printing offers royalty, and offers CBC only when the current calculation options
            // say it is available.
            var selectCalcs = new AccCalculationSelector
            {
                AllowRoyalty = true,
                AllowCBC = ThisCalcOptions.CBCAvailable
            };

            // Cancelling the dialog returns 0, a selection with no calculations.
            return (selectCalcs.ShowDialog(this) == DialogResult.OK ? selectCalcs.SelectedCalculations : 0);
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Export also allows the workbook choice, which printing does not.
            var selectCalcs = new AccCalculationSelector
            {
                AllowRoyalty = true,
                AllowWorkbook = true,
                AllowCBC = ThisCalcOptions.CBCAvailable
            };

            return (selectCalcs.ShowDialog(this) == DialogResult.OK ? selectCalcs.SelectedCalculations : 0);
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces. For example, type "A_B" gives
            // "Company - A B - Period.xlsx".
            return $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisTaxPeriod.Description}.xlsx";
        }
        
        protected override string GetWorkbookExportFileName()
        {
            return $"{ThisCompany.Name} - Workbook - {ThisTaxPeriod.Description}.xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return $"{ThisCompany.Name} - {ThisTaxPeriod.Description}.xlsx";
        }

        private void LoadLists()
        {
            // The server reply is parsed into LocalData before the fields below read from it, so
            // this call must stay first.
            ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("RTL/GetRTLXML", new Dictionary<string, object>
            {
                {"TaxPeriodID", CurrentTaxPeriodID},
                {"LockInfo", LockInfo},
                {"Roles", Program.Roles}
            }));

            // The lock ID is copied only after the reply has been parsed.
            LockInfo.LockID = ThisLock.ID;
            CalculationID = CurrentTaxPeriodID;

            // These casts expect the entries ProcessUpdateLocalData stores under these keys. A
            // missing key throws KeyNotFoundException, and a different type throws
            // InvalidCastException.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisRTL = (RTL)LocalData["RTL"];
            ThisLastAcceptedYear = (TaxYear)LocalData["LastAcceptedYear"];

            // Workflow runs last, once the options, RTL and last accepted year are all assigned.
            Workflow();
        }
    }
}
