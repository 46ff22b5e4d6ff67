using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region Delete TRYear
        /// <summary>
        /// Deletes a tax return year and everything hanging off it, under the lock in lockInfo.
        /// Nothing is written until the single SaveChangesAsync near the end, so a failure before
        /// that leaves the database untouched. A once-off screen lock is always released in the
        /// finally block, even on failure.
        /// </summary>
        public static async Task DeleteTRYear(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // All dependent rows are tracked up front. They are then marked for removal
                // children first (items before headers, classifiers before reports), so the order
                // of the deletes sent on save respects the foreign keys.
                var trackedTRYear = db.TrackTRYear(trYearID);
                var trCTCItems = db.TrackTRCTCItems(trYearID);
                var trFixedRebates = db.TrackTRFixedRebatesByYear(trYearID);
                var trComments = db.TrackTRComments(trYearID);
                var trDocuments = db.TrackTRDocuments(trYearID);
                var trDocumentItems = db.TrackTRDocumentItems(trYearID);
                var trReviewComments = db.TrackTRReviewComments(trYearID);
                var trReviewCommentItems = db.TrackTRReviewCommentItemsByTRYear(trYearID);
                var trRtcHeader = db.TrackTRRTCHeaderByTRYear(trYearID);
                // The RTC header is dereferenced here without a null check, so this code expects
                // every tax return year to have one.
                var trRtcItems = db.TrackTRRTCItems(trRtcHeader.TRRTCHeaderID);
                var trDtcItems = db.TrackTRDTCItems(trYearID);
                var trDtcHistory = db.TrackTRDTCHistoryByTaxReturn(trYearID);
                var trDtcMappings = db.TrackTRDTCMappings(trYearID);
                var trJournalItems = db.TrackTRJournalItems(trYearID);


                //Remove TrackTRJournalItems
                foreach (var trjournalItem in trJournalItems)
                    db.TRJournalItem.Remove(trjournalItem);


                //Remove TrackTRDTCMappings
                foreach (var mapping in trDtcMappings)
                    db.TRDTCMapping.Remove(mapping);

                //Remove TrackTRDTCHistory
                foreach (var history in trDtcHistory)
                    db.TRDTCHistory.Remove(history);

                //Remove TrackTRDTCItems
                foreach (var item in trDtcItems)
                    db.TRDTCItem.Remove(item);

                //Remove TrackTRRTCItems
                foreach (var item in trRtcItems)
                    db.TRRTCItem.Remove(item);

                //Remove TrackTRRTCHeader
                if (trRtcHeader.CreatedByUserID != 0)
                    db.TRRTCHeader.Remove(trRtcHeader);

                
                //Remove TrackTRFixedRebates
                foreach (var trFixedRebate in trFixedRebates)
                    db.TRFixedRebate.Remove(trFixedRebate);


                //remove TrackTRReviewCommentItems
                foreach (var item in trReviewCommentItems)
                        db.TRReviewCommentItem.Remove(item);


                //remove TrackTRReviewComments
                foreach (var item in trReviewComments)
                        db.TRReviewComment.Remove(item);


                //remove TrackTRComments
                foreach (var item in trComments)
                        db.TRComment.Remove(item);


                //remove TrackTRDocumentItems
                foreach (var item in trDocumentItems)
                        db.TRDocumentItem.Remove(item);

                //remove TrackTRDocuments
                foreach (var item in trDocuments)
                        db.TRDocument.Remove(item);

                //remove TrackTRCTCItems
                foreach (var item in trCTCItems)
                        db.TRCTCItem.Remove(item);

               

                //Remove worksheetReports
                var worksheetReports = db.TrackWorksheetReportsByCalculationTypeAndID("TR", trYearID);
                worksheetReports.AddRange(db.TrackTrialBalancesByCalculationTypeAndID("TR", trYearID));

                // Worksheet reports and trial balances share one list because both are
                // MergedReport rows tied to the "TR" calculation and this year's ID. Only rows
                // with a non-zero CreatedByUserID are removed; the rest stay in place.
                foreach (var worksheet in worksheetReports)
                    if (worksheet.CreatedByUserID != 0)
                    {
                        // Classifiers reference the merged report, so they are removed before the
                        // report itself.
                        var classifiers = db.TrackMergedReportClassifiersByMergedReport(worksheet.MergedReportID);

                        foreach (var classifier in classifiers)
                            db.MergedReportClassifier.Remove(classifier);

                        db.MergedReport.Remove(worksheet);
                    }


                //remove worksheetMappings
                var worksheetMappings = db.TrackWorksheetMappingsByCalculationTypeAndID("TR", trYearID);
                foreach (var worksheet in worksheetMappings)
                    db.WorksheetMapping.Remove(worksheet);


                //remove worksheet attachment
                var worksheetAttachments = db.TrackWorksheetAttachmentsByCalculationTypeAndID("TR", trYearID);
                foreach (var attachment in worksheetAttachments)
                    db.WorksheetAttachment.Remove(attachment);


              

                //remove workbook
                var wb = await db.WorkbookCache.GetWorkbook("TR", trYearID);
                // A year may have no cached workbook. In that case no integration data is touched.
                if(wb != null)
                {
                    var integrationDefinitions = db.IntegrationDefinition.Where(x => x.WorkBookID == wb.WorkbookId).ToList();

                    // For each integration definition, mapped columns go before their map
                    // definitions, and integration columns go before the definition removed below.
                    foreach (var integrationDefintion in integrationDefinitions)
                    {
                        var dataImportMaps = db.DataImportMapDefinition.Include(x => x.DataImportMappedColumn).Where(x => x.IntegrationDefinitionID == integrationDefintion.ID).ToList();
                       
                        db.DataImportMappedColumn.RemoveRange(dataImportMaps.SelectMany(x => x.DataImportMappedColumn));
                        db.DataImportMapDefinition.RemoveRange(dataImportMaps);

                        var integrationColumns = db.IntegrationColumn.Where(x => x.IntegrationDefinitionID == integrationDefintion.ID).ToList();
                       
                        db.IntegrationColumn.RemoveRange(integrationColumns);
                    }
                    db.IntegrationDefinition.RemoveRange(integrationDefinitions);
                    // Removes the workbook through the cache helper, after its integration rows
                    // have been marked for removal.
                    await WorkbookCacheHelper.DeleteWorkbookAsync(db, wb);
                }


                //remove Calculation State
                var histories = db.CalculationStateHistory.Where(x => x.TRYearID == trackedTRYear.TRYearID).ToList();
                foreach (var history in histories)
                    db.CalculationStateHistory.Remove(history);
                
                //remove TRYear
                db.TRYear.Remove(trackedTRYear);

                // One save applies every removal above together.
                await db.SaveChangesAsync();


            }
            finally
            {
                //finally remove lock if it's for a screen
                if (lockInfo.OnceOff == true)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        #endregion Delete TRYear

        #region Delete User
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteUsersAndGroups.cs
        /// <summary>
        /// Deletes a user account. Rows that cannot exist without the user are removed. Rows that
        /// only point at the user have the reference set to null. Everything is applied in one save
        /// at the end.
        /// </summary>
        public static async Task DeleteUser(IRenveFenDbContext db, int userID, LockInfo lockInfo)
        {
            // Taking the lock happens before the try. If it fails, the screen-lock release at the
            // end of the method is never reached.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var user = db.TrackUser(userID);

                //things that might have references
                var objectLocks = db.TrackObjectLocksByUser(userID);
                var readHistories = db.TrackReadHistoriesByUser(userID);

                var schedules = db.TrackSchedulesByUserID(userID);

                // Each schedule owned by the user is removed after its event histories, parameters
                // and credential results, which all reference it.
                foreach (var schedule in schedules)
                {
                    var historiesBySchedule = db.TrackScheduleEventHistoriesBySchedule(schedule.ScheduleID);
                    foreach (var history in historiesBySchedule)
                        db.ScheduleEventHistory.Remove(history);

                    //Remove all the tracking records
                    var parameters = db.TrackScheduleParametersBySchedule(schedule.ScheduleID);
                    foreach (var parameter in parameters)
                        db.ScheduleParameter.Remove(parameter);
                    
                    var userPrincipals = db.UserPrincipCredResults.Where(x => x.ScheduleID == schedule.ScheduleID);
                    foreach (var userPrincipalResult in userPrincipals)
                        db.UserPrincipCredResults.Remove(userPrincipalResult);

                    db.Schedule.Remove(schedule);
                }

                // Also removes event histories that name this user as the scheduled user, on
                // schedules that are not the user's own.
                var histories = db.TrackScheduleEventHistoriesByScheduledUserID(userID);
                foreach (var history in histories)
                    db.ScheduleEventHistory.Remove(history);

                foreach (var objectLock in objectLocks)
                    db.ObjectLock.Remove(objectLock);

                foreach (var readHistory in readHistories)
                    db.ReadHistory.Remove(readHistory);

                //follow up items created but don't nulllify - via outcome and completed via user ref
                var followUpItems = db.TrackPracticeDueDateFollowUpItemsByUser(userID);
                foreach (var followUpItem in followUpItems)
                    if (followUpItem.CreatedByUserID != RenveFenCommon.VirtualUserID)
                        db.PracticeDueDateFollowUpItem.Remove(followUpItem);

                //Data audit - just remove, can't nullify pk
                var dataAudits = db.TrackDataAuditsByUser(userID);
                // Data audit rows are removed outright. The user reference is part of their key,
                // so it cannot be set to null.
                foreach (var dataAudit in dataAudits)
                    db.DataAudit.Remove(dataAudit);



                //Other System - lookup stuff
                var taxReturnPrepRateChanges = db.TrackTaxReturnPrepRateChangesByUser(userID);
                var taxPracticeContacts = db.TrackTaxPracticeContactsByStaffMember(userID);
                var userPracticeStreams = db.TrackUserPracticeStreamsByUser(userID);
                var uniqueWebCodes = db.TrackUniqueWebCodesByDownloadedUserID(userID);
                var users = db.TrackUsersAllByClientContactID(userID);
                var uniqueCodes = db.TrackUniqueWebCodesByDownloadedUserID(userID);
                var notesAuditTrail = db.TrackNotesAuditTrailsByUser(userID);


                foreach (var taxReturn in taxReturnPrepRateChanges)
                    db.TaxReturnPrepRateChange.Remove(taxReturn);

                foreach (var taxPracticeContact in taxPracticeContacts)
                    db.TaxPracticeContact.Remove(taxPracticeContact);

                foreach (var userPracticeStream in userPracticeStreams)
                    db.UserPracticeStream.Remove(userPracticeStream);

                // Unique web codes and user contacts survive. Only their link to this user is
                // cleared.
                foreach (var uniqueWebCode in uniqueWebCodes)
                    uniqueWebCode.DownloadedUserID = null;

                foreach (var uniqueCode in uniqueCodes)
                    uniqueCode.DownloadedUserID = null;

                foreach (var u in users)
                    u.ClientContactID = null;

                // Notes audit trail entries are kept, with the creator reference cleared.
                foreach (var note in notesAuditTrail)
                    note.CreatedByUserID = null;


                //Remove lines from alerts
                var alerts = RenveFen.Framework.Model.FetchHelper.TrackAlertsByAlertedUserID(db, userID);
                // Alert lines reference their alert, so they are removed before the alert.
                foreach (var alert in alerts)
                {
                    var lines = RenveFen.Framework.Model.FetchHelper.TrackAlertLinesByAlertID(db, alert.AlertID);
                    foreach (var line in lines)
                        db.AlertLine.Remove(line);
                    db.Alert.Remove(alert);
                }

                //remove usertaskareas
                var ara = RenveFen.Framework.Model.FetchHelper.TrackTaskAreasByUser(db, userID);
                foreach (var item in ara)
                    db.TaskArea.Remove(item);
                

                //Adjudication - Complicated set
                var allocations = db.TrackAllocationsByUser(userID);
                var tasks = db.TrackTasksByUser(userID);
                var progresses = db.TrackTaskListProgressesByUser(userID);
                var counts = db.TrackWorkableTaskCountsByUser(userID);
                var userTaskAreas = db.TrackUserTaskAreasByUser(userID);
                var substitutionApprovals = db.TrackSubstitutionApprovalsByUser(userID);

                //remove task areas
                foreach (var area in userTaskAreas)
                    db.UserTaskArea.Remove(area);

                //remove alloc
                foreach (var allocation in allocations)
                    db.Allocation.Remove(allocation);

                //remove progress
                foreach (var progress in progresses)
                    db.TaskListProgress.Remove(progress);

                //null tasks
                foreach (var task in tasks)
                   task.AllocatedUserID = null;
            

                //nullify count table
                foreach (var count in counts)
                    count.UserID = null;

                //remove user substitution approvals approvals
                foreach (var item in substitutionApprovals)
                    db.SubstitutionApproval.Remove(item);


                //remove users roles
                var roles = db.TrackUserPractRolesByUser(userID);
                foreach (var role in roles)
                    db.UserPractRole.Remove(role);


                //remove user pals
                var userPalAlwaysSee = db.TrackUserPalAlwaysSees(userID);
                foreach (var item in userPalAlwaysSee)
                    db.UserPalAlwaysSee.Remove(item);

                  
                //remove tax sec users
                var taxSecUsers = db.TrackTaxSecUsersByUser(userID);
                // A user can appear on either side of a tax sec link, so both the user's own rows
                // and the rows linked to the user are removed.
                foreach (var item in taxSecUsers)
                    db.TaxSecUser.Remove(item);

                var taxSecUsersAssigned = db.TrackTaxSecUsersByUserLinkedTo(userID);
                foreach (var item in taxSecUsersAssigned)
                    db.TaxSecUser.Remove(item);

                //remove principal user permissions
                var userPrincipalPermissions = db.TrackUserPrincipalPermissionsByUser(userID);     
                foreach (var item in userPrincipalPermissions)
                    db.UserPrincipalPermission.Remove(item);

                //remove user leave application
                var userLeaveApplications = db.TrackLeaveApplicationUsings(userID);
                // Leave applications are removed whether the user applied, was responsible,
                // approved or submitted them.
                foreach (var item in userLeaveApplications)
                    db.LeaveApplication.Remove(item);

                var userLeaveApplications2 = db.TrackLeaveApplicationResponsiblePeople(userID);
                foreach (var item in userLeaveApplications2)
                    db.LeaveApplication.Remove(item);


                var userLeaveApplications3 = db.TrackLeaveApplicationApprovers(userID);
                foreach (var item in userLeaveApplications3)
                    db.LeaveApplication.Remove(item);

                var userLeaveApplications4 = db.TrackLeaveApplicationSubmitteds(userID);
                foreach (var item in userLeaveApplications4)
                    db.LeaveApplication.Remove(item);

                //remove ClientPortails client suggestions
                var clientPortals = db.TrackClientPortals(userID);
                foreach (var item in clientPortals)
                    db.ClientPortal.Remove(item);

                //remove ClientPortails client suggestions
                var clientPortalConnections = db.TrackClientPortalConnections(userID);
                foreach (var item in clientPortalConnections)
                    db.ClientPortalConnection.Remove(item);

                //remove file permissions and groups
                var filePermissions = db.TrackFilePermissionsByUser(userID);
                foreach (var item in filePermissions)
                    db.FilePermission.Remove(item);

                var fileUserGroups = db.TrackFileUserGroupsByUser(userID);
                foreach (var item in fileUserGroups)
                    db.FileUserGroup.Remove(item);


                //remove document permissions and groups
                var documentPermissions = db.TrackDocumentPermissionsByUser(userID);
                foreach (var item in documentPermissions)
                    db.DocumentPermission.Remove(item);

                var documentUserGroups = db.TrackDocumentUserGroupsByUser(userID);
                foreach (var item in documentUserGroups)
                    db.DocumentUserGroup.Remove(item);

                var roleArchive = db.TrackRoleArchiveByUser(userID);
                foreach (var item in roleArchive)
                    db.RoleArchive.Remove(item);

                //FINALLY remove user
                db.User.Remove(user);

                // After this save succeeds, the code below releases a once-off screen lock. The
                // catch only rethrows, so if an exception occurs the release below is skipped.
                await db.SaveChangesAsync();

            }
            catch (Exception)
            {
                throw;
            }

            //finally remove lock if it's for a screen
            if (lockInfo.OnceOff == true)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
#endif
        #endregion


    }
}
