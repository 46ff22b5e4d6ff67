using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using System.Data.Entity;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using MoreLinq;
using System.Diagnostics;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using Group = RenveFen.Framework.Model.Entities.Group;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(FetchHelper));

        private static Tuple<string, string>[] TraceConfiguration()
        {
            return new[] { Tuple.Create("traceLevel", "1") };
        }

        /// <summary>
        /// Select all DISBSItems that are used to generate the DISBS journal.
        /// </summary>
        /// <param name="splitDeferredTaxMappings">
        /// Whether to remove the 'Deferred tax (liability) / asset' DISBSItem of group DISBS_D
        /// and return the DDT_B and DDT_C items instead.
        /// </param>
        public static async Task<Tuple<List<DISBSItem>, List<DDTItem>>> SelectDISBSGLRItemsToMap(this IRenveFenDbContext db, int calcHeaderID, bool splitDeferredTaxMappings)
        {
            const string methodSignature = "SelectDISBSGLRItemsToMap(IRenveFenDbContext, Int32, Boolean)";
            var startTimestamp = Stopwatch.GetTimestamp();
            Log.TraceEnter(methodSignature, TraceConfiguration(),
                new[] { "db", "calcHeaderID", "splitDeferredTaxMappings" },
                new object[] { db, calcHeaderID, splitDeferredTaxMappings });

            Tuple<List<DISBSItem>, List<DDTItem>> result;
            try
            {
                // FindAsync returns null for an unknown ID, so the dereferences that follow throw
                // and the failure is logged and rethrown.
                var calcHeader = await db.CalcHeader.FindAsync(calcHeaderID);
                var company = await db.Company.FindAsync(calcHeader.CompanyId);
                var thisTaxPeriod = await db.TaxPeriod.FindAsync(calcHeader.TaxPeriodId);
                var disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, calcHeader.CompanyId, thisTaxPeriod.TaxPeriodID);

                var enabledDate = await SelectReferenceCodeByTypeAndCode(db, "System Defaults", "Royalties Valid From");
                // With no "Royalties Valid From" reference code the date stays at MaxValue, so no
                // calculation date can reach it and royalty groups stay excluded.
                var royaltiesEnabledDate = DateTime.MaxValue;
                if (enabledDate != null)
                {
                    // DateTime.Parse uses the current culture and throws on an unparsable value,
                    // which is logged and rethrown below.
                    royaltiesEnabledDate = DateTime.Parse(enabledDate.Value);
                }

                // Royalty groups need at least one income category of this calculation with
                // IsRefined set; a null IsRefined on every category counts as not refined, even
                // when the values are false.
                var isRefined =
                    SelectIncomeCategoriesByCalculation(db, calcHeaderID).Any(cic => cic.IsRefined.HasValue);
                // The royalty condition is evaluated once here and captured into the query below,
                // so DISBS_G and DISBS_H are either all included or all skipped.
                var royaltiesValid =
                    (company.UseRoyalty == true && calcHeader.DateCreated >= royaltiesEnabledDate) && isRefined;

                // Single throws unless exactly one view of this header is flagged UseForJournals;
                // zero or several flagged views fail the whole selection.
                var disbsView = db.DISBSView.Single(x => x.DISBSHeaderID == disbs.DISBSHeaderID && x.UseForJournals);
                var disbsItems = db.DISBSItem.
                    Include(x => x.CalculationGroup).
                    Include(x => x.CalculationItem).
                    Where(x => x.DISBSViewID == disbsView.DISBSViewID &&
                        (
                            new Collection<string>{ "DISBS_A", "DISBS_B", "DISBS_C", "DISBS_D", "DISBS_OtherComprehensiveIncome_CurrentTax", "DISBS_OtherComprehensiveIncome_DeferredTax", "DISBS_Equity_CurrentTax", "DISBS_Equity_DeferredTax" }.Contains(x.CalculationGroup.GroupCode)
                            || ((x.CalculationGroup.GroupCode == "DISBS_G" || x.CalculationGroup.GroupCode == "DISBS_H") && royaltiesValid)
                        )).Distinct().OrderBy(x => x.CalculationGroup.Sequence).ThenBy(x => x.CalculationItem.Sequence).ToList();

                // Equity and other comprehensive income lines with a zero current-year value carry
                // nothing to journal; lines in the other groups are kept even at zero.
                disbsItems.RemoveAll(x => (x.CalculationGroup.GroupCode.Contains("Equity") ||
                                          x.CalculationGroup.GroupCode.Contains("OtherComprehensiveIncome")) &&
                                          x.CurrentYearValue == 0);
                // The combined deferred-tax line is dropped only when split mappings are
                // requested, because its amount is then taken from the DDT_B and DDT_C items
                // instead, and keeping both would count it twice.
                if (splitDeferredTaxMappings)
                {
                    disbsItems.RemoveAll(
                        x => x.CalculationGroup.GroupCode == "DISBS_D" &&
                        x.CalculationItem.DisplayText == "Deferred tax (liability) / asset");
                }

                var firmCurrency = SelectLC(db, calcHeader.CompanyId, thisTaxPeriod.EndDate);
                var reportingCurrency = SelectFC(db, calcHeader.CompanyId, thisTaxPeriod.EndDate);
                // When the local and foreign currency for the period end are the same, the DISBS_B
                // item at sequence 4 is removed.
                if (firmCurrency.CurrencyID == reportingCurrency.CurrencyID)
                {
                    disbsItems.RemoveAll(
                        q => q.CalculationGroup.GroupCode == "DISBS_B" &&
                        q.CalculationItem.Sequence == 4);
                }

                // Without split mappings the second list is returned empty, never null.
                var ddtItems = new List<DDTItem>();
                if (splitDeferredTaxMappings)
                {
                    // The DDT items are filtered by tax period only, not by company or
                    // calculation, and only from views flagged UseForJournals.
                    ddtItems = db.DDTItem.
                    Include(x => x.CalculationGroup).
                    Include(x => x.CalculationItem).
                    Where(x =>
                        (x.CalculationGroup.GroupCode == "DDT_B" || x.CalculationGroup.GroupCode == "DDT_C")
                     && x.DDTView.DDTHeader.TaxPeriodID == thisTaxPeriod.TaxPeriodID
                     && x.DDTView.UseForJournals).
                    ToList();
                }

                result =
                    new Tuple
                    <
                        List<DISBSItem>,
                        List<DDTItem>
                    >
                    (disbsItems, ddtItems);
            }
            catch (Exception ex)
            {
                // The exception is traced on the way out and then rethrown unchanged with its
                // original stack.
                Log.TraceLeave(methodSignature, TraceConfiguration(), startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { ex });
                throw;
            }

            Log.TraceLeave(methodSignature, TraceConfiguration(), startTimestamp, Stopwatch.GetTimestamp(),
                new string[] { null }, new object[] { result });
            return result;
        }

