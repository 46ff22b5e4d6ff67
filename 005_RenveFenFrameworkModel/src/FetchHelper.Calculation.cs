/*
 * Gathers the CTC items of one calculation header that may be mapped to DTC, as an extension on
 * the database context. It starts from items with a calculation item and no income category in
 * groups that allow DTC mapping. It then appends further item sets depending on the header's
 * company: whether it is a group's designated entity, whether it is not a division or belongs to
 * such a group, and whether any item has a mine income category. Each query runs at once through
 * ToList.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        public static List<CTCItem> SelectCTCItemsForDTCMappingByCalcHeader(this IRenveFenDbContext db, int calcHeaderId)
        {
            // Single throws when no header has this id; Include loads Company so the checks below
            // can read it.
            var calcHeader = db.CalcHeader
                .Include(x => x.Company)
                .Single(x => x.Id == calcHeaderId);
            var company = calcHeader.Company;
            // SingleOrDefault throws if more than one group designates this company.
            var isACompanyGroup = db.Group.SingleOrDefault(x => x.DesignatedEntityCompanyID == company.CompanyID) != null;
            // True when the company belongs to any group that has a designated entity company.
            var hasCompanyGroup = (from companyGroup in db.CompanyGroup
                                   join @group in db.Group on companyGroup.GroupID equals @group.GroupID
                                   where companyGroup.CompanyID == company.CompanyID
                                         && @group.DesignatedEntityCompanyID != null
                                   select new { companyGroup, @group })
                .Any();

            var ctcItemList = (from cti in db.CTCItem
                               join cg in db.CalculationGroup on
                                   cti.CalculationGroupID equals cg.CalculationGroupID
                               where cti.CalcHeaderID == calcHeaderId
                                    && cg.AllowDTCMap && cti.CompanyIncomeCategoryID == null
                                    && cti.CalculationItemID != null
                               select cti).Distinct().ToList();
            // The designated-entity branch takes precedence, so the division and consolidation
            // checks below apply only to other companies.
            if (isACompanyGroup)
            {
                ctcItemList.AddRange(
                    (from cti in db.CTCItem
                     join cg in db.CalculationGroup on
                         cti.CalculationGroupID equals cg.CalculationGroupID
                     where cti.CalcHeaderID == calcHeaderId
                         && cg.AllowDTCMap && cti.CompanyIncomeCategoryID != null
                         && cti.CalculationItemID == null
                         && (cg.GroupCode == "CTC_L" || cg.GroupCode == "CTC_GroupCapexAdjustment")
                     select cti).Distinct().ToList());
            }
            else if (!company.IsCompanyDivision(calcHeader.TaxPeriod) || hasCompanyGroup)
            {
                // Companies marked for consolidation get no uncategorised CTC_L items here.
                if (!company.IsForConsolidation)
                {
                    var ctcItemsNoCompanyIncomeCategory = (from cti in db.CTCItem
                                                           join cg in db.CalculationGroup on
                                                               cti.CalculationGroupID equals cg.CalculationGroupID
                                                           where cti.CalcHeaderID == calcHeaderId
                                                               && cg.AllowDTCMap && cti.CompanyIncomeCategoryID == null
                                                               && cti.CalculationItemID == null
                                                               && cg.GroupCode == "CTC_L"
                                                           select cti).Distinct().ToList();
                    ctcItemList.AddRange(ctcItemsNoCompanyIncomeCategory);
                }
            }
            // This check looks at every item of the header, in any group, and runs whichever
            // branch above was taken.
            if (db.CTCItem.Where(cti => cti.CalcHeaderID == calcHeaderId).Any(cti =>
                    cti.CompanyIncomeCategory != null && cti.CompanyIncomeCategory.MineTypeID != RenveFen.Data.MineTypeEnum.NonMine))
            {
                // Adds CTC_O items with neither an income category nor a calculation item.
                var ctcItemsNoCategorization = (from cti in db.CTCItem
                    join cg in db.CalculationGroup on
                        cti.CalculationGroupID equals cg.CalculationGroupID
                    where cti.CalcHeaderID == calcHeaderId
                          && cg.AllowDTCMap && cti.CompanyIncomeCategoryID == null
                          && cti.CalculationItemID == null && cg.GroupCode == "CTC_O"
                    select cti).Distinct().ToList();
                ctcItemList.AddRange(ctcItemsNoCategorization);
            }

            // Can be empty when no item matches any query.
            return ctcItemList;
        }
    }
}
