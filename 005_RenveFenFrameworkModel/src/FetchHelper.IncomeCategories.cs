using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model {
    public static partial class FetchHelper {
#if OTHER_VERSION // other version of SelectGroupsWhichAreTaxPayersByCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPayerAndDivisionGroups.cs
        /// <summary>
        /// Only groups flagged as tax payers are returned. This is the only method here that
        /// queries asynchronously.
        /// </summary>
        public static async Task<List<Entities.Group>> SelectGroupsWhichAreTaxPayersByCompany(this IRenveFenDbContext db, int companyID)
        {
            return await db.Group.Where(g => g.CompanyID == companyID && g.IsTaxPayer).ToListAsync();
        }
#endif

        public static List<Entities.CompanyIncomeCategory> SelectIncomeCategoriesByCalculation(
            this IRenveFenDbContext db, int calcHeaderID) {
            // Each category matching several items of the calculation would appear once per item,
            // so Distinct collapses the duplicates. The cast to int? lets the key match the item's
            // nullable category ID, and the inner join skips items whose category is null.
            return db.CompanyIncomeCategory
                .Join(db.CTCItem,
                    cic => (int?)cic.CompanyIncomeCategoryID, cti => cti.CompanyIncomeCategoryID,
                    (cic, cti) => new { cic, cti })
                .Where(h => h.cti.CalcHeaderID == calcHeaderID)
                .Select(h => h.cic)
                .Distinct()
                .OrderBy(cic => cic.CategoryCode)
                .ThenBy(cic => cic.Sequence).ToList();
        }

        /// <summary>
        /// Same query shape as the calculation version, filtered on return-header items. An unknown
        /// header ID gives an empty list, not null.
        /// </summary>
        public static List<Entities.CompanyIncomeCategory> SelectIncomeCategoriesByRTCHeader(
            this IRenveFenDbContext db, int rtcHeaderID)
        {
            return db.CompanyIncomeCategory
                .Join(db.RTCItem,
                    cic => (int?)cic.CompanyIncomeCategoryID, rti => rti.CompanyIncomeCategoryID,
                    (cic, rti) => new { cic, rti })
                .Where(h => h.rti.RTCHeaderID == rtcHeaderID)
                .Select(h => h.cic)
                .Distinct()
                .OrderBy(cic => cic.CategoryCode)
                .ThenBy(cic => cic.Sequence).ToList();
        }

         /// <summary>
         /// Same query shape again, over tax-return header items.
         /// </summary>
         public static List<Entities.CompanyIncomeCategory>
             SelectIncomeCategoriesByTRRTCHeader(this IRenveFenDbContext db, int trRtcHeaderID)
        {
            return db.CompanyIncomeCategory
                .Join(db.TRRTCItem,
                    cic => (int?)cic.CompanyIncomeCategoryID, rti => rti.CompanyIncomeCategoryID,
                    (cic, rti) => new { cic, rti })
                .Where(h => h.rti.TRRTCHeaderID == trRtcHeaderID)
                .Select(h => h.cic)
                .Distinct()
                .OrderBy(cic => cic.CategoryCode)
                .ThenBy(cic => cic.Sequence).ToList();
        }

        /// <summary>
        /// Same query shape as the calculation version, over the tax return year's TRCTC items.
        /// </summary>
        public static List<Entities.CompanyIncomeCategory> SelectIncomeCategoriesByTaxReturn(
            this IRenveFenDbContext db, int trYearId)
        {
            return db.CompanyIncomeCategory
                .Join(db.TRCTCItem,
                    cic => (int?)cic.CompanyIncomeCategoryID, tri => tri.CompanyIncomeCategoryID,
                    (cic, tri) => new { cic, tri })
                .Where(h => h.tri.TRYearID == trYearId)
                .Select(h => h.cic)
                .Distinct()
                .OrderBy(cic => cic.CategoryCode)
                .ThenBy(cic => cic.Sequence).ToList();
        }
    }
}