#if NOT_YET_COMPILING // SelectWhereUserHasApprovedCompanyLoginForCompany: 'Group' has no 'CompanyLogins' (no company-login entity exists in this model) nor 'IsActive'; nothing calls it
        /// <summary>
        /// Selects all active groups in which the user has at least one active company login.
        /// </summary>
        public static async Task<List<Group>> SelectWhereUserHasApprovedCompanyLoginForCompany(IRenveFenDbContext db, int userID)
        {
            const string methodSignature = "SelectWhereUserHasApprovedCompanyLoginForCompany(IRenveFenDbContext, Int32)";
            var startTimestamp = Stopwatch.GetTimestamp();
            Log.TraceEnter(methodSignature, TraceConfiguration(),
                new[] { "db", "userID" },
                new object[] { db, userID });

            List<Group> result;
            try
            {
                // The login filter runs inside the database query, and a group counts only when
                // both the group and at least one of that user's logins are active; a null
                // IsActive counts as inactive.
                result = await db.Group
                    .Where(x => x.IsActive == true &&
                        x.CompanyLogins.Where(y => y.UserID == userID && y.IsActive == true).Count() > 0).ToListAsync();
            }
            catch (Exception ex)
            {
                Log.TraceLeave(methodSignature, TraceConfiguration(), startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { ex });
                throw;
            }

            Log.TraceLeave(methodSignature, TraceConfiguration(), startTimestamp, Stopwatch.GetTimestamp(),
                new string[] { null }, new object[] { result });
            return result;
        }
#endif
    }
}
