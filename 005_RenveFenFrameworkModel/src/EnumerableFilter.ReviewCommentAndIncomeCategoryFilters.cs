using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        public static List<CalcReviewComment> FilterByTaxPeriod(this IEnumerable<CalcReviewComment> items, int taxPeriodID) 
        {
            return items.Where(cr => cr.TaxPeriodId == taxPeriodID).Distinct().ToList();
        }

        public static List<CalcReviewComment> FilterByCalculationType(this IEnumerable<CalcReviewComment> items, int calculationTypeID) 
        {
            // Distinct uses the type's own equality. The result is sorted by group, then item, so
            // a group's items stay together.
            return items.Where(cr => cr.CalculationTypeId == calculationTypeID).Distinct().OrderBy(ct => ct.CalculationGroupID).ThenBy(ct => ct.CalculationItemID).ToList();
        }

        public static CalcReviewComment FilterByGroup(this IEnumerable<CalcReviewComment> items, int calculationGroupID)
        {
            // SingleOrDefault throws InvalidOperationException when two comments share the group.
            // No match gives a blank record instead of null.
            return items.Where(cr => cr.CalculationGroupID == calculationGroupID).SingleOrDefault() ?? new CalcReviewComment();
        }

        public static CalcReviewComment FilterByItem(this IEnumerable<CalcReviewComment> items, int calculationGroupID, long? calculationItemID)
        {
            // A null calculationItemID never equals a non-null item id, so a null argument only
            // matches records whose item id is also null. More than one match throws rather than
            // picking one.
            return items.Where(cr => cr.CalculationGroupID == calculationGroupID && cr.CalculationItemID == calculationItemID).SingleOrDefault() ?? new CalcReviewComment();
        }

        public static CICRate FilterItem(this IEnumerable<CICRate> items, long cicRateID)
        {
            // Duplicate rate ids throw. No match gives a blank rate.
            return items.Where(cir => cir.CICRateID == cicRateID).SingleOrDefault() ?? new CICRate();
        }

        public static CICRate FilterByCompanyIncomeCategory(this IEnumerable<CICRate> items, int? companyIncomeCategoryID)
        {
            // A null id returns a blank rate without scanning, so callers never receive null.
            return (companyIncomeCategoryID == null) ? new CICRate() : (items.Where(cr => cr.CompanyIncomeCategoryID == companyIncomeCategoryID).SingleOrDefault() ?? new CICRate());
        }

        public static CompanyIncomeCategory FilterItem(this IEnumerable<CompanyIncomeCategory> items, int? companyIncomeCategoryID)
        {
            // A null id returns a blank category without scanning. Duplicate ids throw.
            return (companyIncomeCategoryID == null) ? new CompanyIncomeCategory() : (items.Where(ic => ic.CompanyIncomeCategoryID == companyIncomeCategoryID).SingleOrDefault() ?? new CompanyIncomeCategory());
        }

        public static List<CompanyIncomeCategory> FilterByCompany (this IEnumerable<CompanyIncomeCategory> items, int companyID)
        {
            // Categories come back in Sequence order. An unknown company gives an empty list.
            return items.Where(ci => ci.CompanyID == companyID).OrderBy(cic => cic.Sequence).ToList();
        }

#if NOT_YET_COMPILING // FilterItem: 'ProvRTCLineMode' has no 'ProvRTCItemID' (a line mode is keyed by header, estimation type, group and item); nothing calls this overload
        public static ProvRTCLineMode FilterItem(this IEnumerable<ProvRTCLineMode> items, long provRTCItemID)
        {
            return items.Where(rtcItem => rtcItem.ProvRTCItemID == provRTCItemID).SingleOrDefault() ?? new ProvRTCLineMode();
        }
#endif

        public static List<ProvRTCLineMode> FilterItemsByEstimationType(this IEnumerable<ProvRTCLineMode> items, int provEstimationTypeID)
        {
            return items.Where(rtcItem => rtcItem.ProvEstimationTypeID == provEstimationTypeID).Distinct().ToList();
        }

        public static ProvRTCLineMode FilterItemByCalculationGroup(this IEnumerable<ProvRTCLineMode> items, int calculationGroupID)
        {
            // FirstOrDefault tolerates several lines sharing a group and returns the first in
            // source order, unlike the single-match lookups here.
            return items.Where(item => item.CalculationGroupID == calculationGroupID).FirstOrDefault() ?? new ProvRTCLineMode();
        }
    }
}
