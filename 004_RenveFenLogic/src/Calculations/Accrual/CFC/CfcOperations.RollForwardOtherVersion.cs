using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    /// <summary>
    /// Operations on controlled foreign company calculations and their CTC items.
    /// </summary>
    public static partial class CfcOperations
    {
        #region F316 CTC rollforward (Q4C CFC Activity)

        /// <summary>
        /// Creates or rolls forward the CFC calculation whose parent is an F316 CTC.
        /// </summary>
        public static async Task CreateOrRollForwardCfcCalculationForCtc(IRenveFenDbContext db, int controlledForeignCompanyId, int parentCtcCalcHeaderId, DateTime taxPeriodStartDate, int? newCurrencyId, LockInfo lockInfo, CalculationAction action)
        {
            var controlledForeignCompany = db.ControlledForeignCompany.Single(cfc => cfc.ControlledForeignCompanyID == controlledForeignCompanyId);
            var sourceCfcCalculation = controlledForeignCompany is ForeignSubsidiary fs ? fs.ControlledForeignCompanyCalculation : (controlledForeignCompany as ForeignBranch)?.ControlledForeignCompanyCalculation;
            await CreateOrRollForwardCfcCalculation(db, controlledForeignCompanyId, parentCtcCalcHeaderId, CfcParent.F316_CTC, sourceCfcCalculation, newCurrencyId, lockInfo, action);
        }

        #endregion

        #region TaxReturn Rollforward

        /// <summary>
        /// Rollforwards a Tax Return's CFC calculation to the given tax year
        /// </summary>
        public static async Task CreateCfcCalculationForTaxReturn(IRenveFenDbContext db, int controlledForeignCompanyId, int parentTaxReturnYear, int? newCurrencyId, LockInfo lockInfo)
        {
            // Single throws if the id matches no company or more than one.
            var controlledForeignCompany = db.ControlledForeignCompany.Single(cfc => cfc.ControlledForeignCompanyID == controlledForeignCompanyId);
            var foreignSubsidiary = controlledForeignCompany as ForeignSubsidiary;
            var foreignBranch = controlledForeignCompany as ForeignBranch;

            ControlledForeignCompanyCalculation sourceCfcCalculation;
            // Only a foreign subsidiary or a foreign branch is expected. Any other type falls into
            // the branch case, where the cast above leaves null.
            if (controlledForeignCompany.CFCType == CFCType.ForeignSubsidiary)
            {
                sourceCfcCalculation = foreignSubsidiary.ControlledForeignCompanyCalculation;
            }
            else
            {
                sourceCfcCalculation = foreignBranch.ControlledForeignCompanyCalculation;
            }

            var sourceTaxYear = sourceCfcCalculation.TaxPeriod.TaxYear;
            // Rolling forward is only allowed from an earlier or the same tax year. A later source
            // year is rejected before anything is added to the context.
            if (sourceTaxYear > parentTaxReturnYear)
            {
                throw new Exception("Cannot rollforward a CFC from a later tax year to an earlier tax year");
            }

            // When the years match, the return found for this company and year is used directly.
            // No return is created, and SingleOrDefault throws if more than one matches.
            if (sourceTaxYear == parentTaxReturnYear)
            {
                // Simple case, just assume there's an existing TaxReturnItem for this tax year and create the calc
                var taxReturn = db.TaxReturnItem.Where(x => x.ControlledForeignCompanyCalculation.ControlledForeignCompanyID == controlledForeignCompanyId && x.CalendarYear == parentTaxReturnYear).SingleOrDefault();
                await CreateOrRollForwardCfcCalculation(db, controlledForeignCompanyId, taxReturn.ID, CfcParent.TaxReturn, sourceCfcCalculation, newCurrencyId, lockInfo, CalculationAction.Open);
            }
            else
            {
                var currentTaxYear = sourceTaxYear;
                ControlledForeignCompanyCalculation currentSourceCfcCalculation = sourceCfcCalculation;
                // One tax return is opened or reopened per year from the year after the source
                // year up to the parent year. For a source year of 2019 and a parent year of 2022,
                // the loop handles 2020, 2021 and 2022 in that order, each built from the one
                // before.
                while (currentTaxYear < parentTaxReturnYear)
                {
                    var nextTaxYear = currentTaxYear + 1;
                    var targetTaxReturn = db.TaxReturnItem.Where(x => x.ControlledForeignCompanyCalculation.ControlledForeignCompanyID == controlledForeignCompanyId && x.CalendarYear == nextTaxYear).SingleOrDefault();
                    // A missing tax return for the year is created and attached to the company's
                    // return header so the roll can continue. It is saved here, so it has an ID
                    // when passed to the rollforward below.
                    if (targetTaxReturn == null) //create a new Tax Return
                    {
                        var newTaxReturn = new TaxReturnItem
                        {
                            CalendarYear = currentTaxYear + 1
                        };

                        controlledForeignCompany.CFCReturnHeaderItem.TaxReturnItem.Add(newTaxReturn);
                        db.TaxReturnItem.Add(newTaxReturn);
                        db.SaveChanges();
                        targetTaxReturn = newTaxReturn;
                    }

                    // An existing return without a calculation is opened, and one that already has
                    // a calculation is reopened.
                    var calcAction = targetTaxReturn.ControlledForeignCompanyCalculation == null ? CalculationAction.Open : CalculationAction.Reopen;
                    await CreateOrRollForwardCfcCalculation(db, controlledForeignCompanyId, targetTaxReturn.ID, CfcParent.TaxReturn, currentSourceCfcCalculation, newCurrencyId, lockInfo, calcAction);

                    if (nextTaxYear != parentTaxReturnYear)
                    {
                        // Past the first rolled year, the next source is the calculation the
                        // company now references, for a foreign subsidiary or a foreign branch.
                        currentSourceCfcCalculation = (db.ControlledForeignCompany.Single(x => x.ControlledForeignCompanyID == controlledForeignCompanyId) is ForeignSubsidiary fs ? fs.ControlledForeignCompanyCalculation : foreignBranch.ControlledForeignCompanyCalculation);
                    }
                    currentTaxYear = nextTaxYear;
                }
            }
        }

        #endregion

        #region CFC Calculation & CTC rollforward

        /// <summary>
        /// Creates, rolls forward or reopens the CFC calculation of the given parent and rolls forward its CTC items.
        /// </summary>
        public static async Task CreateOrRollForwardCfcCalculation(IRenveFenDbContext db, int controlledForeignCompanyId, int parentId, CfcParent parentType, ControlledForeignCompanyCalculation sourceCfcCalculation, int? newCurrencyId, LockInfo lockInfo, CalculationAction action)
        {
            var controlledForeignCompany = db.ControlledForeignCompany.Single(cfc => cfc.ControlledForeignCompanyID == controlledForeignCompanyId);
            
            var sourceCurrencyId = sourceCfcCalculation.CalcHeaderItem.FXConvention.CurrencyID;
            // The target tax year comes from the parent tax return. For an F316 CTC parent it is
            // the source calculation's own year, so the source must not be null for either parent
            // type.
            var parentTaxReturnYear = parentType == CfcParent.TaxReturn
                ? db.TaxReturnItem.Single(tr => parentId == tr.ID).CalendarYear
                : sourceCfcCalculation.TaxPeriod.TaxYear;

            // ToMutuallyExclusive picks the parent's CTC for the module of the lock. Because
            // SingleOrDefault can return null, the lookup of the AEI schedule child below depends
            // on it being present.
            var parentCTC = db.F316_CTC.Where(ctc => ctc.CFCParentId == parentId && ctc.CFCParentTypeId == (int)parentType)
                .ToMutuallyExclusive(lockInfo.ModuleLayout.ModuleId.ToEnum<ModuleId>())
                .SingleOrDefault();

            // The target tax period for the parent year is fetched, or created when it does not
            // exist yet.
            var targetTaxPeriod = db.TaxPeriodItem.GetOrCreateSingle(tp => tp.CalendarYear == parentTaxReturnYear);

            // CTC eligibility calculation is handled outside CFC module, so copy F860 CTC as needed
            var copyF860Ctc = parentType == CfcParent.TaxReturn;

            // The special rules should not vary over time, so get them once here on the client side instead of in the loop below
            var specialRules = GetSpecialRules(controlledForeignCompany.CFCType);

            ControlledForeignCompanyCalculation sourceCFC = sourceCfcCalculation;
            ControlledForeignCompanyCalculation existingTargetCFC = null;

            // GLC-7426 Always perform calcs on the master copy, even if opened by Q4C Active users
            CalculationModuleLayout calculationModuleLayout = new CalculationModuleLayout
            {
                LinkedCalcModuleName = null,
                ModuleId = (int)ModuleId.Accrual,
            };
            var calculationContext = new CalculationBusinessData<ControlledForeignCompanyCalculation, CFCOperationType>(db, calculationModuleLayout, lockInfo)
            {
                CorporateEntityTypeId = (int)CorporateEntityType.Standard,
                TaxPeriod = targetTaxPeriod,
                CurrencyId = newCurrencyId ?? sourceCurrencyId,
                TaxCalendarYear = parentTaxReturnYear,
            };

            if (parentType == CfcParent.TaxReturn)
            {
                var taxReturn = db.TaxReturnItem.Single(tr => parentId == tr.ID);

                // Both prior figures come from this company's tax return whose fiscal year end is
                // the year before the parent year and that has a calculation. They stay null when
                // there is none, and more than one match throws.
                var priorTaxIncome = db.TaxReturnItem.Where(tr => tr.FiscalYearEnd == parentTaxReturnYear - 1 && tr.ControlledForeignCompanyCalculation.ControlledForeignCompanyID == controlledForeignCompanyId && tr.ControlledForeignCompanyCalculationID == tr.ControlledForeignCompanyCalculation.ID).Select(tr => (decimal?)tr.ControlledForeignCompanyCalculation.TaxAdjustedIncomeCalculationValue).SingleOrDefault();
                var priorTaxPaidOrAccruedOnTax = db.TaxReturnItem.Where(tr => tr.FiscalYearEnd == parentTaxReturnYear - 1 && tr.ControlledForeignCompanyCalculation.ControlledForeignCompanyID == controlledForeignCompanyId && tr.ControlledForeignCompanyCalculationID == tr.ControlledForeignCompanyCalculation.ID).Select(tr => (decimal?)tr.ControlledForeignCompanyCalculation.TaxPaidOrAccruedOnTaxAdjustedIncomeCalculationValue).SingleOrDefault();

                var f860 = new F860Ctc(parentId, priorTaxIncome, priorTaxPaidOrAccruedOnTax);
                var f860Mapper = new TaxReturnItemToF860CtcMapper(db, f860);
                f860Mapper.FillInCtcValues(taxReturn);
                calculationContext.F860CtcCalculationData = f860;
            }

            calculationContext.SourceCalculation = sourceCFC;

            // The existing target is always passed as null here, so the action alone decides how
            // the target calculation is produced.
            var newCFCCalculation = CfcMethods.CreateOrRollForwardOrReopenCFCCalculation(calculationContext, action, existingTargetCFC, copyF860Ctc, specialRules);

            // Values and review comments are copied only when the calculation is opened. On a
            // reopen the CTC items are recreated with zero values.
            var copiedCtcItems = RollforwardCtcCalculation(db, newCFCCalculation.F316_CTC, sourceCFC?.F316_CTC, action == CalculationAction.Open, true, specialRules, lockInfo);
            // Is the parent CTC included in the child AEI Sched? Then grab its calc value:
            var aeiScheduleCtcChild = parentCTC == null ? null : db.AEIScheduleCtcChild.SingleOrDefault(x => x.CTCId == parentCTC.ID);

            // The value of the CTC item whose eligibility level has sequence 1 is passed to the
            // AEI schedule child. If no copied item has that level, zero is passed.
            var cfcCtcCalculationValue = copiedCtcItems.FirstOrDefault(x => x.Key.ControlledForeignCompanyRoleCalc.Sequence == 1).Value?.CalculationValue ?? 0;

            if (aeiScheduleCtcChild != null)
                aeiScheduleCtcChild.CalculationValue = cfcCtcCalculationValue;

            // Perform F860 calculation if we just created it
            if (parentType == CfcParent.TaxReturn)
            {
                var taxReturn = db.TaxReturnItem.Single(tr => parentId == tr.ID);

                CalculateTaxReturnF860(db, newCFCCalculation, taxReturn, lockInfo);
            }

            // Tax return figures are calculated after the CTC rollforward so they use the copied
            // values, and everything is saved in one call.
            db.SaveChanges();
        }


        /// <summary>
        /// Rolls forward the CTC groups, items and review comments from the source calculation data to the target calculation data.
        /// Returns a map from each copied source CTC item to its target CTC item.
        /// </summary>
        private static Dictionary<CTCItem, CTCItem> RollforwardCtcCalculation(IRenveFenDbContext db, CalculationData targetCalculationData, CalculationData sourceCalculationData, bool copyValues, bool isNewTaxYear, IEnumerable<Action<CalculationData, CalculationData, bool>> specialRules, LockInfo lockInfo)
        {
            
                var sourceNewCtcMap = new Dictionary<CTCItem, CTCItem>();

                foreach (var targetCalculationGroup in targetCalculationData.Groups)
                {
                    // Source groups are matched by calculation category, not by id, because the
                    // target calculation has its own group ids. Duplicate categories make
                    // SingleOrDefault throw.
                    var sourceCalculationGroup = sourceCalculationData == null ? null : sourceCalculationData.Groups.SingleOrDefault(a => a.CalculationCategory == targetCalculationGroup.CalculationCategory);
                    // The group-level value is the one with no item id. It is looked up or
                    // created, so every target group always ends up with a value row.
                    var targetCtcItem = targetCalculationData.FindOrCreateValueByGroupAndItemId(targetCalculationGroup.CalculationGroupID);
                    var sourceCtcItem = copyValues && sourceCalculationGroup != null ? sourceCalculationData.Values.SingleOrDefault(a => a.CalculationGroupID == sourceCalculationGroup.CalculationGroupID && a.CalculationItemID == null) : null;

                    // Only values that were actually copied are added to the map. A source value
                    // that appears twice would make Add throw.
                    if (sourceCtcItem != null)
                        sourceNewCtcMap.Add(sourceCtcItem, targetCtcItem);

                    CreateOrRollforwardGroupOrItem(db, targetCalculationData.Header, targetCalculationGroup, null, targetCtcItem, sourceCtcItem, lockInfo);

                    if (copyValues)
                    {
                        // An existing target comment is replaced only when the source has one. If
                        // the source has none, the target comment stays as it is.
                        var sourceReviewComment = sourceCalculationData?.ReviewComments?.SingleOrDefault(crc => sourceCalculationGroup != null && crc.CalculationGroupID == sourceCalculationGroup.CalculationGroupID);
                        var existingReviewComment = targetCalculationData.ReviewComments?.SingleOrDefault(crc => crc.CalculationGroupID == targetCalculationGroup.CalculationGroupID);
                        if (sourceReviewComment != null)
                            RollForwardReviewComment(db, sourceReviewComment, existingReviewComment, targetCalculationData.Header.Id);
                    }
                    //sourceCalculationItem could be null

                    foreach (var targetCalculationItem in targetCalculationData.Items.Where(a => a.CalculationGroupID == targetCalculationGroup.CalculationGroupID).ToList())
                    {
                        var sourceCalculationItem = sourceCalculationGroup == null ? null : sourceCalculationData.Items.SingleOrDefault(a => a.CalculationGroupID == sourceCalculationGroup.CalculationGroupID && a.CalculationItemCategory == targetCalculationItem.CalculationItemCategory);
                        var targetValue = targetCalculationData.FindOrCreateValueByGroupAndItemId(targetCalculationGroup.CalculationGroupID, targetCalculationItem.CalculationItemID);
                        var sourceValue = copyValues && sourceCalculationItem != null ? sourceCalculationData.Values.SingleOrDefault(a => a.CalculationGroupID == sourceCalculationGroup.CalculationGroupID && a.CalculationItemID == sourceCalculationItem.CalculationItemID) : null;

                        if (sourceValue != null)
                            sourceNewCtcMap.Add(sourceValue, targetValue);

                        CreateOrRollforwardGroupOrItem(db, targetCalculationData.Header, targetCalculationGroup, targetCalculationItem, targetValue, sourceValue, lockInfo);

                        if (copyValues)
                        {
                            var sourceReviewComment = sourceCalculationData?.ReviewComments?.SingleOrDefault(crc => sourceCalculationItem != null && crc.CalculationItemID == sourceCalculationItem.CalculationItemID);
                            var existingReviewComment = targetCalculationData.ReviewComments?.SingleOrDefault(crc => crc.CalculationItemID == targetCalculationItem.CalculationItemID);
                            if (sourceReviewComment != null)
                                RollForwardReviewComment(db, sourceReviewComment, existingReviewComment, targetCalculationData.Header.Id);
                        }
                    }
                }

                // Special rules run after all groups and items are copied, so they can overwrite
                // what was rolled forward.
                if (specialRules != null)
                    foreach (var specialRule in specialRules)
                        specialRule(targetCalculationData, sourceCalculationData, isNewTaxYear);

                return sourceNewCtcMap;
        }

        private static void CreateOrRollforwardGroupOrItem(IRenveFenDbContext db, CalcHeader targetCalcHeader, CalculationGroup targetCalculationGroup, CalculationItem targetCalculationItem, CTCItem targetCtcItem, CTCItem sourceCtcItem, LockInfo lockInfo)
        {
                targetCtcItem.CalculationGroupID = targetCalculationGroup.CalculationGroupID;
                targetCtcItem.CalculationItemID = targetCalculationItem?.CalculationItemID;
                // Copy CTC values from source to target
                targetCtcItem.CalculationValue = sourceCtcItem?.CalculationValue ?? 0;
                targetCtcItem.FCCalculationValue = sourceCtcItem?.FCCalculationValue ?? 0;
                targetCtcItem.ModifiedByUserID = lockInfo.UserID;
                // DateModified is taken before DateCreated is set, so a new item gets its default
                // date here, not the creation time.
                targetCtcItem.DateModified = targetCtcItem.DateCreated;
                targetCtcItem.CalcHeader = targetCalcHeader;
                // An id of 0 means the item is not yet stored, so only then are the creator fields
                // set and the item added to the context.
                if (targetCtcItem.CTCItemID == 0)
                {
                    targetCtcItem.CreatedByUserID = lockInfo.UserID;
                    targetCtcItem.DateCreated = DateTime.Now;
                    db.CTCItem.Add(targetCtcItem);
                }
            
        }

        private static void RollForwardReviewComment(IRenveFenDbContext db, CalcReviewComment previousCalcReviewComment, CalcReviewComment existingCalcReviewComment, int newCalcHeaderId)
        {
            // The old comment and its items are removed first so there is only one comment for
            // each group or item.
            if (existingCalcReviewComment != null)
            {
                db.CalcReviewCommentItem.RemoveRange(existingCalcReviewComment.CalcReviewCommentItem);
                db.CalcReviewComment.Remove(existingCalcReviewComment);
            }

            var newReviewComment = new CalcReviewComment
            {
                TaxPeriodId = previousCalcReviewComment.TaxPeriodId,
                CalculationTypeId = previousCalcReviewComment.CalculationTypeId,
                CalculationGroupID = previousCalcReviewComment.CalculationGroupID,
                CalculationItemID = previousCalcReviewComment.CalculationItemID,
                IsClosed = previousCalcReviewComment.IsClosed,
                CalcHeaderId = newCalcHeaderId,
                CreatedByUserID = previousCalcReviewComment.CreatedByUserID,
                DateCreated = previousCalcReviewComment.DateCreated,
                ModifiedByUserID = previousCalcReviewComment.ModifiedByUserID,
                DateModified = previousCalcReviewComment.DateModified
            };
            db.CalcReviewComment.Add(newReviewComment);

            foreach (var previousCalcReviewCommentItem in previousCalcReviewComment.CalcReviewCommentItem)
            {
                var newReviewCommentItem = new CalcReviewCommentItem
                {
                    CalcReviewComment = newReviewComment,
                    Sequence = previousCalcReviewCommentItem.Sequence,
                    Comment = previousCalcReviewCommentItem.Comment,
                    CreatedByUserID = previousCalcReviewCommentItem.CreatedByUserID,
                    DateCreated = previousCalcReviewCommentItem.DateCreated,
                    ModifiedByUserID = previousCalcReviewCommentItem.ModifiedByUserID,
                    DateModified = previousCalcReviewCommentItem.DateModified
                };
                db.CalcReviewCommentItem.Add(newReviewCommentItem);
            }

            // This saves on every comment, so earlier changes in the same context are saved with
            // it.
            db.SaveChanges();
        }

        #endregion

        /// <summary>
        /// Adds the CTC items of every eligibility level that the parent's F316 CTC does not have yet.
        /// </summary>
        public static async Task SetupCtcItemsIfNeeded(IRenveFenDbContext db, int parentEntityId, CfcParent parentType, LockInfo lockInfo)
        {
            // When the parent has no CTC for this module, this is null and reading its items below
            // throws.
            var parentCTC = db.F316_CTC.Where(ctc => ctc.CFCParentId == parentEntityId && ctc.CFCParentTypeId == (int)parentType)
                .ToMutuallyExclusive(lockInfo.ModuleLayout.ModuleId.ToEnum<ModuleId>())
                .SingleOrDefault();

            var calcItems = parentCTC.CTCItem.ToList();

            // Levels go in sequence order. A missing level gets its group value plus three item
            // rows, and a level that has any item is left alone.
            foreach (var eligibilityLevel in db.ControlledForeignCompanyRoleCalc.OrderBy(x => x.Sequence).ToList())
            {
                if (!calcItems.Any(x => x.ControlledForeignCompanyRoleCalcCategoryID == eligibilityLevel.ID))
                {
                    OpenCFCInterface.AddCTCItem(parentCTC, eligibilityLevel, null, lockInfo.UserID, lockInfo.UserID);
                    OpenCFCInterface.AddCTCItem(parentCTC, eligibilityLevel, CFCCalculationItemEnum.IncomeByEntity, lockInfo.UserID, lockInfo.UserID);
                    OpenCFCInterface.AddCTCItem(parentCTC, eligibilityLevel, CFCCalculationItemEnum.NetTaxOnIncome, lockInfo.UserID, lockInfo.UserID);
                    OpenCFCInterface.AddCTCItem(parentCTC, eligibilityLevel, CFCCalculationItemEnum.TaxRateDifferential, lockInfo.UserID, lockInfo.UserID);
                }
            }
        }

#if OTHER_VERSION // the copies built are DeleteCfc/GetCFCCalulationIDFromItemID in CfcOperations.DeleteAndRenameCfc.cs and DeleteCFC in CfcOperations.DeleteCFC.cs
        #region CFC Deletion

        /// <summary>
        /// Deletes the CFC with the given id.
        /// </summary>
        public static async Task<bool> DeleteCfc(IRenveFenDbContext db, int cfcId)
        {
            var cfc = db.ControlledForeignCompany.Single(x => x.ControlledForeignCompanyID == cfcId);
            return await db.DeleteCfc(cfc);
        }

        /// <summary>
        /// Deletes the CFC with the given id if it can be deleted.
        /// </summary>
        public static async Task<bool> DeleteCFC(IRenveFenDbContext db, int ID)
        {
            var cfc = db.ControlledForeignCompany.Single(x => x.ControlledForeignCompanyID == ID);
            // The company is removed only when the check allows it. The caller has to save,
            // because this method does not.
            var deleteable = await cfc.CanDeleteCfc(db);
            if (deleteable)
            {
                // The subtype set and the base set are both told to remove the same entity, as the
                // company is stored under both.
                if (cfc is ForeignBranch)
                    db.ForeignBranch.Remove((ForeignBranch)cfc);
                else
                    db.ForeignSubsidiary.Remove((ForeignSubsidiary)cfc);
                db.ControlledForeignCompany.Remove(cfc);
                return true;
            }
            return false;
        }

        #endregion

        #region SQ-PORT utility methods

        /// <summary>
        /// Returns the id of the calculation header that owns the given CTC item.
        /// </summary>
        public static async Task<int> GetCFCCalulationIDFromItemID(IRenveFenDbContext db,int itemID)
        {
            var calcIDQuery = db.CTCItem.Where(x => x.CTCItemID == itemID).Select(x => x.CalcHeader.Id);

            // If no item matches, the result is 0 instead of an error.
            return await calcIDQuery.SingleOrDefaultAsync();
        }

        #endregion
#endif
    }
}
