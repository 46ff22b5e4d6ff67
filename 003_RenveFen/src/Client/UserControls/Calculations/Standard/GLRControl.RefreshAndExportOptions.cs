/*
 * Decides when the GLR window reacts to application-wide refresh and bring-to-front requests,
 * parses extra local data from XML responses, and supplies print and export choices and file
 * names. CanBringToFront and RefreshForm compare string values in incoming dictionaries with the
 * current tax period's ID. RefreshForm reloads through DoRefresh only after CanShow passes, and
 * closes the window when it does not. The three Process*LocalData overrides add entries to the
 * dictionaries built by the base class, and ProcessUpdateLocalData also replaces _schemas, which
 * the rest of the class shares. Print and export selection both use AccCalculationSelector and
 * return 0 when the dialog is not confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Newtonsoft.Json;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.CalcOptions;
using RenveFen.Data;
using RenveFen.Data.JsonSchemas;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool result = base.CanBringToFront(matchList);
            try
            {
                // Only consulted when the base class declines; the tax period is compared as text,
                // so an ID of 42 must arrive as exactly "42".
                if (result == false && matchList != null &&
                    matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "GLR")
                {
                    if (matchList.ContainsKey("TaxPeriodID") && matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        result = true;
                }
            }
            catch(Exception e)
            {
                Program.HandleError(e);
            }

            return result;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // bMatch leads to a reload and bNavigate to a cell selection; one event can set
                // both, and the reload then runs first.
                bool bMatch = false;
                bool bNavigate = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                        bMatch = true;
                    if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") &&
                        e.Objects.ContainsKey("TaxPeriodID") &&
                        e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        bMatch = true;
                    if (e.Objects.ContainsKey("GLR-NAVIGATE") &&
                        e.Objects.ContainsKey("TaxPeriodID") &&
                        e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        bNavigate = true;

                    var window = string.Empty;
                    // Without a Window key, the flags set above stand as they are.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];
                        // A Window value outside this list returns at once, which discards flags
                        // already set by UPDATE-MAPPING-VALUES or GLR-NAVIGATE.
                        if (window == "CTC" || window == "DTCOB" || window == "DTC" || window == "DDT" || 
                            window == "DTCJournalEditor" || window == "GLR" || window == "CTL"  || 
                            window == "RTL" || window == "DISBS" || window=="GLRMapping" || window=="ExchangeRateManager")
                        {
                            if (window == "GLR" && e.Objects.ContainsKey("SELF"))
                                bMatch = true;
                            // Deferred tax changes only matter here while split deferred tax
                            // mappings are shown.
                            if (window == "DDT" && ctbSplitDeferredTaxMappings.Checked)
                                bMatch = true;
                            if (window == "ExchangeRateManager")
                            {
                                // Both currency keys must be present and numeric; otherwise the
                                // exception goes to the outer catch and nothing is refreshed.
                                int originCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                                int destCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);
                                // The pair matches in either direction, so a rate from local to
                                // functional currency counts the same as the reverse.
                                if ((originCurrencyID == ThisLC.ID && destCurrencyID == ThisFC.ID) ||
                                    (originCurrencyID == ThisFC.ID && destCurrencyID == ThisLC.ID))
                                    bMatch = true;
                            }

                            if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                // The variable is reused to hold the tax period text; any listed
                                // window that reports the current period triggers a reload.
                                window = e.Objects["TaxPeriodID"];
                                if (window == CurrentTaxPeriodID.ToString())
                                    bMatch = true;
                            }
                        }
                        else
                            return;
                    }
                }

                if (bMatch)
                {
                    // If CanShow fails, the window is closed and the method returns, so a pending
                    // navigation is skipped as well.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        return;
                    }

                    DoRefresh();
                }

                if (bNavigate)
                {
                    // A GLR-NAVIGATE event must also carry ItemID and Qualifier for the selection
                    // to happen.
                    long id = Convert.ToInt64(e.Objects["ItemID"]);
                    string qualifier = e.Objects["Qualifier"];

                    SelectCell(id, qualifier);
                }
            }
            catch(Exception e2)
            {
                Program.HandleError(e2);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var retValue = base.ProcessUpdateLocalData(data);

            // With no data, the base dictionary comes back unchanged and _schemas keeps its
            // previous contents.
            if (data == null)
                return retValue;

            var sdList = XmlHelpers.ParseAndCreateListFromXML<SchemaData>(data, "schemaData");

            retValue["SchemaData"] = sdList;
            // Each schema's encoded JSON is deserialized under its Key; two entries with the same
            // Key make ToDictionary throw.
            _schemas = sdList.ToDictionary(x => x.Key, x => JsonConvert.DeserializeObject<JsonSchemaStoreData>(x.EncodedSchemaData));
            retValue["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<MappingCalcOptions>(data);
            retValue["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            retValue["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);

            return retValue;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var retValue = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)
                return retValue;

            // The base dictionary gains one entry per row-level type, each read from the same
            // node.
            retValue["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
            retValue["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
            retValue["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
            retValue["GLRInfo"] = XmlHelpers.ParseAndCreateFromXML<GLRInfo>(data);
            retValue["GLRJournalInfo"] = XmlHelpers.ParseAndCreateFromXML<GLRJournalInfo>(data);
            return retValue;
        }

        protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            var retValue = base.ProcessCellLocalData(rowIndex, columnIndex, data);

            if (data == null)
                return retValue;

            // Only the quick-access field info is added per cell.
            retValue["jsonQuickAccessInfo"] = XmlHelpers.ParseAndCreateFromXML<JsonQuickAccessFieldInfo>(data);

            return retValue;
        }

        protected override object GetPrintExportOptions()
        {
            // The foreign-currency toggle is passed as the text of a bool, either "True" or
            // "False", for the CBC summary selection.
            return new Dictionary<CalculationSelection, string>
            {
                { CalculationSelection.GLR_CBC_A_Summary_FC, _showFC.ToString() }
            };
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // CBC and royalty calculations can be chosen only when the calculation options make
            // them available.
            var f = new AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
            };

            // 0 stands for no calculations selected, which covers a cancelled dialog.
            return f.ShowDialog(this) != DialogResult.OK ? 0 : f.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Unlike printing, export can also produce a workbook.
            var f = new AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };

            return f.ShowDialog(this) != DialogResult.OK ? 0 : f.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces, so "Deferred_Tax" yields "Company
            // - Deferred Tax - Period.xlsx".
            return $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisTaxPeriod.Description}.xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return $"{ThisCompany.Name} - Workbook - {ThisTaxPeriod.Description}.xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            // The combined file name leaves out the calculation type.
            return $"{ThisCompany.Name} - { ThisTaxPeriod.Description}.xlsx";
        }

        public bool CanShow(IWin32Window parent)
        {
            // The dialog is scoped to the GLR exchange-rate selection for the current tax period
            // and company.
            var f = new MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.ExchangeRate_GLR,
                CurrentCalculationID = CurrentTaxPeriodID,
                CurrentCompanyID = CurrentCompanyID
            };

            // Any result other than Cancel counts as showable.
            return f.MaybeShow(parent) != DialogResult.Cancel;
        }
    }
}
