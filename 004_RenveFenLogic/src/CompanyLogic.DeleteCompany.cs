/*
 * Deletes a company and, depending on the caller's roles, either every record tied to it or only
 * its template, tax period, currency and group records. After the lock is taken, administrators
 * get a staged cascade: dependent rows are removed before the rows they point to, in groups saved
 * one after another, while progress goes to a wait-operation channel in 28 numbered steps.
 * Preparers, reviewers and approvers get a shorter delete that is committed in one save. A
 * foreign-key conflict reported by the database becomes a ServerException with a user-facing
 * message. Once the lock is held, the finally block releases a once-off lock and resets the
 * command timeout.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Data;
using static RenveFen.Logic.Global.LockLogic;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        /// <summary>
        /// Role names in roles are matched exactly and case-sensitively. If none of the five
        /// recognised roles is present, neither branch runs and the method returns without deleting
        /// anything, though the finally cleanup still runs. A null roles array makes Contains throw
        /// before any deletion.
        /// </summary>
        public static async Task DeleteCompany(IRenveFenDbContext db, int companyID, string[] roles, LockInfo lockInfo)
        {
          // The value is in seconds and applies to every command this context runs until the
          // finally block sets it back to null.
          db.Database.CommandTimeout = 180; // the Delete directives of EF do not work because previously EF fetches all the rows deleted. Therefore, they bypass the setting of the CommandTimeout.
          // The channel is fetched up front, but only the administrator branch reports progress
          // through it.
          WaitOperationUpdateChannel channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
          // This call sits before the try block, so if it throws, the finally block does not run.
          // The lock removal and timeout reset only happen once this call has returned.
          await AccessLogic.GetLockOrFail(db, "You cannot delete a company if any of its calculations are locked.", lockInfo);

          try
          {
            // The company is fetched once, before the role check, so that either branch can remove
            // the same instance at its end.
            Company company = db.TrackCompany(companyID);
            if (roles.Contains("System Administrator") || roles.Contains("Super Administrator")) // Delete Database is available only for Admins
            {
              try
              {
                // 28 is the total step count, and each UpdateTask below passes its own step number
                // from 1 to 28. Adding or removing a stage means changing this total and
                // renumbering every later step.
                var task = WaitOperationTask.CreateMeasuredTask("Delete company elements...",28);
                await channel.SendUpdateAsync(task);

                await channel.SendUpdateAsync(task.UpdateTask("Loading company data...",1));
                var existingCompanyCalculationItems = FetchHelper.SelectCalculationItemsByCompany(db, companyID);
                var existingCompanyDTCItems = FetchHelper.FetchDTCItemsByCompany(db, companyID);
                var existingCompanyTRDTCItems = FetchHelper.FetchTRDTCItemsByCompany(db, companyID);
                
                var filteredCalcItems  = existingCompanyTRDTCItems.Where(dt => dt.LinkedTRDTCItemID != null );
                var filteredCalcItems2 = existingCompanyDTCItems.Where(dt => dt.LinkedDTCItemID != null ); 
                var filteredCalcItems3 = existingCompanyCalculationItems.Where(ci => ci.LinkedCalculationItemID != null ); 

                // Stages go from children to parents: mappings that point at items go first, and
                // within a stage items come before their headers, so that a save does not remove
                // rows that remaining rows still reference. Moving a delete ahead of the rows that
                // reference it makes the save fail with a reference-constraint error, which the
                // catch below handles.
                await channel.SendUpdateAsync(task.UpdateTask("Deleting mappings...",2));
                ModifyHelper.DeleteGLRMappingsByCompany(db, companyID);
                ModifyHelper.DeleteDDTMappingsByCompany(db, companyID);
                ModifyHelper.DeleteDISBSMappingsByCompany(db, companyID);
                ModifyHelper.DeleteDTCMappingsByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting merged reports...",3));
                ModifyHelper.DeleteMergedReportClassifiersByCompany(db, companyID);
                ModifyHelper.DeleteMergedReportsByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting workbooks...",4));
                ModifyHelper.DeleteWorksheetMappingsByCompany(db, companyID);
                ModifyHelper.DeleteWorksheetAttachmentsByCompany(db, companyID);
                ModifyHelper.DeleteWorkbooksByCompany(db, companyID);
                // This first save commits the mapping, merged-report and workbook deletions
                // together. Later stages mostly end with their own save before the next stage
                // starts.
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting review comments...",5));
                ModifyHelper.DeleteCalcReviewCommentItemsByCompany(db, companyID);
                ModifyHelper.DeleteCalcReviewCommentsByCompany(db, companyID);
                await db.SaveChangesAsync();

                // There is no save here, so the metadata deletions are committed with the CBC
                // deletions at the end of the next stage. Calculation histories, income
                // categories, currency data and the group and company-group stages are batched the
                // same way, each riding on the save that follows it.
                await channel.SendUpdateAsync(task.UpdateTask("Deleting meta data...",6));
                ModifyHelper.DeleteExcelMetasByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting CBC data...",7));
                ModifyHelper.DeleteCBCsByCompany(db, companyID);
                ModifyHelper.DeleteCBCNotesByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting GLR data...",8));
                // Journals, then items, then headers: the same child-to-parent order that the RTL,
                // ITL and journal stages below follow.
                ModifyHelper.DeleteGLRJournalsByCompany(db, companyID);
                ModifyHelper.DeleteGLRItemsByCompany(db, companyID);
                ModifyHelper.DeleteGLRHeadersByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting RTL data...",9));
                ModifyHelper.DeleteRTLOBItemsByCompany(db, companyID);
                ModifyHelper.DeleteRTLOBHeadersByCompany(db, companyID);
                ModifyHelper.DeleteRTLItemsByCompany(db, companyID);
                ModifyHelper.DeleteRTLHeadersByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting ITL data...",10));
                ModifyHelper.DeleteCTLOBItemsByCompany(db, companyID);
                ModifyHelper.DeleteCTLOBHeadersByCompany(db, companyID);
                ModifyHelper.DeleteCTLItemsByCompany(db, companyID);
                ModifyHelper.DeleteCTLHeadersByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting DISBS/DDT data...",11));
                // Split mappings and their items go first, then DISBS items, views and headers.
                // The DDT rows follow in the same items, views, headers order, and one save
                // commits them all.
                ModifyHelper.DeleteDISBSSplitMappingsByCompany(db, companyID);
                ModifyHelper.DeleteDISBSSplitMappingItemsByCompany(db, companyID);
                ModifyHelper.DeleteDISBSItemsByCompany(db, companyID);
                ModifyHelper.DeleteDISBSViewsByCompany(db, companyID);
                ModifyHelper.DeleteDISBSHeadersByCompany(db, companyID);
                ModifyHelper.DeleteDDTItemsByCompany(db, companyID);
                ModifyHelper.DeleteDDTViewsByCompany(db, companyID);
                ModifyHelper.DeleteDDTHeadersByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting DTC data...",12));
                ModifyHelper.DeleteDTCOpeningBalancesByCompany(db, companyID);
                ModifyHelper.DeleteDTFCAByCompany(db, companyID);
                ModifyHelper.DeleteDTCHistoryByCompany(db, companyID);
                ModifyHelper.DeleteDTCItemsByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting journals data...",13));
                ModifyHelper.DeleteTaxJournalItemsByCompany(db, companyID);
                ModifyHelper.DeleteTaxJournalHeadersByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting RTC data...",14));
                ModifyHelper.DeleteRTCItemsByCompany(db, companyID);
                ModifyHelper.DeleteRTCHeadersByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting calculation histories...",15));
                ModifyHelper.DeleteCalcStatusHistoryByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting CTC data...",16));
                ModifyHelper.DeleteFixedRebatesByCompany(db, companyID);
                ModifyHelper.DeleteCalcDocumentItemsByCompany(db, companyID);
                ModifyHelper.DeleteCalcDocumentsByCompany(db, companyID);
                ModifyHelper.DeleteCalcCommentsByCompany(db, companyID);
                ModifyHelper.DeleteCICRatesByCompany(db, companyID);
                ModifyHelper.DeleteCTCItemsByCompany(db, companyID);
                ModifyHelper.DeleteCalcHeadersByCompany(db, companyID);
                await db.SaveChangesAsync();

                // All tax-return records are committed by a single save, so if any of them is
                // still referenced the whole group fails together.
                await channel.SendUpdateAsync(task.UpdateTask("Deleting Tax Return calculations...",17));
                ModifyHelper.DeleteTRDTCMappingsByCompany(db, companyID);
                ModifyHelper.DeleteTRDTCHistoryByCompany(db, companyID);
                ModifyHelper.DeleteTRDTCItemsByCompany(db, companyID);
                ModifyHelper.DeleteTRFixedRebatesByCompany(db, companyID);
                ModifyHelper.DeleteTRDocumentItemsByCompany(db, companyID);
                ModifyHelper.DeleteTRDocumentsByCompany(db, companyID);
                ModifyHelper.DeleteTRReviewCommentItemsByCompany(db, companyID);
                ModifyHelper.DeleteTRReviewCommentsByCompany(db, companyID);
                ModifyHelper.DeleteTRCommentsByCompany(db, companyID);
                ModifyHelper.DeleteTRRTCItemsByCompany(db, companyID);
                ModifyHelper.DeleteTRRTCHeadersByCompany(db, companyID);
                ModifyHelper.DeleteTRCTCItemsByCompany(db, companyID);
                ModifyHelper.DeleteTRJournalItemsByCompany(db, companyID);
                ModifyHelper.DeleteTRYearsByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting Provisional calculations...",18));
                ModifyHelper.DeleteProvRTCLineModesByCompany(db, companyID);
                ModifyHelper.DeleteProvRTCItemsByCompany(db, companyID);
                ModifyHelper.DeleteProvRTCGlobalValuesByCompany(db, companyID);
                ModifyHelper.DeleteProvCTCLineModesByCompany(db, companyID);
                ModifyHelper.DeleteProvCTCItemsByCompany(db, companyID);
                ModifyHelper.DeleteProvHeaderColValuesByCompany(db, companyID);
                ModifyHelper.DeleteProvHeaderColsByCompany(db, companyID);
                ModifyHelper.DeleteProvHeaderValuesByCompany(db, companyID);
                ModifyHelper.DeleteProvHeadersByCompany(db, companyID);
                ModifyHelper.DeleteProvTaxPeriodsByCompany(db, companyID);
                ModifyHelper.DeleteProvTaxYearsByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting Template data...",19));
                // Template data comes after the calculation, journal and tax-return stages above.
                // Journals, items, groups and templates are removed in that order.
                ModifyHelper.DeleteCompanyJournalsByCompany(db, companyID);
                ModifyHelper.DeleteCalculationItemsByCompany(db, companyID);
                ModifyHelper.DeleteCalculationGroupsByCompany(db, companyID);
                ModifyHelper.DeleteCalculationTemplatesByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting income categories...",20));
                ModifyHelper.DeleteCompanyIncomeCategoriesByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting Tax Periods and Tax Years...",21));
                ModifyHelper.DeleteTaxPeriodERsByCompany(db, companyID);
                ModifyHelper.DeleteTaxPeriodsByCompany(db, companyID);
                ModifyHelper.DeleteTaxYearsByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting currency data...",22));
                ModifyHelper.DeleteCompanyCurrencyByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting Company User Group relationships...",23));
                ModifyHelper.DeleteCompanyUserGroupsByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting group data...",24));
                ModifyHelper.DeleteGroupCompanyOrderByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting company group data...",25));
                ModifyHelper.DeleteCompanyGroupsByCompany(db, companyID);

                await channel.SendUpdateAsync(task.UpdateTask("Deleting business activites data...",26));
                ModifyHelper.DeleteCompanyBusinessActivitiesByCompany(db, companyID);
                await db.SaveChangesAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting CarbonX data...",27));
                // DeleteFromQueryAsync sends the delete straight to the database instead of
                // staging entities for SaveChangesAsync, so each line takes effect when it is
                // awaited. Each filter reaches the company through navigation properties, so child
                // tables must be cleared before their parents. If periods were deleted first, the
                // period-input filter would have no period to join through and would match no
                // rows.
                await db.carbonx_PeriodInput.Where(x => x.carbonx_Period.carbonx_CompanyYear.CompanyId == companyID).DeleteFromQueryAsync();
                await db.carbonx_Period.Where(x => x.carbonx_CompanyYear.CompanyId == companyID).DeleteFromQueryAsync();
                await db.carbonx_CompanyYear.Where(x => x.CompanyId == companyID).DeleteFromQueryAsync();
                // The second chain follows the device path: year values, then devices, activities
                // and facilities. Each filter goes through the parents that are removed after it.
                await db.carbonx_DeviceYearValues.Where(x => x.carbonx_Device.carbonx_Activity.carbonx_Facility.CompanyId == companyID).DeleteFromQueryAsync();
                await db.carbonx_Device.Where(x => x.carbonx_Activity.carbonx_Facility.CompanyId == companyID).DeleteFromQueryAsync();
                await db.carbonx_Activity.Where(x => x.carbonx_Facility.CompanyId == companyID).DeleteFromQueryAsync();
                await db.carbonx_Facility.Where(x => x.CompanyId == companyID).DeleteFromQueryAsync();

                await channel.SendUpdateAsync(task.UpdateTask("Deleting the company...",28));
                // The company row goes last, after every dependent group has been committed. The
                // delete log entry is recorded under the context's transaction ID and the user
                // from lockInfo before the final save.
                db.Company.Remove(company);
                LogLogic.LogDelete(db.TransactionID, company, lockInfo.UserID);
                await db.SaveChangesAsync();
                // The progress task is cleared on this success path only.
                await channel.ClearTaskAsync(task);
              }
              // Remove specific exception: Cannot delete or update a parent row: a foreign key constraint fails. It can occur if a calc is deleted.
              catch (Exception e)
              {
                // GetBaseException follows InnerException down to the innermost exception, where
                // the database's own message sits beneath the update wrappers. Only a SQL Server
                // reference-constraint violation is translated here. Anything else is rethrown
                // unchanged by throw, which keeps its stack trace.
                if (!e.GetBaseException().Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                {
                  throw;
                }

                // RemoveDeletedObjectStates is done because when calling SaveChanges an exception is thrown. The code asks for a rollBack, however,
                // it causes a null exception of "rollback" variable in transaction the scope has been disposed. It can be removed in next ef versions.
                db.RemoveDeletedObjectStates();
                // The original exception is passed as the inner exception, so the constraint
                // details survive behind the user-facing message.
                throw new ServerException("This company cannot be deleted because calculations have been created for it." + Environment.NewLine + "If you would still like to delete this company, please request your system administrator to do so." + Environment.NewLine, e);
              }
            }
            else if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
            {
              try
              {
                // The Where is deferred, so the fetch and filter run when the loop below
                // enumerates them. For example, if three of the company's calculation items have a
                // LinkedCalculationItemID, the loop sets those three to null before
                // DeleteCalculationItemsByCompany is called.
                var calculationItemsWithLinkedItems = FetchHelper.SelectCalculationItemsByCompany(db, companyID).Where(ci => ci.LinkedCalculationItemID != null);

                // This shorter path clears only journals, templates, income categories, tax
                // periods and years, currency, user-group and group records. Any calculation data
                // still pointing at these rows surfaces as the reference-constraint error handled
                // below.
                ModifyHelper.DeleteCompanyJournalsByCompany(db, companyID);
                foreach(var ci in calculationItemsWithLinkedItems )
                {
                  ci.LinkedCalculationItemID = null;
                }
                ModifyHelper.DeleteCalculationItemsByCompany(db, companyID);
                ModifyHelper.DeleteCalculationGroupsByCompany(db, companyID);
                ModifyHelper.DeleteCalculationTemplatesByCompany(db, companyID);
                ModifyHelper.DeleteCompanyIncomeCategoriesByCompany(db, companyID);
                ModifyHelper.DeleteTaxPeriodERsByCompany(db, companyID);
                ModifyHelper.DeleteTaxPeriodsByCompany(db, companyID);
                ModifyHelper.DeleteTaxYearsByCompany(db, companyID);
                ModifyHelper.DeleteCompanyCurrencyByCompany(db, companyID);
                ModifyHelper.DeleteCompanyUserGroupsByCompany(db, companyID);
                ModifyHelper.DeleteGroupCompanyOrderByCompany(db, companyID);
                ModifyHelper.DeleteCompanyGroupsByCompany(db, companyID);

                db.Company.Remove(company);
                LogLogic.LogDelete(db.TransactionID, company, lockInfo.UserID);
                // A single save commits every deletion in this branch together with the company
                // removal and its log entry, so a constraint failure leaves none of them applied.
                await db.SaveChangesAsync();
              }
              catch(Exception e)
              {
                // This tests the message of the caught exception itself, not its innermost
                // exception. Any other message is rethrown as is.
                if (!e.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                {
                  throw;
                }

                throw new ServerException("This company cannot be deleted because calculations have been created for it." + Environment.NewLine + "If you would still like to delete this company, please request your system administrator to do so." + Environment.NewLine, e);
              }
            }
          }
          finally
          {
            // This runs on success, on failure and on the no-matching-role path alike. A once-off
            // lock is removed here, while other locks are left in place.
            if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            // Null returns the command timeout to the provider default for later commands on this
            // context.
            db.Database.CommandTimeout = null;
          }
      }
    }
}
