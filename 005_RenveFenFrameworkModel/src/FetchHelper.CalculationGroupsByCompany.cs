/*
 * Reads calculation groups for a company or for a calculation header as extension methods on the
 * database context. Company filters reach the group through a join to its calculation template,
 * whose CompanyID decides ownership. The header lookup goes through CTC items instead. Each query
 * runs inside a trace scope, removes duplicate rows, sorts them and materializes a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;















using System.Data.SqlClient;
using System.Data.Entity;
using MoreLinq;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        public static List<CalculationGroup> SelectCalculationGroupsWithNoForTemplateByCompany(this IRenveFenDbContext db,
            int companyID)
        {
            // The using block disposes the trace scope whether the method returns or throws, so
            // leaving the method is always traced.
            using (FetchHelperTracer.TraceEnterLeave("SelectCalculationGroupsWithNoForTemplateByCompany(IRenveFenDbContext, Int32)", new Tuple<string, string>("traceLevel", "1"),
                       new string[2] { "db", "companyID" }, db, companyID))
            {
                var MapGroup =
                    from cg in db.CalculationGroup.AsNoTracking()
                    join ct in db.CalculationTemplate.AsNoTracking() on cg.CalculationTemplateID equals ct.CalculationTemplateID
                    where cg.ForTemplate == false && ct.CompanyID == companyID
                    select cg;
                // Distinct comes before ordering because LINQ to Entities does not keep order
                // through Distinct. Sorting by template and then sequence keeps each template's
                // groups together, so (3,2),(1,5),(3,1) becomes (1,5),(3,1),(3,2).
                return MapGroup.Distinct().OrderBy(x => x.CalculationTemplateID).ThenBy(x => x.Sequence).ToList();
            }
        }

        public static List<CalculationGroup> SelectCalculationGroupsByCompanyLinq(this IRenveFenDbContext db,
            int companyID)
        {
            using (FetchHelperTracer.TraceEnterLeave("SelectCalculationGroupsByCompanyLinq(IRenveFenDbContext, Int32)", new Tuple<string, string>("traceLevel", "1"),
                       new string[2] { "db", "companyID" }, db, companyID))
            {
                // Unlike the other queries here, this one has no AsNoTracking, so the returned
                // groups stay attached to the context and its change tracking.
                var MapGroup =
                    from cg in db.CalculationGroup
                    join ct in db.CalculationTemplate on cg.CalculationTemplateID equals ct.CalculationTemplateID
                    where cg.ForTemplate == true && ct.CompanyID == companyID && !cg.GroupCode.Contains("CFC")
                    select cg;
                return MapGroup.Distinct().OrderBy(x => x.CalculationTemplateID).ThenBy(x => x.Sequence).ToList();
            }

        }

        public static List<CalculationGroup> SelectAllCalculationGroupsByCompany(this IRenveFenDbContext db,
            int companyID)
        {
            using (FetchHelperTracer.TraceEnterLeave("SelectAllCalculationGroupsByCompany(IRenveFenDbContext, Int32)", new Tuple<string, string>("traceLevel", "1"),
                       new string[2] { "db", "companyID" }, db, companyID))
            {
                // Applies no ForTemplate filter, so it returns what the two methods above return
                // together, plus any flagged groups whose code contains "CFC".
                var MapGroup =
                    from cg in db.CalculationGroup.AsNoTracking()
                    join ct in db.CalculationTemplate.AsNoTracking() on cg.CalculationTemplateID equals ct.CalculationTemplateID
                    where ct.CompanyID == companyID
                    select cg;
                return MapGroup.Distinct().OrderBy(x => x.CalculationTemplateID).ThenBy(x => x.Sequence).ToList();
            }

        }

        public static List<CalculationGroup> SelectCalculationGroupsCTCByHeader(this IRenveFenDbContext db, int calcHeaderID)
        {
            using (FetchHelperTracer.TraceEnterLeave(
                       "SelectCalculationGroupsCTCByHeader(IRenveFenDbContext, Int32)", new Tuple<string, string>("traceLevel", "1"),
                       new string[2] { "db", "calcHeaderID" }, db, calcHeaderID))
            {
                // A group linked to several CTC items of the header comes back once per item until
                // Distinct collapses the duplicates.
                var MapGroup =
                    from cg in db.CalculationGroup.AsNoTracking()
                    join v in db.CTCItem
                        on cg.CalculationGroupID equals v.CalculationGroupID
                    where v.CalcHeader.Id == calcHeaderID
                    select cg;
                return MapGroup.Distinct().OrderBy(x => x.Sequence).ToList();
            }
        }

    }
}
