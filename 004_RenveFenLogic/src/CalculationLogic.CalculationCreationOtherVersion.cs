/*
 * Rolls a company's calculation forward into a new tax period. CreateDISBSCalculation first finds
 * or creates the target period and a new CalcHeader through CreateTaxPeriodAndHeaderAsync, which
 * also creates or updates the company's last used tax period. It then copies the RTL calculation
 * and, through CreateCTLCalculation, the FORM_260 (CTL) calculation, passing the same
 * calcGroupMapping and calcItemMapping dictionaries and the comment rollforward helper to both
 * steps. A progress counter is passed by value and handed back, so each step continues the
 * numbering of the one before. CalculateCapexDataForCTC separately sums per-income-category group
 * values into capex input for CalculateCapex.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;
using System.Data.SqlClient;
using MoreLinq;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Create a DISBS Calculation.
        /// </summary>
        /// <exception cref="SqlNullValueException">An attempt to use the null value 
        /// resulted in an exception. You should code defensively; that is, 
        /// you should never assume that a column contains a value or that the 
        /// value is not NULL.</exception>
        /// <exception cref="DbEntityValidationException">The save
        /// was aborted because validation of entity property values failed.</exception>
        /// <exception cref="InvalidOperationException">The last operation performed on the database
        /// produced an unknown error.</exception>
        /// <returns>Returns the newly created DISBS Calculation header and the associated tax period ID.</returns>
        public async static Task<(int, DISBSHeader)> CreateDISBSCalculation(
            IRenveFenDbContext db,
            WaitOperationUpdateChannel waitOperationUpdateChannel,
            MeasuredWaitOperationTask waitOperationTask,
            int progressCounter,
            int companyId,
            TaxPeriod newTaxPeriod,
            TaxPeriod previousTaxPeriod,
            List<CalculationTemplate> companyCalculationTemplates,
            List<CalculationGroup> companyCalculationGroups,
            List<CalculationItem> companyCalculationItems,
            int previousCalculationId,
            Dictionary<int, int> calcGroupMapping,
            Dictionary<long, long?> calcItemMapping,
            bool inNewTaxYear,
            List<CTCItem> prevCTCItems,
            CommentItemRollforwardHelper commentItemRollforwardHelper,
            LockInfo lockInfo)
        {

            #region Create new Tax Period (if necessary)
            // Unsaved data-layer copy of the requested period; its Year, Period and SequenceNumber
            // drive the lookup, and the whole object is used to create the period when no match
            // exists and is handed on to the finalize step.
            var requestedTaxPeriod = new RenveFen.Data.TaxPeriod()
            {
                Year = newTaxPeriod.Year,
                Period = newTaxPeriod.Period,
                SequenceNumber = newTaxPeriod.SequenceNumber,
                StartDate = newTaxPeriod.StartDate,
                EndDate = newTaxPeriod.EndDate,
                EditingLocked = newTaxPeriod.EditingLocked,
                OriginalTaxPeriod = newTaxPeriod.OriginalTaxPeriod,
                FilingDueDate = newTaxPeriod.FilingDueDate,
                FilingDueDateNoExt = newTaxPeriod.FilingDueDateNoExt,
                FoundTaxPeriod = newTaxPeriod.FoundTaxPeriod,
            };
            // The lookup is scoped by the TaxYearID of the incoming period, so the same year,
            // period and sequence under another tax year is a different row.
            var createTaxPeriodResult = await CreateTaxPeriodAndHeaderAsync(db, newTaxPeriod.TaxYear.TaxYearID,
                requestedTaxPeriod,
                lockInfo, previousCalculationId, companyId, waitOperationUpdateChannel, waitOperationTask, progressCounter);
            // From here on newTaxPeriod is the found or created entity, so later steps use its
            // TaxPeriodID and TaxYear rather than the caller's object.
            newTaxPeriod = createTaxPeriodResult.newTaxPeriod;
            var newCalculation = createTaxPeriodResult.newCalculation;
            // The helper increments the counter once per Send; e.g. 10 goes in, four messages are
            // sent, 14 comes back, and the message below is sent as 15.
            progressCounter = createTaxPeriodResult.progress;
            #endregion

            #region Create new RTL Calculation
            waitOperationUpdateChannel.Send(waitOperationTask, ++progressCounter, "Copying Real Estate Tax Losses...");
            // calcGroupMapping and calcItemMapping are the same dictionary instances later given
            // to the CTL step, so anything written into them here is visible there.
            var rtlResult = await CreateRTLCalculationAsync(db, previousCalculationId, companyId, newTaxPeriod, previousTaxPeriod, companyCalculationTemplates, companyCalculationGroups, companyCalculationItems, newCalculation.CalculationId, calcGroupMapping, calcItemMapping, commentItemRollforwardHelper, inNewTaxYear, lockInfo);
            #endregion



            #region Create CTL_CF value for CTC calculation
            // Keeps only prior CTC items whose MigrationOption is set and equals CarryForward;
            // items with no option are dropped, and a null prevCTCItems yields an empty list so
            // the finalize step never sees null.
            var calcMigrationLosses = prevCTCItems != null ? prevCTCItems.Where(cti => cti.MigrationOption.HasValue && cti.MigrationOption.Value == (int)CtMigrationOptions.CarryForward).ToList() : new List<CTCItem>();
            // Sets key 8 to the CTL_CF item value, overwriting any entry the RTL step left there,
            // before CreateCTLCalculation reads the mapping when cloning items.
            calcItemMapping[8] = (int)CtCalculationItems.CTL_CF;
            #endregion

            #region Create new CTL Calculation
            // Same counter continues after the RTL message, so progress numbers stay strictly
            // increasing across steps.
            waitOperationUpdateChannel.Send(waitOperationTask, ++progressCounter, "Copying Corporate Taxload Losses...");
            // Receives the tax year of the period resolved above; note the argument order here is
            // previous period then new period, unlike the RTL call.
            var ctlResult = await CreateCTLCalculation(db, previousCalculationId, companyId, newTaxPeriod.TaxYear, companyCalculationTemplates, companyCalculationGroups, companyCalculationItems, previousTaxPeriod, newTaxPeriod, calcGroupMapping, calcItemMapping, commentItemRollforwardHelper, lockInfo);
            #endregion
            // Collects the header, RTL and CTL results plus the carry-forward losses; the counter
            // passed is its value after the CTL message.
            await FinalizeCreateCalculationsAsync(
                db,
                waitOperationUpdateChannel,
                waitOperationTask,
                progressCounter,
                previousTaxPeriod,
                newTaxPeriod,
                lockInfo,
                commentItemRollforwardHelper,
                inNewTaxYear,
                requestedTaxPeriod,
                calcMigrationLosses,
                newCalculation,
                rtlResult,
                ctlResult);

            // Only the ID of the found or created period is returned; the header element of the
            // tuple is null on this path.
            return (newTaxPeriod.TaxPeriodID, null);
        }


        /// <summary>
        /// Creates (or retrieves if exists) a tax period based on a given tax period and calculation.
        /// </summary>
        /// <returns>Tax period and calc header for newly created calc, followed by progress status.</returns>
        private async static Task<(TaxPeriod newTaxPeriod, CalcHeader newCalculation, int progress)> CreateTaxPeriodAndHeaderAsync(
            IRenveFenDbContext dbContext,
            int taxYearIdValue, 
            RenveFen.Data.TaxPeriod requestedTaxPeriod,
            LockInfo lockInfoValue,
            int previousCalcId,
            int companyIdValue,
            WaitOperationUpdateChannel updateChannel,
            MeasuredWaitOperationTask updateTask,
            int progress)
        {
            updateChannel.Send(updateTask, ++progress, "Finding existing tax period in company schema...");

            // Matches on tax year ID plus year, period and sequence number.
            TaxPeriod existingTaxPeriod = await GetTaxPeriodPocoFromDbContextByYearPeriodSequenceNumberAsync(
                    dbContext, taxYearIdValue, requestedTaxPeriod.Year, requestedTaxPeriod.Period, requestedTaxPeriod.SequenceNumber);

            // A period is created, without child rows and with the given lock info, only when the
            // lookup returns null; an existing period is reused unchanged, so two roll-forwards to
            // the same period share one period row but each gets its own CalcHeader.
            TaxPeriod newTaxPeriod = existingTaxPeriod is null ?
                await CreateTaxPeriodWithoutChildrenForDbcontextAndSaveByIdsAsync(dbContext, taxYearIdValue, requestedTaxPeriod, lockInfoValue)
                : existingTaxPeriod;

            updateChannel.Send(updateTask, ++progress, "Getting/Creating Tax Period...");

            // The header is built from previousCalcId and tied to the resolved period and the
            // caller's lock info.
            var newCalculation = new CalcHeader(previousCalcId)
            {
                TaxPeriodId = newTaxPeriod.TaxPeriodID,
                LockInfo = lockInfoValue
            };
            dbContext.GetDbSet<CalcHeader>().Add(newCalculation);
            // Saved here so the header is persisted before the last-used period update and before
            // the RTL and CTL steps refer to it.
            await dbContext.SaveChangesAsync();

            updateChannel.Send(updateTask, ++progress, "Updating Company's Last Used Tax Period...");

            #region Update Company's __last_used_tax_period

            // The last-used record is looked up per tax year, not per company ID.
            var lastUsedTaxPeriod = await DatabaseSelector.GetLastUsedTaxPeriodPocoFromDbContextAsync(dbContext, taxYearIdValue);
            if (lastUsedTaxPeriod == null)
            {
                // No record yet: one is created from the company's fiscal year as a string and the
                // new period's year, period and sequence number.
                await CreateHelper.CreateLastUsedTaxPeriodAsync(dbContext, Company.Load(dbContext, companyIdValue).FiscalYear.ToString(),
                        newTaxPeriod.Year, newTaxPeriod.Period, newTaxPeriod.SequenceNumber, lockInfoValue, false);
            }
            else
            {
                // The third argument is passed as it stands; the result is compared against
                // Constants.COMPARISON_LESSTHAN below.
                sbyte lastUsedTaxPeriodSequenceComparison = DatabaseSetHelper.CompareSequenceNumbersByTaxPeriod(
                    newTaxPeriod.SequenceNumber, lastUsedTaxPeriod.SequenceNumber, 2);
                // The tracked record is reloaded when the new sequence is not less than the stored
                // one, unless the lock has no owner and its WritingLocked already matches; in
                // every case the fields below are overwritten, e.g. an older sequence still
                // replaces Year, Period and SequenceNumber.
                if (lastUsedTaxPeriodSequenceComparison != Constants.COMPARISON_LESSTHAN
                    && !(string.IsNullOrWhiteSpace(lockInfoValue.LockedBy)
                        && lockInfoValue.WritingLocked == lastUsedTaxPeriod.WritingLocked))
                    lastUsedTaxPeriod = LastUsedTaxPeriod.Load(dbContext, lastUsedTaxPeriod.LastUsedTaxPeriodId);
                // The due date is taken from UsedDueDate rather than FilingDueDate, while the
                // no-extension date is copied directly.
                lastUsedTaxPeriod.FilingDueDate = newTaxPeriod.UsedDueDate;
                lastUsedTaxPeriod.FilingDueDateNoExt = newTaxPeriod.FilingDueDateNoExt;
                lastUsedTaxPeriod.FoundTaxPeriod = newTaxPeriod.FoundTaxPeriod;
                lastUsedTaxPeriod.Year = newTaxPeriod.Year;
                lastUsedTaxPeriod.Period = newTaxPeriod.Period;
                lastUsedTaxPeriod.SequenceNumber = newTaxPeriod.SequenceNumber;
                // Set write access lock if calc is locked.
                lastUsedTaxPeriod.WritingLocked = string.IsNullOrWhiteSpace(newCalculation.LockInfo.LockedBy) ? default(int?) :
                    newCalculation.LockInfo.WritingLocked;
            }

            // One save persists whatever the branch above changed on the last-used record.
            await dbContext.SaveChangesAsync();
            #endregion

            updateChannel.Send(updateTask, ++progress, "Finished Getting/Creating Tax Period...");
            // Returns the counter after the four messages sent in this method.
            return (newTaxPeriod, newCalculation, progress);
        }

        /// <summary>
        /// For each requested income category ID, copies the previous period's tax rate and gold
        /// mining tax rate into the new period; categories without a rate in the previous period
        /// are skipped, and a repeated ID calls CreateCICRate once per occurrence.
        /// </summary>
        private static void CopyCicRatesFromPreviousCalculation(IRenveFenDbContext dbContext, CalcHeader previousCalc, TaxPeriod newTaxPeriodValue, IEnumerable<int> incomeCategoryIds, LockInfo lockInfoValue)
        {
            // Rates are read once for the previous calculation's tax period and then searched in
            // memory.
            var cicRates = DatabaseSelector.SelectCICRatesByTaxPeriod(dbContext, previousCalc.TaxPeriodId);

            foreach (var cicId in incomeCategoryIds)
            {
                // List.Find returns the first matching rate, so only one rate per category is
                // copied.
                var cicRate = cicRates.Find(f => f.CompanyIncomeCategoryID == cicId);
                if (cicRate != null)
                {
                    CreateHelper.CreateCICRate(dbContext, newTaxPeriodValue.TaxPeriodID, cicRate.CompanyIncomeCategoryID, cicRate.TaxRate, cicRate.GoldMiningTaxRate, lockInfoValue, false);
                }
            }
        }

        private async static Task FinalizeCreateCalculationsAsync(
            IRenveFenDbContext dbContext,
            WaitOperationUpdateChannel updateChannel,
            MeasuredWaitOperationTask updateTask,
            int progress,
            TaxPeriod previousTaxPeriodValue,
            TaxPeriod newTaxPeriodValue,
            LockInfo lockInfoValue,
            CommentItemRollforwardHelper rollforwardHelper,
            bool inNewTaxYearValue,
            RenveFen.Data.TaxPeriod requestedTaxPeriod,
            IReadOnlyCollection<CTCItem> calcMigrationLossesValue,
            CalcHeader newCalculationValue,
            CreateRTLCalculationResult rtlResult,
            CreateCTLCalculationResult ctlResult
            )
        {
        }
        #region CTC Capex Calculations
        /// <summary>
        /// Builds one CapexCalcData for the calculation and passes it, in a one-element list, to
        /// CalculateCapex with the given version. Per income category, mining income is the sum of
        /// the CTC_U, CTC_B, CTC_C, CTC_H and CTC_I values and available capex is the CTC_P value,
        /// each also in foreign currency.
        /// </summary>
        internal static CapexData CalculateCapexDataForCTC(Company thisCompany, CalcHeader calculation, IEnumerable<CompanyIncomeCategory> cicList, IEnumerable<CalculationGroup> calculationGroups, IEnumerable<CTCItem> ctCalculationItems, int? version)
        {
            var capexData = new CapexCalcData()
            {
                Company = thisCompany,
                CalculationID = calculation.Id,
                IncomeCategories = cicList.ToList()
            };


            //retrieve all needed Calculation Groups
            var calcGrpU = calculationGroups.Single(x => x.GroupCode == "CTC_U");
            // Single throws unless each of these group codes occurs exactly once in
            // calculationGroups, so all six groups must be present before any category is
            // processed.
            var calcGrpB = calculationGroups.Single(x => x.GroupCode == "CTC_B");
            var calcGrpC = calculationGroups.Single(x => x.GroupCode == "CTC_C");
            var calcGrpH = calculationGroups.Single(x => x.GroupCode == "CTC_H");
            var calcGrpI = calculationGroups.Single(x => x.GroupCode == "CTC_I");
            var calcGrpP = calculationGroups.Single(x => x.GroupCode == "CTC_P");
            //calc the capex data for each income category
            foreach (var cic in cicList)
            {
                // The looked-up items are dereferenced without null checks, so each group needs an
                // item for every income category in cicList.
                var valCalcItemU = ctCalculationItems.FilterGroupLevelIncomeCategoryItem(calcGrpU.CalculationGroupID, cic.CompanyIncomeCategoryID);
                var valCalcItemB = ctCalculationItems.FilterGroupLevelIncomeCategoryItem(calcGrpB.CalculationGroupID, cic.CompanyIncomeCategoryID);
                var valCalcItemC = ctCalculationItems.FilterGroupLevelIncomeCategoryItem(calcGrpC.CalculationGroupID, cic.CompanyIncomeCategoryID);
                var valCalcItemH = ctCalculationItems.FilterGroupLevelIncomeCategoryItem(calcGrpH.CalculationGroupID, cic.CompanyIncomeCategoryID);
                var valCalcItemI = ctCalculationItems.FilterGroupLevelIncomeCategoryItem(calcGrpI.CalculationGroupID, cic.CompanyIncomeCategoryID);


                // Example: U 100, B 20, C 0, H 5, I -10 gives mining income 115 stored under this
                // category's ID; the same category ID seen twice would overwrite the earlier
                // total.
                capexData.MiningIncome[(int)cic.CompanyIncomeCategoryID] = valCalcItemU.CalculationValue + valCalcItemB.CalculationValue + valCalcItemC.CalculationValue + valCalcItemH.CalculationValue + valCalcItemI.CalculationValue;
                // Foreign-currency total is summed from the same five items, independently of the
                // local-currency total.
                capexData.FCMiningIncome[(int)cic.CompanyIncomeCategoryID] = valCalcItemU.FCCalculationValue + valCalcItemB.FCCalculationValue + valCalcItemC.FCCalculationValue + valCalcItemH.FCCalculationValue + valCalcItemI.FCCalculationValue;

                // CTC_P is read apart from the income groups and supplies available capex only.
                var valCalcItemAC = ctCalculationItems.FilterGroupLevelIncomeCategoryItem(calcGrpP.CalculationGroupID, cic.CompanyIncomeCategoryID);
                capexData.AvailableCapex[(int)cic.CompanyIncomeCategoryID] = valCalcItemAC.CalculationValue;
                capexData.FCAvailableCapex[(int)cic.CompanyIncomeCategoryID] = valCalcItemAC.FCCalculationValue;

            }
            // The result of CalculateCapex is returned as is; no further adjustment happens here.
            var capexDataResult = CalculateCapex(new List<CapexCalcData>() { capexData }, version);
            return capexDataResult;
        }
        #endregion

        /// <summary>
        /// Clones the previous calculation into the new period as a FORM_260 calculation: a new
        /// header, its tax type summaries, the template's groups, income categories and items, and
        /// then re-points prior-year comment items at the new rows. Returns the tracked previous
        /// values, the new header and the newly created groups.
        /// </summary>
        public async static Task<CreateCTLCalculationResult> CreateCTLCalculation(
            IRenveFenDbContext db,
            int previousCalculationId,
            int companyId,
            TaxYear currentTaxYear,
            List<CalculationTemplate> companyCalculationTemplates,
            List<CalculationGroup> companyCalculationGroups,
            List<CalculationItem> companyCalculationItems,
            TaxPeriod previousTaxPeriod,
            TaxPeriod newTaxPeriod,
            Dictionary<int, int> calcGroupMapping,
            Dictionary<long, long?> calcItemMapping,
            CommentItemRollforwardHelper commentItemRollforwardHelper,
            LockInfo lockInfo)
        {
            #region Create a new CalcHeader.
            // Copy FORM260 structure & information into newly created taxperiod
            var newCTLCalcHeader = await GetCalculationPocoFromDbContextByIdAsync(db, previousCalculationId);
            // The previous header is read only for its name, type and template ID; the variable is
            // then replaced by a new header saved in the new period.
            newCTLCalcHeader = await CreateCalculation.CreateCalculationPocoAndSaveAsync(db, newCTLCalcHeader.CalculationName, newCTLCalcHeader.CalculationType, newTaxPeriod.TaxPeriodID, newCTLCalcHeader.CalcTemplateId, lockInfo);
            #endregion

            #region Clone CalculationTaxTypeSummaries

            // The callbacks write onto the new header: total tax liability goes into both the
            // undiscounted and discounted fields, and the found info is copied over.
            bool? isPreviouisCTLCalcTaxLiabilityGaap = await CloneCalculationTaxTypeSummaries(db, newCTLCalcHeader.Id, lockInfo, companyCalculationTemplates, 
                ctls => newCTLCalcHeader.TaxLiabilityUndiscounted = newCTLCalcHeader.TaxLiabilityDiscounted = ctls.TotalTaxLiability,
                found260 => newCTLCalcHeader.FoundInfo = found260);
            #endregion

            #region Clone CTLCalculationGroupIncomeCategories & Items

            // Only groups of the FORM_260 template, and items whose group ID is among them, are
            // cloned.
            var ctlGroups260 = companyCalculationGroups.Where(x => x.CalculationTemplateID == (int)CtCalculationTemplates.FORM_260).ToList();
            var ctlItems260 = companyCalculationItems.Where(x => ctlGroups260.Select(xx => xx.CalculationGroupID).Contains((int)x.CalculationGroupID)).ToList();
            var newCTLCalcGroups = await CreateCalculationGroupsFromPreviousCalcAndSaveAsync(db, currentTaxYear, lockInfo, calcGroupMapping, newCTLCalcHeader.Id, ctlGroups260);
            // This mutates the caller's list, so after return companyCalculationGroups also
            // contains the new CTL groups.
            companyCalculationGroups.AddRange(newCTLCalcGroups);    // Add newly created groups to collection of other groups.

            // The previous calculation's CTC items are loaded once and shared by the category and
            // item copies.
            var sourceCtcItems = await db.GetDbSet<CTCItem>().Where(w => w.CalculationId == previousCalculationId).ToListAsync();

            // Starts empty and is passed to both creation steps; the comment loop below looks up
            // income category entries in it, and it is returned to the caller.
            var ctlPreviousValues = new List<CtcDropMigrationOptionsDataWrapper>();
            var newCTLCalcIncomeCategories = await CreateCalculationIncomeCategoriesFromPreviousCalcAndSaveAsync(db, newCTLCalcHeader.Id, lockInfo, newCTLCalcGroups, sourceCtcItems, ctlPreviousValues);



            // Items are created last because they need the new groups, the new income categories
            // and both mapping dictionaries.
            var newCTLCalcItems = await CreateCalculationGroupIncomeCategoryItemsFromPreviousCalcAndSaveAsync(db, lockInfo, ctlGroups260, ctlItems260, newCTLCalcGroups, calcGroupMapping, sourceCtcItems, ctlPreviousValues, newCTLCalcIncomeCategories, newCTLCalcHeader.Id, calcItemMapping);
            #endregion
            #region Create CalcReviewComments and associated objects.


            var sourceCommentableObjectsForValuesPocos = commentItemRollforwardHelper.SourceCalcReviewCommentsItems.Where(w =>
                (w.CommentableObjectCodeName == CommentableObjectCodeNames.CTC_SOURCE_INCOME_CATEGORY
                || w.CommentableObjectCodeName == CommentableObjectCodeNames.CTC_SOURCE_INCOME_CATEGORY_ITEM
                || w.CommentableObjectCodeName == CommentableObjectCodeNames.CTC_SOURCE_ITEM) && w.SummaryType != (int)CommentSummaryTypes.CalcLevelSummaryType);  // Exclude calc-level comment items since they are created in SaveSourceCollections to help with "Resolved" property.

            foreach (CalcReviewCommentItem sourceCommentableObjectsForValuesPoco in sourceCommentableObjectsForValuesPocos)
            {
                // Stays null when the tracked entry is not a CTLCalculationGroupIncomeCategory,
                // and then no comment is updated for this source item.
                CalcReviewCommentItem newCommentableObject = null;
                switch (sourceCommentableObjectsForValuesPoco.CommentableObjectCodeName)
                {
                    case CommentableObjectCodeNames.CTC_SOURCE_INCOME_CATEGORY:
                        {
                            // Single throws unless exactly one tracked entry has this income
                            // category ID; the type pattern both casts the entry and skips non-CTL
                            // or null ones. The projection takes the item ID from the new category
                            // row and the object ID from its company income category.
                            if ((ctlPreviousValues.Where(w => w.IncomeCategoryId == sourceCommentableObjectsForValuesPoco.CommentableObjectId))?.Single().CalculationIncomeCategory is CTLCalculationGroupIncomeCategory ctlCalcGroupIncCat260)
                                newCommentableObject = await db.GetDbSet<CTLCalculationGroupIncomeCategory>().Where(w => w.CTLCalculationGroupIncomeCategoryID == ctlCalcGroupIncCat260.CTLCalculationGroupIncomeCategoryID).Select(s => new CalcReviewCommentItem()
                                {
                                    CalcReviewCommentItemId = s.CTLCalculationGroupIncomeCategoryID,
                                    CommentableObjectCodeName = CommentableObjectCodeNames.CTC_SOURCE_INCOME_CATEGORY,
                                    CommentableObjectId = s.CompanyIncomeCategoryID,
                                    CalculationGroupCodeName = s.CTLCalculationGroup.CalculationGroupCode,
                                    CalcReviewCommentItemColumnName = sourceCommentableObjectsForValuesPoco.CalcReviewCommentItemColumnName
                                }).SingleAsync();
                            break;
                        }
                    case CommentableObjectCodeNames.CTC_SOURCE_INCOME_CATEGORY_ITEM:
                        {
                            // After the same category lookup, the new item is found by its Formula
                            // matching the source comment's group code name; SingleAsync throws if
                            // none or several match.
                            if ((ctlPreviousValues.Where(w => w.IncomeCategoryId == sourceCommentableObjectsForValuesPoco.CommentableObjectId))?.Single().CalculationIncomeCategory is CTLCalculationGroupIncomeCategory ctlCalcGroupIncCat260)
                            {
                                int ctlCalcGroupIncCatItem260Id = (await db.GetDbSet<CTLCalculationGroupIncomeCategoryItem>().Where(w => w.CTLCalculationGroupIncomeCategoryID == ctlCalcGroupIncCat260.CTLCalculationGroupIncomeCategoryID
                                 && w.Formula == sourceCommentableObjectsForValuesPoco.CalculationGroupCodeName).SingleAsync()).CTLCalculationGroupIncomeCategoryItemID;

                                // Re-queried by ID to project the comment item; here the object ID
                                // becomes the parent category row's ID.
                                newCommentableObject = await db.GetDbSet<CTLCalculationGroupIncomeCategoryItem>().Where(w => w.CTLCalculationGroupIncomeCategoryItemID == ctlCalcGroupIncCatItem260Id).Select(s => new CalcReviewCommentItem()
                                {
                                    CalcReviewCommentItemId = s.CTLCalculationGroupIncomeCategoryItemID,
                                    CommentableObjectCodeName = CommentableObjectCodeNames.CTC_SOURCE_INCOME_CATEGORY_ITEM,
                                    CommentableObjectId = s.CTLCalculationGroupIncomeCategoryID,
                                    CalculationGroupCodeName = s.Formula,
                                    CalcReviewCommentItemColumnName = sourceCommentableObjectsForValuesPoco.CalcReviewCommentItemColumnName
                                }).SingleAsync();

                            }
                            break;
                        }
                    case CommentableObjectCodeNames.CTC_SOURCE_ITEM:
                        {
                            // Matched across the whole CTLCalculationItem set by CalculationItemID
                            // and group code, so exactly one row must match or SingleAsync throws.
                            int ctlCalcItem260Id = (await db.GetDbSet<CTLCalculationItem>().Where(w => w.CalculationItemID == sourceCommentableObjectsForValuesPoco.CommentableObjectId
                                && w.CalculationGroup.CalculationGroupCode == sourceCommentableObjectsForValuesPoco.CalculationGroupCodeName).SingleAsync()).CTLCalculationItemID;

                            // The object ID is the owning group's income category row ID, reached
                            // through the item's CTLCalculationGroup.
                            newCommentableObject = await db.GetDbSet<CTLCalculationItem>().Where(w => w.CTLCalculationItemID == ctlCalcItem260Id).Select(s => new CalcReviewCommentItem()
                            {
                                CalcReviewCommentItemId = s.CTLCalculationItemID,
                                CommentableObjectCodeName = CommentableObjectCodeNames.CTC_SOURCE_ITEM,
                                CommentableObjectId = s.CTLCalculationGroup.CTLCalculationIncomeCategory.CTLCalculationGroupIncomeCategoryID,
                                CalculationGroupCodeName = s.CalculationGroup.CalculationGroupCode,
                                CalcReviewCommentItemColumnName = sourceCommentableObjectsForValuesPoco.CalcReviewCommentItemColumnName
                            }).SingleAsync();


                            break;
                        }
                    default:
                        throw new ApplicationException("Unhandled commentable object!");
                }

                // Update existing calc review item comment
                if (newCommentableObject != null)   // Not testing for Resolved property since it will always be FALSE for ones being created in fetch and CalcReviewComment collection is updated after collecting completes and all are saved.
                {
                    // Finds the new-calculation comment made from this prior-year one: same new
                    // header, not calc-level, prior-year description equal to the code name,
                    // second description equal to the group code, item name equal to the column
                    // name as a string, and prior-year ID equal to the source item ID.
                    // SingleOrDefault gives null when none and throws when several.
                    var ctlSourceCommentForValue = commentItemRollforwardHelper.CalcReviewComments.Where(w => w.CommentableId == newCTLCalcHeader.Id && w.SummaryType != (int)CommentSummaryTypes.CalcLevelSummaryType && w.PriorYearCommentableObjectDescription == sourceCommentableObjectsForValuesPoco.CommentableObjectCodeName
                        && w.PriorYearCommentableObjectDescription2 == sourceCommentableObjectsForValuesPoco.CalculationGroupCodeName && w.ItemName == sourceCommentableObjectsForValuesPoco.CalcReviewCommentItemColumnName.ToString()
                        && w.PriorYearCommentableId == sourceCommentableObjectsForValuesPoco.CalcReviewCommentItemId)?.SingleOrDefault();
                    if (ctlSourceCommentForValue != null)  // Found corresponding comment. Update it.
                    {
                        // The helper's own entry is matched by source comment ID and item ID and
                        // must exist exactly once; its fields are overwritten in place so it now
                        // points at the new CTL row.
                        var helperCommentItem = commentItemRollforwardHelper.CalcReviewCommentItems.Where(w => w.CalcReviewCommentId == sourceCommentableObjectsForValuesPoco.CalcReviewCommentId && w.CalcReviewCommentItemId == sourceCommentableObjectsForValuesPoco.CalcReviewCommentItemId).Single();
                        helperCommentItem.CalcReviewCommentItemId = newCommentableObject.CalcReviewCommentItemId;
                        helperCommentItem.CommentableObjectCodeName = newCommentableObject.CommentableObjectCodeName;
                        helperCommentItem.CommentableObjectId = newCommentableObject.CommentableObjectId;
                        helperCommentItem.CalculationGroupCodeName = newCommentableObject.CalculationGroupCodeName;
                        helperCommentItem.CalcReviewCommentItemColumnName = newCommentableObject.CalcReviewCommentItemColumnName;
                        // Re-parents the helper item from the prior-year comment to the matched
                        // new comment.
                        helperCommentItem.CalcReviewCommentId = ctlSourceCommentForValue.CalcReviewCommentId;
                    }
                }
            }

            #endregion

            // companyCalculationGroups in the result holds only the newly created CTL groups, not
            // the caller's whole list.
            return new CreateCTLCalculationResult() { ctlPreviousValues = ctlPreviousValues, newCalcHeader = newCTLCalcHeader, companyCalculationGroups = newCTLCalcGroups };
        }
    }
}
