/*
 * Accepts a company's income tax liability (ITL) opening balance and checks whether an ITL
 * calculation can be edited or has been accepted. Acceptance needs the lock from
 * AccessLogic.GetLockOrFail, converts each opening-balance item at the opening exchange rate,
 * marks the header accepted and saves. If the tax period belongs to the company's first
 * calculation header, the ITL is then either continued or rebuilt from the opening-balance values.
 * After that, the ITL and its journal are recalculated. Every tracked change goes through
 * LogLogic.LogChange under db.TransactionID and the lock's user ID.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Framework.Model;

namespace RenveFen.Logic
{  
    public static partial class ITLLogic
    {
        /// <summary>
        /// The result starts false, and each role check can only set it to true, so the checks act
        /// as an OR. For example, roles {"Reviewer"} in state "Review Requested" with the company's
        /// ReviewerCalculationEditable set to false give false. The Approved check at the end can
        /// only turn true back to false.
        /// </summary>
        internal static bool IsCalculationEditable(IRenveFenDbContext db, int taxPeriodID, string[] roles)
        {
            bool isCalculationEditable = false;

            List<CalculationState> calculationStates = DatabaseSelector.SelectAllCalculationStates(db);

            // Single throws unless exactly one header of calculation type 1 exists for the period.
            // Company is included because the reviewer and approver checks read its flags.
            CalcHeader ch = db.CalcHeader.Include(x => x.Company).Single(c => c.TaxPeriodId == taxPeriodID && c.CalculationTypeId == 1 /* Income Tax Liability */);

            // The period and year are only used to detect the final period of the tax year below.
            TaxPeriod tp = DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            TaxYear ty = DatabaseSelector.SelectTaxYear(db, tp.TaxYearID);

            //Calculations states that can be edited as a preparer
            if (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)")) // Preparer
            {
                // Preparers, including capture-only preparers, may edit only in the New or Needs
                // Adjustments states.
                if (ch.CalculationStateID == calculationStates.FilterByName("New").CalculationStateID ||
                    ch.CalculationStateID == calculationStates.FilterByName("Needs Adjustments").CalculationStateID)
                {
                    isCalculationEditable = true;
                }
            }

            if (roles.Contains("Reviewer") && ch.Company.ReviewerCalculationEditable && ch.CalculationStateID == calculationStates.FilterByName("Review Requested").CalculationStateID) // Reviewer
            {
                isCalculationEditable = true;
            }

            if (roles.Contains("Approver") && ch.Company.ApproverCalculationEditable && ch.CalculationStateID == calculationStates.FilterByName("Approval Requested").CalculationStateID) // Approver
            {
                isCalculationEditable = true;
            }

            if (isCalculationEditable)
            {
                // Final Tax Period Processing edge case
                if (tp.EndDate.Equals(ty.EndDate))
                    if (ch.CalculationStateID == calculationStates.FilterByName("Approved").CalculationStateID) // All users
                    {
                        isCalculationEditable = false;
                    }
            }

            return isCalculationEditable;
        }

        public static bool IsAccepted(IRenveFenDbContext db, int companyID)
        {
            // The accepted flag comes from whichever header the selector returns for the company.
            ITLOBHeader itl_ob_h = DatabaseSelector.SelectITLOBHeaderByCompany(db, companyID);

            bool IsAccepted = itl_ob_h.IsAccepted;

            return IsAccepted;
        }

        public static bool IsAcceptedFromTaxPeriodId(IRenveFenDbContext db, int taxPeriodId)
        {
            // Only the CompanyID is projected through TaxPeriod to TaxYear, instead of loading
            // whole entities. First throws if no period has this ID.
            int companyID = db.TaxPeriod.Where(x => x.TaxPeriodID == taxPeriodId).Select(x => x.TaxYear.CompanyID).First();  //Micro-optimization

            ITLOBHeader itl_ob_h = DatabaseSelector.SelectITLOBHeaderByCompany(db, companyID);

            bool IsAccepted = itl_ob_h.IsAccepted;

            return IsAccepted;
        }

        public static void AcceptITL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if it fails the once-off removal in
            // finally never runs.
            AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                CalcHeader ch = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                // The header and items are tracked because they are changed below and written by
                // the following SaveChanges.
                ITLOBHeader itlOBHeader = DatabaseSelector.TrackITLOBHeaderByCompany(db, ch.CompanyID);
                ICollection<ITLOBItem> itlOBItems = DatabaseSelector.TrackITLOBItems(db, itlOBHeader.ITLOBHeaderID);

                TaxPeriod tp = DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

                List<TaxYear> iTLOBHistory = FetchHelper.SelectTaxYearsForITLOBHistoryByITLOBHeader(db, itlOBHeader.ITLOBHeaderID);

                // The history must hold at least one year. Its last entry's ID and end date become
                // the header's FirstTaxYearID and OpeningBalanceDate.
                TaxYear itlLastAcceptedYear = iTLOBHistory.LastOrDefault();

                // Both currencies are resolved as at the period's end date and then used to fetch
                // the period's exchange rate.
                CompanyCurrency lc = FetchHelper.SelectLC(db, ch.CompanyID, tp.EndDate);
                CompanyCurrency fc = FetchHelper.SelectFC(db, ch.CompanyID, tp.EndDate);

                ExchangeRate rate = GlobalLogic.FetchExchangeRate(db, taxPeriodID, lc.CurrencyID, fc.CurrencyID);

                foreach (ITLOBItem itm in itlOBItems)
                {
                    // Only Value is converted. FCValue stays as captured. The converted amount is
                    // computed before LogChange applies it.
                    decimal value = rate.AtOpeningRate(itm.Value);
                    LogLogic.LogChange<ITLOBItem>(db.TransactionID, itm.ITLOBItemID, lockInfo.UserID, itm, itlOBItem =>
                    {
                        itlOBItem.Value = value;
                    });
                }

                LogLogic.LogChange<ITLOBHeader>(db.TransactionID, itlOBHeader.ITLOBHeaderID, lockInfo.UserID, itlOBHeader, obHeader =>
                {
                    obHeader.IsAccepted = true;
                    obHeader.FirstTaxYearID = itlLastAcceptedYear.TaxYearID;
                    obHeader.OpeningBalanceDate = itlLastAcceptedYear.EndDate;
                });

                // This first save persists the conversion and acceptance before the ITL header is
                // read and any rebuild starts.
                db.SaveChanges();

                ITLHeader itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);

                // The period counts as the first year when it owns the company's first calculation
                // header.
                bool isFirstYear = DatabaseSelector.SelectCalcHeaderFirstByCompany(db, ch.CompanyID).TaxPeriodID == taxPeriodID;

                if (isFirstYear)
                {
                    if (itlHeader.CreatedByUserID == 0) // if ITL is supposed to be updated
                    {
                        // The existing comment treats a CreatedByUserID of 0 as an ITL due for
                        // update, so it is continued with 0 rather than rebuilt here.
                        CalculationLogic.ContinueITL(db, taxPeriodID, 0, lockInfo);
                    }
                    else
                    {
                        // Otherwise the ITL items are reset and refilled from the opening-balance
                        // items, group by group.
                        ICollection<ITLItem> ITLItems = DatabaseSelector.TrackITLItems(db, itlHeader.ITLHeaderID);

                        List<CalculationGroup> iTLGroups = FetchHelper.SelectCalculationGroupsITLByHeader(db, itlHeader.ITLHeaderID);
                        List<CalculationItem> iTLGroupCalcItems = FetchHelper.SelectCalculationItemsITLByITLHeader(db, itlHeader.ITLHeaderID);

                        CalculationTemplate iTLtemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, ch.CompanyID, "Income Tax Liability");
                        List<CalculationGroup> groups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, iTLtemplate.CalculationTemplateID);
                        List<CalculationItem> obItems = FetchHelper.SelectCalculationItemsITLOBByITLOBHeader(db, itlOBHeader.ITLOBHeaderID);


                        TaxJournalHeader jh = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, ch.CalcHeaderID);
                        string[] journalItems = new string[] { "JN_05", "JN_06", "JN_07", "JN_08", "JN_09", "JN_10", "JN_12", "JN_13", "JN_14" };
                        // The listed opening-balance journal lines are cleared before values are
                        // reset, so journals are not left built on old balances.
                        JournalLogic.ClearOBJournals(db, jh, journalItems);
                        // These resets are not logged. Only the later copies and zeroings go
                        // through LogChange.
                        foreach (ITLItem iTLItem in ITLItems)
                        {
                            iTLItem.Value = 0.0M;
                            iTLItem.FCValue = 0.0M;
                        }

                        foreach (CalculationGroup thisITLGroup in iTLGroups)
                        {
                            // The header's group is matched by GroupCode to the template group,
                            // whose ID keys the opening-balance items and calculation items.
                            CalculationGroup group = groups.FilterByCode(thisITLGroup.GroupCode);
                            // The year range comes from all ITL items, so it is the same for every
                            // group.
                            List<int> obItemTaxYears = ITLItems.FilterHistoryRange();

                            var taxYearItems = iTLGroupCalcItems.FilterByGroup(thisITLGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);
                            /*
                             * Sanity Check
                             * Check if this ITLGroup has calculation items, if not it suggests that
                             * this is a firm superimped group, the update thus entails that the
                             * OB Value for this group item must be set to 0.0M
                             */
                            if (!taxYearItems.Any())
                            {
                                foreach (int it in obItemTaxYears)
                                {
                                    ITLItem thisITLItem = ITLItems.FilterByGroupAndTaxYear(thisITLGroup.CalculationGroupID, it);
                                    // Cannot just set value = 0.0M, should log reversal of opening balance then set to zero.
                                    ITLOBItem obITLItem = itlOBItems.FilterByGroupAndTaxYear(group.CalculationGroupID, it);
                                    // Zeroing is logged only when both the ITL item and its
                                    // opening-balance item have a nonzero CreatedByUserID.
                                    if (thisITLItem.CreatedByUserID != 0 && obITLItem.CreatedByUserID != 0)
                                        LogLogic.LogChange<ITLItem>(db.TransactionID, thisITLItem.ITLItemID, lockInfo.UserID, thisITLItem,
                                            x =>
                                            {
                                                x.Value = 0.0m;
                                                x.FCValue = 0.0m;
                                            });
                                }
                            }

                            List<CalculationItem> thisITLGroupCalcItems = obItems.FilterByGroup(group.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                            foreach (var thisITLGroupCalcItem in taxYearItems)
                            {
                                // Items are paired by CalculationItemCode. SingleOrDefault throws
                                // if two opening-balance items in the group share a code.
                                var workCalcItem = thisITLGroupCalcItems.SingleOrDefault(ci => ci.CalculationItemCode == thisITLGroupCalcItem.CalculationItemCode);
                                if (workCalcItem == null)
                                    // Guard Clause, not Always Exists
                                    continue;

                                foreach (int it in obItemTaxYears)
                                {
                                    ITLItem thisITLItem = ITLItems.FilterByGroupTaxYearAndCalculationItem(thisITLGroup.CalculationGroupID, it, thisITLGroupCalcItem.CalculationItemID);
                                    ITLOBItem obITLItem = itlOBItems.FilterByGroupTaxYearAndCalculationItem(group.CalculationGroupID, it, workCalcItem.CalculationItemID);
                                    // Both Value and FCValue are copied from the matching
                                    // opening-balance item under the same CreatedByUserID
                                    // condition.
                                    if (thisITLItem.CreatedByUserID != 0 && obITLItem.CreatedByUserID != 0)
                                        LogLogic.LogChange<ITLItem>(db.TransactionID, thisITLItem.ITLItemID, lockInfo.UserID, thisITLItem,
                                            x =>
                                            {
                                                x.Value = obITLItem.Value;
                                                x.FCValue = obITLItem.FCValue;
                                            });
                                }
                            }
                        }
                        // This saves the rebuilt items before the recalculation that follows.
                        db.SaveChanges();
                    }
                }
                // Recalculation runs for every accepted period, not only the first year, and the
                // journal is calculated after the ITL.
                CalculationLogic.CalculateITL(db, taxPeriodID, lockInfo);

                CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {

                // Once-off locks are removed even when an exception leaves the try block.
                if (lockInfo.OnceOff)
                    LockLogic.RemoveScreenLock(db, lockInfo); // Remove the lock if it is only supposed to be done once off
            }
        }
    }
}
