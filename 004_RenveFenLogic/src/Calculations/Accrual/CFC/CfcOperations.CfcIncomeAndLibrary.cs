/*
 * Carries figures between CFC calculation data sets, converts CFC high-tax-exemption amounts
 * between currencies, and maintains CFC calculation and library records in the database. The
 * roll-forward methods act only when a new tax year starts: negative net income and deficit are
 * carried forward, user overrides are copied, and the target is recalculated.
 * CreateCFCFromCFCLibrary looks up the matching library tax period, copies the source calc header,
 * carries selected values and review comments, then clears the current-year inputs and overrides.
 * The database methods stamp the acting user from LockInfo and set modification times. The paste
 * and recalculation handlers run their async steps in order and stop early when the update fails.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using EntityState = System.Data.Entity.EntityState;
using RenveFen.Tracer;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        public static void UpdateCFCIncomeFromCFCHTE(CalculationData targetData, CalculationData sourceData, bool isNewTaxYear)
        {
            // Nothing is carried forward within the same tax year; the method only acts when the
            // target belongs to a newly started year.
            if (!isNewTaxYear)
                return;

            // Single throws unless exactly one value has this group code, so both data sets must
            // hold each group once.
            var sourceCFCHTENetIncome = sourceData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_NETINCOME");
            // Only a loss is carried: a negative net income, such as -500, is copied in both local
            // and foreign currency, while zero or positive income leaves CFC_HTE_LOSS as it was.
            if (sourceCFCHTENetIncome.CalculationValue < 0)
            {
                var targetCFCAReturnIncome = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_LOSS");
                targetCFCAReturnIncome.CalculationValue = sourceCFCHTENetIncome.CalculationValue;
                targetCFCAReturnIncome.FCCalculationValue = sourceCFCHTENetIncome.FCCalculationValue;
            }

            var sourceCFCKDeficit = sourceData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_K");
            // The same rule applies to the deficit: a negative CFC_K value becomes the opening
            // CFC_J value, and any other value leaves the target untouched.
            if (sourceCFCKDeficit.CalculationValue < 0)
            {
                var targetCFCJDeficit = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_J");
                targetCFCJDeficit.CalculationValue = sourceCFCKDeficit.CalculationValue;
                targetCFCJDeficit.FCCalculationValue = sourceCFCKDeficit.FCCalculationValue;
            }
        }

        public static void UpdateCFCIncomeFromPreviousALine(CalculationData targetData, CalculationData sourceData, bool isNewTaxYear)
        {
            if (!isNewTaxYear)
                return;

            // The credit is copied in local currency only, taken from the source's dedicated
            // credit item rather than from a search by group code.
            var creditItem = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_CREDIT");
            creditItem.CalculationValue = sourceData.CreditItem.CalculationValue;

            var cftaItem = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_TA");

            var taUserValueSource = sourceData.TAUserValueItem.AsEnumerable().FirstOrDefault();

            // The TA user value is applied first, so a CFTA user value found below overwrites it.
            // When both sources exist, CFTA wins, and when neither exists the target keeps its own
            // override.
            if (taUserValueSource != null)
            {
                cftaItem.UseUserValue = taUserValueSource.UseUserValue;
                cftaItem.UserValue = taUserValueSource.UserValue;
            }
            
            var cftaUserValueSource = sourceData.CFTAUserValueItem.AsEnumerable().FirstOrDefault();

            if(cftaUserValueSource != null)
            {
                cftaItem.UseUserValue = cftaUserValueSource.UseUserValue;
                cftaItem.UserValue = cftaUserValueSource.UserValue;
            }

            var cftaFCYOverRide = sourceData.CFTAFCYOverRideUserValue.FirstOrDefault();
            var targetCFTAFCYOverrideUserValueItem = targetData.CFTAFCYOverRideUserValue.FirstOrDefault();
            // The foreign-currency override is copied only when both source and target hold such
            // an item; otherwise the target is left alone.
            if (cftaFCYOverRide != null && targetCFTAFCYOverrideUserValueItem != null)
            {
                targetCFTAFCYOverrideUserValueItem.UseUserValue = cftaFCYOverRide.UseUserValue;
                targetCFTAFCYOverrideUserValueItem.UserValue = cftaFCYOverRide.UserValue;
            }

            var cftaSlice = sourceData.CFTACurrencySlices.ToFcCurrency();

            // This branch is taken only when the source's CFTA currency slices total zero in
            // foreign currency.
            if(cftaSlice == 0)
            {
                var cftaFCYOverrideSource = sourceData.CFTAFCYOverRideUserValue.AsEnumerable().FirstOrDefault();
                if (cftaFCYOverrideSource != null)
                {
                    var targetItem = targetData.CFTAFCYOverRideUserValue.FirstOrDefault();
                    if (targetItem != null)
                    {
                        targetItem.UseUserValue = cftaFCYOverrideSource.UseUserValue;
                        targetItem.UserValue = cftaFCYOverrideSource.UserValue;
                    }
                }
            }

            var localRateItem = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_LOCALRATE");
            localRateItem.CalculationValue = sourceData.LocalRateItem.CalculationValue;

            // The keys come from the target's slices, and each one is looked up in the source by
            // the same key. The target's calculated value takes the source's default value, not a
            // user value.
            foreach(var x in targetData.CFCCurrencySlices)
            {
                x.Value.CalculationValue = sourceData.CFCCurrencySlices[x.Key].DefaultValue;
            }

            // Here the loop runs over the source keys, so every key in the source must also exist
            // in the target.
            foreach(var x in sourceData.NonCFCUserValues)
            {
                targetData.NonCFCUserValues[x.Key].UseUserValue = x.Value.UseUserValue;
                targetData.NonCFCUserValues[x.Key].UserValue = x.Value.UserValue;
            }

            foreach(var x in sourceData.NonCFCFCYOverrideUserValues)
            {
                targetData.NonCFCFCYOverrideUserValues[x.Key].UseUserValue = x.Value.UseUserValue;
                targetData.NonCFCFCYOverrideUserValues[x.Key].UserValue = x.Value.UserValue;
            }

            var competentAuthorityMutualAgreement = sourceData.CASRTAFunctionalCurrency.FirstOrDefault();
            var targetCasrta = targetData.CASRTAFunctionalCurrency.FirstOrDefault();
            // As with the FCY override, the functional-currency user value moves only when both
            // sides have the item.
            if (competentAuthorityMutualAgreement != null && targetCasrta != null)
            {
                targetCasrta.UseUserValue = competentAuthorityMutualAgreement.UseUserValue;
                targetCasrta.UserValue = competentAuthorityMutualAgreement.UserValue;
            }
            
            // The recalculation runs last so that it sees every value and override copied above,
            // starting from the HTE income item.
            CalculationOperations.RecalculateCFCValue(targetData, targetData.CFCHTEIncome.CalculationItemID);
        }

        public static void UpdateAusLocationExemptionCheckBoxes(IReportValues results)
        {
            // When the Box3 value is missing, neither dependent box is touched. When it is
            // present, its default value must be a bool or the cast throws.
            if (results.TryGetValue("HTE_CheckantidefrBox3", out var checkantidefrbox3Value))
            {
                var checkantidefrbox3 = (bool)checkantidefrbox3Value.DefaultValue;
                // Boxes 3B and 3C each take the opposite of Box3: a true Box3 turns both off, and
                // a false Box3 turns both on. A missing box is skipped on its own.
                if (results.TryGetValue("HTE_CheckantidefrBox3B", out var checkantidefrbox3BValue))
                    checkantidefrbox3BValue.DefaultValue = !checkantidefrbox3;

                if (results.TryGetValue("HTE_CheckantidefrBox3C", out var checkantidefrbox3CValue))
                    checkantidefrbox3CValue.DefaultValue = !checkantidefrbox3;
            }
        }

        public static void ConvHteCaToAud(CalculationData targetData)
        {
            var incomeItem = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_F");
            var rebateItem = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_G");
            var hteIncomeItem = targetData.Values.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_I");
            var cftaExchangeRate = targetData.CFTAExchangeRate.CalculationValue;

            // A zero foreign-currency amount on any of the three items switches the target
            // currency back to the functional currency and leaves all item values unchanged.
            if (incomeItem.FCCalculationValue == 0 || hteIncomeItem.FCCalculationValue == 0 || rebateItem.FCCalculationValue == 0)
            {
                targetData.TargetCurrency = targetData.FunctionalCurrencyItem;
                return;
            }

            // The new Currency keeps the ISO symbol of the current target currency and is built
            // from F's foreign amount, the CFTA exchange rate and I's foreign amount.
            var currency = new Currency(targetData.TargetCurrency.ISOSymbol, incomeItem.FCCalculationValue, cftaExchangeRate, hteIncomeItem.FCCalculationValue);

            // The income and rebate items both receive the current-year slice value from the new
            // currency, which then becomes the target currency.
            incomeItem.CalculationValue = currency.CurrentYearSliceValue;
            rebateItem.CalculationValue = currency.CurrentYearSliceValue;
            targetData.TargetCurrency = currency;
        }

        public static void ConvAusToHteCa(CalculationData targetData)
        {
            // A null data set is ignored rather than raising an error.
            if (targetData == null) return;
            // Items are matched by display text. SingleOrDefault gives null when no item matches,
            // and throws when two or more match.
            var incomeItem = targetData.Values.SingleOrDefault(x => x.DisplayText == IncomeItemTitle);
            var otherCfcIncomeItem = targetData.Values.SingleOrDefault(x => x.DisplayText == OtherCfcIncomeTitle);
            // A missing rebate item is null here, so the check below falls back to the
            // functional currency.
            var rebateItem = targetData.Values.SingleOrDefault(x => x.DisplayText == RebateItemTitle);
            if(incomeItem == null || incomeItem.CalculationValue == 0 || otherCfcIncomeItem == null || otherCfcIncomeItem.CalculationValue == 0 || rebateItem == null || rebateItem.CalculationValue == 0)
            {
                targetData.TargetCurrency = targetData.FunctionalCurrencyItem;
                return;
            }
            // When the data set has no CFTA exchange-rate item, a rate of 1 is used.
            var cftaExchangeRate = targetData.CFTAExchangeRate?.CalculationValue ?? 1M;
            // Unlike ConvHteCaToAud, this path reads the local CalculationValue amounts and writes
            // no item values; only the target currency changes.
            var currency = new Currency(targetData.TargetCurrency.ISOSymbol, incomeItem.CalculationValue, cftaExchangeRate, otherCfcIncomeItem.CalculationValue);
            targetData.TargetCurrency = currency;
        }

        public static void RejectCFCCalcHeader(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo)
        {
            // Single throws if no calculation state has the code RJTD, so the reject fails before
            // any change is made.
            CalculationState rejectedState = db.CalculationState.Single(x => x.Code == "RJTD");
            // Only an active header with this ID whose tax period carries the CFC lock type is
            // rejected, so another ID or lock type changes no header.
            db.CalcHeader
                .Where(x => x.Id == calcHeaderId && x.TaxPeriod.LockTypeId == (long)RenveFenLockTypes.CFC && x.Active == 1)
                .ForEach(x =>
            {
                // A history row is written before the state changes, so it records the old state.
                // A state ID of 0 is stored as a null previous state.
                db.CalculationStateHistory.Add(new CalculationStateHistory
                {
                    CalcHeaderID = x.Id,
                    PreviousStateID = x.CalculationStateId == 0 ? (int?)null : x.CalculationStateId,
                    NewStateID = rejectedState.CalculationStateID,
                    ChangedUserID = lockInfo.UserID
                });
                x.CalculationStateId = rejectedState.CalculationStateID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
            // Every CFC calculation on this header is unlinked from its library company, whether
            // or not a header matched above. All changes, history included, are saved by the
            // single SaveChanges at the end.
            db.ControlledForeignCompanyCalculation.Where(x => x.CalcHeaderID == calcHeaderId).ForEach(x =>
            {
                x.DateModified = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateUnlinkedDueToRollback = DateTime.Now;
                x.UseLinkedCompanyValues = false;
            });
            db.SaveChanges();
        }

        public static void SaveFunctionalCurrencyBehaviors(
          int cfcCalcId,
          bool fbeExemption1,
          bool fbeExemption2,
          bool fbeExemption3,
          LockInfo lockInfo,
          IRenveFenDbContext db)
        {
           // At most one row is expected for this ID; if none matches, nothing is written.
           db.ControlledForeignCompanyCalculation
               .Where(x => x.ID == cfcCalcId)
               .ForEach(x =>
           {
                x.FBEExemption1 = fbeExemption1;
                // Exemptions 2 and 3 can only be set when exemption 1 is set. For example, the
                // inputs false, true, true store false for all three, while true, false, true
                // store true, false, true.
                x.FBEExemption2 = fbeExemption1 & fbeExemption2;
                x.FBEExemption3 = fbeExemption1 & fbeExemption3;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;
                db.SaveChanges();
           });
        }

        public static NamedId SaveControlledForeignCompany(
          ControlledForeignCompanyCreateRequest request,
          LockInfo lockInfo,
          IRenveFenDbContext db)
        {
            ControlledForeignCompany x = new ControlledForeignCompany();
            x.ParentCompanyId = request.ParentCompanyId;
            // A company linked to an existing foreign company keeps no name of its own. A linked
            // ID of 0 means unlinked, so the request name is kept and the link is stored as null.
            x.Name = request.LinkedForeignCompanyId == 0 ? request.Name : null;
            x.LinkedForeignCompanyId = request.LinkedForeignCompanyId == 0 ? (int?)null : request.LinkedForeignCompanyId;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;
            db.ControlledForeignCompany.Add(x);
            // The generated ID only exists after SaveChanges, so the NamedId is built afterwards,
            // with an empty name.
            db.SaveChanges();
            return new NamedId(x.ID, "");
        }

        public static void EditCommentHistory(int historyEntryId, string commentText)
        {
            // Comment editing and deletion go straight to the audit review history, with no extra
            // CFC checks.
            AuditOperations.EditReviewHistory(historyEntryId, commentText);
        }

        public static void DeleteCommentHistory(int historyEntryId)
        {
            AuditOperations.DeleteReviewHistory(historyEntryId);
        }

        public static void UnlinkCFCFromCFCLibrary(
          ControlledForeignCompanyCalculation controlledForeignCompanyCalculation,
          LockInfo lockInfo,
          IRenveFenDbContext db)
        {
            // The calculation is marked unlinked in the same way as in RejectCFCCalcHeader, and
            // the first history row for its company loses its company link.
            controlledForeignCompanyCalculation.DateModified = DateTime.Now;
            controlledForeignCompanyCalculation.ModifiedByUserID = lockInfo.UserID;
            controlledForeignCompanyCalculation.DateUnlinkedDueToRollback = DateTime.Now;
            controlledForeignCompanyCalculation.UseLinkedCompanyValues = false;
            // No SaveChanges is called here, so these changes last only if the caller saves the
            // context.
            var history = db.ControlledForeignCompanyHistory.FirstOrDefault(x => x.ControlledForeignCompanyId == controlledForeignCompanyCalculation.ControlledForeignCompanyId);

            if (history != null)
            {
                history.ControlledForeignCompanyId = null;
            }
        }

        private static TaxPeriod GetTaxPeriodFromCFCLibrary(
          DateTime taxPeriodStartDate,
          int controlledForeignCompanyId,
          IRenveFenDbContext db)
        {
            // An unknown company ID returns null, and callers then treat the library as having no
            // period.
            ControlledForeignCompany controlledForeignCompany = db.ControlledForeignCompany
                .SingleOrDefault(x => x.ID == controlledForeignCompanyId);
            if (controlledForeignCompany == null)
            {
                return null;
            }
            // The period sought ends the day before the start date and begins twelve months before
            // it. For a start of day 1 of month M in year Y, PeriodStart must be day 1 of month M
            // in year Y-1 and PeriodEnd the last day of the month before M in year Y.
            DateTime date = taxPeriodStartDate.AddDays(-1.0);
            DateTime dt = taxPeriodStartDate.AddMonths(-12);
            date = date.Date;
            dt = dt.Date;
            // The times on both stored dates and both bounds are dropped, so only calendar days
            // are compared. The period must be in the company's country, and SingleOrDefault
            // throws if more than one matches.
            return db.TaxPeriod.SingleOrDefault(
                x => DbFunctions.TruncateTime(x.PeriodStart) == dt &&
                     DbFunctions.TruncateTime(x.PeriodEnd) == date &&
                     x.CountryID == controlledForeignCompany.Country.CountryID);
        }

        public static void CreateCFCFromCFCLibrary(
          int parentId,
          int controlledForeignCompanyId,
          TRYear parentTaxReturnYear,
          ControlledForeignCompanyCalculation sourceCfcCalculation,
          CalcHeader targetCfcCalcHeader,
          IRenveFenDbContext db)
        {
            // Passing the day after the parent's period end finds the library period that ends on
            // the same day as the parent's period and starts twelve months before that following
            // day.
            TaxPeriod taxPeriodFromCfcLibrary = GetTaxPeriodFromCFCLibrary(
               controlledForeignCompanyId: controlledForeignCompanyId,
               taxPeriodStartDate: parentTaxReturnYear.CalcHeader.TaxPeriod.PeriodEnd.AddDays(1.0),
               db: db
               );
            // If the library has no such period, nothing is copied or created.
            if (taxPeriodFromCfcLibrary == null)
                return;

            // All worksheet mappings are loaded untracked and filtered in memory, because
            // DecodeTag cannot run inside the database query. Only mappings whose decoded tag
            // begins with CFC are kept.
            var cfcMapping = db.WorksheetMapping.AsNoTracking().AsEnumerable()
                .Select(x => new
                {
                    x = x,
                    decodeTag = SelectHelper.DecodeTag(x.ItemType)
                })
                .Where(x => x.decodeTag.Item1 == "CFC")
                .Select(x => x.x)
                .ToList();

            // The source TA record is read before the header is copied, so its user value is known
            // before the copy.
            var previousCFCTARecord = sourceCfcCalculation.CalcHeader.CTCItem
                .Where(x => x.CalculationGroup.GroupCode == SelectHelper.DecodeTag("CFC_TA").Item2).FirstOrDefault();

            var targetCfcCalcHeaderCTCFormState = CalculationTransfer.CopyCalcHeader(parentId, parentTaxReturnYear, sourceCfcCalculation.CalcHeader, targetCfcCalcHeader, db);

            var newCFCTARecord = targetCfcCalcHeaderCTCFormState.CTCFormDataSource.Values
                .Where(x => x.CalculationGroup.GroupCode == SelectHelper.DecodeTag("CFC_TA").Item2).FirstOrDefault();
            // A previous TA user value is carried over and forced into use, then saved at once.
            // Without a previous user value, the copied TA record keeps whatever the copy gave it.
            if (newCFCTARecord != null && previousCFCTARecord?.UserValue != null)
            {
                newCFCTARecord.UserValue = previousCFCTARecord.UserValue;
                newCFCTARecord.UseUserValue = true;

                db.SaveChanges();
            }


            foreach (var previousCFCWorksheetMapping in cfcMapping)
            {
                // When no saved value matches, FirstOrDefault returns a default pair whose Key is
                // null, which is what the check below tests for.
                var saveItem = targetCfcCalcHeaderCTCFormState.SaveValues
                    .Where(x => x.Key.CTCItemID == previousCFCWorksheetMapping.ItemID).FirstOrDefault();

                if (saveItem.Key != null)
                {
                    // For each mapped CFC item, the saved entry's value takes the key's calculated
                    // value.
                    saveItem.Value.CalculationValue = saveItem.Key.CalculationValue;
                }
            }

            var currentCalculationGroups = targetCfcCalcHeaderCTCFormState.CTCFormDataSource.Values.Select(x => x.CalculationGroup).Distinct().ToList();
            foreach (CalculationGroup targetCalculationGroup in currentCalculationGroups)
            {
                // Groups are matched by code against the children of the parent's CFC_SUMMARY
                // item. Single throws unless the parent has exactly one such item.
                var sourceCalculationGroup = parentTaxReturnYear.CalcHeader
                    .CTCItem.Single(x => x.CalculationGroup.GroupCode == "CFC_SUMMARY")
                    .Children
                    .OfType<CTCItem>()
                    .Select(x => x.CalculationGroup)
                    .FirstOrDefault(x => x.GroupCode == targetCalculationGroup.GroupCode);

                // A group missing from the parent summary gets new copies of the group-level
                // comments, those with no item ID, for its group code.
                if (sourceCalculationGroup == null)
                {
                    targetCalculationGroup.ReviewHistory = db.CalcReviewComment
                        .Where(x =>
                            x.CalculationGroup.GroupCode == targetCalculationGroup.GroupCode &&
                            x.CalculationItemID == null)
                        .AsEnumerable()
                        .Select(x => new CalcReviewComment
                        {
                            CalcHeaderId = x.CalcHeaderId,
                            CalculationGroup = targetCalculationGroup,
                            ResolvedByUserId = x.ResolvedByUserId,
                            ResolvedDate = x.ResolvedDate,
                            ReviewComment1 = x.ReviewComment1,
                            ReviewDate = x.ReviewDate,
                        })
                        .ToList();
                }
                foreach(CalculationItem targetCalculationItem in targetCalculationGroup.CalculationItem)
                {
                    // When the group is missing, the null-conditional makes the source item null,
                    // so every item in that group takes the item-level copy below.
                    var sourceCalculationItem = sourceCalculationGroup?
                        .CalculationItem
                        .Where(x =>
                               x.CalculationGroupID == sourceCalculationGroup
                                   .CalculationGroupID &&
                               x.DisplayText ==
                               targetCalculationItem.DisplayText)
                        .FirstOrDefault();

                    if (sourceCalculationItem == null)
                    {
                        // New comment objects are built rather than reused, so the copies point at
                        // the target group and item while keeping the text, dates and resolver.
                        targetCalculationItem.ReviewHistory = db.CalcReviewComment
                            .Where(x =>
                                   x.CalculationGroupID ==
                                   targetCalculationGroup
                                       .CalculationGroupID &&
                                   x.CalculationItemID ==
                                   targetCalculationItem
                                       .CalculationItemID)
                            .AsEnumerable()
                            .Select(x => new CalcReviewComment
                            {
                                CalcHeaderId = x.CalcHeaderId,
                                CalculationGroup = targetCalculationGroup,
                                CalculationItem = targetCalculationItem,
                                ResolvedByUserId = x.ResolvedByUserId,
                                ResolvedDate = x.ResolvedDate,
                                ReviewComment1 = x.ReviewComment1,
                                ReviewDate = x.ReviewDate,
                            })
                            .ToList();
                    }
                }
            }
            // The rest of the method clears the current-year inputs and overrides on the copied
            // forms. None of it is saved by this method.
            foreach (var creditItem in targetCfcCalcHeaderCTCFormState.CTCFormDataSource.Values.Where(x => x.CalculationGroup.GroupCode == "CFC_CREDIT"))
            {
                creditItem.CalculationValue = 0;
                creditItem.UseUserValue = false;
            }

            // Only the CFC_J item with sequence 1 is reset; its other items keep their copied
            // values.
            var income = targetCfcCalcHeaderCTCFormState.CTCFormDataSource.Values.Where(x => x.CalculationGroup.GroupCode == "CFC_J" && x.CalculationItem != null && x.CalculationItem.Sequence == 1).FirstOrDefault();
            if (income != null)
            {
                income.CalculationValue = 0;
                income.UseUserValue = false;
            }

            targetCfcCalcHeaderCTCFormState.CFCHTEIncome.CalculationValue = 0;
            targetCfcCalcHeaderCTCFormState.CFCHTEIncome.UseUserValue = false;

            var cftaExchangeRateItem = targetCfcCalcHeaderCTCFormState.CTCFormDataSource.Values
                .Where(x => x.CalculationGroup.GroupCode == "CFC_TA_EXCHANGE_RATE").SingleOrDefault();

            if (cftaExchangeRateItem != null)
            {
                // For the exchange rate and the days-in-year item, only the override flags are
                // cleared; their calculated values stay.
                cftaExchangeRateItem.UseUserValue = false;

                cftaExchangeRateItem.IsOverridden = false;
            }

            var daysInTaxYear = targetCfcCalcHeaderCTCFormState.CTCFormDataSource.Values
                .FirstOrDefault(x => x.CalculationGroup.GroupCode == "CFC_U");

            if (daysInTaxYear != null)
            {
                daysInTaxYear.UseUserValue = false;

                daysInTaxYear.IsOverridden = false;
            }

            // Both DDT currency conversion rates, local and year-end, are set to zero and lose
            // their user override.
            var ddtCurrencyConversionRateItems = targetCfcCalcHeaderCTCFormState
                .DDTFormDataSource
            .Values
            .Where(x =>
                x.CalculationGroup.GroupCode == "DDT_CCR_LC" ||
                x.CalculationGroup.GroupCode == "DDT_CCR_YE")
                .ToList();
            if(ddtCurrencyConversionRateItems != null)
            {
                foreach(var ddtCurrencyConversionRateItem in ddtCurrencyConversionRateItems)
                {
                    ddtCurrencyConversionRateItem.CalculationValue = 0;
                    ddtCurrencyConversionRateItem.UseUserValue = false;
                }
            }

            var hteUserSCTGDI = targetCfcCalcHeaderCTCFormState
                .ConvAusToHteFormDataSource
                .Values
                .Where(x => x.CalculationGroup.GroupCode == "CFC_HTE_B").FirstOrDefault();
            if (hteUserSCTGDI != null)
            {
                hteUserSCTGDI.CalculationValue = 0;
                ((CFCConversionCTCItem)hteUserSCTGDI).FCCalculationValue = 0;
                hteUserSCTGDI.UseUserValue = false;
            }

            var hteUserSSGDI = targetCfcCalcHeaderCTCFormState
                .ConvAusToHteFormDataSource
                .Values
                .Where(x => x.CalculationGroup.GroupCode == "CFC_HTE_D")
            .FirstOrDefault();
            if (hteUserSSGDI != null)
            {
                hteUserSSGDI.CalculationValue = 0;
                ((CFCConversionCTCItem)hteUserSSGDI).FCCalculationValue = 0;
                hteUserSSGDI.UseUserValue = false;
            }
            var cfcUser = targetCfcCalcHeaderCTCFormState.CFTAFCYOverRideUserValue;
            if (cfcUser != null)
            {
                cfcUser.CalculationValue = 0;
                cfcUser.FCCalculationValue = 0;
                cfcUser.UseUserValue = false;
                cfcUser.IsOverridden = false;
            }

            // Every item in both conversion forms is zeroed and loses its user override.
            targetCfcCalcHeaderCTCFormState.ConvHteCaToAudFormDataSource.Values
            .ToList()
            .ForEach(cTCItem =>
            {
                cTCItem.CalculationValue = 0;
                cTCItem.UseUserValue = false;
            });

            targetCfcCalcHeaderCTCFormState.ConvAusToHteFormDataSource.Values
            .ToList()
            .ForEach(cTCItem =>
            {
                cTCItem.CalculationValue = 0;
                cTCItem.UseUserValue = false;
            });


            // The CFC_A item, when present, is zeroed and its user value is switched off.
            var cfcCalculationItem = targetCfcCalcHeaderCTCFormState.CTCFormDataSource.Values
            .Where(x => x.CalculationGroup.GroupCode == "CFC_A").FirstOrDefault();

            if (cfcCalculationItem != null)
                cfcCalculationItem.CalculationValue = 0;

            if(cfcCalculationItem !=null)
                cfcCalculationItem.UseUserValue = false;
        }

        public static async Task HandleRecalculateCFCValue(long itemId)
        {
            // The recalculation runs as a separate task on the shared engine, for a list holding
            // just this item. ConfigureAwait(true) resumes on the captured context.
            await Task.Factory.StartNew(
                    () =>
                    {
                        ICalculationEngine calcEngine = CalcEngineInstance.Instance;

                        List<long> singleItemList = new List<long> { itemId };
                        calcEngine.RecalculateCFCValues(singleItemList);
                    }).ConfigureAwait(true);
            // The renderer is reset under its sync lock, and only after the recalculation has
            // finished.
            lock (Renderer.CalcSyncRoot)
            {
                Renderer.Reset(true);
            }
            // Clients are signalled last, once the new values and the reset render state exist.
            await SignalRProxy.SignalCalculationPathAndCompanyStatusAsync();
        }

        public static async Task CopyAndPasteCTCItemFromCFCLibrary(
          XmlDataGridMultiplePaste cell,
          long itemId,
          int taxPeriodId,
          LockInfo lockInfo,
          IRenveFenDbContext db,
          int row,
          string itemType)
        {
            CTCItem targetItem = db.CTCItem.FirstOrDefault(x => x.CTCItemID == cell.itemId);

            // The paste is recorded in transaction history before any value changes. It needs the
            // target item's tag, tax name and year code.
            await Task.Run(() => RecordTransaction(TransactionHistoryType.Paste, cell, targetItem.DecodedTag, targetItem.CalcHeader.TaxPeriod.Tax.TaxName, targetItem.CalcHeader.TaxPeriod.TaxYear.Code));

            var models = new List<WorksheetEditViewModel>();

            // Only option mappings whose item type equals itemType are offered for the pasted
            // value.
            var optionList = await GetOptionListAsync(db, cell, mappings => mappings.ItemType == itemType).ConfigureAwait(false);

            var data = new WorksheetInputData
            {
                WorksheetMapping = null,
                Value = cell.cellValue,
                OptionList = optionList,
                EditMode = cell.dataType
            };
            var model = await XmlDataGridUserHandlers.GetModel(data).ConfigureAwait(false);

            // A cell carrying a new option adds no model, so the multiple-cell paste below gets an
            // empty list.
            if (string.IsNullOrEmpty(cell.newoption))
                models.Add(model);

            string[] fields = new[] { "UseUserValue", "UserValue", "CalculationItemId", "OptionValue" };
            object[] values = new object[] { model.UseUserValue, model.UserValue, model.CalculationItemId, model.OptionValue };
            // The four fields and values are matched by position. If the update reports no
            // success, the method stops and no paste or user-value change follows.
            if (!(await XmlDataGridUserFunctions.UpdateExcelAsync(db, lockInfo, itemId, taxPeriodId, row, cell.columnname, itemType, fields, values).ConfigureAwait(false)).Result)
                return;

            // The calculation data and the sheet metadata for the pasted row and column are loaded
            // before the multiple-cell paste.
            var currentData = await CalculationOperations.GetCalculationData(taxPeriodId, Calculations.CFCCalculation);
            WorksheetMetaInfo[] worksheetmetainfo = await ReportOperations.GetSingleCalcMeta(db, cell.row, cell.columnname,
                new PasteHelper.WorksheetQueryData<CFCCalculationData>(taxPeriodId, currentData));
            await XmlDataGridPasteFunctions.MultipleCellPasteInput(db, XlsWorksheet.CFCCalculation, lockInfo, cell, models, worksheetmetainfo);
            // The UseUserValue change for the cell comes last, after the paste input is applied.
            await XmlDataGridUserFunctions.ChangeUseUserValue(db, taxPeriodId, cell, lockInfo).ConfigureAwait(continueOnCapturedContext: false);
        }

    }
}
