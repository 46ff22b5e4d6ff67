/*
 * Extension methods that narrow in-memory sequences of template, user-group, task and user
 * entities by an integer or name key. List filters return every match; single-item lookups use
 * SingleOrDefault, so they give null when nothing matches and throw InvalidOperationException when
 * two items share the key.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Framework.Model
{
	public static partial class EnumerableFilter
	{
		private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = GetLogger(typeof(EnumerableFilter));

		public static List<TemplateItem> FilterByGroup(this IEnumerable<TemplateItem> items, int templateGroupID)
		{
			// Distinct drops items that are equal under TemplateItem's own Equals and GetHashCode.
			return items.Where(i => i.TemplateGroupID == templateGroupID)
						.Distinct().ToList();
		}	

		public static TemplateItem FilterBySequence(this IEnumerable<TemplateItem> items, int sequence)
		{
			// A missing sequence yields a new TemplateItem instead of null, so callers need no
			// null check.
			return items.Where(i => i.Sequence == sequence)
						.SingleOrDefault() ?? new TemplateItem();
		}

		public static UserUserGroup FilterItem(this IEnumerable<UserUserGroup> items, int userUserGroupID)
		{
			return items.Where(u => u.UserUserGroupID == userUserGroupID)
						.SingleOrDefault();
		}

		public static List<UserUserGroup> FilterByUserGroup(this IEnumerable<UserUserGroup> items, int userGroupID)
		{
			return items.Where(u => u.UserGroupID == userGroupID)
						.ToList();
		}

		public static List<TaskHeader> FilterByCalculation(this IEnumerable<TaskHeader> items, int calculationID)
		{
			// The calculation ID is matched against AssociatedHeaderID.
			return items.Where(t => t.AssociatedHeaderID == calculationID)
						.ToList();
		}

		public static CompanyUserGroup FilterItem(this IEnumerable<CompanyUserGroup> items, int companyUserGroupID)
		{
			return items.Where(c => c.CompanyUserGroupID == companyUserGroupID)
						.SingleOrDefault();
		}

		public static List<CompanyUserGroup> FilterByUserGroup(this IEnumerable<CompanyUserGroup> items, int userGroupID)
		{
			return items.Where(c => c.UserGroupID == userGroupID)
						.ToList();
		}

		public static User FilterItem(this IEnumerable<User> items, int userID)
		{
			return items.Where(u => u.UserID == userID)
						.SingleOrDefault();
		}

		public static User FilterItem(this IEnumerable<User> items, string userName)
		{
			// The string == comparison is ordinal and case-sensitive, so "Admin" does not match
			// "admin".
			return items.Where(u => u.UserName == userName)
						.SingleOrDefault();
		}
	}
}
