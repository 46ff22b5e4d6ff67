using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Z.EntityFramework.Plus;
using System.Threading.Tasks;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessageAttachment = RenveFen.Framework.Model.Entities.TaskMessageAttachment;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using ProvHeaderCol = RenveFen.Framework.Model.Entities.ProvHeaderCol;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;
namespace RenveFen.Logic
{
    public static partial class ProvHeaderLogic
    {
        internal static bool IsProvisionalEditable(IRenveFenDbContext db, int provHeaderID, string[] roles)
        {
            bool output = false;
            try
            {
                var _provHeaderID = provHeaderID;
                var states = DatabaseSelector.SelectAllCalculationStates(db);

                // Single throws if no header has this ID, and the Include loads the company whose
                // flags decide editability.
                ProvHeader provheader = db.ProvHeader.Include(x => x.ProvTaxPeriod.ProvTaxYear.Company)
                    .Single(ph => ph.ProvHeaderID == _provHeaderID);
                // Preparers may edit only while the calculation is New or Needs Adjustments;
                // reviewers and approvers may edit only in their own requested state and only if
                // the company allows it. Any other role or state gives false.
                if ((roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)")) && (provheader.CalculationStateID == states.FilterByName("New").CalculationStateID || provheader.CalculationStateID == states.FilterByName("Needs Adjustments").CalculationStateID)) {output = true;}
                else if (roles.Contains("Reviewer") && provheader.ProvTaxPeriod.ProvTaxYear.Company.ReviewerCalculationEditable && provheader.CalculationStateID == states.FilterByName("Review Requested").CalculationStateID) {                   output = true;}
                else if (roles.Contains("Approver") && provheader.ProvTaxPeriod.ProvTaxYear.Company.ApproverCalculationEditable && provheader.CalculationStateID == states.FilterByName("Approval Requested").CalculationStateID) {output = true;        }
                else {output = false;}

                return output;
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, so callers see the original exception.
                throw;
            }
        }

#if OTHER_VERSION // the copy built is ProvHeaderLogic.CanApprove.cs
        public static async Task<CalculationApproval> CanApprove(IRenveFenDbContext db, int provHeaderID, string TargetCalculationStateName, LockInfo lockInfo)
        {
            // Get the CalculationStates
            var states = DatabaseSelector.SelectAllCalculationStates(db);

            // Get the ProvHeader
            ProvHeader provheader = db.ProvHeader.Include(x => x.ProvTaxPeriod.ProvTaxYear.Company)
                .Single(ph => ph.ProvHeaderID == provHeaderID);

            // New approval object
            var approval = new CalculationApproval();
            approval.Approved = false;

            // Moving from Review Requested to Approval Requested is always checked against review
            // rights, whatever the self-review setting.
            if (provheader.CalculationStateID == states.FilterByName("Review Requested").CalculationStateID && TargetCalculationStateName == states.FilterByName("Approval Requested").Name)
            {
                approval = await SecurityLogic.CanReview(db, provheader.ProvTaxPeriod.ProvTaxYear.Company.CompanyID, lockInfo);
            }
            else if ((provheader.CalculationStateID == states.FilterByName("Review Requested").CalculationStateID) && ((TargetCalculationStateName == states.FilterByName("Complete").Name || TargetCalculationStateName == states.FilterByName("Not Approved").Name))
                   && (provheader.ProvTaxPeriod.ProvTaxYear.Company.ReviewerSelfReviewEnabled == true || provheader.PreparerUserID != lockInfo.UserID))
            {
                approval = await SecurityLogic.CanReview(db, provheader.ProvTaxPeriod.ProvTaxYear.Company.CompanyID, lockInfo);
            }
            else if ((provheader.CalculationStateID == states.FilterByName("Approval Requested").CalculationStateID) && TargetCalculationStateName == "Not Approved")
            {
                approval = await SecurityLogic.CanReview(db, provheader.ProvTaxPeriod.ProvTaxYear.Company.CompanyID, lockInfo);
            }
            else if ((provheader.CalculationStateID == states.FilterByName("Approval Requested").CalculationStateID) && TargetCalculationStateName == states.FilterByName("Complete").Name
                   && (provheader.ProvTaxPeriod.ProvTaxYear.Company.ApproverSelfApproveEnabled == true || provheader.PreparerUserID != lockInfo.UserID))
            {
                approval = await SecurityLogic.CanApprove(db, provheader.ProvTaxPeriod.ProvTaxYear.Company.CompanyID, lockInfo);
            }
            else
            {
                // Admin users are allowed to bypass all approval steps
                if ((await SecurityLogic.CanApprove(db, provheader.ProvTaxPeriod.ProvTaxYear.Company.CompanyID, lockInfo)).approved)
                {
                    approval.Approved = true;
                    approval.message = "Admin bypass approved.";
                }
            }

            return approval;
        }
#endif

#if OTHER_VERSION // the copy built is ProvHeaderLogic.AddColumnAndMapping.cs; this one is written for another model (AddMappingtoTable, Queries, UpdateMappingTable exist nowhere)
        public static async Task AddMapping(IRenveFenDbContext db, int provHeaderID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            int colID;
            if (itemType == "Element")
            {
                ProvHeaderElementValue element = db.ProvHeaderElementValue.Single(x => x.ProvHeaderElementValueID == itemID);
                ProvHeaderElement headerElement = db.ProvHeaderElement.Single(x => x.ProvHeaderElementID == element.ProvHeaderElementID);
                Element elementObject = db.Element.Single(x => x.ElementID == headerElement.ElementID);
                // For elements the column ID is the ElementID itself, not a ProvHeaderElement ID.
                colID = elementObject.ElementID;
            }
            else
            {
                // Non-element items have no element column, so -1 is passed through as the column
                // ID.
                colID = -1;
            }
            await AddMappingtoTable(db, provHeaderID, itemType, itemID, row, colID, lockInfo);

            // If the uploaded value is for an element, update that element's description (which is used as the column header in many cases), so that the new description is replicated in the next provisional calculation.  This applies when the user uploads the original extract.
            if (itemType == "Element")
            {
                // Runs after the mapping is stored, so the query can see the newly uploaded value
                // when it picks the replacement header.
                SerializedCollection<Object> elementObjects = db.GetMethod.SELECT(db, Queries.replacenewheader, new QueryParameter("@workbookid", provHeaderID), new QueryParameter("@elementid", colID));
                if (elementObjects != null && elementObjects.Count > 0)
                {
                    // First() throws on an empty collection, so both a null and an empty result are guarded here.
                    if (elementObjects.First() is Element) {
                        Element element = (Element)elementObjects.First();
                        await UpdateDescription(db, element.ElementID, element.Description, lockInfo);
                    }
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is ProvHeaderLogic.ColumnAndSummaryQueries.cs; this one is written for another model (Queries, ProvHeaderElement exist nowhere)
        public static async Task<int> GetProvHeaderIdFromItem(IRenveFenDbContext db, int itemID)
        {
            SerializedCollection<Object> provHeaderColResults = db.GetMethod.SELECT(db, Queries.getProvHeaderIDFromItem, new QueryParameter("@ElementValueID", itemID));
            // Returns 0 when nothing matches or the first result is not a ProvHeaderElement, so 0
            // means not found.
            if (provHeaderColResults != null && provHeaderColResults.Count > 0 && provHeaderColResults.First() is ProvHeaderElement)
            {
                ProvHeaderElement provHeaderCol = (ProvHeaderElement)provHeaderColResults.First();
                return provHeaderCol.ProvHeaderID;
            }
            return 0;
        }
#endif

#if OTHER_VERSION // the copy built is ProvHeaderLogic.ColumnAndSummaryQueries.cs; this one is written for another model (ProvHeaderElement exists nowhere)
        public static async Task<int> GetProvHeaderIDFromRTCItem(IRenveFenDbContext db, int itemID)
        {
            ProvHeaderElementValue provHeaderElementValue = db.ProvHeaderElementValue.Find(itemID);
            // Find returns null for an unknown itemID, so reading ProvHeaderElementID here throws
            // before the null check below.
            ProvHeaderElement provHeaderElement = db.ProvHeaderElement.Find(provHeaderElementValue.ProvHeaderElementID);
            if (provHeaderElement != null)
            {
                return provHeaderElement.ProvHeaderID;
            }
            return 0;
        }
#endif

        public static int GetColumnIDFromValueID(IRenveFenDbContext db, int ValueID)
        {
            // -1 means no column value has this ID.
            int output = -1;
            ProvHeaderColValue colValue = db.ProvHeaderColValue.FirstOrDefault(x => x.ProvHeaderColValueID == ValueID);
            if (colValue != null)
            {
                output = colValue.ProvHeaderColID;
            }
            return output;
        }

#if NOT_YET_COMPILING // forwards to an UpdateEstimationType(..., int userID) overload that exists nowhere (no copy or sibling shows what selecting an estimation type for a group writes; the route's only caller is the unbuilt 003 src/UserControls/.../SummaryControl.CellChangesAndLayout.cs)
        public static async Task UpdateEstimationType(IRenveFenDbContext db, int provHeaderID, int groupID, int provEstimationTypeID, bool selected, LockInfo lockInfo)
        {
            await UpdateEstimationType(db, provHeaderID, groupID, provEstimationTypeID, selected, lockInfo.UserID);
        }
#endif

        public static bool DoesProvHeaderHaveRoyalties(IRenveFenDbContext db, int provHeaderID)
        {
            bool UseRoyalty = false;
            // First throws at any missing link in the header, period, year, company chain rather
            // than returning false.
            var header = db.ProvHeader.First(x => x.ProvHeaderID == provHeaderID);
            var taxperiod = db.ProvTaxPeriod.First(x => x.ProvTaxPeriodID == header.ProvTaxPeriodID);
            var taxyear = db.ProvTaxYear.First(x => x.ProvTaxYearID == taxperiod.ProvTaxYearID);
            if (db.Company.First(x => x.CompanyID == taxyear.CompanyID).UseRoyalty)
            {
                UseRoyalty = true;
            }
            return UseRoyalty;
        }

#if OTHER_VERSION // the copy built is ProvHeaderLogic.ColumnValueUpdates.cs; this one forwards to an UpdateUseInEstimate(..., int userID) overload that exists nowhere
        public static async Task UpdateUseInEstimate(IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID, bool selected, LockInfo lockInfo)
        {
            await UpdateUseInEstimate(db, provHeaderID, provEstimationTypeID, selected, lockInfo.UserID);
        }
#endif

#if OTHER_VERSION // the copy chosen is ProvHeaderLogic.SubmitAndEstimatedTax.cs (LogChange on the tracked header; waits on the tracer's TraceMethod(methodParams:)); this one calls a batch DbSet.Update with an entity
        public static async Task UpdateEstimatedTaxPayable(IRenveFenDbContext db, int provHeaderID, decimal estimatedTaxPayable, LockInfo lockInfo)
        {
            ProvHeader header = db.ProvHeader.Single(x => x.ProvHeaderID == provHeaderID);
            header.EstimatedTaxPayable = estimatedTaxPayable;
            header.ModifiedByUserID = lockInfo.UserID;
            header.DateModified = DateTime.Now;
            db.ProvHeader.Update(header);

            // The change is saved at once, with the caller's user recorded as modifier.
            db.SaveChanges();
        }
#endif

#if OTHER_VERSION // the copy built is ProvHeaderLogic.AddColumnAndMapping.cs; this one is written for another model (Queries, QuerySetParameter exist nowhere)
        public static async Task AddProvHeaderCol(IRenveFenDbContext db, int provHeaderID, string description, LockInfo lockInfo)
        {
            ProvHeaderCol provHeaderCol = new ProvHeaderCol();
            provHeaderCol.ProvHeaderID = provHeaderID;
            provHeaderCol.Description = description;
            provHeaderCol.Active = true;
            provHeaderCol.CreatedByUserID = lockInfo.UserID;
            provHeaderCol.DateCreated = DateTime.Now;
            provHeaderCol.ModifiedByUserID = lockInfo.UserID;
            provHeaderCol.DateModified = DateTime.Now;
            // The entity is added to the context but never saved here; the row is written by the
            // INSERT below, so a later SaveChanges on this context would insert a second column.
            db.ProvHeaderCol.Add(provHeaderCol);

            db.SetMethod.INSERT(db, Queries.insertprovheadercol, 
                new QuerySetParameter("@ProvHeaderID", provHeaderID), new QuerySetParameter("@Description", description), new QuerySetParameter("@Active", true),
                new QuerySetParameter("@CreatedByUserID", lockInfo.UserID), new QuerySetParameter("@DateCreated", DateTime.Now), new QuerySetParameter("@ModifiedByUserID", lockInfo.UserID),
                new QuerySetParameter("@DateModified", DateTime.Now));
        }
#endif

#if OTHER_VERSION // the copy built is ProvHeaderLogic.ColumnAndSummaryQueries.cs; this one is written for another model (Queries, QueryParameter exist nowhere)
        public static async Task DeleteProvHeaderCol(IRenveFenDbContext db, int provHeaderColID, LockInfo lockInfo)
        {
            SerializedCollection<Object> provHeaderCols = db.GetMethod.SELECT(db, Queries.getprovheadercol, new QueryParameter("@provheadercolid", provHeaderColID));
            if (provHeaderCols != null && provHeaderCols.Count > 0 && provHeaderCols.First() is ProvHeaderCol)
            {
                ProvHeaderCol provHeaderCol = (ProvHeaderCol)provHeaderCols.First();
                // Deleting only deactivates the column so its values stay in the database.
                provHeaderCol.Active = false;
                provHeaderCol.DateModified = DateTime.Now;
                provHeaderCol.ModifiedByUserID = lockInfo.UserID;
                db.ProvHeaderCol.Update(provHeaderCol);
                db.SaveChanges();
            }
        }
#endif

        public static void CheckProvisionalHeaderColForRoyaltySectionExists(IRenveFenDbContext db, int provHeaderColID, decimal value, LockInfo lockInfo)
        {
            var columns = db.ProvHeaderColValue.Where(x => x.ProvHeaderColID == provHeaderColID && x.Section == "Royalty Tax").ToList();
            // A column whose Royalty Tax rows do not number exactly 3 gets each missing estimation
            // type 1 to 3 added with the given value. Existing rows are never changed, and
            // duplicates are not removed.
            if (columns.Count() != 3)
            {
                var col = db.ProvHeaderCol.FirstOrDefault(x => x.ProvHeaderColID == provHeaderColID);

                for (int i = 1; i <= 3; i++)
                {
                    // Estimation type IDs 1, 2 and 3 are taken as the full set of royalty
                    // estimation types.
                    var ProvHeaderColValue = columns.FirstOrDefault(x => x.ProvEstimationTypeID == i);
                    if (ProvHeaderColValue == null)
                    {
                        var newValue = new ProvHeaderColValue();
                        newValue.Active = true;
                        newValue.ProvEstimationTypeID = i;
                        newValue.Section = "Royalty Tax";
                        newValue.Value = value;
                        newValue.ModifiedByUserID = lockInfo.UserID;
                        newValue.CreatedByUserID = lockInfo.UserID;
                        newValue.ProvHeaderColID = provHeaderColID;
                        newValue.DateCreated = DateTime.Now;
                        ProvHeaderColValue = newValue;
                        db.ProvHeaderColValue.Add(ProvHeaderColValue);
                        // Saves once per added row, so rows added before a failure stay.
                        db.SaveChanges();
                    }

                }
            }
        }

#if OTHER_VERSION // the copy built is ProvHeaderLogic.ColumnValueUpdates.cs; this one forwards to an UpdateProvHeaderColValue(..., int userID, string) overload that exists nowhere
        public static async Task UpdateProvHeaderColValue(IRenveFenDbContext db, int provHeaderColID, decimal value, string Section, LockInfo lockInfo)
        {
            await UpdateProvHeaderColValue(db, provHeaderColID, value, lockInfo.UserID, Section);
        }
#endif

        // Updates the description and CalculationState of the ProvHeader.
        // Returns the description of the CalculationState
#if OTHER_VERSION // the copy built is ProvHeaderLogic.SubmitAndEstimatedTax.cs; this one is written for another model (ClientChangeLogic, SendProvUploadCompleteEmail exist nowhere)
        public static async Task<string> SubmitForReview(IRenveFenDbContext db, int provHeaderID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            // Get the CalculationStates
            var states = DatabaseSelector.SelectAllCalculationStates(db);

            // Update the header
            ProvHeader provheader = db.ProvHeader.Include(x => x.ProvTaxPeriod.ProvTaxYear.Company).Single(ph => ph.ProvHeaderID == provHeaderID);
            CalculationState nextstate = null;
            // The company's two approval flags pick the path: both enabled goes New or Needs
            // Adjustments, then Review Requested, then Approval Requested, then Complete; one
            // enabled skips the other stage; neither goes straight to Complete.
            if (provheader.ProvTaxPeriod.ProvTaxYear.Company.ReviewerApprovalEnabled && provheader.ProvTaxPeriod.ProvTaxYear.Company.ApproverApprovalEnabled)
            {
                if (provheader.CalculationStateID == states.FilterByName("New").CalculationStateID || provheader.CalculationStateID == states.FilterByName("Needs Adjustments").CalculationStateID)
                {
                    provheader.CalculationStateID = states.FilterByName("Review Requested").CalculationStateID;
                    // nextstate is looked up by names that differ from the state IDs set here
                    // (Reviewer, Approver, Completed), so each of these names must exist among the
                    // calculation states for FilterByName to resolve.
                    nextstate = states.FilterByName("Reviewer");

                    await SendProvUploadCompleteEmail(db, provheader.ProvHeaderID, "Reviewer");
                }
                else if (provheader.CalculationStateID == states.FilterByName("Review Requested").CalculationStateID)
                {
                    provheader.CalculationStateID = states.FilterByName("Approval Requested").CalculationStateID;
                    nextstate = states.FilterByName("Approver");

                    await SendProvUploadReadyForApprovalEmail(db, provheader.ProvHeaderID);
                }
                else if (provheader.CalculationStateID == states.FilterByName("Approval Requested").CalculationStateID)
                {
                    // Unlike the other Complete transitions, this path sends no completion email.
                    provheader.CalculationStateID = states.FilterByName("Complete").CalculationStateID;
                    nextstate = states.FilterByName("Completed");
                    task = null;
                    msg = null;
                    attachments = null;
                }
            }
            else if (provheader.ProvTaxPeriod.ProvTaxYear.Company.ReviewerApprovalEnabled)
            {
                if (provheader.CalculationStateID == states.FilterByName("New").CalculationStateID || provheader.CalculationStateID == states.FilterByName("Needs Adjustments").CalculationStateID)
                {
                    provheader.CalculationStateID = states.FilterByName("Review Requested").CalculationStateID;
                    nextstate = states.FilterByName("Reviewer");

                    // When only reviewer approval is on, entering review sends the
                    // ready-for-approval email, not the reviewer email sent on the both-enabled
                    // path.
                    await SendProvUploadReadyForApprovalEmail(db, provheader.ProvHeaderID);
                }
                else if (provheader.CalculationStateID == states.FilterByName("Review Requested").CalculationStateID)
                {
                    provheader.CalculationStateID = states.FilterByName("Complete").CalculationStateID;
                    nextstate = states.FilterByName("Completed");
                    task = null;
                    msg = null;
                    attachments = null;

                    await SendProvUploadCompleteEmail(db, provheader.ProvHeaderID, "Reviewer");
                }
            }
            else if (provheader.ProvTaxPeriod.ProvTaxYear.Company.ApproverApprovalEnabled)
            {
                if (provheader.CalculationStateID == states.FilterByName("New").CalculationStateID || provheader.CalculationStateID == states.FilterByName("Needs Adjustments").CalculationStateID)
                {
                    provheader.CalculationStateID = states.FilterByName("Approval Requested").CalculationStateID;
                    nextstate = states.FilterByName("Approver");

                    await SendProvUploadReadyForApprovalEmail(db, provheader.ProvHeaderID);
                }
                else if (provheader.CalculationStateID == states.FilterByName("Approval Requested").CalculationStateID)
                {
                    provheader.CalculationStateID = states.FilterByName("Complete").CalculationStateID;
                    nextstate = states.FilterByName("Completed");
                    task = null;
                    msg = null;
                    attachments = null;

                    await SendProvUploadCompleteEmail(db, provheader.ProvHeaderID, "Preparer");
                }
            }
            else
            {
                provheader.CalculationStateID = states.FilterByName("Complete").CalculationStateID;
                nextstate = states.FilterByName("Completed");
                task = null;
                msg = null;
                attachments = null;

                await SendProvUploadCompleteEmail(db, provheader.ProvHeaderID, "Preparer");
            }
            if (nextstate == null)
            {
                throw new InvalidOperationException("No transition is available from the current calculation state.");
            }
            // This runs after every branch, so moving into Review Requested or Approval Requested
            // sends the ready-for-approval email a second time where the branch already sent it,
            // and a first time for the both-enabled New to Review Requested case.
            if (provheader.CalculationStateID == states.FilterByName("Approval Requested").CalculationStateID || provheader.CalculationStateID == states.FilterByName("Review Requested").CalculationStateID)
            {
                await SendProvUploadReadyForApprovalEmail(db, provheader.ProvHeaderID);
            }

            provheader.ModifiedByUserID = lockInfo.UserID;
            provheader.DateModified = DateTime.Now;
            db.ProvHeader.Update(provheader);
            db.SaveChanges();
            await ClientChangeLogic.LogChange(db, "SubmitForReview", "ProvHeader", provHeaderID, "", "", "", "", "", "", lockInfo.UserID);

            // Transitions to Complete clear task, msg and attachments, so reaching Complete never
            // creates a task; every other transition creates one from the caller's objects.
            if (task != null) { await TaskLogic.CreateTask(db, task, msg, attachments, lockInfo); }

            // nextstate is set only when a branch matches; a state with no transition for the
            // company's settings is rejected above, before the header is saved and logged.
            return nextstate.Description + " (" + nextstate.Name + ")";
        }
#endif
    }
}
