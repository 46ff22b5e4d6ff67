/*
 * Creates and updates TRDTCItem records together with their CalculationItem rows and the
 * TRDTCMapping rows that pair two items. Each public method first takes a lock through
 * AccessLogic.GetLockOrFail. It then applies its edits inside LogLogic.LogChange callbacks, so
 * every change is recorded against the transaction and the user. It releases the screen lock in a
 * finally block when lockInfo.OnceOff is set. AddItems builds item pairs, either from a linked
 * source item or as numbered copies, and saves and resequences the group after each one.
 * SaveOpeningClosing and SaveOpeningClosingFC edit a tracked item without saving it, while
 * AddMapping saves its new row itself.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        /// <summary>
        /// Static logger shared across the partial class; in this file only AddItems uses it, to
        /// open a trace scope.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TRDTCLogic));

        /// <summary>
        /// When linkedItemID has a value, a single item is copied from that source and itemTitle,
        /// newRate and itemCount are ignored. Otherwise itemCount new items are created, each named
        /// from itemTitle and given newRate as both its opening and closing rate.
        /// </summary>
        public static async Task AddItems(IRenveFenDbContext db, int calculationGroupID, int trYearID, long? linkedItemID,
            string itemTitle, decimal newRate, int itemCount, LockInfo lockInfo)
        {
            using (log.TraceEnter(("traceLevel", 1)))
            {
                // The lock is taken before the try, so if acquiring it fails, the finally block
                // does not try to remove a lock this call never obtained.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    // Rates are rounded to the percentage precision and amounts to the general
                    // precision, and each is read once per call.
                    int globalPercentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
                    // The model keeps one configured number of decimal places for amounts (no per-company tax policy).
                    int globalDecimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                    // reset as variables may be reused again for batch
                    long? newLinkedCalcItemID = null;
                    // The lambdas passed to LogLogic.LogChange below capture these locals, so the
                    // values must be set before each LogChange call.
                    long? newLinkedItemID = null;
                    string newItemDescription = string.Empty;
                    decimal newItemOpeningRate = 0;
                    decimal newItemClosingRate = 0;

                    if (linkedItemID.HasValue)
                    {
                        // create new DTC from source link
                        TRDTCItem sourceItem = DatabaseSelector.SelectTRDTCItem(db, linkedItemID.Value);
                        // CalculationItemID is nullable on the source; calling .Value throws
                        // InvalidOperationException if the source item has no calculation item.
                        CalculationItem sourceItemCalcItem = DatabaseSelector.SelectCalculationItem(db, sourceItem.CalculationItemID.Value);

                        newLinkedCalcItemID = sourceItemCalcItem.CalculationItemID;
                        newLinkedItemID = sourceItem.TRDTCItemID;
                        CalculationGroup calcGroup = DatabaseSelector.SelectCalculationGroup(db, calculationGroupID);
                        // For example, source text "Plant" in group "Region A" gives the
                        // description "Plant - Region A".
                        newItemDescription = string.Format("{0} - {1}", sourceItemCalcItem.DisplayText, calcGroup.DisplayText);
                        newItemOpeningRate = Math.Round(sourceItem.OpeningRate, globalPercentageDecimalPlaces);
                        newItemClosingRate = Math.Round(sourceItem.ClosingRate, globalPercentageDecimalPlaces);

                        // calculation item
                        CalculationItem newItem = db.CalculationItem.Create();
                        db.CalculationItem.Add(newItem);
                        LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, x => {
                            x.CalculationGroupID = calculationGroupID;                            
                            x.DisplayText = newItemDescription;
                            // int.MaxValue puts the new item after every existing one until
                            // SequenceCalculationItems renumbers the group.
                            x.Sequence = int.MaxValue;
                            x.LinkedCalculationItemID = sourceItemCalcItem.CalculationItemID;
                            x.ForTemplate = false;
                            x.CreatedByUserID = lockInfo.UserID;
                            x.DateCreated = DateTime.Now;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = x.DateCreated;
                        });

                        // transaction
                        TRDTCItem newTran = db.TRDTCItem.Create();
                        db.TRDTCItem.Add(newTran);
                        LogLogic.LogChange(db.TransactionID, newTran.TRDTCItemID, lockInfo.UserID, newTran, x => {
                            // Amounts start at zero, and every Original* field is set equal to its
                            // current value, so the stored originals match the starting figures.
                            x.OpeningCA = Math.Round(0m, globalDecimalPlaces);                            
                            x.OriginalOpeningCA = x.OpeningCA;
                            x.OpeningTB = Math.Round(0m, globalDecimalPlaces);                            
                            x.OriginalOpeningTB = x.OpeningTB;
                            x.OpeningRate = Math.Round(sourceItem.OpeningRate, globalPercentageDecimalPlaces);                            
                            x.OriginalOpeningRate = x.OpeningRate;
                            x.ClosingCA = Math.Round(0m, globalDecimalPlaces);                            
                            x.OriginalClosingCA = x.ClosingCA;
                            x.ClosingTB = Math.Round(0m, globalDecimalPlaces);                            
                            x.OriginalClosingTB = x.ClosingTB;
                            x.ClosingRate = Math.Round(sourceItem.ClosingRate, globalPercentageDecimalPlaces);                            
                            x.OriginalClosingRate = x.ClosingRate;
                            x.CreatedByUserID = lockInfo.UserID;
                            x.DateCreated = DateTime.Now;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = x.DateCreated;
                            x.LinkedTRDTCItemID = sourceItem.TRDTCItemID;
                            x.CalculationGroupID = calculationGroupID;
                            // Setting the navigation property rather than an ID ties the
                            // transaction to the unsaved calculation item, so both rows are
                            // inserted together on save.
                            x.CalculationItem = newItem;
                            x.TRYearID = trYearID;
                            x.DefaultJournal = sourceItem.DefaultJournal;
                        });

                        // Saved first, so that the query below reads the new item back.
                        await db.SaveChangesAsync();
                        // The refetch includes the item just saved, so the renumbering covers the
                        // whole group with the new item last.
                        List<CalculationItem> items = EnumerableFilter.FilterByGroup(
                            FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID), calculationGroupID);

                        ModifyHelper.SequenceCalculationItems(db, items);
                    }
                    else
                    {
                        // now loop for copies                
                        newItemDescription = itemTitle;
                        // A copy gets the same rounded rate for opening and closing; for example,
                        // a newRate of 12.3456 with 2 percentage places gives 12.35 for both.
                        newItemOpeningRate = Math.Round(newRate, globalPercentageDecimalPlaces);
                        newItemClosingRate = Math.Round(newRate, globalPercentageDecimalPlaces);

                        // If itemCount is zero or negative, no item is created and only the final
                        // save runs.
                        for (int i = 0; i < itemCount; i ++)
                        {                                                                
                            bool found = false;
                            // The list is refetched on every pass because each earlier copy was
                            // saved at the end of its pass, so its name now counts as taken.
                            List<CalculationItem> existingItems = EnumerableFilter.FilterByGroup(
                                FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID), calculationGroupID);
                            int j = 1;
                            
                            // The loop tries itemTitle, then itemTitle2, itemTitle3 and so on, and
                            // it stops at the first name not used in the group. For example, if
                            // "Loss" and "Loss2" exist, the next copy is "Loss3"; the suffix 1 is
                            // never used. The match is exact and case-sensitive.
                            while (!found)
                            {
                                if (j == 1)
                                {
                                    newItemDescription = itemTitle;
                                }
                                else
                                {
                                    // The number is appended with no separator, so a title that
                                    // already ends in a digit can run into the suffix.
                                    newItemDescription = string.Format("{0}{1}", itemTitle, j);
                                }

                                if (!existingItems.Any(x => x.DisplayText == newItemDescription))
                                {
                                    found = true;
                                    break;
                                }

                                j ++;
                            }
                                                        
                            var newItem = db.CalculationItem.Create();
                            db.CalculationItem.Add(newItem);
                            LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, x => {
                                x.CalculationGroupID = calculationGroupID;                            
                                x.DisplayText = newItemDescription;
                                x.Sequence = int.MaxValue;
                                x.LinkedCalculationItemID = null;
                                x.ForTemplate = false;
                                x.CreatedByUserID = lockInfo.UserID;
                                x.DateCreated = DateTime.Now;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = x.DateCreated;
                            });

                            // transaction
                            TRDTCItem newTran = db.TRDTCItem.Create();
                            db.TRDTCItem.Add(newTran);
                            LogLogic.LogChange(db.TransactionID, newTran.TRDTCItemID, lockInfo.UserID, newTran, x => {
                                // Amounts for copies start at zero, and the originals are set to
                                // the same zero values.
                                x.OpeningCA = 0;
                                x.OriginalOpeningCA = x.OpeningCA;
                                x.OpeningTB = 0;
                                x.OriginalOpeningTB = x.OpeningTB;
                                x.OpeningRate = newItemOpeningRate;
                                x.OriginalOpeningRate = x.OpeningRate;
                                x.ClosingCA = 0;
                                x.OriginalClosingCA = x.ClosingCA;
                                x.ClosingTB = 0;
                                x.OriginalClosingTB = x.ClosingTB;
                                x.ClosingRate = newItemClosingRate;
                                x.OriginalClosingRate = x.ClosingRate;
                                x.CreatedByUserID = lockInfo.UserID;
                                x.DateCreated = DateTime.Now;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = x.DateCreated;                            
                                x.CalculationGroupID = calculationGroupID;
                                x.LinkedTRDTCItemID = null;
                                x.CalculationItem = newItem;
                                x.TRYearID = trYearID;
                                // An empty DefaultJournal lets the first SaveOpeningClosing call
                                // on this item fill it from its dtCRJournal argument.
                                x.DefaultJournal = string.Empty;
                            });        
                            
                            // Each copy is saved inside the loop so that the next pass's
                            // duplicate-name check and this pass's resequencing can see it.
                            await db.SaveChangesAsync();
                            List<CalculationItem> items = EnumerableFilter.FilterByGroup(
                                FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID), calculationGroupID);

                            ModifyHelper.SequenceCalculationItems(db, items);
                        }                    
                    }
                    
                    // save details
                    await db.SaveChangesAsync();
                }
                finally
                {
                    // remove lock (if off-setting)
                    if (lockInfo.OnceOff)
                    {
                        // This runs even when an exception is thrown above, so a one-off lock is
                        // not left behind after a failed add.
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Rounds to the caller-supplied decimalPlaces, not the global setting. This method calls
        /// no SaveChanges, so the edits stay pending in the context until something else saves it.
        /// </summary>
        public static async Task SaveOpeningClosing(IRenveFenDbContext db,
            long itemID, decimal openingCA, decimal openingTB, 
            string dtCRJournal, int decimalPlaces,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {                
                // The item is fetched through the tracking selector and changed in place by the
                // LogChange callback.
                TRDTCItem item = DatabaseSelector.TrackTRDTCItem(db, itemID);                

                LogLogic.LogChange(db.TransactionID, item.TRDTCItemID, lockInfo.UserID, item, x => {
                    x.OpeningCA = Math.Round(openingCA, decimalPlaces);                    
                    x.OpeningTB = Math.Round(openingTB, decimalPlaces);                    

                    // An existing journal is kept; dtCRJournal is used only when the stored value
                    // is null or empty, such as for items created by the copy branch of AddItems.
                    if (string.IsNullOrEmpty(x.DefaultJournal))
                    {
                        // assign default case                        
                        x.DefaultJournal = dtCRJournal;                        
                    }

                    x.ModifiedByUserID = lockInfo.UserID;
                    // Opening figures and the journal change here, but closing values and rates
                    // are left as they are.
                    x.DateModified = DateTime.Now;
                });                
            }
            finally
            {
                // remove lock (if off-setting)
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        
        /// <summary>
        /// Updates only FCOpeningCA, rounded to decimalPlaces, and the modified stamp. Like
        /// SaveOpeningClosing, it leaves saving to a later SaveChanges on the same context.
        /// </summary>
        public static async Task SaveOpeningClosingFC(IRenveFenDbContext db,
            long itemID, decimal openingCA, int decimalPlaces,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {                
                TRDTCItem item = DatabaseSelector.TrackTRDTCItem(db, itemID);

                LogLogic.LogChange(db.TransactionID, item.TRDTCItemID, lockInfo.UserID, item, x => {
                    x.FCOpeningCA = Math.Round(openingCA, decimalPlaces);                    
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });                
            }
            finally
            {
                // remove lock (if off-setting)
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Creates one TRDTCMapping row that links trDTItemID to trCTItemID for the given year.
        /// Nothing here checks whether a matching mapping already exists.
        /// </summary>
        public static async Task AddMapping(IRenveFenDbContext db, long trDTItemID, long trCTItemID,
            int trYearID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The mapping is created but not added to the set here, so its ID is read before
                // any insert.
                TRDTCMapping newMapping = db.TRDTCMapping.Create();
                LogLogic.LogChange(db.TransactionID, newMapping.TRDTCMappingID, lockInfo.UserID, newMapping, x => {
                    x.TRDTCItemID = trDTItemID;
                    x.TRCTCItemID = trCTItemID;
                    x.TRYearID = trYearID;
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = DateTime.Now;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;
                    // Adding and saving happen inside the LogChange callback, so the row is
                    // persisted at the point where LogChange invokes that callback.
                    db.TRDTCMapping.Add(x);
                    // This save is synchronous and commits any other pending changes in the
                    // context as well.
                    db.SaveChanges();
                });                
            }
            finally
            {
                // remove lock (if off-setting)
                if (lockInfo.OnceOff)
                {
                    // Same release rule as the other methods: a one-off lock is removed whether or
                    // not the mapping was saved.
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }        
    }
}
