using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using EnumsNET;
using MoreLinq.Extensions;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Calculations.Accrual.GLR;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Logic.Services;

namespace RenveFen.Logic.Calculations.Global
{
    /// <summary>
    /// Assembles the output of several tax calculations for one tax period into grids plus one
    /// combined XML document, reporting progress as it goes.
    /// </summary>
    public static partial class GlobalLogic
    {
        #region Xml

        /// <summary>
        /// Sections run in a fixed order and the returned grid list keeps that order, so the XML
        /// document lists the same sections in the same order. Each option string is parsed with
        /// bool.Parse (or split on '|' for DISBS and DDT), so a malformed option throws and stops
        /// the whole gathering.
        /// </summary>
        public static async Task<Tuple<List<GridResult>, XmlList>> GetCalculationData(IRenveFenDbContext db,
            IServerVersionInfoService serverVersionInfoService, CalculationSelection calculations,
            Dictionary<CalculationSelection, string> options, int calculationId, bool export, LockInfo lockInfo,
            params string[] roles)
        {
            var waitOperationChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // The step total is the number of set flags, so every selected section below advances
            // the counter by one step.
            var waitOperation = new MeasuredWaitOperationTask("Gathering calculation data...",
                "Gathering calculation data...", calculations.GetFlagCount());

            await waitOperationChannel.SendUpdateAsync(waitOperation);

            // Starts at 1 so the first selected section reports step 1 of the total; each section
            // increments it after reporting.
            var counter = 1;

            // Loaded lazily and shared: only the sections that need the calc header or its
            // CompanyId fetch it, and the first one that does caches it for the rest.
            CalcHeader calculation = null;

            var gridResults = new List<GridResult>();

            if (calculations.HasFlag(CalculationSelection.ConsolidatedTaxCalculation))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering CTC data...", counter++));

                calculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, calculationId);
                var isLegacyCtc = false;
                // A present but null option is ignored here and leaves the legacy flag false;
                // other sections do not check for null and would throw on bool.Parse.
                if (options.TryGetValue(CalculationSelection.ConsolidatedTaxCalculation, out string uniqueCollectionOption) && uniqueCollectionOption != null)
                {
                    isLegacyCtc = bool.Parse(uniqueCollectionOption);
                }
                var ctcXml = await CTCLogic.CreateCTXML(db, serverVersionInfoService, calculation.Id, isLegacyCtc, lockInfo, roles, false);
                gridResults.Add(ctcXml);
            }

            if (calculations.HasFlag(CalculationSelection.ControlledForeignCompany))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering CFC(s) data...", counter++));

