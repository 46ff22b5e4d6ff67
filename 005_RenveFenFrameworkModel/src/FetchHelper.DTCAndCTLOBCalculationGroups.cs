/*
 * Extension methods on the database context that read calculation groups tied to a tax return
 * year, a tax year's opening balances, or an opening-balance header. Each joins CalculationGroup
 * to an item or balance table on CalculationGroupID, filters by the given ID, and reads without
 * change tracking.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        public static List<CalculationGroup> SelectCalculationGroupsDTCByTaxReturn(this IRenveFenDbContext db, Int32 trYearID)
        {
            // The join yields a group once per matching item, so a group with several items
            // repeats until Distinct removes the copies.
            var query = from cg in db.CalculationGroup.AsNoTracking()
                        join trdti in db.TRDTCItem.AsNoTracking() on cg.CalculationGroupID equals trdti.CalculationGroupID
                        where trdti.TRYearID == trYearID
                        select cg;

            // Duplicates are removed before sorting, and the list is ordered by Sequence
            // ascending.
            return query.Distinct().OrderBy(cg => cg.Sequence).ToList();
        }

        public static List<CalculationGroup> SelectCalculationGroupsDTCOBByTaxYear(this IRenveFenDbContext db, Int32 taxYearID)
        {
            var query = from cg in db.CalculationGroup.AsNoTracking()
                        join dtob in db.DTCOpeningBalance.AsNoTracking() on cg.CalculationGroupID equals dtob.CalculationGroupID
                        where dtob.TaxYearID == taxYearID
                        select cg;

            return query.Distinct().OrderBy(cg => cg.Sequence).ToList();
        }

        public static List<CalculationGroup> SelectCalculationGroupsCTLOBByCTLOBHeader(this IRenveFenDbContext db, Int32 itlobHeaderID)
        {
            var query = from cg in db.CalculationGroup.AsNoTracking()
                        join itli in db.CTLOBItem.AsNoTracking() on cg.CalculationGroupID equals itli.CalculationGroupID
                        where itli.CTLOBHeaderID == itlobHeaderID
                        select cg;
            
            // An ID with no matching items yields an empty list, not null.
            return query.Distinct().OrderBy(cg => cg.Sequence).ToList();
        }

        public static CalculationGroup SelectCalculationGroupCTLCByCTLOBHeader(this IRenveFenDbContext db, Int32 itlobHeaderID)
        {
            // Only groups coded CTLOB_C count, and the lowest Sequence wins. When none match, a
            // new blank CalculationGroup is returned instead of null, so callers must inspect its
            // fields rather than test for null.
            var query = (from cg in db.CalculationGroup.AsNoTracking()
                        join itli in db.CTLOBItem.AsNoTracking() on cg.CalculationGroupID equals itli.CalculationGroupID
                        where itli.CTLOBHeaderID == itlobHeaderID && cg.GroupCode == "CTLOB_C"
                        orderby cg.Sequence
                        select cg).FirstOrDefault() ?? new CalculationGroup();

            return query;
        }
    }
}
