/*
 * Creates the CFC calculation for a controlled foreign company under a corporate tax calculation
 * or hybrid transaction parent, or opens the existing one, and rolls values, review comments and
 * worksheet mappings forward from an optional source calculation. It resolves the parent link,
 * company, tax period and header first. It then gathers target and source groups, items and
 * comments into two CalculationData sets and passes them to RollforwardCtcCalculation together
 * with a list of carry-forward rules. After saving, it re-points the source's CFC worksheet
 * mappings at the new items, records the header's state and finishes with SetupCtcItemsIfNeeded.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using LockInfo = RenveFen.Data.LockInfo;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;

namespace RenveFen.Logic.Calculations.Accrual.CFC;

public static partial class CfcOperations
{
    /// <summary>
    /// Existing records are found only for a CorporateTaxCalculation parent; for any other parent
    /// type the link and header are always built new. With action Open, a missing link ends the
    /// call without writing anything.
    /// </summary>
    public static async Task CreateOrRollForwardCfcCalculation(
        IRenveFenDbContext db, 
        int controlledForeignCompanyId, 
        int parentId, 
        CfcParent parentType, 
        ControlledForeignCompanyCalculation? sourceCfcCalculation, 
        int? newCurrencyId, 
        LockInfo lockInfo, CalculationAction action = CalculationAction.OpenOrCreate)
    {
        // The lookup pairs the parent calc header with the company id, so each company has at most
        // one link row per corporate tax calculation; SingleOrDefault throws if there are
        // duplicates.
        var parent = parentType == CfcParent.CorporateTaxCalculation
            ? db.ControlledForeignCompanyCalculation
                .Include(x => x.CtcCalcHeader.TaxPeriod)
                .Include(x => x.CalculationCalcHeader.CalculationType)
                .Include(x => x.ControlledForeignCompany)
                .SingleOrDefault(x => x.CtcCalcHeaderId == (int?)parentId && x.ControlledForeignCompanyId == controlledForeignCompanyId)
            : null;

        if (parent == null && action == CalculationAction.Open)
            return;

        var company = parent == null ? db.ControlledForeignCompany.Single(x => x.Id == controlledForeignCompanyId) : parent.ControlledForeignCompany;

        var calculationType = parent == null ? db.CalculationType.Single(x => x.Code == "CFC") : parent.CalculationCalcHeader.CalculationType;

        // For a hybrid transaction, parentId is a TRYear id rather than a calc header id.
        var parentTaxReturnYear = parentType == CfcParent.HybridTransaction ? db.TRYear.Single(x => x.TRYearID == parentId) : null;

        // For non-corporate parents the CTC header comes only from the source calculation, so it
        // is null when there is no source.
        var parentCtcCalcHeader = parentType != CfcParent.CorporateTaxCalculation
            ? sourceCfcCalculation?.CtcCalcHeader
            : parent == null
                ? db.CalcHeader.Include(x => x.TaxPeriod).Single(x => x.Id == parentId)
                : parent.CtcCalcHeader;

        // For a hybrid transaction, this picks the company's tax period with the latest EndDate
        // that ends on or before the return year's end. For example, with periods ending in March
        // and September and a return year ending in June, the March period is chosen.
        var taxPeriod = parentType == CfcParent.HybridTransaction ? (from period in db.TaxPeriod
                                                                     join year in db.TaxYear on period.TaxYearID equals year.TaxYearID
                                                                     where (year.CompanyID == parentTaxReturnYear!.CompanyID) && (period.EndDate <= parentTaxReturnYear.EndDate)
                                                                     select period).OrderByDescending(x => x.EndDate).Take(1).Single() : parentCtcCalcHeader!.TaxPeriod;

        // The company's own "Controlled Foreign Company Calculation" template must exist before
        // previousTemplate is selected further down.
        await TemplateLogic.ImportIndividualTemplateIfMissing(
                                            db,
                                            company.ParentCompanyId,
                                            company.Id,
                                            lockInfo,
                                            "Controlled Foreign Company Calculation");

        var targetCfcCalcHeader = parent?.CalculationCalcHeader;
        // A new header starts in the "New" state and is owned by the parent company, not the
        // foreign company.
        if (targetCfcCalcHeader == null)
        {
            targetCfcCalcHeader = new CalcHeader()
            {
                CompanyId = company.ParentCompanyId,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                CalculationType = calculationType,
                TaxPeriodId = taxPeriod.TaxPeriodID,
                CalculationStateId = DatabaseSelector.SelectCalculationStateByName(db, "New").CalculationStateID,
                DateModified = DateTime.Now,
            };
        }
        // An Id of 0 means the header is not yet stored; existing headers are not added again.
        if (targetCfcCalcHeader.Id == 0)
            db.CalcHeader.Add(targetCfcCalcHeader);

        if (parent == null)
        {
            parent = new ControlledForeignCompanyCalculation()
            {
                CalculationCalcHeader = targetCfcCalcHeader,
                CtcCalcHeaderId = parentType == CfcParent.CorporateTaxCalculation ? parentCtcCalcHeader!.Id : (int?)null,
                TaxReturnYearId = parentType == CfcParent.HybridTransaction ? parentTaxReturnYear!.TRYearID : (int?)null,
                CurrencyId = company.LinkedForeignCompanyId == null ? newCurrencyId : (int?)null,
                ControlledForeignCompanyId = controlledForeignCompanyId,
                FBEExemption1 = sourceCfcCalculation?.FBEExemption1 == true,
                FBEExemption2 = sourceCfcCalculation?.FBEExemption2 == true,
                FBEExemption3 = sourceCfcCalculation?.FBEExemption3 == true,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now,
            };
        }
        if (parent.Id == 0)
            db.ControlledForeignCompanyCalculation.Add(parent);


        var previousTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndNameAndCfc(db, company.ParentCompanyId, company.Id, "Controlled Foreign Company Calculation");
        // Groups and items come from the first available source in this order: the stored target
        // header, then the source header, then the template. As a result, an existing target keeps
        // its own structure and does not take the source's.
        var targetTemplateGroups =
            targetCfcCalcHeader.Id > 0 ? FetchHelper.SelectCalculationGroupsCTCByHeader(db, targetCfcCalcHeader.Id) :
            sourceCfcCalculation != null ? FetchHelper.SelectCalculationGroupsCTCByHeader(db, sourceCfcCalculation.CalculationCalcHeaderId) :
            DatabaseSelector.SelectCalculationGroupsByTemplate(db, previousTemplate.CalculationTemplateID);

        var targetTemplateItems =
            targetCfcCalcHeader.Id > 0 ? FetchHelper.SelectCalculationItemsCTCByHeader(db, targetCfcCalcHeader.Id) :
            sourceCfcCalculation != null ? FetchHelper.SelectCalculationItemsCTCByHeader(db, sourceCfcCalculation.CalculationCalcHeaderId) :
            FetchHelper.SelectCalculationItemsByTemplate(db, previousTemplate.CalculationTemplateID);

        var sourceTemplateGroups = sourceCfcCalculation != null ? FetchHelper.SelectCalculationGroupsCTCByHeader(db, sourceCfcCalculation.CalculationCalcHeaderId) : new List<CalculationGroup>();
        var sourceTemplateItems = sourceCfcCalculation != null ? FetchHelper.SelectCalculationItemsCTCByHeader(db, sourceCfcCalculation.CalculationCalcHeaderId) : new List<CalculationItem>();

        // The tax year counts as new only when a source exists and its tax year differs from the
        // target header's; this flag controls which comments carry over and whether the loss rules
        // run.
        var isNewTaxYear = sourceCfcCalculation != null && sourceCfcCalculation.CalculationCalcHeader.TaxPeriod.TaxYearID != targetCfcCalcHeader.TaxPeriod.TaxYearID;

        var calcReviewComment = new List<CalcReviewComment>();
        var calcReviewCommentCalculationItem = new List<CalcReviewComment>();

        // Open review comments on the source are carried only within the same tax year.
        if (!isNewTaxYear && sourceCfcCalculation != null)
        {
            calcReviewComment = db.CalcReviewComment.Where(x => x.CalculationTypeId == sourceCfcCalculation.CalculationCalcHeader.CalculationTypeId && x.TaxPeriodId == sourceCfcCalculation.CalculationCalcHeader.TaxPeriodId && x.IsClosed == false).Include(x => x.CalcReviewCommentItem).ToList();
        }

        // Target-side comments are loaded only when both a stored target header and a source
        // exist.
        if (targetCfcCalcHeader.Id > 0 && sourceCfcCalculation != null)
        {
            calcReviewCommentCalculationItem = db.CalcReviewComment.Where(x => x.CalculationTypeId == targetCfcCalcHeader.CalculationTypeId && x.TaxPeriodId == targetCfcCalcHeader.TaxPeriodId).Include(x => x.CalcReviewCommentItem).ToList();
        }

        var calcReviewCommentCtcItem = db.CTCItem.Where(x => x.CalcHeaderID == targetCfcCalcHeader.Id).Include(x => x.CalculationGroup).ToList();

        var calcReviewComments = sourceCfcCalculation != null ? db.CTCItem.Where(x => x.CalcHeaderID == sourceCfcCalculation.CalculationCalcHeaderId).Include(x => x.CalculationGroup).ToList() : new List<CTCItem>();

        List<WorksheetMapping>? previousWorksheetMapping = null;
        // Only the source period's "TP" mappings whose decoded tag begins with "CFC" are kept for
        // copying.
        if (sourceCfcCalculation != null)
        {
            var mappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", sourceCfcCalculation.CalculationCalcHeader.TaxPeriodId);

            var items = from x in mappings
                        let decodeTag = RenveFen.Data.SelectHelper.DecodeTag(x.ItemType!)
                        where decodeTag.Item1 == "CFC"
                        select x;

            previousWorksheetMapping = items.ToList();
        }

        var targetTemplateData = new CalculationData(targetCfcCalcHeader, targetTemplateGroups, targetTemplateItems, calcReviewCommentCtcItem, calcReviewCommentCalculationItem);

        var sourceTemplateData = new CalculationData(sourceCfcCalculation?.CalculationCalcHeader, sourceTemplateGroups, sourceTemplateItems, calcReviewComments, calcReviewComment);

        // Each rule receives target data, source data and the new-year flag. This rule brings
        // negative balances into the next year: a source CFC_HTE_NETINCOME of -1500 becomes the
        // target's CFC_HTE_LOSS, and a negative CFC_K becomes CFC_J, in both currency values.
        // Single throws if either group is missing or appears twice.
        var calculationGroupAndItems = new List<Action<CalculationData, CalculationData, bool>>
        {
            (targetData, sourceData, isNewTaxYear) =>
            {
                if (isNewTaxYear == false)
                    return;

                var sourceTaxableIncome = sourceData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_NETINCOME");
                if(sourceTaxableIncome.CalculationValue < decimal.Zero)
                {
                    var targetLosses = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_LOSS");
                    targetLosses.CalculationValue = sourceTaxableIncome.CalculationValue;
                    targetLosses.FCCalculationValue = sourceTaxableIncome.FCCalculationValue;
                }

                var sourceBookFVAdjustments = sourceData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_K");
                if(sourceBookFVAdjustments.CalculationValue < decimal.Zero)
                {
                    var targetUnrealisedLosses = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_J");
                    targetUnrealisedLosses.CalculationValue = sourceBookFVAdjustments.CalculationValue;
                    targetUnrealisedLosses.FCCalculationValue = sourceBookFVAdjustments.FCCalculationValue;
                }
            },
        };

        // The two flags are complements, with the first true within the same tax year and the
        // second true across years.
        var ret = RollforwardCtcCalculation(
            db,
            targetTemplateData,
            sourceTemplateData,
            isNewTaxYear == false,
            isNewTaxYear,
            calculationGroupAndItems,
            lockInfo);

        // This save runs before the mapping copy, which reads CTCItemID from the rolled-forward
        // items in ret.
        await db.SaveChangesAsync();

        if (previousWorksheetMapping != null)
        {
            foreach (var previousCFCWorksheetMapping in previousWorksheetMapping)
            {
                // A default pair with a null Key means no match, and that mapping is skipped; more
                // than one match throws.
                var match = ret.SingleOrDefault(pair => PairMatches(previousCFCWorksheetMapping, pair.Key));
                if (match.Key != null)
                {
                    var worksheetMapping = db.WorksheetMapping.Create();
                    worksheetMapping.ItemType = previousCFCWorksheetMapping.ItemType;
                    worksheetMapping.ItemID = match.Value.CTCItemID;
                    worksheetMapping.WorksheetRow = previousCFCWorksheetMapping.WorksheetRow;
                    worksheetMapping.SignChange = previousCFCWorksheetMapping.SignChange;
                    worksheetMapping.Percentage = previousCFCWorksheetMapping.Percentage;
                    worksheetMapping.CreatedByUserID = lockInfo.UserID;
                    worksheetMapping.DateCreated = DateTime.Now;
                    worksheetMapping.ModifiedByUserID = lockInfo.UserID;
                    worksheetMapping.DateModified = worksheetMapping.DateCreated;
                    worksheetMapping.CalculationType = "TP";
                    // New mappings point at the target tax period and keep the original row, sign
                    // change and percentage.
                    worksheetMapping.CalculationID = targetTemplateData.Header.TaxPeriodId;
                    db.WorksheetMapping.Add(worksheetMapping);
                }
            }
        }

        // This second save stores the copied mappings before the state history row is written.
        await db.SaveChangesAsync();

        // A state history row with no previous state is written on every call that reaches here,
        // whether the header is new or already existed.
        if (targetCfcCalcHeader.Id != 0)
        {
            db.CalculationStateHistory.Add(new CalculationStateHistory()
            {
                CalcHeaderID = targetCfcCalcHeader.Id,
                PreviousState = null,
                NewStateID = targetCfcCalcHeader.CalculationStateId,
                ChangedUserID = lockInfo.UserID
            });
            await db.SaveChangesAsync();
        }

        // This runs last, after all of the above has been saved.
        await SetupCtcItemsIfNeeded(db, parentId, parentType, lockInfo);
    }
}
