using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        private static readonly LoggerAdapter _Log = LogManagerAdapter.GetLogger(typeof(DDTLogic));
        #region GET

        #region GetDDTMappingData
#if NOT_YET_COMPILING // another model: CalcItemType exists nowhere; the other copies DDTLogic.DeleteViewAndItem.cs/DDTLogic.PrevYearValuesAndApproval.cs are other models too
        public static async Task<DDTMappingDataDto> GetDDTMappingData(IRenveFenDbContext db, int viewId)
        {
            using (_Log.EnterExitLog())
            {
                // DTC_A -> DDT_A (FS - Financial Statements - handled in VML)
                // DTC_B -> DDT_A (Treatment of a non-deductible provision - handled as a UDT) - not needed for now as DTC_B is not mappable by users
                // DTC_C -> DDT_C (Treatment of a non-deductible expense - handled as a UDT)
                // DTC_C -> DDT_B (150% additional deduction - Research and Development activities - reported in RenveFenv4 using UDT and SpecialRule)

                List<string> mappableDTCGroups = new List<string> { CalcItemType.DTC_A.ToString(), CalcItemType.DTC_C.ToString() };
                List<string> targetDDTGroups = new List<string> { CalcItemType.DDT_B.ToString(), CalcItemType.DDT_C.ToString() };

                // Source items are limited to the tax period of the view's DDT header. If viewId
                // matches no view, the subquery yields null and no source items are returned.
                var sourceDTCItems = await db.DTCItem
                    .Include(x => x.CalculationGroup)
                    .Include(x => x.CalculationItem)
                    .Where(x => mappableDTCGroups.Contains(x.CalculationGroup.GroupCode) && x.CalculationItem != null && x.CalcHeader.TaxPeriodId == db.DDTView.FirstOrDefault(y => y.DDTViewID == viewId).DDTHeader.TaxPeriodID)
                    .OrderBy(x => x.CalculationGroup.Sequence)
                    .ThenBy(x => x.CalculationItem.Sequence)
                    .ToListAsync();

                var targetDDTItems = db.DDTItem
                    .Include(x => x.CalculationGroup)
                    .Include(x => x.CalculationItem)
                    .Where(x => x.DDTViewID == viewId && x.CalculationItem != null && targetDDTGroups.Contains(x.CalculationGroup.GroupCode))
                    .OrderBy(x => x.CalculationGroup.Sequence)
                    .ThenBy(x => x.CalculationItem.Sequence)
                    .ToList();

                // All mappings of the view are loaded once and then split by which reference
                // column is set, so a row can appear in both current-year and previous-year lists.
                var mappings = db.DDTMapping.Where(x => x.DDTViewID == viewId).ToList();

                return new DDTMappingDataDto
                {
                    SourceDTCItems = sourceDTCItems.Select(x => new CalculationItemDto(x.DTCItemID, x.CalculationGroup.DisplayText, x.CalculationItem.DisplayText)).ToList(),
                    TargetDDTItems = targetDDTItems.Select(x => new CalculationItemDto(x.DDTItemID, x.CalculationGroup.DisplayText, x.CalculationItem.DisplayText)).ToList(),
                    SourceDTCCalculationGroupsSequence = sourceDTCItems.Select(x => x.CalculationGroup).Distinct().ToDictionary(x => x.DisplayText, y => y.Sequence),
                    SourceDTCCalculationItemsSequence = sourceDTCItems.Select(x => x.CalculationItem).Distinct().ToDictionary(x => x.DisplayText, y => y.Sequence),
                    TargetDDTCalculationGroupsSequence = targetDDTItems.Select(x => x.CalculationGroup).Distinct().ToDictionary(x => x.DisplayText, y => y.Sequence),
                    TargetDDTCalculationItemsSequence = targetDDTItems.Select(x => x.CalculationItem).Distinct().ToDictionary(x => x.DisplayText, y => y.Sequence),
                    CurrentYearMappings = mappings.Where(x => x.DTCItemID.HasValue).Select(x => new ItemMappingDto(x.DDTMappingID, x.DTCItemID.Value, x.DDTItemID)).ToList(),
                    PreviousYearMappings = mappings.Where(x => x.PreviousDTCItemID.HasValue).Select(x => new ItemMappingDto(x.DDTMappingID, x.PreviousDTCItemID.Value, x.DDTItemID)).ToList(),
                };
            }
        }
#endif
        #endregion
        #endregion GET

        #region PUT

        #region SaveMappings