                if (calculation == null)
                {
                    calculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, calculationId);
                }

                // Each CFC calc linked to the CTC header gets its own grid; with no linked CFCs
                // this section adds nothing but still takes one progress step.
                var cfcCalcIDs = await DatabaseSelector.GetCFCCalcIDsByCTCHeaderID(db, calculation.Id);

                foreach (var cfcCalcID in cfcCalcIDs)
                {
                    var cfcResult = await CfcData.GetCfcGridResult(db, cfcCalcID, lockInfo, roles);
                    // A second pass over the same CFC with two extra flags, whose grid is then
                    // placed beside the first so one grid result holds both views.
                    var cfcResult2 = await CfcData.GetCfcGridResult(db, cfcCalcID, lockInfo, roles, false, true);

                    cfcResult.MergeWithGridSideBySide(cfcResult2.Grid);

                    gridResults.Add(cfcResult);
                }
            }

            if (calculations.HasFlag(CalculationSelection.RecomputedTaxCalculation))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering RTC data...", counter++));

                var rtc = await RTCLogic.CreateRTCXML(db, calculationId, lockInfo, roles);
                gridResults.Add(rtc);
            }

            if (calculations.HasFlag(CalculationSelection.DTCViaAccruals))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering DTC data...", counter++));

                var alwaysShowAllTemporaryDifferences = false;
                if (options.TryGetValue(CalculationSelection.DTCViaAccruals, out string alwaysShowAllTemporaryDifferencesOption))
                {
                    alwaysShowAllTemporaryDifferences = bool.Parse(alwaysShowAllTemporaryDifferencesOption);
                }
                var dtc = await DTCLogic.CreateDTXML(db, calculationId, alwaysShowAllTemporaryDifferences, lockInfo, roles);
                gridResults.Add(dtc);
            }

            if (calculations.HasFlag(CalculationSelection.DTCOpeningBalance))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering DTC Opening Balance data...", counter++));

                var alwaysShowAllTemporaryDifferences = false;
                if (options.TryGetValue(CalculationSelection.DTCOpeningBalance, out string alwaysShowAllTemporaryDifferencesOption))
                {
                    alwaysShowAllTemporaryDifferences = bool.Parse(alwaysShowAllTemporaryDifferencesOption);
                }
                var openingBalance = await DTCLogic.CreateDTViewOBXML(db, calculationId, alwaysShowAllTemporaryDifferences, lockInfo, roles);
                gridResults.Add(openingBalance);
            }

            if (calculations.HasFlag(CalculationSelection.CTL))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering CTL data...", counter++));

                var legacyCtl = false;
                if (options.TryGetValue(CalculationSelection.CTL, out var legacyCtlOption))
                {
                    legacyCtl = bool.Parse(legacyCtlOption);
                }
                var ctlXml = await CTLLogic.CreateCTLXML(db, serverVersionInfoService, calculationId, legacyCtl, lockInfo, roles);
                gridResults.Add(ctlXml);
            }

            if (calculations.HasFlag(CalculationSelection.RTL))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering RTL data...", counter++));

                var rtlXml = await RTLLogic.CreateRTLXML(db, calculationId, lockInfo, roles);
                gridResults.Add(rtlXml);
            }

#if NOT_YET_COMPILING // ReconLogic.CreateReconXML is built nowhere (ReconLogic.cs, listed out: no copy, entity or client column of the Recon/tax-memo grids to derive it from); until it builds, this selection adds no grid
            if (calculations.HasFlag(CalculationSelection.USMultiStateTaxApportionment))
            {
                // Reports as "Recon" although the flag is USMultiStateTaxApportionment; it needs
                // CompanyId, hence the header lookup.
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Recon data...", counter++));

                if (calculation == null)
                {
                    calculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, calculationId);
                }
                var isLegacyOnly = false;
                if (options.TryGetValue(CalculationSelection.USMultiStateTaxApportionment, out string isLegacyOnlyOption))
                {
                    isLegacyOnly = bool.Parse(isLegacyOnlyOption);
                }
                var reconXml = await ReconLogic.CreateReconXML(db, serverVersionInfoService, calculation.CompanyId, calculationId, isLegacyOnly, lockInfo, roles);
                gridResults.Add(reconXml);
            }
