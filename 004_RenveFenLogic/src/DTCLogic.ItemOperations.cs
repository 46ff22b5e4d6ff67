using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnumsNET;
using Z.EntityFramework.Plus;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using DTCHistory = RenveFen.Framework.Model.Entities.DTCHistory;

namespace RenveFen.Logic
{
    /// <summary>
    /// Contains all Deferred Tax Comp Methods.
    /// </summary>
    public static partial class DTCLogic
    {
        #region Operation

        private static void AddOperation(
            IRenveFenDbContext db,
            long dtcItemID,
            int sequence,
            string operation,
            string journal,
            decimal? fromTD,
            decimal? toTD,
            decimal? fromRate,
            decimal? toRate,
            RenveFen.Data.LockInfo lockInfo)
        {
            // The history row is only added to the context and never saved here. Its values are
            // set through LogChange so the creation is audited.
            var item = db.DTCHistory.Create();
            db.DTCHistory.Add(item);
            LogLogic.LogChange<DTCHistory>(db.TransactionID, item.DTCHistoryID, lockInfo.UserID, item, (obj) =>
            {
                obj.DTCItemID = dtcItemID;
                obj.Sequence = sequence;
                obj.Operation = operation;
                obj.Journal = journal;
                obj.FromTD = fromTD;
                obj.ToTD = toTD;
                obj.FromRate = fromRate;
                obj.ToRate = toRate;
                obj.CreatedByUserID = lockInfo.UserID;
                obj.ModifiedByUserID = lockInfo.UserID;
            });
        }
        #endregion

        #region Item

        /// <summary>
        /// Updates CA and/or TD of an <see cref="DTCItem"/>.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="cellValues"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public static async Task UpdateItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var paste in cellValues)
            {
                var item = await db.DTCItem.FindAsync(paste.CalculationItemID);
                LogLogic.LogChange<DTCItem>(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, (obj) =>
                {
                    obj.ClosingCA = paste.CCA;
                    obj.ClosingTB = paste.CTB;
                    obj.ModifiedByUserID = lockInfo.UserID;
                });
                // Each pasted row is saved on its own, so a failure partway through leaves the
                // earlier rows saved. An unknown ID gives a null item and throws.
                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Updates CA and/or TD of an <see cref="DTCItem"/>. Changes are not saved to the database.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="item"></param>
        /// <param name="metas"></param>
        /// <param name="originalDT"></param>
        /// <param name="closingCA"></param>
        /// <param name="closingTB"></param>
        /// <param name="journalName"></param>
        /// <param name="drJournal"></param>
        /// <param name="crJournal"></param>
        /// <param name="calcGroup"></param>
        /// <param name="taxJournalHeaderID"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="newJournallingMethod"></param>
        /// <param name="lockInfo"></param>
        public static void UpdateItemPassthrough(IRenveFenDbContext db, int companyID, int taxPeriodID, DTCItem item, List<ExcelMeta> metas, bool isFC, decimal originalDT, decimal closingCA, decimal closingTB, string journalName, string drJournal, string crJournal, CalculationGroup calcGroup, int taxJournalHeaderID, int decimalPlaces, bool newJournallingMethod, LockInfo lockInfo)
        {
            // Values are rounded before the comparison, so an input that differs only beyond
            // decimalPlaces counts as unchanged.
            closingCA = Math.Round(closingCA, decimalPlaces);
            closingTB = Math.Round(closingTB, decimalPlaces);

            // These flags are taken before the LogChange overwrites the values. Comparing
            // afterwards would always find them equal, and no ExcelMeta rows would be removed.
            bool closingCAChanged = item.ClosingCA != closingCA;
            bool closingTBChanged = item.ClosingTB != closingTB;

            LogLogic.LogChange<DTCItem>(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, (obj) =>
            {
                obj.ClosingCA = closingCA;
                obj.ClosingTB = closingTB;
                obj.ModifiedByUserID = lockInfo.UserID;
            });

#if NOT_YET_COMPILING // the old-method journal posting (taken for calculations created before the "New Journalling Method Valid From" date) is written for another model: CompanyJournal.DTCMappingID/Journal/Direction/JournalType/JournalCode/HasTaxJournal/DTCItemID, TaxJournalItem.CompanyID/HeaderID/DrAccountCode/CrAccountCode/Adjustment/Amount/RecordedForeign/Direction/JournalCode and EnumDirection exist nowhere; the 005 CompanyJournal is a journal definition and TaxJournalItem holds period/year-to-date DR/CR values, and no built code of this model posts a per-edit DTC journal (CalculateAllDTCJournals/CalculateJournal02 are wrapped, CalculateDTCJournal only traces), so the amount/direction cannot be carried over without new journal rules. Until then only the balances change and the ExcelMeta rows are removed
            // Journals are posted only under the old journalling method and only for non-FC items.
            // In every other case only the balances change.
            if (!newJournallingMethod && !isFC)
            {
                // GetDT is applied to the closing values just written by the LogChange above, so
                // the journal posts only the change in DT against originalDT. Example: originalDT
                // 500 and a new DT of 620 give a journal value of 120.
                decimal journalValue = GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate) - originalDT;

                if (journalValue != decimal.Zero)
                {
                    string journalCode = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, (long)item.CalculationItemID);
                    // The timestamp suffix has one-second resolution. Two postings for the same
                    // item and group within the same second would get the same journal code.
                    journalCode = string.Format("{0}-{1}", journalCode, DateTime.Now.ToString(@"yyMMddHHmmss"));

                    CompanyJournal JN_Group = db.CompanyJournal.Create();
                    LogLogic.LogChange<CompanyJournal>(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, (obj) =>
                    {
                        obj.DTCMappingID = item.DTCMappingID;
                        obj.Journal = journalValue;
                        // The company journal takes the sign's side of the movement: a positive
                        // value is DR and a negative value is CR.
                        obj.Direction = journalValue > decimal.Zero ? EnumDirection.DR : EnumDirection.CR;
                        obj.JournalName = journalName;
                        obj.JournalType = null;
                        obj.JournalCode = journalCode;
                        obj.HasTaxJournal = true;
                        obj.DTCItemID = item.DTCItemID;
                        obj.ModifyUserID = lockInfo.UserID;
                    });

                    var relJournal = db.TaxJournalItem.Create();
                    LogLogic.LogChange<TaxJournalItem>(db.TransactionID, relJournal.TaxJournalItemID, lockInfo.UserID, relJournal, (obj) =>
                    {
                        obj.CompanyID = companyID;
                        obj.TaxPeriodID = taxPeriodID;
                        obj.HeaderID = taxJournalHeaderID;
                        obj.DrAccountCode = drJournal;
                        obj.CrAccountCode = crJournal;
                        obj.Adjustment = false;
                        // The tax journal holds the absolute amount, and its direction is the
                        // opposite of the company journal's. A journal value of -80 is stored as
                        // Amount 80 with direction DR.
                        obj.Amount = journalValue > decimal.Zero ? journalValue : -journalValue;
                        obj.RecordedForeign = null;
                        obj.Direction = journalValue > decimal.Zero ? EnumDirection.CR : EnumDirection.DR;
                        obj.JournalCode = journalCode;
                        obj.ModifyUserID = lockInfo.UserID;
                    });
                }
            }
#endif

