/*
 * Query helpers extend IRenveFenDbContext to load ExcelMeta, CTLOBItem and CTLOBHeader rows.
 * Select methods read with AsNoTracking, so the entities they return are detached and edits to
 * them are not saved. Track methods query through the change tracker, so edits are saved by a
 * later SaveChanges on the same context. Single-row lookups use SingleOrDefault, which throws when
 * more than one row matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static List<ExcelMeta> SelectExcelMetasByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            return db.ExcelMeta.AsNoTracking().Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID).ToList();
        }

        /// <summary>
        /// Returns null when no row matches, while the CTLOB single-row lookups below return a new
        /// empty entity instead.
        /// </summary>
        public static ExcelMeta TrackExcelMeta(this IRenveFenDbContext db, System.Guid excelMetaID)
        {
            return db.ExcelMeta.SingleOrDefault(x => x.ExcelMetaID == excelMetaID);
        }

        public static List<ExcelMeta> TrackExcelMetasByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            return db.ExcelMeta.Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID).ToList();
        }

        #region CTLOBItem

        public static List<CTLOBItem> SelectCTLOBItems(this IRenveFenDbContext db, int itlobHeaderID)
        {
            return db.CTLOBItem.AsNoTracking().Where(x => x.CTLOBHeaderID == itlobHeaderID).ToList();
        }
        /// <summary>
        /// DefaultIfEmpty supplies a zero, so a header with no items sums to 0 instead of failing.
        /// Items valued 100 and -30 give 70.
        /// </summary>
        public static decimal SelectCTLOBClosingBalance(this IRenveFenDbContext db, int itlobHeaderID)
        {
            return db.CTLOBItem.AsNoTracking().Where(x => x.CTLOBHeaderID == itlobHeaderID).Select(x => x.Value).DefaultIfEmpty(decimal.Zero).Sum();
        }
        /// <summary>
        /// The new CTLOBItem returned when nothing matches is not added to the context, so
        /// SaveChanges does not insert it.
        /// </summary>
        public static CTLOBItem TrackCTLOBItem(this IRenveFenDbContext db, long itlobItemID)
        {
            return db.CTLOBItem.SingleOrDefault(x => x.CTLOBItemID == itlobItemID) ?? new CTLOBItem();
        }
        public static List<CTLOBItem> TrackCTLOBItems(this IRenveFenDbContext db, int itlobHeaderID)
        {
            return db.CTLOBItem.Where(x => x.CTLOBHeaderID == itlobHeaderID).ToList();
        }

        #endregion


        #region CTLOBHeader

        public static List<CTLOBHeader> SelectAllCTLOBHeaders(this IRenveFenDbContext db)
        {
            return db.CTLOBHeader.AsNoTracking().ToList();
        }

        public static CTLOBHeader SelectCTLOBHeader(this IRenveFenDbContext db, int itlobHeaderID)
        {
            return db.CTLOBHeader.AsNoTracking().SingleOrDefault(x => x.CTLOBHeaderID == itlobHeaderID) ?? new CTLOBHeader();
        }

        /// <summary>
        /// Throws if the company has more than one header row.
        /// </summary>
        public static CTLOBHeader SelectCTLOBHeaderByCompany(this IRenveFenDbContext db, int companyID)
        {
            return db.CTLOBHeader.AsNoTracking().SingleOrDefault(x => x.CompanyID == companyID) ?? new CTLOBHeader();
        }

        public static CTLOBHeader TrackCTLOBHeader(this IRenveFenDbContext db, int itlobHeaderID)
        {
            return db.CTLOBHeader.SingleOrDefault(x => x.CTLOBHeaderID == itlobHeaderID) ?? new CTLOBHeader();
        }

        #endregion
    }
}
