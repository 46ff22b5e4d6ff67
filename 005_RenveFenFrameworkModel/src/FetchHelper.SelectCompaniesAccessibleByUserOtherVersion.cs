/*
 * Collects the companies a user can reach: those tied to any of the user's groups, fetched
 * name-sorted and de-duplicated by the database, plus unlinked companies the user created,
 * appended after them.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using MoreLinq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Exceptions;
using RenveFen.Tracer.Logging;
using RenveFen.Utilities.ExtensionMethods;

namespace RenveFen.Framework.Model
{
	public static partial class FetchHelper
	{
		#region Private Properties

		private static ILogger logger = LogManager.GetLogger(typeof(FetchHelper));

		#endregion

		#region Public Methods

		public static async Task<List<Company>> SelectCompaniesAccessibleByUser(IRenveFenDbContext db, int userID)
		{
			// A company reached through two of the user's groups produces two joined rows, which
			// Distinct collapses before sorting.
			var companies = await db.Company.Join(db.CompanyUserGroup, c => c.CompanyID, cug => cug.CompanyID, (company, companyUserGroup) => new { company, companyUserGroup })
				.Join(db.UserUserGroup, arg => arg.companyUserGroup.UserGroupID, uug => uug.UserGroupID, (arg, userUserGroup) => new { arg.company, arg.companyUserGroup, userUserGroup })
				.Join(db.User, arg => arg.userUserGroup.UserID, u => u.UserID, (arg, user) => new { arg.company, arg.companyUserGroup, arg.userUserGroup, user })
				.Where(x => x.user.UserID == userID)
				.Select(x => x.company)
				.Distinct()
				.OrderBy(x => x.CompanyName)
				.ToListAsync();

			// A created company that has group links is left out here, so it appears only if the
			// user belongs to one of its groups.
			var createdCompanies = await db.Company.Where(x => x.CreatedByUserID == userID && x.CompanyUserGroup.Count == 0).ToListAsync();
			companies.AddRange(createdCompanies);

			// DistinctBy keeps first occurrences, so the name order holds and created companies
			// stay unsorted at the end.
			return companies.DistinctBy(x => x.CompanyID).ToList();
		}

		#endregion
	}
}
