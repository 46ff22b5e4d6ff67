using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
        public static async Task MoveItemDown(
      IRenveFenDbContext db, int trYearID, long calculationItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            // Holds any failure from the try block so the one-off lock can still be released
            // before the error is passed on.
            Exception exSave = null;
            try
            {
                TRRTCHeader trrtcHeader = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYearID);
                List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, trrtcHeader.TRRTCHeaderID);
                CalculationItem selected = calculationItems.FilterItem(calculationItemID);
                List<CalculationItem> list = calculationItems
                  .FilterByGroup(selected.CalculationGroupID)
                  .OrderBy(ci => ci.Sequence)
                  .ToList();
                // A group with a single item has nothing to swap with, so nothing is renumbered or
                // saved.
                if (list.Count != 1)
                {
                    DatabaseSelector.SelectTRRTCItems(db, trrtcHeader.TRRTCHeaderID);
                    DatabaseSelector.SelectCalculationGroup(db, selected.CalculationGroupID);
                    DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID)
                      .FilterByType("TRRTCC");
                    List<CalculationItem> calculationItemList = new List<CalculationItem>();
                    foreach (var ci in list)
                        calculationItemList.Add(ci);
                    // The position comes from the list sorted by Sequence, so "down" means one
                    // place later in sequence order.
                    int index = calculationItemList.IndexOf(selected);
                    calculationItemList.RemoveAt(index);
                    calculationItemList.Insert(Math.Min(index + 1, calculationItemList.Count), selected);
                    // The whole group is renumbered from 1 in its new order, not just the two
                    // swapped items. For example, sequences 10, 20, 30 with the middle item moved
                    // down become 1 for the first, 2 for the old third and 3 for the moved item.
                    for (int i = 0; i < calculationItemList.Count; ++i)
                    {
                        CalculationItem item = calculationItemList[i];
                        InitHelper.ProxyWithCopyBack(item, ci => { ci.Sequence = i + 1; });
                    }
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                exSave = ex;
            }
            // The lock is released before any captured failure is rethrown, so a failed move never
            // leaves a one-off screen lock behind.
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            // Capture(...).Throw() rethrows the original exception with its original stack trace,
            // not one that starts here.
            if (exSave != null)
                ExceptionDispatchInfo.Capture(exSave).Throw();
        }

        public static async Task MoveItemUp(
          IRenveFenDbContext db, int trYearID, long calculationItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exSave = null;
            try
            {
                TRRTCHeader trrtcHeader = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYearID);
                List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, trrtcHeader.TRRTCHeaderID);
                CalculationItem selected = calculationItems.FilterItem(calculationItemID);
                List<CalculationItem> list = calculationItems
                  .FilterByGroup(selected.CalculationGroupID)
                  .OrderBy(ci => ci.Sequence)
                  .ToList();
                if (list.Count != 1)
                {
                    DatabaseSelector.SelectTRRTCItems(db, trrtcHeader.TRRTCHeaderID);
                    DatabaseSelector.SelectCalculationGroup(db, selected.CalculationGroupID);
                    DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID)
                      .FilterByType("TRRTCC");
                    List<CalculationItem> calculationItemList = new List<CalculationItem>();
                    foreach (var ci in list)
                        calculationItemList.Add(ci);
                    // Moving up puts the item one place earlier in the group's Sequence order.
                    int index = calculationItemList.IndexOf(selected);
                    calculationItemList.RemoveAt(index);
                    calculationItemList.Insert(Math.Max(index - 1, 0), selected);
                    // Every item in the group is marked Changed, so all of their sequences are
                    // written in one save.
                    for (int i = 0; i < calculationItemList.Count; ++i)
                    {
                        CalculationItem item = calculationItemList[i];
                        InitHelper.ProxyWithCopyBack(item, ci => { ci.Sequence = i + 1; });
                    }
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                exSave = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exSave != null)
                ExceptionDispatchInfo.Capture(exSave).Throw();
        }

        public static async Task UpdateCalculationGroup(
          IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock has to be obtained before the try block. If it fails, no lock release is
            // attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exSave = null;
            try
            {
                // Each cell is saved on its own. If a later cell fails, earlier cells stay saved
                // and only the remaining ones are skipped.
                foreach (var cell in cellValues)
                {
                    CalculationGroup calculationGroup = DatabaseSelector.TrackCalculationGroup(db, (int)cell.GroupCalculationID);
                    // The change goes through LogChange with the transaction and user, so the
                    // colour update is logged against this group.
                    LogLogic.LogChange(db.TransactionID, calculationGroup.CalculationGroupID, lockInfo.UserID, calculationGroup, ci => ci.Color = cell.Color);
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                exSave = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exSave != null)
                ExceptionDispatchInfo.Capture(exSave).Throw();
        }
#if NOT_YET_COMPILING // another program: CalculationGroup.GroupCalPasswordProtected and XmlDataGridMultiplePaste.Checked exist nowhere; no caller
        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        public static async Task UpdateGroupCalCellsProtected(
          IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exSave = null;
            try
            {
                // Each cell is saved on its own, so a failure keeps the groups updated before it.
                foreach (var cell in cellValues)
                {
                    CalculationGroup calculationGroup = DatabaseSelector.TrackCalculationGroup(db, (int)cell.GroupCalculationID);
                    // The flag is only assigned when it differs from the stored value, so a cell
                    // that matches the current setting leaves the group untouched.
                    LogLogic.LogChange(db.TransactionID, calculationGroup.CalculationGroupID, lockInfo.UserID, calculationGroup, ci => { if (calculationGroup.GroupCalPasswordProtected != cell.Checked) ci.GroupCalPasswordProtected = cell.Checked; });
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                exSave = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exSave != null)
                ExceptionDispatchInfo.Capture(exSave).Throw();
        }
#endif
    }
}
