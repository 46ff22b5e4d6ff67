using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;

using RenveFen.Core;
using RenveFen.Framework;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Exceptions;
using System.Resources;
using System.Threading.Tasks;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;


namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Returns true when any of the local or foreign-currency current or previous-year values
        /// differ from the stored DDT item.
        /// </summary>
        private static bool ddtItemChange(DDTItem ddtItem, decimal newCurrentYear, Nullable<decimal> newPreviousYear,
            decimal fcNewCurrentYear, Nullable<decimal> fcNewPreviousYear)
        {
            bool retVal = false;

            if (ddtItem.CurrentYearValue != newCurrentYear)
            {
                retVal = true;
            }

            // A null stored previous-year value counts as changed only when a new value is
            // supplied; a stored value with a null new value is left as unchanged. The same rule
            // applies to the foreign-currency pair below.
            if (ddtItem.PreviousYearValue != null)
            {
                if ((newPreviousYear != null) && (ddtItem.PreviousYearValue.Value != newPreviousYear.Value))
                {
                    retVal = true;
                }
            }
            else
            {
                if (newPreviousYear != null)
                {
                    retVal = true;
                }
            }

            if (ddtItem.FCCurrentYearValue != fcNewCurrentYear)
            {
                retVal = true;
            }

            if (ddtItem.FCPreviousYearValue != null)
            {
                if ((fcNewPreviousYear != null) && (ddtItem.FCPreviousYearValue.Value != fcNewPreviousYear.Value))
                {
                    retVal = true;
                }
            }
            else
            {
                if (fcNewPreviousYear != null)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

#if OTHER_VERSION // CalculateDDT: the copy built is CalculationLogic.CalculateDDT.cs (this one is written for another model: DBHandler, db.PostAsAsync, DBEventHandler, PTU, CalculationGroup.TaxYearID)
        /// <summary>
        /// Locks the period for DDT, recalculates each DDT calculation group (BPM and MPM), then
        /// unlocks. The Processing status is saved and published before any work, and Unlocked only
        /// after every group has been saved.
        /// </summary>
        public static async Task CalculateDDT(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            TaxPeriod taxPeriod = DBHandler.GetByIDLocked<TaxPeriod>(db, taxPeriodID, lockInfo);

            // Saved and broadcast first so other clients see the period as busy while groups are
            // recalculated.
            taxPeriod.DDTStatus = Core.RenveFen.LockState.Processing;
            await db.PostAsAsync();

            await DBEventHandler.PublishLockStatus(db, Core.RenveFen.CalculationDDTtype, Core.RenveFen.TaxTypeID, taxPeriod.TaxPeriodID, taxPeriod.DDTStatus);

            IList<TaxYear> taxYearList = (from taxPeriodT in db.Set<TaxPeriod>()
                                          join taxYearT in db.Set<TaxYear>()
                                          on taxPeriodT.TaxYearID equals taxYearT.TaxYearID
                                          where taxPeriodT.TaxPeriodID == taxPeriodID
                                          select taxYearT).ToList();

            // First throws when the period has no tax year, so an unknown period id fails here.
            TaxYear currentTaxYear = taxYearList.First();

            var calcGroups = (from p in db.Set<CalculationGroup>()
                              where p.TaxYearID == currentTaxYear.TaxYearID
                              select p);

            List<CalculationGroup> ddtCalcGroups = calcGroups.Where(p => (p.Code == CTLGroup.CalculationGroupDDTBPM || p.Code == CTLGroup.CalculationGroupDDTMPM)).ToList();

            if (ddtCalcGroups == null)
                throw new OperationException("Report Calculation groups not found!");

            //for each group
            foreach (CalculationGroup calcGroup in ddtCalcGroups)
            {
                //get last processed item 
                DDTItem lastDDTItem = await ddtGetPreviousItem(db, calcGroup, currentTaxYear.Year);

                // create new ctl if needed
                DDTHeader currDDTHeader = await ddtProcessHeader(db, taxPeriod, calcGroup, lastDDTItem);

                {
                    // The previous year is searched among all tax years as the group's year minus
                    // one.
                    TaxYear previousYear = db.Set<TaxYear>().FirstOrDefault(ty => ty.Year == calcGroup.Year - 1);

                    // Stays null when there is no previous year, no matching group, no PTU or no
                    // adjustments row, and the change calculation then runs without a prior-year
                    // value.
                    decimal? previousPTULucrosEscritural = null;

                    if (previousYear != null)
                    {

                        // SingleOrDefault throws if the previous year holds two groups with the
                        // same code.
                        CalculationGroup previousCalcGroup = (from p in db.Set<CalculationGroup>()
                                                              where p.TaxYearID == previousYear.TaxYearID && p.Code == calcGroup.Code
                                                              select p).SingleOrDefault();

                        if (previousCalcGroup != null)
                        {
                            PTU previousPTU = (from p in db.Set<PTU>()
                                               where p.TaxPeriodID == previousCalcGroup.TaxPeriodID
                                               select p).FirstOrDefault();

                            if (previousPTU != null)
                            {
                                // Tax adjustments are looked up in the RTL set first and only fall
                                // back to the RC set when RTL has no row for that period; the PTU
                                // total is only computed when one of the two exists.
                                TaxAdjustments previousTA = (from p in db.Set<RTL_TaxAdjustments>()
                                                             where p.TaxPeriodID == previousCalcGroup.TaxPeriodID
                                                             select p).FirstOrDefault();

                                if (previousTA == null)
                                    previousTA = (from p in db.Set<RC_TaxAdjustments>()
                                                  where p.TaxPeriodID == previousCalcGroup.TaxPeriodID
                                                  select p).FirstOrDefault();

                                if (previousTA != null)
                                {
                                    // Prior-year book-profit figure built from the previous
                                    // period's equity block: own funds plus the article increase,
                                    // exchange difference and accumulated equity components, minus
                                    // every other-result accrual, prior transfers, prior tax paid
                                    // and pre-distribution profits. Example: 1000 + 50 - 20 + 5 +
                                    // 30 - 10 - 0 - 0 - 0 - 0 - 15 - 25 - 100 gives 915. Each term
                                    // reads .Value, so every one of these nullable fields must be
                                    // set on the PTU row.
                                    previousPTULucrosEscritural = previousPTU.TotalOwnFundsShareholders.Value +
                                                                                       previousPTU.ArticleIncreaseOwnFund224.Value -
                                                                                       previousPTU.ArticleDecreaseOwnFund117.Value +
                                                                                       previousPTU.ExchangeDifferenceDuringTax.Value +
                                                                                       previousPTU.AccumOtherComponentsEquity.Value -
                                                                                       previousPTU.OtherResultAccruedActuarialGainsLosses.Value -
                                                                                       previousPTU.OtherResultAccruedCurrency.Value -
                                                                                       previousPTU.OtherResultAccredited5.Value -
                                                                                       previousPTU.OtherResultAccruedVariations6.Value -
                                                                                       previousPTU.OtherResultAccruedAdherent8.Value -
                                                                                       previousPTU.PreviousTaxTransfer2.Value -
                                                                                       previousPTU.PreviousDDT2TaxPaid.Value -
                                                                                       previousPTU.BeforeDistplayorProfits.Value;
                                }


                            }
                        }
                    }

                    // calculate deferred deduction taxes changes
                    ddtCalculateChanges(currDDTHeader, previousPTULucrosEscritural);
                }

                // persist db changes before return
                await db.PostAsAsync();

                // Runs after the save so the period indicators see the persisted header and items.
                await processedDDTPeriodIndicators(db, taxPeriod, calcGroup, lastDDTItem);
            }

            taxPeriod.DDTStatus = Core.RenveFen.LockState.Unlocked;
            await db.PostAsAsync();

            await DBEventHandler.PublishLockStatus(db, Core.RenveFen.CalculationDDTtype, Core.RenveFen.TaxTypeID, taxPeriod.TaxPeriodID, taxPeriod.DDTStatus);
        }
#endif

#if OTHER_VERSION // ContinueCTL(db, taxPeriodID, previousCTLHeaderID, lockInfo): the copy built is CalculationLogic.ContinueCTL.cs (calc2); this one is written for another model (CTLHeader.TaxProcessID/TaxID/CTLGroupID/UpdatedBy..., CTLGroup, db.PostAsync, GetPreviousData, InternalsCTL)
        /// <summary>
        /// Builds a fresh header for each calculation group from the previous period's data and
        /// returns only the last group's header and previous items; with no groups both are null.
        /// </summary>
        public static async Task<Tuple<CTLHeader, Dictionary<long, CTLItem>>> ContinueCTL(IRenveFenDbContext db, int taxPeriodID, int previousCTLHeaderID, LockInfo lockInfo)
        {
            var taxPeriod = DBHandler.Get<TaxPeriod>(db, taxPeriodID);
            var indicators = taxPeriod.GetIndicators();

            taxPeriod.CTLStatus = Core.RenveFen.LockState.Processing;
            db.PostAs("ChangeStatus");

            await DBEventHandler.PublishLockStatus(db, Core.RenveFen.CalculationCTLtype, Core.RenveFen.TaxTypeID, taxPeriod.TaxPeriodID, taxPeriod.CTLStatus);

            Dictionary<long, CTLItem> previousData = null;

            CTLHeader continuedHeader = null;
            CTLHeader previousHeader = null;

            TaxYear taxYear = (from ty in db.Set<TaxYear>()
                               join tp in db.Set<TaxPeriod>()
                               on ty.TaxYearID equals tp.TaxYearID
                               where tp.TaxPeriodID == taxPeriodID
                               select ty).FirstOrDefault();

            List<TaxYear> taxYearList = (from taxPeriodT in db.Set<TaxPeriod>()
                                         join taxYearT in db.Set<TaxYear>()
                                         on taxPeriodT.TaxYearID equals taxYearT.TaxYearID
                                         where taxPeriodT.TaxPeriodID == taxPeriodID
                                         select taxYearT).ToList();

            TaxYear currentTaxYear = taxYearList.First();

            List<CalculationGroup> itlGroups = new List<CalculationGroup>();

            // Tax ids 1, 2 and 14 skip both report groups; tax id 4 keeps the DDT year-balance
            // group. Any other tax id leaves the list empty and no header is continued.
            if (indicators.TaxID == 1 || indicators.TaxID == 2 || indicators.TaxID == 14)
            {
                itlGroups = (from p in db.Set<CalculationGroup>()
                             where p.TaxYearID == taxYear.TaxYearID && p.Code != CTLGroup.CalculationGroupReportDDTYB && p.Code != CTLGroup.CalculationGroupReport
                             select p).ToList();
            }
            else if (indicators.TaxID == 4)
            {
                itlGroups = (from p in db.Set<CalculationGroup>()
                             where p.TaxYearID == taxYear.TaxYearID && p.Code != CTLGroup.CalculationGroupReport
                             select p).ToList();

                //update PTU with totals
                CalculationGroup currentCalcGroup = (from cg in db.Set<CalculationGroup>()
                                                     where cg.TaxYearID == currentTaxYear.TaxYearID && cg.Code == CTLGroup.CalculationGroupReportDDTYB
                                                     select cg).FirstOrDefault();

                // currentCalcGroup is used without a null check, so tax id 4 requires a DDT
                // year-balance group in the current year.
                PTU ptuYB = (from p in db.Set<PTU>()
                             where p.TaxPeriodID == currentCalcGroup.TaxPeriodID
                             select p).FirstOrDefault();

                if (ptuYB != null)
                {
                    decimal totalIndus = 0;

                    // Sums the final INDUS collection entries for indicators 11 and 12 into the
                    // year-balance PTU transfer field. With no matching rows the sum is 0, which
                    // overwrites any earlier value.
                    totalIndus = (from c in db.Set<CollectionEntry>()
                                  join g in db.Set<CollectionGroup>()
                                  on c.CollectionGroupID equals g.CollectionGroupID
                                  where g.Code == CTLGroup.CalculationGroupReportINDUS && g.TaxYearID == currentTaxYear.TaxYearID
                                  && (c.CollectionIndicatorID == 11 || c.CollectionIndicatorID == 12) && g.IsFinal == true
                                  select c).Select(row => row.Value).ToList().Sum();

                    ptuYB.ZTransferFromPreviousPeriods2 = totalIndus;
                }
            }

            foreach (CalculationGroup itlGroup in itlGroups)
            {
                // Id 0 marks a new header; totals start at zero and are filled by itlContinue.
                continuedHeader = new CTLHeader()
                {
                    CTLHeaderID = 0,
                    TaxPeriodID = taxPeriodID,
                    TaxProcessID = Core.RenveFen.ProcessID,
                    TaxID = Core.RenveFen.TaxID,
                    CTLGroupID = itlGroup.CTLGroupID,
                    UpdatedBy = null,
                    UpdatedOn = null,
                    UpdatedTimes = 0,
                    CounterTaxPaymentType = null,
                    CounterTaxDueDate = null,
                    CreatedBy = null,
                    CreatedOn = null,
                    FCTotalAmount = 0,
                    SubmissionBatchID = null,
                    CounterTaxDue = null,
                    CounterTaxCreditOrPaid = null,
                    CounterTaxConcept = null,
                    TotalProfit = 0,
                    FCTotalProfit = 0,
                    FiscalValue = null,
                    AccountingValue = null,
                    DateTimeSerialized = DateTime.Now,
                    FCCounterTaxDue = 0,
                    FCCounterTaxCreditOrPaid = 0
                };

                // Before 2025, tax id 4 groups 8 and 9 take their previous data from the IU report
                // instead of the previous period.
                if (currentTaxYear.Year < 2025 && indicators.TaxID == 4 && itlGroup.CTLGroupID == 8
                   || currentTaxYear.Year < 2025 && indicators.TaxID == 4 && itlGroup.CTLGroupID == 9)
                {
                    previousData = GetReportIUByGroupID(db, taxPeriodID, itlGroup.CTLGroupID, out previousHeader);
                }
                else
                {
                    GetPreviousData(db, taxPeriodID, itlGroup, out previousData, out previousHeader);
                }

                await InternalsCTL.itlContinue(db, continuedHeader, previousData, previousHeader, itlGroup);

                // Saved per group so each continued header is persisted before the next group
                // starts.
                await db.PostAsync("CTLBatch.ContinueCTL");
            }

            // Reached only if every group succeeded; an exception leaves the period in Processing.
            taxPeriod.CTLStatus = Core.RenveFen.LockState.Unlocked;
            db.PostAs("ChangeStatus");
            await DBEventHandler.PublishLockStatus(db, Core.RenveFen.CalculationCTLtype, Core.RenveFen.TaxTypeID, taxPeriod.TaxPeriodID, taxPeriod.CTLStatus);

            return new Tuple<CTLHeader, Dictionary<long, CTLItem>>(continuedHeader, previousData);
        }
#endif

#if OTHER_VERSION // CheckCTLTaxYearList: the copy picked is CalculationLogic.CTLTaxYearListAndDivisionChecks.cs (this one is written for another model: CalculationGroup.TaxYearID/Year/Code, CollectionEntry, db.PreviewChanges)
        /// <summary>
        /// Walks tax years from newest to oldest looking for the first final, mandatory collection
        /// group older than the given year that has a current header. The first hit triggers one
        /// recalculation and then copies its item values onto the stored items, and the outer loop
        /// stops after that year.
        /// </summary>
        public static async Task CheckCTLTaxYearList(IRenveFenDbContext db, int taxPeriodID, int taxYearID, List<CalculationGroup> itlCalcGroups, LockInfo lockInfo)
        {
            CalculationLogicTracer.InfoIf($"checking ctl tax year list for taxYearID {taxYearID}");

            // AsNoTracking keeps these year rows out of the change tracker so the previews below
            // list only item changes.
            List<TaxYear> taxYears = db.Set<TaxYear>().Where(ty => ty.Year <= taxYearID).AsNoTracking().ToList();

            taxYears = taxYears.OrderByDescending(ty => ty.Year).ToList();

            bool changesDetected = false;
            bool processItl = true;

            foreach (TaxYear year in taxYears)
            {
                foreach (CalculationGroup itlGroup in itlCalcGroups)
                {
                    List<CalculationGroup> itlCalcGroupsPrevious = db.Set<CalculationGroup>().Where(cg => cg.TaxYearID == year.TaxYearID && cg.Code == itlGroup.Code).OrderByDescending(cg => cg.TaxYearID).ThenByDescending(cg => cg.CalculationGroupID).ToList();

                    // for each calc group
                    foreach (CalculationGroup itlCalcGroup in itlCalcGroupsPrevious)
                    {
                        List<CTLHeader> itlHeaders = db.Set<CTLHeader>().Where(ctl => ctl.TaxPeriodID == itlCalcGroup.TaxPeriodID && ctl.UndoPending == false && ctl.CurrentVersion == true).ToList();

                        // Only final, mandatory collection groups count, newest first.
                        CollectionGroup collectionGroup = db.Set<CollectionGroup>().Where(cg => cg.TaxPeriodID == itlCalcGroup.TaxPeriodID && cg.Code == itlCalcGroup.Code && cg.IsFinal == true && cg.IsNonMandatory == false).OrderByDescending(cg => cg.TaxPeriodID).ThenByDescending(cg => cg.CollectionGroupID).FirstOrDefault();

                        if (collectionGroup != null && collectionGroup.Year < taxYearID)
                        {
                            CTLHeader itlHeader = itlHeaders.FirstOrDefault();

                            IList<CTLItem> itlItems = itlHeader?.CTLItems;

                            if (itlHeader != null)
                            {
                                // The before preview is taken once, on the first header found.
                                if (changesDetected == false)
                                {
                                    db.PreviewChanges("before supermode", "RenveFen: Logic");

                                    changesDetected = true;
                                }

                                // The full recalculation runs at most once per call, with user
                                // checks bypassed around it.
                                if (processItl == true)
                                {

                                    //process
                                    DBHandler.DimUsersSetBypassCheckAndSetUser(db, true);

                                    await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);

                                    processItl = false;

                                    InternalsCTL.itlInsertOrUpdateCollapsedRecord(db, taxPeriodID, null);

                                    DBHandler.DimUsersSetBypassCheckAndSetUser(db, false);
                                }

                                // apply changes
                                List<CTLItem> newItlItems = itlHeader.CTLItems.ToList();

                                foreach (CTLItem currItlItem in newItlItems)
                                {
                                    CalculationLogicTracer.DebugIf($"ctl item update preset {currItlItem.CTLItemID}/{itlHeader.CTLHeaderID} == {itlHeader.CTLHeaderID} {currItlItem.CTLItemID}");

                                    // Items match on header, tax year and indicator, and on
                                    // exactly one of assessee or associee; rows with both or
                                    // neither set never match. SingleOrDefault throws on
                                    // duplicates.
                                    CTLItem previousItlItem = (from p in db.Set<CTLItem>()
                                                               where p.CTLHeaderID == itlHeader.CTLHeaderID
                                                               && p.TaxYear == currItlItem.TaxYear
                                                               && p.CollectionIndicatorID == currItlItem.CollectionIndicatorID &&
                                                                   ((p.AssesseeID != null && p.AssocieeID == null && p.AssesseeID == currItlItem.AssesseeID)
                                                                   || (p.AssesseeID == null && p.AssocieeID != null && p.AssocieeID == currItlItem.AssocieeID))
                                                               select p).SingleOrDefault();

                                    long itemID = (previousItlItem == null ? 0 : previousItlItem.CTLItemID);

                                    CTLItem newItlItem = (from p in itlItems
                                                          where p.TaxYear == currItlItem.TaxYear && p.CollectionIndicatorID == currItlItem.CollectionIndicatorID && ((p.AssesseeID != null && p.AssocieeID == null && p.AssesseeID == currItlItem.AssesseeID) || (p.AssesseeID == null && p.AssocieeID != null && p.AssocieeID == currItlItem.AssocieeID))
                                                          select p).SingleOrDefault();

                                    // Items missing from the header's item list are skipped.
                                    if (newItlItem == null) continue;

                                    bool changed = InternalsCTL.itlItemChange(newItlItem, currItlItem.Value, currItlItem.FCValue);

                                    // With no stored match the current item is re-added as a new
                                    // row and saved at once.
                                    if (previousItlItem == null)
                                    {
                                        CalculationLogicTracer.ErrorIf("problem in find previous item");

                                        // insert supermode
                                        CalculationLogicTracer.Trace(TaxTracerLevels.Lvl1ImportantFinalResults, $"no previous detected recreating item ID: {currItlItem.CTLItemID}");

                                        db.Set<CTLItem>().Add(new CTLItem()
                                        {
                                            Assessee = currItlItem.Assessee,
                                            Associee = currItlItem.Associee,
                                            CurrentVersion = currItlItem.CurrentVersion,
                                            CollectionIndicatorID = currItlItem.CollectionIndicatorID,
                                            DateTimeSerialized = currItlItem.DateTimeSerialized,
                                            Description = currItlItem.Description,
                                            EntityID = currItlItem.EntityID,
                                            FCValue = currItlItem.FCValue,
                                            CTLHeaderID = currItlItem.CTLHeaderID,
                                            OriginalCTLItemID = currItlItem.OriginalCTLItemID,
                                            Rate = currItlItem.Rate,
                                            SerializedSignXML = currItlItem.SerializedSignXML,
                                            SignatureDateTime = currItlItem.SignatureDateTime,
                                            SignatureSourceName = currItlItem.SignatureSourceName,
                                            SignatureTypeIndicatorID = currItlItem.SignatureTypeIndicatorID,
                                            SignersVATNumber = currItlItem.SignersVATNumber,
                                            TaxYear = currItlItem.TaxYear,
                                            Type = currItlItem.Type,
                                            UpdatedBy = currItlItem.UpdatedBy,
                                            UpdatedOn = currItlItem.UpdatedOn,
                                            UpdatedTimes = currItlItem.UpdatedTimes,
                                            Value = currItlItem.Value
                                        });

                                        db.PostAs("new ctl itemr");
                                    }
                                    else if (changed)
                                    {
                                        // update!

                                        CalculationLogicTracer.Trace(TaxTracerLevels.Lvl1ImportantFinalResults, $"updating values for ID: {currItlItem.CTLItemID}");

                                        previousItlItem.Value = newItlItem.Value;
                                        previousItlItem.FCValue = newItlItem.FCValue;
                                        previousItlItem.DateTimeSerialized = newItlItem.DateTimeSerialized;

                                        db.PostAs("changed ctl item");
                                    }
                                }

                                // Only the first matching calculation group of a year is
                                // processed.
                                break;
                            }

                        }
                    }
                }

                // Stops at the newest year that produced changes; older years are not visited.
                if (changesDetected) break;
            }

            if (changesDetected)
            {
                db.PreviewChanges("after supermode", "RenveFen: Logic");
            }
        }
#endif

        /// <summary>
        /// True when either the local or foreign-currency value differs.
        /// </summary>
        private static bool itlItemChange(CTLItem itlItem, decimal newValue, decimal newFCValue)
        {
            bool retVal = false;

            if (newValue != itlItem.Value)
            {
                retVal = true;
            }

            if (newFCValue != itlItem.FCValue)
            {
                retVal = true;
            }

            return retVal;
        }

        private static bool itlobItemChange(CTLOBItem itlobItem, decimal newValue, decimal newFCValue)
        {
            bool retVal = false;

            if (newValue != itlobItem.Value)
            {
                retVal = true;
            }

            if (newFCValue != itlobItem.FCValue)
            {
                retVal = true;
            }

            return retVal;
        }

#if OTHER_VERSION // CalculateCTL: the copy built is CalculationLogic.CalculateCTL.cs (fits the 005 CTLHeader/CTLItem; this one is written for another model: CTLGroup, db.Post, DBEventHandler)
        /// <summary>
        /// Locks the period for CTL, reconciles earlier years, collapses to the header,
        /// recalculates every group, writes the collapsed record and unlocks.
        /// </summary>
        public static async Task CalculateCTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            var taxPeriod = DBHandler.Get<TaxPeriod>(db, taxPeriodID);
            var indicators = taxPeriod.GetIndicators();

            taxPeriod.CTLStatus = Core.RenveFen.LockState.Processing;
            db.PostAs("ChangeStatus");

            await DBEventHandler.PublishLockStatus(db, Core.RenveFen.CalculationCTLtype, Core.RenveFen.TaxTypeID, taxPeriod.TaxPeriodID, taxPeriod.CTLStatus);

            // SingleOrDefault throws if the join returns more than one year for the period.
            TaxYear currentTaxYear = (from tp in db.Set<TaxPeriod>()
                                      join ty in db.Set<TaxYear>()
                                      on tp.TaxYearID equals ty.TaxYearID
                                      where tp.TaxPeriodID == taxPeriodID
                                      select ty).SingleOrDefault();

            List<TaxYear> taxYearList = (from taxPeriodT in db.Set<TaxPeriod>()
                                         join taxYearT in db.Set<TaxYear>()
                                         on taxPeriodT.TaxYearID equals taxYearT.TaxYearID
                                         where taxPeriodT.TaxPeriodID == taxPeriodID
                                         select taxYearT).ToList();

            List<CalculationGroup> itlCalcGroups = null;

            // Same group selection as ContinueCTL: tax ids 1, 2 and 14 drop both report groups,
            // tax id 4 keeps the year-balance group.
            if (indicators.TaxID == 1 || indicators.TaxID == 2 || indicators.TaxID == 14)
            {
                itlCalcGroups = (from p in db.Set<CalculationGroup>()
                                 where p.TaxYearID == currentTaxYear.TaxYearID && p.Code != CTLGroup.CalculationGroupReportDDTYB && p.Code != CTLGroup.CalculationGroupReport
                                 select p).ToList();
            }
            else if (indicators.TaxID == 4)
            {
                itlCalcGroups = (from p in db.Set<CalculationGroup>()
                                 where p.TaxYearID == currentTaxYear.TaxYearID && p.Code != CTLGroup.CalculationGroupReport
                                 select p).ToList();
            }

            await CheckCTLTaxYearList(db, taxPeriodID, currentTaxYear.Year, itlCalcGroups, lockInfo);
            InternalsCTL.itlCollapseToHeader(db, taxPeriodID);

            foreach (CalculationGroup itlCalcGroup in itlCalcGroups)
            {
                //get last processed item 
                TaxYear previousTaxYear = db.Set<TaxYear>().FirstOrDefault(ty => ty.Year == itlCalcGroup.Year - 1);

                CalculationGroup previousCalcGroup = null;

                if (previousTaxYear != null)
                {
                    // The previous year's group with the same code feeds itlGetPreviousItem; it
                    // stays null in the first year.
                    previousCalcGroup = (from cg in db.Set<CalculationGroup>()
                                         where cg.TaxYearID == previousTaxYear.TaxYearID && cg.Code == itlCalcGroup.Code
                                         select cg).SingleOrDefault();
                }

                CTLItem lastITLItem = InternalsCTL.itlGetPreviousItem(db, itlCalcGroup, previousCalcGroup);

                // create new ctl if needed
                CTLHeader currITLHeader = InternalsCTL.itlProcessHeader(db, taxPeriod, itlCalcGroup, lastITLItem);

                // calculate deferred tax changes
                await InternalsCTL.itlCalculateChanges(db, currITLHeader);

                // persist db changes before return
                await db.PostAsAsync("CalculateCTL");

                await InternalsCTL.processedPeriodIndicators(db, taxPeriod, itlCalcGroup, lastITLItem);


            }

            // Written after all groups so the collapsed record reflects every group's saved items.
            InternalsCTL.itlInsertOrUpdateCollapsedRecord(db, taxPeriodID, null);

            List<TaxPeriod> taxPeriodList = (from taxPeriodT in db.Set<TaxPeriod>()
                                             join taxYearT in db.Set<TaxYear>()
                                             on taxPeriodT.TaxYearID equals taxYearT.TaxYearID
                                             where taxPeriodT.TaxPeriodID == taxPeriodID
                                             select taxPeriodT).ToList();

            TaxPeriod currentTaxPeriod1 = taxPeriodList.FirstOrDefault(tp => tp.TaxPeriodID == taxPeriodID);
            currentTaxPeriod1.CTLStatus = Core.RenveFen.LockState.Unlocked;

            db.Post();

            await DBEventHandler.PublishLockStatus(db, Core.RenveFen.CalculationCTLtype, Core.RenveFen.TaxTypeID, taxPeriod.TaxPeriodID, taxPeriod.CTLStatus);
        }
