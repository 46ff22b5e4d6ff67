/*
 * Marks every workflow checklist item as validated on the comments stored for a tax period's
 * current calculation state, reporting progress as it goes. The state name comes from the period's
 * calculation header. Matching comment rows are loaded, and each row's JSON WorkflowLog is
 * deserialized, updated and re-serialized in place. One progress update per comment goes through
 * the shared wait-operation channel, and the database is saved once at the end, only if some log
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;
using static RenveFen.Utilities.Comments.CommentItemDto;
using System.Data.Entity;

namespace RenveFen.Logic.Comments
{
	public static partial class CommentsLogic
	{
		/// <summary>
		/// Single throws if the period has no calculation header or more than one.
		/// </summary>
		public static async Task ValidateAllCommentsForCurrentState(IRenveFenDbContext db, int taxPeriodId)
		{
			WaitOperationUpdateChannel waitOpUpChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

			// Get current state name
			var currentStateName = db.CalcHeader.Include(x => x.CalculationState).Single(x => x.TaxPeriodId == taxPeriodId).CalculationState.StateName;

			// Get all comments recorded for the current state
			List<CommentStoreItems> comments = db.CommentStoreItems.Where(x => x.TaxPeriodID == taxPeriodId && x.CalculationState == currentStateName).ToList();


			MeasuredWaitOperationTask waitOpMeasured = new MeasuredWaitOperationTask("Validating comments...", string.Empty, comments.Count, 0);
			await waitOpUpChannel.SendUpdateAsync(waitOpMeasured);
			bool anyUpdatesMade = false;

			int i = 0;
			foreach (CommentStoreItems comment in comments)
			{
				++i;
				await waitOpUpChannel.SendUpdateAsync(waitOpMeasured.UpdateTask(comment.ItemName, i));

				// Comments without a log are skipped but still count toward progress, since i was
				// already incremented.
				if (string.IsNullOrEmpty(comment.WorkflowLog)) continue;
				var checkList = JsonConvert.DeserializeObject<List<CheckListItemDef>>(comment.WorkflowLog);

				// An empty list or a fully validated list is left as it is, so a log is only
				// rewritten when at least one item is unvalidated.
				if (checkList.Count > 0 && checkList.All(x => x.Validated) == false)
				{
					foreach (var checkListItem in checkList)
						checkListItem.Validated = true;

					string json = JsonConvert.SerializeObject(checkList);
					comment.WorkflowLog = json;
					anyUpdatesMade = true;
				}
			}

			if (anyUpdatesMade)
				await db.SaveChangesAsync();
		}
	}
}
