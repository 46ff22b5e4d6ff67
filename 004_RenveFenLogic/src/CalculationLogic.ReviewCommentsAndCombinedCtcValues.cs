using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using Z.EntityFramework.Plus;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Helpers;
using static RenveFen.Logic.Helpers.AssessableLossLimitationCalculator;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
#if OTHER_VERSION // the copy built is CalculationLogic.GetAllReviewCommentXML.cs; this one is written for another program version (ReviewCommentReportLogic, TaxYearSettingsLogic, DesignatedEntityAssessableLossLimitationHelper, db.CalculationReviewComment(Item)s, UserManagementLogic declared nowhere)
        [Trace]
        public static async Task<string> GetAllReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, string[] roles)
        {
            var commentsData = await ReviewCommentReportLogic.GetAllReviewCommentData(db, taxPeriodID, roles);
            var data = ReviewCommentReportLogic.GetAllReviewCommentXML(commentsData);
            return data;
        }
#endif

        /// <summary>
        /// Decides whether review comments are allowed for the given roles at a workflow state.
        /// Each state is looked up by name in allStates, so allStates must contain every state
        /// named here.
        /// </summary>
        [Trace(TraceLevel.TraceVerbose)]
        internal static bool AreReviewCommentsAllowed(string[] roles, int calculationStateID, List<CalculationState> allStates, int reviewCommentCount)
        {
            // Preparer roles may see comments only in the New or NeedsAdjustments states, and only
            // when at least one comment already exists.
            if (roles.Contains(Constants.PreparerCaptureOnlyRole) && ((calculationStateID == allStates.FilterByName(Constants.NewCalculationState).CalculationStateID) || (calculationStateID == allStates.FilterByName(Constants.NeedsAdjustmentsCalculationState).CalculationStateID)) && reviewCommentCount > 0)
            {
                return true;
            }

            if (roles.Contains(Constants.PreparerRole) && ((calculationStateID == allStates.FilterByName(Constants.NewCalculationState).CalculationStateID) || (calculationStateID == allStates.FilterByName(Constants.NeedsAdjustmentsCalculationState).CalculationStateID)) && reviewCommentCount > 0)
            {
                return true;
            }

            // Reviewers may comment with no existing comments, in New, NeedsAdjustments or
            // ReviewRequested.
            if (roles.Contains(Constants.ReviewerRole) && ((calculationStateID == allStates.FilterByName(Constants.NewCalculationState).CalculationStateID) || (calculationStateID == allStates.FilterByName(Constants.NeedsAdjustmentsCalculationState).CalculationStateID) || (calculationStateID == allStates.FilterByName(Constants.ReviewRequestedCalculationState).CalculationStateID)))
            {
                return true;
            }

            // Approvers cover every reviewer state plus Reviewed and ApprovalRequested.
            if (roles.Contains(Constants.ApproverRole) && ((calculationStateID == allStates.FilterByName(Constants.NewCalculationState).CalculationStateID) || (calculationStateID == allStates.FilterByName(Constants.NeedsAdjustmentsCalculationState).CalculationStateID) ||
                (calculationStateID == allStates.FilterByName(Constants.ReviewRequestedCalculationState).CalculationStateID) || (calculationStateID == allStates.FilterByName(Constants.ReviewedCalculationState).CalculationStateID) || (calculationStateID == allStates.FilterByName(Constants.ApprovalRequestedCalculationState).CalculationStateID)))
            {
                return true;
            }

            // External reviewers may comment only once the calculation is Approved.
            if (roles.Contains(Constants.ExternalReviewerRole) && (calculationStateID == allStates.FilterByName(Constants.ApprovedCalculationState).CalculationStateID))
            {
                return true;
            }

            // Roles are checked independently, so a user holding several roles gets the widest
            // access any one of them grants.
            return false;
        }

