using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
#if OTHER_VERSION // the same logger is declared in CTCLogic.SetCICRateAndFixedRebate.cs (built)
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CTCLogic));
#endif

        public static async Task UpdateCalculationGroup(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if acquiring it fails, the finally block does
            // not run and no screen lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                foreach (XmlDataGridMultiplePaste cell in cellValues)
                {
                    CalculationType CTC = DatabaseSelector.SelectCalculationTypeByCode(db, "CTC");
                    CalculationGroup calcGroup = DatabaseSelector.TrackCalculationGroup(db, cell.GroupID);

                    CalcHeader calculation = await DatabaseSelector.SelectCalcHeader(db, cell.CalcHeaderID);
                    List<CalculationItem> items = FetchHelper.SelectCalculationItemsCTCByHeader(db, cell.CalcHeaderID);
                    CalcHeader changed = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, cell.CalcHeaderID);

                    // The group is looked up under the previous calc header, not the current one.
                    // Whether it has a creating user decides if the pasted change needs a new
                    // group.
                    CalculationGroup selected = FetchHelper.SelectCalculationGroupsCTCByHeader(db, changed.Id).FilterItem(cell.GroupID);

                    // oldGroupId and newGroupId start equal. They differ only when a new group is
                    // created, and both are passed to the comment rename below.
                    int oldGroupId = cell.GroupID;
                    int newGroupId = cell.GroupID;

                    // Checks whether a new calculation group must be made
                    if (selected.CreatedByUserID != 0)
                    {
                        LogLogic.LogChange(db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID, calcGroup, LogLogic.WriteToChangeLog);
                        CalculationGroup newCalcGroup = db.CalculationGroup.Create();
                        LogLogic.LogChange(db.TransactionID, newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, LogLogic.WriteToChangeLog);
                        // The new group's id is read right after Create, before any save.
                        // Everything moved below is tied to this id.
                        newGroupId = newCalcGroup.CalculationGroupID;

                        // Because the group has been changed, we also need to update the calculation items
                        foreach (CalculationItem calcItem in items)
                        {
                            // Only items still in the pasted group are proxied. Items in other
                            // groups of the same header stay untouched.
                            if (calcItem.CalculationGroupID == cell.GroupID)
                            {
                                InitHelper.ProxyWithCopyBack(calcItem, InitHelper.CreateCalculationItemProxy, CalculationItemLogic.LogCalculationItem);
                            }
                        }

                        // Because the group has been changed, we also need to update the ctc items
                        foreach (CTCItem ctcItem in DatabaseSelector.SelectCTCItems(db, cell.CalcHeaderID))
                        {
                            if (ctcItem.CalculationGroupID == cell.GroupID)
                            {
                                InitHelper.ProxyWithCopyBack(ctcItem, InitHelper.CreateCTCItemProxy, CTCLogic.LogCTCItem);
                            }
                        }

                        // Because the group has been changed, we also need to update the calccomments
                        foreach (CalcComment comment in DatabaseSelector.SelectCalcCommentsByTaxPeriodAndCalcType(db, calculation.TaxPeriodId, CTC.CalculationTypeID))
                        {
                            if (comment.CalculationGroupID == cell.GroupID)
                            {
                                InitHelper.ProxyWithCopyBack(comment, InitHelper.CreateCalcCommentProxy, CalcCommentLogic.LogCalcComment);
                            }
                        }

                        // Because the group has been changed, we also need to update the calcdocmentitems
                        foreach (CalcDocumentItem docItem in DatabaseSelector.SelectCalcDocumentItemsByTaxPeriodAndCalcType(db, calculation.TaxPeriodId, CTC.CalculationTypeID))
                        {
                            if (docItem.CalculationGroupID == cell.GroupID)
                            {
                                InitHelper.ProxyWithCopyBack(docItem, InitHelper.CreateCalcDocumentItemProxy, CalcDocumentItemLogic.LogCalcDocumentItem);
                            }
                        }

                        // Because the group has been changed, we also need to update the calcreviewcomments
                        foreach (CalcReviewComment comment in DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, calculation.TaxPeriodId, CTC.CalculationTypeID))
                        {
                            if (comment.CalculationGroupID == cell.GroupID)
                            {
                                InitHelper.ProxyWithCopyBack(comment, InitHelper.CreateCalcReviewCommentProxy, CalcReviewCommentLogic.LogCalcReviewComment);
                            }
                        }

                        // Because the group has been changed, we also need to update the provislinemode
                        foreach (ProvCTCLineMode line in DatabaseSelector.SelectProvCTCLineModesByCalculationGroup(db, (int)cell.GroupCalculationID))
                        {
                            if (line.CalculationGroupID == cell.GroupID)
                            {
                                InitHelper.ProxyWithCopyBack(line, InitHelper.CreateProvCTCLineModeProxy, ProvCTCLineModeLogic.LogProvCTCLineMode);
                            }
                        }

                        // Because the group has been changed, we also need to update the provisctcitem
                        foreach (ProvCTCItem item in DatabaseSelector.SelectProvCTCItemsByCalculationGroup(db, (int)cell.GroupCalculationID))
                        {
                            if (item.CalculationGroupID == cell.GroupID)
                            {
                                InitHelper.ProxyWithCopyBack(item, InitHelper.CreateProvCTCItemProxy, ProvCTCItemLogic.LogProvCTCItem);
                            }
                        }

                        // Changes are saved before the new group is tracked, so the tracked entity
                        // and the logged change that follow refer to the stored group.
                        await db.SaveChangesAsync();
                        calcGroup = DatabaseSelector.TrackCalculationGroup(db, newGroupId);
                    }

                    LogLogic.LogChange(db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID, calcGroup, LogLogic.WriteToChangeLog);

                    await db.SaveChangesAsync();

                    // The rename runs after the save for every cell. When no new group was made,
                    // old and new ids are equal.
                    CommentsLogic.RenameCommentItemGroup(db, calculation.TaxPeriodId, oldGroupId, newGroupId, cell.CellDisplaytext);
                }
            }
            finally
            {
                // A once-off lock is released even when an exception escapes the loop. Other locks
                // stay held by the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task<List<string>> UpdatePopulationHelpers(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // Work goes ahead when locking is off, the lock is once-off, or the screen lock is
            // still valid. Otherwise the method returns null, not an empty list, so callers must
            // tell these two cases apart.
            if (!Global.SettingsLogic.GetIsLocking() || lockInfo.OnceOff || ScreenLocksLogic.IsLockStillValid(db, lockInfo))
            {
                try
                {
                    List<string> rowsForUpdate = new List<string>();
                    // These hold values from the last pasted cell only. With an empty cellValues
                    // they stay null or empty, the recalculation loop is skipped, and an empty
                    // list is returned.
                    CalculationType CTC = null;
                    CalcHeader calc = null;
                    List<CalculationItem> rows = new List<CalculationItem>();

                    // Update if population helpers are clear
                    foreach (XmlDataGridMultiplePaste xmlCell in cellValues)
                    {
                        CTC = DatabaseSelector.SelectCalculationTypeByCode(db, "CTC");

                        calc = await DatabaseSelector.SelectCalcHeader(db, xmlCell.CalcHeaderID);

                        rows = DatabaseSelector.SelectCalculationItemsByHeader(db, xmlCell.CalcHeaderID);
                        // The casts throw if a stored procedure helper returns null instead of a
                        // boolean.
                        bool ctcValuesAreZero = (bool)ExecuteSPLogic.AreAllCTCClientValuesZeroForCalcHeader(db, xmlCell.CalcHeaderID, true);
                        bool provCTCValuesAreZero = (bool)ExecuteSPLogic.AreAllProvCTCClientValuesZeroForCalcHeader(db, xmlCell.CalcHeaderID, true);
                        bool cellsAreClear = ctcValuesAreZero && provCTCValuesAreZero;

                        // Recalculate when all ctc values are zero and provcalc.
                        if ((xmlCell.ColumnID == Global.SettingsLogic.GetClientPopulationColumn(db).ColumnID) && cellsAreClear)
                        {

                            // Every calculation item of the header is proxied, not just the pasted
                            // row. Each one adds its id to the result.
                            foreach (CalculationItem item in rows)
                            {
                                CalculationItem proxy = item.InitializeProxy(InitHelper.CreateCalculationItemProxy, CalculationItemLogic.LogCalculationItem);
                                rowsForUpdate.Add(InitHelper.GetCalcItemId(proxy));
                            }
                        }
                    }

                    // The proxied rows are saved before recalculation, so the stored procedures
                    // can see them.
                    await db.SaveChangesAsync();

                    // This loop runs over the rows of the last cell's header only, using the calc
                    // and CTC values from that same cell.
                    foreach (CalculationItem item in rows)
                    {
                        bool formulaExists = DatabaseSelector.DoesCalculationItemActiveFormulaForCalcHeaderExist(db, item.CalcHeaderID, item.CalculationItemID, true);

                        if (!formulaExists)
                        {
                            // Each recalculation adds its result to rowsForUpdate, keeping the ids
                            // flagged above and the results of earlier recalculations.
                            rowsForUpdate.AddRange(await ExecuteSPLogic.ReCalculateTaxTypeList(db, calc.TaxPeriodId, CTC.CalculationTypeID, item.AcceptedTaxTypeCommitteesID.ToList(), true));
                        }
                    }

                    return rowsForUpdate;
                }
                catch (Exception ex)
                {
                    // The exception is logged and then rethrown unchanged, so the caller still
                    // gets the original stack. The lock cleanup in finally runs after this.
                    log.Warn(ex);
                    throw;
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            else
            {
                return await Task.FromResult<List<string>>(null);
            }
        }
    }
}