#endif

            if (calculations.HasFlag(CalculationSelection.NOLIOnDISBS))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering DISBS data...", counter++));

                // Single throws when the period has no DISBS header or more than one.
                var disbsHeader = db.DISBSHeader.Single(x => x.TaxPeriodID == calculationId);
                var disbsViews = db.DISBSView.Where(x => x.DISBSHeaderID == disbsHeader.DISBSHeaderID).ToList();

                var showSplit = false;
                var curType = CurrencyType.State;
                int? reportingCurrencyId = null;

                // The option is "showSplit|currencyType|reportingCurrencyId", e.g. "true|State|"
                // gives a split view in state currency with no reporting currency. All three parts
                // must be present or indexing throws; only the third may be empty.
                if (options.TryGetValue(CalculationSelection.NOLIOnDISBS, out var dtaOption))
                {
                    var splitSettings = dtaOption.Split('|');
                    showSplit = bool.Parse(splitSettings[0]);
                    curType = splitSettings[1].ParseAsEnum<CurrencyType>();
                    if (!string.IsNullOrEmpty(splitSettings[2]))
                    {
                        reportingCurrencyId = int.Parse(splitSettings[2]);
                    }
                }

                // One grid per DISBS view row, built one after another; no rows means no grids
                // from this section.
                gridResults.AddRange(await disbsViews.ToAsyncEnumerable().SelectAwait(async x => await DISBSLogic.CreateDISBSXML(db, serverVersionInfoService, calculationId, x.DISBSViewID, showSplit, curType, reportingCurrencyId, DISBSType.Normal, lockInfo, roles)).ToListAsync());
            }

            if (calculations.HasFlag(CalculationSelection.NOLIOnDDTS))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering DDT data...", counter++));

                // Single throws when the period has no DDT header or more than one.
                var ddtHeader = db.DDTHeader.Single(x => x.TaxPeriodID == calculationId);
                var ddtViews = db.DDTView.Where(x => x.DDTHeaderID == ddtHeader.DDTHeaderID).ToList();

                var showValuationAllowance = false;
                var curType = CurrencyType.State;
                int? reportingCurrencyId = null;

                // Same three-part layout as DISBS, except the first flag controls whether the
                // valuation allowance is shown.
                if (options.TryGetValue(CalculationSelection.NOLIOnDDTS, out var ddtOption))
                {
                    var splitSettings = ddtOption.Split('|');
                    showValuationAllowance = bool.Parse(splitSettings[0]);
                    curType = splitSettings[1].ParseAsEnum<CurrencyType>();
                    if (!string.IsNullOrEmpty(splitSettings[2]))
                    {
                        reportingCurrencyId = int.Parse(splitSettings[2]);
                    }
                }

                gridResults.AddRange(await ddtViews.ToAsyncEnumerable().SelectAwait(async x => await DDTLogic.CreateDDTXML(db, calculationId, x.DDTViewID, showValuationAllowance, curType, reportingCurrencyId, lockInfo, roles)).ToListAsync());
            }

            if (calculations.HasFlag(CalculationSelection.Journals))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Journals data...", counter++));

                var showPctImpact = false;
                if (options.TryGetValue(CalculationSelection.Journals, out string showPctImpactOption))
                {
                    showPctImpact = bool.Parse(showPctImpactOption);
                }
                var journalsXml = await JournalLogic.CreateViewerXML(db, serverVersionInfoService, calculationId, showPctImpact, lockInfo, roles);
                gridResults.Add(journalsXml);
            }

            if (calculations.HasFlag(CalculationSelection.GLRecon))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering GLRecon data...", counter++));

                if (calculation == null)
                {
                    calculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, calculationId);
                }

                var reportBridging = false;
                if (options.TryGetValue(CalculationSelection.GLRecon, out string reportBridgingOption))
                {
                    reportBridging = bool.Parse(reportBridgingOption);
                }

                // A GL recon grid is added only when the header reports a creator user id other
                // than zero; otherwise this step still counts toward progress but adds no grid.
                if (DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, calculation.CompanyId, calculationId).CreatedByUserID != 0)
                {
                    var glrXml = await GeneralLedgerReconLogic.CreateGeneralLedgerReconXml(db, calculation.CompanyId, calculationId, export, reportBridging, lockInfo, roles);
                    gridResults.Add(glrXml);
                }
            }

            if (calculations.HasFlag(CalculationSelection.OBECconsolidation))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering CBC data...", counter++));

                if (calculation == null)
                {
                    calculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, calculationId);
                }

                var cbcXml = await CBCLogic.CreateCBCXML(db, calculation.CompanyId, calculationId, lockInfo, roles);
                gridResults.Add(cbcXml);
            }

            if (calculations.HasFlag(CalculationSelection.ProvisionSummary))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Provisional Summary data...", counter++));

                var provSumXml = await ProvHeaderLogic.CreateProvSummaryXML(db, calculationId, lockInfo, roles);
                gridResults.Add(provSumXml);
            }