#if NOT_YET_COMPILING // written for another program version: ReviewCommentReportLogic, TaxYearSettingsLogic, DesignatedEntityAssessableLossLimitationHelper, db.CalculationReviewComment(Item)s, UserManagementLogic declared nowhere; AddReviewComment(db, int, string, int, long?, int?, string, LockInfo): the copy built is CalculationLogic.AddReviewCommentAndGroupSplit.cs; SetReviewCommentState: the copy built is CalculationLogic.RecalculatePeriod.cs; UpdateReviewComment: the copy built is CalculationLogic.UpdateComments.cs; DeleteLastReviewComment: the copy built is CalculationLogic.DeleteLastReviewComment.cs
        [Trace]
        public static async Task AddReviewComment(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, long? calculationItemID, int? calcHeaderId, string comment, LockInfo lockInfo)
        {
            var user = UserManagementLogic.GetLogonUserName();
            var infoItem = new CalculationReviewCommentItem
            {
                CalcHeaderId = calcHeaderId,
                CalculationItemID = calculationItemID,
                CreatedBy = user,
                ModifiedBy = user,
                Created = DateTime.Now,
                Modified = DateTime.Now,
                Comment = comment,
                IsActive = true
            };
            // The comment item is saved before the change is logged, so the log call sees the
            // stored row.
            db.CalculationReviewCommentItems.Add(infoItem);
            await db.SaveChangesAsync();

            await CalculationLogic.LogCalculationReportChangeToReviewComment(db, taxPeriodID, calculationType, calculationGroupID, calculationItemID, calcHeaderId, lockInfo);
        }

        [Trace]
        public static async Task UpdateReviewComment(IRenveFenDbContext db, long calcReviewCommentItemID, string comment, LockInfo lockInfo)
        {
            // Single throws when no comment item has this id.
            var commentItem = db.CalculationReviewCommentItems.Single(x => x.CalcReviewCommentItemID == calcReviewCommentItemID);
            commentItem.Comment = comment;
            commentItem.Modified = DateTime.Now;
            commentItem.ModifiedBy = UserManagementLogic.GetLogonUserName();
            // Unlike add and state changes, an edit does not log a calculation report change.
            await db.SaveChangesAsync();
        }

        [Trace]
        public static async Task SetReviewCommentState(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, long? calculationItemID, int? calcHeaderId, bool state, LockInfo lockInfo)
        {
            // The header filter runs in the database and the item match runs in memory.
            // SingleOrDefault throws if more than one row matches, and returns null if none does,
            // in which case setting IsActive throws.
            var info = db.CalculationReviewComments.Where(c => c.CalcHeaderId == calcHeaderId).ToList().SingleOrDefault(x => x.CalculationItemID == calculationItemID);
            info.IsActive = state;
            await db.SaveChangesAsync();

            await CalculationLogic.LogCalculationReportChangeToReviewComment(db, taxPeriodID, calculationType, calculationGroupID, calculationItemID, calcHeaderId, lockInfo);
        }

        [Trace]
        public static async Task DeleteLastReviewComment(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, long? calculationItemID, int? calcHeaderId, LockInfo lockInfo)
        {
            // When both ids are null, nothing is deleted.
            if (calcHeaderId != null)
            {
                // The highest CalcReviewCommentItemID is taken as the most recent comment.
                // Delete() from Z.EntityFramework.Plus runs straight against the database, so
                // SaveChangesAsync below does not enclose it.
                db.CalculationReviewCommentItems.Where(x => x.CalcHeaderId == calcHeaderId).OrderByDescending(x => x.CalcReviewCommentItemID).Take(1).Delete();
            }
            else if (calculationItemID != null)
            {
                db.CalculationReviewCommentItems.Where(x => x.CalcHeaderId == calcHeaderId && x.CalculationItemID == calculationItemID).OrderByDescending(x => x.CalcReviewCommentItemID).Take(1).Delete();
            }
            await db.SaveChangesAsync();
        }

        [Trace]
        public static async Task RecalculateDesignatedEntity(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            // Uses an empty progress callback, so callers needing no process id can recalculate.
            await CalculationLogic.RecalculateDesignatedEntity(db, taxPeriodId, lockInfo, (processId) => { });
        }

        [Trace]
        public static async Task RecalculateTaxYearDesignatedEntity(IRenveFenDbContext db, int taxYearId, LockInfo lockInfo)
        {
            await CalculationLogic.RecalculateTaxYearDesignatedEntity(db, taxYearId, lockInfo, (processId) => { });
        }

        [Trace]
        public static async Task<AssessableLossLimitationCompanyData> GetCTCDesignatedEntityAssessableLossLimitationDataStandalone(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            var data = await CalculationLogic.GetCTCDesignatedEntityAssessableLossLimitationDataStandaloneWithSourceData(db, taxPeriodId, lockInfo);
            return data.Item2;
        }

        [Trace]
        public static async Task<Tuple<CTCDesignatedEntityData, AssessableLossLimitationCompanyData>> GetCTCDesignatedEntityAssessableLossLimitationDataStandaloneWithSourceData(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            var licenceInformationInfo = await TaxYearSettingsLogic.GetOrInitializeLicenceInformationInfo(db);
            var assessableLossTypesCacheInfo = await AssessableLossLimitationTypesLogic.GetOrInitializeAssessableLossLimitationTypesCacheInfo(db);
            var calendarPeriodBoundsInfo = TaxPeriodLogic.GetCalendarPeriodInfoBounds(db, taxPeriodId);

            // Both tasks start before either is awaited, so the two loads overlap; they share the
            // same db context.
            var calculationDataTask = DesignatedEntityAssessableLossLimitationHelper.GetCalculationAndAssessableLossData(db, taxPeriodId, assessableLossTypesCacheInfo, calendarPeriodBoundsInfo, lockInfo);
            var reportAdjustmentDataTask = GetDesignatedEntityAssessableLossLimitationReportAdjustmentData(db, taxPeriodId, assessableLossTypesCacheInfo, calendarPeriodBoundsInfo);

            var calculationData = await calculationDataTask;
            var reportAdjustmentData = await reportAdjustmentDataTask;
            try
            {
                // Merges calculation values with report adjustments before working out loss
                // utilisation. Item1 holds the per-category loss data and Item2 the designated
                // entity data.
                var data = DesignatedEntityAssessableLossLimitationHelper.CombineCalcAndAssessableLossData(calculationData, reportAdjustmentData);
                var compleBalanceAndAdjustmentData = DesignatedEntityAssessableLossLimitationHelper.GetLossUtilisationData(data);


                var ctcDeDataData = TransformCTCDesignatedEntityData(compleBalanceAndAdjustmentData.Item2);
                // The target header ids come from the transformed entity data, while source values
                // are read from the calculation item caches.
                var assessableLossLimitationData = GetCTCDesignatedEntityAssessableLossLimitationData(ctcDeDataData.DesignatedEntityHeaderId, ctcDeDataData.RrtcHeaderId, compleBalanceAndAdjustmentData.Item1, calculationData.CtcCalcItemCache, calculationData.RtcCalcItemCache);

                return Tuple.Create(ctcDeDataData, assessableLossLimitationData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one limitation input per income category, then runs the shared calculator over
        /// them.
        /// </summary>
        public static AssessableLossLimitationCompanyData GetCTCDesignatedEntityAssessableLossLimitationData(int targetHeaderId, int targetRtcHeaderId, IEnumerable<DesignatedEntityCalcAssessableLossIncomeCategoryData> assessableLossIncomeCategoryData, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache, ICalcItemCache<ICalcItemWithIncomeCategory> rtcItemCache)
        {
            var incomeCategoryDataList = new List<AssessableLossLimitationIncomeCategoryData>();
            foreach (var incomeCategoryData in assessableLossIncomeCategoryData)
            {
                // Net income is the sum of the CTC_F, CTC_G and CTC_H items on the source header
                // for the source category.
                var netIncomeValue =
                    incomeCategoryData.GetValue(calcItemCache.Find(incomeCategoryData.SourceHeaderId, "CTC_F", null, incomeCategoryData.SourceIncomeCategoryId))
                    + incomeCategoryData.GetValue(calcItemCache.Find(incomeCategoryData.SourceHeaderId, "CTC_G", null, incomeCategoryData.SourceIncomeCategoryId))
                    + incomeCategoryData.GetValue(calcItemCache.Find(incomeCategoryData.SourceHeaderId, "CTC_H", null, incomeCategoryData.SourceIncomeCategoryId));

                // Royalty adjustment is negated, so a royalty amount of 500 lowers net income by
                // 500. This applies only to categories with royalties; the Find must then return
                // an item, or reading CalculationValue throws.
                var royaltyAdjustmentValue = incomeCategoryData.HasRoyalties
                    ? -rtcItemCache.Find(targetRtcHeaderId, "RTC_J", "Add company royalty adjustment", incomeCategoryData.TargetIncomeCategoryId).CalculationValue
                    : decimal.Zero;

                var netIncomeCarriedIntoTaxableIncome = netIncomeValue + royaltyAdjustmentValue;

                // Loss brought forward adds the source header's CTC_I value to the target header's
                // CTC_I value. For example, 300 + 200 gives 400 + 100 = ... rather, 300 from the
                // source and 200 from the target give 500.
                var lossBroughtForwardOrigianlValue = incomeCategoryData.GetValue(calcItemCache.Find(incomeCategoryData.SourceHeaderId, "CTC_I", "Assessable loss brought forward", incomeCategoryData.SourceIncomeCategoryId));
                var lossBroughtForwardAdditionalValue = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_I", "Assessable loss brought forward", incomeCategoryData.TargetIncomeCategoryId));
                var lossBroughtForward = lossBroughtForwardOrigianlValue + lossBroughtForwardAdditionalValue;
                AssessableLossLimitationIncomeCategoryData incomeData;
                // A positive MineNo marks a mining category. Zero or a negative value falls back
                // to the "General" category.
                if (incomeCategoryData.MineNo > 0)
                {
                    incomeData = new AssessableLossLimitationMiningIncomeCategoryData(incomeCategoryData.TargetIncomeCategoryId, incomeCategoryData.ColumnDisplayName, incomeCategoryData.MineNo, netIncomeCarriedIntoTaxableIncome, lossBroughtForward);
                }
                else
                {
                    incomeData = new AssessableLossLimitationIncomeCategoryData(incomeCategoryData.TargetIncomeCategoryId, incomeCategoryData.ColumnDisplayName, "General", netIncomeCarriedIntoTaxableIncome, lossBroughtForward);
                }

                incomeCategoryDataList.Add(incomeData);
            }

            // Limitation parameters: 80 percent and 1,000,000. Brought-forward loss uses the CTC
            // entry A approach.
            var assessableLossLimitationData = AssessableLossLimitationCalculator.Calculate(incomeCategoryDataList, 80M, 1000000M, null, AssessableLossBroughtForwardInputMethod.ABLEntryAPerCTCApproach);
            return assessableLossLimitationData;
        }

        /// <summary>
        /// Same pipeline as the standalone method, but awaited in sequence, and without the
        /// limitation calculation.
        /// </summary>
        [Trace(TraceLevel.TraceWarning)]
        public static async Task<CTCDesignatedEntityData> GetCTCDesignatedEntityData(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            var licenceInformationInfo = await TaxYearSettingsLogic.GetOrInitializeLicenceInformationInfo(db);
            var assessableLossTypesCacheInfo = await AssessableLossLimitationTypesLogic.GetOrInitializeAssessableLossLimitationTypesCacheInfo(db);
            var calendarPeriodBoundsInfo = TaxPeriodLogic.GetCalendarPeriodInfoBounds(db, taxPeriodId);

            var calculationData = await DesignatedEntityAssessableLossLimitationHelper.GetCalculationAndAssessableLossData(db, taxPeriodId, assessableLossTypesCacheInfo, calendarPeriodBoundsInfo, lockInfo);
            var reportAdjustmentData = (await GetDesignatedEntityAssessableLossLimitationReportAdjustmentData(db, taxPeriodId, assessableLossTypesCacheInfo, calendarPeriodBoundsInfo));


            var data = DesignatedEntityAssessableLossLimitationHelper.CombineCalcAndAssessableLossData(calculationData, reportAdjustmentData);
            var compleBalanceAndAdjustmentData = DesignatedEntityAssessableLossLimitationHelper.GetLossUtilisationData(data);

            var ctcDeDataData = TransformCTCDesignatedEntityData(compleBalanceAndAdjustmentData.Item2);

            return ctcDeDataData;
        }
#endif

        /// <summary>
        /// The sequence number is matched as text, so it uses the same lookup as the display-text
        /// overload.
        /// </summary>
        public static decimal? GetValueFromCombinedCtcData(SortedDictionary<string, List<DataRow>> ctcData, string groupCode, int itemSequence, int sourceIncomeCategoryId)
        {
            return GetValueFromCombinedCtcDataCore(ctcData, groupCode, itemSequence.ToString(), sourceIncomeCategoryId);
        }

        public static decimal? GetValueFromCombinedCtcData(SortedDictionary<string, List<DataRow>> ctcData, string groupCode, string displayText, int sourceIncomeCategoryId)
        {
            return GetValueFromCombinedCtcDataCore(ctcData, groupCode, displayText, sourceIncomeCategoryId);
        }
    }
}
