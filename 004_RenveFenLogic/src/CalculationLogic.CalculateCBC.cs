using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region cbc
        static Tracer.Serilog.Adapters.LoggerAdapter traceLog = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(Logic.CalculationLogic));

        /// <summary>
        /// calculate cbc. 
        /// nb: precies as calculate ctl, but there are several differences:
        ///     1) not from template
        ///     2) only accept parameters from ctc.profitbeforetax/cbc?/ctc.income tax accrued, ctc.income tax paid 
        /// </summary>
        public static async Task CalculateCBC(IRenveFenDbContext db, int cbcID, LockInfo lockInfo)
        {
            const string traceMethod = "CalculateCBC(IRenveFenDbContext, Int32, LockInfo)";
            long traceStart = Stopwatch.GetTimestamp();
            traceLog.TraceEnter(traceMethod, new[] { Tuple.Create("traceLevel", "1") },
                new[] { "db", "cbcID", "lockInfo" }, new object[] { db, cbcID, lockInfo });
            try
            {
                // The CBC row is loaded as tracked, so property changes made through the change
                // log apply to the same entity.
                var cbc = DatabaseSelector.TrackCBC(db, cbcID);

                // Figures are recomputed only when the CBC row is not open for editing; editable
                // rows are left exactly as stored.
                if (!cbc.AllowEdit)
                {
                    decimal profitBeforeTax;
                    decimal incomeTaxAccrued;
                    decimal incomeTaxPaid;

                    int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                    // The current-tax header for the CBC's tax period supplies the company and
                    // header ids used by the lookups below.
                    CalcHeader calculationHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, cbc.TaxPeriodID);

                    List<CompanyJournal> companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, calculationHeader.CompanyId);
                    List<TaxJournalItem> taxJournalItems = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, cbc.TaxPeriodID);
                    List<CTCItem> ctcItems = DatabaseSelector.SelectCTCItems(db, calculationHeader.Id);
                    List<CalculationGroup> calculationGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calculationHeader.Id);

                    //profit before tax
                    if (cbc.ProfitBeforeTaxLineMode == "C")
                    {
                        // Profit before tax is the group-level total of the CTC_A calculation
                        // group in the current-tax results for this period's header.
                        CalculationGroup calculationGroup = EnumerableFilter.FilterByCode(calculationGroups, "CTC_A");
                        CTCItem cTCItem = EnumerableFilter.FilterGroupLevelTotalItem(ctcItems, calculationGroup.CalculationGroupID);
                        profitBeforeTax = cTCItem.CalculationValue;
                    }
                    else
                    {
                        profitBeforeTax = cbc.ProfitBeforeTax;
                    }


                    //income tax accrued
                    if (cbc.IncomeTaxAccruedLineMode == "C")
                    {
                        // Income tax accrued is taken the same way, from the group-level total of
                        // the CTC_K group.
                        CalculationGroup calculationGroup = EnumerableFilter.FilterByCode(calculationGroups, "CTC_K");
                        CTCItem cTCItem = EnumerableFilter.FilterGroupLevelTotalItem(ctcItems, calculationGroup.CalculationGroupID);
                        incomeTaxAccrued = cTCItem.CalculationValue;
                    }
                    else
                    {
                        incomeTaxAccrued = cbc.IncomeTaxAccrued;
                    }

                    //income tax paid
                    if (cbc.IncomeTaxPaidLineMode == "C")
                    {
                        List<TaxJournalItem> jn_10 = EnumerableFilter.FilterByCompanyJournals(taxJournalItems, EnumerableFilter.FilterByType(companyJournals, "JN_10"));
                        List<TaxJournalItem> jn_13 = EnumerableFilter.FilterByCompanyJournals(taxJournalItems, EnumerableFilter.FilterByType(companyJournals, "JN_13"));

                        // Income tax paid is the year-to-date debit total of JN_10 items plus that
                        // of JN_13 items, e.g. 1,000 + 250 = 1,250. An empty journal list sums to
                        // 0, so a missing journal type adds nothing.
                        incomeTaxPaid = jn_10.Sum(itlr => itlr.YearToDateDRValue);
                        incomeTaxPaid += jn_13.Sum(itlp => itlp.YearToDateDRValue);
                    }
                    else
                    {
                        incomeTaxPaid = cbc.IncomeTaxPaid;
                    }

                    // A change entry is written only when cbcItemChange reports a difference, so
                    // an unchanged recalculation leaves no log entry.
                    if (cbcItemChange(cbc, profitBeforeTax, incomeTaxPaid, incomeTaxAccrued))
                    {
                        // The change is recorded against the current transaction and the locking
                        // user, so each edit can be traced to who made it.
                        LogLogic.LogChange<CBC>(db.TransactionID, cbc.CBCID, lockInfo.UserID, cbc, ctl =>
                        {
                            ctl.ProfitBeforeTax = profitBeforeTax;
                            ctl.IncomeTaxAccrued = incomeTaxAccrued;
                            ctl.IncomeTaxPaid = incomeTaxPaid;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the exception is traced before it is rethrown with throw, which keeps
                // the original stack trace.
                traceLog.TraceLeave(traceMethod, new[] { Tuple.Create("traceLevel", "1") }, traceStart, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { ex });
                throw;
            }
            // The normal leave trace is reached only when no exception was thrown.
            traceLog.TraceLeave(traceMethod, new[] { Tuple.Create("traceLevel", "1") }, traceStart, Stopwatch.GetTimestamp(),
                null, null);
        }
        #endregion cbc

        #region ctc
#if OTHER_VERSION // CalculateCTC: the copy built is CalculationLogic.ReviewCommentsAndCalculateCTC.cs (this one only wraps CalculateSpecialCTC of CalculationLogic.TotalsAndFakeIncomeCategory.cs, written for another model)
        public static async Task<bool> CalculateCTC(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            const string traceMethod = "CalculateCTC(IRenveFenDbContext, Int32, LockInfo)";
            long traceStart = Stopwatch.GetTimestamp();
            traceLog.TraceEnter(traceMethod, new[] { Tuple.Create("traceLevel", "1") },
                new[] { "db", "calcHeaderID", "lockInfo" }, new object[] { db, calcHeaderID, lockInfo });
            bool result;
            try
            {
                // All of the current-tax work is done by CalculateSpecialCTC; this method only
                // adds enter and leave tracing around it.
                result = await CalculateSpecialCTC(db, calcHeaderID, lockInfo);
            }
            catch (Exception ex)
            {
                traceLog.TraceLeave(traceMethod, new[] { Tuple.Create("traceLevel", "1") }, traceStart, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { ex });
                throw;
            }
            // The result is traced under a null name because it is the return value, not a
            // parameter.
            traceLog.TraceLeave(traceMethod, new[] { Tuple.Create("traceLevel", "1") }, traceStart, Stopwatch.GetTimestamp(),
                new string[] { null }, new object[] { result });

            return await Task.FromResult(result);
        }
#endif
        #endregion ctc
    }
}
