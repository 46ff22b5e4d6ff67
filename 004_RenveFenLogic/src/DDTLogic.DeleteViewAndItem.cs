using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Attributes;
using System.Data.Entity;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        [LogTraceMethod(TraceLevel.Verbose, TraceLevel.Verbose)]
        public static async Task DeleteDDTView(IRenveFenDbContext db, int viewId, LockInfo lockInfo)
        {
            var ddtView = await db.DDTView.Include(x => x.DDTHeader)
                .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                .Include(x => x.DDTItem.Select(y => y.CalculationItem.DDTItem))
                .Include(x => x.DDTMapping)
                .SingleAsync(x => x.DDTViewID == viewId);

            // A header must keep at least one view, so deleting the last one is refused before
            // anything is removed.
            if (db.DDTView.Count(x => x.DDTHeaderID == ddtView.DDTHeaderID) == 1)
                throw new InvalidOperationException("You cannot delete the only view.");

            if (ddtView.UseForJournals)
                throw new InvalidOperationException("You cannot delete the view being used to drive the journals.");

            // A calculation item is deleted along with the view only when all its DDT items belong
            // to this view; one shared with another view's item is kept. The same item reached by
            // several DDT items here is listed once.
            var ddtItems = new List<CalculationItem>(ddtView.DDTItem.Select(x => x.CalculationItem).Distinct());
            ddtItems = new List<CalculationItem>(ddtItems.Where(x => x.DDTItem.All(d => ddtView.DDTItem.Contains(d))));

            // The mappings are copied to a new list before RemoveRange, because removing them
            // detaches them from the navigation collection being read.
            var ddtMappings = new List<DDTMapping>(ddtView.DDTMapping);
            db.DDTMapping.RemoveRange(ddtMappings);
            db.DDTItem.RemoveRange(ddtView.DDTItem);
            db.CalculationItem.RemoveRange(ddtItems);
            db.DDTView.Remove(ddtView);
            await db.SaveChangesAsync();
        }

        [LogTraceMethod(TraceLevel.Verbose, TraceLevel.Warning)]
        public static async Task DeleteItem(IRenveFenDbContext db, int currentItemId, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so the finally block only runs once the lock
            // is held, and a failed lock never reaches the one-off release.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var ddtItem = db.DDTItem.Include(x => x.CalculationItem)
                    .Include(x => x.DDTMapping)
                    .Include(x => x.DDTView.DDTHeader)
                    .Single(x => x.DDTItemID == currentItemId);

                // The tax period is read before the item is removed, because the recalculation
                // after the save needs it and the item is gone by then.
                int taxPeriodId = ddtItem.DDTView.DDTHeader.TaxPeriodID;

                if (ddtItem.DDTMapping.Count > 0)
                {
                    // The mappings are copied first, because removing one from the context also
                    // removes it from ddtItem.DDTMapping, which would change the collection during
                    // the foreach.
                    var ddtMappings = new List<DDTMapping>();
                    foreach (var mapping in ddtItem.DDTMapping)
                        ddtMappings.Add(mapping);
                    foreach (var mapping in ddtMappings)
                        db.DDTMapping.Remove(mapping);
                }

                // The count runs against the database before the save, so it still includes this
                // item. A count of 1 means no other DDT item uses the calculation item.
                if (db.DDTItem.Count(x => x.CalculationItemID == ddtItem.CalculationItemID) == 1)
                    db.CalculationItem.Remove(ddtItem.CalculationItem);

                db.DDTItem.Remove(ddtItem);
                await db.SaveChangesAsync();

                // Recalculation runs only after the save, so it sees the item and its mappings as
                // already removed.
                await CalculationLogic.CalculateDDT(db, taxPeriodId, lockInfo);
            }
            finally
            {
                // A one-off lock is released even when the delete or the recalculation throws.
                // Other locks are left for their holder to release.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#if NOT_YET_COMPILING // written for another DDTMappingDataDto (DDTMappingDto/ActiveItems/ChosenItems/OtherItems), DTCItemDto, DTCItem.DTCView, CalculationGroup.CalcType exist nowhere; its other copies are DDTLogic.PrevYearValuesAndApproval.cs and DDTLogic.SaveMappings.cs
        [LogTraceMethod(TraceLevel.Verbose, TraceLevel.Warning)]
        public static async Task<DDTMappingDataDto> GetDDTMappingData(IRenveFenDbContext db, DDTMappingDataDto data, int viewId)
        {
            // Get all active DTC items that are not payroll tax, including their journals
            var dtcItems = await db.DTCItem.Include(x => x.DTCView)
                .Include(x => x.DTCView.DTCHeader)
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationGroup.CalcType.CalculationCategory)
                .Include(x => x.Journal)
                .Include(x => x.LTDJournal)
                .Include(x => x.DTCItemAttributeValue)
                .Where(x => x.Active == true
                            && x.DTCView.DTCHeader.Active == true
                            && x.DTCView.Active == true
                            && x.DTCView.TaxPeriodID == viewId
                            && x.CalculationGroup.PayrollTax == false
                            && x.DTCItemID != data.DDTMappingDto.DTCItemID)
                .OrderBy(x => x.DTCView.DTCHeader.DTCHeaderName)
                .ThenBy(x => x.CalculationGroup.CalculationGroupDescription)
                .ToListAsync();

            // Get all active DTC payroll tax items
            var dtcTaxItems = await db.DTCItem.Include(x => x.DTCView)
                .Include(x => x.DTCView.DTCHeader)
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationGroup.CalcType.CalculationCategory)
                .Include(x => x.Journal)
                .Include(x => x.DTCItemAttributeValue)
                .Where(x => x.Active == true
                                && x.DTCView.DTCHeader.Active == true
                                && x.DTCView.Active == true
                                && x.DTCView.TaxPeriodID == viewId
                                && x.CalculationGroup.PayrollTax == true
                                && x.DTCItemID != data.DDTMappingDto.DTCItemID)
                .OrderBy(x => x.DTCView.DTCHeader.DTCHeaderName)
                .ThenBy(x => x.CalculationGroup.CalculationGroupDescription)
                .ToListAsync();

            // for all active DTC items loaded, check if it has an item which maps to the current ddt item
            // if so remove it from the active item list and add it to the chosen item list
            List<DTCItem> dtcItemsChosen = new List<DTCItem>();
            foreach (var dtcItem in dtcItems)
            {
                if (dtcItem.DDTMapping.Where(y => y.DDTItemID == data.DDTMappingDto.DDTItemID).Any())
                {
                    // DDTMapping is cut down to the mappings for the current DDT item, so only
                    // those go into the DTO.
                    dtcItem.DDTMapping = dtcItem.DDTMapping.Where(y => y.DDTItemID == data.DDTMappingDto.DDTItemID).ToList();
                    dtcItemsChosen.Add(dtcItem);
                }
            }
            // Chosen items are removed from the active list, so each item appears in only one of
            // the two lists.
            dtcItems = dtcItems.Except(dtcItemsChosen).ToList();

            foreach (var dtcItem in dtcTaxItems)
            {
                if (dtcItem.DDTMapping.Where(y => y.DDTItemID == data.DDTMappingDto.DDTItemID).Any())
                {
                    dtcItem.DDTMapping = dtcItem.DDTMapping.Where(y => y.DDTItemID == data.DDTMappingDto.DDTItemID).ToList();
                    dtcItemsChosen.Add(dtcItem);
                }
            }
            // Chosen payroll tax items go to ChosenItems and are removed from OtherItems.
            dtcTaxItems = dtcTaxItems.Except(dtcItemsChosen).ToList();

            var mapDto = Mapper.Map<List<DTCItemDto>>(dtcItems);
            data.ActiveItems = mapDto;
            mapDto = Mapper.Map<List<DTCItemDto>>(dtcItemsChosen);
            data.ChosenItems = mapDto;
            mapDto = Mapper.Map<List<DTCItemDto>>(dtcTaxItems);
            data.OtherItems = mapDto;
            return data;
        }
#endif
    }
}
