/*
 * Handles refreshing, window matching, local-data parsing and print/export settings for
 * GLRControl. RefreshForm reads the string map broadcast with a refresh event and decides two
 * things: whether to reload, which goes through CanShow's missing-exchange-rate check and then
 * DoRefresh, and whether to jump to a cell. The three Process*LocalData overrides add parsed XML
 * objects to the dictionaries built by the base class; the update-level one also replaces the
 * shared _schemas map. CanBringToFront widens the base window match by tax period. The print and
 * export overrides supply the calculation-selector dialog, an options map and Excel file names
 * built from the company, calculation type and tax period.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Data.Calculations.Standard;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.ColumnTypes;
using RenveFen.Data.DataKeys.Standard;
using RenveFen.Data.JsonSchemas;
using RenveFen.Data.SchemaItems;
using RenveFen.Data.Values;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Dialogs.GLR;
using RenveFen.Forms.Workflows;
using RenveFen.Framework.Cells;
using RenveFen.Framework.Cells.FrameworkColumnTypes;
using RenveFen.Framework.Columns;
using RenveFen.Framework.Helpers;
using RenveFen.Helpers;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.Events;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Calculations.Standard.Editors.GLR;
using RenveFen.Utilities;
using RenveFen.Utilities.Helpers;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        /// <summary>
        /// Every method here is wrapped in trace calls. logger.ShouldTrace gates TraceEnter and a
        /// Stopwatch start timestamp, and each exit path ends in TraceLeave with the return value.
        /// An exception is traced under "$exception" and rethrown unchanged, so the wrapper never
        /// swallows anything. This method reloads the lists, rebuilds the grid, and only then lets
        /// the base class finish its own refresh.
        /// </summary>
        public override void DoRefresh() { var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("DoRefresh()", __fiz_traceParams)) {logger.TraceEnter("DoRefresh()", __fiz_traceParams);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}try {
            // Runs before PopulateGrid, keeping the order lists first and grid second.
            LoadLists();
            // The true argument is passed on every refresh that goes through this method,
            // including refreshes started from RefreshForm.
            PopulateGrid(true);

            // The base refresh is called last, after this control's lists and grid have been
            // rebuilt.
            base.DoRefresh();
        }catch (Exception __fiz_exception) {string[] __fiz_traceArgNames = new[] { "$exception" };object[] __fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };if (logger.ShouldTrace("DoRefresh()", __fiz_traceParams)) {logger.TraceLeave("DoRefresh()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };if (logger.ShouldTrace("DoRefresh()", __fiz_traceParams)) {logger.TraceLeave("DoRefresh()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp());}}

        /// <summary>
        /// Decides whether an already open window can be reused for a request described by
        /// matchList. The base answer is kept whenever it is true; this override can only turn
        /// false into true.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList) { string[] __fiz_traceArgNames = new[] { "matchList" };object[] __fiz_traceArgValues = new object[] { matchList };var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("CanBringToFront(Dictionary`2)", __fiz_traceParams)) {logger.TraceEnter("CanBringToFront(Dictionary`2)", __fiz_traceParams, __fiz_traceArgNames, __fiz_traceArgValues);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}bool __fiz_methodReturnValue;try {
            // Any match the base class already recognises wins before the GLR-specific rules below
            // are checked.
            bool bSame = base.CanBringToFront(matchList);

            // Errors raised while matching are reported through Program.HandleError rather than
            // thrown, and bSame keeps whatever value it had at that point.
            try
            {
                // Comportamiento particular de este userControl # extender con cuidado # Si es la misma ventana (tipo temporal)...
                // No estamos ahciendo la validacion de CompanyID == CurrentCompanyID porque estariamos en el caso if anterior.
                if (!bSame && matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "GLR")
                {
                    // When TaxPeriodID is present, the tax period alone decides the match;
                    // CompanyID is not consulted in this branch.
                    if (matchList.ContainsKey("TaxPeriodID"))
                    {
                        // Compares strings, not numbers. With CurrentTaxPeriodID 7, the value "7"
                        // matches, but "07" or " 7" do not.
                        if (matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                            bSame = true;
                    }
                    else if (matchList.ContainsKey("TaxPeriodID") && matchList.ContainsKey("CompanyID"))
                    {
                        int companyID = int.Parse(matchList["CompanyID"]);
                        int taxPeriodID = int.Parse(matchList["TaxPeriodID"]);

                        if (companyID == CurrentCompanyID && taxPeriodID == CurrentTaxPeriodID)
                            bSame = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here leaves the result as computed so far, usually the base answer,
                // rather than aborting the window lookup.
                Program.HandleError(ex);
            }

            // The result becomes the traced return value in the wrapper's leave call.
            __fiz_methodReturnValue = bSame;} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };if (logger.ShouldTrace("CanBringToFront(Dictionary`2)", __fiz_traceParams)) {logger.TraceLeave("CanBringToFront(Dictionary`2)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };if (logger.ShouldTrace("CanBringToFront(Dictionary`2)", __fiz_traceParams)) {logger.TraceLeave("CanBringToFront(Dictionary`2)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}

        /// <summary>
        /// Reacts to a refresh broadcast from other windows. It inspects the key/value map in
        /// e.Objects, reloads the grid when the message concerns this tax period, these currencies
        /// or this window, and selects a cell on a navigate message. Any exception in the body is
        /// passed to Program.HandleError instead of propagating.
        /// </summary>
        protected override void RefreshForm(Object sender, RefreshWindowEventArgs e) {string[] __fiz_traceArgNames = new[] { "sender","e" };object[] __fiz_traceArgValues = new object[] { sender, e };var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("RefreshForm(Object, RefreshWindowEventArgs)", __fiz_traceParams)) {logger.TraceEnter("RefreshForm(Object, RefreshWindowEventArgs)", __fiz_traceParams, __fiz_traceArgNames, __fiz_traceArgValues);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}try {
            // Set by any one of several independent conditions below; one match is enough to cause
            // a single DoRefresh.
            bool doUpdate = false;
            // Navigation is tracked separately from reloading, so a navigate message can select a
            // cell without a reload, or after one.
            bool isNavigate = false;

            try
            {
                // The base handling runs first, before any GLR-specific check.
                base.RefreshForm(sender, e);

                // With no Objects map, both flags stay false and the method ends without
                // refreshing or navigating.
                if (e.Objects != null)
                {
                    // The key alone is not enough; IsMatch must also accept the whole map for this
                    // control.
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                        doUpdate = true;
                    
                    // A calculation-state change only matters when it names this control's tax
                    // period, compared as a string like in CanBringToFront.
                    if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        doUpdate = true;

                    // A navigate request for another tax period is ignored; a matching one later
                    // needs ItemID and Qualifier in the same map.
                    if (e.Objects.ContainsKey("GLR-NAVIGATE") && e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                        isNavigate = true;

                    // A Window entry narrows the message to the listed source windows. Messages
                    // with no Window key skip this block and keep the flags set above.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        var window = e.Objects["Window"];

                        // Only these source windows are handled. Any other Window value ends the
                        // method at once, which also discards flags set earlier from
                        // UPDATE-MAPPING-VALUES, CALCULATION-STATE-CHANGED or GLR-NAVIGATE.
                        if (window == "CTC" || window == "DTCOB" || window == "DTC" || window == "DDT" || window == "DTCJournalEditor" || window == "GLR" ||
                            window == "ITL" || window == "RTL" || window == "DISBS" || window == "GLRMapping" || window == "ExchangeRateManager")
                        {
                            // A message from a GLR window reloads this one only when it carries
                            // SELF, or through the TaxPeriodID check further down.
                            if (window == "GLR" && e.Objects.ContainsKey("SELF"))
                                doUpdate = true;

                            // Changes from the DDT window matter only while split deferred tax
                            // mappings is checked on this control.
                            if (window == "DDT" && ctbSplitDeferredTaxMappings.Checked)
                                doUpdate = true;

                            // For exchange-rate edits, both currency IDs must be present. If
                            // either key is missing or is not an integer, the exception reaches
                            // the inner catch and no refresh or navigation happens.
                            if (window == "ExchangeRateManager")
                            {
                                int originCurrencyID = Int32.Parse(e.Objects["OriginCurrencyID"]);
                                int destinationCurrencyID = Int32.Parse(e.Objects["DestinationCurrencyID"]);

                                // Matches a rate between the local and functional currency in
                                // either direction. With ThisLC.ID 3 and ThisFC.ID 5, 3→5 and 5→3
                                // trigger a reload, while 3→9 does not.
                                if ((originCurrencyID == ThisLC.ID && destinationCurrencyID == ThisFC.ID) || (originCurrencyID == ThisFC.ID && destinationCurrencyID == ThisLC.ID))
                                    doUpdate = true;
                            }

                            // For any listed window, a TaxPeriodID equal to this control's period
                            // is enough to trigger a reload on its own.
                            if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                var taxPeriodID = e.Objects["TaxPeriodID"];
                                if (taxPeriodID == CurrentTaxPeriodID.ToString())
                                    doUpdate = true;
                            }
                        }
                        else
                            goto __fiz_returnStatement;
                    }
                }

                // The reload happens at most once per message, however many conditions matched.
                if (doUpdate)
                {
                    // CanShow may show the missing-exchange-rates dialog. If the user cancels it,
                    // this window is closed by ScreenId and the method returns without refreshing
                    // or navigating.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        goto __fiz_returnStatement;
                    }

                    // Reloads lists and grid through the same path as a manual refresh.
                    DoRefresh();
                }

                // Runs after any reload, so the cell is looked up in the grid as DoRefresh left
                // it.
                if (isNavigate)
                {
                    // ItemID must be present and convertible to a long. Otherwise the exception is
                    // reported by the inner catch and no cell is selected.
                    var itemID = Convert.ToInt64(e.Objects["ItemID"]);
                    var qualifier = e.Objects["Qualifier"];

                    SelectCell(itemID, qualifier);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the body stop here, after being reported; only failures outside
                // this try reach the trace-and-rethrow wrapper.
                Program.HandleError(ex);
            }} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("RefreshForm(Object, RefreshWindowEventArgs)", __fiz_traceParams)) {logger.TraceLeave("RefreshForm(Object, RefreshWindowEventArgs)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_returnStatement: {__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("RefreshForm(Object, RefreshWindowEventArgs)", __fiz_traceParams)) {logger.TraceLeave("RefreshForm(Object, RefreshWindowEventArgs)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp());}}}

        /// <summary>
        /// Extends the base update-level dictionary with schema data, calculation options and the
        /// two currencies parsed from the same XML navigator. It also replaces _schemas as a side
        /// effect.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data) { string[] __fiz_traceArgNames = new[] { "data" };object[] __fiz_traceArgValues = new object[] { data };var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", __fiz_traceParams)) {logger.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", __fiz_traceParams, __fiz_traceArgNames, __fiz_traceArgValues);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}Dictionary<string, object> __fiz_methodReturnValue;try {
             // The base dictionary is returned with extra keys added, so base entries stay present
             // unless a key below has the same name.
             var results = base.ProcessUpdateLocalData(data);

            // With null data, the base result is returned as is and _schemas keeps its previous
            // contents.
            if (data == null)
            {
                __fiz_methodReturnValue = results;
                goto __fiz_returnStatement;
            }

            // Parses the list from the "schemaData" element of the update XML.
            var schemaData = XmlHelpers.ParseAndCreateListFromXML<SchemaData>(data, "schemaData");
            
            // The raw list is stored as well as the deserialized map, so callers can read either
            // form.
            results["SchemaData"] = schemaData;

            // Rebuilds _schemas from scratch, keyed by each item's Key, with EncodedSchemaData
            // deserialized as JSON. Two items with the same Key make ToDictionary throw, which
            // leaves the previous _schemas in place and propagates through the trace wrapper.
            _schemas = schemaData.ToDictionary(x => x.Key, x => 
                                 JsonConvert.DeserializeObject<JsonSchemaStoreData>(x.EncodedSchemaData));

            // The options and both currencies are parsed from the same navigator, each by its own
            // type, and stored under fixed keys.
            results["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<MappingCalcOptions>(data);
            results["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            results["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);

            __fiz_methodReturnValue = results;} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", __fiz_traceParams)) {logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_returnStatement: {__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", __fiz_traceParams)) {logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}}

        /// <summary>
        /// Adds per-row objects, parsed from that row's XML, to the base row dictionary; rowIndex
        /// is only passed on to the base call.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data) { string[] __fiz_traceArgNames = new[] { "rowIndex","data" };object[] __fiz_traceArgValues = new object[] { rowIndex, data };var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", __fiz_traceParams)) {logger.TraceEnter("ProcessRowLocalData(Int32, XPathNavigator)", __fiz_traceParams, __fiz_traceArgNames, __fiz_traceArgValues);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}Dictionary<string, object> __fiz_methodReturnValue;try {
            var results = base.ProcessRowLocalData(rowIndex, data);

            // With null data, the row keeps only what the base class produced.
            if (data == null)
            {
                __fiz_methodReturnValue =  results;
                goto __fiz_returnStatement;
            }

            // Five parsed objects are stored per row, under the keys AddDelete, Move, Validate,
            // GLRInfo and GLRJournalInfo.
            results["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
            results["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
            results["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
            results["GLRInfo"] = XmlHelpers.ParseAndCreateFromXML<GLRInfo>(data);
            results["GLRJournalInfo"] = XmlHelpers.ParseAndCreateFromXML<GLRJournalInfo>(data);

            __fiz_methodReturnValue = results;} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };if (logger.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", __fiz_traceParams)) {logger.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_returnStatement: {__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };if (logger.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", __fiz_traceParams)) {logger.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}}

        /// <summary>
        /// Adds a single parsed object to the base per-cell dictionary.
        /// </summary>
        protected override Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data) { string[] __fiz_traceArgNames = new[] { "rowIndex","columnIndex","data" };object[] __fiz_traceArgValues = new object[] { rowIndex, columnIndex, data };var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("ProcessCellLocalData(Int32, Int32, XPathNavigator)", __fiz_traceParams)) {logger.TraceEnter("ProcessCellLocalData(Int32, Int32, XPathNavigator)", __fiz_traceParams, __fiz_traceArgNames, __fiz_traceArgValues);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}Dictionary<string, object> __fiz_methodReturnValue;try {
            var results = base.ProcessCellLocalData(rowIndex, columnIndex, data);

            // With null data, the cell keeps only the base entries.
            if (data == null)
            {
                __fiz_methodReturnValue = results;
                goto __fiz_returnStatement;
            }

            // Stored under a lowercase-first key, unlike the keys used at the row and update
            // levels.
            results["jsonQuickAccessInfo"] = XmlHelpers.ParseAndCreateFromXML<JsonQuickAccessFieldInfo>(data);

            __fiz_methodReturnValue = results;} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };if (logger.ShouldTrace("ProcessCellLocalData(Int32, Int32, XPathNavigator)", __fiz_traceParams)) {logger.TraceLeave("ProcessCellLocalData(Int32, Int32, XPathNavigator)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_returnStatement: {__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","4"), };if (logger.ShouldTrace("ProcessCellLocalData(Int32, Int32, XPathNavigator)", __fiz_traceParams)) {logger.TraceLeave("ProcessCellLocalData(Int32, Int32, XPathNavigator)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}}

        /// <summary>
        /// The options map always holds exactly one entry: Consolidated, mapped to the string form
        /// of _showFC.
        /// </summary>
        protected override object GetPrintExportOptions() { string[] __fiz_traceArgNames;object[] __fiz_traceArgValues;var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("GetPrintExportOptions()", __fiz_traceParams)) {logger.TraceEnter("GetPrintExportOptions()", __fiz_traceParams);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}object __fiz_methodReturnValue;try {
            __fiz_methodReturnValue = new Dictionary<CalculationSelection, string>
            {
                { CalculationSelection.Consolidated, _showFC.ToString() }
            };} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetPrintExportOptions()", __fiz_traceParams)) {logger.TraceLeave("GetPrintExportOptions()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetPrintExportOptions()", __fiz_traceParams)) {logger.TraceLeave("GetPrintExportOptions()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}

        /// <summary>
        /// Asks the user which calculations to print. CBC and royalty choices are offered only when
        /// the current calculation options report them as available.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations() { string[] __fiz_traceArgNames;object[] __fiz_traceArgValues;var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("GetSelectPrintCalculations()", __fiz_traceParams)) {logger.TraceEnter("GetSelectPrintCalculations()", __fiz_traceParams);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}CalculationSelection __fiz_methodReturnValue;try {
            var dlg = new AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
            };

            // Any result other than OK, including closing the dialog, returns 0, which means no
            // selection flags at all.
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                __fiz_methodReturnValue = 0;
                goto __fiz_returnStatement;
            }

            __fiz_methodReturnValue = dlg.SelectedCalculations;} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetSelectPrintCalculations()", __fiz_traceParams)) {logger.TraceLeave("GetSelectPrintCalculations()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_returnStatement: {__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetSelectPrintCalculations()", __fiz_traceParams)) {logger.TraceLeave("GetSelectPrintCalculations()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}}

        /// <summary>
        /// Same selector as for printing, except that the workbook choice is always offered on
        /// export.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations() { string[] __fiz_traceArgNames;object[] __fiz_traceArgValues;var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("GetSelectExportCalculations()", __fiz_traceParams)) {logger.TraceEnter("GetSelectExportCalculations()", __fiz_traceParams);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}CalculationSelection __fiz_methodReturnValue;try {
            var dlg = new AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };

            // A cancelled dialog yields 0, just as in the print selector.
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                __fiz_methodReturnValue = 0;
                goto __fiz_returnStatement;
            }

            __fiz_methodReturnValue = dlg.SelectedCalculations;} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetSelectExportCalculations()", __fiz_traceParams)) {logger.TraceLeave("GetSelectExportCalculations()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_returnStatement: {__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetSelectExportCalculations()", __fiz_traceParams)) {logger.TraceLeave("GetSelectExportCalculations()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}}

        /// <summary>
        /// Builds "company - calculation type - period.xlsx", with every underscore in the type
        /// value replaced by a space. For example, company "Alpha", type "Type_A" and period
        /// "Period 1" give "Alpha - Type A - Period 1.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName() { string[] __fiz_traceArgNames;object[] __fiz_traceArgValues;var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("GetIndividualExportFileName()", __fiz_traceParams)) {logger.TraceEnter("GetIndividualExportFileName()", __fiz_traceParams);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}string __fiz_methodReturnValue;try {
            __fiz_methodReturnValue =
                ThisCompany.Name + " - " +
                ThisCalculationType.Value.Replace("_", " ") + " - " +
                ThisTaxPeriod.Description + ".xlsx";} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetIndividualExportFileName()", __fiz_traceParams)) {logger.TraceLeave("GetIndividualExportFileName()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetIndividualExportFileName()", __fiz_traceParams)) {logger.TraceLeave("GetIndividualExportFileName()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}

        /// <summary>
        /// Uses the fixed word Workbook in place of the calculation type, for example "Alpha -
        /// Workbook - Period 1.xlsx".
        /// </summary>
        protected override string GetWorkbookExportFileName() { string[] __fiz_traceArgNames;object[] __fiz_traceArgValues;var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("GetWorkbookExportFileName()", __fiz_traceParams)) {logger.TraceEnter("GetWorkbookExportFileName()", __fiz_traceParams);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}string __fiz_methodReturnValue;try {
            __fiz_methodReturnValue =
                ThisCompany.Name + " - " +
                "Workbook" + " - " +
                ThisTaxPeriod.Description + ".xlsx";} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetWorkbookExportFileName()", __fiz_traceParams)) {logger.TraceLeave("GetWorkbookExportFileName()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetWorkbookExportFileName()", __fiz_traceParams)) {logger.TraceLeave("GetWorkbookExportFileName()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}

        /// <summary>
        /// Leaves out the middle part entirely, for example "Alpha - Period 1.xlsx".
        /// </summary>
        protected override string GetCombinedExportFileName() { string[] __fiz_traceArgNames;object[] __fiz_traceArgValues;var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("GetCombinedExportFileName()", __fiz_traceParams)) {logger.TraceEnter("GetCombinedExportFileName()", __fiz_traceParams);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}string __fiz_methodReturnValue;try {
            __fiz_methodReturnValue =
                ThisCompany.Name + " - " +
                ThisTaxPeriod.Description + ".xlsx";} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetCombinedExportFileName()", __fiz_traceParams)) {logger.TraceLeave("GetCombinedExportFileName()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","2"), };if (logger.ShouldTrace("GetCombinedExportFileName()", __fiz_traceParams)) {logger.TraceLeave("GetCombinedExportFileName()", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}

        /// <summary>
        /// Returns false only when the missing-exchange-rates dialog ends in Cancel. Every other
        /// result, including cases where MaybeShow decides no dialog is needed, returns true.
        /// RefreshForm uses a false result to close this window.
        /// </summary>
        public bool CanShow(IWin32Window parent) { string[] __fiz_traceArgNames = new[] { "parent" };object[] __fiz_traceArgValues = new object[] { parent };var __fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };long __fiz_stopwatch = default;if (logger.ShouldTrace("CanShow(IWin32Window)", __fiz_traceParams)) {logger.TraceEnter("CanShow(IWin32Window)", __fiz_traceParams, __fiz_traceArgNames, __fiz_traceArgValues);__fiz_stopwatch = System.Diagnostics.Stopwatch.GetTimestamp();}bool __fiz_methodReturnValue;try {
            // The dialog is given the consolidated selection plus this control's tax period and
            // company, so the check covers the calculation currently shown.
            var errorDialog = new MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.Consolidated,
                CurrentCalculationID = CurrentTaxPeriodID,
                CurrentCompanyID = CurrentCompanyID
            };

            // parent owns the dialog; RefreshForm passes this control itself.
            if (errorDialog.MaybeShow(parent) == DialogResult.Cancel)
            {
                __fiz_methodReturnValue = false;
                goto __fiz_returnStatement;
            }

            __fiz_methodReturnValue = true;} catch (Exception __fiz_exception) {__fiz_traceArgNames = new[] { "$exception" };__fiz_traceArgValues = new object[] { __fiz_exception };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };if (logger.ShouldTrace("CanShow(IWin32Window)", __fiz_traceParams)) {logger.TraceLeave("CanShow(IWin32Window)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}throw;}__fiz_returnStatement: {__fiz_traceArgNames = new string[] { null };__fiz_traceArgValues = new object[] { __fiz_methodReturnValue };__fiz_traceParams = new[] { Tuple.Create(@"traceLevel","1"), };if (logger.ShouldTrace("CanShow(IWin32Window)", __fiz_traceParams)) {logger.TraceLeave("CanShow(IWin32Window)", __fiz_traceParams, __fiz_stopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __fiz_traceArgNames, __fiz_traceArgValues);}return __fiz_methodReturnValue;}}
    }
}
