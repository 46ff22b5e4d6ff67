/*
 * Creates tax-return year calculations and copies an existing year into a new one, together with
 * its DTC items, calculation groups and items, RTC headers and items, worksheet data, worksheet
 * mappings, attachments and merged reports. CloneCalculation writes the copies in a fixed order.
 * Each kind of row is copied first while static dictionaries record each source ID against its new
 * ID, and later passes use those dictionaries to rewrite links, DTC mappings, worksheet cell
 * references and worksheet mappings onto the new rows. The dictionaries are static fields shared
 * by every call on every thread: CloneCalculation replaces all of them when its transaction work
 * starts, and CloneWorksheetMapping replaces three of them. CloneWorksheetMapping does not create
 * rows; it matches rows of a source year to rows already present in a second year and copies
 * balances and mappings across. CreateCurrency and CreateIntegrationDefintion each wrap a single
 * insert in DbTransactionHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Infrastructure;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using EnumsNET;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using Newtonsoft.Json;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {        
        /// <summary>
        /// Maps each source CalculationItemID reached from a DTC item to the ID of its copy. It is
        /// filled while DTC items are copied and read again when item links are rewritten. Because
        /// the field is static, the previous run's entries remain until CloneCalculation replaces
        /// the dictionary.
        /// </summary>
        static Dictionary<long, long> calcItemMapping;
        /// <summary>
        /// Maps a source CalculationGroupID to the ID of the group copied for the DTC side. As a
        /// result, a group shared by several DTC items or calculation items is copied only once per
        /// clone.
        /// </summary>
        static Dictionary<int, int> calcGroupMapping;
        /// <summary>
        /// Maps a source CalculationItemID on the RTC side to the ID of its copy. It is kept
        /// separate from calcItemMapping, so the RTC pass builds and looks up its own copies.
        /// </summary>
        static Dictionary<long, long> rtcCalcItemMapping;
        /// <summary>
        /// Maps each copied non-hidden source CalculationGroupID to its RTC-side copy. Every RTC
        /// calculation item and every TRRTC item looks up its group here.
        /// </summary>
        static Dictionary<int, int> rtcCalcGroupMapping;
        /// <summary>
        /// Maps a source DTC item ID to a TRDTC item ID of the target year. CloneCalculation keys
        /// it by DTCItemID and CloneWorksheetMapping by DTCItemHeaderID, and worksheet mappings of
        /// type DTC are translated through it.
        /// </summary>
        static Dictionary<long, long> trDTCMappings;
        /// <summary>
        /// Maps a source RTC item ID to the TRRTC item created for it. Worksheet mappings of type
        /// RTC are translated through it.
        /// </summary>
        static Dictionary<long, long> trRTCMappings;
        /// <summary>
        /// Maps a source CTC item ID to a CTC item ID in the target year. It is read for DTC
        /// mappings, worksheet cell references and CTC worksheet mappings, and
        /// CloneWorksheetMapping fills it by matching ExcelReference values.
        /// </summary>
        static Dictionary<long, long> trCTMappings;
        /// <summary>
        /// Holds the last TRRTCHeader that CloneCalculation created in its current run. It is
        /// reset to null when each clone starts.
        /// </summary>
        static RenveFen.Framework.Model.Entities.TRRTCHeader newTRRTC;

        /// <summary>
        /// Saves the entity that DbTransactionHelper hands to the lambda as x, taking Description
        /// and dates from trYear and TaxRate from the accrual period. It sets that entity to the
        /// starting calculation state and records the state in CalculationStateHistory. A row is
        /// added and given company and creation stamps only when x.CreatedByUserID is 0; otherwise
        /// the existing entity is updated in place. The method returns the trYear argument as
        /// given.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TRYear CreateCalculation(IRenveFenDbContext db, RenveFen.Framework.Model.Entities.TRYear trYear, RenveFen.Framework.Model.Entities.TaxPeriod relevantAccrualTaxPeriod, RenveFen.Data.LockInfo lockInfo, int companyID)
        {
            // Read once before the transaction, so the same state ID goes into both the year and
            // its history row.
            var newState = RenveFen.Logic.CalculationLogic.GetStartingState(db);
            
            db.DbTransactionHelper(x => {
                //Create Skeleton
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                // A zero CreatedByUserID is treated as an entity not yet stored, so only then is
                // it added and given company and creator. DateCreated reuses DateModified, so both
                // stamps are equal on a new row.
                if (x.CreatedByUserID == 0)
                {
                    db.TRYear.Add(x);
                    x.CompanyID = companyID;
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                }

                x.Description = trYear.Description;
                x.StartDate = trYear.StartDate;
                x.EndDate = trYear.EndDate;
                // The tax rate comes from the accrual period, not from trYear; a null
                // relevantAccrualTaxPeriod throws NullReferenceException here.
                x.TaxRate = relevantAccrualTaxPeriod.TaxRate;
                x.CalculationStateID = newState.CalculationStateID;
                // Saved before the history row, so that x.TRYearID holds the stored year's ID for
                // the history entry to refer to.
                db.SaveChanges();

                //Create Calculation History
                db.CalculationStateHistory.Add(new RenveFen.Framework.Model.Entities.CalculationStateHistory { TRYearID = x.TRYearID, PreviousStateID = null, NewStateID = newState.CalculationStateID, ChangedUserID = lockInfo.UserID });
                // Persists the history row added just above. Its PreviousStateID is null because
                // this is the first state recorded for the year.
                db.SaveChanges();

            });
            return trYear;
        }

        /// <summary>
        /// Checks that the year is in a state where RTC work may run, then waits on a TaxPackLogic
        /// worker and turns any failure it collected into an exception for the caller.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TRRTCHeader CreateRTCCalculation(IRenveFenDbContext db, long trYearId, bool saveRTC, bool logMeOut)
        {

            var lockInfo = LocalInstance.GetFromCurrentThread().XPOListener.LockInfoFor(string.Empty);
            RenveFen.Framework.Model.Entities.TRRTCHeader result = null;

            // FirstOrDefault returns null for an unknown ID, and the state check below then throws
            // NullReferenceException.
            var trYear = db.TRYear.Where(x => x.TRYearID == trYearId).FirstOrDefault();

            // Only years in state ResultsCalculationExecuted or Exported pass; any other state
            // throws STATE_NEEDS_TO_BE_FURTHER_ITERATED. This check runs before the archive check,
            // so an archived year that is in some other state reports the state message, not the
            // archive one.
            if ((trYear.CalculationStateID != (int)RenveFen.Framework.Constants.InternalCalcConstants.CalculationStatesConst.ResultsCalculationExecuted) && (trYear.CalculationStateID != (short)RenveFen.Framework.Constants.InternalCalcConstants.CalculationStatesConst.Exported))
            {
                throw new Exception(RenveFen.Framework.Exception.ExceptionMessages.STATE_NEEDS_TO_BE_FURTHER_ITERATED);
            }

            // An archived year throws RETURN_IS_ARCHIVED even when its state passed the check
            // above.
            if (trYear.IsArchived == true)
            {
                throw new Exception(RenveFen.Framework.Exception.ExceptionMessages.RETURN_IS_ARCHIVED);
            }

            var logic = new TaxPackLogic();

            // The handler reads the completed-year-of-assessment RTC header and saves pending
            // context changes when saveRTC is true. It runs only when TaxPackLogic raises
            // OnDoThreadedWork.
            logic.OnDoThreadedWork += (y) => {
                var rtcHeader = db.RTCHeader.Where(x => x.FormTypeID == (short)RenveFen.Framework.Constants.InternalCalcConstants.RTCFormTypesConst.CompletedYearOfAssessment).FirstOrDefault();

                if (saveRTC)
                {
                    db.SaveChanges();
                }
            };
            // Blocks until the logic's thread pool reports done, so the checks below see the final
            // list of exceptions and the final message.
            logic.MyThreadPool.WaitForDone();

            // Only the first collected exception is rethrown; any later ones in the list do not
            // reach the caller.
            if (logic.CalculateWebExceptions.Count > 0)
            {
                throw logic.CalculateWebExceptions[0];
            }

            // Reached only when no web exception was collected; a non-null ErrorMessage becomes a
            // plain Exception.
            if (logic.ErrorMessage != null)
            {
                throw new Exception(logic.ErrorMessage);
            }

            return result;
        }

        /// <summary>
        /// Copies trYear into a new year inside one DbTransactionHelper call. The order is: the
        /// year row, DTC groups, items and TRDTC items, link rewrites, DTC mappings, the rewritten
        /// workbook and balances, then RTC groups, items, headers and items, and finally worksheet
        /// mappings, attachments and merged reports. Each stage relies on the ID maps filled by the
        /// stages before it.
        /// </summary>
        public static void CloneCalculation(IRenveFenDbContext db, RenveFen.Framework.Model.Entities.TRYear trYear)
        {
            // Every row created below is stamped with this user's ID.
            var lockInfo = LocalInstance.GetFromCurrentThread().XPOListener.LockInfoFor(string.Empty);
            // Picks the first accrual period whose StartDate to EndDate range, both ends
            // inclusive, contains trYear.StartDate; the clone's TaxRate comes from it. For
            // example, a year that starts exactly on a period's EndDate still matches that period.
            var relevantAccrualTaxPeriod = (from c in db.AccrualTaxPeriod_Ext() where trYear.StartDate >= c.StartDate && trYear.StartDate <= c.EndDate select c).FirstOrDefault();

            // Resolved before the transaction, so the clone starts in the same state that
            // CreateCalculation gives a new year.
            var newState = RenveFen.Logic.CalculationLogic.GetStartingState(db);

            db.DbTransactionHelper(x => {
                var clone = new RenveFen.Framework.Model.Entities.TRYear();
                // A deferred query over the source year's worksheet mappings. Each later Where
                // over it runs again against the database, and the copies written in between are
                // not matched because they carry the clone's CalculationID.
                var wmappings = from c in db.WorksheetMapping
                                where c.CalculationType == InternalCalcConstants.CalculationTypeConst.TaxReturn && c.CalculationID == trYear.TRYearID
                                select c;


                // Fresh dictionaries for this run. Entries left by an earlier clone would map IDs
                // to another year's rows, and Add would throw on a repeated key.
                calcItemMapping = new Dictionary<long, long>();
                calcGroupMapping = new Dictionary<int, int>();
                rtcCalcItemMapping = new Dictionary<long, long>();
                rtcCalcGroupMapping = new Dictionary<int, int>();
                trDTCMappings = new Dictionary<long, long>();
                trRTCMappings = new Dictionary<long, long>();
                trCTMappings = new Dictionary<long, long>();
                // Reset, so an RTC_HEADER mapping can only take a header created in this run.
                newTRRTC = null;



                // The clone is added and stamped with company and creator only while
                // CreatedByUserID is still 0. CompanyID comes from the current thread's session,
                // not from trYear.
                if (((ModifiedFieldsBaseObject)clone).CreatedByUserID == 0)
                {
                    db.TRYear.Add(clone);
                    clone.CompanyID = (int)LocalInstance.GetFromCurrentThread().CompanyID;
                    ((ModifiedFieldsBaseObject)clone).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)clone).DateCreated = DateTime.Now;
                }
                ((ModifiedFieldsBaseObject)clone).ModifiedByUserID = lockInfo.UserID;
                ((ModifiedFieldsBaseObject)clone).DateModified = DateTime.Now;


                // relevantAccrualTaxPeriod is null when no period covers the start date, and this
                // line then throws before the first SaveChanges of the clone.
                clone.TaxRate = relevantAccrualTaxPeriod.TaxRate;
                clone.StartDate = trYear.StartDate;
                clone.EndDate = trYear.EndDate;
                clone.Description = trYear.Description;
                clone.CalculationStateID = newState.CalculationStateID;
                clone.PropertyVariable1 = trYear.PropertyVariable1;
                clone.PropertyVariable2 = trYear.PropertyVariable2;
                clone.PropertyVariable3 = trYear.PropertyVariable3;
                clone.PropertyVariable4 = trYear.PropertyVariable4;
                clone.PropertyVariable5 = trYear.PropertyVariable5;                
                clone.FinishLatter = trYear.FinishLatter;
                clone.FinishLatterVr = trYear.FinishLatterVr;
                clone.HqtSearch = trYear.HqtSearch;
                clone.FirstCategory = trYear.FirstCategory;
                clone.IsVatVendor = trYear.IsVatVendor;
                clone.VatNumber = trYear.VatNumber;
                // Saving here gives clone.TRYearID a value, and every copied row below uses it as
                // its year ID.
                db.SaveChanges();


                // Only the first worksheet data row of the source year is used. Null means the
                // source has no worksheet, and the workbook block further down is then skipped.
                var trWorksheetData = (from c in db.TRWorksheetData
                                       where c.CalculationType == InternalCalcConstants.CalculationTypeConst.TaxReturn
                                       where c.CalculationID == trYear.TRYearID
                                       select c).FirstOrDefault<TRWorksheetData>();

                // Created whether or not source data exists, but added to the context only inside
                // the workbook block, after the workbook has been rewritten.
                RenveFen.Framework.Model.Entities.TRWorksheetData newTRWorksheetData = new RenveFen.Framework.Model.Entities.TRWorksheetData();
                ((ModifiedFieldsBaseObject)newTRWorksheetData).CreatedByUserID = lockInfo.UserID;
                ((ModifiedFieldsBaseObject)newTRWorksheetData).ModifiedByUserID = lockInfo.UserID;

                if (trWorksheetData != null)
                {
                    newTRWorksheetData.CalculationID = clone.TRYearID;
                    newTRWorksheetData.CalculationType = "TR";
                    newTRWorksheetData.WorksheetData = trWorksheetData.WorksheetData;
                    // Config and data are copied as stored; the workbook block below rewrites the
                    // config before the row is saved.
                    newTRWorksheetData.WorksheetConfig = trWorksheetData.WorksheetConfig;
                }

                // First DTC pass: copy each item's group and calculation item the first time it is
                // seen, then create the clone's TRDTC item and record every old-to-new ID. For
                // example, two DTC items in group 5 give one group copy, say ID 90, and both TRDTC
                // items get CalculationGroupID 90.
                foreach (var dtcItem in db.DTCItem_Ext())
                {
                    if (!calcGroupMapping.ContainsKey(dtcItem.CalculationGroupID))
                    {
                        int sourceCgId = dtcItem.CalculationGroupID;
                        var sourceCg = (from c in db.CalculationGroup where c.CalculationGroupID == sourceCgId select c).FirstOrDefault();
                        // CloneCalculationGroup saves the copy, so its CalculationGroupID is known
                        // when the map entry is added.
                        calcGroupMapping.Add(sourceCgId, CloneCalculationGroup(db, lockInfo, sourceCg).CalculationGroupID);
                    }

                    if (dtcItem.CalculationItemID.HasValue && !calcItemMapping.ContainsKey(dtcItem.CalculationItemID.Value))
                    {
                        long sourceCalcItemId = dtcItem.CalculationItemID.Value;

                        var sourceCi = (from c in db.CalculationItem where c.CalculationItemID == sourceCalcItemId select c).FirstOrDefault();

                        // A calculation item's own group can differ from the DTC item's group, so
                        // that group is copied separately if it is not mapped yet.
                        if (!calcGroupMapping.ContainsKey(sourceCi.CalculationGroupID))
                        {
                            calcGroupMapping.Add(sourceCi.CalculationGroupID, CloneCalculationGroup(db, lockInfo, sourceCi.CalculationGroup).CalculationGroupID);
                        }

                        var newCalcItem = new RenveFen.Framework.Model.Entities.CalculationItem();
                        newCalcItem.CalculationGroupID = calcGroupMapping[sourceCi.CalculationGroupID];
                        newCalcItem.DisplayText = sourceCi.DisplayText;
                        // Still the source item's ID at this point. The pass after this loop swaps
                        // it for the copied item's ID once all copies exist.
                        newCalcItem.LinkedCalculationItemID = sourceCi.LinkedCalculationItemID;
                        newCalcItem.Sequence = sourceCi.Sequence;
                        newCalcItem.ForTemplate = false;
                        ((ModifiedFieldsBaseObject)newCalcItem).CreatedByUserID = lockInfo.UserID;
                        ((ModifiedFieldsBaseObject)newCalcItem).DateCreated = DateTime.Now;
                        ((ModifiedFieldsBaseObject)newCalcItem).ModifiedByUserID = lockInfo.UserID;
                        ((ModifiedFieldsBaseObject)newCalcItem).DateModified = ((ModifiedFieldsBaseObject)newCalcItem).DateCreated;
                        db.CalculationItem.Add(newCalcItem);
                        // Saved per item, so the new CalculationItemID can be stored in
                        // calcItemMapping.
                        db.SaveChanges();
                        calcItemMapping.Add(sourceCalcItemId, newCalcItem.CalculationItemID);
                    }

                    RenveFen.Framework.Model.Entities.TRDTCItem newTRDTCI = new RenveFen.Framework.Model.Entities.TRDTCItem();
                    newTRDTCI.TRYearID = clone.TRYearID;
                    // Both lookups succeed because the group and item were mapped above, either in
                    // this iteration or in an earlier one.
                    newTRDTCI.CalculationGroupID = calcGroupMapping[dtcItem.CalculationGroupID];
                    if (dtcItem.CalculationItemID.HasValue)
                    {
                        newTRDTCI.CalculationItemID = calcItemMapping[dtcItem.CalculationItemID.Value];
                    }
                    newTRDTCI.ClosingCA = dtcItem.ClosingCA;
                    // Each Original field takes the value just copied, so the clone starts with no
                    // difference between current and original balances. The same pairing holds for
                    // every CA, TB, rate and FC field below.
                    newTRDTCI.OriginalClosingCA = newTRDTCI.ClosingCA;
                    newTRDTCI.ClosingTB = dtcItem.ClosingTB;
                    newTRDTCI.OriginalClosingTB = newTRDTCI.ClosingTB;
                    newTRDTCI.ClosingRate = dtcItem.ClosingRate;
                    newTRDTCI.OriginalClosingRate = newTRDTCI.ClosingRate;
                    newTRDTCI.OpeningCA = dtcItem.OpeningCA;
                    newTRDTCI.OriginalOpeningCA = newTRDTCI.OpeningCA;
                    newTRDTCI.OpeningTB = dtcItem.OpeningTB;
                    newTRDTCI.OriginalOpeningTB = newTRDTCI.OpeningTB;
                    newTRDTCI.OpeningRate = dtcItem.OpeningRate;
                    newTRDTCI.OriginalOpeningRate = newTRDTCI.OpeningRate;
                    // A null journal is stored as an empty string.
                    newTRDTCI.DefaultJournal = dtcItem.DefaultJournal ?? string.Empty;
                    newTRDTCI.IsNonMonetary = dtcItem.IsNonMonetary;
                    newTRDTCI.FCClosingCA = dtcItem.FCClosingCA;
                    newTRDTCI.OriginalFCClosingCA = newTRDTCI.FCClosingCA;
                    newTRDTCI.FCClosingTB = dtcItem.FCClosingTB;
                    newTRDTCI.OriginalFCClosingTB = newTRDTCI.FCClosingTB;
                    newTRDTCI.FCOpeningCA = dtcItem.FCOpeningCA;
                    newTRDTCI.OriginalFCOpeningCA = newTRDTCI.FCOpeningCA;
                    newTRDTCI.FCOpeningTB = dtcItem.FCOpeningTB;
                    newTRDTCI.OriginalFCOpeningTB = newTRDTCI.FCOpeningTB;
                    ((ModifiedFieldsBaseObject)newTRDTCI).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newTRDTCI).DateCreated = DateTime.Now;
                    ((ModifiedFieldsBaseObject)newTRDTCI).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newTRDTCI).DateModified = ((ModifiedFieldsBaseObject)newTRDTCI).DateCreated;
                    db.TRDTCItem.Add(newTRDTCI);
                    db.SaveChanges();
                    // A DTCItemID seen twice makes Add throw ArgumentException, which stops the
                    // clone.
                    trDTCMappings.Add(dtcItem.DTCItemID, newTRDTCI.TRDTCItemID);
                }

                // Second DTC pass: now that every item has a copy, each copy's link is moved from
                // a source ID to the ID of the linked item's copy. For example, source 10 links to
                // 11; these map to 510 and 511, so item 510 gets link 511. A linked item that was
                // not copied raises KeyNotFoundException.
                foreach (var sourceCalcItemId in calcItemMapping.Keys.ToList())
                {
                    var ci = (from c in db.CalculationItem where c.CalculationItemID == sourceCalcItemId select c).FirstOrDefault();
                    if (!ci.LinkedCalculationItemID.HasValue) continue;

                    long newCalcItemId = calcItemMapping[sourceCalcItemId];
                    var newCi = (from c in db.CalculationItem where c.CalculationItemID == newCalcItemId select c).FirstOrDefault();
                    newCi.LinkedCalculationItemID = calcItemMapping[ci.LinkedCalculationItemID.Value];
                }
                // One save stores all link changes made in the loop.
                db.SaveChanges();

                // The same rewrite for links between DTC items: the copy of each item with a
                // LinkedDTCItemID is pointed at the copy of the linked item, found through
                // trDTCMappings.
                foreach (var dti in db.DTCItem_Ext().Where(c => c.LinkedDTCItemID != null))
                {
                    long newTRDTCItemId = trDTCMappings[dti.DTCItemID];
                    var linkedTRDTCI = (from c in db.TRDTCItem where c.TRDTCItemID == newTRDTCItemId select c).FirstOrDefault();
                    linkedTRDTCI.LinkedTRDTCItemID = trDTCMappings[dti.LinkedDTCItemID.Value];
                }
                db.SaveChanges();

                // Copies each DTC-to-CTC mapping onto the clone by translating both ends through
                // the maps. A source ID absent from either dictionary throws KeyNotFoundException
                // and stops the clone.
                foreach (var sourceDTCMapping in db.DTCMapping_Ext())
                {
                    RenveFen.Framework.Model.Entities.TRDTCMapping newTRDTCMapping = new RenveFen.Framework.Model.Entities.TRDTCMapping();
                    newTRDTCMapping.TRYearID = clone.TRYearID;
                    newTRDTCMapping.TRDTCItemID = trDTCMappings[sourceDTCMapping.DTCItemID];
                    newTRDTCMapping.TRCTCItemID = trCTMappings[sourceDTCMapping.CTCItemID];
                    ((ModifiedFieldsBaseObject)newTRDTCMapping).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newTRDTCMapping).DateCreated = DateTime.Now;
                    ((ModifiedFieldsBaseObject)newTRDTCMapping).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newTRDTCMapping).DateModified = ((ModifiedFieldsBaseObject)newTRDTCMapping).DateCreated;
                    db.TRDTCMapping.Add(newTRDTCMapping);
                }
                db.SaveChanges();

                // Rewrites the source workbook so that the IDs stored in its sheets refer to the
                // clone's rows, then saves its config into the new worksheet data row.
                if (trWorksheetData != null)
                {
                    try
                    {
                        ExcelConfigHandler configHandler = new ExcelConfigHandler();
                        // The stored config yields a range model, which is applied to the stored
                        // workbook data to produce the workbook edited below.
                        RenveFen.Framework.Excel.ExcelRange rangeUpdateModel = configHandler.GetWorkSheetChangeModel(trWorksheetData.WorksheetConfig);
                        RenveFen.Framework.Excel.ExcelManager exMan = new RenveFen.Framework.Excel.ExcelManager();
                        var wbUpdate = exMan.UpdateExcelRange(rangeUpdateModel, trWorksheetData.WorksheetData);

                        foreach (Worksheet sheet in wbUpdate.Worksheets)
                        {
                            var dtCols = sheet.DataBindings.GetOrderedColumnTags();

                            ExcelDataSheet cSheet = sheet.GetCustomCellData();

                            bool hasUpdated = false;

                            // Each of the three stored references is translated through its map.
                            // If the clone has a matching TRDTC item (or CTC item) with the new
                            // ID, the sheet keeps that ID; otherwise the reference is cleared to
                            // null. Either branch marks the sheet as changed, so any sheet holding
                            // one of these references is processed below.
                            if (cSheet.CTC_DTC.HasValue)
                            {
                                var newID = trDTCMappings[cSheet.CTC_DTC.Value];

                                if (clone.TRDTCItem_Ext().Where(c => c.DTCItemHeaderID == newID).Count() > 0)
                                {
                                    cSheet.CTC_DTC = newID;
                                    hasUpdated = true;
                                }
                                else
                                {
                                    cSheet.CTC_DTC = null;
                                    hasUpdated = true;
                                }
                            }

                            // The same translation for the sheet's RTC_DTC reference.
                            if (cSheet.RTC_DTC.HasValue)
                            {
                                var newID = trDTCMappings[cSheet.RTC_DTC.Value];

                                if (clone.TRDTCItem_Ext().Where(c => c.DTCItemHeaderID == newID).Count() > 0)
                                {
                                    cSheet.RTC_DTC = newID;
                                    hasUpdated = true;
                                }
                                else
                                {
                                    cSheet.RTC_DTC = null;
                                    hasUpdated = true;
                                }
                            }

                            // RTC_CTC goes through trCTMappings and is checked against the clone's
                            // CTC items instead of its DTC items.
                            if (cSheet.RTC_CTC.HasValue)
                            {
                                var newID = trCTMappings[cSheet.RTC_CTC.Value];

                                if (clone.TRCTCItem_Ext().Where(c => c.CTCItemID == newID).Count() > 0)
                                {
                                    cSheet.RTC_CTC = newID;
                                    hasUpdated = true;
                                }
                                else
                                {
                                    cSheet.RTC_CTC = null;
                                    hasUpdated = true;
                                }
                            }

                            // Only references that are still non-null are written into the sheet's
                            // bound table values.
                            if (hasUpdated)
                            {
                                var storage = new OfficeStorage();

                                if (cSheet.CTC_DTC != null)
                                {
                                    storage.SetBoundTableValue(sheet, InternalCalcConstants.ExcelConfig.CTC_DTC, System.Convert.ToInt64(cSheet.CTC_DTC));
                                }
                                if (cSheet.RTC_DTC != null)
                                {
                                    storage.SetBoundTableValue(sheet, InternalCalcConstants.ExcelConfig.RTC_DTC, System.Convert.ToInt64(cSheet.RTC_DTC));
                                }
                                if (cSheet.RTC_CTC != null)
                                {
                                    storage.SetBoundTableValue(sheet, InternalCalcConstants.ExcelConfig.RTC_CTC, System.Convert.ToInt64(cSheet.RTC_CTC));
                                }
                            }
                        }

                        // Writes the updated workbook's config into newTRWorksheetData, which has
                        // not yet been added to the context.
                        configHandler.SaveWorkSheetConfig(newTRWorksheetData, wbUpdate);

                        // For each DTC item of the clone, reads its mapping out of the updated
                        // workbook without updating balances. Only mappings that name a CTC item,
                        // meaning CTCItemID is not 0, are applied.
                        foreach (var dtcItem in clone.TRDTCItem_Ext())
                        {
                            RenveFen.Framework.Model.Entities.DTCMapping dtcMapping = configHandler.DTCMapToModel(wbUpdate, updateBalancesToModel: false, linkedDtcItem: dtcItem);
                            if (dtcMapping.CTCItemID != 0)
                            {
                                CalculationLogic.DTCMapDifferenceToModel(db, dtcMapping.TRYearId, dtcMapping);
                            }
                        }
                        // Balances are aggregated for the source year trYear, not for the clone.
                        CalculationLogic.UpdateAggregatedBalancesFromDTC(db, trYear, deleteBalances: false);

                        // The new worksheet data row is added only after all the workbook work
                        // above has succeeded.
                        db.TRWorksheetData.Add(newTRWorksheetData);
                        db.SaveChanges();
                    }
                    catch (Exception)
                    {
                        // Drops pending context changes and rethrows, so the error still leaves
                        // the transaction lambda.
                        db.CancelChanges();
                        throw;
                    }
                }

                // Without worksheet data the balances are still aggregated, so
                // UpdateAggregatedBalancesFromDTC runs once on either path.
                if (trWorksheetData == null)
                {
                    CalculationLogic.UpdateAggregatedBalancesFromDTC(db, trYear, deleteBalances: false);
                }

                // Copies the source's DTC worksheet mappings to the clone. Each ItemID is
                // translated through trDTCMappings, while row, sign change and percentage are
                // copied unchanged.
                foreach (var dtcMapping in wmappings.Where(c => c.ItemType == "DTC"))
                {
                    RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                    newMapping.ItemType = "DTC";
                    newMapping.ItemID = trDTCMappings[dtcMapping.ItemID];
                    newMapping.WorksheetRow = dtcMapping.WorksheetRow;
                    newMapping.SignChange = dtcMapping.SignChange;
                    newMapping.Percentage = dtcMapping.Percentage;
                    ((ModifiedFieldsBaseObject)newMapping).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateCreated = DateTime.Now;
                    ((ModifiedFieldsBaseObject)newMapping).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateModified = ((ModifiedFieldsBaseObject)newMapping).DateCreated;
                    newMapping.CalculationType = "TR";
                    newMapping.CalculationID = clone.TRYearID;
                    db.WorksheetMapping.Add(newMapping);
                }
                db.SaveChanges();

                // Copies every group from CalculationGroup_Ext whose Hidden is false, without the
                // first-sight check used in the DTC pass. As a result, Hidden is always false on
                // these copies, and rtcCalcGroupMapping gets one entry per such group.
                foreach (var rtcCalcGroup in db.CalculationGroup_Ext().Where(c => c.Hidden == false))
                {
                    var newRTCCG = new RenveFen.Framework.Model.Entities.CalculationGroup();
                    newRTCCG.Sequence = rtcCalcGroup.Sequence;
                    newRTCCG.GroupCode = rtcCalcGroup.GroupCode;
                    newRTCCG.Hidden = rtcCalcGroup.Hidden;
                    newRTCCG.DisplayText = rtcCalcGroup.DisplayText;
                    newRTCCG.AllowChildren = rtcCalcGroup.AllowChildren;
                    newRTCCG.AllowEdit = rtcCalcGroup.AllowEdit;
                    newRTCCG.AllowSpecialIncome = rtcCalcGroup.AllowSpecialIncome;
                    newRTCCG.AllowDTCMap = rtcCalcGroup.AllowDTCMap;
                    newRTCCG.LinkedItems = rtcCalcGroup.LinkedItems;
                    newRTCCG.NegativeNumbers = rtcCalcGroup.NegativeNumbers;
                    newRTCCG.EnforceSign = rtcCalcGroup.EnforceSign;
                    newRTCCG.CalculationTemplateID = rtcCalcGroup.CalculationTemplateID;
                    newRTCCG.ForTemplate = false;
                    ((ModifiedFieldsBaseObject)newRTCCG).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newRTCCG).DateCreated = DateTime.Now;
                    ((ModifiedFieldsBaseObject)newRTCCG).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newRTCCG).DateModified = ((ModifiedFieldsBaseObject)newRTCCG).DateCreated;
                    db.CalculationGroup.Add(newRTCCG);
                    // Saved per group, so the new ID can be entered in rtcCalcGroupMapping.
                    db.SaveChanges();
                    rtcCalcGroupMapping.Add(rtcCalcGroup.CalculationGroupID, newRTCCG.CalculationGroupID);
                }
                // RTC items first keep their source LinkedCalculationItemID. As on the DTC side, it
                // is remapped once every item has a copy.
                foreach (var src in db.CalculationItem_Ext().Where(c => c.CalculationGroupID != null))
                {
                    var newRTCCI = new RenveFen.Framework.Model.Entities.CalculationItem();
                    // The item's group must be among the copied non-hidden groups; otherwise this
                    // lookup throws KeyNotFoundException.
                    newRTCCI.CalculationGroupID = rtcCalcGroupMapping[src.CalculationGroupID];
                    newRTCCI.DisplayText = src.DisplayText;
                    newRTCCI.LinkedCalculationItemID = src.LinkedCalculationItemID;
                    newRTCCI.Sequence = src.Sequence;
                    newRTCCI.ForTemplate = false;
                    ((ModifiedFieldsBaseObject)newRTCCI).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newRTCCI).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newRTCCI).DateModified = DateTime.Now;
                    db.CalculationItem.Add(newRTCCI);
                    db.SaveChanges();
                    rtcCalcItemMapping.Add(src.CalculationItemID, newRTCCI.CalculationItemID);
                }

                // Rewrites RTC item links from source IDs to the IDs of their copies, in the same
                // way as the DTC pass. A linked item outside rtcCalcItemMapping throws
                // KeyNotFoundException.
                foreach (var sourceRtcItemId in rtcCalcItemMapping.Keys.ToList())
                {
                    var rtcCi = (from c in db.CalculationItem where c.CalculationItemID == sourceRtcItemId select c).FirstOrDefault();
                    if (!rtcCi.LinkedCalculationItemID.HasValue) continue;

                    long newRtcItemId = rtcCalcItemMapping[sourceRtcItemId];
                    var newRtcCi = (from c in db.CalculationItem where c.CalculationItemID == newRtcItemId select c).FirstOrDefault();
                    newRtcCi.LinkedCalculationItemID = rtcCalcItemMapping[rtcCi.LinkedCalculationItemID.Value];
                }
                db.SaveChanges();

                // Copies only the RTC headers that match both the income type filter value and the
                // form type filter value. Each copy's New fields start from the source's current
                // values, not from its New fields: a source with RoyaltyRefined 100 and
                // NewRoyaltyRefined 120 gives a copy with 100 in both.
                foreach (var rtc in db.RTCHeader_Ext().Where(c => c.CompanyIncomeTypeID == 8 && c.FormTypeID == 16))
                {
                    // Each header copy replaces the previous one in newTRRTC, so after the loop
                    // the field holds the last header created.
                    newTRRTC = new RenveFen.Framework.Model.Entities.TRRTCHeader();
                    newTRRTC.TRYearID = clone.TRYearID;
                    newTRRTC.RoyaltyPctExclMinRefined = rtc.RoyaltyPctExclMinRefined;
                    newTRRTC.RoyaltyPctExclMinUnrefined = rtc.RoyaltyPctExclMinUnrefined;
                    newTRRTC.RoyaltyPctRefined = rtc.RoyaltyPctRefined;
                    newTRRTC.RoyaltyPctUnrefined = rtc.RoyaltyPctUnrefined;
                    newTRRTC.TransitionalCreditRefined = rtc.TransitionalCreditRefined;
                    newTRRTC.TransitionalCreditUnrefined = rtc.TransitionalCreditUnrefined;
                    newTRRTC.RoyaltyRefined = rtc.RoyaltyRefined;
                    newTRRTC.RoyaltyUnrefined = rtc.RoyaltyUnrefined;
                    newTRRTC.NewRoyaltyPctExclMinRefined = rtc.RoyaltyPctExclMinRefined;
                    newTRRTC.NewRoyaltyPctExclMinUnrefined = rtc.RoyaltyPctExclMinUnrefined;
                    newTRRTC.NewRoyaltyPctRefined = rtc.RoyaltyPctRefined;
                    newTRRTC.NewRoyaltyPctUnrefined = rtc.RoyaltyPctUnrefined;
                    newTRRTC.NewTransitionalCreditRefined = rtc.TransitionalCreditRefined;
                    newTRRTC.NewTransitionalCreditUnrefined = rtc.TransitionalCreditUnrefined;
                    newTRRTC.NewRoyaltyRefined = rtc.RoyaltyRefined;
                    newTRRTC.NewRoyaltyUnrefined = rtc.RoyaltyUnrefined;
                    newTRRTC.CreatedByUserID = lockInfo.UserID;
                    newTRRTC.ModifiedByUserID = lockInfo.UserID;
                    newTRRTC.DateModified = DateTime.Now;
                    db.TRRTCHeader.Add(newTRRTC);
                    // Saved so the header's ID is available to its items.
                    db.SaveChanges();



                    // Copies the header's items. CalculationValue and NewCalculationValue both
                    // take the source's CalculationValue, and group and item IDs go through the
                    // RTC maps.
                    foreach (var rtcCalcItem in db.RTCItem.Where(c => c.RTCHeaderID == rtc.RTCHeaderID))
                    {
                        var newTRRTCI = new RenveFen.Framework.Model.Entities.TRRTCItem();
                        newTRRTCI.TRRTCHeaderID = newTRRTC.TRRTCHeaderID;
                        newTRRTCI.CalculationGroupID = rtcCalcGroupMapping[rtcCalcItem.CalculationGroupID];
                        if (rtcCalcItem.CalculationItemID.HasValue)
                        {
                            newTRRTCI.CalculationItemID = rtcCalcItemMapping[rtcCalcItem.CalculationItemID.Value];
                        }
                        newTRRTCI.CompanyIncomeCategoryID = rtcCalcItem.CompanyIncomeCategoryID;
                        newTRRTCI.NewCalculationValue = rtcCalcItem.CalculationValue;
                        newTRRTCI.CalculationValue = newTRRTCI.NewCalculationValue;
                        ((ModifiedFieldsBaseObject)newTRRTCI).CreatedByUserID = lockInfo.UserID;
                        ((ModifiedFieldsBaseObject)newTRRTCI).DateCreated = DateTime.Now;
                        ((ModifiedFieldsBaseObject)newTRRTCI).ModifiedByUserID = lockInfo.UserID;
                        ((ModifiedFieldsBaseObject)newTRRTCI).DateModified = ((ModifiedFieldsBaseObject)newTRRTCI).DateCreated;
                        db.TRRTCItem.Add(newTRRTCI);
                        db.SaveChanges();
                        // Keyed by the source RTCItemId, so RTC worksheet mappings can be
                        // translated below.
                        trRTCMappings.Add(rtcCalcItem.RTCItemId, newTRRTCI.TRRTCItemID);
                    }
                }

                // RTC worksheet mappings are translated through trRTCMappings; a mapping whose
                // item was not copied throws KeyNotFoundException.
                foreach (var rtcMapping in wmappings.Where(c => c.ItemType == "RTC"))
                {
                    RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                    newMapping.ItemType = "RTC";
                    newMapping.ItemID = trRTCMappings[rtcMapping.ItemID];
                    newMapping.WorksheetRow = rtcMapping.WorksheetRow;
                    newMapping.SignChange = rtcMapping.SignChange;
                    newMapping.Percentage = rtcMapping.Percentage;
                    ((ModifiedFieldsBaseObject)newMapping).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateCreated = DateTime.Now;
                    ((ModifiedFieldsBaseObject)newMapping).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateModified = ((ModifiedFieldsBaseObject)newMapping).DateCreated;
                    newMapping.CalculationType = "TR";
                    newMapping.CalculationID = clone.TRYearID;
                    db.WorksheetMapping.Add(newMapping);
                }
                db.SaveChanges();

                // RTC_HEADER mappings are not looked up by their source ID; they take the ID held
                // in newTRRTC.
                foreach (var rtcMapping in wmappings.Where(c => c.ItemType == "RTC_HEADER"))
                {
                    RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                    newMapping.ItemType = "RTC_HEADER";
                    // Every RTC_HEADER mapping points at the last header copied. If none was
                    // copied in this run, the mapping is skipped.
                    if (newTRRTC == null) continue;
                    newMapping.ItemID = newTRRTC.TRRTCHeaderID;
                    newMapping.WorksheetRow = rtcMapping.WorksheetRow;
                    newMapping.SignChange = rtcMapping.SignChange;
                    newMapping.Percentage = rtcMapping.Percentage;
                    ((ModifiedFieldsBaseObject)newMapping).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateCreated = DateTime.Now;
                    ((ModifiedFieldsBaseObject)newMapping).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateModified = ((ModifiedFieldsBaseObject)newMapping).DateCreated;
                    newMapping.CalculationType = "TR";
                    newMapping.CalculationID = clone.TRYearID;
                    db.WorksheetMapping.Add(newMapping);
                }
                db.SaveChanges();

                // CTC worksheet mappings are translated through trCTMappings, with row, sign
                // change and percentage copied unchanged.
                foreach (var ctcMapping in wmappings.Where(c => c.ItemType == "CTC"))
                {
                    RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                    newMapping.ItemType = "CTC";
                    newMapping.ItemID = trCTMappings[ctcMapping.ItemID];
                    newMapping.WorksheetRow = ctcMapping.WorksheetRow;
                    newMapping.SignChange = ctcMapping.SignChange;
                    newMapping.Percentage = ctcMapping.Percentage;
                    ((ModifiedFieldsBaseObject)newMapping).CreatedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateCreated = DateTime.Now;
                    ((ModifiedFieldsBaseObject)newMapping).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)newMapping).DateModified = ((ModifiedFieldsBaseObject)newMapping).DateCreated;
                    newMapping.CalculationType = "TR";
                    newMapping.CalculationID = clone.TRYearID;
                    db.WorksheetMapping.Add(newMapping);
                }
                db.SaveChanges();

                // ToList runs the query to completion before any attachment is copied, so the loop
                // is not still reading from the database while CreateWorkSheetAttachment saves.
                foreach (var wa in db.WorksheetAttachment.Where(c => c.CalculationType == "TR" && c.CalculationID == trYear.TRYearID).ToList())
                {
                    CreateWorkSheetAttachment(db, clone, wa);
                }

                // The same for merged reports; each CreateMergedReport call also copies the
                // report's classifiers.
                foreach (var mr in db.MergedReport.Where(c => c.CalculationType == "TR" && c.CalculationID == trYear.TRYearID).ToList())
                {
                    CreateMergedReport(db, clone, mr);
                }

            }, failed: (ex) => {
                // The failed callback cancels the context's pending changes.
                db.CancelChanges();
            });
        }

        /// <summary>
        /// Copies a calculation group's settings into a new group marked ForTemplate false and
        /// stamps it with the lock user. It saves at once and returns the stored copy, so callers
        /// can read the new CalculationGroupID.
        /// </summary>
        private static RenveFen.Framework.Model.Entities.CalculationGroup CloneCalculationGroup(IRenveFenDbContext db, RenveFen.Data.LockInfo lockInfo, RenveFen.Framework.Model.Entities.CalculationGroup sourceCg)
        {
            var newCg = new RenveFen.Framework.Model.Entities.CalculationGroup();
            newCg.Sequence = sourceCg.Sequence;
            newCg.GroupCode = sourceCg.GroupCode;
            newCg.Hidden = sourceCg.Hidden;
            newCg.DisplayText = sourceCg.DisplayText;
            newCg.AllowChildren = sourceCg.AllowChildren;
            newCg.AllowEdit = sourceCg.AllowEdit;
            newCg.AllowSpecialIncome = sourceCg.AllowSpecialIncome;
            newCg.AllowDTCMap = sourceCg.AllowDTCMap;
            newCg.LinkedItems = sourceCg.LinkedItems;
            newCg.NegativeNumbers = sourceCg.NegativeNumbers;
            newCg.EnforceSign = sourceCg.EnforceSign;
            newCg.CalculationTemplateID = sourceCg.CalculationTemplateID;
            newCg.ForTemplate = false;
            ((ModifiedFieldsBaseObject)newCg).CreatedByUserID = lockInfo.UserID;
            ((ModifiedFieldsBaseObject)newCg).DateCreated = DateTime.Now;
            ((ModifiedFieldsBaseObject)newCg).ModifiedByUserID = lockInfo.UserID;
            ((ModifiedFieldsBaseObject)newCg).DateModified = ((ModifiedFieldsBaseObject)newCg).DateCreated;
            db.CalculationGroup.Add(newCg);
            db.SaveChanges();
            return newCg;
        }

        /// <summary>
        /// Adds a copy of attachment wa to year trYear under calculation type TR and saves it
        /// straight away. Defined name, file name, sequence and attachment content come from wa,
        /// and the creator is the current thread's lock user. trYear must already have its
        /// TRYearID, which is written into the copy.
        /// </summary>
        public static void CreateWorkSheetAttachment(IRenveFenDbContext db, RenveFen.Framework.Model.Entities.TRYear trYear, RenveFen.Framework.Model.Entities.WorksheetAttachment wa)
        {
            var lockInfo = LocalInstance.GetFromCurrentThread().XPOListener.LockInfoFor(string.Empty);
            RenveFen.Framework.Model.Entities.WorksheetAttachment newWa = new RenveFen.Framework.Model.Entities.WorksheetAttachment();
            newWa.CalculationType = "TR";
            newWa.CalculationID = trYear.TRYearID;
            newWa.DefinedName = wa.DefinedName;
            newWa.FileName = wa.FileName;
            newWa.Sequence = wa.Sequence;
            newWa.Attachment = wa.Attachment;
            newWa.CreatedByUserID = lockInfo.UserID;
            newWa.DateCreated = DateTime.Now;
            newWa.ModifiedByUserID = lockInfo.UserID;
            newWa.DateModified = newWa.DateCreated;
            db.WorksheetAttachment.Add(newWa);
            db.SaveChanges();
        }

        /// <summary>
        /// Copies merged report mr onto year trYear and saves it to obtain its ID. Then it copies
        /// each of mr's classifiers under that ID, saving after each one.
        /// </summary>
        public static void CreateMergedReport(IRenveFenDbContext db, RenveFen.Framework.Model.Entities.TRYear trYear, RenveFen.Framework.Model.Entities.MergedReport mr)
        {
            var lockInfo = LocalInstance.GetFromCurrentThread().XPOListener.LockInfoFor(string.Empty);
            var newMR = new RenveFen.Framework.Model.Entities.MergedReport();
            // CompanyID comes from the target year, while each classifier below keeps its source
            // CompanyID.
            newMR.CompanyID = trYear.CompanyID;
            newMR.CalculationType = "TR";
            newMR.CalculationID = trYear.TRYearID;
            newMR.WorksheetRow = mr.WorksheetRow;
            // Any source version resets to 1 and a missing one stays null: Version 3 gives 1, and
            // null gives null.
            newMR.Version = mr.Version.HasValue ? 1 : (int?)null;
            newMR.OriginalFile = mr.OriginalFile;
            newMR.SelectedColumns = mr.SelectedColumns;
            newMR.ColumnTypes = mr.ColumnTypes;
            // Null designators are stored as an empty string.
            newMR.Designators = mr.Designators ?? string.Empty;
            newMR.SelectedRows = mr.SelectedRows;
            newMR.KeyColumn = mr.KeyColumn;
            newMR.CreatedByUserID = lockInfo.UserID;
            newMR.DateCreated = DateTime.Now;
            newMR.ModifiedByUserID = lockInfo.UserID;
            newMR.DateModified = newMR.DateCreated;
            db.MergedReport.Add(newMR);
            // Saved before the classifiers, so newMR.MergedReportID is set for them.
            db.SaveChanges();

            // Walks the source report's classifiers; each copy is linked to the new report and
            // saved on its own.
            foreach (var item in mr.MergedReportClassifiers)
            {
                var newMRC = new RenveFen.Framework.Model.Entities.MergedReportClassifier();
                newMRC.CompanyID = item.CompanyID;
                newMRC.MergedReportID = newMR.MergedReportID;
                newMRC.KeyValue = item.KeyValue;
                newMRC.ClassifierID = item.ClassifierID;
                newMRC.CreatedByUserID = lockInfo.UserID;
                newMRC.DateCreated = DateTime.Now;
                newMRC.ModifiedByUserID = lockInfo.UserID;
                newMRC.DateModified = newMRC.DateCreated;
                db.MergedReportClassifier.Add(newMRC);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Carries balances, links and worksheet mappings from year sourceYearId onto the year
        /// found through sourceYearId.ParentId(). Rows in that year are matched rather than
        /// created: CTC items by ExcelReference, and DTC items by CalculationItemID. The ID maps
        /// built from those matches then translate the source year's worksheet mappings.
        /// </summary>
        public static void CloneWorksheetMapping(IRenveFenDbContext db, long sourceYearId)
        {
            var lockInfo = LocalInstance.GetFromCurrentThread().XPOListener.LockInfoFor(string.Empty);

            var sourceTRYear = db.TRYear.Where(x => x.TRYearID == sourceYearId).FirstOrDefault();
            var newTRYear = db.TRYear.Where(x => x.TRYearID == sourceYearId.ParentId()).FirstOrDefault();
            // Deferred query of the target year's calculation type mappings; it is searched by
            // ExcelReference for each source CTC item.
            var newCRTMappings = (from c in db.CalculationTypeMapping where c.CalculationType == "TR" && c.CalculationID == newTRYear.TRYearID select c);

            // Only these three maps are replaced; the calculation item and group maps from a
            // CloneCalculation run are left as they were.
            trCTMappings = new Dictionary<long, long>();
            trDTCMappings = new Dictionary<long, long>();
            trRTCMappings = new Dictionary<long, long>();

            // Source-year worksheet mappings; each Where below runs this query again.
            var wmappings = from c in db.WorksheetMapping where c.CalculationType == "TR" && c.CalculationID == sourceTRYear.TRYearID select c;

            // Unlike CloneCalculation, a failure here is passed to the session's
            // RaiseSessionOnExceptionOccurred instead of cancelling pending changes.
            db.DbTransactionHelper(
                arguments: null,
                work: x => {
                    // Pairs source CTC items with target CTC items. Only items whose
                    // ExcelReference matches the LikeQuery pattern LOG:<source year ID>:% are
                    // considered (for example LOG:42:% when the source year is 42), and a source
                    // item with no target of the same ExcelReference is skipped.
                    foreach (var item in sourceTRYear.TRCTCItem_Ext())
                    {
                        if (!CalculationLogic.LikeQuery("LOG:" + sourceTRYear.TRYearID + ":%", item.ExcelReference, System.Convert.ToChar(":"))) continue;
                        var ctci = newCRTMappings.Where(c => c.TRCTCItem_Ext.ExcelReference == item.ExcelReference).FirstOrDefault();
                        if (ctci == null) continue;
                        trCTMappings.Add(item.CTCItemID, ctci.CTCItemID);
                    }

                    // Pairs each source TRDTC item with the target year's item that has the same
                    // CalculationItemID. It copies IsNonMonetary and every balance along with its
                    // Original twin, and maps DTCItemHeaderID to DTCItemHeaderID. Source items
                    // with no partner are skipped.
                    foreach (var dtcItem in db.TRDTCItem.Where(c => c.TRYearID == sourceTRYear.TRYearID))
                    {

                        var item = newTRYear.TRDTCItem_Ext().Where(c => c.CalculationItemID == dtcItem.CalculationItemID).FirstOrDefault();

                        if (item == null) continue;

                        // IsNonMonetary is set through the TRDTCItem navigation on both sides,
                        // while the balances below are set on the items directly.
                        item.TRDTCItem.IsNonMonetary = dtcItem.TRDTCItem.IsNonMonetary;

                        item.ClosingCA = dtcItem.ClosingCA;
                        item.OriginalClosingCA = item.ClosingCA;
                        item.ClosingTB = dtcItem.ClosingTB;
                        item.OriginalClosingTB = item.ClosingTB;

                        item.ClosingRate = dtcItem.ClosingRate;
                        item.OriginalClosingRate = item.ClosingRate;

                        item.OpeningCA = dtcItem.OpeningCA;
                        item.OriginalOpeningCA = item.OpeningCA;
                        item.OpeningTB = dtcItem.OpeningTB;
                        item.OriginalOpeningTB = item.OpeningTB;

                        item.OpeningRate = dtcItem.OpeningRate;
                        item.OriginalOpeningRate = item.OpeningRate;

                        item.FCClosingCA = dtcItem.FCClosingCA;
                        item.OriginalFCClosingCA = item.FCClosingCA;
                        item.FCClosingTB = dtcItem.FCClosingTB;
                        item.OriginalFCClosingTB = item.FCClosingTB;

                        item.FCOpeningCA = dtcItem.FCOpeningCA;
                        item.OriginalFCOpeningCA = item.FCOpeningCA;
                        item.FCOpeningTB = dtcItem.FCOpeningTB;
                        item.OriginalFCOpeningTB = item.FCOpeningTB;

                        // Add throws ArgumentException if two source items share a
                        // DTCItemHeaderID.
                        trDTCMappings.Add(dtcItem.DTCItemHeaderID, item.DTCItemHeaderID);
                    }

                    // Sets the target link for each linked source item by translating both the
                    // item and its linked ID through trDTCMappings. A missing key throws
                    // KeyNotFoundException, and a target item that is not found makes
                    // FirstOrDefault return null, which throws NullReferenceException.
                    foreach (var dtcItem in sourceTRYear.TRDTCItem.Where(c => c.LinkedDTCItemID != null))
                    {
                        newTRYear.TRDTCItem_Ext().Where(c => c.DTCItemHeaderID == trDTCMappings[dtcItem.CalculationItem_Ext.DTCItem_Ext.DTCItemHeaderID]).FirstOrDefault().TRDTCItem.LinkedTRDTCItemID = trDTCMappings[dtcItem.LinkedDTCItemID.Value];
                    }

                    // Target CTC items matching LOG:<target year ID>:% take as LinkedCTCItemID the
                    // mapped ID of the source CTC item that has the same ExcelReference.
                    foreach (var ltci in newTRYear.TRCTCItem_Ext())
                    {
                        if (!CalculationLogic.LikeQuery("LOG:" + newTRYear.TRYearID + ":%", ltci.ExcelReference, System.Convert.ToChar(":"))) continue;

                        var linkedCt = sourceTRYear.TRCTCItem_Ext().Where(c => c.ExcelReference == ltci.ExcelReference).FirstOrDefault();
                        if (linkedCt == null) continue;
                        ltci.LinkedCTCItemID = trCTMappings[linkedCt.CTCItemID];
                    }
                    // Persists the balance changes, DTC links and CTC links before any worksheet
                    // mapping is added.
                    db.SaveChanges();

                    // DTC mappings are translated through trDTCMappings, whose keys here are
                    // DTCItemHeaderIDs.
                    foreach (var dtcMapping in wmappings.Where(c => c.ItemType == "DTC"))
                    {
                        RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                        newMapping.ItemType = "DTC";
                        newMapping.ItemID = trDTCMappings[dtcMapping.ItemID];
                        newMapping.WorksheetRow = dtcMapping.WorksheetRow;
                        newMapping.SignChange = dtcMapping.SignChange;
                        newMapping.Percentage = dtcMapping.Percentage;
                        newMapping.CreatedByUserID = lockInfo.UserID;
                        newMapping.DateCreated = DateTime.Now;
                        newMapping.ModifiedByUserID = lockInfo.UserID;
                        newMapping.DateModified = DateTime.Now;
                        newMapping.CalculationType = "TR";
                        newMapping.CalculationID = newTRYear.TRYearID;
                        db.WorksheetMapping.Add(newMapping);
                    }

                    foreach (var rtcMapping in wmappings.Where(c => c.ItemType == "RTC"))
                    {
                        RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                        newMapping.ItemType = "RTC";
                        newMapping.ItemID = trRTCMappings[rtcMapping.ItemID];
                        newMapping.WorksheetRow = rtcMapping.WorksheetRow;
                        newMapping.SignChange = rtcMapping.SignChange;
                        newMapping.Percentage = rtcMapping.Percentage;
                        newMapping.CreatedByUserID = lockInfo.UserID;
                        newMapping.DateCreated = DateTime.Now;
                        newMapping.ModifiedByUserID = lockInfo.UserID;
                        newMapping.DateModified = DateTime.Now;
                        newMapping.CalculationType = "TR";
                        newMapping.CalculationID = newTRYear.TRYearID;
                        db.WorksheetMapping.Add(newMapping);
                    }

                    // The header with the highest TRRTCHeaderID in the target year is used for
                    // every RTC_HEADER mapping.
                    var newYearRTCHeader = db.TRRTCHeader.Where(c => c.TRYearID == newTRYear.TRYearID).OrderByDescending(c => c.TRRTCHeaderID).FirstOrDefault();
                    foreach (var rtcMapping in wmappings.Where(c => c.ItemType == "RTC_HEADER"))
                    {
                        RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                        newMapping.ItemType = "RTC_HEADER";
                        // Uses the last RTC header stored for the target year. Without one, the
                        // mapping is skipped.
                        if (newYearRTCHeader == null) continue;
                        newMapping.ItemID = (long)newYearRTCHeader.TRRTCHeaderID;
                        newMapping.WorksheetRow = rtcMapping.WorksheetRow;
                        newMapping.SignChange = rtcMapping.SignChange;
                        newMapping.Percentage = rtcMapping.Percentage;
                        newMapping.CreatedByUserID = lockInfo.UserID;
                        newMapping.DateCreated = DateTime.Now;
                        newMapping.ModifiedByUserID = lockInfo.UserID;
                        newMapping.DateModified = DateTime.Now;
                        newMapping.CalculationType = "TR";
                        newMapping.CalculationID = newTRYear.TRYearID;
                        db.WorksheetMapping.Add(newMapping);
                    }

                    // CTC mappings use the pairs built from matching ExcelReference values.
                    foreach (var ctcMapping in wmappings.Where(c => c.ItemType == "CTC"))
                    {
                        RenveFen.Framework.Model.Entities.WorksheetMapping newMapping = new RenveFen.Framework.Model.Entities.WorksheetMapping();
                        newMapping.ItemType = "CTC";
                        newMapping.ItemID = trCTMappings[ctcMapping.ItemID];
                        newMapping.WorksheetRow = ctcMapping.WorksheetRow;
                        newMapping.SignChange = ctcMapping.SignChange;
                        newMapping.Percentage = ctcMapping.Percentage;
                        newMapping.CreatedByUserID = lockInfo.UserID;
                        newMapping.DateCreated = DateTime.Now;
                        newMapping.ModifiedByUserID = lockInfo.UserID;
                        newMapping.DateModified = DateTime.Now;
                        newMapping.CalculationType = "TR";
                        newMapping.CalculationID = newTRYear.TRYearID;
                        db.WorksheetMapping.Add(newMapping);
                    }
                    // One save stores all the worksheet mappings added above.
                    db.SaveChanges();
                },
                failed: x => RenveFen.Framework.Security.LocalInstance.RaiseSessionOnExceptionOccurred(item: (Exception)x)
            );
        }

        /// <summary>
        /// Creates and saves a Currency entity from the code, name and reporting-currency flag of
        /// the given currency, stamped with the lock user, and returns that entity.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.Currency CreateCurrency(IRenveFenDbContext db, RenveFen.Data.Currency currency)
        {
            var lockInfo = LocalInstance.GetFromCurrentThread().XPOListener.LockInfoFor(string.Empty);

            // Built outside the lambda, so the method can return it after DbTransactionHelper
            // finishes.
            var thisCurrency = new RenveFen.Framework.Model.Entities.Currency();

            db.DbTransactionHelper(
                acquireIdentityLock: true,
                callHandleException: true,
                work: x => {
                    thisCurrency.CreatedByUserID = lockInfo.UserID;
                    thisCurrency.DateCreated = DateTime.Now;
                    thisCurrency.ModifiedByUserID = lockInfo.UserID;
                    // DateModified reuses DateCreated, so a new currency has equal stamps.
                    thisCurrency.DateModified = thisCurrency.DateCreated;
                    thisCurrency.CurrencyCode = currency.Code;
                    thisCurrency.CurrencyName = currency.Name;
                    thisCurrency.IsReportingCurrency = currency.IsReportingCurrency;
                    db.Currency.Add(thisCurrency);
                    db.SaveChanges();
                }
            );

            return thisCurrency;
        }

        /// <summary>
        /// Adds the given IntegrationDefinition as it stands and saves it inside
        /// DbTransactionHelper; no user or date fields are set here.
        /// </summary>
        public static void CreateIntegrationDefintion(IRenveFenDbContext db, RenveFen.Framework.Model.Entities.IntegrationDefinition integrationDefintion)
        {
            db.DbTransactionHelper(
                acquireIdentityLock: true,
                callHandleException: true,
                work: x => {
                    db.IntegrationDefinition.Add(integrationDefintion);
                    db.SaveChanges();
                }
            );
        }
    }
}
