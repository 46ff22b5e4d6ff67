/*
 * Recalculates the provisional CTC figures for one provisional header when its group has a
 * designated entity company. It exits early if there is no group or no designated entity.
 * Otherwise it builds assessable-loss income-category rows and runs the designated-entity CTC
 * calculation once for each estimation type. After each run, non-negative values from flagged gold
 * mining breakdown rows are copied onto the matching CTC_V rows and saved. A provisional
 * calculation in designated-entity mode runs last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Requires exactly one header with this ID, because Single throws when there is none or
        /// more than one.
        /// </summary>
        [Tracer]
        public static async Task CalculateProvCtcDesignatedEntity(IRenveFenDbContext db, int provHeaderId, LockInfo lockInfo)
        {
            var provHeader = db.ProvHeader
                .Include(x => x.ProvTaxPeriod.ProvTaxYear)
                .Single(x => x.ProvHeaderID == provHeaderId);

            // A null or zero group ID both mean no group, so the method returns before any
            // calculation or save.
            if (provHeader.GroupID == null || provHeader.GroupID == 0)
            {
                return;
            }

            Group group = db.Group.Single(x => x.GroupID == provHeader.GroupID.Value);

            // A group without a designated entity company also returns early, so the final
            // provisional run is skipped too.
            if (group.DesignatedEntityCompanyID == null)
            {
                return;
            }

            int designatedEntityCompanyId = group.DesignatedEntityCompanyID.Value;
            Company designatedEntityCompany = db.Company.Single(x => x.CompanyID == designatedEntityCompanyId);

            CompanyIncomeCategoryCache companyIncomeCategoryCache = new CompanyIncomeCategoryCache(db: db);
            var incomeCategories = FetchHelper.SelectIncomeCategoriesByProvHeader(db, provHeaderId);

            var estimationTypes = FetchHelper.SelectProvEstimationTypesForProvHeader(db, provHeaderId);

            var assessableLossLimitationDataForProvCtc = estimationTypes
                .ToDictionary(
                    x => x,
                    x => AssessableLossLimitationCalculator.Calculate(
                        db: db,
                        provHeader: provHeader,
                        provEstimationType: x));

            // Each income category gets a row under its own code, with its display order as the
            // sort key; a category with no display order gets int.MaxValue and sorts last.
            var assessableLossIncomeCategoryData =
                incomeCategories
                    .Select(x => new DesignatedEntityCalcAssessableLossIncomeCategoryData
                    {
                        Code = x.IncomeCategory.Code,
                        IncomeCategory = x,
                        SortOrder = x.IncomeCategory.DisplayOrder ?? int.MaxValue
                    })
                    .ToList();

            // add "Not applicable" for income categories that are not applicable
            assessableLossIncomeCategoryData.AddRange(
                incomeCategories
                    .Select(
                        x => new DesignatedEntityCalcAssessableLossIncomeCategoryData
                        {
                            Code = Constants.IsApplicableNo,
                            IncomeCategory = x,
                            SortOrder = int.MaxValue
                        })
                    .ToList());

            foreach (ProvEstimationType provEstimationType in estimationTypes)
            {
                // Every value delegate here returns zero, and the calculated-data delegate returns
                // an empty object. The cache is keyed by this estimation type's ID.
                await DoDesignatedEntityCtcCalc(
                    db,
                    provHeaderId,
                    assessableLossIncomeCategoryData,
                    () => Task.CompletedTask,
                    x => decimal.Zero,
                    x => decimal.Zero,
                    x => decimal.Zero,
                    x => decimal.Zero,
                    db.GetCacheForItem<ProvCTCItem>(provEstimationType.ProvEstimationTypeID),
                    x => new AssessableLossLimitationIncomeCategoryCalculatedData());

                // Selects rows in the CTC_V group for this header and estimation type that have no
                // calculation item but do have a company income category.
                var provCtcItems = db.ProvCTCItem
                    .Where(x =>
                        x.CalculationGroup.GroupCode == "CTC_V" &&
                        x.ProvHeaderID == provHeaderId &&
                        x.ProvEstimationTypeID == provEstimationType.ProvEstimationTypeID &&
                        x.CalculationItem == null &&
                        x.CompanyIncomeCategoryID != null)
                    .ToList();

                // Breakdown rows count only when their calculation item's display text is "Y".
                var breakdownItems = db.ProvCTCItem
                    .Where(x =>
                        x.CalculationGroup.GroupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown" &&
                        x.ProvHeaderID == provHeaderId &&
                        x.ProvEstimationTypeID == provEstimationType.ProvEstimationTypeID &&
                        x.CalculationItem.DisplayText == "Y" &&
                        x.CompanyIncomeCategoryID != null)
                    .ToList();

                foreach (var provCtcItem in breakdownItems)
                {
                    // Single throws unless exactly one CTC_V row shares the breakdown row's income
                    // category.
                    var parent = provCtcItems.Single(y => y.CompanyIncomeCategoryID == provCtcItem.CompanyIncomeCategoryID);
                    // Only zero or positive values overwrite the parent. For example, 0 or 12.5 is
                    // copied, while -3 leaves the parent's value as it was; the provisional value
                    // follows the same rule.
                    if (provCtcItem.CalculationValue >= decimal.Zero)
                    {
                        parent.CalculationValue = provCtcItem.CalculationValue;
                    }

                    if (provCtcItem.ProvCalculationValue >= decimal.Zero)
                    {
                        parent.ProvCalculationValue = provCtcItem.ProvCalculationValue;
                    }
                }

                // Saves the copied values for this estimation type before the loop moves on to the
                // next one.
                await db.SaveChangesAsync();
            }

            // Runs once, after every estimation type has been processed and saved.
            await ProvCalculationLogic.CalculateProvisional(db, provHeaderId, lockInfo, runAsDesignatedEntity: true);
        }
    }
}