            // The ExcelMeta rows for a changed closing value are removed when the value is
            // overwritten. This is the only place in this method that saves, and the save also
            // commits the journals and the item edit above. If isFC is set or metas is empty, the
            // caller must save.
            if (!isFC && metas.Count > 0)
            {
                if (closingCAChanged)
                {
                    var validMetas = EnumerableFilter.FilterByItemTypeAndSubtype(metas, "DTC", "CCA");
                    db.ExcelMeta.RemoveRange(validMetas);
                }
                if (closingTBChanged)
                {
                    var validMetas = EnumerableFilter.FilterByItemTypeAndSubtype(metas, "DTC", "CTB");
                    db.ExcelMeta.RemoveRange(validMetas);
                }

                db.SaveChanges();
            }
        }
        #endregion

        #region Swap

#if OTHER_VERSION // the copy built is DTCLogic.SwapNonMonetaryAndUnmap.cs (recalculates; flips DTCItem.IsNonMonetary); this one flips DTCItem.IsFC, which exists nowhere
        /// <summary>
        /// Swap the values of the <see cref="DTCItem"/> without recalculating.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="itemID"></param>
        public static async Task SwapNonMonetary(IRenveFenDbContext db, long itemID, LockInfo lockInfo)
        {
            var item = await db.DTCItem.FindAsync(itemID);
            LogLogic.LogChange<DTCItem>(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, (obj) =>
            {
                // Only the FC flag is flipped. Balances and journals are not recalculated.
                obj.IsFC = !obj.IsFC;
                obj.ModifyUserID = lockInfo.UserID;
            });

            await db.SaveChangesAsync();
        }
#endif

