using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
        [SuppressMessage("SonarLint", "CodeDuplication", Justification = "The core logic is cohesive and cannot be reasonably extracted for reuse.")]
        public static partial class FetchHelper
        {
                private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(FetchHelper));

                [SuppressMessage("SonarLint", "CodeDuplication", Justification = "The core logic is cohesive and cannot be reasonably extracted for reuse.")]
                public static async Task<CalcHeader> SelectCalcHeaderLastByTaxYear(this IRenveFenDbContext db, int taxYearId)
                {
                        // Enter traces the arguments and Return traces the result at the same
                        // level.
                        using (Logger.Enter(nameof(SelectCalcHeaderLastByTaxYear), TraceLevel.High, db, taxYearId))
                        {
                                // Takes the last tax period of the year and returns the
                                // calculation header for that period.
                                var taxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, taxYearId);
                                var results = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);

                                return Logger.Return(nameof(SelectCalcHeaderLastByTaxYear), results);
                        }
                }

                [SuppressMessage("SonarLint", "CodeDuplication", Justification = "The core logic is cohesive and cannot be reasonably extracted for reuse.")]
                public static async Task<CalcHeader> SelectCalcHeaderPreviousByCalculation(this IRenveFenDbContext db, int calcHeaderId)
                {
                        using (Logger.Enter(nameof(SelectCalcHeaderPreviousByCalculation), TraceLevel.High, db, calcHeaderId))
                        {
                                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderId);
                                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
                                // Looks up the period before the calculation's own period, then
                                // returns the header for that earlier period.
                                var taxPeriodPrevious = SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);

                                var results = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodPrevious.TaxPeriodID);

                                return Logger.Return(nameof(SelectCalcHeaderPreviousByCalculation), results);
                        }
                }

#if OTHER_VERSION // other version of SelectCompaniesAccessibleByGroupDateRangeAndUser; the copy built is the extension method in FetchHelper.AccessibleCompanies.cs
                public static async Task<List<Company>> SelectCompaniesAccessibleByGroupDateRangeAndUser(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, int userID)
                {
                        using (Logger.Enter(nameof(SelectCompaniesAccessibleByGroupDateRangeAndUser), TraceLevel.High, db, groupID, startDate, endDate, userID))
                        {
                                var companies = await SelectCompaniesAccessibleByGroupAndUser(db, groupID, userID);
                                var rc = new List<Company>();

                                foreach (var company in companies)
                                {
                                        // One tax period query per accessible company; the company
                                        // is kept if any period falls in the range. The full
                                        // DateTime values are passed, time of day included.
                                        if ((await SelectTaxPeriodsForGroupByCompanyAndDateRange(db, company.CompanyID, startDate, endDate)).Count > 0)
                                        {
                                                rc.Add(company);
                                        }
                                }
                                // Orders the filtered companies in the group's own order.
                                var res = _SortGroupCompanies(db, groupID, rc);

                                return Logger.Return(nameof(SelectCompaniesAccessibleByGroupDateRangeAndUser), res);
                        }
                }
#endif

#if NOT_YET_COMPILING // SelectCompaniesAccessibleByGroupDateRangeAndUserFast: its SQL reads a TaxPeriods table with CompanyID/PeriodStarts/PeriodEnds and TaxPeriod.CompanyID, which exist nowhere (tbl_TaxPeriod hangs off TaxYear); nothing calls it
                /// <summary>
                /// Takes userID before the dates, unlike
                /// SelectCompaniesAccessibleByGroupDateRangeAndUser, so positional callers must not
                /// swap the two methods. Does the same filtering with a single SQL query instead of
                /// one query per company.
                /// </summary>
                public static async Task<List<Company>> SelectCompaniesAccessibleByGroupDateRangeAndUserFast(IRenveFenDbContext db, int groupID, int userID, DateTime startDate, DateTime endDate)
                {
                        using (Logger.Enter(nameof(SelectCompaniesAccessibleByGroupDateRangeAndUserFast), TraceLevel.High, db, groupID, startDate, endDate, userID))
                        {
                                var rc = new List<Company>();
                                var rcCmp = await SelectCompaniesAccessibleByGroupAndUser(db, groupID, userID);
                                var strList = new List<string>();

                                foreach (var cmp in rcCmp)
                                {
                                        // A tax period matches when it overlaps the range: it
                                        // starts on or before the range end (@p1) and ends on or
                                        // after the range start (@p0). For example, a range of
                                        // 1–31 March matches a period running 1 January to 31
                                        // March.
                                        var set = $"(t.CompanyID = {cmp.CompanyID} AND t.PeriodStarts <= @p1 AND t.PeriodEnds >= @p0)";
                                        
                                        // Each company contributes one OR clause, so an accessible
                                        // company listed twice still adds a single clause.
                                        if (!strList.Contains(set))
                                        {
                                                strList.Add(set);
                                        }
                                }

                                // The query is skipped when no company is accessible, because an
                                // empty WHERE would not be valid SQL. Only the date parts of the
                                // bounds are passed as @p0 and @p1, so the time of day is dropped.
                                var companies = strList.Count <= 0 ? new List<TaxPeriod>() : db.TaxPeriods.SqlQuery($"SELECT DISTINCT t.* FROM TaxPeriods t WHERE {string.Join(" OR ", strList)}", startDate.Date, endDate.Date).ToList<TaxPeriod>();

                                // Each returned tax period row maps back to its company in the
                                // accessible list.
                                foreach (var item in companies)
                                {
                                        var foo = from c in rcCmp
                                                  where c.CompanyID == item.CompanyID
                                                  select c;
                                        var company = foo.FirstOrDefault();

                                        if (company != null && !rc.Contains(company))
                                        {
                                                rc.Add(company);
                                        }
                                }

                                // Orders the result in the group's order, as the per-company
                                // version does.
                                var res = _SortGroupCompanies(db, groupID, rc);

                                return Logger.Return(nameof(SelectCompaniesAccessibleByGroupDateRangeAndUserFast), res);
                        }
                }
#endif
        }
}
