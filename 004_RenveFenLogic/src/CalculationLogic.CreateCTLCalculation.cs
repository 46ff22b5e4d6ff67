/*
 * Prepares the Current Tax Liability (CTL) data for a new calculation by one of two routes. When
 * there is no previous calculation, or the company's opening balance header has a creator ID of
 * zero, it creates a new opening balance header, four earlier tax years and zero-valued opening
 * balance items. Otherwise it loads the previous period's CTL items and continues them into the
 * new period, registering each old-to-new item pair with the comment rollforward helper. Both
 * routes fill the caller's calcGroupMapping and calcItemMapping dictionaries in place with entries
 * that map each ID to itself. The result carries the loaded items, which stay empty on the first
 * route, and a flag telling which route ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Comments;
using LockInfo = RenveFen.Data.LockInfo;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task<CreateCTLCalculationResult> CreateCTLCalculation(IRenveFenDbContext db, int previousCalculationId, int companyId, TaxYear currentTaxYear, // order of every caller (CalculationLogic.CalculationCreationOtherVersion.cs:109, CompanyLogic.CloneCompanyCalculationStructure.cs:350)
            List<CalculationTemplate> companyCalculationTemplates, List<CalculationGroup> companyCalculationGroups, List<CalculationItem> companyCalculationItems,
            TaxPeriod previousTaxPeriod, TaxPeriod newTaxPeriod, Dictionary<int, int> calcGroupMapping, Dictionary<long, long?> calcItemMapping,
            CommentItemRollforwardHelper commentItemRollforwardHelper, LockInfo lockInfo)
        {
            // Sets how many earlier tax years are created and how many opening balance items each
            // group or item receives; the "CTL_C" group gets items for one fewer year.
            int yearsCount = 4;
            List<CTLItem> ctlItems = new List<CTLItem>();
            bool continued = false;

            CTLOBHeader ctlOBHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, companyId);

            // Either condition alone sends the call down the fresh-setup route.
            if (previousCalculationId == 0 || ctlOBHeader.CreatedByUserID == 0)
            {
                // No previous calculation: create the opening balances for the prior tax years.
                ctlOBHeader = CreateHelper.CreateCTLOBHeader(db, companyId, false, null, lockInfo, true);

                // Walks back from the current year one year at a time, so previousTaxYears[0] is
                // the most recent earlier year.
                TaxYear taxYear = currentTaxYear;
                List<TaxYear> previousTaxYears = new List<TaxYear>();
                for (int i = 0; i < yearsCount; i++)
                {
                    // Each earlier year ends the day before the newer year starts and begins one
                    // year before that start. Its description is the calendar year of its end
                    // date, and its tax rate is copied from the newer year.
                    DateTime endDate = taxYear.StartDate.AddDays(-1);
                    DateTime startDate = taxYear.StartDate.AddYears(-1);
                    TaxYear previousTaxYear = CreateHelper.CreateTaxYear(db, companyId, endDate.Year.ToString(), startDate, endDate, taxYear.TaxRate, true, lockInfo, true);
                    previousTaxYears.Add(previousTaxYear);
                    taxYear = previousTaxYear;
                }

                // The template is found by its name, and the groups and items are narrowed to that
                // template.
                CalculationTemplate ctlTemplate = EnumerableFilter.FilterItem(companyCalculationTemplates, "Current Tax Liability");
                List<CalculationGroup> ctlGroups = EnumerableFilter.FilterByTemplate(companyCalculationGroups, ctlTemplate.CalculationTemplateID);
                List<CalculationItem> ctlTemplateItems = FilterHelper.FilterCalculationItemsByTemplate(companyCalculationItems, ctlTemplate.CalculationTemplateID, ctlGroups);

                foreach (CalculationGroup group in ctlGroups)
                {
                    // Nothing is copied on this route, so each group maps to its own ID.
                    calcGroupMapping[group.CalculationGroupID] = group.CalculationGroupID;
                    List<CalculationItem> groupItems = EnumerableFilter.FilterForTemplateByGroup(ctlTemplateItems, group.CalculationGroupID);

                    if (group.GroupCode == "CTL_C")
                    {
                        // Adds items for the three most recent earlier years (indexes 0 to 2),
                        // ordered 1 to 3 and named after each year's description. They are saved
                        // before their IDs are read for mapping and for the opening balance items
                        // below.
                        for (int index = 0; index < yearsCount - 1; index++)
                        {
                            TaxYear itemTaxYear = previousTaxYears[index];
                            CalculationItem item = CreateHelper.CreateCalculationItem(db, group.CalculationGroupID, null, itemTaxYear.Description, index + 1, true, itemTaxYear.TaxYearID, lockInfo, false);
                            groupItems.Add(item);
                        }
                        await db.SaveChangesAsync();
                    }

                    // A group without items gets one opening balance item per year, with a null
                    // item ID and zero amounts.
                    if (groupItems.Count == 0)
                    {
                        for (int index = 0; index < yearsCount; index++)
                        {
                            TaxYear itemTaxYear = previousTaxYears[index];
                            CreateHelper.CreateCTLOBItem(db, ctlOBHeader.CTLOBHeaderID, group.CalculationGroupID, null, itemTaxYear.TaxYearID, decimal.Zero, decimal.Zero, lockInfo, false);
                        }
                    }
                    else
                    {
                        // Otherwise every item gets one zero-valued opening balance item per year;
                        // for example, three items produce twelve rows.
                        foreach (CalculationItem item in groupItems)
                        {
                            calcItemMapping[item.CalculationItemID] = item.CalculationItemID;
                            for (int index = 0; index < yearsCount; index++)
                            {
                                TaxYear itemTaxYear = previousTaxYears[index];
                                CreateHelper.CreateCTLOBItem(db, ctlOBHeader.CTLOBHeaderID, group.CalculationGroupID, item.CalculationItemID, itemTaxYear.TaxYearID, decimal.Zero, decimal.Zero, lockInfo, false);
                            }
                        }
                    }
                }

                await db.SaveChangesAsync();
            }
            else
            {
                // Continue from the previous tax period.
                CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, previousTaxPeriod.TaxPeriodID);
                // Only the groups and items these CTL items refer to are mapped below.
                ctlItems = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);

                List<CalculationGroup> ctlGroups = FilterHelper.FilterCalculationGroupsCTLByCTLItems(companyCalculationGroups, ctlItems);
                List<CalculationItem> ctlCalculationItems = FilterHelper.FilterCalculationItemsCTLByCTLItems(companyCalculationItems, ctlItems);

                foreach (CalculationGroup group in ctlGroups)
                {
                    calcGroupMapping[group.CalculationGroupID] = group.CalculationGroupID;
                }

                foreach (CalculationItem item in ctlCalculationItems)
                {
                    calcItemMapping[item.CalculationItemID] = item.CalculationItemID;
                }

                // Item2 is keyed by the previous CTL item ID, and each value is the CTL item
                // created for the new tax period.
                Tuple<CTLHeader, Dictionary<long, CTLItem>> continueResult = await ContinueCTL(db, newTaxPeriod.TaxPeriodID, ctlHeader.CTLHeaderID, lockInfo);

                foreach (long previousItemId in continueResult.Item2.Keys)
                {
                    // Links each previous item to its continued item so comments attached to it
                    // can be rolled forward.
                    commentItemRollforwardHelper.AddBridgeMapping("CTL", previousItemId, continueResult.Item2[previousItemId]);
                }

                continued = true;
            }

            return new CreateCTLCalculationResult(ctlItems, continued);
        }
    }
}
