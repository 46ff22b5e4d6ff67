using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
#if OTHER_VERSION // the same field is built from RTLLogic.UpdateMappedItemValuePassthrough.cs
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RTLLogic));
#endif
        /// <summary>
        /// Returns true when the period's return-to-provision total differs from the current tax
        /// calculation total.
        /// </summary>
        public static async Task<bool> IsPYAMismatch(IRenveFenDbContext db, int taxPeriodID)
        {
            const string methodName = "IsPYAMismatch(IRenveFenDbContext, Int32)";
            var startTimestamp = Stopwatch.GetTimestamp();
            var parameterNames = new string[] { "db", "taxPeriodID" };
            var parameterValues = new object[] { db, taxPeriodID };
            logger.TraceEnter(methodName
    , new[] { Tuple.Create("traceLevel", "2") }
    , parameterNames
    , parameterValues);
            // Single-slot buffers shared by every exit path that records the outcome in
            // TraceLeave; each path fills them just before tracing.
            var stackTrace = new string [1];
            var arguments = new object [1];
            object @__r;
            try
            {
            bool isMismatch = false;

            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);

            // Companies without royalty handling always return false, before any provision data is
            // read.
            if (!company.UseRoyalty)
            {
                @__r = isMismatch;
                stackTrace[0] = null;
                arguments[0] = @__r;
                logger.TraceLeave(methodName
    , new[] { Tuple.Create("traceLevel", "2") }
    , startTimestamp
    , Stopwatch.GetTimestamp()
    , stackTrace
    , arguments);
                return isMismatch;
            }

            // Royalty validity is judged by the calculation header's creation date, not by the
            // current date.
            if (!await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated))
            {
                @__r = isMismatch;
                stackTrace[0] = null;
                arguments[0] = @__r;
                logger.TraceLeave(methodName
    , new[] { Tuple.Create("traceLevel", "2") }
    , startTimestamp
    , Stopwatch.GetTimestamp()
    , stackTrace
    , arguments);
                return isMismatch;
            }

            var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id);
            // The comparison runs only once at least one income category has IsRefined set;
            // otherwise nothing is compared and the result stays false.
            if (!incomeCategories.Any(cic => cic.IsRefined != null))
            {
                @__r = isMismatch;
                stackTrace[0] = null;
                arguments[0] = @__r;
                logger.TraceLeave(methodName
    , new[] { Tuple.Create("traceLevel", "2") }
    , startTimestamp
    , Stopwatch.GetTimestamp()
    , stackTrace
    , arguments);
                return isMismatch;
            }

            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            var rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);

            // A header with CreatedByUserID of 0 is treated as never recorded, so it reports a
            // mismatch without comparing any totals.
            if (rtlHeader.CreatedByUserID == 0)
            {
                @__r = true;
                stackTrace[0] = null;
                arguments[0] = @__r;
                logger.TraceLeave(methodName
    , new[] { Tuple.Create("traceLevel", "2") }
    , startTimestamp
    , Stopwatch.GetTimestamp()
    , stackTrace
    , arguments);
                return true;
            }

            var rtlItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);
            var calcGroupsRTL = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtlHeader.RTLHeaderID);
            var calcItemsRTL = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeader.RTLHeaderID);

            // The return-to-provision side takes the "RTL_C" group and its item with the lowest
            // Sequence, while the calculation side takes the "CTC_T" group and its item with
            // sequence 3.
            var calcGroupRTL = EnumerableFilter.FilterByCode(calcGroupsRTL, "RTL_C");
            var calcItemRTL = EnumerableFilter.FilterByGroup(calcItemsRTL, calcGroupRTL.CalculationGroupID)
                .OrderBy(ci => ci.Sequence)
                .FirstOrDefault();
            var totalRTL = Math.Round(EnumerableFilter.FilterRTLItemTotal(rtlItems, calcGroupRTL.CalculationGroupID, calcItemRTL.CalculationItemID), decimalPlaces);

            var ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeader.Id);
            var calcGroupsCTC = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeader.Id);
            var calcItemsCTC = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeader.Id);

            var calcGroupCTC = EnumerableFilter.FilterByCode(calcGroupsCTC, "CTC_T");
            var calcItemCTC = EnumerableFilter.FilterBySequence(EnumerableFilter.FilterByGroup(calcItemsCTC, calcGroupCTC.CalculationGroupID), 3);
            var totalCTC = Math.Round(EnumerableFilter.FilterItemLevelTotal(ctcItems, calcGroupCTC.CalculationGroupID, calcItemCTC.CalculationItemID), decimalPlaces);

            // Both totals are rounded to the same configured decimal places first, so with 2
            // places 100.004 and 100.001 both become 100.00 and count as equal.
            isMismatch = (totalCTC != totalRTL);
            @__r = isMismatch;
            stackTrace[0] = null;
            arguments[0] = @__r;
            logger.TraceLeave(methodName
    , new[] { Tuple.Create("traceLevel", "2") }
    , startTimestamp
    , Stopwatch.GetTimestamp()
    , stackTrace
    , arguments);
            return isMismatch;
        }
            catch (Exception ex)
            {
            // The exception is traced in place of a return value and then rethrown unchanged, so
            // callers still see the original failure.
            stackTrace[0] = "$exception";
            arguments[0] = ex;
            logger.TraceLeave(methodName
    , new[] { Tuple.Create("traceLevel", "2") }
    , startTimestamp
    , Stopwatch.GetTimestamp()
    , stackTrace
    , arguments);
                throw;
            }
        }
    }
}
