using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;

namespace RenveFen.Logic.CarbonX
{
	public class PeriodService : InternalGenericEditorService<PeriodDto, carbonx_Period>
	{
		public PeriodService(IRenveFenDbContext db, IMapper mapper) : base(db, mapper)
		{

		}

		protected override DbSet<carbonx_Period> GetTargetSet()
		{
			return DbContext.carbonx_Period;
		}

		public override async Task<DeleteObjectResult> DeleteItemAsync(PeriodDto item)
		{
			// Inputs are loaded with the period so they can be removed in the same save as the
			// period itself.
			var itemInDb = DbContext.carbonx_Period.Include(x => x.carbonx_PeriodInput).SingleOrDefault(x => x.Id == item.Id);
			if (itemInDb == null)
				return DeleteObjectResult.NotFound;

			// The inputs are removed before the period so that one save deletes both.
			DbContext.carbonx_PeriodInput.RemoveRange(itemInDb.carbonx_PeriodInput);
			DbContext.carbonx_Period.Remove(itemInDb);
			await DbContext.SaveChangesAsync();
			return DeleteObjectResult.OK;
		}

		public async Task<IEnumerable<CalculationStateChangeIssueDto>> CanMoveCalculationState(int periodId, bool forwardDirection)
		{
			var ret = new List<CalculationStateChangeIssueDto>();
			var period = await DbContext.carbonx_Period.Include(x => x.CalculationState).Include(x => x.carbonx_CompanyYear.Company).SingleAsync(x => x.Id == periodId);
			var calculationState = period.CalculationState;
			var companyUsesReviewStage = period.carbonx_CompanyYear.Company.IncludeReviewStage;

			return null;
		}

#if NOT_YET_COMPILING // CalculationStateIDs (Draft, Unfrozen, SubmittedForReview, Reviewed, SubmittedForApproval, ScientiallyFrozen) is declared nowhere and the code shows the id of none but Draft (1, the client's new period); no ids are invented
		public async Task<IEnumerable<CalculationStateChangeIssueDto>> MoveCalculationState(int periodId, bool forwardDirection, TaskMessagingInfomationDto taskMessagingInfomationDto, LockInfo lockInfo)
		{
			if (lockInfo == null)
				throw new ArgumentNullException(nameof(lockInfo));

			// The lock is acquired before the try block, so when acquiring it fails, the finally
			// block never runs and no screen lock is removed.
			await AccessLogic.GetLockOrFail(DbContext, lockInfo);
			string processPendingRequestsType = null;
			var warnings = new List<CalculationStateChangeIssueDto>();

			try
			{
				var period = await DbContext.carbonx_Period.Include(x => x.CalculationState).Include(x => x.carbonx_CompanyYear.Company).SingleAsync(x => x.Id == periodId);
				var calculationState = period.CalculationState;
				var companyUsesReviewStage = period.carbonx_CompanyYear.Company.IncludeReviewStage;

				var emailSubject = string.Empty;
				var emailMessage = string.Empty;

				processPendingRequestsType = string.Empty;

				if (forwardDirection)
				{
					switch (calculationState.CalculationStateID)
					{
						// Draft and Unfrozen take the same forward route, either into review or
						// straight to approval, depending on the company setting.
						case (int)CalculationStateIDs.Draft:
						case (int)CalculationStateIDs.Unfrozen:
							if (companyUsesReviewStage)
							{
								var hadPreviousReviewRequest = await DbContext.CalculationStateHistory.AnyAsync(x =>
									x.CarbonTaxPeriodId == periodId
									&& x.NewStateID == (int)CalculationStateIDs.SubmittedForReview);

								period.CalculationStateId = (int)CalculationStateIDs.SubmittedForReview;

								emailSubject = $"Review {(hadPreviousReviewRequest ? "Re-" : string.Empty)}Requested";
								emailMessage = $"Please review{Environment.NewLine}{Environment.NewLine}- ##UserFirstName## ##UserLastName##";
							}
							else
							{
								var hadPreviousApprovalRequest = await DbContext.CalculationStateHistory.AnyAsync(x =>
									x.CarbonTaxPeriodId == periodId
									&& x.NewStateID == (int)CalculationStateIDs.SubmittedForApproval);

								period.CalculationStateId = (int)CalculationStateIDs.SubmittedForApproval;

								emailSubject = $"Approval {(hadPreviousApprovalRequest ? "Re-" : string.Empty)}Requested";
								emailMessage = $"Please approve{Environment.NewLine}{Environment.NewLine}- ##UserFirstName## ##UserLastName##";
							}
							break;

						case (int)CalculationStateIDs.SubmittedForReview:
							processPendingRequestsType = "SFR";
							emailSubject = "##CalcName## Reviewed";
							emailMessage = "Reviewed by ##UserFirstName## ##UserLastName##";
							period.CalculationStateId = (int)CalculationStateIDs.Reviewed;
							break;

						case (int)CalculationStateIDs.Reviewed:

							var hadPreviousApproval = await DbContext.CalculationStateHistory.AnyAsync(x =>
								x.CarbonTaxPeriodId == periodId
								&& x.NewStateID == (int)CalculationStateIDs.SubmittedForApproval);

							period.CalculationStateId = (int)CalculationStateIDs.SubmittedForApproval;

							emailSubject = $"Approval {(hadPreviousApproval ? "Re-" : string.Empty)}Requested";
							emailMessage = $"Please approve{Environment.NewLine}{Environment.NewLine}- ##UserFirstName## ##UserLastName##";
							break;

						case (int)CalculationStateIDs.SubmittedForApproval:
							processPendingRequestsType = "SFA";
							emailSubject = "##CalcName## Approved";
							emailMessage = "Approved by ##UserFirstName## ##UserLastName##";
							period.CalculationStateId = (int)CalculationStateIDs.ScientiallyFrozen;
							break;

						// Any state without a forward transition, such as ScientiallyFrozen,
						// throws; the lock is still released by the finally block when it is
						// once-off.
						default:
							throw new InvalidOperationException("No valid state transition");
					}
				}
				else
				{
					switch (calculationState.CalculationStateID)
					{
						case (int)CalculationStateIDs.SubmittedForReview:
							processPendingRequestsType = "SFR";
							emailSubject = "##CalcName## - Needs adjustments";
							emailMessage = "Rejected by ##UserFirstName## ##UserLastName##";
							period.CalculationStateId = (int)CalculationStateIDs.Draft;
							break;

						// Unfreezing sets no request type and no message text, so only a
						// confirmation message passed in by the caller is sent.
						case (int)CalculationStateIDs.ScientiallyFrozen:
							period.CalculationStateId = (int)CalculationStateIDs.Unfrozen;
							break;

						case (int)CalculationStateIDs.SubmittedForApproval:
							processPendingRequestsType = "SFA";
							// Rejecting an approval goes back to Reviewed when the company uses
							// the review stage, otherwise back to Draft, matching the forward
							// route into SubmittedForApproval.
							period.CalculationStateId = companyUsesReviewStage ? (int)CalculationStateIDs.Reviewed : (int)CalculationStateIDs.Draft;
							emailSubject = "##CalcName## - Needs adjustments";
							emailMessage = "Rejected by ##UserFirstName## ##UserLastName##";
							break;

						default:
							throw new InvalidOperationException("No valid state transition");
					}
				}

				// The history row records both states and the user, and the re-request checks
				// query it for earlier SubmittedForReview or SubmittedForApproval entries to
				// choose between "Requested" and "Re-Requested".
				DbContext.CalculationStateHistory.Add(new CalculationStateHistory
				{
					CarbonTaxPeriodId = periodId,
					PreviousStateID = calculationState.CalculationStateID,
					NewStateID = period.CalculationStateId,
					ChangedUserID = lockInfo.UserID

				});

				// User details are fetched only when a template holds a user placeholder; the
				// match on the last name stops before its closing ##, and the Replace calls still
				// need the full token.
				if (emailSubject.Contains("##UserFirstName##")
					|| emailSubject.Contains("##UserLastName")
					|| emailMessage.Contains("##UserFirstName##")
					|| emailMessage.Contains("##UserLastName"))
				{
					var userInfo = DbContext.User.FilterItem(lockInfo.UserID);
					emailSubject = emailSubject.Replace("##UserFirstName##", userInfo.FirstName);
					emailSubject = emailSubject.Replace("##UserLastName##", userInfo.LastName);
					emailMessage = emailMessage.Replace("##UserFirstName##", userInfo.FirstName);
					emailMessage = emailMessage.Replace("##UserLastName##", userInfo.LastName);
				}

				var sendErrors = new List<string>();

				if (processPendingRequestsType != string.Empty)
				{
					// Only open tasks tied to this period and of the matching request type ("SFR"
					// or "SFA") are answered; every other transition leaves the type empty and
					// skips this loop.
					var currentRequests = DbContext.TaskHeader.Include(x => x.TaskMessage).Where(x => !x.IsDone && x.AssociatedHeaderID == periodId && x.TaskType == processPendingRequestsType).ToList();
					foreach (var request in currentRequests)
					{
						// ##CalcName## is replaced on the shared subject and text, so once the
						// first request fills it in, later requests reuse that first name rather
						// than their own.
						emailSubject = emailSubject.Replace("##CalcName##", request.AssociatedCalculation);
						emailMessage = emailMessage.Replace("##CalcName##", request.AssociatedCalculation);

						// Requests without a sender have no recipient for a reply, so they are
						// skipped after the name substitution has already happened.
						if (!request.SenderID.HasValue)
							continue;

						// The caller's own header receives the caller's message and attachments in
						// place of the generated reply.
						if (request.TaskHeaderID == taskMessagingInfomationDto.TaskHeader.ID && taskMessagingInfomationDto.TaskMessage != null)
						{
							// This is the same header as the one that was
							// just approved/rejected, so we need to send the
							// User's confirmation message
							sendErrors.Add(await MessageLogic.SendMessage(DbContext, request.TaskHeaderID, taskMessagingInfomationDto.TaskMessage, taskMessagingInfomationDto.TaskMessageAttachments, lockInfo));
							continue;
						}

						// We need to reply to the last received message from
						// the requester so they know their request was approved
						var lastRequesterMessage = request.TaskMessage.OrderByDescending(x => x.DateModified).FirstOrDefault(m => !m.ResponseTo.HasValue);
						if (lastRequesterMessage == null)
							continue;

						var replyMessage = new RenveFen.Data.TaskMessage
						{
							RecipientID = request.SenderID.Value,
							ResponseTo = lastRequesterMessage.TaskMessageID,
							IsAutoGenerated = true,
							Subject = emailSubject,
							Text = emailMessage
						};

						sendErrors.Add(await MessageLogic.SendMessage(DbContext, request.TaskHeaderID, replyMessage, null, lockInfo));
					}
				}
				else if (taskMessagingInfomationDto.TaskMessage != null)
				{
					// There was no request to approve/disapprove, this
					// probably came from the inbox, send the confirm message
					sendErrors.Add(await MessageLogic.SendMessage(DbContext, taskMessagingInfomationDto.TaskHeader.ID, taskMessagingInfomationDto.TaskMessage, taskMessagingInfomationDto.TaskMessageAttachments, lockInfo));
				}

				// A failed send becomes a warning and does not block the state change.
				if (sendErrors.Any())
					warnings.AddRange(sendErrors.Select(x => new CalculationStateChangeIssueDto(IssueSeverity.Warning, $"RenveFen was unable to send one or more emails because of the following issue: {x}", null)));

				// The state change, the history row and anything the message calls add to the
				// context are saved together only here, after every send has been attempted.
				await DbContext.SaveChangesAsync();

				// Callers get null rather than an empty list when every message went out.
				return !warnings.Any() ? null : warnings;
			}
			finally
			{
				// A once-off lock is released whether the move succeeds or throws.
				if (lockInfo.OnceOff)
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(DbContext, lockInfo);
			}
		}
#endif

		protected override async Task OnNewItemCreated(carbonx_Period item)
		{
			await base.OnNewItemCreating(item);
		}
	}
}
