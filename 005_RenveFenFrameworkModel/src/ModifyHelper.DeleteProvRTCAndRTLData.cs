using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        #region CompanyBusinessActivity Methods:
        /// <summary>
        /// Deletes all CompanyBusinessActivity records for specified company
        /// </summary>
        public static void DeleteCompanyBusinessActivitiesByCompany(this IRenveFenDbContext db, int companyId)
        {
            // A company with no business activities is not an error; the call simply removes
            // nothing.
            RemoveRange(db, db.CompanyBusinessActivity.Where(cba => cba.CompanyID == companyId), db.CompanyBusinessActivity);
        }
        #endregion

        #region RTCHeader Methods:
        /// <summary>
        /// Deletes all RTCHeader records for specified company
        /// </summary>
        public static void DeleteRTCHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            // RTCHeader rows carry no company column, so they are matched through their
            // CalcHeader; a header whose CalcHeaderID has no matching CalcHeader is never removed
            // by this call.
            RemoveRange(db,
                db.RTCHeader.Join(db.CalcHeader, c => c.CalcHeaderID, h => h.Id, (c, h) => new { c, h })
                    .Where(h => h.h.CompanyId == companyId)
                    .Select(h => h.c),
                db.RTCHeader);
        }

        /// <summary>
        /// Deletes the ProvRTCGlobalValue records for the given ProvHeaderID for the provided ProvEstimationTypeID
        /// </summary>
        public static int DeleteProvRTCGlobalValuesForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {
            int records = 0;
            // Returns the number of rows matched for this provision header and estimation type;
            // zero when none match, and rows of other estimation types on the same header are
            // kept.
            records = RemoveRangeAndCount(db,
                db.ProvRTCGlobalValue.Where(g => g.ProvHeaderID == provHeaderID && g.ProvEstimationTypeID == provEstimationTypeID),
                db.ProvRTCGlobalValue);

            return records;
        }

        /// <summary>
        /// Deletes the ProvRTCItem records for the given ProvHeaderID for the provided ProvEstimationTypeID
        /// </summary>
        public static int DeleteProvRTCItemsForProvRTCByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {
            int records = 0;
            // Both the provision header and the estimation type must match; an item that matches
            // only one of them is left in place.
            records = RemoveRangeAndCount(db,
                db.ProvRTCItem.Where(i => i.ProvHeaderID == provHeaderID && i.ProvEstimationTypeID == provEstimationTypeID),
                db.ProvRTCItem);

            return records;
        }

        /// <summary>
        /// Deletes the ProvRTCLineMode records for the given ProvHeaderID for the provided ProvEstimationTypeID
        /// </summary>
        public static int DeleteProvRTCLineModesForRTCByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {
            int records = 0;
            // Only line modes for this estimation type are removed, so other estimation types of
            // the same header can be recalculated independently.
            records = RemoveRangeAndCount(db,
                db.ProvRTCLineMode.Where(lm => lm.ProvHeaderID == provHeaderID && lm.ProvEstimationTypeID == provEstimationTypeID),
                db.ProvRTCLineMode);

            return records;
        }
        #endregion

        #region RTLOBHeader Methods:
        /// <summary>
        /// Deletes all RTLOBHeader records for specified company
        /// </summary>
        public static void DeleteRTLOBHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.RTLOBHeader.Where(rtlh => rtlh.CompanyID == companyId), db.RTLOBHeader);
        }
        #endregion

        #region RTLOBItem Methods:
        /// <summary>
        /// Deletes all RTLOBItem records for specified company
        /// </summary>
        public static void DeleteRTLOBItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // RTLOBItem rows are found through their RTLOBHeader, so this must run before
            // DeleteRTLOBHeadersByCompany; once the headers are gone the join matches nothing and
            // the items are left behind.
            RemoveRange(db,
                db.RTLOBItem.Join(db.RTLOBHeader, rtli => rtli.RTLOBHeaderID, rtlh => rtlh.RTLOBHeaderID, (rtli, rtlh) => new { rtli, rtlh })
                    .Where(h => h.rtlh.CompanyID == companyId)
                    .Select(h => h.rtli),
                db.RTLOBItem);
        }
        #endregion

        #region RTLHeader/Item Methods:
        /// <summary>
        /// Deletes all RTLHeader records for specified company
        /// </summary>
        public static void DeleteRTLHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.RTLHeader.Where(itlh => itlh.CompanyID == companyId), db.RTLHeader);
        }
        #endregion
    }
}