#if NOT_YET_COMPILING // another model: ItemMappingDto.DDTItemID/DTCItemID/DDTMappingID, DDTMapping.HandlingLevel/Origin/OverriddenAt/OverriddenBy, MappingOrigin, DateUtils, TextConstants, GridResult.AddSuccess, db.TransferLock/GetActiveUser exist nowhere
        public static GridResult SaveMappings(IRenveFenDbContext db, int viewId, IEnumerable<ItemMappingDto> add, IEnumerable<ItemMappingDto> edit, IEnumerable<ItemMappingDto> delete, LockInfo lockInfo, params string[] roles)
        {
            using (_Log.EnterExitLog())
            {
                _Log.Debug($"{ nameof(viewId) }: { viewId }");

                GridResult gridResult = new GridResult();

                var entity1 = db.DDTView.FirstOrDefault(w => w.DDTViewID == viewId);
                // The lock is transferred before any change is staged, and SaveChanges below
                // receives the same lockInfo and roles.
                db.TransferLock(entity1, lockInfo, roles);

                // apply 'Add', 'Edit' and 'Delete' options
                foreach (var item in add)
                {
                    var entity = new DDTMapping();
                    entity.DDTViewID = viewId;
                    entity.DDTItemID = item.DDTItemID;
                    entity.DTCItemID = item.DTCItemID;
                    // Links added by the user are still tagged with the AUTO handling level and
                    // origin, the same values the previous-year copy writes.
                    entity.HandlingLevel = "DDT_MAPPING_AUTO";
                    entity.Origin = MappingOrigin.AUTO.ToString();
                    entity.OverriddenAt = DateUtils.GetCurrentDateTime();
                    entity.OverriddenBy = db.GetActiveUser().UserID;
                    db.DDTMapping.Add(entity);

                    // The target DDT item is switched on and pointed at its source DTC item, so
                    // removing a mapping below does not undo these two fields.
                    var entity2 = db.DDTItem.FirstOrDefault(w => w.DDTItemID == item.DDTItemID);
                    entity2.IsActive = true;
                    entity2.RefSrcDtcItemID = item.DTCItemID;

                    gridResult.AddSuccess(TextConstants.ObjectDocumentMappingAdded);
                }

                foreach (var item in edit)
                {
                    // Edit only repoints DTCItemID and restamps the override, leaving
                    // PreviousDTCItemID and the DDT item as they were.
                    var entity = db.DDTMapping.FirstOrDefault(x => x.DDTMappingID == item.DDTMappingID);
                    entity.DTCItemID = item.DTCItemID;
                    entity.OverriddenAt = DateUtils.GetCurrentDateTime();
                    entity.OverriddenBy = db.GetActiveUser().UserID;

                    gridResult.AddSuccess(TextConstants.ObjectDocumentMappingUpdated);
                }

                foreach (var item in delete)
                {
                    var entity = db.DDTMapping.FirstOrDefault(x => x.DDTMappingID == item.DDTMappingID);
                    // Delete removes only the mapping row and adds no success message to the
                    // result.
                    db.DDTMapping.Remove(entity);
                }

                _Log.Debug($"Saving DDT mappings for {nameof(viewId)}: {viewId}");

                // All adds, edits and deletes are saved in one SaveChanges call, so they are
                // committed together.
                db.SaveChanges(lockInfo, roles);

                return gridResult;
            }
        }
#endif
        #endregion

        #region CopyMappingFromPreviousYear