        #endregion

        #region CalculationItem

#if OTHER_VERSION // another model: CalculationItem.CalculationHeaderID/LinkedItemID/MapDetail, DTCItem.DTC exist nowhere; the copy built is DTCLogic.DetachCalculationItem.cs (on the model of _detachCTLItem)
        /// <summary>
        /// Private method to detach a <see cref="CalculationItem"/>. The item and all its linked items will be detached.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="calculationItemID"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        private static async Task<long> _detachCalculationItem(IRenveFenDbContext db, int calcHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            var calcItem = await db.CalculationItem.FindAsync(calculationItemID);

            // If item linked to another item, return the linked item
            if (calcItem.LinkedItemID != null) return (long)calcItem.LinkedItemID;

            var trackChild = await db.CalculationItem.Where(x => x.LinkedItemID == calculationItemID && x.CalculationHeaderID == calcHeaderID)
                                       .FirstOrDefaultAsync();

            // The chain is walked depth-first through the first child that links here, so a
            // child's own links are cleared before this item.
            if (trackChild != null) await DTCLogic._detachCalculationItem(db, calcHeaderID, trackChild.CalculationItemID, lockInfo);

            foreach (var link in db.CalculationItem.Where(x => x.LinkedItemID == calculationItemID && x.CalculationHeaderID == calcHeaderID))
            {
                // A link is only updated while it still points to this item, so every link under
                // this header is detached here. The recursive call above may also already have
                // left pending changes.
                if (link.LinkedItemID == calculationItemID)
                {
                    LogLogic.LogChange<CalculationItem>(db.TransactionID, link.CalculationItemID, lockInfo.UserID, link, (obj) =>
                    {
                        obj.LinkedItemID = null;
                        obj.LinkedCalculationItem = null;
                        // When the link is removed, the label reverts to the account code. It
                        // comes from the DTC item's account if there is one, and otherwise from
                        // the map detail's account.
                        obj.Label = link.DTCItem != null ? link.DTCItem.DTC.Account.AccountCode : link.MapDetail.Account.AccountCode;
                        obj.ModifyUserID = lockInfo.UserID;
                    });
                }
            }

            LogLogic.LogChange<CalculationItem>(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (obj) =>
            {
                obj.LinkedItemID = null;
                obj.LinkedCalculationItem = null;
                obj.Label = calcItem.DTCItem != null ? calcItem.DTCItem.DTC.Account.AccountCode : calcItem.MapDetail.Account.AccountCode;
                obj.ModifyUserID = lockInfo.UserID;
            });

            return calculationItemID;
        }
#endif

#if OTHER_VERSION // another model: XmlDataGridMultiplePaste.ID/Label/LinkedItemID/LinkedCalcHeaderID, CalculationLogic2, CalculationItem.LinkedItemID/CalculationHeader exist nowhere; the copy built is DTCLogic.UpdateCalculationItem.cs
        /// <summary>
        /// Changes the items in a <see cref="DTCCalculationGroup"/>.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="cellValues"></param>
        /// <param name="lockInfo"></param>
        public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var paste in cellValues)
            {
                var item = await db.CalculationItem.FindAsync(paste.ID);

                if (paste.LinkedItemID.HasValue)
                {
                    // The header to link against is the downstream header, or the upstream header
                    // if there is none. The cast below throws if both are null.
                    paste.LinkedCalcHeaderID = item.CalculationHeader.DownstreamCalculationHeaderID ?? item.CalculationHeader.UpstreamCalculationHeaderID;
                    paste.LinkedItemID = await _detachCalculationItem(db, (int)paste.LinkedCalcHeaderID, paste.LinkedItemID.Value, lockInfo);
                }

                LogLogic.LogChange<CalculationItem>(db.TransactionID, item.CalculationItemID, lockInfo.UserID, item, (obj) =>
                {
                    obj.Label = paste.Label;
                    obj.LinkedItemID = paste.LinkedItemID;
                    obj.ModifyUserID = lockInfo.UserID;
                });

                await db.SaveChangesAsync();
            }

            var messages = new List<string>();
            // Only the first pasted row's linked header triggers the indirect tax code relink.
            // This throws on an empty list.
            if (cellValues[0].LinkedCalcHeaderID.HasValue)
            {
                messages.AddRange(await CalculationLogic2.UpdateCalculationItemIndirectTaxCodeLink(db, cellValues[0].LinkedCalcHeaderID.Value));
            }

            return messages;
        }
