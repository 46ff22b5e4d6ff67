/*
 * Sets up a new tax period's calculation and deletes calculation documents and comments.
 * CreateTaxPeriodAndHeaderAsync creates the tax period and its CTC calculation header, reporting
 * progress along the way. CreateRtlCalculation then either starts or continues the royalty tax
 * liability data for that period. It fills the caller's group and item mapping dictionaries and
 * its comment rollforward helper. The two delete methods take the lock first, release a once-off
 * lock whether or not the delete succeeded, and then rethrow any failure.
 */
using RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using System.Data.Common;
using System.Web;
using RenveFen.Utilities.Comments;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using Enum = System.Enum;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Logic.Global;
using RenveFen.Utilities.WaitOperations;
using System.Data.Entity;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Changes calcGroupMapping, calcItemMapping and commentItemRollforwardHelper in place, so
        /// the caller sees every mapping added here. The returned result holds an empty item list
        /// and false when the company does not use royalty or when the RTL is started fresh.
        /// </summary>
        public static async Task<CreateRTLCalculationResult> CreateRtlCalculation(IRenveFenDbContext db,
            int taxYearIdValue, Company company, int companyId, TaxPeriod newTaxPeriod,
            List<CalculationTemplate> companyCalculationTemplates,
            List<CalculationGroup> companyCalculationGroups,
            List<CalculationItem> companyCalculationItems,
            Dictionary<int, int> calcGroupMapping, Dictionary<long, long?> calcItemMapping, int previousCalculationId,
            TaxPeriod previousTaxPeriod, CommentItemRollforwardHelper commentItemRollforwardHelper, LockInfo lockInfo)
        {
            var rtlItems = new List<RTLItem>();
            var outstandingIssues = false;
            // Companies without royalty skip all RTL work and leave both mapping dictionaries
            // untouched.
            if (company.UseRoyalty)
            {
                var rtlHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, companyId);
                // Starts a fresh RTL when there is no previous calculation (id 0) or when the
                // company's opening-balance header has a CreatedByUserID of 0; otherwise it
                // carries on from the previous tax period's RTL.
                if (previousCalculationId == 0 || rtlHeader.CreatedByUserID == 0)
                {
                    // The fresh path creates the RTL for the new tax period before the template's
                    // groups and items are read.
                    await CreateRTL(db, newTaxPeriod.TaxPeriodID, lockInfo);

                    // The template is looked up by its exact name, and its groups and items are
                    // then narrowed by that template's id.
                    var royaltyTemplate =
                        companyCalculationTemplates.FilterItem("Royalty Tax Liability");
                    var royaltyCalculationGroups =
                        companyCalculationGroups.FilterByTemplate(royaltyTemplate.CalculationTemplateID);
                    var royaltyCalculationItems =
                        companyCalculationItems.FilterCalculationItemsByTemplate(royaltyTemplate.CalculationTemplateID,
                            royaltyCalculationGroups);

                    // Maps each royalty group and item to its own id. The indexer overwrites an
                    // existing key instead of throwing, so ids already in the dictionaries are
                    // allowed.
                    foreach (var royaltyCalculationGroup in royaltyCalculationGroups)
                    {
                        calcGroupMapping[royaltyCalculationGroup.CalculationGroupID] =
                            royaltyCalculationGroup.CalculationGroupID;
                    }

                    foreach (var royaltyCalculationItem in royaltyCalculationItems)
                    {
                        calcItemMapping[royaltyCalculationItem.CalculationItemID] =
                            royaltyCalculationItem.CalculationItemID;
                    }
                }
                else
                {
                    //if there is a previous calculation
                    //Continue Royalty Tax Liability
                    var previousRtlHeader =
                        DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, previousTaxPeriod.TaxPeriodID);
                    // ContinueRTL links the new tax period to the previous period's RTL header,
                    // which is the header returned for previousTaxPeriod.
                    var tuple = await ContinueRTL(db, newTaxPeriod.TaxPeriodID, previousRtlHeader.RTLHeaderID, lockInfo);

                    // Registers each key of the returned dictionary with its paired value as an
                    // "RTL" bridge mapping, so comments can be rolled forward between the old and
                    // new RTL rows.
                    foreach (var rtlMapping in tuple.Item2.Keys)
                    {
                        commentItemRollforwardHelper.AddBridgeMapping("RTL", rtlMapping, tuple.Item2[rtlMapping]);
                    }
                    // A continued RTL is always reported as having outstanding issues, and its
                    // items are read from the previous header rather than from the new one.
                    outstandingIssues = true;
                    rtlItems = DatabaseSelector.SelectRTLItems(db, previousRtlHeader.RTLHeaderID);
                    var royaltyCalculationGroups =
                        companyCalculationGroups.FilterCalculationGroupsRTLByRTLItems(rtlItems);
                    var royaltyCalculationItems =
                        companyCalculationItems.FilterCalculationItemsRTLByRTLItems(rtlItems);

                    foreach (var royaltyCalculationGroup in royaltyCalculationGroups)
                    {
                        calcGroupMapping[royaltyCalculationGroup.CalculationGroupID] =
                            royaltyCalculationGroup.CalculationGroupID;
                    }

                    foreach (var royaltyCalculationItem in royaltyCalculationItems)
                    {
                        calcItemMapping[royaltyCalculationItem.CalculationItemID] =
                            royaltyCalculationItem.CalculationItemID;
                    }
                }
            }

            // rtlItems holds the previous period's items only on the continue path.
            var result = new CreateRTLCalculationResult(rtlItems, outstandingIssues);
            return result;
        }

        /// <summary>
        /// Each of the two progress updates adds 10. For example, progress 20 is reported as 20 and
        /// then 30, and 40 is returned so the caller can carry on from there.
        /// </summary>
        public static async
            Task<(TaxPeriod newTaxPeriod, CalcHeader newCalcHeader, int progress)>
            CreateTaxPeriodAndHeaderAsync(
                IRenveFenDbContext dbContext,
                int taxYearIdValue,
                RenveFen.Data.TaxPeriod requestedTaxPeriod,
                LockInfo lockInfoValue,
                int companyIdValue,
                int previousCalcId,
                WaitOperationUpdateChannel updateChannel,
                MeasuredWaitOperationTask updateTask,
                int progress)
        {
            // The update is sent before progress is increased, so each message shows the value at
            // the start of its step.
            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Processing: Creating Tax Period", progress));
            progress += 10;

            var newTaxPeriod = CreateHelper.CreateTaxPeriod(
                dbContext,
                taxYearIdValue,
                requestedTaxPeriod.Description,
                requestedTaxPeriod.StartDate,
                requestedTaxPeriod.EndDate,
                requestedTaxPeriod.TaxRate,
                lockInfoValue,
                true);

            await updateChannel.SendUpdateAsync(updateTask.UpdateTask(
                "Processing: Creating Tax Calculations - CTC",
                progress));
            progress += 10;

            var calculationType = DatabaseSelector.SelectCalculationTypeByCode(dbContext, "CTC");
            
            var calculationState = DatabaseSelector.SelectCalculationStateByName(dbContext, "New");

            // The header gets the "CTC" calculation type and the "New" state. Its boolean flag is
            // true whenever a previous calculation id other than 0 was given.
            var newCalcHeader = CreateHelper.CreateCalcHeader(
                dbContext,
                calculationType.CalculationTypeID,
                companyIdValue,
                newTaxPeriod.TaxPeriodID,
                calculationState.CalculationStateID,
                previousCalcId != 0,
                lockInfoValue,
                true);

            return (newTaxPeriod, newCalcHeader, progress);
        }

        #region other
        #region Comment

        /// <summary>
        /// If the lock cannot be taken, GetLockOrFail ends the method before anything is removed or
        /// logged.
        /// </summary>
        public static async Task DeleteDocument(IRenveFenDbContext db, long calcDocumentID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Any failure in the remove, log or save is held here so the once-off lock below is
            // still released.
            Exception loggingException = null;
            try
            {
                var document = DatabaseSelector.TrackCalcDocument(db, calcDocumentID);
                db.CalcDocument.Remove(document);

                LogLogic.LogDelete(db.TransactionID, document, lockInfo.UserID);

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                loggingException = ex;
            }

            // Only a once-off lock is removed here; other locks stay with the caller.
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (loggingException != null)
            {
                // Rethrows the held exception and keeps its original stack trace, after the lock
                // cleanup has run.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(loggingException).Throw();
            }
        }

        /// <summary>
        /// Uses the same order as DeleteDocument: take the lock, then remove, log and save the
        /// comment, release a once-off lock, and finally rethrow any held failure.
        /// </summary>
        public static async Task DeleteGeneralComment(IRenveFenDbContext db, long commentID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            Exception loggingException = null;
            try
            {
                var comment = DatabaseSelector.TrackCalcComment(db, commentID);
                db.CalcComment.Remove(comment);

                LogLogic.LogDelete(db.TransactionID, comment, lockInfo.UserID);

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                loggingException = ex;
            }

            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (loggingException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(loggingException).Throw();
            }
        }
        #endregion Comment
        #endregion Other
    }
}
