/*
 * Extension queries over the RenveFen database context that look up calculation headers, review
 * comment items and calculation groups. The provisional-header lookup returns the approved
 * calculation with the latest end date inside the provisional's tax year, up to its display date;
 * its companion wraps that result and returns an empty CalcHeader instead of null. The end-date
 * lookup takes any calculation state and also falls back to an empty header.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Attributes;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        [TraceLevel("1")]
        public static CalcHeader SelectClosestPreviousApprovedCalcHeaderByProvHeader(this IRenveFenDbContext db, int provHeaderId, int? forCompanyId = null)
        {
            // Single throws when no provisional header has this ID. The Include loads the tax
            // period and year read below.
            ProvHeader provHeader = db.ProvHeader.Include(x => x.ProvTaxPeriod.ProvTaxYear).Single(x => x.ProvHeaderID == provHeaderId);
            // Without a company, the company the provisional's tax year belongs to.
            int companyId = forCompanyId ?? provHeader.ProvTaxPeriod.ProvTaxYear.CompanyID;

            // The window excludes a period ending exactly on the tax year start but includes one
            // ending on the display date. The latest end date wins, and null comes back when
            // nothing matches.
            return db
                .CalcHeader
                .Where(x => x.CalculationState.StateName == "Approved"
                    && x.CompanyId == companyId
                    && x.TaxPeriod.EndDate > provHeader.ProvTaxPeriod.ProvTaxYear.StartDate
                    && x.TaxPeriod.EndDate <= provHeader.ProvTaxPeriod.DisplayDate
                    )
                .OrderByDescending(x => x.TaxPeriod.EndDate)
                .FirstOrDefault();
        }

        [TraceLevel("1")]
        public static CalcHeader SelectCalcHeaderEarliestPreviousApprovedByProvHeader(this IRenveFenDbContext db, int provHeaderId)
        {
            // The approved calculation is looked up for the company the provisional belongs to.
            // Like SelectCalcHeaderForCompanyEarliestPreviousByEndDate, an empty CalcHeader comes
            // back when none matches.
            return SelectClosestPreviousApprovedCalcHeaderByProvHeader(db, provHeaderId) ?? new CalcHeader();
        }

        [TraceLevel("1")]
        public static CalcHeader SelectCalcHeaderForCompanyEarliestPreviousByEndDate(this IRenveFenDbContext db, int companyId, DateTime endDate)
        {
            // No state filter applies, so unapproved calculations count too. With no tracking, the
            // returned header is detached from the context.
            return (db.CalcHeader.AsNoTracking().Join(db.TaxPeriod.AsNoTracking(),
                    tch => tch.TaxPeriodId,
                    tp => tp.TaxPeriodID,
                    (tch, tp) => new { tch, tp })
                    .Where(X => X.tch.CompanyId == companyId && X.tp.EndDate <= endDate)
                    .OrderByDescending(X => X.tp.EndDate)
                    .Select(X => X.tch)).FirstOrDefault() ?? new CalcHeader();
        }

        [TraceLevel("1")]
        public static List<CalcReviewCommentItem> SelectCalcReviewCommentItemsByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            // Sorting by comment ID and then Sequence keeps each comment's items together and in
            // order.
            return db.CalcReviewCommentItem.Where(crci => crci.CalcReviewComment.TaxPeriodId == taxPeriodID)
                .OrderBy(crci => crci.CalcReviewCommentId).ThenBy(crci => crci.Sequence).ToList();
        }

        [TraceLevel("1")]
        public static List<CalculationGroup> SelectCalculationGroupsByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Only groups flagged ForTemplate whose template belongs to the company are kept.
            // Distinct removes repeated groups before they are sorted by template and then
            // Sequence.
            return db.CalculationGroup.AsNoTracking().Join(db.CalculationTemplate.AsNoTracking(),cg=> cg.CalculationTemplateID,ct=>ct.CalculationTemplateID,
                (cg, ct) => new { cg, ct }).Where(x => x.cg.ForTemplate && x.ct.CompanyID == companyID)
                .Select(x => x.cg).Distinct().OrderBy(cg => cg.CalculationTemplateID).ThenBy(cg => cg.Sequence).ToList();
        }
    }
}