#endif

        /// <summary>
        /// dtc_a = dtc_c and dtc_b = dtc_d. this will also detect invalid cases
        /// </summary>
        internal static string GetSwapGroup(string groupCode)
        {
            string retVal = groupCode;

            switch (groupCode)
            {
                case "DTC_A":
                    {
                        retVal = "DTC_C";
                        break;
                    }
                case "DTC_B":
                    {
                        retVal = "DTC_D";
                        break;
                    }
                case "DTC_C":
                    {
                        retVal = "DTC_A";
                        break;
                    }
                case "DTC_D":
                    {
                        retVal = "DTC_B";
                        break;
                    }
                default:
                    throw new ValidationException("Invalid group code (" + groupCode + ")");
            }

            return retVal;
        }

        /// <summary>
        /// returns CTC for group code A and B, NCTC for C and D. will also detect invalid cases
        /// </summary>
        internal static string GetGroupType(string groupCode)
        {
            string retVal;

            if (groupCode == "DTC_A" || groupCode == "DTC_B")
            {
                retVal = "CTC";
            }
            else if (groupCode == "DTC_C" || groupCode == "DTC_D")
            {
                retVal = "NCTC";
            }
            else
            {
                throw new ValidationException("Invalid swap group type (" + groupCode + ")");
            }

            return retVal;
        }

        /// <summary>
        /// creates a unique format for a dtc change
        /// </summary>
        internal static string CreateDTCJournalCode(string prefix, string groupCode, long calculationItemID)
        {
            string retVal = "";

            if (groupCode == "DTC_A" || groupCode == "DTC_B")
            {
                retVal = String.Format("{0}_{1}-({2})", prefix, GetGroupType(groupCode), calculationItemID);
            }
            else if (groupCode == "DTC_C" || groupCode == "DTC_D")
            {
                retVal = String.Format("{0}_{1}-({2})", prefix, GetGroupType(groupCode), calculationItemID);
            }
            else
            {
                throw new ValidationException(string.Format("Invalid DTC journal entry ({0} {1})", prefix, calculationItemID));
            }

            return retVal;
        }

        /// <summary>
        /// Returns true on the first differing field; the checks stop there, so the order does not
        /// change the result.
        /// </summary>
        private static bool dtcItemChange(DTCItem dtcItem, decimal newCCA, decimal newCTB, decimal newOCA,
            decimal newOTB, decimal newFCCCA, decimal newFCCTB, decimal newFCOCA, decimal newFCOTB)
        {
            bool retVal = false;

            if (newCCA != dtcItem.ClosingCA)
            {
                retVal = true;
            }
            else if (newCTB != dtcItem.ClosingTB)
            {
                retVal = true;
            }
            else if (newOCA != dtcItem.OpeningCA)
            {
                retVal = true;
            }
            else if (newOTB != dtcItem.OpeningTB)
            {
                retVal = true;
            }
            else if (newFCCCA != dtcItem.FCClosingCA)
            {
                retVal = true;
            }
            else if (newFCCTB != dtcItem.FCClosingTB)
            {
                retVal = true;
            }
            else if (newFCOCA != dtcItem.FCOpeningCA)
            {
                retVal = true;
            }
            else if (newFCOTB != dtcItem.FCOpeningTB)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Resets every total, rates included, before items are summed.
        /// </summary>
        private static void ZeroDTCTotalItem(DTCItemTotals itemTotal)
        {
            itemTotal.ClosingCA = 0;
            itemTotal.ClosingRate = 0;
            itemTotal.ClosingTB = 0;
            itemTotal.FCClosingCA = 0;
            itemTotal.FCClosingTB = 0;
            itemTotal.FCOpeningCA = 0;
            itemTotal.FCOpeningTB = 0;
            itemTotal.OpeningCA = 0;
            itemTotal.OpeningTB = 0;
            itemTotal.OpeningRate = 0;
            itemTotal.OriginalClosingCA = 0;
            itemTotal.OriginalClosingTB = 0;
            itemTotal.OriginalClosingRate = 0;
            itemTotal.OriginalOpeningCA = 0;
            itemTotal.OriginalOpeningTB = 0;
            itemTotal.OriginalOpeningRate = 0;
            itemTotal.ClosingTD = 0;
            itemTotal.ClosingDT = 0;
            itemTotal.OpeningDT = 0;
            itemTotal.OpeningTD = 0;
            itemTotal.MovementCTC = 0;
            itemTotal.MovementTD = 0;
            itemTotal.CalculatedOB = 0;
        }

        /// <summary>
        /// Amounts accumulate, but rates are overwritten, so the totals keep the last item's rates.
        /// Example: rates 0.2 then 0.25 leave 0.25.
        /// </summary>
        private static void SumDTCItem(DTCItemTotals itemTotal, DTCItem item)
        {
            itemTotal.ClosingCA += item.ClosingCA;
            itemTotal.ClosingRate = item.ClosingRate;
            itemTotal.ClosingTB += item.ClosingTB;
            itemTotal.FCClosingCA += item.FCClosingCA;
            itemTotal.FCClosingTB += item.FCClosingTB;
            itemTotal.FCOpeningCA += item.FCOpeningCA;
            itemTotal.FCOpeningTB += item.FCOpeningTB;
            itemTotal.OpeningCA += item.OpeningCA;
            itemTotal.OpeningTB += item.OpeningTB;
            itemTotal.OpeningRate = item.OpeningRate;
            itemTotal.OriginalClosingCA += item.OriginalClosingCA;
            itemTotal.OriginalClosingTB += item.OriginalClosingTB;
            itemTotal.OriginalClosingRate = item.OriginalClosingRate;
            itemTotal.OriginalOpeningCA += item.OriginalOpeningCA;
            itemTotal.OriginalOpeningTB += item.OriginalOpeningTB;
            itemTotal.OriginalOpeningRate = item.OriginalOpeningRate;
            itemTotal.ClosingTD += item.ClosingTD;
            itemTotal.ClosingDT += item.ClosingDT;
            itemTotal.OpeningDT += item.OpeningDT;
            itemTotal.OpeningTD += item.OpeningTD;
            itemTotal.MovementCTC += item.MovementCTC;
            itemTotal.MovementTD += item.MovementTD;
            itemTotal.CalculatedOB += item.CalculatedOB;
        }


    }
}
