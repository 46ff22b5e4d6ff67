/*
 * Runs the designated-entity RTC royalty adjustment for one provision header. It first checks that
 * the header belongs to a group, that the header's company uses royalty and that the group names a
 * designated entity. It then builds a list of royalty adjustment inputs: one per subsidiary income
 * category, followed by one designated-entity entry for each of those categories. This list is
 * passed to the shared calculation once per estimation type. Entry and exit are traced with
 * elapsed ticks, and exceptions are traced and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MoreLinq.Extensions;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;
using System.Data.Entity;


namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task CalculateProvRtcDesignatedEntity(IRenveFenDbContext db, int provHeaderId, LockInfo lockInfo)
        {
            const string fun_name = "CalculateProvRtcDesignatedEntity(IRenveFenDbContext, Int32, LockInfo)";

            var log = LogManagerAdapter.GetLogger(typeof(CalculationLogic));
            // Taken before the enter trace; both leave paths use it to report elapsed time.
            var startTicks = Stopwatch.GetTimestamp();

            log.TraceEnter(fun_name, new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") }, null, null);

            try
            {
                // The Include loads the period, year and company chain so the UseRoyalty check
                // below needs no extra load. Single throws if the header id matches no row or more
                // than one.
                var provHeader = db.ProvHeader
                    .Include(x => x.ProvTaxPeriod.ProvTaxYear.Company)
                    .Single(x => x.ProvHeaderID == provHeaderId);
                // A null or zero GroupID, or a company without royalty, ends the method with no
                // work beyond the exit trace.
                if (provHeader.GroupID != null && provHeader.GroupID != 0 && provHeader.ProvTaxPeriod.ProvTaxYear.Company.UseRoyalty)
                {
                    var groupCompanies = FetchHelper.SelectCompaniesByProvHeaderAndGroup(db, provHeaderId, provHeader.GroupID!.Value);
                    var designatedEntity = db.Group.Single(x => x.GroupID == provHeader.GroupID!.Value).DesignatedEntityCompanyID;

                    if (designatedEntity != null)
                    {
                        var companyIncomeCategoryCache = new CompanyIncomeCategoryCache(db);
                        // Distinct company and category pairs are pulled into memory with the
                        // first ToList so the cache lookup runs client-side. Categories whose
                        // cached Item2 is null are dropped.
                        var subsidiariesCompanyIncomeCategories = db.ProvCTCItem
                            .Where(x => x.ProvHeaderID == provHeaderId)
                            .Select(x => x.CompanyIncomeCategory)
                            .Where(x => x != null && x.MineTypeID != MineTypeEnum.Additional)
                            .Select(x => new { x.CompanyID, x.CompanyIncomeCategoryID })
                            .Distinct()
                            .ToList()
                            .Select(x => companyIncomeCategoryCache.Get(x.CompanyID, x.CompanyIncomeCategoryID).Item2)
                            .ToList()
                            .Where(x => x != null)
                            .ToList();

                        var subsidiariesRoyaltyAdjustmentCalcData = subsidiariesCompanyIncomeCategories
                            .Select(x => new RoyaltyAdjustmentCalcData
                            {
                                CompanyId = x.CompanyID,
                                CompanyIncomeCategoryId = x.CompanyIncomeCategoryID
                            })
                            .ToList();

                        // Each entry carries the designated company with category id 0, one per
                        // subsidiary category, so three subsidiary categories give three identical
                        // designated entries.
                        var designatedEntityRoyaltyAdjustmentCalcData = subsidiariesCompanyIncomeCategories
                            .Select(x => new RoyaltyAdjustmentCalcData
                            {
                                CompanyId = designatedEntity.Value,
                                CompanyIncomeCategoryId = 0
                            })
                            .ToList();

                        // This aliases the subsidiary list rather than copying it, so AddRange
                        // grows that same list. For example, 3 categories give 6 entries, with the
                        // subsidiaries first.
                        var rtcRoyaltyDataList = subsidiariesRoyaltyAdjustmentCalcData;
                        rtcRoyaltyDataList.AddRange(designatedEntityRoyaltyAdjustmentCalcData);

                        // Foreach ProvEstimationType apply the Royalty Adjustment
                        var provEstimationTypes = FetchHelper.SelectProvEstimationTypesForProvHeader(db, provHeaderId);
                        foreach (var provEstimationType in provEstimationTypes)
                        {
                            // Calls are awaited one at a time on the same context. Each call gets
                            // a new CalcItemCache scoped to its estimation type, so items stay
                            // separate per type. The lambdas read an existing item or create one,
                            // keyed by header and input.Item1.
                            await DoDesignatedEntityRtcCalc(
                                db,
                                provHeaderId,
                                rtcRoyaltyDataList,
                                (input) => input.Item2.Get(provHeaderId, input.Item1),
                                (input) => input.Item2.GetOrCreate(provHeaderId, input.Item1),
                                () => Task.CompletedTask,
                                () => CalcDesignatedEntityRTC(db, provHeaderId),
                                new CalcItemCache<ProvRTCItem>(db, provEstimationType.ProvEstimationTypeID)
                            );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Records the exception with timing. The bare throw then rethrows it with its
                // original stack trace.
                log.TraceLeave(fun_name, new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { e });
                throw;
            }
            
            // Reached only when no exception occurred, including the early-exit cases.
            log.TraceLeave(fun_name, new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
