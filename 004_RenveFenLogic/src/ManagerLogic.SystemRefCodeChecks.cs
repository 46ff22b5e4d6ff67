 /*
  * Answers feature switches from reference codes stored in the database. Five of the checks pass a
  * date and a fixed code name to IsDateForSystemRefCodeValid, which fetches that code's start date
  * and compares against it. The designated-entities switch instead reads a boolean setting from
  * the System Defaults type. Each method does its own async lookup and shares no state.
  */
 using System;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Threading.Tasks;
using System.ServiceModel;
using System.IdentityModel.Metadata;
using Z.EntityFramework.Plus;
using System.Transactions;
using MoreLinq;

using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;


namespace RenveFen.Logic
{
	public static partial class ManagerLogic
	{

		// SystemCode
		public static async Task<bool> IsDateForSystemRefCodeValid(IRenveFenDbContext db, DateTime date, string code)
		{
			var validFrom = await GetDateForSystemRefCode(db, code);
			// The boundary is inclusive, so a date equal to the start date counts as valid.
			return date >= validFrom;
		}


		// SystemDefault
		public static async Task<bool> IsDesignatedEntitiesEnabled(IRenveFenDbContext db)
		{
			string code = "Enable Designated Entities";
			var refcode = await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", code);
			// A missing record, a blank code, or a value that bool.TryParse rejects all fall
			// through to false. bool.TryParse accepts true or false in any letter case.
			if (!string.IsNullOrWhiteSpace(refcode?.Code) && bool.TryParse(refcode.Value, out var val))
			{
				return val;
			}
			return false;
		}


		// Combination Date / System Code
		public static async Task<bool>
		IsRoyaltyValid(IRenveFenDbContext db, DateTime? date)
		{
			// A null date is treated as not valid and returns before any database lookup.
			if (!date.HasValue) return false;
			return await IsDateForSystemRefCodeValid(db, date.Value, "Royalties Valid From");
		}

		public static async Task<bool>
		IsRoyaltyCurrentlyAvailable(IRenveFenDbContext db)
		{
			// DateTime.Now gives the server's local time, not UTC, so the check uses the local
			// clock.
			DateTime dateOfQuery = DateTime.Now;
			return await IsDateForSystemRefCodeValid(db, dateOfQuery, "Royalties Valid From");
		}

		public static async Task<bool>
		IsFCValid(IRenveFenDbContext db, DateTime date)
		{
			return await IsDateForSystemRefCodeValid(db, date, "Foreign Currencies Valid From");
		}

		public static async Task<bool>
		IsCICRateValid(IRenveFenDbContext db, DateTime date)
		{
			return await IsDateForSystemRefCodeValid(db, date, "CIC Rate and Isolation Valid From");
		}

		public static async Task<bool>
		IsNewJnlMethodValid(IRenveFenDbContext db, DateTime date)
		{
			return await IsDateForSystemRefCodeValid(db, date, "New Journalling Method Valid From");
		}
	}
}
