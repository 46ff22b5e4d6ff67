using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;
using System.Diagnostics;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
#if OTHER_VERSION // the log field built is the one in CalculationLogic.DeleteLastReviewComment.cs
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalculationLogic));
#endif

        #region async requests returning on error

        /// <summary>
        /// Returns CalculationApptovalDto containing a list of control names for each unmapped view under the current company / tax period.
        /// Will return an empty list if there are no mappings under the current company / tax period.
        /// 
        /// We then check that unmapped items existed in the previous TaxPeriod, 
        /// as there would've been no point in creating a correspondence if there were no items to map in the first place.
        /// </summary>
        public async static Task<CalculationApprovalDto> GetUnmappedViews(IRenveFenDbContext db, int taxPeriodId, bool mismatch)
        {
            var startTime = Stopwatch.GetTimestamp();
            var methodInfo = "GetUnmappedViews(IRenveFenDbContext, Int32, Boolean)";
            var traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };

            log.TraceEnter(methodInfo, traceConfig, new string[] { "db", "taxPeriodId", "mismatch" }, new object[] { db, taxPeriodId, mismatch });

            try
            {
                // IsMismatch only echoes the caller's argument. ControlNames starts empty, so an
                // empty list comes back when no views exist or none have gaps.
                CalculationApprovalDto result = new CalculationApprovalDto();
                result.IsMismatch = mismatch;
                result.ControlNames = new List<string>();

                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
                TaxPeriod currentTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
                TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, currentTaxPeriod.TaxYearID);
                // When the previous tax year has no last period, an empty TaxPeriod stands in so
                // the later lookups still get a period ID rather than a null reference.
                TaxPeriod previousTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID) ?? new TaxPeriod();
                var thisDisbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, calcHeader.CompanyId, taxPeriodId);

                List<DISBSView> views = db.DISBSView
                    .Include(x => x.DISBSItem)
                    .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                    .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                    .Include(x => x.DISBSMapping)
                    .Where(x => x.DISBSHeaderID == thisDisbs.DISBSHeaderID).ToList();

                foreach (var view in views)
                {
                    bool currentMismatch = false;
                    bool previousMismatch = false;

                    var mappings = db.DISBSMapping.Where(x => x.DISBSViewID == view.DISBSViewID).ToList();

                    // A view with no mappings adds its name to ControlNames when either period
                    // has items to map; the flag is set and the loop moves on to the next view.
                    if (mappings.Count == 0)
                    {
                        List<CTCItem> thisCtdisbsItemsToMap = FetchHelper.FetchCTDISBSItemsToMap(db, thisDisbs.TaxPeriodID);
                        List<CTCItem> previousCtdisbsItemsToMap = FetchHelper.FetchCTDISBSItemsToMap(db, previousTaxPeriod.TaxPeriodID);
                        if (thisCtdisbsItemsToMap.Count != 0 || previousCtdisbsItemsToMap.Count != 0)
                        {
                            result.ControlNames.Add(view.Name);
                            result.IsDISBSmappingRequired = true;
                            continue;
                        }
                        else
                        {
                            // Setting false here can overwrite a true left by an earlier view that
                            // had mappings with gaps, and the loop then moves on to the next view.
                            result.IsDISBSmappingRequired = false;
                            continue;
                        }
                    }

                    // Only reached when the view has at least one mapping. Each mapping removes at
                    // most one matching item, so two items with the same CTCItemID need two
                    // mappings; any item left over marks a current-period gap.
                    List<CTCItem> thisCtdisbsItems = FetchHelper.FetchCTDISBSItemsToMap(db, thisDisbs.TaxPeriodID);
                    foreach (var mapping in mappings)
                    {
                        // find its CTCItem in the CTDISBSItems list and remove it
                        foreach (var i in thisCtdisbsItems)
                        {
                            if (mapping.CTCItemID == i.CTCItemID)
                            {
                                // Removing from the list being enumerated is only valid because
                                // the break leaves the inner foreach straight away; without it the
                                // enumerator would throw on its next step.
                                thisCtdisbsItems.Remove(i);
                                break;
                            }
                        }
                    }
                    if (thisCtdisbsItems.Count > 0)
                        currentMismatch = true;

                    // Mappings are matched here by PreviousCTCItemID, not CTCItemID, so each
                    // mapping covers one current item and one previous item. With no previous
                    // period, the items are fetched for the TaxPeriodID of an empty TaxPeriod.
                    List<CTCItem> previousCtdisbsItems = FetchHelper.FetchCTDISBSItemsToMap(db, previousTaxPeriod.TaxPeriodID);
                    foreach (var mapping in mappings)
                    {
                        // find its CTCItem in the CTDISBSItems list and remove it
                        foreach (var i in previousCtdisbsItems)
                        {
                            if (mapping.PreviousCTCItemID == i.CTCItemID)
                            {
                                previousCtdisbsItems.Remove(i);
                                break;
                            }
                        }
                    }
                    if (previousCtdisbsItems.Count > 0)
                        previousMismatch = true;

                    if (currentMismatch || previousMismatch)
                    {
                        result.ControlNames.Add(view.Name);
                        result.IsDISBSmappingRequired = true;
                    }
                }

                log.TraceLeave(methodInfo, traceConfig, startTime, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }
            catch (Exception ex)
            {
                log.TraceLeave(methodInfo, traceConfig, startTime, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
                // The exception is traced together with the elapsed time and then rethrown
                // unchanged, so callers still see the original failure.
                throw;
            }
        }

        #endregion async requests
    }
}
