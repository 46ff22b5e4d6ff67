/*
 * Recalculates the gold-mining free cash flow royalty and tax-standard results for each divisional
 * designated entity under the entity of one tax calculation header. For each divisional, it gets a
 * divisional taxable income through the getDivisionalTaxableIncome delegate, fed with per-item
 * amounts that include that divisional's applied assessable loss. It then builds, upserts and
 * saves a royalty row and a tax-standard row, handing each row's taxable income and loss to
 * RecalcConsumedLossCalcItems. The whole pass runs twice, with the optional recalculateTarget
 * callback awaited between the passes, and the second pass rereads the rows the first one saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using MoreLinq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.Model.Custom;
using RenveFen.Data;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// The caller supplies the taxable-income and royalty-adjustment logic as delegates, so
        /// this method only orders the steps and persists the results through db.
        /// </summary>
        public static async Task RecalculateDivisionalTaxableIncome_GoldMining(int targetHeaderId,
            List<DesignatedEntityCalcAssessableLossIncomeCategoryData> assessableLossIncomeCategoryData,
            ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache,
            Func<DesignatedEntityCalcAssessableLossIncomeCategoryData, AssessableLossLimitationIncomeCategoryCalculatedData> getAssessableLossLimitationIncomeCategoryData,
            Func<(int payloadProfileId, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache, Func<ICalcItemWithIncomeCategory, decimal> getCalcItemFunc), decimal> getCapexUtilisedPerMineFromSourceIncomeCategory,
            Func<(int targetHeaderId, int divisionalDesignatedEntityId, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache, Func<ICalcItemWithIncomeCategory, decimal> getCalcItemFunc), decimal> getDivisionalTaxableIncome,
            Func<(int payloadProfileId, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache, Func<ICalcItemWithIncomeCategory, decimal> getCalcItemFunc), decimal> getCompanyRoyaltyAdjustmentFromSourceIncomeCategory,
            Func<(string prefix, string groupCategory, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache), decimal> doGroupTotalOperation,
            IRenveFenDbContext db, Func<Task> recalculateTarget = null)
        {
            // If no header has this id, FirstOrDefault yields the default value, and the
            // divisional query below then matches only entities whose parent equals that default.
            var designatedEntityId = db.TaxCalcHeaders
                .Where(m => m.TaxCalcHeaderId == targetHeaderId)
                .Select(m => m.DesignatedEntityId)
                .FirstOrDefault();

            // The first company row, taken without ordering, is passed to every free cash flow
            // calculation in both passes.
            var company = db.Companies.FirstOrDefault();

            var saveChangesResult = 0;

            // Only divisional children of the header's entity that are also linked to this header
            // are selected. ToList materialises the set once, so both passes iterate the same
            // entities without querying again.
            var divisionalDesignatedEntities = (from m in db.DesignatedEntities
                where m.ParentId == designatedEntityId
                where m.IsDivisional
                where m.TaxCalcHeaders.Any(mb => mb.TaxCalcHeaderId == targetHeaderId)
                select m).ToList();

            // This is so divisionals can consume their own losses without having logic to check for their parent.
            foreach (var divisionalDesignatedEntity in divisionalDesignatedEntities)
            {
                // SingleOrDefault returns null when the header and divisional have no row yet, and
                // throws if more than one row matches.
                var divisionalFreeCashFlowRoyaltyND = db.GoldDivisionalFreeCashFlowRoyalties_NDT
                    .SingleOrDefault(m => m.TaxCalcHeaderId == targetHeaderId
                                          && m.DesignatedEntityId == divisionalDesignatedEntity.DesignatedEntityId);

                var divisionalFreeCashFlowTaxNorm = db.GoldDivisionalFreeCashFlowTaxesStandard
                    .SingleOrDefault(m => m.TaxCalcHeaderId == targetHeaderId
                                          && m.DesignatedEntityId == divisionalDesignatedEntity.DesignatedEntityId);

                // Each calc item contributes TaxablePerDe plus the LossApplied of the first
                // assessable-loss row for this divisional with the same accounting year and income
                // category. For example, TaxablePerDe 1000 with LossApplied 250 gives 1250, and
                // with no matching row it stays 1000.
                var dtiResult = getDivisionalTaxableIncome((targetHeaderId, divisionalDesignatedEntity.DesignatedEntityId, calcItemCache, new Func<ICalcItemWithIncomeCategory, decimal>(incomeCategoryData =>
                {
                    var calcItemCalculationFromAssessableLossLimitationFilter = incomeCategoryData.TaxablePerDe;
                    // Select is lazy, so FirstOrDefault makes
                    // getAssessableLossLimitationIncomeCategoryData run for the first matching row
                    // only.
                    var calcItemAssessableLossLimitationIncomeCategoryCalculatedData = assessableLossIncomeCategoryData.Where(m => m.LossDesignatedEntityId == divisionalDesignatedEntity.DesignatedEntityId)
                        .Where(m => m.AccountingYear == incomeCategoryData.AccountingYear && m.IncomeCategoryId == incomeCategoryData.IncomeCategoryId)
                        .Select(m => getAssessableLossLimitationIncomeCategoryData(m))
                        .FirstOrDefault();

                    var recalculated = calcItemCalculationFromAssessableLossLimitationFilter + (calcItemAssessableLossLimitationIncomeCategoryCalculatedData?.LossApplied ?? 0m);

                    return recalculated;
                })));

                // The royalty result uses IsRoyalty true and the royalty row. Its AdjustmentAmount
                // comes from unadjusted TaxablePerDe values and takes no divisional id, so every
                // divisional gets the same header-wide adjustment.
                var cfRoyaltyResult = CalculateDivisionalFreeCashFlowResult(new CalculateFormsAndReturnsConfig
                {
                    DivisionalCapexResult = dtiResult,
                    FreeCashFlowRoyaltyNd = divisionalFreeCashFlowRoyaltyND,
                    HeaderId = targetHeaderId,
                    DesignatedEntityId = divisionalDesignatedEntity.DesignatedEntityId,
                    Company = company,
                    AdjustmentAmount = getCompanyRoyaltyAdjustmentFromSourceIncomeCategory((targetHeaderId, calcItemCache, new Func<ICalcItemWithIncomeCategory, decimal>(m => m.TaxablePerDe))),
                    IsRoyalty = true
                }, db);
                // A zero key marks a row that has not been stored yet, so it is inserted. Any
                // other key updates the existing row.
                db.Entry(cfRoyaltyResult).State = cfRoyaltyResult.GoldDivisionalFreeCashFlowRoyaltyNDId == 0
                    ? System.Data.Entity.EntityState.Added
                    : System.Data.Entity.EntityState.Modified;
                // The royalty row is saved before the tax-standard calculation runs, so that
                // calculation reads the database after this change.
                saveChangesResult = await db.SaveChangesAsync();

                // The saved royalty taxable income and loss are passed on before the tax-standard
                // result is computed.
                RecalcConsumedLossCalcItems(cfRoyaltyResult.TaxableIncome, cfRoyaltyResult.TaxableIncomeLoss);

                // The tax-standard result reuses the same dtiResult and adjustment but uses the
                // tax-standard row and IsRoyalty false.
                var cfTaxResult = CalculateDivisionalFreeCashFlowResult(new CalculateFormsAndReturnsConfig
                {
                    DivisionalCapexResult = dtiResult,
                    FreeCashFlowRoyaltyNd = divisionalFreeCashFlowTaxNorm,
                    HeaderId = targetHeaderId,
                    DesignatedEntityId = divisionalDesignatedEntity.DesignatedEntityId,
                    Company = company,
                    AdjustmentAmount = getCompanyRoyaltyAdjustmentFromSourceIncomeCategory((targetHeaderId, calcItemCache, new Func<ICalcItemWithIncomeCategory, decimal>(m => m.TaxablePerDe))),
                    IsRoyalty = false,
                }, db);
                // This is the same insert-or-update rule as the royalty row, keyed on the
                // tax-standard row's id.
                db.Entry(cfTaxResult).State = cfTaxResult.GoldDivisionalFreeCashFlowTaxStandaardId == 0
                    ? System.Data.Entity.EntityState.Added
                    : System.Data.Entity.EntityState.Modified;
                // The second save in each iteration persists the tax-standard row before its
                // taxable income and loss are passed on.
                saveChangesResult = await db.SaveChangesAsync();

                RecalcConsumedLossCalcItems(cfTaxResult.TaxableIncome, cfTaxResult.TaxableIncomeLoss);
            }

            // The callback runs once, after every divisional has been saved in the first pass.
            // When it is null, the second pass still runs against the data the first pass left.
            if (recalculateTarget != null)
                await recalculateTarget();

            // The second pass repeats the first step for step, recomputing against whatever the
            // cache and database hold after the target recalculation.
            foreach (var divisionalDesignatedEntity in divisionalDesignatedEntities)
            {
                // Rows inserted in the first pass now exist, so this read finds them and the state
                // check below marks them Modified instead of Added.
                var divisionalFreeCashFlowRoyaltyND = db.GoldDivisionalFreeCashFlowRoyalties_NDT
                    .SingleOrDefault(m => m.TaxCalcHeaderId == targetHeaderId
                                          && m.DesignatedEntityId == divisionalDesignatedEntity.DesignatedEntityId);

                var divisionalFreeCashFlowTaxNorm = db.GoldDivisionalFreeCashFlowTaxesStandard
                    .SingleOrDefault(m => m.TaxCalcHeaderId == targetHeaderId
                                          && m.DesignatedEntityId == divisionalDesignatedEntity.DesignatedEntityId);

                // The delegate is rebuilt with the same loss-applied rule, so divisional taxable
                // income is recomputed from the current cache contents.
                var dtiResult = getDivisionalTaxableIncome((targetHeaderId, divisionalDesignatedEntity.DesignatedEntityId, calcItemCache, new Func<ICalcItemWithIncomeCategory, decimal>(incomeCategoryData =>
                {
                    var calcItemCalculationFromAssessableLossLimitationFilter = incomeCategoryData.TaxablePerDe;
                    var calcItemAssessableLossLimitationIncomeCategoryCalculatedData = assessableLossIncomeCategoryData.Where(m => m.LossDesignatedEntityId == divisionalDesignatedEntity.DesignatedEntityId)
                        .Where(m => m.AccountingYear == incomeCategoryData.AccountingYear && m.IncomeCategoryId == incomeCategoryData.IncomeCategoryId)
                        .Select(m => getAssessableLossLimitationIncomeCategoryData(m))
                        .FirstOrDefault();

                    var recalculated = calcItemCalculationFromAssessableLossLimitationFilter + (calcItemAssessableLossLimitationIncomeCategoryCalculatedData?.LossApplied ?? 0m);

                    return recalculated;
                })));

                // The royalty adjustment is fetched again rather than reused from the first pass,
                // so it reflects any changes made by the target recalculation.
                var cfRoyaltyResult = CalculateDivisionalFreeCashFlowResult(new CalculateFormsAndReturnsConfig
                {
                    DivisionalCapexResult = dtiResult,
                    FreeCashFlowRoyaltyNd = divisionalFreeCashFlowRoyaltyND,
                    HeaderId = targetHeaderId,
                    DesignatedEntityId = divisionalDesignatedEntity.DesignatedEntityId,
                    Company = company,
                    AdjustmentAmount = getCompanyRoyaltyAdjustmentFromSourceIncomeCategory((targetHeaderId, calcItemCache, new Func<ICalcItemWithIncomeCategory, decimal>(m => m.TaxablePerDe))),
                    IsRoyalty = true
                }, db);
                db.Entry(cfRoyaltyResult).State = cfRoyaltyResult.GoldDivisionalFreeCashFlowRoyaltyNDId == 0
                    ? System.Data.Entity.EntityState.Added
                    : System.Data.Entity.EntityState.Modified;
                // Saving after each row keeps the second pass in the same order as the first: the
                // royalty row is stored before the tax-standard calculation.
                saveChangesResult = await db.SaveChangesAsync();

                RecalcConsumedLossCalcItems(cfRoyaltyResult.TaxableIncome, cfRoyaltyResult.TaxableIncomeLoss);

                var cfTaxResult = CalculateDivisionalFreeCashFlowResult(new CalculateFormsAndReturnsConfig
                {
                    DivisionalCapexResult = dtiResult,
                    FreeCashFlowRoyaltyNd = divisionalFreeCashFlowTaxNorm,
                    HeaderId = targetHeaderId,
                    DesignatedEntityId = divisionalDesignatedEntity.DesignatedEntityId,
                    Company = company,
                    AdjustmentAmount = getCompanyRoyaltyAdjustmentFromSourceIncomeCategory((targetHeaderId, calcItemCache, new Func<ICalcItemWithIncomeCategory, decimal>(m => m.TaxablePerDe))),
                    IsRoyalty = false,
                }, db);
                db.Entry(cfTaxResult).State = cfTaxResult.GoldDivisionalFreeCashFlowTaxStandaardId == 0
                    ? System.Data.Entity.EntityState.Added
                    : System.Data.Entity.EntityState.Modified;
                // Each iteration awaits its saves before moving on, so writes for different
                // divisionals never overlap on the shared context.
                saveChangesResult = await db.SaveChangesAsync();

                // The final tax-standard taxable income and loss for this divisional are passed on
                // as the last step of the method.
                RecalcConsumedLossCalcItems(cfTaxResult.TaxableIncome, cfTaxResult.TaxableIncomeLoss);
            }
        }
    }
}
