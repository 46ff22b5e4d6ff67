/*
 * Extension methods on IRenveFenDbContext that read task headers, task messages and user settings.
 * The list methods run named SQL constants through Database.SqlQuery, which materializes rows that
 * the context does not track. The Track methods run SQL through the entity set's SqlQuery, so the
 * returned entity is tracked and edits to it can be saved. Single-row lookups return a new, empty
 * instance instead of null when nothing matches.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using RenveFen.Framework.Model.Entities;


namespace RenveFen.Framework.Model
{
	public static partial class DatabaseSelector
	{
		public static List<TaskHeader> SelectTaskHeadersBySenderOrRecipient(this IRenveFenDbContext db, int userID)
		{
			// The user ID is bound as the query's only positional parameter, and ToList runs the
			// query before the method returns.
			List<TaskHeader> list = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_BY_SENDER_RECIPIENT_USER, new object[1] { userID }).ToList();
			return list;
		}

		public static List<TaskHeader> SelectTaskHeadersSubmittedForReview(this IRenveFenDbContext db)
		{
			List<TaskHeader> list = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_NOT_DONE_SUBMITTED_FOR_REVIEW).ToList();
			return list;
		}

		public static List<TaskHeader> SelectTaskHeadersSubmittedForReviewByCalculation(this IRenveFenDbContext db, int calculationID)
		{
			// Each calculation-scoped variant binds just the calculation ID; the SQL constant
			// decides which status filter applies.
			List<TaskHeader> list = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_ACCRUAL_NOT_DONE_SUBMITTED_FOR_REVIEW_BY_HEADER, new object[1] { calculationID }).ToList();
			return list;
		}

		public static List<TaskHeader> SelectTaskHeadersSubmittedForReviewOrApprovalByCalculation(this IRenveFenDbContext db, int calculationID)
		{
			List<TaskHeader> list = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_ACCRUAL_NOT_DONE_SUBMITTED_FOR_REVIEW_OR_APPROVAL_BY_HEADER, new object[1] { calculationID }).ToList();
			return list;
		}

		public static List<TaskHeader> SelectTaskHeadersSubmittedForApprovalByCalculation(this IRenveFenDbContext db, int calculationID)
		{
			List<TaskHeader> list = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_ACCRUAL_NOT_DONE_SUBMITTED_FOR_APPROVAL_BY_HEADER, new object[1] { calculationID }).ToList();
			return list;
		}

		public static List<TaskHeader> SelectTaskHeadersProvSubmittedForReviewByProvHeader(this IRenveFenDbContext db, int calculationID)
		{
			List<TaskHeader> list = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_PROVISIONAL_NOT_DONE_SUBMITTED_FOR_REVIEW_BY_HEADER, new object[1] { calculationID }).ToList();
			return list;
		}

		public static List<TaskHeader> SelectTaskHeadersTRSubmittedForReviewByCalculation(this IRenveFenDbContext db, int calculationID)
		{
			List<TaskHeader> list = db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_TR_NOT_DONE_SUBMITTED_FOR_REVIEW_BY_HEADER, new object[1] { calculationID }).ToList();
			return list;
		}

		public static TaskHeader TrackTaskHeader(this IRenveFenDbContext db, System.Guid taskHeaderID)
		{
			// SingleOrDefault throws if the query yields more than one row, and an empty result
			// gives a default-valued TaskHeader, so callers cannot test for null to detect a
			// missing ID.
			TaskHeader taskHeader = db.TaskHeader.SqlQuery(TASKHEADER_SELECT, new object[1] { taskHeaderID }).SingleOrDefault() ?? new TaskHeader();
			return taskHeader;
		}

		public static List<TaskMessage> SelectTaskMessagesByTaskHeader(this IRenveFenDbContext db, System.Guid taskHeaderID)
		{
			// Messages come back untracked, so editing them here will not be saved by the context.
			List<TaskMessage> list = db.Database.SqlQuery<TaskMessage>(TASKMESSAGES_SELECT_BY_TASKHEADER, new object[1] { taskHeaderID }).ToList();
			return list;
		}

		public static TaskMessage TrackTaskMessage(this IRenveFenDbContext db, System.Guid taskMessageID)
		{
			TaskMessage taskMessage = db.TaskMessage.SqlQuery(TASKMESSAGE_SELECT, new object[1] { taskMessageID }).SingleOrDefault() ?? new TaskMessage();
			return taskMessage;
		}

		public static List<UserSetting> SelectAllUserSettings(this IRenveFenDbContext db)
		{
			// Enumerates the whole UserSetting set through the context, so every loaded row is
			// tracked.
			List<UserSetting> list = db.UserSetting.ToList();
			return list;
		}

		public static UserSetting SelectUserSetting(this IRenveFenDbContext db, int userSettingID)
		{
			// When the ID is missing, the new UserSetting is not attached to the context.
			UserSetting userSetting = db.UserSetting.SingleOrDefault(x => x.UserSettingID == userSettingID) ?? new UserSetting();
			return userSetting;
		}
	}
}
