/*
 * Handles this control's part in cross-window messaging, print/export and initial data loading.
 * CanBringToFront and RefreshForm read string keys from message dictionaries and compare IDs
 * against CurrentPeriodId or ThisTaxPeriod.ID to decide whether a message concerns this period.
 * The ProcessXxxLocalData overrides add parsed XML objects to the base dictionaries under fixed
 * keys. LoadLists later reads "CalcOptions", "TaskHeader" and "TaskMessage" back from LocalData
 * after ParseReceivedXML, then runs Workflow.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Xml;

using DevExpress.Office.Utils;
using DevExpress.PivotGrid.OLAP;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraGrid.Columns;

using DevExpress.XtraEditors.Repository;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.WebApiClient;
using DevExpress.XtraTreeList.Frames;
using System.Net.Http.Formatting;
using DevExpress.XtraEditors;
using System.Net.Http;
using System.Windows.Forms.VisualStyles;
using Newtonsoft.Json;

namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
        #region Methods

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base answer is kept and can only be raised from false to true here. Example:
            // RequestedWindowType "CarbonXPeriod" with CalcHeaderID "42" matches when
            // CurrentPeriodId is 42.
            bool answer = base.CanBringToFront(matchList);

            try
            {
                if (!answer && matchList != null && matchList.ContainsKey("RequestedWindowType") &&
                    matchList["RequestedWindowType"] == "CarbonXPeriod" && matchList.ContainsKey("CalcHeaderID") &&
                    matchList["CalcHeaderID"] == CurrentPeriodId.ToString())
                {
                    answer = true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged at medium severity, and the base answer is returned unchanged.
                Program.HandleError(e, Program.Severity.Medium);
            }

            return answer;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // The two flags are collected across all message keys, so one message can both
                // refresh the data and select a cell, in that order.
                bool doRefresh = false;
                bool selectCell = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
                    {
                        // The mapping-update refresh applies only when IsMatch accepts the message
                        // objects.
                        if (IsMatch(e.Objects))
                        {
                            doRefresh = true;
                        }
                    }

                    if (e.Objects.ContainsKey("CTC-NAVIGATE"))
                    {
                        // Navigation is honoured only for this period's header ID; the target item
                        // comes from "ItemID" further down.
                        if (e.Objects.ContainsKey("CalcHeaderID") && e.Objects["CalcHeaderID"] == CurrentPeriodId.ToString())
                        {
                            selectCell = true;
                        }
                    }

                    string win = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        win = e.Objects["Window"];

                        // A "Window" value outside this list returns at once, which skips both the
                        // refresh and the cell selection even if earlier keys set the flags.
                        if (win == "RTC" || win == "RTL" ||
                            win == "AccGeneralComments" || win == "AccAttachments" ||
                            win == "AccReviewComments" || win == "ExchangeRateManager" ||
                            win == "CFC")
                        {
                            //refresh on named window refresh if the tax period is the same as the one for this form
                            if (win == "AccReviewComments")
                            {
                                // These keys are read without a presence check; if either is
                                // missing, the lookup throws and the error goes to the catch
                                // below.
                                string calcType = e.Objects["CalculationType"];
                                string calcID = e.Objects["CalculationID"];

                                if (calcType == "CTC" && calcID == ThisTaxPeriod.ID.ToString())
                                {
                                    doRefresh = true;
                                }
                            }
                            else
                            {
                                // Other listed windows are matched by tax period rather than
                                // calculation. Example: TaxPeriodID "7" refreshes only the form
                                // whose ThisTaxPeriod.ID is 7.
                                if (e.Objects.ContainsKey("TaxPeriodID"))
                                {
                                    String TaxPeriod = e.Objects["TaxPeriodID"];
                                    if (TaxPeriod == ThisTaxPeriod.ID.ToString())
                                    {
                                        doRefresh = true;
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

                if (doRefresh)
                {
                    // On false the window is closed by its ScreenId instead of refreshed, and
                    // selectCell is not handled.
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

                if (selectCell)
                {
                    // "ItemID" must hold text that converts to a 64-bit integer; otherwise the
                    // conversion throws and is handled as a medium-severity error.
                    long AnnotationID = Convert.ToInt64(e.Objects["ItemID"]);
                    SelectCell(AnnotationID);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);
            // With null XML, only the base entries are returned, and none of the keys below are
            // added.
            if (data == null) return localData;

            // These keys are the ones LoadLists casts back out of LocalData, so renaming one here
            // breaks that cast.
            localData["CalcOptions"] = data.ParseAndCreateFromXML<RenveFen.Data.CalcOptions.CarbonxCalcOptions>();
            localData["TaskHeader"] = data.ParseAndCreateFromXML<TaskHeader>();
            localData["TaskMessage"] = data.ParseAndCreateFromXML<TaskMessage>();

            return localData;
        }

        protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            var localData = base.ProcessCellLocalData(rowIndex, columnIndex, data);
            if (data == null) return localData;

            localData["Annotation"] = data.ParseAndCreateFromXML<Annotation>();

            return localData;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var localData = base.ProcessRowLocalData(rowIndex, data);
            if (data == null) return localData;

            // Row data carries four parsed sections, while cell data above carries only the
            // annotation.
            localData["Annotation"] = data.ParseAndCreateFromXML<Annotation>();
            localData["Move"] = data.ParseAndCreateFromXML<Move>();
            localData["AddDelete"] = data.ParseAndCreateFromXML<AddDelete>();
            localData["Validate"] = data.ParseAndCreateFromXML<Validate>();

            return localData;
        }

        #region Print and Export

        protected override object GetPrintExportOptions()
        {
            // The dictionary is returned empty, so no per-calculation options are supplied.
            Dictionary<CalculationSelection, string> answer = null;
            answer = new Dictionary<CalculationSelection, string>();
            return answer;
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // Zero means no calculations selected and is the result when the dialog is cancelled.
            CalculationSelection answer = 0;

            var selector = new AccCalculationSelector();
            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return answer;
            }

            answer = selector.SelectedCalculations;

            return answer;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            CalculationSelection answer = 0;

            // Unlike the print selector, export lets the user pick the workbook option.
            var selector = new AccCalculationSelector
            {
                AllowWorkbook = true
            };
            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return answer;
            }

            answer = selector.SelectedCalculations;

            return answer;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces. Example: company "North", type
            // "CARBON_TAX", period "P1" gives "North - CARBON TAX - P1.xlsx".
            string answer = ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
            return answer;
        }

        protected override string GetWorkbookExportFileName()
        {
            // The file name has the same pattern as the individual export, with the literal
            // "Workbook" in place of the calculation type.
            string answer = ThisCompany.Name + " - " + "Workbook" + " - " + ThisTaxPeriod.Description + ".xlsx";
            return answer;
        }

        protected override string GetCombinedExportFileName()
        {
            // The combined file name leaves out the calculation part and has only the company and
            // period.
            string answer = ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
            return answer;
        }

        #endregion

        public bool CanShow(IWin32Window parent)
        {
            // Returns true for any parent; RefreshForm closes the window when this is false.
            bool answer = true;

            return answer;
        }

        #endregion
        void LoadLists(CarbonXControlDto providedData = null)
        {
            try
            {
                try
                {
                    // Passing providedData skips the web call; otherwise the period client's task
                    // is waited on through Result.
                    _dto = providedData ?? _periodClient.GetControlDataAsync(CurrentPeriodId).Result;

                    // The layout XML is parsed before LocalData is read below, since the cast
                    // entries come from that parse.
                    ParseReceivedXML(_dto.LayoutXml);
                }
                catch (Exception e)
                {
                    // On a load or parse failure the user sees the message, the window is closed
                    // and CloseControl is set. The method returns before reading LocalData or
                    // starting Workflow.
                    MessageBox.Show(e.Message, "Data Setup Error:");
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    CloseControl = true;
                    return;
                }

                _calcOptions = (CarbonxCalcOptions)LocalData["CalcOptions"];
                // The header and message are stored together as a tuple, taken from the keys set
                // in ProcessUpdateLocalData.
                _currentTaskInformation = ((TaskHeader)LocalData["TaskHeader"],  (TaskMessage)LocalData["TaskMessage"]);

                Workflow();
            }
            catch (Exception err)
            {
                // Errors after setup, such as a missing LocalData key or Workflow failures, pass
                // to the caller unchanged.
                throw;
            }
        }
    }
}
