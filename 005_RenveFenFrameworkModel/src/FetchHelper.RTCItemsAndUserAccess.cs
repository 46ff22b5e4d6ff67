using Audit.Core;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
	public static partial class FetchHelper
	{
		#region METHODS

		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static List<TRReviewCommentItem>	SelectTRReviewCommentItemsByTRYear(this IRenveFenDbContext db, int trYearID)
		{
			return (from			item in db.TRReviewCommentItem.AsNoTracking()
					join			rc in db.TRReviewComment.AsNoTracking()
					on				item.TRReviewCommentID equals rc.TRReviewCommentID
					where			rc.TRYearID == trYearID
					orderby			item.Sequence
					select			item).ToList();
		}

		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static List<TRReviewCommentItem> TrackTRReviewCommentItemsByTRYear(this IRenveFenDbContext db, int trYearID)
		{
			// Unlike the Select variant, this query leaves AsNoTracking off, so the context tracks
			// the returned items and saves changes made to them.
			return (from			item in db.TRReviewCommentItem
					join			rc in db.TRReviewComment
					on				item.TRReviewCommentID equals rc.TRReviewCommentID
					where			rc.TRYearID == trYearID
					orderby			item.Sequence
					select			item).ToList();
		}

		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static List<TRRTCItem>		SelectTRRTCItemsByHeaderGroupAndSequence(this IRenveFenDbContext db, int trRTCHeaderID, string calculationGroupCode, int sequence)
		{
			// EF passes these values as positional parameters, in this order, to the SQL text.
			return db.Database.SqlQuery<TRRTCItem>(TRRTCITEMS_SELECT_BY_TRRTCHEADER_CALCGROUP_SEQUENCE, trRTCHeaderID, calculationGroupCode, sequence).ToList();
		}

		/// <summary>
		/// The untracked RTC items of the header in the calculation group with the given code whose calculation item has the
		/// given display text.
		/// </summary>
		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static List<RTCItem>		SelectRTCItemsByHeaderGroupAndItemDisplayText(this IRenveFenDbContext db, int rtcHeaderID, string calculationGroupCode, string calculationItemDisplayText)
		{
			return System.Data.Entity.QueryableExtensions.AsNoTracking(db.RTCItem.Where(x =>
					x.RTCHeaderID == rtcHeaderID &&
					x.CalculationGroup.GroupCode == calculationGroupCode &&
					x.CalculationItem.DisplayText == calculationItemDisplayText)).ToList();
		}

		/// <summary>
		/// The untracked RTC items of the header in the calculation group with the given code whose calculation item has the
		/// given sequence (as SelectTRRTCItemsByHeaderGroupAndSequence does for TR RTC items).
		/// </summary>
		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static List<RTCItem>		SelectRTCItemsByHeaderGroupAndSequence(this IRenveFenDbContext db, int rtcHeaderID, string groupCode, int sequence)
		{
			return System.Data.Entity.QueryableExtensions.AsNoTracking(db.RTCItem.Where(x =>
					x.RTCHeaderID == rtcHeaderID &&
					x.CalculationItemID != null &&
					x.CalculationGroup.GroupCode == groupCode &&
					x.CalculationItem.Sequence == sequence)).ToList();
		}

		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static TRYear						SelectTRYearNextByTRYear(this IRenveFenDbContext db, TRYear trYear)
		{
			// When no later year exists, this returns an empty TRYear, not null, so callers check
			// its fields instead of testing for null. The next year is the earliest one whose
			// StartDate is after this year's StartDate.
			return db.SelectTRYearsByCompany(trYear.CompanyID).Where(p => p.StartDate > trYear.StartDate).OrderBy(p => p.StartDate).FirstOrDefault() ?? new TRYear();
		}

#if OTHER_VERSION // other version of SelectTRYearsForGroupByCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.RTLOpeningBalanceAndTRYearsForGroup.cs
		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static async Task<List<TRYear>>		SelectTRYearsForGroupByCompany(this IRenveFenDbContext db, int companyID)
		{
			return	await Task.Run(() =>
			{
				return  (	from	ty in db.TRYear
							where	ty.CompanyID			== companyID	&&
									ty.CorporateYear		&&
									!ty.CorporateYearStub
							orderby	ty.StartDate descending
							select	ty).ToList();
			});
		}
#endif

#if OTHER_VERSION // other version of SelectTRYearsForGroupByCompanyAndDateRange (its body is written for the other entity set); the copy built is the one in FetchHelper.RTLOpeningBalanceAndTRYearsForGroup.cs
		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static async Task<List<TRYear>>		SelectTRYearsForGroupByCompanyAndDateRange(this IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate)
		{
			return	await Task.Run(() =>
			{
				// Only years that contain the whole range match: a year from Jan 1 to Dec 31
				// matches Mar 1 to Jun 30, but a range that runs past the year's EndDate does not.
				return  (	from	ty in db.TRYear
							where	ty.CompanyID			== companyID	&&
									ty.CorporateYear		&&
									!ty.CorporateYearStub	&&
									ty.StartDate			<= startDate	&&
									endDate					<= ty.EndDate
							orderby	ty.StartDate descending
							select	ty).ToList();
			});
		}
#endif

		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static List<User>					SelectUsersAccessibleByUserGroups(this IRenveFenDbContext db, IEnumerable<int> userGroupIDs)
		{
			// Aggregate without a seed throws InvalidOperationException when userGroupIDs is
			// empty, so callers must pass at least one ID. For IDs 3, 7 and 9 the result is "3, 7,
			// 9".
			var			userGroupList	= userGroupIDs.Select(ug => ug.ToString()).Aggregate((a, b) => string.Format("{0}, {1}", a, b));
			// The joined IDs are placed into the SQL text by string.Format, so the
			// USERS_SELECT_FOR_USERGROUPS text must contain a {0} placeholder where the list
			// belongs.
			var			sql				= string.Format(USERS_SELECT_FOR_USERGROUPS, userGroupList);

			return db.Database.SqlQuery<User>(sql).ToList();
		}

		[Trace(Options = TracerOption.AllOptions, Level = TraceLevel.Every, Verbosity = TraceLevel.ExitingOnly)]
		public static async Task<List<UserGroup>>	SelectUserGroupsAccessibleByUser(this IRenveFenDbContext db, int userID)
		{
			return await Task.Run(() =>
			{
				return (from u in db.User
						join uug in db.UserUserGroup
						on u.UserID equals uug.UserID
						where u.UserID == userID
						select uug.UserGroup).ToList();
			});
		}
		#endregion
	}
}
