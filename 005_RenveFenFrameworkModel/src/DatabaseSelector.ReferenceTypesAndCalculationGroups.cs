/*
 * Extension methods on IRenveFenDbContext load reference types and codes, calculation types,
 * groups and items, and the update and version rows, mostly by running named SQL constants with
 * the key as a query parameter. Select methods read through Database.SqlQuery, so Entity Framework
 * does not track their results and edits to them are not saved. Track methods query the entity
 * sets, so the context tracks what they return. Single-row lookups return a new empty entity when
 * nothing matches, except SelectUpdate and SelectVersion, which return null.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using Version = RenveFen.Framework.Model.Entities.Version;

namespace RenveFen.Framework.Model
{
	public static partial class DatabaseSelector
	{
		/// <summary>
		/// SingleOrDefault throws if more than one row comes back, so the key must match at most
		/// one row.
		/// </summary>
		public static ReferenceCode TrackReferenceCode(this IRenveFenDbContext db, int referenceCodeID)
		{
			return db.ReferenceCode.SqlQuery(REFERENCECODE_SELECT, referenceCodeID).SingleOrDefault() ?? new ReferenceCode();
		}
		/// <summary>
		/// Awaits the whole result list before returning it.
		/// </summary>
		public static async Task<List<ReferenceType>> SelectAllReferenceTypes(this IRenveFenDbContext db)
		{
			return await db.Database.SqlQuery<ReferenceType>(REFERENCETYPES_SELECT_ALL).ToListAsync();
		}
		public static ReferenceType SelectReferenceType(this IRenveFenDbContext db, int referenceTypeID)
		{
			return db.Database.SqlQuery<ReferenceType>(REFERENCETYPE_SELECT, referenceTypeID).SingleOrDefault() ?? new ReferenceType();
		}

		public static ReferenceType TrackReferenceType(this IRenveFenDbContext db, int referenceTypeID)
		{
			return db.ReferenceType.SqlQuery(REFERENCETYPE_SELECT, referenceTypeID).SingleOrDefault() ?? new ReferenceType();
		}

		public static List<CalculationType> SelectAllCalculationTypes(this IRenveFenDbContext db)
		{
			return db.Database.SqlQuery<CalculationType>(CALCULATIONTYPES_SELECT_ALL).ToList();
		}

		public static CalculationType SelectCalculationTypeByCode(this IRenveFenDbContext db, string code)
		{
			return db.Database.SqlQuery<CalculationType>(CALCULATIONTYPE_SELECT_BY_CODE, code).SingleOrDefault() ?? new CalculationType();
		}

		/// <summary>
		/// Unlike the others, this queries the Update set through LINQ rather than raw SQL, so the
		/// context tracks the row it returns.
		/// </summary>
		public static Entities.Update SelectUpdate(this IRenveFenDbContext db)
		{
			return db.Update.SingleOrDefault();
		}

		public static Version SelectVersion(this IRenveFenDbContext db)
		{
			// Returns null if the query yields no row and throws if it yields several.
			return db.Database.SqlQuery<Version>(VERSION_SELECT_ONLY).SingleOrDefault();
		}

		public static CalculationGroup SelectCalculationGroup(this IRenveFenDbContext db, int calculationGroupID)
		{
			return db.Database.SqlQuery<CalculationGroup>(CALCULATIONGROUP_SELECT, calculationGroupID).SingleOrDefault() ?? new CalculationGroup();
		}

		public static List<CalculationGroup> SelectCalculationGroupsByTemplate(this IRenveFenDbContext db, int calculationTemplateID)
		{
			// Returns an empty list when the template has no groups.
			return db.Database.SqlQuery<CalculationGroup>(CALCULATIONGROUPS_SELECT_BY_TEMPLATE, calculationTemplateID).ToList();
		}
		public static CalculationGroup TrackCalculationGroup(this IRenveFenDbContext db, int calculationGroupID)
		{
			// The new empty group returned on no match is not attached to the context, so saving
			// changes will not insert it.
			return db.CalculationGroup.SqlQuery(CALCULATIONGROUP_SELECT, calculationGroupID).SingleOrDefault() ?? new CalculationGroup();
		}

		public static CalculationItem SelectCalculationItem(this IRenveFenDbContext db, long? calculationItemID)
		{
			return db.Database.SqlQuery<CalculationItem>(CALCULATIONITEM_SELECT, calculationItemID).SingleOrDefault() ?? new CalculationItem();
		}

		public static CalculationItem TrackCalculationItem(this IRenveFenDbContext db, long? calculationItemID)
		{
			return db.CalculationItem.SqlQuery(CALCULATIONITEM_SELECT, calculationItemID).SingleOrDefault() ?? new CalculationItem();
		}
	}
}
