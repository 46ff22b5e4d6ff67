using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using Entities = RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
#if OTHER_VERSION // the same field is built from ManagerLogic.UpdateCurrencyCategoryEmail.cs
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ManagerLogic));
#endif
        
        /// <summary>
        /// Walks every company, then its tax years by start date, then each year's periods by start
        /// date, so earlier periods are recalculated before later ones. A period is recalculated
        /// when an average-rate item or an opening/closing-rate item touches it and the rate's
        /// currency pair matches the company's local and foreign currency, in either direction.
        /// </summary>
        static async Task Recalculate(IRenveFenDbContext db, List<Entities.ERItem> ocList, List<Entities.ERItem> aveList, LockInfo lockInfo)
        {
            const string traceName = "Recalculate(IRenveFenDbContext, List`1, List`1, LockInfo)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var traceStart = Stopwatch.GetTimestamp();
            log.TraceEnter(traceName, traceLevel, null, null);
            try
            {
                var companies = db.Company.ToList();
                var taxYears = db.SelectAllTaxYears().ToList();
                var taxPeriods = db.SelectAllTaxPeriods();
                var calcHeaders = await db.SelectAllCalcHeaders();
                var companyCurrencies = db.SelectAllCompanyCurrencies();
                foreach (var company in companies)
                {
                    foreach (var taxYear in taxYears.FilterByCompany(company.CompanyID).OrderBy(ty => ty.StartDate))
                    {
                        foreach (var taxPeriod in taxPeriods.FilterByTaxYear(taxYear.TaxYearID).OrderBy(tp => tp.StartDate))
                        {
                            //AVE
                            bool recalculateAVE = false;
                            foreach (var item in aveList)
                            {
                                var header = await db.SelectERHeader(item.ERHeaderID);
                                if (item.StartDate == taxYear.StartDate && item.EndDate == taxPeriod.EndDate)
                                {
                                    var lCC = companyCurrencies.FilterLC(company.CompanyID, taxPeriod.EndDate);
                                    var fCC = companyCurrencies.FilterFC(company.CompanyID, taxPeriod.EndDate);
                                    // A company whose local and foreign currency are the same for
                                    // this period is never recalculated from exchange rates.
                                    if (lCC.CurrencyID != fCC.CurrencyID)
                                    {
                                        // The pair matches in either order, so a rate stored as
                                        // local-to-foreign and one stored as foreign-to-local both
                                        // trigger recalculation.
                                        if ((header.OriginCurrencyID == lCC.CurrencyID && header.DestinationCurrencyID == fCC.CurrencyID) ||
                                            (header.OriginCurrencyID == fCC.CurrencyID && header.DestinationCurrencyID == lCC.CurrencyID))
                                        {
                                            recalculateAVE = true;
                                            break;
                                        }
                                    }    
                                }
                            }
                            // The opening/closing list is checked only when no average-rate item
                            // already matched, because one match is enough.
                            if (!recalculateAVE)
                            {
                                foreach (var item in ocList)
                                {
                                    var header = await db.SelectERHeader(item.ERHeaderID);
                                    // Unlike the average-rate test, either date matching is enough
                                    // here.
                                    if (item.StartDate == taxYear.StartDate || item.EndDate == taxPeriod.EndDate)
                                    {
                                        var lCC = companyCurrencies.FilterLC(company.CompanyID, taxPeriod.EndDate);
                                        var fCC = companyCurrencies.FilterFC(company.CompanyID, taxPeriod.EndDate);
                                        if (lCC.CurrencyID != fCC.CurrencyID)
                                        {
                                            if ((header.OriginCurrencyID == lCC.CurrencyID && header.DestinationCurrencyID == fCC.CurrencyID) ||
                                                (header.OriginCurrencyID == fCC.CurrencyID && header.DestinationCurrencyID == lCC.CurrencyID))
                                            {
                                                recalculateAVE = true;
                                                break;
                                            }
                                        }    
                                    }
                                }
                            }
                            if (recalculateAVE)
                            {
                                // Recalculation runs only when no average or opening/closing
                                // exchange date is missing for the period; otherwise the period is
                                // skipped without error.
                                GlobalLogic.GetMissingTaxPeriodExchangeDates(db, taxPeriod.TaxPeriodID, null, out var missingAveDates, out var missingOcDates, out _);
                                if (missingAveDates.Count == 0 && missingOcDates.Count == 0)
                                {
                                    // Single throws unless exactly one calculation header exists
                                    // for the period.
                                    var calcHeader = calcHeaders.Single(ch => ch.TaxPeriodId == taxPeriod.TaxPeriodID);
                                    // The order matters: current tax first, then the deferred tax
                                    // journals, then deferred tax, then the period journal.
                                    await CalculationLogic.CalculateCTC(db, calcHeader.Id, lockInfo);
                                    await CalculationLogic.CalculateAllDTCJournals(db, calcHeader.Id, lockInfo);
                                    await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                                    await CalculationLogic.CalculateJournal(db, taxPeriod.TaxPeriodID, lockInfo);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The exit trace records the exception before it is rethrown unchanged.
                log.TraceLeave(traceName, traceLevel, traceStart, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(traceName, traceLevel, traceStart, Stopwatch.GetTimestamp(), null, null);
        }
        
        /// <summary>
        /// Saves the provisional tax year and all its provisional tax periods.
        /// </summary>
#if OTHER_VERSION // the copy built is ManagerLogic.SaveProvAndTRYear.cs; this one is of another model (IntFieldValue/StringFieldValue/DateFieldValue, ProvTaxYear.CompanyID, ProvTaxPeriod.Ordinal/EndDate and ConvertType exist nowhere)
        public static async Task SaveProvTaxYear(IRenveFenDbContext db, int companyId, ProvTaxYear provTaxYear, List<ProvTaxPeriod> provTaxPeriods, LockInfo lockInfo)
        {
            const string traceName = "SaveProvTaxYear(IRenveFenDbContext, Int32, ProvTaxYear, List`1, LockInfo)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var traceStart = Stopwatch.GetTimestamp();
            log.TraceEnter(traceName, traceLevel, null, null);
            try
            {
                // Validation runs before the lock is taken, so a rejected year never acquires or
                // releases a lock. The year being saved is skipped so that it does not clash with
                // itself.
                foreach (var existingPty in db.SelectProvTaxYearsByCompany(companyId))
                {
                    if (existingPty.ProvTaxYearID != provTaxYear.ID)
                    {
                        if (existingPty.Description == provTaxYear.Description)
                        {
                            throw new ValidationException("A company cannot have two provisional tax years with the same description.");
                        }
                        // A year clashes when the two years share any date, bounds included. A new
                        // year must also not start before an existing year ends, so it cannot precede one.
                        if (provTaxYear.StartDate <= existingPty.EndDate && (provTaxYear.ID == 0 || provTaxYear.EndDate >= existingPty.StartDate))
                        {
                            throw new ValidationException("The provisional tax year cannot overlap or precede existing provisional tax years.");
                        }
                    }
                }
                // Every change below happens under this lock. A once-off lock is released in the
                // finally block even when saving fails.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    // Calculation state 1 is given to new provisional headers; the existing
                    // comment below says they are not shown in the UI.
                    var calcState = db.SelectCalculationState(1);
                    
                    var pty = db.TrackProvTaxYear(provTaxYear.ID);
                    // A CreatedByUserID of 0 marks a record that does not exist yet, so a new
                    // entity is created in its place.
                    if (pty.CreatedByUserID == 0)
                    {
                        pty = db.ProvTaxYear.Create();
                    }
                    // LogChange sets the fields and records the change against the current
                    // transaction and user.
                    LogLogic.LogChange(db.TransactionID, pty.ProvTaxYearID, lockInfo.UserID, pty, x =>
                    {
                        x.IntFieldValue(nameof(Entities.ProvTaxPeriod.ProvTaxYearID), provTaxYear.ID);
                        x.IntFieldValue(nameof(Entities.ProvTaxYear.CompanyID), provTaxYear.CompanyID);
                        x.StringFieldValue(nameof(Entities.ProvTaxYear.Description), provTaxYear.Description);
                        x.DateFieldValue(nameof(Entities.ProvTaxYear.StartDate), provTaxYear.StartDate, ConvertType.Date);
                        x.DateFieldValue(nameof(Entities.ProvTaxYear.EndDate), provTaxYear.EndDate, ConvertType.Date);
                    });
                    
                    var lastEndDate = pty.StartDate.AddDays(-1);
                    var index = 0;
                    // Periods are numbered 1, 2, 3 in the order of the list, so the caller's order
                    // decides each Ordinal.
                    foreach (var provTaxPeriod in provTaxPeriods)
                    {
                        var pp = db.TrackProvTaxPeriod(provTaxPeriod.ID);
                        var newProvisionalTaxPeriod = pp.CreatedByUserID == 0;
                        if (newProvisionalTaxPeriod)
                        {
                            pp = db.ProvTaxPeriod.Create();
                        }
                        LogLogic.LogChange(db.TransactionID, pp.ProvTaxPeriodID, lockInfo.UserID, pp, x =>
                        {
                            x.IntFieldValue(nameof(Entities.ProvTaxPeriod.ProvTaxYearID), pty.ProvTaxYearID);
                            x.IntFieldValue(nameof(Entities.ProvTaxPeriod.Ordinal), ++index);
                            x.DateFieldValue(nameof(Entities.ProvTaxPeriod.EndDate), provTaxPeriod.EndDate, ConvertType.Date);
                        });
                        lastEndDate = pp.DisplayDate;
                        
                        // Only new periods get a provisional header and a workbook. Existing
                        // periods keep theirs.
                        if (newProvisionalTaxPeriod)
                        {
                            // Provisional calculation headers have a CalculationState of NotStarted and are therefore not shown in the UI
                            var provHeader = CreateHelper.CreateProvHeader(db, pp.ProvTaxPeriodID, calcState.CalculationStateID, default, 1, default, 0, lockInfo);
                            await db.WorkbookCache.CreateNewWorkbookForPeriod("PH", provHeader.ProvHeaderID, lockInfo.UserID);
                        }
                    }
                    // All years, periods and headers are saved together in one call at the end.
                    await db.SaveChangesAsync();
                }
                finally
                {
                    // Only once-off locks are removed here; any other lock stays with the caller.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                log.TraceLeave(traceName, traceLevel, traceStart, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(traceName, traceLevel, traceStart, Stopwatch.GetTimestamp(), null, null);
        }
#endif
    }
}
