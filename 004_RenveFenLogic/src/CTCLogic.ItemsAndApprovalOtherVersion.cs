using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Logic.Extensions;
using RenveFen.Tracer.Serilog.Adapters;
using Z.EntityFramework.Plus;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessageAttachment = RenveFen.Framework.Model.Entities.TaskMessageAttachment;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        #region Misc Item operations

#if OTHER_VERSION // the copy built is CTCLogic.AddItemsAndMapping.cs; this one is written for another program: IRenveFenDbContext.CalculationItems, WorkingSchedule, IRenveFenDbContext.DivisionalComputations, EagerLoader, CompanyLogic.GetCompany, RateLogic ... exist nowhere
        /// <summary>
        /// Appends itemCount items after the highest SortOrderID in the group, numbering from 0
        /// when the group is empty. The title is a format string whose {0} receives each item's
        /// sort order. Example: last order 4, itemTitle "Item {0}", count 2 gives "Item 5" and
        /// "Item 6".
        /// </summary>
        public static async Task AddItems(IRenveFenDbContext db, int calcHeaderID, int calculationGroupID, string itemTitle, int itemCount, LockInfo lockInfo)
        {
            var last = await db.CalculationItems.AsQueryable()
                .Where(a => a.CalculationGroupID == calculationGroupID)
                .OrderByDescending(a => a.SortOrderID)
                .FirstOrDefaultAsync();

            int newSortOrderID = last != null ? last.SortOrderID + 1 : 0;

            // Throws a null reference if no divisional computation exists for the header. The rate
            // lookup below also assumes a current company rate exists.
            var vc = await db.DivisionalComputations.AsQueryable().IncludeFilter(new EagerLoader {Type = typeof(WorkingSchedule)}).Where(a => a.CalculationHeaderID == calcHeaderID).FirstOrDefaultAsync();
            var company = await CompanyLogic.GetCompany(db, vc.FilingCompanyID);
            var rate = await RateLogic.GetCurrentCompanyRate(db, company.CompanyID, vc.YearOfAssessment, vc.YearOfAssessment);

            for (int i = 0; i < itemCount; i++)
            {
                await CalculationItemLogic.Create(db, lockInfo, calcHeaderID, calculationGroupID, string.Format(itemTitle, newSortOrderID.ToString()), 0, rate.Value, null, category: null, sortOrderID: newSortOrderID++);
            }
        }
#endif

