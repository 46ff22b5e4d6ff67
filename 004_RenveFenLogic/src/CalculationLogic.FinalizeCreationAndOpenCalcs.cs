/*
 * Finishes setting up a newly created tax period calculation, and reports on calculations that are
 * open or in a working session. FinalizeCreateCalculationsAsync copies the previous period's
 * user-created merged reports and their classifiers into the new period. It then rolls comments
 * forward, refreshes mappings and runs the calculation steps in a fixed order on the same context.
 * GetAllOpenCalcs maps a display name to a tax period ID for calculations in state 1 or 3.
 * IsDataInCurrentWorkingSession uses RolesToTopRole to choose the role name a caller acts under
 * while a period is in a working session, and returns null otherwise.
 */
using AutoMapper;
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        private static async Task FinalizeCreateCalculationsAsync(Framework.Model.IRenveFenDbContext dbContext, WaitOperationUpdateChannel updateChannel,
            MeasuredWaitOperationTask updateTask, int progress, TaxPeriod newTaxPeriodValue, TaxPeriod previousTaxPeriodValue,
            LockInfo lockInfoValue, CommentItemRollforwardHelper rollforwardHelper, bool inNewTaxYearValue, RenveFen.Data.TaxPeriod requestedTaxPeriod,
            IReadOnlyCollection<CTCItem> calcMigrationLossesValue,
            CalcHeader newCalculationValue, CreateRTLCalculationResult rtlResult, CreateCTLCalculationResult ctlResult)
        {
            // The progress message is awaited before any copying, so the client sees this stage
            // start even if a later step throws.
            await updateChannel.SendUpdateAsync(updateTask.UpdateTask("Processing: Creating Tax Calculations - Reports", progress));

            // Worksheet reports of the "TP" calculation type for the previous period are the
            // source of the copy.
            List<MergedReport> customReports = await Framework.Model.DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(dbContext, "TP", previousTaxPeriodValue.TaxPeriodID);

            // previousReports is the same list object as customReports, so the trial balance added
            // next also lands in customReports.
            List<MergedReport> previousReports = customReports;
            // The previous period's latest trial balance is appended after the worksheet reports,
            // so it is copied last.
            previousReports.Add(await Framework.Model.DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(dbContext, "TP", previousTaxPeriodValue.TaxPeriodID));

            if (previousReports.Count > 0)
            {
                foreach (MergedReport mr in previousReports)
                {
                    // Reports whose CreatedByUserID is 0 are not carried into the new period; only
                    // those with a creating user are copied.
                    if (mr.CreatedByUserID != 0)
                    {
                        MergedReport newMR = dbContext.MergedReport.Create();
                        // The copy takes each listed field from the source report except
                        // TaxPeriodID, which points it at the new period; CreatedByUserID is kept,
                        // so the copy passes the filter above again at the next rollover.
                        LogLogic.LogChange(dbContext.TransactionID, newMR.MergedReportID, lockInfoValue.UserID, newMR, delegate(MergedReport createdItem)
                        {
                            createdItem.CalculationTypeID = mr.CalculationTypeID;
                            createdItem.TaxPeriodID = newTaxPeriodValue.TaxPeriodID;
                            createdItem.ReportID = mr.ReportID;
                            createdItem.BookAmount = mr.BookAmount;
                            createdItem.Description = mr.Description;
                            createdItem.IsValidMapping = mr.IsValidMapping;
                            createdItem.AcceptDetailErrors = mr.AcceptDetailErrors;
                            createdItem.Name = mr.Name;
                            createdItem.RequiredConsecutiveReference = mr.RequiredConsecutiveReference;
                            createdItem.BalanceTypeCalcEOID = mr.BalanceTypeCalcEOID;
                            createdItem.BalanceTypeAdjID = mr.BalanceTypeAdjID;
                            createdItem.PostProcessType = mr.PostProcessType;
                            createdItem.UpdateMaps = mr.UpdateMaps;
                            createdItem.ValidationCriteria = mr.ValidationCriteria;
                            createdItem.CreatedByUserID = mr.CreatedByUserID;
                            createdItem.PropertyGroupID = mr.PropertyGroupID;
                            createdItem.DetailType = mr.DetailType;
                            createdItem.Commentnote = mr.Commentnote;
                            createdItem.OriginalRequiredConsecutiveReference = mr.OriginalRequiredConsecutiveReference;
                        });
                        // Saving each report before its classifiers are copied means the
                        // classifier delegate reads newMR.MergedReportID after the report has been
                        // persisted.
                        await dbContext.SaveChangesAsync();

                        // Classifiers are read by the source report's ID, and each copy is
                        // re-pointed at newMR while keeping position, account, formula, balance
                        // type and amount settings.
                        foreach (MergedReportClassifier mrc in Framework.Model.DatabaseSelector.SelectMergedReportClassifiersByMergedReport(dbContext, mr.MergedReportID))
                        {
                            MergedReportClassifier newMRC = dbContext.MergedReportClassifier.Create();
                            LogLogic.LogChange(dbContext.TransactionID, newMRC.MergedReportClassifierID.GetHashCode(), lockInfoValue.UserID, newMRC, delegate(MergedReportClassifier createdItem)
                            {
                                createdItem.MergedReportID = newMR.MergedReportID;
                                createdItem.Position = mrc.Position;
                                createdItem.AccountID = mrc.AccountID;
                                createdItem.Formula = mrc.Formula;
                                createdItem.BalanceTypeID = mrc.BalanceTypeID;
                                createdItem.AmountType = mrc.AmountType;
                                createdItem.AdjustmentIndicator = mrc.AdjustmentIndicator;
                            });
                        }
                    }
                }
                // This save covers the copied classifiers, and it runs before comments
                // roll and mappings refresh, so those later steps can see the copied rows.
                await dbContext.SaveChangesAsync();
            }

            // Comments move from the previous to the new period only after the reports are saved;
            // the year passed is the year of the requested period's end date.
            Comments.CommentsLogic.RollComments(dbContext, previousTaxPeriodValue.TaxPeriodID, newTaxPeriodValue.TaxPeriodID,
                rollforwardHelper, inNewTaxYearValue, requestedTaxPeriod.EndDate.Year);

            // Mappings for the whole new period are refreshed once the copied reports and rolled
            // comments are in place.
            await WorkbookLogic.UpdateAllCalcMappings(dbContext, newTaxPeriodValue.TaxPeriodID, lockInfoValue, null);

            // CTC runs only when there are migration losses and is keyed by the new calculation
            // header ID, while RTC, RTL, CTL, the journal and the currency step take the tax
            // period ID.
            if (calcMigrationLossesValue.Any())
            {
                await CalculateCTC(dbContext, newCalculationValue.Id, lockInfoValue);
            }
            // RTC always runs; RTL and CTL run only when their creation results set the matching
            // flag.
            await CalculateRTC(dbContext, newTaxPeriodValue.TaxPeriodID, lockInfoValue);

            if (rtlResult.CalculateRTL)
            {
                await CalculateRTL(dbContext, newTaxPeriodValue.TaxPeriodID, lockInfoValue);
            }
            if (ctlResult.CalculateCTL)
            {
                await CalculateCTL(dbContext, newTaxPeriodValue.TaxPeriodID, lockInfoValue);
            }

            // The order of these four steps is fixed: DTC journals, then DTC, then the period
            // journal, then local currency handling.
            await CalculateAllDTCJournals(dbContext, newCalculationValue.Id, lockInfoValue);
            await CalculateDTC(dbContext, newCalculationValue.Id, lockInfoValue);
            await CalculateJournal(dbContext, newTaxPeriodValue.TaxPeriodID, lockInfoValue);
            await HandleLocalCurrencyChange(dbContext, newTaxPeriodValue.TaxPeriodID, lockInfoValue);
        }

        /// <summary>
        /// Only headers with CalculationStateId 1 or 3 are listed; each key joins the company name,
        /// the end year and the month abbreviation in the current culture with slashes, and each
        /// value is the tax period ID.
        /// </summary>
        public static async Task<Dictionary<string, int>> GetAllOpenCalcs(Framework.Model.IRenveFenDbContext db)
        {
            Dictionary<string, int> calcNames = new Dictionary<string, int>();

            foreach(CalcHeader header in await db.CalcHeader.Where(x => x.CalculationStateId == 1 || x.CalculationStateId == 3).ToListAsync())
            {
                // First throws if a header's company or tax period is missing, and each header
                // costs two extra synchronous queries.
                Company company = db.Company.First(x => x.CompanyID == header.CompanyId);
                TaxPeriod taxPeriod = db.TaxPeriod.First(x => x.TaxPeriodID == header.TaxPeriodId);
                string calcName = company.CompanyName + "/" + taxPeriod.EndDate.Year.ToString() + "/" + taxPeriod.EndDate.ToString("MMM");
                // The indexer is used rather than Add, so two headers that produce the same name
                // don't throw; the one met later replaces the earlier.
                calcNames[calcName] = taxPeriod.TaxPeriodID;
            }
            
            return calcNames;
        }

        /// <summary>
        /// Returns null unless the period's calculation is in a working session and lock info
        /// exists for it; otherwise it returns the caller's top role name, or ActiveMeAndReviewRole
        /// when that top role matches the session's role.
        /// </summary>
        public static async Task<string> IsDataInCurrentWorkingSession(Framework.Model.IRenveFenDbContext db, int taxPeriodID,
            string[] roles)
        {
            // With no header for the period, FirstOrDefaultAsync yields 0, and that value is cast
            // to CalculationStates and compared like any other.
            CalculationStates calculationStateId = (CalculationStates)await db.CalcHeader.Where(x => x.TaxPeriodId == taxPeriodID).Select(x => x.CalculationStateId).FirstOrDefaultAsync();

            if (calculationStateId == CalculationStates.InWorkingSession)
            {
                // If no role has that name, the ID is 0.
                int meAndReviewRoleID = await db.Role.Where(x => x.RoleName == UtilitiesHelpers.ActiveMeAndReviewRole).Select(x => x.RoleId).FirstOrDefaultAsync();
                // Roles arrive as strings; int.Parse throws FormatException on any entry that is
                // not an integer.
                string topRole = RolesToTopRole(db, roles.Select(r => int.Parse(r)).ToArray(), meAndReviewRoleID);
                LockInfoLite lockInfo = await DatabaseSelector.SelectLockInfoLiteByTaxPeriodID(db, taxPeriodID);

                if (lockInfo != null)
                {
                    // A caller whose top role equals the role recorded for the working session is
                    // reported under ActiveMeAndReviewRole instead of that role's own name.
                    if (topRole == lockInfo.LockInfoCursor.CalcWorkingSessionRole)
                    {
                        return UtilitiesHelpers.ActiveMeAndReviewRole;
                    }
                    else
                    {
                        return topRole;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Holding the ActiveMeAndReviewRole ID wins outright; otherwise the active role with the
        /// highest Level is chosen, and SystemRole is returned when none of the IDs match an active
        /// role.
        /// </summary>
        private static string RolesToTopRole(Framework.Model.IRenveFenDbContext db, int[] roles, int meAndReviewRoleId)
        {
            if (roles.Contains(meAndReviewRoleId))
            {
                return UtilitiesHelpers.ActiveMeAndReviewRole;
            }
            else
            {
                // Inactive roles are ignored, and among roles with equal Level the first one
                // returned after sorting is taken.
                Role topRole = DatabaseSelector.SelectRolesByIDs(db, roles).Where(r => r.Active).OrderByDescending(r => r.Level).FirstOrDefault();
                return topRole?.RoleName ?? UtilitiesHelpers.SystemRole;
            }
        }
    }
}
