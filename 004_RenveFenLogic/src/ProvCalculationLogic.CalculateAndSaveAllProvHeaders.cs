/*
 * Recalculates the provisional headers whose date range overlaps a provisional tax year, then runs
 * the accounting, condition and RTC steps for the same tax period. The single method loads the
 * shared lookup lists and derives the period flags once. It then picks the company calculation
 * that feeds the calculators: the company's own non-draft calculation when it is consolidated, or,
 * when it is the payment company of a consolidated tax group, the calculation found through that
 * group. Each overlapping header goes through a new ProvCalculator in start-date order, and its
 * estimated amounts are accumulated per group before the header is queued on the context. Any
 * exception is logged and rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Utilities;
using System.Data.Entity;
using RenveFen.Tracer.Serilog.Adapters;
using System.Text;
using System.Web;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Company = RenveFen.Framework.Model.Entities.Company;
using ProvEstimationType = RenveFen.Framework.Model.Entities.ProvEstimationType;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using ProvHeaderCol = RenveFen.Framework.Model.Entities.ProvHeaderCol;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;
using ProvHeaderValue = RenveFen.Framework.Model.Entities.ProvHeaderValue;
using ProvTaxYear = RenveFen.Framework.Model.Entities.ProvTaxYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class ProvCalculationLogic
    {
        /// <summary>
        /// Shared logger for the partial class; used in the catch block below to record the failure
        /// before it is rethrown.
        /// </summary>
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ProvCalculationLogic));

        /// <summary>
        /// lockInfo.EntityId is used as the ProvTaxYear key, and provHeaderID is compared with
        /// CalcHeader.ProvHeaderPeriodID and passed to the accounting calculator.
        /// skipDesignatedEntityCalc keeps special taxpayers in the incomplete phase active and
        /// skips the consolidated-group lookup for non-consolidated companies.
        /// </summary>
        public static async Task CalculateAndSaveAllProvHeaders(
            IRenveFenDbContext db,
            LockInfo lockInfo,
            int provHeaderID,
            bool skipDesignatedEntityCalc = false)
        {
            // The tax period and company used throughout come from this record and its CompYear.
            ProvTaxYear provTaxYear = await db.ProvTaxYear.FindAsync(lockInfo.EntityId);
            int taxPeriodID = provTaxYear.TaxPeriodID;
            int companyID = provTaxYear.CompYear.CompanyID;
            // Whole lookup tables are read once before the loop, so every ProvCalculator built
            // below shares the same lists instead of querying per header.
            List<ProvEstimationType> provEstimationTypes = await db.ProvEstimationType.ToListAsync();
            List<ProvHeaderValue> provHeaderValues = await db.ProvHeaderValue.ToListAsync();
            List<ProvHeaderCol> provHeaderCols = await db.ProvHeaderCol.ToListAsync();
            List<ProvHeaderColValue> provHeaderColValues = await db.ProvHeaderColValue.ToListAsync();
            List<ProvCTCItem> provCTCItems = await db.ProvCTCItem.ToListAsync();
            List<CalculationGroup> calculationGroups = await db.CalculationGroup.ToListAsync();
            List<CalculationItem> calculationItems = await db.CalculationItem.ToListAsync();

            // These flags depend only on the user and the tax period, so they are computed once
            // and reused by every header and by the accounting calculator.
            bool isCustomer = RenveFenContext.Current.User.IsCustomer;
            bool isConsolidated = provTaxYear.CompYear.Company.IsConsolidated();
            bool hasIc = CalculationDate.HasIc(taxPeriodID);
            bool hasSuperDeductions = CalculationDate.HasSuperDeductions(taxPeriodID);
            // sumEDR is MONTHS_IN_YEAR as a decimal for periods passing IsPostCorporateTaxRates
            // and 0 otherwise; it is passed only to the per-header ProvCalculator.
            decimal sumEDR = CalculationDate.IsPostCorporateTaxRates(taxPeriodID)
                ? (decimal)HebrewCalendarConstants.MONTHS_IN_YEAR : 0;
            List<ProvHeader> provHeaders;

            try
            {
                // Looks up the phase text for a tax period that is not complete by mapping the
                // phase enum index to its database constant key.
                string dsTaxPeriodIsNotComplete = PhaseConstantsProvider
                    .GetConstant(ConstantsMapper
                    .PhaseIndexToDBConstantDic[(int)CalculationPhaseConstants.DsTaxPeriodIsNotComplete]);
                // A special taxpayer counts as active when it has no phase or a phase other than
                // the incomplete marker; with skipDesignatedEntityCalc set, every returned
                // taxpayer is kept.
                var activeSpecialTaxpayers = (await db.TaxPayer.GetSingleActiveSpecialTaxpayers(taxPeriodID).ConfigureAwait(false))
                    .Where(s => s.Phase == null
                        || (s.Phase != dsTaxPeriodIsNotComplete)
                        || skipDesignatedEntityCalc)
                    .ToList();

                // A header is excluded only when it starts after the year ends or ends before it
                // starts, so shared boundary days count as overlap: a year ending Dec 31 includes
                // a header that starts Dec 31. Consolidation headers are dropped whenever any
                // active special taxpayer exists. The start-then-end ordering fixes the order in
                // which the loop accumulates group amounts, and ProvHeaderPeriods is included for
                // the missing-period check.
                provHeaders = await db.ProvHeader
                    .Where(c => !(c.StartDate > provTaxYear.PeriodEndDate
                        || c.EndDate < provTaxYear.PeriodStartDate)
                        && (!c.IsConsolidationHeader || !activeSpecialTaxpayers.Any()))
                    .OrderBy(c => c.StartDate)
                    .ThenBy(c => c.EndDate)
                    .Include(c => c.ProvHeaderPeriods)
                    .Include(c => c.Company.CompanyGroups)
                    .ToListAsync();

                // Estimation methods go both to each calculator and to
                // ApplyCalculationBasedConditions after the loop.
                var estimationMethods = await db.EstimationMethods.ToListAsync();
                // Calculation attached to the requested header period, loaded with its groups,
                // items, last-day values and expressions; its tax period, company and header
                // period drive the tax-group validation and the condition step.
                var prodCallGroupHeader = await db.CalcHeader
                    .Include(x => x.TaxPeriod)
                    .Include(x => x.Company)
                    .Include(x => x.ProvHeaderPeriod.ProvHeader)
                    .Include(x => x.CalculationGroups.Select(cg => cg.CalculationItemHeaders))
                    .Include(x => x.CalculationItems.Select(ci => ci.ValuesLastDays))
                    .Include(x => x.CalculationItems.Select(ci => ci.Expressions))
                    .FirstOrDefaultAsync(x => x.ProvHeaderPeriodID == provHeaderID);

                var taxPayerIsConsolidatedPayer = await TaxGroupLogic.ValidateCompanyIsConsolidatedPayerAndGetTaxGroup(
                    prodCallGroupHeader.TaxPeriodID, prodCallGroupHeader.CompanyID).ConfigureAwait(false);

                // The company group CTC data is shared by every calculator and by the RTC step;
                // its CTCItems are filled from the database below when absent.
                var companyGroup = await GroupLogic.GetCompanyGroupCTCData(taxPeriodID, companyID);

                TaxPeriod taxPeriod;
                CalcHeader companyCalc = null;

                bool hasConsolidatedTaxLoss = false;

                // Consolidated companies take the tax period and the consolidated tax loss flag
                // from their own non-draft calculation for this period.
                if (isConsolidated)
                {
                    companyCalc = await db.CalcHeader
                        .Include(ch => ch.CalculationGroups)
                        .Include(ch => ch.CalculationItems.Select(ci => ci.Expressions))
                        .Where(ch => ch.CompanyId == companyID
                            && ch.TaxPeriodId == taxPeriodID
                            && !ch.IsDraft)
                        .FirstOrDefaultAsync();

                    taxPeriod = companyCalc.TaxPeriod;
                    hasConsolidatedTaxLoss = companyCalc.HasConsolidatedTaxLoss;
                }
                else
                {
                    // For other companies the tax period is read directly, and both companyCalc
                    // and the loss flag keep their defaults unless the group lookup below finds a
                    // calculation.
                    taxPeriod = await db.TaxPeriod.SingleOrDefaultAsync(tp => tp.TaxPeriodID == taxPeriodID);

                    if (!skipDesignatedEntityCalc)
                    {
                        // The group is matched by PaymentCompanyID equal to this company, so the
                        // calculation fetched next is this company's own non-draft calculation for
                        // the period.
                        var consolidatedTaxGroup = await db.ConsolidTaxGroups
                        .FirstOrDefaultAsync(x => x.TaxPeriodID == taxPeriodID && x.PaymentCompanyID == companyID);

                        if (consolidatedTaxGroup != null)
                        {
                            var consolidatedPaymentCompanyCalc = await db.CalcHeader
                                .Include(ch => ch.CalculationGroups)
                                .Include(ch => ch.CalculationItems.Select(ci => ci.Expressions))
                                .Where(ch => ch.CompanyId == consolidatedTaxGroup.PaymentCompanyID
                                    && ch.TaxPeriodId == taxPeriodID
                                    && !ch.IsDraft)
                                .FirstOrDefaultAsync();

                            companyCalc = consolidatedPaymentCompanyCalc;
                            // When no calculation is found, companyCalc stays null and the
                            // null-conditional fallback leaves the loss flag false.
                            hasConsolidatedTaxLoss = consolidatedPaymentCompanyCalc?.HasConsolidatedTaxLoss ?? false;
                        }
                    }
                }

                Company company = await db.Company
                    .Include(c => c.IndustryType)
                    .Include(c => c.ActualIndustryType)
                    .SingleOrDefaultAsync(c => c.Id == companyID);

                // The depreciation rates calculation is resolved once here and evaluated for each
                // header inside the loop with that header's context.
                var depreciationRatesCalc = await CalculationManager
                    .GetCalculationSimple(CalculationLogicMap.DepreciationRatesCalc, db);

                // Falls back to the period's CTC items flagged IsForCalculation; the same list is
                // later keyed by company for the RTC step.
                if (companyGroup.CTCItems == null)
                {
                    companyGroup.CTCItems = await db.CTCItem
                        .Where(ci => ci.TaxPeriodID == taxPeriodID && ci.IsForCalculation)
                        .ToListAsync().ConfigureAwait(false);
                }

                // Running totals keyed by estimation type and carried across headers: the first
                // header of a group replaces them, later headers of the group add to them, and
                // whatever remains after the loop goes to the accounting calculator.
                Dictionary<ProvEstimationType, decimal> finalEstimatedAmountObjs = new Dictionary<ProvEstimationType, decimal>();
                Dictionary<ProvEstimationType, decimal> totalFinalEstimatedAmountObjs = new Dictionary<ProvEstimationType, decimal>();

                foreach (ProvHeader header in provHeaders)
                {
                    // A header without periods is reported as ProvHeaderPeriodIsMissingData, with
                    // a message that names the header's start and end dates.
                    if (header.ProvHeaderPeriods.Count == 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append($@"Prov Header ""(")
                          .Append($"{header.StartDate},{header.EndDate}")
                          .Append(@")"" is missing ProvHeaderPeriod, " +
                                  @"it's hebra code must match the Hebra Lahin DefaultEstimationPeriod calculation " +
                                  @"for this company, and tax period within the default estimation date range. ");

                        RenveFenException.Throw(ProvHeaderPeriodIsMissingData, sb.ToString());
                    }

                    // Each header evaluates the depreciation rates calculation in its own context,
                    // and the result's Value is cast to decimal for the calculator.
                    decimal totalDepreciationRates = (decimal)(await CalculationManager.GetCalculationResult(
                            depreciationRatesCalc,
                            GetCalcContext(depreciationRatesCalc, header),
                            SupportedCalcType.Simple)).Value;

                    // A fresh calculator per header combines the shared lookups and flags with
                    // this header and its depreciation total.
                    var provCalculator = new ProvCalculator(
                        taxPeriod: taxPeriod,
                        company: company,
                        provTaxYear: provTaxYear,
                        provHeader: header,
                        provEstimationTypes: provEstimationTypes,
                        calculationGroups: calculationGroups,
                        provHeaderValues: provHeaderValues,
                        calculationItems: calculationItems,
                        activeEstimationMethods: estimationMethods,
                        provHeaderCols: provHeaderCols,
                        provHeaderColValues: provHeaderColValues,
                        provCTCItems: provCTCItems,
                        isCustomer: isCustomer,
                        hasIc: hasIc,
                        hasConsolidatedTaxLoss: hasConsolidatedTaxLoss,
                        companyGroup: companyGroup,
                        companyCalc: companyCalc,
                        totalDepreciationRates: totalDepreciationRates,
                        hasSuperDeductions: hasSuperDeductions,
                        skipDesignatedEntityCalc: skipDesignatedEntityCalc,
                        sumEDR: sumEDR
                    );

                    // Awaited so that its work completes before IsFirstInGroup and the amount
                    // getters below are called.
                    await provCalculator.SetFinalEstimatedAmountsAndInitCorpTaxCredit();

                    // Example: headers A and B form one group with type X amounts 100 and 40,
                    // giving a running total of 140; a following header C that starts a new group
                    // replaces the total with C's own amount.
                    if (provCalculator.IsFirstInGroup())
                    {
                        finalEstimatedAmountObjs = provCalculator.GetFinalEstimatedAmountObjects();
                        totalFinalEstimatedAmountObjs = provCalculator.GetTotalFinalEstimatedAmountObjects();
                    }
                    else
                    {
                        foreach (var finalEstimatedAmount in provCalculator.GetFinalEstimatedAmountObjects())
                        {
                            finalEstimatedAmountObjs[finalEstimatedAmount.Key] += finalEstimatedAmount.Value;
                        }

                        foreach (var totalFinalEstimatedAmount in provCalculator.GetTotalFinalEstimatedAmountObjects())
                        {
                            totalFinalEstimatedAmountObjs[totalFinalEstimatedAmount.Key] += totalFinalEstimatedAmount.Value;
                        }
                    }

                    // Queues this header on the context once its amounts have been folded into the
                    // totals.
                    db.ProvHeader.AddOrUpdateProvHeader(header);
                }
                
                // Runs only for periods that support tax payment dates, using the totals left by
                // the last group in the loop, with totalDepreciationRates fixed at 0 and
                // provHeaderID as the target.
                if (CalculationDate.IsTaxPaymentDateSupported(taxPeriodID))
                {
                    var prodAccountingCalculator = new ProvCalculationAccountingCalculator(
                        db: db,
                        taxPeriod: taxPeriod,
                        company: company,
                        provTaxYear: provTaxYear,
                        provHeaderValues: provHeaderValues,
                        calculationGroups: calculationGroups,
                        calculationItems: calculationItems,
                        activeEstimationMethods: estimationMethods,
                        isCustomer: isCustomer,
                        hasIc: hasIc,
                        hasConsolidatedTaxLoss: hasConsolidatedTaxLoss,
                        companyGroup: companyGroup,
                        companyCalc: companyCalc,
                        totalDepreciationRates: 0,
                        hasSuperDeductions: hasSuperDeductions,
                        skipDesignatedEntityCalc: skipDesignatedEntityCalc,
                        finalEstimatedAmounts: finalEstimatedAmountObjs,
                        totalFinalEstimatedAmounts: totalFinalEstimatedAmountObjs
                    );

                    await prodAccountingCalculator.CalculateAndSaveProvHeaderAccounting(provHeaderID);
                }

                // Draft status comes from the calculation type of the header-period calculation
                // loaded before the loop.
                var isDraft = prodCallGroupHeader.CalcType.RenvefenCalcID == (int)CalcTypeConstants.EstimatedDraft;

                // Conditions are applied to the ProvHeader that owns that header period, read
                // again with SingleAsync, which throws unless exactly one row matches. The other
                // arguments are the consolidated tax group, the payer validation result, the tax
                // year and the header-period fields; the company code argument is the fixed
                // IntuiEjuna constant, not companyID.
                await CalculationManager.ApplyCalculationBasedConditions(
                    await db.ProvHeader.SingleAsync(x => x.ProvHeaderID == prodCallGroupHeader.ProvHeaderPeriod.ProvHeaderID),
                    await TaxGroupLogic.GetConsolidTaxGroupByIds(
                        taxPeriodID,
                        prodCallGroupHeader.CompanyID).ConfigureAwait(false),
                    taxPayerIsConsolidatedPayer,
                    await db.CalcHeader.GetTaxYear(prodCallGroupHeader.TaxPeriodID)
                        .ConfigureAwait(false),
                    (int)CompanyCodes.IntuiEjuna,
                    isCustomer,
                    hasIc,
                    await db.CalcHeader.GetProvPeriodFields(prodCallGroupHeader.ProvHeaderPeriodID)
                        .ConfigureAwait(false),
                    isDraft,
                    activeEstimationMethods: estimationMethods);

                // Runs for the whole tax period with the flag set to true, before the RTC steps
                // that follow.
                await CartesSaveAllAccountingProvHeader(taxPeriodID, true)
                    .ConfigureAwait(false);

                // RTC inputs come from GlobalEntitiesManagerLogic rather than from db: this
                // period's tax years and RTC items, the ProvRTC calculation groups, and all
                // calculation items unfiltered.
                var provTaxYears = GlobalEntitiesManagerLogic.GetAll<ProvTaxYear>()
                    .Where(ptr => ptr.TaxPeriodID == taxPeriodID)
                    .ToList();
                var provRTCItems = GlobalEntitiesManagerLogic.GetAll<ProvRTCItem>()
                    .Where(ri => ri.TaxPeriodID == taxPeriodID)
                    .ToList();
                var rtcCalculationGroups = GlobalEntitiesManagerLogic.GetAll<CalculationGroup>()
                    .Where(cg => cg.RenvefenGroupID == (int)CalculationGroupConstants.ProvRTC)
                    .ToList();
                var rtcCalculationItems = GlobalEntitiesManagerLogic.GetAll<CalculationItem>()
                    .ToList();

                // The RTC logic takes lookups keyed by id; each dictionary here holds a single
                // entry for the current tax period or the current company, so a lookup for any
                // other key finds nothing.
                var taxPeriods = new Dictionary<int, TaxPeriod>()
                {
                    { taxPeriod.TaxPeriodID, taxPeriod }
                };
                var calcHeaders = new Dictionary<int, CalcHeader>()
                {
                    { companyID, companyCalc }
                };
                var calculationGroupsByID = new Dictionary<int, List<CalculationGroup>>()
                {
                    { companyID, calculationGroups }
                };
                var calculationItemsByID = new Dictionary<int, List<CalculationItem>>()
                {
                    { companyID, calculationItems }
                };
                var provRTCCTCItemsByID = new Dictionary<int, List<CTCItem>>()
                {
                    { companyID, companyGroup.CTCItems }
                };

                // First pass, for the current provisional tax year, with every RTC item of the
                // period.
                await ProvRTCCalculationLogic.CalculateAndSaveProvRTCByProvTaxYear(
                    db: db,
                    provTaxYear: provTaxYear,
                    taxPeriods: taxPeriods,
                    calcHeaders: calcHeaders,
                    provRTCItems: provRTCItems,
                    rtcCalculationGroups: rtcCalculationGroups,
                    rtcCalculationItems: rtcCalculationItems,
                    calculationGroups: calculationGroupsByID,
                    calculationItems: calculationItemsByID,
                    provRTCCTCItems: provRTCCTCItemsByID
                );

                // Each provisional tax year of the period is then recalculated with only its own
                // RTC items, all sharing the single-entry lookups built above.
                foreach (var provRTCTaxYear in provTaxYears)
                {
                    var tempProvRTCItems = provRTCItems.Where(i => i.ProvTaxYearID == provRTCTaxYear.ID).ToList();

                    await ProvRTCCalculationLogic.CalculateAndSaveProvRTCByProvTaxYear(
                        db: db,
                        provTaxYear: provRTCTaxYear,
                        taxPeriods: taxPeriods,
                        calcHeaders: calcHeaders,
                        provRTCItems: tempProvRTCItems,
                        rtcCalculationGroups: rtcCalculationGroups,
                        rtcCalculationItems: rtcCalculationItems,
                        calculationGroups: calculationGroupsByID,
                        calculationItems: calculationItemsByID,
                        provRTCCTCItems: provRTCCTCItemsByID
                    );
                }
            }
            catch (Exception ex)
            {
                // Logs with the method name, then rethrows with a bare throw so the caller sees
                // the original exception and stack trace.
                Logger.Error("ProvCalculationLogic.CalculateAndSaveAllProvHeaders Exception:", ex);
                throw;
            }
        }
    }
}