#endif

        #endregion

        #region CalculationGroup

#if OTHER_VERSION // the copy built is DTCLogic.AddItemsAndMapping.cs
        /// <summary>
        /// Adds a new <see cref="DTCCalculationGroup"/>.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="linkedItemID"></param>
        /// <param name="itemTitle"></param>
        /// <param name="newRate"></param>
        /// <param name="itemCount"></param>
        /// <param name="lockInfo"></param>
        public static async Task AddItems(IRenveFenDbContext db, int calcHeaderID, int calculationGroupID, long? linkedItemID, string itemTitle, decimal newRate, int itemCount, LockInfo lockInfo)
        {
            var calcGroup = await db.DTCCalculationGroup.FindAsync(calculationGroupID);
            // If the group has no items under this header, MaxAsync returns null, so numbering
            // starts at 1.
            var maxSequence = await db.CalculationItem
                .Where(x => x.CalculationHeaderID == calcHeaderID && x.DTCItem != null && x.DTCItem.DTC.CalculationGroupID == calcGroup.DTCCalculationGroupID)
                .MaxAsync(x => x.Sequence) ?? decimal.Zero;

            // Nothing is saved here, so the caller must call SaveChanges to keep the created
            // entities.
            for (var i = 1; i <= itemCount; i++)
            {
                var newItem = db.DTCItem.Create();

                LogLogic.LogChange<DTCItem>(db.TransactionID, newItem.DTCItemID, lockInfo.UserID, newItem, (obj) =>
                {
                    // The titles are numbered from 1 for each call, e.g. "Item 1", "Item 2", so
                    // repeated calls can produce duplicate titles.
                    obj.ItemTitle = $"{itemTitle} {i}";
                    obj.TaxableValue = decimal.Zero;
                    obj.IsFC = false;
                    obj.ModifyUserID = lockInfo.UserID;
                });

                var newDTC = db.DTC.Create();
                LogLogic.LogChange<DTC>(db.TransactionID, newDTC.DTCID, lockInfo.UserID, newDTC, (obj) =>
                {
                    obj.DTCItemID = newItem.DTCItemID;
                    obj.CalculationGroupID = calculationGroupID;
                    obj.TaxCodeID = calcGroup.TaxCodeID;
                    obj.AccountID = calcGroup.AccountID;
                    obj.PostingAccountID = calcGroup.PostingAccountID;
                    obj.TaxRateID = calcGroup.TaxRateID;
                    obj.DetailLevel = calcGroup.DetailLevel;
                    obj.CalculationMethod = calcGroup.CalculationMethod;
                    obj.Inactive = calcGroup.Inactive;
                    obj.ModifyUserID = lockInfo.UserID;
                });

                var newCalcItem = db.CalculationItem.Create();
                LogLogic.LogChange<CalculationItem>(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, (obj) =>
                {
                    obj.DTCItemID = newItem.DTCItemID;
                    // Each new item takes the next sequence after the group's current maximum. The
                    // maximum is 4, so three items get 5, 6 and 7.
                    obj.Sequence = ++maxSequence;
                    obj.CalculationHeaderID = calcHeaderID;
                    obj.Label = calcGroup.Account.AccountCode;
                    obj.Inactive = false;
                    obj.HeaderType = EnumHeaderType.NRML;
                    obj.LinkedItemID = linkedItemID;
                    obj.ModifyUserID = lockInfo.UserID;
                });
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.DeleteItems.cs; this one reads CalculationItem.CalculationHeaderID/DTCItemID/LinkedItemID, DTCItem.DTC, LogLogic.ExecuteAudited (exist nowhere)
        /// <summary>
        /// Deletes items in a <see cref="DTCCalculationGroup"/>.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="firstCalculation"></param>
        /// <param name="currentItemIDs"></param>
        /// <param name="lockInfo"></param>
        public static async Task DeleteItems(IRenveFenDbContext db, int calcHeaderID, bool firstCalculation, List<long> currentItemIDs, LockInfo lockInfo)
        {
            // These are the DTC items under this header that are not in the list being kept. The
            // query is deferred and runs inside the queries below.
            var testItems = db.DTCItem
                .Where(x => x.DTC.CalculationGroup.CalculationHeaderID == calcHeaderID
                && !currentItemIDs.Contains(x.DTCItemID)).Select(x => x.DTCItemID);

            // Only on the first calculation are unlinked items due for deletion checked for
            // dependents under this header. Finding any aborts the call before anything is
            // changed.
            if (firstCalculation)
            {
                // First transaction, need to check if there's any detail level changes
                var linkedItemDeletion = db.CalculationItem.Where(x => x.CalculationHeaderID == calcHeaderID && x.LinkedItemID == null && x.DTCItem != null && testItems.Contains(x.DTCItemID.Value))
                    .Select(x => x.CalculationItemID);
                var hasLinks = db.CalculationItem.Where(x => x.CalculationHeaderID == calcHeaderID && x.LinkedItemID.HasValue && linkedItemDeletion.Contains(x.LinkedItemID.Value)).Any();

                if (hasLinks)
                {
                    throw new Exception("Cannot delete DTC Items that are linked to other headers.");
                }
            }

            // Detach all linked items
            foreach (var linkedCalcItem in db.CalculationItem.Where(x => x.CalculationHeaderID == calcHeaderID && x.LinkedItemID.HasValue && !currentItemIDs.Contains(x.LinkedItemID.Value)))
            {
                LogLogic.LogChange<CalculationItem>(db.TransactionID, linkedCalcItem.CalculationItemID, lockInfo.UserID, linkedCalcItem, (obj) =>
                {
                    obj.LinkedItemID = null;
                    obj.LinkedCalculationItem = null;
                    obj.ModifyUserID = lockInfo.UserID;
                });
            }

            await db.SaveChangesAsync();

            var deleteItems = db.CalculationItem.Where(x => x.CalculationHeaderID == calcHeaderID
                && x.DTCItem != null
                && !currentItemIDs.Contains(x.DTCItem.DTCItemID));

            if (deleteItems.Any())
            {
                // The set delete runs as one audited statement on the database, so it does not go
                // through the change tracker.
                await LogLogic.ExecuteAudited(db, deleteItems, CancellationToken.None);
            }
        }
#endif

        #endregion

        #region Rollback

        /// <summary>
        /// Transfers the current value of CA/TD to OP.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dtcItemID"></param>
        /// <param name="lockInfo"></param>
        public static async Task RollbackItem(IRenveFenDbContext db, long dtcItemID, LockInfo lockInfo)
        {
            var item = await db.DTCItem.FindAsync(dtcItemID);
            LogLogic.LogChange<DTCItem>(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, (obj) =>
            {
                // The opening balances take the closing values, and carry-over mode is switched
                // on.
                obj.OpeningCA = item.ClosingCA;
                obj.OpeningTB = item.ClosingTB;
                obj.CarryOverMode = true;
                obj.ModifiedByUserID = lockInfo.UserID;
            });

            await db.SaveChangesAsync();
        }
        #endregion

        #region Sequence

#if OTHER_VERSION // the copy built is DTCLogic.MoveItemUpDown.cs
        /// <summary>
        /// Moves the sequence of a <see cref="CalculationItem"/> one sequence slot higher.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="currentItemID"></param>
        /// <param name="lockInfo"></param>
        public static async Task MoveItemUp(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo)
        {
            var currentItem = await db.CalculationItem.FindAsync(currentItemID);
            // The neighbour above is the nearest lower sequence with the same detail level and
            // category. Other items between them are skipped.
            var upDTC = await (from item in db.CalculationItem
                               join dtc in db.DTC on item.DTCItemID equals dtc.DTCItemID
                               where item.CalculationHeaderID == calcHeaderID &&
                                     item.Sequence < currentItem.Sequence &&
                                     dtc.DetailLevel == currentItem.DTCItem.DTC.DetailLevel &&
                                     dtc.CalculationGroup.Category == currentItem.DTCItem.DTC.CalculationGroup.Category
                               orderby item.Sequence descending
                               select item).FirstOrDefaultAsync();

            if (upDTC != null)
            {
                // The old sequence is kept first, because the next LogChange overwrites it.
                decimal? tempSeq = upDTC.Sequence;

                LogLogic.LogChange<CalculationItem>(db.TransactionID, upDTC.CalculationItemID, lockInfo.UserID, upDTC, (obj) =>
                {
                    obj.Sequence = currentItem.Sequence;
                    obj.ModifyUserID = lockInfo.UserID;
                });

                LogLogic.LogChange<CalculationItem>(db.TransactionID, currentItem.CalculationItemID, lockInfo.UserID, currentItem, (obj) =>
                {
                    obj.Sequence = tempSeq;
                    obj.ModifyUserID = lockInfo.UserID;
                });
            }

            // This saves even when there is no neighbour, so the call is always a no-op save at
            // the top.
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.MoveItemUpDown.cs
        /// <summary>
        /// Moves the sequence of a <see cref="CalculationItem"/> one sequence slot lower.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="currentItemID"></param>
        /// <param name="lockInfo"></param>
        public static async Task MoveItemDown(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo)
        {
            var currentItem = await db.CalculationItem.FindAsync(currentItemID);
            var downDTC = await (from item in db.CalculationItem
                                 join dtc in db.DTC on item.DTCItemID equals dtc.DTCItemID
                                 where item.CalculationHeaderID == calcHeaderID &&
                                       item.Sequence > currentItem.Sequence &&
                                       dtc.DetailLevel == currentItem.DTCItem.DTC.DetailLevel &&
                                       dtc.CalculationGroup.Category == currentItem.DTCItem.DTC.CalculationGroup.Category
                                 orderby item.Sequence ascending
                                 select item).FirstOrDefaultAsync();

            if (downDTC != null)
            {
                // The old sequence is kept first, because the next LogChange overwrites it.
                decimal? tempSeq = downDTC.Sequence;

                LogLogic.LogChange<CalculationItem>(db.TransactionID, downDTC.CalculationItemID, lockInfo.UserID, downDTC, (obj) =>
                {
                    obj.Sequence = currentItem.Sequence;
                    obj.ModifyUserID = lockInfo.UserID;
                });

                LogLogic.LogChange<CalculationItem>(db.TransactionID, currentItem.CalculationItemID, lockInfo.UserID, currentItem, (obj) =>
                {
                    obj.Sequence = tempSeq;
                    obj.ModifyUserID = lockInfo.UserID;
                });
            }

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.SwapItem.cs; this one reads CalculationItem.CalculationHeaderID/DTCItemID, DTCItem.IsFC/DTC, CalculationLogic2, EnumDetailLevel, EnumCategory (exist nowhere)
        /// <summary>
        /// Swap DTM/DTL at a <see cref="CalculationItem"/>; FC/equivalent and the items become non-monetary, and vice versa.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="itemID"></param>
        /// <param name="lockInfo"></param>
        public static async Task SwapItem(IRenveFenDbContext db, int calcHeaderID, long itemID, LockInfo lockInfo)
        {
            var item = await (from ci in db.CalculationItem
                              where ci.CalculationHeaderID == calcHeaderID && ci.DTCItemID == itemID
                              select ci).FirstOrDefaultAsync();


            // Items at sequence 1 or lower, or items not found, are left alone. A null item makes
            // the comparison false.
            if (item?.Sequence > decimal.One)
            {
                // A DTL item toggles together with the item it is linked to, so LinkedItemID must
                // be set. A DTM item toggles together with the COMB DTM item one sequence slot
                // above it.
                var totalItem = item.DTCItem.DTC.DetailLevel == EnumDetailLevel.DTL
                    ? await CalculationLogic2.FindLinkedItem(db, calcHeaderID, (long)item.LinkedItemID)
                    : await (from ci in db.CalculationItem
                             where ci.CalculationHeaderID == calcHeaderID &&
                                   ci.Sequence == item.Sequence - 1 &&
                                   ci.DTCItem.DTC.DetailLevel == EnumDetailLevel.DTM &&
                                   ci.DTCItem.DTC.Category == EnumCategory.COMB
                             select ci).FirstOrDefaultAsync();

                if (totalItem != null)
                {
                    // Both flags are flipped, not set, so the pair stays in step only if they
                    // started in step.
                    LogLogic.LogChange<DTCItem>(db.TransactionID, totalItem.DTCItem.DTCItemID, lockInfo.UserID, totalItem.DTCItem, (obj) =>
                    {
                        obj.IsFC = !obj.IsFC;
                        obj.ModifyUserID = lockInfo.UserID;
                    });
                    LogLogic.LogChange<DTCItem>(db.TransactionID, item.DTCItem.DTCItemID, lockInfo.UserID, item.DTCItem, (obj) =>
                    {
                        obj.IsFC = !obj.IsFC;
                        obj.ModifyUserID = lockInfo.UserID;
                    });
                    await db.SaveChangesAsync();
                }
            }
        }
#endif
        #endregion

        #region FCA

#if OTHER_VERSION // the copy built is DTCLogic.DoFCA.cs; this one reads db.CalculationHeader/DTCFCAItem, EnumFCA (exist nowhere)
        /// <summary>
        /// Executes FCA, splitting the total of a <see cref="DTCItem"/> into FCA categories.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="itemID"></param>
        /// <param name="total"></param>
        /// <param name="valueVA"></param>
        /// <param name="valueIS"></param>
        /// <param name="valueEquity"></param>
        /// <param name="valueGoodwill"></param>
        /// <param name="lockInfo"></param>
        public static async Task DoFCA(IRenveFenDbContext db, int calcHeaderID, int itemID, decimal total, decimal valueVA, decimal valueIS, decimal valueEquity, decimal valueGoodwill, LockInfo lockInfo)
        {
            // FirstOrDefaultAsync gives a companyID of 0 when the header does not exist, and the
            // rows are still written.
            var companyID = await db.CalculationHeader.Where(h => h.CalculationHeaderID == calcHeaderID).Select(h => h.CompanyID).FirstOrDefaultAsync();
            var itemCategories = new Dictionary<EnumFCA, decimal>()
            {
                { EnumFCA.VA, valueVA },
                { EnumFCA.IS, valueIS },
                { EnumFCA.Equity, valueEquity },
                { EnumFCA.Goodwill, valueGoodwill }
            };
            // The balance starts at the total, and each category amount is subtracted from it. The
            // remainder goes to the memo record.
            var balance = total;
            var remainItem = db.DTCFCAItem.Create();

            LogLogic.LogChange<DTCFCAItem>(db.TransactionID, remainItem.DTCFCAItemID, lockInfo.UserID, remainItem, (obj) =>
            {
                obj.DTCItemID = itemID;
                obj.CompanyID = companyID;
                obj.Category = EnumFCA.Remaining;
                // The Remaining row always holds the full total, not the balance left over.
                obj.Amount = total;
                obj.ModifyUserID = lockInfo.UserID;
            });

            foreach (var category in itemCategories)
            {
                var categoryItem = db.DTCFCAItem.Create();
                LogLogic.LogChange<DTCFCAItem>(db.TransactionID, categoryItem.DTCFCAItemID, lockInfo.UserID, categoryItem, (obj) =>
                {
                    obj.DTCItemID = itemID;
                    obj.CompanyID = companyID;
                    obj.Category = category.Key;
                    obj.Amount = category.Value;
                    obj.ModifyUserID = lockInfo.UserID;
                });
                balance -= category.Value;
            }

            var memoRecord = db.DTCFCAItem.Create();
            LogLogic.LogChange<DTCFCAItem>(db.TransactionID, memoRecord.DTCFCAItemID, lockInfo.UserID, memoRecord, (obj) =>
            {
                obj.DTCItemID = itemID;
                obj.CompanyID = companyID;
                obj.Category = EnumFCA.MemoRecordAmt;
                // With a total of 1000 and VA 300, IS 200, Equity 100 and Goodwill 0, the memo
                // amount is 400. If the categories exceed the total, the memo amount is negative.
                obj.Amount = balance;
                obj.ModifyUserID = lockInfo.UserID;
            });

            LogLogic.LogChange<DTCItem>(db.TransactionID, itemID, lockInfo.UserID, await db.DTCItem.FindAsync((long)itemID), (obj) =>
            {
                obj.ItemTitle = "Reversal - M/R";
                obj.ModifyUserID = lockInfo.UserID;
            });

            await db.SaveChangesAsync();
        }
#endif

        #endregion

        #region Mapping
        /// <summary>
        /// Creates a DTC Mapping row.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="dtCalculationItemID"></param>
        /// <param name="ctCalculationItemID"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public static DTCMapping AddDTCMappingPassthrough(IRenveFenDbContext db, int calcHeaderID, long dtCalculationItemID, long ctCalculationItemID, LockInfo lockInfo)
        {
            var dtcMap = db.DTCMapping.Create();
            LogLogic.LogChange<DTCMapping>(db.TransactionID, dtcMap.DTCMappingID, lockInfo.UserID, dtcMap, (obj) =>
            {
                obj.CalcHeaderID = calcHeaderID;
                obj.DTCItemID = dtCalculationItemID;
                obj.CTCItemID = ctCalculationItemID;
                obj.ModifiedByUserID = lockInfo.UserID;
            });
            // Create() only makes the instance; the row is saved only once it is added to the set.
            db.DTCMapping.Add(dtcMap);
            return dtcMap;
        }

#if OTHER_VERSION // the copy built is the one below (DTCMapping rows, as the built TRDTC MapItems in TRDTCLogic.MapAndMoveItems.cs); this one is of another model: MapDetail (entity/set), CalculationHeader, CalculationItem.CalculationHeaderID/Label/MapDetailID/LinkedItemID, MapInfo.AccountID/AccountCode exist nowhere
        /// <summary>
        /// Maps items together into one CT item.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dtCalculationItemID"></param>
        /// <param name="ctItems"></param>
        /// <param name="lockInfo"></param>
        public static async Task MapItems(IRenveFenDbContext db, long dtCalculationItemID, List<MapInfo> ctItems, LockInfo lockInfo)
        {
            // The maximum is taken over all calculation items, not just this header. It is read
            // once before the loop.
            var maxSequence = await db.CalculationItem.MaxAsync(x => x.Sequence);
            foreach (var item in ctItems)
            {
                // Mapped items start at sequence 100. If the maximum is already 100 or more, each
                // item takes the next number after it. While the maximum stays below 100, every
                // mapped item gets 100.
                var maxSeq = (maxSequence < 100.0m) ? 100.0m : ++maxSequence;

                var parentCalcItem = await db.CalculationItem.FindAsync(dtCalculationItemID);

                var mapDetail = db.MapDetail.Create();
                LogLogic.LogChange<MapDetail>(db.TransactionID, mapDetail.MapDetailID, lockInfo.UserID, mapDetail, (obj) =>
                {
                    obj.AccountID = item.AccountID;
                    obj.ModifyUserID = lockInfo.UserID;
                });

                var calcItem = db.CalculationItem.Create();
                LogLogic.LogChange<CalculationItem>(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (obj) =>
                {
                    obj.CalculationHeaderID = parentCalcItem.CalculationHeaderID;
                    obj.Label = item.AccountCode;
                    obj.Sequence = maxSeq;
                    obj.MapDetailID = mapDetail.MapDetailID;
                    obj.LinkedItemID = (long)dtCalculationItemID;
                    obj.ModifyUserID = lockInfo.UserID;
                });

                // The mapping is created from the calculation item's key before the save, so this
                // depends on the key assigned by Create.
                var dtcMap = DTCLogic.AddDTCMappingPassthrough(db, (int)parentCalcItem.CalculationHeaderID, dtCalculationItemID, calcItem.CalculationItemID, lockInfo);

                // Touching the header records who last changed the mapping on it.
                LogLogic.LogChange<CalculationHeader>(db.TransactionID, parentCalcItem.CalculationHeaderID, lockInfo.UserID, await db.CalculationHeader.FindAsync(parentCalcItem.CalculationHeaderID), (obj) =>
                {
                    obj.ModifyUserID = lockInfo.UserID;
                });

                // Each mapped item is saved on its own, so an earlier item stays saved if a later
                // one fails.
                await db.SaveChangesAsync();
            }
        }
#endif

        /// <summary>
        /// Maps the chosen CTC items to one DTC item: one DTCMapping row per item (MapInfo.ID is
        /// the CTCItemID offered by CreateDTMappingXML), under the DTC item's calculation header.
        /// </summary>
        public static async Task MapItems(IRenveFenDbContext db, long dtCalculationItemID, List<MapInfo> ctItems, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var dtcItem = DatabaseSelector.SelectDTCItem(db, dtCalculationItemID);
                foreach (var item in ctItems)
                    AddDTCMappingPassthrough(db, dtcItem.CalcHeaderID, dtCalculationItemID, item.ID, lockInfo);

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#if OTHER_VERSION // the copy built is DTCLogic.SwapNonMonetaryAndUnmap.cs
        /// <summary>
        /// Unmaps items that previously mapped together.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="mapItems"></param>
        /// <param name="lockInfo"></param>
        public static async Task UnmapItems(IRenveFenDbContext db, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            foreach (var item in mapItems)
            {
                var dtcMap = await db.DTCMapping.FindAsync(item.DTCMappingID);

                LogLogic.LogChange<CalculationHeader>(db.TransactionID, dtcMap.CalculationHeaderID, lockInfo.UserID, await db.CalculationHeader.FindAsync(dtcMap.CalculationHeaderID), (obj) =>
                {
                    obj.ModifyUserID = lockInfo.UserID;
                });

                // The remover handles deleting the mapping, and the deletion is recorded in the
                // audit log. Everything is saved once after the loop.
                LogLogic.DeleteLog(db, dtcMap, new DTCMappingRemover(dtcMap, db, lockInfo.UserID));
            }
            await db.SaveChangesAsync();
        }
#endif
        #endregion
    }
}
