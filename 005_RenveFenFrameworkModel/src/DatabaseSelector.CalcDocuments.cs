/*
 * Extension methods on the database context read tax calculation documents and their items,
 * filtered by tax period and optionally by calculation type, calculation group or calculation
 * item. The Select methods use AsNoTracking and return detached lists meant for reading. The Track
 * methods leave their results attached to the context, so later edits to them are seen by it. The
 * single-record Track methods fall back to a new, unsaved instance when no row has the given id.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
	public static partial class DatabaseSelector
	{
		public static List<CalcDocument> SelectCalcDocuments(
	this IRenveFenDbContext db, int taxPeriodID)
		{
			return db.CalcDocument
				.AsNoTracking()
				.Where(x => x.TaxPeriodId == taxPeriodID)
				.ToList();
		}

		public static List<CalcDocument> SelectCalcDocumentsByTaxPeriodAndCalcType(
	this IRenveFenDbContext db, int taxPeriodID, int calculationTypeID)
		{
			return db.CalcDocument
				.AsNoTracking()
				.Where(x => x.TaxPeriodId == taxPeriodID &&
					x.CalculationTypeId == calculationTypeID)
				.ToList();
		}

		/// <summary>
		/// SingleOrDefault throws if more than one row shares the id. When no row matches, the
		/// caller gets a fresh CalcDocument rather than null, so a miss cannot be detected with a
		/// null check.
		/// </summary>
		public static CalcDocument TrackCalcDocument(
			this IRenveFenDbContext db, long taxCalculationDocumentID)
		{
			return db.CalcDocument
				.SingleOrDefault(x => x.Id == taxCalculationDocumentID)
                ?? new CalcDocument();
		}

		/// <summary>
		/// Only group-level items are kept. Rows whose CalculationItemID is set belong to a
		/// specific calculation item and are excluded.
		/// </summary>
		public static List<CalcDocumentItem> SelectCalcDocumentItemsByTaxPeriodAndCalculationGroup(
			this IRenveFenDbContext db, int taxPeriodID, int calculationGroupID)
		{
			return db.CalcDocumentItem
				.AsNoTracking()
				.Where(x => x.TaxPeriodId == taxPeriodID &&
					x.CalculationGroupID == calculationGroupID && 
					x.CalculationItemID == null)
				.ToList();
		}

		/// <summary>
		/// The nullable item id is compared directly, which narrows the result to one calculation
		/// item within the period and group.
		/// </summary>
		public static List<CalcDocumentItem> SelectCalcDocumentItemsByTaxPeriodAndCalculationGroupItem(
			this IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, long? calculationItemID)
		{
			return db.CalcDocumentItem
				.AsNoTracking()
				.Where(x => x.TaxPeriodId == taxPeriodID &&
					x.CalculationGroupID == calculationGroupID &&
					x.CalculationItemID == calculationItemID)
				.ToList();
		}

		public static List<CalcDocumentItem> SelectCalcDocumentItems(
	this IRenveFenDbContext db, int taxPeriodID)
		{
			return db.CalcDocumentItem
				.AsNoTracking()
				.Where(x => x.TaxPeriodId == taxPeriodID)
				.ToList();
		}

		public static List<CalcDocumentItem> SelectCalcDocumentItemsByTaxPeriodAndCalcType(
	this IRenveFenDbContext db, int taxPeriodID, int calculationTypeID)
		{
			return db.CalcDocumentItem
				.AsNoTracking()
				.Where(x => x.TaxPeriodId == taxPeriodID &&
					x.CalculationTypeId == calculationTypeID)
				.ToList();
		}

		/// <summary>
		/// As with TrackCalcDocument, a missing id yields a new CalcDocumentItem instead of null.
		/// </summary>
		public static CalcDocumentItem TrackCalcDocumentItem(
			this IRenveFenDbContext db, long calcDocumentItemID)
		{
			return db.CalcDocumentItem
				.SingleOrDefault(x => x.Id == calcDocumentItemID)
				?? new CalcDocumentItem();
		}

		/// <summary>
		/// The filter matches SelectCalcDocumentItemsByTaxPeriodAndCalculationGroup but omits
		/// AsNoTracking, so the context tracks the returned items and picks up edits to them.
		/// </summary>
		public static List<CalcDocumentItem> TrackCalcDocumentItemsByTaxPeriodAndCalculationGroup(
		this IRenveFenDbContext db, int taxPeriodID, int calculationGroupID)
		{
			return db.CalcDocumentItem
				.Where(x => x.TaxPeriodId == taxPeriodID &&
					x.CalculationGroupID == calculationGroupID &&
					x.CalculationItemID == null)
				.ToList();
		}
	}
}