#if NOT_YET_COMPILING // written for another program: CalculationItemLogic, CalculationGroupLogic, IRenveFenDbContext.Companies, IRenveFenDbContext.CalculationItems, RateLogic, CompanyRateLogic ... exist nowhere
        /// <summary>
        /// Returns false without saving when the item would share its income statement text with
        /// another income-statement-bound item in the same computation. Otherwise it saves and
        /// returns true.
        /// </summary>
        public static async Task<bool> UpdateIncomeStatementDestination(IRenveFenDbContext db, long itemId, IncomeStatementDestination newIncomeStatementDestination, LockInfo lockInfo)
        {
            var calcItem = await CalculationItemLogic.Get(db, itemId);

            var vc = await CalculationGroupLogic.GetDivisionalComputationWhereItemLives(db, calcItem);
            var company = db.Companies.Single(a => a.CompanyID == vc.FilingCompanyID);

            var workingSchedule = vc.WorkingSchedule.Single(a => a.Company_CompanyID == vc.FilingCompanyID);

            var item = calcItem;

            //if changing to IS, then check the letter IS is not used in existing items:
            if (newIncomeStatementDestination == IncomeStatementDestination.IncomeStatement)
            {
                // The items that count as used on the income statement are IncomeStatement, Both
                // and GoldMiningIncomeStatementProfit. The item itself is excluded by key.
                var existing = await db.CalculationItems.AsQueryable().FirstOrDefaultAsync(f => f.IncomeStatementText == item.IncomeStatementText && 
                                                                                                (f.IncomeStatementDestination == IncomeStatementDestination.IncomeStatement || f.IncomeStatementDestination == IncomeStatementDestination.Both ||
                                                                                                 f.IncomeStatementDestination == IncomeStatementDestination.GoldMiningIncomeStatementProfit) 
                                                                                                && f.PrimaryKey() != itemId && f.CalculationGroup.CalculationHeaderID == vc.CalculationHeaderID);
                if (existing != null)
                    return false;
            }

            item.IncomeStatementDestination = newIncomeStatementDestination;
            var rate = await RateLogic.GetCurrentCompanyRate(db, company.CompanyID, vc.YearOfAssessment, vc.YearOfAssessment);
            var gmRate = await CompanyRateLogic.GetGoldmining(db, company.CompanyID, TaxType.CorporateTax, vc.YearOfAssessment, vc.YearOfAssessment);

            var thisCompanyInCategory = await CompanyIncomeCategoryLogic.GetCompanyIncomeCategory(db, company, vc.CalculationHeaderID, item.GetItemAgeGroup());
            string categoryTaxType = thisCompanyInCategory.CompanyIncomeCategory.TaxType;

            // Only IncomeStatement on an "Income" category keeps a rate. Every listed other
            // destination clears it. Any destination not listed leaves TaxRate unchanged.
            switch (item.IncomeStatementDestination)
            {
                case IncomeStatementDestination.IncomeStatement:
                    if (categoryTaxType == "Income")
                    {
                        item.TaxRate = rate.Value;
                    }
                    else
                    {
                        item.TaxRate = null;
                    }

                    break;
                case IncomeStatementDestination.GoldMiningIncomeStatementProfit:
                case IncomeStatementDestination.GoldMiningIncomeStatement:
                case IncomeStatementDestination.Internal:
                case IncomeStatementDestination.Both:
                case IncomeStatementDestination.SurplusCash:
                case IncomeStatementDestination.ExemptProfit:
                    item.TaxRate = null;
                    break;
            }

            await CalculationItemLogic.Update(db, item, lockInfo, lockObject: null, moveStatusesLoosely: false);

            return true;
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.DeleteItems.cs; this one is written for another program: CalculationItemLogic exists nowhere
        /// <summary>
        /// Throws on an empty selection. Each item is deleted separately, so a failure part-way
        /// leaves the earlier deletions in place.
        /// </summary>
        public static async Task DeleteItems(IRenveFenDbContext db, int calcHeaderID, List<long> currentItemIDs, LockInfo lockInfo)
        {
            if (currentItemIDs.Count == 0)
                throw new Exception("There doesnt seem to be an item selected.");

            // The loop variable is int while the list holds longs, so an ID above int.MaxValue
            // causes an overflow error.
            foreach (int currentItemID in currentItemIDs)
            {
                var currentItem = await CalculationItemLogic.Get(db, currentItemID);
                await CalculationItemLogic.Delete(db, lockInfo, currentItem);
            }
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.MoveItemUpDown.cs
        /// <summary>
        /// Swaps sort orders with the nearest item below it, across all groups of the computation
        /// and not only the item's own group. At the top of the order, nothing changes.
        /// </summary>
        public static async Task MoveItemUp(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo)
        {
            var currentItem = await db.CalculationItems.AsQueryable()
                .Where(a => a.CalculationGroup.CalculationHeaderID == calcHeaderID && a.PrimaryKey() == currentItemID).FirstOrDefaultAsync();

            // An unknown currentItemID makes currentItem null. That dereference throws before the
            // null check below runs.
            var lowerItem = await db.CalculationItems.AsQueryable()
                .Where(a => a.CalculationGroup.CalculationHeaderID == calcHeaderID && a.PrimaryKey() != currentItemID &&
                            a.SortOrderID < currentItem.SortOrderID)
                .OrderByDescending(a => a.SortOrderID).Take(1).FirstOrDefaultAsync();

            if (currentItem != null && lowerItem != null)
            {
                int oldSortOrder = lowerItem.SortOrderID;
                int newSortOrder = currentItem.SortOrderID;

                lowerItem.SortOrderID = newSortOrder;
                currentItem.SortOrderID = oldSortOrder;

                await CalculationItemLogic.Update(db, lowerItem, lockInfo);
                await CalculationItemLogic.Update(db, currentItem, lockInfo);
            }
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.MoveItemUpDown.cs
        /// <summary>
        /// Mirror of MoveItemUp: swaps with the nearest higher sort order within the computation.
        /// Nothing happens when the item is already last.
        /// </summary>
        public static async Task MoveItemDown(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo)
        {
            var currentItem = await db.CalculationItems.AsQueryable()
                .Where(a => a.CalculationGroup.CalculationHeaderID == calcHeaderID && a.PrimaryKey() == currentItemID).FirstOrDefaultAsync();

            var higherItem = await db.CalculationItems.AsQueryable()
                .Where(a => a.CalculationGroup.CalculationHeaderID == calcHeaderID && a.PrimaryKey() != currentItemID &&
                            a.SortOrderID > currentItem.SortOrderID)
                .OrderBy(a => a.SortOrderID).Take(1).FirstOrDefaultAsync();

            if (currentItem != null && higherItem != null)
            {
                int oldSortOrder = higherItem.SortOrderID;
                int newSortOrder = currentItem.SortOrderID;

                higherItem.SortOrderID = newSortOrder;
                currentItem.SortOrderID = oldSortOrder;

                await CalculationItemLogic.Update(db, higherItem, lockInfo);
                await CalculationItemLogic.Update(db, currentItem, lockInfo);
            }
        }
#endif
        #endregion

        #region CTC workflow
#if OTHER_VERSION // the copy built is CTCLogic.SubmitForReviewAndApproval.cs; this one is written for another program: WorkingSchedule, IRenveFenDbContext.CalculatedCorporateTaxes, EagerLoader, IRenveFenDbContext.TaxPeriods, TaskHeader.TaskTypeRef, WFStatus ... exist nowhere
        /// <summary>
        /// Creates a review task named "counter(6 digits)/entity/type/tax year". The counter is a
        /// shared static that is incremented in memory, so numbers are not guaranteed unique across
        /// processes. Example: counter 41 gives "000042/...".
        /// </summary>
        public static async Task<string> SubmitForReview(IRenveFenDbContext db, int calcHeaderID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var ct = await db.CalculatedCorporateTaxes.AsQueryable().IncludeFilter(new EagerLoader { Type = typeof(WorkingSchedule) })
                .Where(a => a.CalculationHeaderID == calcHeaderID)
                .FirstOrDefaultAsync();

            // Assumes the CTC exists and has at least one working schedule. TaxPeriods must hold
            // exactly one row for the header, or SingleAsync throws.
            var company = ct.WorkingSchedule[0].Company;

            var taxPeriodYear = await db.TaxPeriods.AsQueryable().SingleAsync(t => t.CalculationHeaderID == calcHeaderID);
            var entityRef = company.GetEntityReference(taxPeriodYear.YearOfAssessment);

            task.TaskTypeRef = RenveFen.Data.DTO.WFStatus.TaskReview;
            task.TaskCategoryReference = TaxCategorylReference.CT;
            task.Name = (++TaskHeaderLogic.Counter).ToString("D6") + "/" + company.GetEntityReference(taxPeriodYear.YearOfAssessment) +
                        "/" + CalculationHeaderLogic.CalculationTypeAbbr(CalculationType.CorporateTaxTaxComputation).ToUpper() +
                        "/" + new TaxYear(taxPeriodYear.YearOfAssessment, ct.SettingAssessmentRule.IsNonTypicalTaxPeriod).ToReferenceText();

            task.CreatedAt = DateTime.Now;
            task.CTCID = ct.PrimaryKey();
            task.Title = $"Review CTC for {entityRef}";
            task.SenderUserID = lockInfo.UserId;

            //prepare message
            msg.Timestamp = DateTime.Now;
            msg.UserID = lockInfo.UserId;

            await TaskHeaderLogic.Create(db, task, lockInfo);
            return task.Name;
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.SubmitForReviewAndApproval.cs; this one is written for another program: WorkingSchedule, IRenveFenDbContext.CalculatedCorporateTaxes, EagerLoader, IRenveFenDbContext.TaxPeriods, TaskHeader.TaskTypeRef, WFStatus ... exist nowhere
        /// <summary>
        /// Same as SubmitForReview except for the task type, TaskApproval. The title text is
        /// identical.
        /// </summary>
        public static async Task<string> SubmitForApproval(IRenveFenDbContext db, int calcHeaderID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var ct = await db.CalculatedCorporateTaxes.AsQueryable().IncludeFilter(new EagerLoader { Type = typeof(WorkingSchedule) })
                .Where(a => a.CalculationHeaderID == calcHeaderID)
                .FirstOrDefaultAsync();

            var company = ct.WorkingSchedule[0].Company;

            var taxPeriodYear = await db.TaxPeriods.AsQueryable().SingleAsync(t => t.CalculationHeaderID == calcHeaderID);
            var entityRef = company.GetEntityReference(taxPeriodYear.YearOfAssessment);

            task.TaskTypeRef = RenveFen.Data.DTO.WFStatus.TaskApproval;
            task.TaskCategoryReference = TaxCategorylReference.CT;
            task.Name = (++TaskHeaderLogic.Counter).ToString("D6") + "/" + company.GetEntityReference(taxPeriodYear.YearOfAssessment) +
                        "/" + CalculationHeaderLogic.CalculationTypeAbbr(CalculationType.CorporateTaxTaxComputation).ToUpper() +
                        "/" + new TaxYear(taxPeriodYear.YearOfAssessment, ct.SettingAssessmentRule.IsNonTypicalTaxPeriod).ToReferenceText();

            task.CreatedAt = DateTime.Now;
            task.CTCID = ct.PrimaryKey();
            task.Title = $"Review CTC for {entityRef}";
            task.SenderUserID = lockInfo.UserId;

            //prepare message
            msg.Timestamp = DateTime.Now;
            msg.UserID = lockInfo.UserId;

            await TaskHeaderLogic.Create(db, task, lockInfo);
            return task.Name;
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.ReviewedAndReject.cs
        /// <summary>
        /// Marks the task as reviewed. The timeline entry is only added when the reviewer is a
        /// company division user and the stored task type is Weitermeldung.
        /// </summary>
        public static async Task Reviewed(IRenveFenDbContext db, int calcHeaderID, Guid taskHeaderID, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var task = await TaskHeaderLogic.Get(db, taskHeaderID);
            var ctc = await db.CalculatedCorporateTaxes.IncludeFilter(new EagerLoader { Type = typeof(WorkingSchedule) }).AsQueryable()
                .Where(a => a.PrimaryKey() == task.CTCID).FirstOrDefaultAsync();
            var tc = await ctc.GetTaxComputation(db, lockInfo);

            var previousType = task.TaskTypeRef;
            task.TaskTypeRef = RenveFen.Data.DTO.WFStatus.TaskReviewed;

            //prepare message
            msg.TaskHeaderID = task.PrimaryKey();
            msg.Timestamp = DateTime.Now;
            msg.UserID = lockInfo.UserId;

            await TaskHeaderLogic.Update(db, task, lockInfo, updateComputation: false);

            var ct = await db.CalculatedCorporateTaxes.AsQueryable().IncludeFilter(new EagerLoader { Type = typeof(WorkingSchedule) })
                .Where(a => a.CalculationHeaderID == calcHeaderID)
                .FirstOrDefaultAsync();
            var ws = ct.GetVirtualCalculation();
            var company = ct.WorkingSchedule[0].Company;

            // The task is re-read after the update, so the check below sees the stored state and
            // not the local object.
            var taskInDB = await TaskHeaderLogic.Get(db, taskHeaderID);
            bool toReview = taskInDB.TaskCategoryReference == TaxCategorylReference.CT && taskInDB.TaskTypeRef == RenveFen.Data.DTO.WFStatus.Weitermeldung; //to review
            var reviewer = await UserAccessRightLogic.Get(db, task.AssigneeUserID);

            if (reviewer.IsCompanyDivisionUser && toReview)
            {
                // The reference suffix is the counter part of the task name, the text before the
                // first '/'.
                await TimelineLogic.AddInternal(db, lockInfo, $"CTC Submitted to QA for {reviewer.Company.Name}. (WO{tc.YearOfAssessment.UnitTaxYear()}/{CalculationHeaderLogic.CalculationTypeAbbr(CalculationType.CorporateTaxTaxComputation)}/{task.Name.Split('/')[0]})",
                    tc.IsNonTypicalTaxPeriod ? WorkflowLogic.GetMonthEndYearOfAssessment(db, ws, reviewer.CompanyID) + " (2 year calc)" : ws.YearOfAssessment.ToString(),
                    company.GetEntityReference(tc.YearOfAssessment),
                    calcHeaderID,
                    tc.IsNonTypicalTaxPeriod,
                    eventType: "CTCReviewed");
            }
        }
#endif

#if NOT_YET_COMPILING // written for another program: TaskHeaderLogic, CorporateTaxComputationLogic, IRenveFenDbContext.CalculatedCorporateTaxes, IRenveFenDbContext.TaxPeriods, IRenveFenDbContext.RenveFenSettings, CompanyLogic.GetCompany ... exist nowhere
        /// <summary>
        /// Return codes: 0 means the approval was processed. 1 means another computation in the
        /// same week blocks approval. 2 means the hard lock applies to an old tax period, and
        /// nothing is changed in that case.
        /// </summary>
        public static async Task<int> Approve(IRenveFenDbContext db, int calcHeaderID, Guid taskHeaderID, TaskMessage msg,
            List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var task = await TaskHeaderLogic.Get(db, taskHeaderID);
            var ctc = await CorporateTaxComputationLogic.Get(db, task.CTCID);

            var ct = await db.CalculatedCorporateTaxes.AsQueryable()
                .Where(a => a.CalculationHeaderID == calcHeaderID)
                .FirstOrDefaultAsync();

            var tp = await db.TaxPeriods.AsQueryable().SingleAsync(t => t.CalculationHeaderID == calcHeaderID);
            var rules = await db.RenveFenSettings.AsQueryable().SingleAsync();
            // This check runs before any state is touched, so a locked old period returns without
            // changing the task or the timeline.
            if (rules.HardLockCtc && tp.IsOldTaxPeriod)
                return 2;

            var year = tp.YearOfAssessment;
            var company = await CompanyLogic.GetCompany(db, ctc.FilingCompanyWorkingSchedule.Company_CompanyID);

            var valueType = company.IsOfficialValueInUSD
                ? VersionValuesType.FinalOfficial
                : VersionValuesType.Final;

            // The approval, baseline and timeline work is skipped when the CTC is already
            // approved. The task status update below still runs, so approving twice only moves the
            // task.
            if (ctc.CalculationStatus != CalcStep.Approved)
            {
                //check that all companies in same week have been approved
                if (WeekLogic.InSameWeek(db, ctc, out string message, tp, true))
                {
                    return 1;
                }

                //clear the previous messages
                TimelineLogic.ClearCTCMessages(db, new List<int>() { ctc.FilingCompanyWorkingSchedule.CompanyID }, calcHeaderID);
                await CalculatedCorporateTaxLogic.Approve(db, lockInfo, ctc);

                //save all to baseline when they have all been approved
                if (WeekLogic.AllInWeekCTC(db, ctc, CalcStep.Approved, tp))
                {
                    //save each CTC to official baseline
                    var allctcs = await db.CalculatedCorporateTaxes.IncludeFilter(new EagerLoader() { Type = typeof(WorkingSchedule) }).AsQueryable()
                        .Where(a => a.TaxPeriods.FirstOrDefault().Week == ctc.TaxPeriods.FirstOrDefault().Week)
                        .ToListAsync();

                    foreach (var ctc2 in allctcs)
                    {
                        if (ctc2.CalculationStatus != CalcStep.Approved)
                        {
                            ctc2.CalculationStatus = CalcStep.Approved;
                            await CalculatedCorporateTaxLogic.Update(db, ctc2, lockInfo, lockObject: true);
                        }

                        //Create 2 year calc records
                        if (ctc2.TaxPeriods.FirstOrDefault().IsNonTypicalTaxPeriod)
                        {
                            var tpx2 = ctc2.TaxPeriods.FirstOrDefault();
                            var monthEndTaxPeriods = await db.TaxPeriods.AsQueryable()
                                .Where(tpx => tpx.Assessment == tpx2.Assessment && tpx.IsMonthEnd == true && tpx.YearOfAssessment == tpx2.YearOfAssessment && tpx.IsActive == true).ToListAsync();

                            foreach (var monthEndTaxPeriod in monthEndTaxPeriods)
                            {
                                //Each month end TP has an official 2 year calc baseline record

                                //See if there is an old month end calc record that can be re-activated
                                var monthEndCalcRecord = await db.CalculationHeaders2YearsCalc.FirstOrDefaultAsync(afs => afs.ForTaxPeriodID == monthEndTaxPeriod.PrimaryKey() &&
                                                                                                                          afs.CalculationType == CalculationType.CorporateTaxTaxComputation && afs.CalculationWF == CalcWF.Official);
                                if (monthEndCalcRecord == null)
                                {
                                    //none existing, create new
                                    var monthEndCalcItem = DescribedEntityLogic.CreateTypeInstance<CalculationHeader2YearCalc>();
                                    monthEndCalcItem.ForTaxPeriodID = monthEndTaxPeriod.TaxPeriodID;
                                    monthEndCalcItem.Name = CalculationHeaderLogic.CalculationTypeText(CalculationType.CorporateTaxTaxComputation);
                                    monthEndCalcItem.CalculationType = CalculationType.CorporateTaxTaxComputation;
                                    monthEndCalcItem.CalculationWF = CalcWF.Official;
                                    monthEndCalcItem.CopiedFromID = null;
                                    monthEndCalcItem.CreatedByUserID = "-1"; //set by system
                                    monthEndCalcItem.DateCreated = DateTime.Now;

                                    // One version is created per VersionType value. It defaults to
                                    // a new Final version and is replaced by the active version of
                                    // the copied-from tax period when that period has a
                                    // calculation header.
                                    foreach (var versionItem in Enum.GetValues(typeof(VersionType)))
                                    {
                                        var baseVersion = new TaxPeriodVersion
                                        {
                                            TaxPeriodID = monthEndTaxPeriod.PrimaryKey(), 
                                            VersionValuesType = VersionValuesType.Final, 
                                            VersionType = (VersionType)versionItem,
                                            CreatedByUserID = lockInfo.UserId
                                        };

                                        // This lookup throws if the custom tax period, or the
                                        // period it was copied from, is not found.
                                        var monthEndTaxPeriodObj = await TaxPeriodLogic.Get(db, (await CustomTaxPeriodLogic.Get(db, monthEndTaxPeriod.PrimaryKey())).CopyFromID);

                                        if (monthEndTaxPeriodObj.CalculationHeaderID != null)
                                        {
                                            var activeVersion = await db.TaxPeriodVersionsActive.FirstOrDefaultAsync(tvm => tvm.TaxPeriodID == monthEndTaxPeriodObj.TaxPeriodID && tvm.TaxPeriodVersion.VersionType == (VersionType)versionItem);
                                            if (activeVersion != null)
                                                baseVersion = activeVersion.TaxPeriodVersion;
                                        }

                                        monthEndCalcItem.InitTaxPeriodVersions(baseVersion);
                                    }

                                    await CalculationHeader2YearsCalcLogic.Create(db, lockInfo, monthEndCalcItem);
                                }
                                else
                                {
                                    //one already exists, re-activate it
                                    monthEndCalcRecord.IsActive = true;
                                    await CalculationHeader2YearsCalcLogic.ReactivateOldCalculation(db, lockInfo, monthEndCalcRecord);
                                }
                            }
                        }

                        // The FinalOfficial baseline is always written. A Final baseline is also
                        // written when that CTC's company reports official values in USD.
                        await CorporateTaxComputationLogic.CreateBaseline(db, lockInfo, ctc2.FilingCompanyWorkingSchedule, VersionValuesType.FinalOfficial, calcHeaderID);
                        // This reads the flag of ctc2's own filing company.
                        if (ctc2.FilingCompanyWorkingSchedule.Company.IsOfficialValueInUSD)
                        {
                            await CorporateTaxComputationLogic.CreateBaseline(db, lockInfo, ctc2.FilingCompanyWorkingSchedule, VersionValuesType.Final, calcHeaderID);
                        }

                        // Every active CTC task for the week is completed. Because this sits
                        // inside the per-CTC loop, the same tasks are reloaded and re-closed for
                        // each CTC.
                        var taskHeaders = await db.TaskHeaders.IncludeFilter(new EagerLoader { Type = typeof(WFStep) })
                            .Where(a => a.TaxPeriods.FirstOrDefault().Week == tp.Week && a.CalculationHeader.CalculationType == CalculationType.CorporateTaxTaxComputation && a.IsActive == true).ToListAsync();

                        foreach (var th in taskHeaders)
                        {
                            th.TaskStatus = TaskStatus.Completed;
                            th.ClosedAt = DateTime.Now;
                            th.ClosedByUserID = lockInfo.UserId;
                        }

                        //Create Tax packs
                        if (ctc2.FilingCompanyWorkingSchedule.Company.JurisdictionID == rules.JurisdictionDatabase)
                        {
                            var ctc2Ws = ctc2.FilingCompanyWorkingSchedule;
                            var taxPack = await db.TaxPacks.AsQueryable().Where(pack => pack.CompanyID == ctc2Ws.CompanyID
                                            && pack.YearOfAssessment == ctc2Ws.YearOfAssessment
                                                    && pack.TaxType == TaxType.CorporateTax).FirstOrDefaultAsync();

                            if (taxPack == null)
                                taxPack = new TaxPack();

                            taxPack.CalculationHeaderID = ctc2.CalculationHeaderID;
                            taxPack.TaxType = TaxType.CorporateTax;
                            taxPack.YearOfAssessment = ctc2Ws.YearOfAssessment;
                            taxPack.CompanyID = ctc2Ws.CompanyID;

                            // A key of 0 means the pack was newly constructed above and not
                            // loaded, so it is created. An existing pack only gets a FinalOfficial
                            // active version if it has none.
                            if (taxPack.PrimaryKey() == 0)
                            {
                                await TaxPackLogic.Create(db, lockInfo, taxPack, VersionValuesType.FinalOfficial);
                            }
                            else
                            {
                                if (taxPack.ActiveVersion == null)
                                {
                                    var newActive = new ActiveTaxPackVersion();
                                    newActive.TaxPackID = taxPack.TaxPackID;
                                    newActive.VersionValuesType = VersionValuesType.FinalOfficial;
                                    // This assumes an existing pack always has a DefaultVersion. A
                                    // null value throws here.
                                    newActive.TaxPackVersionID = taxPack.DefaultVersion.TaxPackVersionID;
                                    taxPack.ActiveTaxPackVersions.Add(newActive);
                                    await TaxPackLogic.Update(db, taxPack);
                                }
                            }
                        }
                    }
                }

                //message
                await TimelineLogic.AddInternal(db,
                    lockInfo,
                    $"CTC Approved for {ctc.WorkingSchedule[0].Company.Name}. (WO{ctc.WorkingSchedule[0].YearOfAssessment.UnitTaxYear()}/{CalculationHeaderLogic.CalculationTypeAbbr(CalculationType.CorporateTaxTaxComputation)}/{task.Name.Split('/')[0]})",
                    ctc.TaxPeriods.FirstOrDefault().IsNonTypicalTaxPeriod ? WorkflowLogic.GetMonthEndYearOfAssessment(db, task.CorporateTaxComputation, ctc.WorkingSchedule[0].CompanyID) + " (2 year calc)" : ctc.WorkingSchedule[0].YearOfAssessment.ToString(),
                    year.FIN(),
                    calcHeaderID,
                    ctc.TaxPeriods.FirstOrDefault().IsNonTypicalTaxPeriod,
                    eventType: "CTCApproved");
            }

            if (task.TaskTypeRef == RenveFen.Data.DTO.WFStatus.TaskApproval)
            {
                var previousType = task.TaskTypeRef.ToString();
                task.TaskTypeRef = RenveFen.Data.DTO.WFStatus.TaskApproved;
                await TaskHeaderLogic.Update(db, task, lockInfo,
                    updateComputation: false);
            }

            //prepare message
            msg.TaskHeaderID = task.PrimaryKey();
            msg.Timestamp = DateTime.Now;
            msg.UserID = lockInfo.UserId;
            //remove disabled task type
            var currentWeekTaskHeaders = await db.TaskHeaders.AsQueryable().Where(wk => wk.TaxPeriods.Any(atp => atp.Week == ctc.TaxPeriods.FirstOrDefault().Week) && wk.IsActive == true).ToListAsync();
            foreach (var taskHeader in currentWeekTaskHeaders)
            {
                if (taskHeader.TaskStatus == TaskStatus.Active)
                {
                    taskHeader.TaskStatus = TaskStatus.Cancelled;
                }
            }
            await db.SaveChangesAsync();

            return 0;
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.ReviewedAndReject.cs
        /// <summary>
        /// A non-typical template task also rolls back its 2-year TC adjustments before the task is
        /// marked rejected.
        /// </summary>
        public static async Task Reject(IRenveFenDbContext db, int calcHeaderID, Guid taskHeaderID, TaskMessage msg,
            List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            var task = await TaskHeaderLogic.Get(db, taskHeaderID);

            if (task.IsNonTypicalTemplateTask())
            {
                await NonTypicalTaxPeriodLogic.Reject2yearTCAdjustments(db, task.CalculationHeaderID);
            }

            {
                var previousType = task.TaskTypeRef;
                task.TaskTypeRef = RenveFen.Data.DTO.WFStatus.TaskRejected;
                await TaskHeaderLogic.Update(db, task, lockInfo, updateComputation: false);
            }

            //prepare message
            msg.TaskHeaderID = task.PrimaryKey();
            msg.Timestamp = DateTime.Now;
            msg.UserID = lockInfo.UserId;

            await db.SaveChangesAsync();
        }
#endif

        #endregion

        /// <summary>
        /// Builds the loss-limitation input for one CTC. By default the exemption percentage is -1,
        /// which marks it as not applicable, and the small business limit is 0. Only South African
        /// jurisdiction companies that are not a company division, or that are designated entities,
        /// get 80 and 1,000,000.
        /// </summary>
        public static AssessableLossLimitationCalculator.AssessableLossLimitationCompanyData GetAssessableLossLimitationDataForCtc(IRenveFenDbContext db, int calcHeaderId,
        Company thisCompany, TaxPeriod thisTaxPeriod)
        {
            var isSouthAfricanCompany = AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);
            var isADesignatedEntity = CompanyLogic.IsADesignatedEntity(db, thisCompany.CompanyID);

            const decimal exemptionCalcPercentage = -1.0m; // not applicable - as company is a division or OS
            var applicableTaxExemptionCalcPercentage = exemptionCalcPercentage;

            decimal applicableSmallBusinessLimit = 0;
            // A designated entity gets the South African values even when it is a company division
            // for this tax period.
            if (isSouthAfricanCompany && (!thisCompany.IsCompanyDivision(thisTaxPeriod) || isADesignatedEntity)) // seting cant be changed if company a subcompany or oversea
            {
                applicableTaxExemptionCalcPercentage = 80;
                applicableSmallBusinessLimit = 1000000;
            }

            var calc = AssessableLossLimitationCalculator.CalculateCtc(db, calcHeaderId, applicableTaxExemptionCalcPercentage, applicableSmallBusinessLimit);

            return calc;

        }

        #region Assessable Loss Limitation tab

#if NOT_YET_COMPILING // written for another program: AssessableLossLimitationCalculator.GetAssessableLossLimitationBreakdown(db, taxPeriodId, lockInfo) exists nowhere; the other copy is CTCLogic.DeleteItems.cs (listed out)
        public static async Task<Workbook> GetAssessableLossLimitationBreakdown(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            return await AssessableLossLimitationCalculator.GetAssessableLossLimitationBreakdown(db, taxPeriodId, lockInfo);
        }
#endif

        #endregion

        #region Non-Specific Income Categories tab

#if OTHER_VERSION // the copy chosen is CTC.Logic.cs (listed out: IDConstants.CalcItem_RTC_Cost_Of_Royalty exists nowhere)
        /// <summary>
        /// Reuses the group already tied to this income category. Otherwise it creates a
        /// user-removable CTCGroupOne group whose title carries the rate, for example "Mining
        /// (28%)". The new item goes after the group's last item, using only the supplied item
        /// list.
        /// </summary>
        public static async Task AddIncomeCategory(IRenveFenDbContext db, int calcHeaderID, int companyIncomeCategoryID,
            decimal taxRate, List<CalculationGroup> ctcCalcGroups, List<CalculationItem> ctcCalcItems, LockInfo lockInfo)
        {
            var cic = await CompanyIncomeCategoryLogic.Get(db, companyIncomeCategoryID);
            // SingleOrDefault throws if two supplied groups share the category.
            var group = ctcCalcGroups.SingleOrDefault(a => a.CompanyIncomeCategoryID == cic.PrimaryKey());

            if (group == null)
            {
                group = new CalculationGroup(true)
                {
                    CompanyIncomeCategoryID = cic.CompanyIncomeCategoryID,
                    CalculationHeaderID = calcHeaderID,
                    ParentType = 3, // set as key to CTC - required to keep the structural integrity of the new CTC calculation database desgin
                    ParentID = 1, // set as key to the CTC id in that case 1 (requirement)
                    SortOrderID = 1, // not used anymore - using Parentytpe=3 key instead
                    StringID = StringID.CTCNonSpecificIncomeCategories.Value,
                    GroupTitle = cic.Name + " (" + taxRate.ToString() + "%" + ")",
                    CalcGroupType = CalcType.CTCGroupOne, // required to separate from the systemgenerated CTC groups - all CTCGroupOne items can be removed by the user whereas the system generated cannot be changed by the user...
                    DisplaySelection = "CTCGroupOneItems"
                };
                await CalculationGroupLogic.Create(db, lockInfo, group);
            }

            var industriesInGroup = ctcCalcItems.Where(a => a.CalculationGroupID == group.PrimaryKey());
            var last = industriesInGroup.OrderByDescending(a => a.SortOrderID).FirstOrDefault();
            int rowNbr = last != null ? last.SortOrderID + 1 : 0;

            await CalculationItemLogic.Create(db, lockInfo, calcHeaderID, group.PrimaryKey(), cic.Name, 0, taxRate,
                IncomeStatementDestination.IncomeStatement, category: null, sortOrderID: rowNbr);
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.DeleteIncomeCategory.cs; this one is written for another program (CompanyIncomeCategoryLogic, CalculationGroup.CompanyIncomeCategoryID, CalculationGroupLogic exist nowhere)
        /// <summary>
        /// Removes the whole group for the category. A category with no group does nothing.
        /// </summary>
        public static async Task DeleteIncomeCategory(IRenveFenDbContext db, int calcHeaderID, int companyIncomeCategoryID,
            List<CalculationGroup> ctcCalcGroups, List<CalculationItem> ctcCalcItems, LockInfo lockInfo)
        {
            var cic = await CompanyIncomeCategoryLogic.Get(db, companyIncomeCategoryID);
            var group = ctcCalcGroups.SingleOrDefault(a => a.CompanyIncomeCategoryID == cic.PrimaryKey());

            if (group != null)
            {
                await CalculationGroupLogic.Delete(db, lockInfo, group);
            }
        }
#endif

#if NOT_YET_COMPILING // written for another program: EagerLoader, WorkingSchedule, IRenveFenDbContext.DivisionalComputations, IRenveFenDbContext.CompanyIncomeCategories, CompanyIncomeCategoryLogic, IRenveFenDbContext.CalculationGroups ... exist nowhere
        /// <summary>
        /// Includes the selected categories and deletes every calculation group of the header, then
        /// rebuilds the groups from all of the company's categories using the current rate.
        /// </summary>
        public static async Task SetIncomeCategories(IRenveFenDbContext db, int calcHeaderID, List<int> icList, LockInfo lockInfo)
        {
            var vc = await db.DivisionalComputations.AsQueryable().AsNoTracking().IncludeFilter(new EagerLoader { Type = typeof(WorkingSchedule) })
            .Where(a => a.CalculationHeaderID == calcHeaderID).FirstOrDefaultAsync();

            var cics = await db.CompanyIncomeCategories.AsQueryable().AsNoTracking().IncludeFilter(new EagerLoader { Type = typeof(TaxPeriod) })
                .Include(cic => cic.CalculationItems)
                .Include(cic => cic.Company)
                .Where(a => a.CompanyID == vc.FilingCompanyID)
                .ToListAsync();

            // Categories that are not in icList are not excluded here. They are only left
            // untouched.
            foreach (var cic in cics) //batch one
            {
                if (icList.Contains(cic.PrimaryKey()))
                {
                    await CompanyIncomeCategoryLogic.IncludeInCTC(db, lockInfo, cic);
                }
            }

            //existing groups - remove and add back
            var groups = await db.CalculationGroups.AsQueryable().AsNoTracking().Where(a => a.CalculationHeaderID == calcHeaderID).ToListAsync();
            var monthEndTaxPeriods = await db.TaxPeriods.AsQueryable()
                .Where(tp => tp.YearOfAssessment == vc.YearOfAssessment && tp.IsMonthEnd == true && tp.IsActive == true).ToListAsync();
            if (vc.TaxPeriods.FirstOrDefault().IsNonTypicalTaxPeriod)
            {
                var nonTypicalMonthEndCalcs2Year = await db.NonTypicalTaxPeriodsMonthEnd2Year
                    .Where(nt => nt.NonTypicalTaxPeriodID == nt.NonTypicalTaxPeriodID).ToListAsync();
                await db.SaveChangesAsync();
            }

            // Groups are deleted before the rebuild, so a failure in the rebuild leaves the
            // computation with no groups.
            foreach (var group in groups) //batch two
            {
                await CalculationGroupLogic.Delete(db, lockInfo, group);
            }

            // Reloaded after the deletions so that the integration calculation and the rebuild see
            // the current values.
            var newVc = await db.DivisionalComputations.AsQueryable().AsNoTracking().IncludeFilter(new EagerLoader { Type = typeof(WorkingSchedule) })
            .Where(a => a.CalculationHeaderID == calcHeaderID).FirstOrDefaultAsync();

            if(vc.AssessmentComputationIntegrationType)
                await AssessmentComputationIntegrationLogic.Calculate(db, calcHeaderID, newVc.InterestForeignLiabilities, newVc.InterestLocalLiabilities, newVc.InterestForeignAssets, newVc.InterestLocalAssets);

            var rate = await RateLogic.GetCurrentCompanyRate(db, vc.FilingCompanyID, vc.YearOfAssessment, vc.YearOfAssessment);

            var calcGroups = new List<CalculationGroup>();
            var calcItems = new List<CalculationItem>();
            await CalculationGroupLogic.CTCCalculationGroups(db, calcHeaderID, lockInfo, cics, calcGroups, calcItems, addItems: false, lockCTC: true, company: newVc.WorkingSchedule[0].Company, taxRate: rate.Value);

        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.SetCICRateAndFixedRebate.cs
        /// <summary>
        /// Sets the normal and gold mining rates on one category of this header and re-applies it
        /// to the CTC. An unknown cicID throws a null reference.
        /// </summary>
        public static async Task SetCICRate(IRenveFenDbContext db, int calcHeaderID, int cicID, decimal rate, decimal GoldminingRate, LockInfo lockInfo)
        {
            var cic = await db.CompanyIncomeCategories.AsQueryable().AsNoTracking().IncludeFilter(new EagerLoader { Type = typeof(TaxPeriod) })
                .Include(c => c.CalculationItems)
                .Include(c => c.Company)
                .Where(a => a.CalculationHeaderID == calcHeaderID && a.PrimaryKey() == cicID).FirstOrDefaultAsync();
            cic.CompanyRate = rate;
            cic.CompanyMiningRate = GoldminingRate;
            await CompanyIncomeCategoryLogic.IncludeInCTC(db, lockInfo, cic);
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.ChangeTaxRateAndCreateXml.cs
        /// <summary>
        /// Builds the gold-mining income category list. The two header rows are only added when
        /// there is gold mining data; otherwise the list is empty. Both headers use record ID -3.
        /// Category rows use -1 and income statement item rows use -2.
        /// </summary>
        public static async Task<XmlList> CreateCompanyIncomeCategoryListXML(IRenveFenDbContext db, int companyID, int calcHeaderID)
        {
            var ws = await db.WorkingSchedules.AsQueryable().AsNoTracking().Where(w => w.CalculationHeaderID == calcHeaderID).FirstOrDefaultAsync();
            var jurisdictionDeterminesIC = ws.CompanyIsInZAJurisdiction ? true : false; // determine if the jurisdiction is ZA

            var data = new List<XmlListRow>();

            var re = await db.CalculatedCorporateTaxes.AsQueryable()
                .Where(a => a.VersionValuesType == VersionValuesType.Final)
                .Where(a => a.WorkingSchedule.Any(b => b.CalculationHeaderID != calcHeaderID))
                .Where(a => a.TaxPeriods.FirstOrDefault().YearOfAssessment == ws.YearOfAssessment)
                .Where(a => a.IncomeTaxEquivalent != null)
                .Where(a => a.WorkingSchedule.FirstOrDefault().Company.JurisdictionID == ws.Company.JurisdictionID)
                .Where(a => a.CalculationStatus == CalcStep.Approved)
                .ToListAsync();

            // With no approved Final CTC matched, the header ID is the default and no rate is found.
            var firstApprovedHeaderID = re.Select(r => r.CalculationHeaderID).FirstOrDefault();
            var highestRate = await db.CalculatedCorporateTaxRates.AsQueryable()
                .Where(a => a.CalculationHeaderID == firstApprovedHeaderID).OrderByDescending(r => r.LocalRate)
                .FirstOrDefaultAsync();

            var goldMiningCics = await db.CompanyIncomeCategories.AsQueryable().AsNoTracking()
            .Where(w => w.CalculationHeaderID == calcHeaderID)
            .Include(w => w.CalculationItems)
            .Where(w => w.CalculationItems.Any(wc => wc.IncomeStatementDestination == IncomeStatementDestination.GoldMiningIncomeStatement))
            .ToListAsync();

            var miningRows = new List<XmlListRowColumn>();
            foreach (var gmcItem in goldMiningCics)
            {
                miningRows.Add(new XmlListRowColumn(CompanyIncomeCategoryUtils.HandleGoldminingDescriptionByCompanyIncomeCategory(gmcItem.Name), gmcItem.PrimaryKey().ToString(), true, gmcItem.GetHard(), "-1"));
            }

            var goldMiningIsItems = await db.CalculationItems.AsQueryable()
            .Where(w => w.CalculationGroup.CalculationHeaderID == calcHeaderID)
            .Where(w => w.IncomeStatementDestination == IncomeStatementDestination.GoldMiningIncomeStatement)
            .Where(w => w.CalculationGroup.ParentType == 3)
            .ToListAsync();

            var goldMiningIsRows = new List<XmlListRowColumn>();
            foreach (var gmcItem in goldMiningIsItems)
            {
                goldMiningIsRows.Add(new XmlListRowColumn(gmcItem.Description, gmcItem.PrimaryKey().ToString(), true, gmcItem.GetHard(), "-2"));
            }

            var recordID = -3;

            if (goldMiningIsRows.Any() || miningRows.Any())
            {
                var exemptFromOrdinaryIncomeRows = new List<XmlListRowColumn>();
                exemptFromOrdinaryIncomeRows.Add(new XmlListRowColumn(CompanyIncomeCategoryUtils.GoldminingOrdinaryIncomeDescription, CompanyIncomeCategoryUtils.GoldminingGroundingGroupRecordID.ToString(), true, true, recordID.ToString()));

                foreach (var goldrow in goldMiningIsRows)
                {
                    exemptFromOrdinaryIncomeRows.Add(goldrow);
                }

                data.Add(new XmlListRow("", exemptFromOrdinaryIncomeRows));
            }


            // Income statement items go under the ordinary income header, and categories go under
            // the normal tax header.
            if (goldMiningIsRows.Any() || miningRows.Any())
            {
                var exemptFromNormalTaxRows = new List<XmlListRowColumn>();
                exemptFromNormalTaxRows.Add(new XmlListRowColumn(CompanyIncomeCategoryUtils.GoldminingOrdinaryIncomeInNormalTaxCompanyDescription, CompanyIncomeCategoryUtils.GoldminingGroundingGroupRecordIDNormalTax.ToString(), true, true, recordID.ToString()));

                foreach (var goldrow in miningRows)
                {
                    exemptFromNormalTaxRows.Add(goldrow);
                }

                data.Add(new XmlListRow("", exemptFromNormalTaxRows));
            }

            var xmlList = new XmlList("CTC Income Categories", data, "Description", "Description");
            return xmlList;
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.CTXmlAndEditableState.cs
        public static async Task<string> GetCompanyIncomeCategoryListXML(IRenveFenDbContext db, int companyID,
            int calcHeaderID)
        {

            var reList = await CreateCompanyIncomeCategoryListXML(db, companyID, calcHeaderID);

            var xml = reList.ExportToGalvonStyleSheet();

            return new RenveFen.Utilities.Utilities().SerializeToXmlString(xml);
        }
#endif

        /// <summary>
        /// Builds an abbreviation from the first letter of each space-separated word, upper-cased.
        /// "And" is first replaced with "&amp;&amp;", so a word starting with "And" contributes
        /// '&amp;'. Example: "Sales And Other Income" becomes "S&amp;OI".
        /// </summary>
        private static string ShortIncomeStatementText(string description)
        {
            // Empty or all-space input gives an empty string. A null description throws.
            return new string(description.Replace("And", "&&")
                .Split(' ')
                .Select(x => x.Trim())
                .Where(x => x.Length > 0)
                .Select(x => x[0])
                .ToArray())
                .ToUpper();
        }

        #endregion
    }
}