#if NOT_YET_COMPILING // calls UpdateDdtMapping (above, another model)
        public static async Task<string> CopyMappingFromPreviousYear(IRenveFenDbContext db, int viewId, bool mapFromPreviousDTC, LockInfo lockInfo, params string[] roles)
        {
            using (_Log.EnterExitLog())
            {
                // past year period number (e.g. 2021.4)
                var currentDDTView = await db.DDTView.Include(x => x.DDTHeader.TaxPeriod).FirstOrDefaultAsync(x => x.DDTViewID == viewId);
                // The previous-year period number is the TaxYear of the current-IS period sharing
                // the view's display text, joined with the Final quarter value, e.g. TaxYear 2021
                // gives "2021.4" when Final is 4. FirstAsync throws if no such period exists.
                string previousYearPeriodNumber = await db.TaxPeriod
                    .Where(x => x.IsCurrentIS && x.DisplayText == currentDDTView.DDTHeader.TaxPeriod.DisplayText)
                   .Select(x => x.TaxYear)
                   .FirstAsync() + "." + (int)TaxQuarterIS.Final;

                // past year DTCView
                var pastYearDTCView = db.DTCView.FirstOrDefault(x => x.DTCView40.TaxPeriodNumber == previousYearPeriodNumber);

                // A null return means no past-year views were found, so there is nothing to copy
                // and no change is made.
                if (pastYearDTCView == null)
                    return null;

                // past year DDTView
                var pastYearDDTViews = db.DDTView.Where(x => x.DDTView40.DDTView.TaxPeriodNumber == previousYearPeriodNumber);

                // found best approximation of past year view - prefer the one utilized by the user, else take the last calculated
                var pastYearDDTView = pastYearDDTViews.Where(x => x.InUse == true).FirstOrDefault() ?? pastYearDDTViews.OrderByDescending(x => x.CalculatedAt).FirstOrDefault();

                if (pastYearDDTView == null)
                    return null;

                var lastPastYearDTCViewDTCItems = await db.DTCItem.Where(x => x.DTCViewID == pastYearDTCView.DTCViewID).ToListAsync();
                var lastPastYearDDTViewDDTItems = await db.DDTItem.Where(x => x.DDTViewID == pastYearDDTView.DDTViewID).ToListAsync();

                // existing mappings for update
                var unchangedPreviousDTCItemMappings = await db.DDTMapping.Where(x => x.DDTViewID == viewId && x.PreviousDTCItemID != null).ToListAsync();
                // Both lists are loaded before the loop; a mapping created inside
                // UpdateDdtMapping is added to the list passed in, so it is found again for a
                // later item with the same DDTItemID.
                var unchangedDTCItemMappings = await db.DDTMapping.Where(x => x.DDTViewID == viewId && x.DTCItemID != null).ToListAsync();

                foreach (var pastYearDDTItem in lastPastYearDDTViewDDTItems)
                {
                    // if the past year ddt item is present (using CalculationItemID - ignore consecutive items e.g. 28a and 28b)
                    if (pastYearDDTItem.CalculationItemID != null && db.DDTItem.Any(x => x.DDTViewID == viewId && x.CalculationItemID == pastYearDDTItem.CalculationItemID))
                    {
                        // Any() has already confirmed a match, so First cannot throw; if several
                        // items share the CalculationItemID, only the first one is mapped.
                        var currentYearDdtItem = db.DDTItem.First(x => x.DDTViewID == viewId && x.CalculationItemID == pastYearDDTItem.CalculationItemID);

                        // This is the past-year DTC item the past-year DDT item was linked to. It
                        // is null when the linked item lies outside the chosen past-year DTC view.
                        var pastYearMapping = lastPastYearDTCViewDTCItems.FirstOrDefault(x => x.DTCItemID == pastYearDDTItem.RefSrcDtcItemID);

                        // past year mapping to RenveFenv4 DTC_A or DTC_C item
                        if (pastYearDDTItem.RefSrcDtcItemID != null && (mapFromPreviousDTC && pastYearMapping != null || !mapFromPreviousDTC && pastYearMapping?.CalculationItemID == pastYearDDTItem.CalculationItemID))
                        {
                            // look at its CalculationItemID e.g. C_7f; find all RenveFenv5 DTCItems with the same CalculationItemID
                            // in case all DTCItems are manually entered, do not do the search based on CalculationItemID (assigned by user manually)
                            var currentYearDtcItems = db.DTCItem.Where(x => x.DTCView.DTCView40.IsCurrentIS && x.CalcHeader.TaxPeriodId == currentDDTView.DDTHeader.TaxPeriod.TaxPeriodID && x.CalculationItemID == pastYearMapping.CalculationItemID && x.EntryType != CalcEntryType.Modification.ToString()).ToList();

                            // Which mapping list is passed decides what gets repointed: with
                            // mapFromPreviousDTC it holds mappings keyed by PreviousDTCItemID,
                            // otherwise mappings keyed by DTCItemID.
                            var result = UpdateDdtMapping(db, viewId, currentYearDdtItem, currentYearDtcItems, mapFromPreviousDTC ? unchangedPreviousDTCItemMappings : unchangedDTCItemMappings, lockInfo, roles);

                            if (result != null)
                                return result;
                        }
                        else // past year mapping to UDT/SpecialRule item
                        {
                            if (pastYearDDTItem.RefSrcDtcItemID == null)
                            {
                                // A past-year DDT item with no RefSrcDtcItemID leaves
                                // pastYearMapping null here, so this lookup uses the
                                // CalculationItemID of the past-year DDT item itself.
                                var currentYearDDTItems = await db.DDTItem.Where(x => x.DDTView.DDTView40.IsCurrentIS && x.DDTHeader.TaxPeriodID == currentDDTView.DDTHeader.TaxPeriod.TaxPeriodID && x.CalculationItemID == pastYearDDTItem.CalculationItemID).ToListAsync();

                                var result = UpdateDdtMapping(db, viewId, currentYearDdtItem, currentYearDDTItems, mapFromPreviousDTC ? unchangedPreviousDTCItemMappings : unchangedDTCItemMappings, lockInfo, roles);

                                if (result != null)
                                    return result;
                            }
                            else
                            {
                                if (pastYearDDTItem.CalculationGroup.GroupCode == CalcItemType.DDT_B.ToString())
                                {
                                    // Candidates are filtered by the previous-year period number
                                    // on the view and by the current tax period on the header, and
                                    // must match the group code of the past-year item.
                                    var srcCalculationItemID = pastYearMapping?.CalculationItemID ?? db.DTCItem.Where(d => d.DTCItemID == pastYearDDTItem.RefSrcDtcItemID).Select(d => d.CalculationItemID).FirstOrDefault();
                                    var currentYearDDTItems = db.DDTItem
                                        .Include(x => x.DDTView)
                                        .Include(x => x.DDTHeader)
                                        .Include(x => x.CalculationItem)
                                        .Include(x => x.CalculationGroup)
                                        .Where(x => x.DDTView.DDTView40.DDTView.TaxPeriodNumber == previousYearPeriodNumber &&
                                                    x.DDTHeader.TaxPeriodID == currentDDTView.DDTHeader.TaxPeriod.TaxPeriodID &&
                                                    x.CalculationItemID == srcCalculationItemID &&
                                                    x.CalculationGroup.GroupCode == pastYearDDTItem.CalculationGroup.GroupCode).ToList();

                                    var result = UpdateDdtMapping(db, viewId, currentYearDdtItem, currentYearDDTItems, mapFromPreviousDTC ? unchangedPreviousDTCItemMappings : unchangedDTCItemMappings, lockInfo, roles);

                                    if (result != null)
                                        return result;
                                }
                                else
                                {
                                    // Any DDT group other than DDT_B reaching this branch stops
                                    // the whole copy. Mappings already saved for earlier items
                                    // stay saved.
                                    throw new NotImplementedException($"{nameof(GetDDTMappingData)}: not implemented for item with due date (RefSrcDdtItemID: '{ pastYearDDTItem.RefSrcDtcItemID })");
                                }
                            }
                        }
                    }
                }
                return null;
            }
        }
