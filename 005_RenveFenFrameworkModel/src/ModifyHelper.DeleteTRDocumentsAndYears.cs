/*
 * Removes a company's tax-year data through extension methods on IRenveFenDbContext. Each method
 * builds a query for one table's rows and passes it to RemoveRange together with that table's set.
 * The document, item, rebate and DTC tables carry no company column, so they are matched by
 * joining on TRYearID to TRYear and filtering on its CompanyID. Those joins find rows only while
 * the company's TRYear rows still exist, so those methods belong before DeleteTRYearsByCompany. A
 * company with no TRYear rows yields empty queries.
 */
using System.Data.Entity;
using System.Linq;

namespace RenveFen.Framework.Model
{
	public static partial class ModifyHelper
	{
		public static void DeleteTRDocumentsByCompany(this IRenveFenDbContext db, int companyId)
		{
			// The inner join drops documents whose TRYearID has no TRYear row, so those are never
			// selected for any company.
			db.RemoveRange(from trd in db.TRDocument
						   join txry in db.TRYear on trd.TRYearID equals txry.TRYearID
						   where txry.CompanyID == companyId
						   select trd, db.TRDocument);
		}

		public static void DeleteTRDocumentItemsByCompany(this IRenveFenDbContext db, int companyId)
		{
			db.RemoveRange(from trdi in db.TRDocumentItem
						   join txry in db.TRYear on trdi.TRYearID equals txry.TRYearID
						   where txry.CompanyID == companyId
						   select trdi, db.TRDocumentItem);
		}

		public static void DeleteTRFixedRebatesByCompany(this IRenveFenDbContext db, int companyId)
		{
			db.RemoveRange(from trfr in db.TRFixedRebate
						   join txry in db.TRYear on trfr.TRYearID equals txry.TRYearID
						   where txry.CompanyID == companyId
						   select trfr, db.TRFixedRebate);
		}

		public static void DeleteTRDTCItemsByCompany(this IRenveFenDbContext db, int companyId)
		{
			db.RemoveRange(from trdti in db.TRDTCItem
						   join txry in db.TRYear on trdti.TRYearID equals txry.TRYearID
						   where txry.CompanyID == companyId
						   select trdti, db.TRDTCItem);
		}

		public static void DeleteTRYearsByCompany(this IRenveFenDbContext db, int companyId)
		{
			// The history rows are matched through the same TRYear rows that the next step
			// removes, so they are gathered first while the join can still find them.
			db.RemoveRange(from history in db.CalculationStateHistory
						   join tryear in db.TRYear on history.TRYearID equals tryear.TRYearID
						   where tryear.CompanyID == companyId
						   select history, db.CalculationStateHistory);

			// TRYear holds CompanyID itself, so no join is needed here.
			db.RemoveRange(from txry in db.TRYear
						   where txry.CompanyID == companyId
						   select txry, db.TRYear);
		}
	}
}
