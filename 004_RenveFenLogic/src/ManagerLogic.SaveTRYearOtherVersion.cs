/*
 * Saves a tax return year for a company and, when the year is new, seeds it from the closest
 * approved accrual calculation. Validation against the company's other years runs first. The
 * screen lock is then taken before any write. For a new year the code copies CTC groups and items,
 * the RTC header with its groups and items, and DTC groups, items and mappings. It then copies the
 * workbook and its attachments, reports and worksheet mappings, using dictionaries from source IDs
 * to new IDs so later rows can point at the copies. New and existing years are both saved and
 * recalculated, and any exception from that phase is held until a once-off lock is released, then
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Global;
using RenveFen.Utilities.Exceptions;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        public static async Task SaveTRYear(IRenveFenDbContext db, int companyID, TRYear trYear, LockInfo lockInfo)
        {
            // The calculation is looked up by the year's EndDate. A null result is the only case
            // rejected here; any calculation returned is used as the source for every copy below.
            var calculation = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, companyID, trYear.EndDate);
            if (calculation == null)
            {
                throw new ValidationException("There must be an approved calculation which ends on the same day as this tax return year.");
            }

            // Every other year of the company is checked, while the stored row whose TRYearID
            // equals the incoming ID is skipped. This lets an edit keep its own description and
            // dates without clashing with itself.
            foreach (var tryear in DatabaseSelector.SelectTRYearsByCompany(db, companyID))
            {
                if (tryear.TRYearID != trYear.ID)
                {
                    // The description check uses string equality, so it is exact and
                    // case-sensitive. Two years differing only in letter case pass.
                    if (tryear.Description == trYear.Description)
                    {
                        throw new ValidationException("A company cannot have two tax return years with the same description.");
                    }
                    // A clash is found when the two years share any date. A new year must also
                    // not start before an existing year ends, so it cannot precede one.
                    if (trYear.StartDate <= tryear.EndDate && (trYear.ID == 0 || trYear.EndDate >= tryear.StartDate))
                    {
                        // Example with an existing year from 2020-01-01 to 2020-12-31. A new year
                        // (ID 0) starting 2020-06-01 is rejected, because 2020-06-01 <=
                        // 2020-12-31. A new year starting 2021-01-01 passes. An edited year (ID
                        // not 0) from 2022-01-01 to 2022-12-31 also passes, since 2022-01-01 is
                        // after 2020-12-31.
                        throw new ValidationException("The tax return year cannot overlap or precede existing tax return years.");
                    }
                }
            }

            // Single throws unless exactly one tax period matches the calculation's TaxPeriodId.
            // That exception and the validation errors above are raised before the lock is taken.
            var relevantAccrualTaxPeriod = db.TaxPeriod.Single(x => x.TaxPeriodID == calculation.TaxPeriodId);

            // Every write happens after the lock is obtained. If GetLockOrFail throws, it does so
            // outside the try block, so the once-off release at the end is not reached.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Exceptions from the write phase are parked here rather than thrown at once. This
            // ensures the lock cleanup below runs before the caller sees the error.
            Exception unhandledException = null;
            try
            {
                var newState = DatabaseSelector.SelectCalculationStateByName(db, "New");
                var newCalc = false;

                var trYearEntity = DatabaseSelector.TrackTRYear(db, trYear.ID);
                // A CreatedByUserID of 0 on the tracked entity is taken to mean no stored year
                // matched trYear.ID. In that case a fresh entity replaces it and newCalc is set,
                // which turns on the whole copy block below. An existing year only has its fields
                // updated and is then recalculated.
                if (trYearEntity.CreatedByUserID == 0)
                {
                    newCalc = true;
                    trYearEntity = db.TRYear.Create();
                }

                LogLogic.LogChange(db.TransactionID, trYearEntity.TRYearID, lockInfo.UserID, trYearEntity, prop =>
                {
                    // A year with ID 0 is marked with LogLogic.LogCreated. Otherwise the entity's
                    // current SourceEntityType is written back unchanged.
                    prop.SourceEntityType = trYear.ID == 0 ? LogLogic.LogCreated : trYearEntity.SourceEntityType;
                    prop.CompanyID = companyID;
                    // TaxPeriodId comes from the approved calculation's tax period, not from the
                    // incoming trYear. The remaining fields are taken from trYear.
                    prop.TaxPeriodId = relevantAccrualTaxPeriod.TaxPeriodID;
                    prop.ApprovalDate = trYear.ApprovalDate;
                    prop.Description = trYear.Description;
                    prop.DivisionID = trYear.DivisionID;
                    prop.StartDate = trYear.StartDate;
                    prop.EndDate = trYear.EndDate;
                    prop.UserID = 0;
                    prop.SourceID = 1;
                });

                // newTRRTC is assigned only when the source calculation has an RTC header. It
                // stays null for existing years and when no header is found.
                TRRTCHeader newTRRTC = null;

                if (newCalc)
                {
                    // calcGroupMapping maps each source CalculationGroupID to its copy's ID. It
                    // later also receives the DTC groups, so CTC and DTC items both resolve their
                    // groups through this one dictionary.
                    var calcGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calculation.Id);
                    var calcGroupMapping = new Dictionary<int, int>();

                    foreach (var calcGroup in calcGroups)
                    {
                        var newCalcGroup = db.CalculationGroup.Create();
                        newCalcGroup.Sequence = calcGroup.Sequence;
                        newCalcGroup.GroupCode = calcGroup.GroupCode;
                        newCalcGroup.Hidden = calcGroup.Hidden;
                        newCalcGroup.DisplayText = calcGroup.DisplayText;
                        newCalcGroup.AllowChildren = calcGroup.AllowChildren;
                        newCalcGroup.AllowEdit = calcGroup.AllowEdit;
                        newCalcGroup.AllowSpecialIncome = calcGroup.AllowSpecialIncome;
                        newCalcGroup.AllowDTCMap = calcGroup.AllowDTCMap;
                        newCalcGroup.LinkedItems = calcGroup.LinkedItems;
                        newCalcGroup.NegativeNumbers = calcGroup.NegativeNumbers;
                        newCalcGroup.EnforceSign = calcGroup.EnforceSign;

                        newCalcGroup.CalculationTemplateID = calcGroup.CalculationTemplateID;
                        // Copies are never template rows, whatever the source group was.
                        newCalcGroup.ForTemplate = false;

                        newCalcGroup.CreatedByUserID = lockInfo.UserID;
                        // DateCreated and DateModified share a single DateTime.Now reading, so the
                        // two timestamps are equal on the new row.
                        newCalcGroup.DateCreated = DateTime.Now;
                        newCalcGroup.ModifiedByUserID = lockInfo.UserID;
                        newCalcGroup.DateModified = newCalcGroup.DateCreated;

                        db.CalculationGroup.Add(newCalcGroup);
                        // Saving each group before reading its ID lets the mapping hold the key
                        // the database assigned. An unsaved entity would not yet carry that key.
                        await db.SaveChangesAsync();
                        calcGroupMapping[calcGroup.CalculationGroupID] = newCalcGroup.CalculationGroupID;

                        newCalcGroup = null;
                    }

                    var calcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calculation.Id);
                    var calcItemMapping = new Dictionary<long, long>();
                    // calcItemsNew collects the copied item entities. The pass after the DTC item
                    // copy uses this list to rewrite their LinkedCalculationItemID values.
                    var calcItemsNew = new List<CalculationItem>();

                    foreach (var calcItem in calcItems)
                    {
                        var newCalcitem = db.CalculationItem.Create();
                        // The dictionary indexer requires the item's group to be among the groups
                        // copied above. A group ID missing from calcGroupMapping raises
                        // KeyNotFoundException and ends the copy through the catch block.
                        newCalcitem.CalculationGroupID = calcGroupMapping[Convert.ToInt32(calcItem.CalculationGroupID)];
                        newCalcitem.DisplayText = calcItem.DisplayText;
                        // LinkedCalculationItemID is first copied as the source item's ID. The
                        // later pass over calcItemsNew translates it through calcItemMapping.
                        newCalcitem.LinkedCalculationItemID = calcItem.LinkedCalculationItemID;
                        newCalcitem.Sequence = calcItem.Sequence;
                        newCalcitem.ForTemplate = false;

                        newCalcitem.CreatedByUserID = lockInfo.UserID;
                        newCalcitem.ModifiedByUserID = lockInfo.UserID;
                        newCalcitem.DateModified = DateTime.Now;
                        newCalcitem.AllowEdit = calcItem.AllowEdit;

                        db.CalculationItem.Add(newCalcitem);
                        await db.SaveChangesAsync();
                        calcItemsNew.Add(newCalcitem);
                        // Example: if source item 40 is saved as new item 912, calcItemMapping[40]
                        // becomes 912. Any copied item linked to 40 is later rewritten to link to
                        // 912.
                        calcItemMapping[calcItem.CalculationItemID] = newCalcitem.CalculationItemID;

                        newCalcitem = null;
                    }

                    await db.SaveChangesAsync();

                    //Adding the trCalcItems corresponding to ctcItems that are new
                    var ctcItems = DatabaseSelector.SelectCTCItems(db, calculation.Id);
                    // Each TRCTCItem belongs to the new year. Its group and optional item are
                    // translated through the CTC mappings, and a null CalculationItemID stays
                    // null.
                    var trCTMappings = new Dictionary<long, long>(); //mapping from ctcitems to trctcitems
                    foreach (var ctcItem in ctcItems)
                    {
                        //need to add TRCTCItem along with CalculationValue to TRCTCItem and NewCalculationValue to ctcTRCTCItem
                        var newCtcItem = db.TRCTCItem.Create();
                        newCtcItem.TRYearID = trYearEntity.TRYearID;
                        newCtcItem.CalculationGroupID = calcGroupMapping[ctcItem.CalculationGroupID];
                        newCtcItem.CalculationItemID = ctcItem.CalculationItemID == null ? (long?)null : calcItemMapping[ctcItem.CalculationItemID.Value];
                        newCtcItem.CompanyIncomeCategoryID = ctcItem.CompanyIncomeCategoryID;
                        newCtcItem.NewCalculationValue = ctcItem.CalculationValue;
                        // The current and new values, in both currencies, start equal to the
                        // source item's values.
                        newCtcItem.CalculationValue = newCtcItem.NewCalculationValue;
                        newCtcItem.NewFCCalculationValue = ctcItem.FCCalculationValue;
                        newCtcItem.FCCalculationValue = newCtcItem.NewFCCalculationValue;


                        newCtcItem.CreatedByUserID = lockInfo.UserID;
                        newCtcItem.DateCreated = DateTime.Now;
                        newCtcItem.ModifiedByUserID = lockInfo.UserID;
                        newCtcItem.DateModified = newCtcItem.DateCreated;

                        db.TRCTCItem.Add(newCtcItem);
                        await db.SaveChangesAsync();
                        trCTMappings[ctcItem.CTCItemID] = newCtcItem.TRCTCItemID;

                        newCtcItem = null;
                    }

                    // The CFC step runs after the CTC rows exist and before the RTC copy. It is
                    // given the source calculation ID and the new year's ID.
                    await CfcOperations.CreateCfcCalculationsForTaxReturnYearIfNeeded(db, calculation.Id, trYearEntity.TRYearID, lockInfo);

                    //Add RTCCalcGDroup/CalcItem ==> TRRTCGroup/TRRTCItem
                    var rtcCalcGroupMapping = new Dictionary<int, int>();
                    var rtcCalcItemMapping = new Dictionary<long, long>();
                    var rtcCalcItemsNew = new List<CalculationItem>();
                    var trRTCMappings = new Dictionary<long, long>();
                    var rtc = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, calculation.Id);
                    // A non-zero CreatedByUserID is taken to mean an RTC header exists for the
                    // calculation. Without one, no RTC groups, items, header or TRRTC items are
                    // created.
                    if (rtc.CreatedByUserID != 0)
                    {
                        // RTC groups get their own mapping, rtcCalcGroupMapping, kept apart from
                        // the CTC/DTC calcGroupMapping.
                        var rtcCalcGroups = FetchHelper.SelectCalculationGroupsRTCByHeader(db, rtc.RTCHeaderID);
                        foreach (var calcGroup in rtcCalcGroups)
                        {
                            var newCalcGroup = db.CalculationGroup.Create();
                            // The group is saved before the mapping below, so the mapping records
                            // the ID the database assigns.
                            LogLogic.LogChange(db.TransactionID, newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, prop =>
                            {
                                prop.Sequence = calcGroup.Sequence;
                                prop.GroupCode = calcGroup.GroupCode;
                                prop.Hidden = calcGroup.Hidden;
                                prop.ForTemplate = false;
                                prop.DisplayText = calcGroup.DisplayText;
                                prop.AllowChildren = calcGroup.AllowChildren;
                                prop.AllowEdit = calcGroup.AllowEdit;
                                prop.AllowSpecialIncome = calcGroup.AllowSpecialIncome;
                                prop.AllowDTCMap = calcGroup.AllowDTCMap;
                                prop.LinkedItems = calcGroup.LinkedItems;
                                prop.NegativeNumbers = calcGroup.NegativeNumbers;
                                prop.EnforceSign = calcGroup.EnforceSign;
                                prop.CalculationTemplateID = calcGroup.CalculationTemplateID;

                            });
                            await db.SaveChangesAsync();
                            rtcCalcGroupMapping[calcGroup.CalculationGroupID] = newCalcGroup.CalculationGroupID;
                        }

                        var rtcCalcItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, rtc.RTCHeaderID);
                        foreach (var calcItem in rtcCalcItems)
                        {
                            var newCalcItem = db.CalculationItem.Create();
                            LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, prop =>
                            {
                                // The RTC items look up their group in rtcCalcGroupMapping, which
                                // the RTC groups were written to.
                                prop.CalculationGroupID = rtcCalcGroupMapping[Convert.ToInt32(calcItem.CalculationGroupID)];
                                prop.DisplayText = calcItem.DisplayText;
                                prop.LinkedCalculationItemID = calcItem.LinkedCalculationItemID;
                                prop.Sequence = calcItem.Sequence;
                                prop.ForTemplate = false;
                                prop.AllowEdit = calcItem.AllowEdit;


                            });
                            await db.SaveChangesAsync();
                            rtcCalcItemsNew.Add(newCalcItem);
                            // rtcCalcItemMapping maps source RTC item IDs to their copies. TRRTC
                            // items below use it to translate their optional CalculationItemID.
                            rtcCalcItemMapping[calcItem.CalculationItemID] = newCalcItem.CalculationItemID;
                        }

                        await db.SaveChangesAsync();

                        // The TRRTC header takes its values, comment, Locked flag and
                        // LegacyRTCHeaderReadOnlyVersion from the source RTC header, and is tied
                        // to the new year.
                        newTRRTC = db.TRRTCHeader.Create();
                        LogLogic.LogChange(db.TransactionID, newTRRTC.TRRTCHeaderID, lockInfo.UserID, newTRRTC, prop =>
                        {
                            prop.SourceEntityType = newTRRTC.SourceEntityType;
                            prop.TRYearID = trYearEntity.TRYearID;
                            prop.CalculationValue = rtc.CalculationValue;
                            prop.FCCalculationValue = rtc.FCCalculationValue;
                            prop.CalculationComment = rtc.CalculationComment;
                            prop.Locked = rtc.Locked;
                            prop.LegacyRTCHeaderReadOnlyVersion = rtc.LegacyRTCHeaderReadOnlyVersion;
                        });

                        var trRTCItems = DatabaseSelector.SelectRTCItems(db, rtc.RTCHeaderID);
                        foreach (var rtcItem in trRTCItems)
                        {
                            var newTrRTCItem = db.TRRTCItem.Create();
                            LogLogic.LogChange(db.TransactionID, newTrRTCItem.TRRTCItemID, lockInfo.UserID, newTrRTCItem, prop =>
                            {
                                prop.TRRTCHeaderID = newTRRTC.TRRTCHeaderID;
                                // RTC items find their group only in rtcCalcGroupMapping, so each
                                // must belong to one of the RTC groups copied above. A null
                                // CalculationItemID is kept as null.
                                prop.CalculationGroupID = rtcCalcGroupMapping[rtcItem.CalculationGroupID];
                                prop.CalculationItemID = rtcItem.CalculationItemID == null ? (long?)null : rtcCalcItemMapping[rtcItem.CalculationItemID.Value];
                                prop.CompanyIncomeCategoryID = rtcItem.CompanyIncomeCategoryID;
                                prop.CalculationValue = rtcItem.CalculationValue;
                                prop.FCCalculationValue = rtcItem.FCCalculationValue;
                            });
                            trRTCMappings[rtcItem.RTCItemID] = newTrRTCItem.TRRTCItemID; // map from source RTCitem to target trRTCItem
                        }
                    }

                    var dtcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calculation.Id);

                    foreach (var calcGroup in dtcGroups)
                    {
                        // Groups with the code "DTC_E" are not copied, so they get no entry in
                        // calcGroupMapping. DTC items are resolved through that map below.
                        if (calcGroup.GroupCode != "DTC_E")
                        {
                            var newCalcGroup = db.CalculationGroup.Create();
                            LogLogic.LogChange(db.TransactionID, newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, prop =>
                            {
                                prop.GroupCode = calcGroup.GroupCode;
                                prop.AllowChildren = calcGroup.AllowChildren;
                                prop.AllowDTCMap = calcGroup.AllowDTCMap;
                                prop.AllowEdit = calcGroup.AllowEdit;
                                prop.DisplayText = calcGroup.DisplayText;
                                prop.Hidden = calcGroup.Hidden;
                                prop.Sequence = calcGroup.Sequence;
                            });
                            await db.SaveChangesAsync();
                            // DTC group copies go into the same calcGroupMapping as the CTC
                            // groups. Their source IDs are distinct rows, so a key is overwritten
                            // only if the same source group appears in both queries.
                            calcGroupMapping[calcGroup.CalculationGroupID] = newCalcGroup.CalculationGroupID;
                        }
                    }

                    var dtcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calculation.Id);
                    foreach (var calcItem in dtcItems)
                    {
                        var newCalcItem = db.CalculationItem.Create();
                        LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, prop =>
                        {
                            prop.CalculationGroupID = calcGroupMapping[Convert.ToInt32(calcItem.CalculationGroupID)];
                            prop.DisplayText = calcItem.DisplayText;
                            prop.LinkedCalculationItemID = calcItem.LinkedCalculationItemID;
                            prop.Sequence = calcItem.Sequence;
                            prop.ForTemplate = false;
                            prop.AllowEdit = calcItem.AllowEdit;
                        });
                        await db.SaveChangesAsync();
                        // DTC item copies join calcItemsNew and calcItemMapping. Links between CTC
                        // and DTC items can therefore be translated in a single pass.
                        calcItemsNew.Add(newCalcItem);
                        calcItemMapping[calcItem.CalculationItemID] = newCalcItem.CalculationItemID;
                    }
                    await db.SaveChangesAsync();

                    //Add DTCItems ==> TRDTCItems on new tax return year
                    var dtcItemsTP = await DatabaseSelector.SelectDTCItems(db, calculation.Id);
                    // trDTCMappings maps each source DTCItemID to its new TRDTCItemID. trDTCItems
                    // holds the new entities so the link pass can find them again.
                    var trDTCMappings = new Dictionary<long, long>();
                    var trDTCItems = new List<TRDTCItem>();
                    // TRDTCItems keep their source DTCItemID and take CalculationValue1 as their
                    // value. Each item is saved before the map from source to new is filled.
                    foreach (var dtItem in dtcItemsTP)
                    {
                        var newTrDtcItem = db.TRDTCItem.Create();
                        LogLogic.LogChange(db.TransactionID, newTrDtcItem.TRDTCItemID, lockInfo.UserID, newTrDtcItem, prop =>
                        {
                            prop.DTCItemID = dtItem.DTCItemID;
                            prop.CalculationValue = dtItem.CalculationValue1;
                        });
                        trDTCItems.Add(newTrDtcItem);
                        await db.SaveChangesAsync();
                        trDTCMappings[dtItem.DTCItemID] = newTrDtcItem.TRDTCItemID;
                    }

                    // A linked ID must be the source ID of an item copied in the CTC or DTC
                    // passes; otherwise the dictionary lookup throws. Items without a link are
                    // left untouched.
                    foreach (var calcItem in calcItemsNew)
                    {
                        // Items with a link have it translated from the source item's ID to the
                        // copied item's ID.
                        if (calcItem.LinkedCalculationItemID != null)
                        {
                            LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, prop =>
                            {
                                prop.LinkedCalculationItemID = calcItemMapping[calcItem.LinkedCalculationItemID.Value];
                            });
                        }
                    }
                    // This save writes all translated links at once, after every item has its
                    // final ID.
                    await db.SaveChangesAsync();


                    foreach (var dtItem in dtcItemsTP)
                    {
                        // Links between TRDTC items can only be set after all TRDTC items are
                        // saved. A link may point to an item later in the list. Example: source
                        // DTC item 10 links to 11, and their copies are 501 and 502, so copy 501
                        // gets LinkedTRDTCItemID 502.
                        if (dtItem.LinkedDTCItemID != null)
                        {
                            // trDTCMappings holds the saved IDs. FilterItem looks the entity up in
                            // trDTCItems by that value.
                            var trDTCItemID = trDTCMappings[dtItem.DTCItemID];
                            //changing the linked_dtcitem for trDTCItem
                            TRDTCItem trDTCItem = EnumerableFilter.FilterItem(trDTCItems, trDTCItemID);
                            LogLogic.LogChange(db.TransactionID, trDTCItem.TRDTCItemID, lockInfo.UserID, trDTCItem, prop =>
                            {
                                prop.LinkedTRDTCItemID = trDTCMappings[dtItem.LinkedDTCItemID.Value];
                            });
                        }
                    }

                    await db.SaveChangesAsync();


                    // Each source DTC mapping becomes a TRDTCMapping for the new year. Its fields
                    // are copied as they stand, and TRYearID is the only value pointing at the new
                    // year.
                    var dtcMappings = DatabaseSelector.SelectDTCMappings(db, calculation.Id);
                    foreach (var dtcMapping in dtcMappings)
                    {
                        var trDTCMapping = db.TRDTCMapping.Create();
                        LogLogic.LogChange(db.TransactionID, trDTCMapping.TRDTCMappingID, lockInfo.UserID, trDTCMapping, prop =>
                        {
                            prop.DTCGroupID = dtcMapping.DTCGroupID;
                            prop.DTCItemID = dtcMapping.DTCItemID;
                            prop.DTCMappingID = dtcMapping.DTCMappingID;
                            prop.TRAllowChild = dtcMapping.AllowChild;
                            prop.TRCalcItemID = dtcMapping.CalcItemID;
                            prop.TRDeferredRecords1 = dtcMapping.DeferredRecords1;
                            prop.TRDeferredRecords2 = dtcMapping.DeferredRecords2;
                            prop.TRForeignDeferred1 = dtcMapping.ForeignDeferred1;
                            prop.TRForeignDeferred2 = dtcMapping.ForeignDeferred2;
                            prop.TRGroupCode = dtcMapping.GroupCode;
                            prop.TRHasBalance = dtcMapping.HasBalance;
                            prop.TRReconItemCode = dtcMapping.ReconItemCode;
                            prop.TRSection = dtcMapping.Section;
                            prop.TRTaxType1 = dtcMapping.TaxType1;
                            prop.TRTaxType2 = dtcMapping.TaxType2;
                            prop.TRTitle2 = dtcMapping.Title2;
                            prop.TRIndent = dtcMapping.Indent;
                            prop.TRTitle1 = dtcMapping.Title1;
                            prop.TRSequence = dtcMapping.Sequence;
                            prop.TRYearID = trYearEntity.TRYearID;
                        });
                    }

                    await db.SaveChangesAsync();

                    // The TP workbook of the calculation's tax period decides the next branch.
                    // When none is found, a workbook is created for the TR year, and no
                    // attachments, reports or worksheet mappings are copied.
                    RenderedWorkbookContainer renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", calculation.TaxPeriodId, lockInfo.UserID);
                    if (renderedWorkbook == null)
                    {
                        await db.WorkbookCache.CreateNewWorkbookForPeriod("TR", trYearEntity.TRYearID, lockInfo.UserID);
                    }
                    else
                    {
                        // When a source workbook exists it is cloned to the new TR year. Its
                        // attachments, merged reports and worksheet mappings are then copied as
                        // well.
                        await db.WorkbookCache.CloneWorkbookToNewPeriod("TR", trYearEntity.TRYearID, lockInfo.UserID, renderedWorkbook);

                        var attachments = DatabaseSelector.SelectWorksheetAttachmentsByCalculationTypeAndID(db, "TP", calculation.TaxPeriodId);

                        // One new attachment row is created for each TP attachment. It takes the
                        // source's CalculationTypeId and TaxPeriodId.
                        foreach (var attachment in attachments)
                        {
                            var newAttachment = db.WorksheetAttachment.Create();
                            LogLogic.LogChange(db.TransactionID, newAttachment.WorksheetAttachmentID, lockInfo.UserID, newAttachment, prop =>
                            {
                                prop.CalculationTypeId = attachment.CalculationTypeId;
                                prop.TaxPeriodId = attachment.TaxPeriodId;
                            });
                        }


                        var reports = await DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(db, "TP", calculation.TaxPeriodId);

                        var allReports = reports;
                        // The latest TP trial balance, if there is one, is added to the report
                        // list. A null result leaves the list as fetched.
                        var tbReport = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", calculation.TaxPeriodId);
                        if (tbReport != null)
                        {
                            allReports.Add(tbReport);
                        }

                        foreach (var mr in reports)
                        {
                            // Only reports with a non-zero CreatedByUserID are copied, along with
                            // their classifiers.
                            if (mr.CreatedByUserID != 0)
                            {
                                var newMR = db.MergedReport.Create();
                                LogLogic.LogChange(db.TransactionID, newMR.MergedReportID, lockInfo.UserID, newMR, prop =>
                                {
                                    prop.ReportAttachmentName = mr.ReportAttachmentName;
                                    prop.ReportGroupingDescription = mr.ReportGroupingDescription;
                                    prop.ReportGroupingDescription = mr.ReportGroupingDescription;
                                    prop.ReportGroupingDefinition = mr.ReportGroupingDefinition;
                                    prop.CalculationTypeId = mr.CalculationTypeId;
                                    prop.TaxPeriodId = mr.TaxPeriodId;
                                    prop.SaveDate = mr.SaveDate;
                                    prop.MergedReportID = mr.MergedReportID;
                                    prop.CompanyTaxTypeCode = mr.CompanyTaxTypeCode;
                                    prop.TRYearID = mr.TRYearID;
                                });
                                // The new report is saved before its classifiers are created,
                                // which point at newMR.MergedReportID.
                                await db.SaveChangesAsync();
                                var mrClassifiers = DatabaseSelector.SelectMergedReportClassifiersByMergedReport(db, mr.MergedReportID);
                                foreach (var mrc in mrClassifiers)
                                {
                                    var newMRC = db.MergedReportClassifier.Create();
                                    LogLogic.LogChange(db.TransactionID, newMRC.MergedReportClassifierID.GetHashCode(), lockInfo.UserID, newMRC, prop =>
                                    {
                                        prop.Value = mrc.Value;
                                        prop.MergedReportID = newMR.MergedReportID;
                                    });
                                }
                            }
                        }


                        //begin copying worksheetMapping from the year we are copying.
                        //takes the tag, removes the TP, and put the starting tax year code.
                        var sourceMappings = new Dictionary<string, List<WorksheetMapping>>
                        {
                            {"CTC", new List<WorksheetMapping>()},
                            {"RTC", new List<WorksheetMapping>()},
                            {"RTCH", new List<WorksheetMapping>()},
                            {"DTC", new List<WorksheetMapping>()}
                        };

                        // Each TP worksheet mapping is sorted by the first part of its decoded
                        // tag. Tags whose first part is not CTC, RTC, RTCH or DTC are not copied.
                        foreach (var wm in DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", calculation.TaxPeriodId))
                        {
                            switch (SelectHelper.DecodeTag(wm.ItemType).Item1)
                            {
                                case "CTC":
                                    sourceMappings["CTC"].Add(wm);
                                    break;
                                case "RTC":
                                    sourceMappings["RTC"].Add(wm);
                                    break;
                                case "RTCH":
                                    sourceMappings["RTCH"].Add(wm);
                                    break;
                                case "DTC":
                                    sourceMappings["DTC"].Add(wm);
                                    break;
                            }
                        }

                        // The four cases differ only in the new prefix: CTC becomes TRCTC, RTC
                        // becomes TRRTC, RTCH becomes TRRTCH and DTC becomes TRDTC. The second
                        // part of the tag, worksheet, cell and sheet name are kept. An empty list
                        // creates nothing.
                        foreach (var sourceMapping in sourceMappings)
                        {
                            switch (sourceMapping.Key)
                            {
                                case "CTC":
                                    if (sourceMapping.Value.Count > 0)
                                    {
                                        foreach (var sm in sourceMapping.Value)
                                        {
                                            var splitResult = SelectHelper.DecodeTag(sm.ItemType);
                                            var newTag = SelectHelper.CreateTag("TRCTC", splitResult.Item2);

                                            var newMapping = db.WorksheetMapping.Create();
                                            LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, prop =>
                                            {
                                                prop.WorksheetID = sm.WorksheetID;
                                                prop.CellReference = sm.CellReference;
                                                prop.ItemType = newTag;
                                                prop.WorksheetName = sm.WorksheetName;
                                            });
                                        }
                                    }
                                    break;
                                case "RTC":
                                    if (sourceMapping.Value.Count > 0)
                                    {
                                        foreach (var sm in sourceMapping.Value)
                                        {
                                            var splitResult = SelectHelper.DecodeTag(sm.ItemType);
                                            var newTag = SelectHelper.CreateTag("TRRTC", splitResult.Item2);

                                            var newMapping = db.WorksheetMapping.Create();
                                            LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, prop =>
                                            {
                                                prop.WorksheetID = sm.WorksheetID;
                                                prop.CellReference = sm.CellReference;
                                                prop.ItemType = newTag;
                                                prop.WorksheetName = sm.WorksheetName;
                                            });
                                        }
                                    }
                                    break;
                                case "RTCH":
                                    if (sourceMapping.Value.Count > 0)
                                    {
                                        foreach (var sm in sourceMapping.Value)
                                        {
                                            var splitResult = SelectHelper.DecodeTag(sm.ItemType);
                                            var newTag = SelectHelper.CreateTag("TRRTCH", splitResult.Item2);

                                            var newMapping = db.WorksheetMapping.Create();
                                            LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, prop =>
                                            {
                                                prop.WorksheetID = sm.WorksheetID;
                                                prop.CellReference = sm.CellReference;
                                                prop.ItemType = newTag;
                                                prop.WorksheetName = sm.WorksheetName;
                                            });
                                        }
                                    }
                                    break;
                                case "DTC":
                                    if (sourceMapping.Value.Count > 0)
                                    {
                                        foreach (var sm in sourceMapping.Value)
                                        {
                                            var splitResult = SelectHelper.DecodeTag(sm.ItemType);
                                            var newTag = SelectHelper.CreateTag("TRDTC", splitResult.Item2);

                                            var newMapping = db.WorksheetMapping.Create();
                                            LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, prop =>
                                            {
                                                prop.WorksheetID = sm.WorksheetID;
                                                prop.CellReference = sm.CellReference;
                                                prop.ItemType = newTag;
                                                prop.WorksheetName = sm.WorksheetName;
                                            });
                                        }
                                    }
                                    break;
                            }
                        }

                        //end of the worksheetmapping copying
                    }
                }

                // This final save writes any rows still pending, for new and existing years alike.
                // The four TR calculations then run in this order on the year's ID.
                await db.SaveChangesAsync();

                await TRCalculationLogic.CalculateTRCTC(db, trYearEntity.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateTRDTC(db, trYearEntity.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateAllTRDTJournals(db, trYearEntity.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, trYearEntity.TRYearID, lockInfo);
            }
            catch (Exception exc)
            {
                unhandledException = exc;
            }

            // A once-off lock is released whether the write phase succeeded or failed. Other locks
            // stay held after the method returns.
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (unhandledException != null)
            {
                // ExceptionDispatchInfo rethrows the parked exception with its original stack
                // trace. The caller therefore sees the failure point inside the write phase rather
                // than this line.
                ExceptionDispatchInfo.Capture(unhandledException).Throw();
            }
        }
    }
}