#endif

#if NOT_YET_COMPILING // another model: CalcItemBase (a base of DTCItem/DDTItem carrying DTCItemID) exists nowhere
        private static string UpdateDdtMapping(IRenveFenDbContext db, int viewId, DDTItem currentYearDdtItem, IEnumerable<CalcItemBase> currentYearSrcItems, IList<DDTMapping> existingDdtMappings, LockInfo lockInfo, params string[] roles)
        {
            // Branches on how many current-year source items matched. Zero drops any existing
            // mapping for the target DDT item, one creates or repoints it, and two or more leave
            // the mappings untouched and return an error message, skipping the save.
            switch (currentYearSrcItems.Count())
            {
                case 0:
                    var existingDdtMapping = existingDdtMappings.FirstOrDefault(x => x.DDTItemID == currentYearDdtItem.DDTItemID);

                    if (existingDdtMapping != null)
                        db.DDTMapping.Remove(existingDdtMapping);

                    break;
                case 1:
                    var entity = existingDdtMappings.FirstOrDefault(x => x.DDTItemID == currentYearDdtItem.DDTItemID);

                    if (entity != null)
                    {
                        // Update the itemRef
                        if (entity.PreviousDTCItemID != null)
                            entity.PreviousDTCItemID = currentYearSrcItems.First().DTCItemID;

                        if (entity.DTCItemID != null)
                            entity.DTCItemID = currentYearSrcItems.First().DTCItemID;
                    }
                    else
                    {
                        // Create a new entry
                        var newEntity = new DDTMapping();
                        newEntity.DDTViewID = viewId;
                        newEntity.DDTItemID = currentYearDdtItem.DDTItemID;
                        newEntity.HandlingLevel = "DDT_MAPPING_AUTO";
                        newEntity.Origin = MappingOrigin.AUTO.ToString(); ;
                        newEntity.OverriddenAt = DateUtils.GetCurrentDateTime();
                        newEntity.OverriddenBy = db.GetActiveUser().UserID;
                        // New copied mappings always store the source in PreviousDTCItemID, never
                        // in DTCItemID, so GetDDTMappingData lists them under
                        // PreviousYearMappings.
                        newEntity.PreviousDTCItemID = currentYearSrcItems.First().DTCItemID;

                        db.DDTMapping.Add(newEntity);
                        existingDdtMappings.Add(newEntity);
                    }


                    break;
                default:
                    // The message becomes the return value of CopyMappingFromPreviousYear and ends
                    // the copy for the remaining items.
                    var result = $"Wrong count of pastYearSrcItems: '{ currentYearSrcItems.Count() }', expected: 1.";

                    _Log.Error(result);
                    return result;
            }
            // Saving here after each target item means items handled before a later error return
            // stay persisted; the copy is not all-or-nothing.
            db.SaveChanges(lockInfo, roles);
            return null;
        }
#endif
        #endregion
        #endregion
    }
}
