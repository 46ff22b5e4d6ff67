/*
 * Finds the company's most recent tax period and gathers what was calculated and commented for it.
 * The chosen period gives the header. A non-zero header id decides whether CTC items, groups and
 * items are loaded. Review comments are loaded by period in every case, and all results come back
 * as one tuple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region Public
        public static async Task<(TaxPeriod, CalcHeader, int, List<CTCItem>, List<CalculationGroup>, List<CalculationItem>, List<CalcReviewComment>, List<CalcReviewCommentItem>)> LoadPreviousCalculationDataAsync(IRenveFenDbContext dbContext, List<TaxPeriod> companyTaxPeriods, List<CalculationGroup> allCalcGroups, List<CalculationItem> allCalcItems) // PartnerEDINumber exists nowhere; typed as its only caller (CalculationLogic.CreateCalculations.cs:60) passes them
        {
            // When companyTaxPeriods is empty, these new objects are what gets returned, so
            // callers receive objects rather than nulls.
            var previousTaxPeriod = new TaxPeriod();
            var previousCalcHeader = new CalcHeader();
            if (companyTaxPeriods.Count > 0)
            {
                // The period with the latest EndDate is taken. OrderByDescending is stable, so on
                // equal EndDates the period earlier in companyTaxPeriods wins.
                previousTaxPeriod = companyTaxPeriods.OrderByDescending(tp => tp.EndDate).First();
                previousCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(dbContext, previousTaxPeriod.TaxPeriodID);
            }
            var previousCalcHeaderId = previousCalcHeader.Id;

            var ctcItems = new List<CTCItem>();
            var calculationGroups = new List<CalculationGroup>();
            var calculationItems = new List<CalculationItem>();
            // A zero header id means there is no previous calculation. The three lists are then
            // returned empty, not null.
            if (previousCalcHeaderId != 0)
            {
                ctcItems = DatabaseSelector.SelectCTCItems(dbContext, previousCalcHeaderId);
                // Only the groups are sorted, by ascending Sequence.
                calculationGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(dbContext, previousCalcHeaderId).OrderBy(cg => cg.Sequence).ToList();
                calculationItems = FetchHelper.SelectCalculationItemsCTCByHeader(dbContext, previousCalcHeaderId);
            }

            // These loads run even without a header. Closed comments are filtered out in memory
            // after the select.
            var calculationReviewComments = DatabaseSelector.SelectCalcReviewComments(dbContext, previousTaxPeriod.TaxPeriodID).Where(rc => !rc.IsClosed).ToList();
            var commentItems = FetchHelper.SelectCalcReviewCommentItemsByTaxPeriod(dbContext, previousTaxPeriod.TaxPeriodID);

            return (previousTaxPeriod, previousCalcHeader, previousCalcHeaderId, ctcItems, calculationGroups, calculationItems, calculationReviewComments, commentItems);
        }

        #endregion Public
    }
}