#if NOT_YET_COMPILING // ProvCTCLogic.CreateCTCXML is built nowhere (ProvCTCLogic.CreateCTCXML.cs, listed out, is another program; no ProvCTCLogic piece is built); until it builds, this selection adds no grid
            if (calculations.HasFlag(CalculationSelection.ProvisionCTC))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Provisional CTC data...", counter++));

                // Provisional CTC always shows all three displays; no option is read for this
                // section.
                var provCTCXml = await ProvCTCLogic.CreateCTCXML(db, calculationId, PCTCDisplay.US | PCTCDisplay.AMT | PCTCDisplay.Foreign, lockInfo, roles);
                gridResults.Add(provCTCXml);
            }
#endif

#if NOT_YET_COMPILING // ProvRTCLogic.CreateRTCXML is built nowhere (ProvRTCLogic.GetXMLAndUpdateCells.cs waits on a CreateRTCXML no piece holds; ProvRTCLogic.cs's is another program); until it builds, this selection adds no grid
            if (calculations.HasFlag(CalculationSelection.ProvisionRTC))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Provisional RTC data...", counter++));

                var provRTCXml = await ProvRTCLogic.CreateRTCXML(db, calculationId, PCTCDisplay.US | PCTCDisplay.AMT | PCTCDisplay.Foreign, lockInfo, roles);
                gridResults.Add(provRTCXml);
            }
#endif

            if (calculations.HasFlag(CalculationSelection.TaxReturnCTC))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Tax Return CTC data...", counter++));

                var isLegacyCTC = false;
                if (options.TryGetValue(CalculationSelection.TaxReturnCTC, out var isLegacyCtcOption))
                {
                    isLegacyCTC = bool.Parse(isLegacyCtcOption);
                }
                var trCtcXml = await TRCTCLogic.CreateCTXML(db, calculationId, isLegacyCTC, lockInfo, roles);
                gridResults.Add(trCtcXml);
            }

            if (calculations.HasFlag(CalculationSelection.TaxReturnRTC))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Tax Return RTC data...", counter++));

                var trRtcXml = await TRRTCLogic.CreateRTCXML(db, calculationId, lockInfo, roles);
                gridResults.Add(trRtcXml);
            }

            if (calculations.HasFlag(CalculationSelection.TaxReturnDTC))
            {
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Tax Return DTC data...", counter++));

                var alwaysShowAllTemporaryDifferences = false;
                if (options.TryGetValue(CalculationSelection.TaxReturnDTC, out string alwaysShowAllTemporaryDifferencesOption))
                {
                    alwaysShowAllTemporaryDifferences = bool.Parse(alwaysShowAllTemporaryDifferencesOption);
                }
                var trDtcXml = await TRDTCLogic.CreateDTXML(db, calculationId, alwaysShowAllTemporaryDifferences, lockInfo, roles);
                gridResults.Add(trDtcXml);
            }

            if (calculations.HasFlag(CalculationSelection.TaxReturnJournals))
            {
                // Last section, so the counter is not incremented after it.
                await waitOperationChannel.SendUpdateAsync(waitOperation.UpdateTask("Gathering Tax Return Journals data...", counter));

                var showPctImpact = false;
                if (options.TryGetValue(CalculationSelection.TaxReturnJournals, out string showPctImpactOption))
                {
                    showPctImpact = bool.Parse(showPctImpactOption);
                }
                // Unlike the other sections, no roles are passed here.
                var trJournalsXml = await TRJournalLogic.CreateViewerXML(db, serverVersionInfoService, calculationId, showPctImpact, lockInfo);
                gridResults.Add(trJournalsXml);
            }

            // Each grid result becomes one "u" element holding its local data followed by its
            // grid, in the same order as gridResults.
            var xml = new XmlList("renvefen");
            foreach (var gridResult in gridResults)
            {
                xml.Add(new XmlList("u")
                {
                    gridResult.LocalData,
                    gridResult.Grid
                });
            }

            // The progress task is cleared only on success; if a section throws, this line is
            // never reached.
            await waitOperationChannel.ClearTaskAsync(waitOperation);

            return Tuple.Create(gridResults, xml);
        }

        #endregion
    }
}
