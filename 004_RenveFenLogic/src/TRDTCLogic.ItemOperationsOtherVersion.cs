using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        /// <summary>
        /// Swaps the Original Cost and Cost fields of a TRDTCItem
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="itemID">The TRDTCItemID</param>
        /// <param name="lockInfo">This user</param>
        public static async Task SwapNonMonetary(IRenveFenDbContext db, long itemID, LockInfo lockInfo)
        {
            // Exchanging Cost and OriginalCost also flips InAddition, so calling this twice
            // restores both the amounts and the flag. A new sync key is taken on every call.
            var item = DatabaseSelector.SelectTRDTCItem(db, itemID);
            decimal cost = item.Cost;
            item.Cost = item.OriginalCost;
            item.OriginalCost = cost;

            item.InAddition = !item.InAddition;
            long syncKey = db.GetID("TRDTCItem");
            item.SyncKey = syncKey;
            await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped nonmonetary - {item.TRDTCItemID}"));
        }

        /// <summary>
        /// Calculates the Opening CA/TB of a TRDTCItem
        /// </summary>
        /// <param name="db">IRenveFenDbContext</param>
        /// <param name="cellValues">The new changed cellValues</param>
        /// <param name="lockInfo">This user</param>
        public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            decimal parsed;
            List<string> rows = new();

            foreach (var cell in cellValues)
            {
                if (cell.FieldKey != "OpeningCA" && cell.FieldKey != "OpeningTB")
                {
                    continue;
                }

                // Each matching cell copies the current CA and TB into the opening fields and
                // marks both as calculated. This is saved before the value check below, so it
                // happens even for cells that return no row.
                var item = DatabaseSelector.SelectTRDTCItem(db, Convert.ToInt64(cell.RowKey));
                item.OpeningCA = item.CA;
                item.OpeningTB = item.TB;
                item.CalculationTB = true;
                item.CalculationCA = true;
                item.SyncKey = db.GetID("TRDTCItem");
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Calculated opening CA for item: '{item.TRDTCItemID}'"));

                // A cell is skipped when both values are empty, when the old value parses and
                // equals the new one, or when the new value is not a number. Skipped cells still
                // keep the opening copy saved above; they only produce no grid row.
                if ((cell.OldValue == "" && cell.Value == "") || !decimal.TryParse(cell.Value, out parsed) || (decimal.TryParse(cell.OldValue, out parsed) && decimal.Parse(cell.OldValue) == decimal.Parse(cell.Value)))
                {
                    continue;
                }

                // The pasted value is passed as both the opening CA and the opening TB. The roles
                // are fixed to Preparer, so the row's editability is judged as if a preparer made
                // the edit, whatever the caller's roles are.
                var updateRow = CreateStatusChangeXML(db, (int)item.TRYearID, item.TRDTCItemID, decimal.Parse(cell.Value), decimal.Parse(cell.Value), (decimal)item.Rate, lockInfo, new[] { "Preparer" });
                // Waiting on the task blocks this thread until the row is built, and Result then
                // holds the GridResult.
                updateRow.Wait();
                rows.Add(updateRow.Result.Row.ToString());
            }

            return rows ?? new List<string>();
        }

        /// <summary>
        /// Adds an item and optionally a linked item to a calculation group
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The ID of the tax return year you are calculating</param>
        /// <param name="calculationGroupID">The group the item is added to</param>
        /// <param name="linkedItemID">The item the linked item is based on</param>
        /// <param name="itemTitle">The title of the new item</param>
        /// <param name="newRate">Rate of DTC (in percent, not decimal)</param>
        /// <param name="itemCount">The number of items in the group</param>
        /// <param name="lockInfo">The user adding the items</param>
        public static async Task AddItems(IRenveFenDbContext db, int trYearID, int calculationGroupID, long? linkedItemID, string itemTitle, decimal newRate, int itemCount, LockInfo lockInfo)
        {
            // Nothing is added when neither a title nor a linked item is given.
            if (itemTitle == null &&
                    linkedItemID == null)
            {
                return;
            }

            decimal newItemCA = 0, newItemTB = 0, newItemCost = 0, newItemOriginalCost = 0, newitemOpeningCA = 0, newitemOpeningTB = 0;
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            long syncKey = db.GetID("TRDTCItem");
            // One slot more than the current count, to hold the new item.
            var itemsCount = itemCount + 1;
            var calculationGroup = db.TRDTCGroup.Single(g => g.TRDTCGroupID == calculationGroupID);
            TRDTCItem[] items = new TRDTCItem[itemsCount];
            db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID && tdi.CalculationGroupID == calculationGroupID).OrderBy(tdi => tdi.DTCGroupOrder).Take(itemCount).ToArray().CopyTo(items, 0);
            TRDTCItem linkedItem;

            // re-number items following the new one
            for (int i = itemsCount - 1; i > 0; i--)
            {
                if (items[i - 1] != null)
                {
                    items[i - 1].DTCGroupOrder = i + 1;
                }
            }

            // add the linked item first and populate it with the item of choice details
            if (linkedItemID != null && calculationGroup.Name != "Capital")
            {
                linkedItem = new TRDTCItem();
                // The linked item goes at position 2, and the new item below takes position 1.
                linkedItem.DTCGroupOrder = 2;
                linkedItem.CalculationGroupID = calculationGroupID;
                linkedItem.TRYearID = trYearID;

                // Single throws if linkedItemID matches no item.
                var itemToDuplicate = db.TRDTCItem.Single(i => i.TRDTCItemID == linkedItemID);
                linkedItem.Title = "Linked To " + itemToDuplicate.Title;

                linkedItem.Rate = newRate;

                // local
                linkedItem.OpeningCA = itemToDuplicate.OpeningCA;
                linkedItem.OpeningTB = itemToDuplicate.OpeningTB;
                linkedItem.CalculationTB = itemToDuplicate.CalculationTB;
                linkedItem.CalculationCA = itemToDuplicate.CalculationCA;
                linkedItem.Shared = false;
                linkedItem.LockInfo = itemToDuplicate.LockInfo;

                // get foreign
                linkedItem.ForOpeningCA = itemToDuplicate.ForOpeningCA;
                linkedItem.ForOpeningTB = itemToDuplicate.ForOpeningTB;
                linkedItem.ForCostExchangeRate = itemToDuplicate.ForCostExchangeRate;
                linkedItem.ForShared = itemToDuplicate.ForShared;

                // other facts
                linkedItem.TaxRateYearID = trYear.TaxRateYearID;
                linkedItem.Residential = (bool)trYear.Residential;

                // The linked item copies the opening and foreign values but starts with zero CA,
                // TB and costs.
                linkedItem.CA = 0;
                linkedItem.TB = 0;
                linkedItem.Cost = 0;
                linkedItem.OriginalCost = 0;
                linkedItem.InAddition = true;
                linkedItem.SyncKey = syncKey;

                items[itemCount] = linkedItem;
                db.TRDTCItem.Add(linkedItem);
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"{calculationGroup.Name}: Item added by preparer"));
            }

            // add the item of choice
            TRDTCItem item = new();

            // user stuff
            item.DTCGroupOrder = 1;
            item.CalculationGroupID = calculationGroupID;
            item.TRYearID = trYearID;
            item.Title = itemTitle;
            item.Rate = newRate;

            // local
            item.OpeningCA = newitemOpeningCA;
            item.OpeningTB = newitemOpeningTB;
            item.CalculationTB = false;
            item.CalculationCA = false;
            item.Shared = false;
            item.LockInfo = null;

            // get foreign
            item.ForOpeningCA = 0;
            item.ForOpeningTB = 0;
            item.ForCostExchangeRate = 1;
            item.ForShared = false;

            // other facts
            item.TaxRateYearID = trYear.TaxRateYearID;
            // A null Residential on the year counts as false here. The linked item above instead
            // casts the value, which throws on null.
            item.Residential = trYear.Residential == true;

            item.CA = newItemCA;
            item.TB = newItemTB;
            item.Cost = newItemCost;
            item.OriginalCost = newItemOriginalCost;
            item.InAddition = true;
            item.SyncKey = syncKey;
            // The new item is placed in the first slot only when a title was given.
            if (itemTitle != null)
            {
                items[0] = item;
                db.TRDTCItem.Add(item);
            }

            await db.SaveChangesAsync(new AuditInfo(lockInfo, $"{calculationGroup.Name}: Item added by preparer"));
        }

        /// <summary>
        /// Deletes items and renumbers the remaining ones
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The ID of the tax return year you are calculating</param>
        /// <param name="currentItemIDs">The items to delete</param>
        /// <param name="lockInfo">This user</param>
        public static async Task DeleteItems(IRenveFenDbContext db, int trYearID, List<long> currentItemIDs, LockInfo lockInfo)
        {
            // The items are deleted before renumbering, so the query below sees only the items
            // that remain.
            foreach (var currentItemID in currentItemIDs)
            {
                db.DeleteTRDTCItem(currentItemID);
            }

            // SyncKey calculation
            var syncKey = new SyncKeyCalculation(db);

            var tryear = DatabaseSelector.SelectTRYear(db, trYearID);
            syncKey.AddTRYear(tryear);

            // renumber
            var items = db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID).OrderBy(tdi => tdi.CalculationGroupID).ThenBy(tdi => tdi.DTCGroupOrder);
            // Same renumbering as in SwapItem. Each group's DTCGroupOrder becomes a gap-free 1..n
            // that follows the existing order.
            int groupID = 0;
            int orderInGroup = 0;

            foreach (var itr in items)
            {
                if (groupID != (int)itr.CalculationGroupID)
                {
                    orderInGroup = 0;
                    groupID = (int)itr.CalculationGroupID;
                }

                itr.DTCGroupOrder = ++orderInGroup;
            }

            await db.SaveChangesAsync(new AuditInfo(lockInfo, "Deleted"));
        }

        /// <summary>
        /// Rolls back an item
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trDTCItemID">The item to roll back</param>
        /// <param name="lockInfo">This user</param>
        public static async Task RollbackItem(IRenveFenDbContext db, long trDTCItemID, LockInfo lockInfo)
        {
            var item = db.TRDTCItem.Single(dtcItem => dtcItem.TRDTCItemID == trDTCItemID);
            // A snapshot with the same TRDTCItemID must exist in PRVTRDTCItem. Single throws if
            // there is none or more than one.
            var prvItem = db.PRVTRDTCItem.Single(dtcItem => dtcItem.TRDTCItemID == trDTCItemID);

            // Every stored field is copied back from the snapshot, including the group and
            // position. Sibling positions are not renumbered, so two items can end up sharing a
            // position.
            item.TRDTCItemID = prvItem.TRDTCItemID;
            item.CalculationGroupID = prvItem.CalculationGroupID;
            item.Title = prvItem.Title;
            item.DTCGroupOrder = prvItem.DTCGroupOrder;
            item.Rate = prvItem.Rate;

            item.Cost = prvItem.Cost;
            item.OriginalCost = prvItem.OriginalCost;

            item.TaxRateYearID = prvItem.TaxRateYearID;

            item.CA = prvItem.CA;
            item.TB = prvItem.TB;
            item.OpeningCA = prvItem.OpeningCA;
            item.OpeningTB = prvItem.OpeningTB;
            item.CalculationTB = prvItem.CalculationTB;
            item.CalculationCA = prvItem.CalculationCA;
            item.Shared = prvItem.Shared;
            item.Residential = prvItem.Residential;
            item.InAddition = prvItem.InAddition;

            item.ForCostExchangeRate = prvItem.ForCostExchangeRate;
            item.ForOpeningCA = prvItem.ForOpeningCA;
            item.ForOpeningTB = prvItem.ForOpeningTB;
            item.ForShared = prvItem.ForShared;

            // Rolling back always clears the item's lock, whatever the snapshot held.
            item.LockInfo = null;

            await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Rollbacked - {item.TRDTCItemID}"));
        }

        /// <summary>
        /// Moves an item up the list
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The ID of the tax return year you are calculating</param>
        /// <param name="currentItemID">The item to move up</param>
        /// <param name="lockInfo">This user</param>
        public static async Task MoveItemUp(IRenveFenDbContext db, int trYearID, long currentItemID, LockInfo lockInfo)
        {
            var itemToMoveUp = db.TRDTCItem.Single(tdi => tdi.TRDTCItemID == currentItemID);

            // The previous item is the nearest lower position in the same group and year, not
            // strictly position minus one. A gap in the numbering therefore does not stop a move
            // up.
            var prevItemToMoveUp = (from tdi in db.TRDTCItem
                                    where tdi.TRYearID == trYearID
                                    && tdi.CalculationGroupID == itemToMoveUp.CalculationGroupID
                                    && tdi.DTCGroupOrder < itemToMoveUp.DTCGroupOrder
                                    select tdi)
                .OrderByDescending(tdi => tdi.DTCGroupOrder)
                .FirstOrDefault();

            if (prevItemToMoveUp != null)
            {
                // don't forget running shares either
                var runningShareItem = db.TRDTCItem.SingleOrDefault(tdi => tdi.DependentTRDTCItemID == itemToMoveUp.TRDTCItemID);
                itemToMoveUp.DependentTRDTCItemID = prevItemToMoveUp.DependentTRDTCItemID;
                prevItemToMoveUp.DependentTRDTCItemID = null;

                var prevItemToMoveUpRunningShares = db.TRDTCItem.SingleOrDefault(tdi => tdi.DependentTRDTCItemID == prevItemToMoveUp.TRDTCItemID);

                if (prevItemToMoveUpRunningShares != null)
                {
                    prevItemToMoveUpRunningShares.DependentTRDTCItemID = itemToMoveUp.TRDTCItemID;
                }

                if (runningShareItem != null)
                {
                    runningShareItem.DependentTRDTCItemID = prevItemToMoveUp.TRDTCItemID;
                }

                // don't forget to tell any successive items about the change
                var following = db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID && tdi.CalculationGroupID == itemToMoveUp.CalculationGroupID && tdi.DTCGroupOrder > itemToMoveUp.DTCGroupOrder);

                foreach (var tfi in following)
                {
                    tfi.DependentTRDTCItemID = null;
                }

                // finally swap the move order pointers
                int tempOrder = itemToMoveUp.DTCGroupOrder;
                itemToMoveUp.DTCGroupOrder = prevItemToMoveUp.DTCGroupOrder;
                prevItemToMoveUp.DTCGroupOrder = tempOrder;

                // The two saves only label the audit. The second may find no pending changes.
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped possible dependent"));
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped item order"));
            }
        }

        /// <summary>
        /// Moves an item down the list
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The ID of the tax return year you are calculating</param>
        /// <param name="currentItemID">The item to move down</param>
        /// <param name="lockInfo">This user</param>
        public static async Task MoveItemDown(IRenveFenDbContext db, int trYearID, long currentItemID, LockInfo lockInfo)
        {
            var itemToMoveUp = db.TRDTCItem.Single(tdi => tdi.TRDTCItemID == currentItemID);

            // Unlike MoveItemUp, only the item at exactly the next position qualifies. If the
            // numbering has a gap after this item, nothing moves.
            var prevItemToMoveUp = (from tdi in db.TRDTCItem
                                    where tdi.TRYearID == trYearID
                                    && tdi.CalculationGroupID == itemToMoveUp.CalculationGroupID
                                    && tdi.DTCGroupOrder == itemToMoveUp.DTCGroupOrder + 1
                                    select tdi)
                .FirstOrDefault();

            if (prevItemToMoveUp != null)
            {
                // don't forget running shares either
                var runningShareItem = db.TRDTCItem.SingleOrDefault(tdi => tdi.DependentTRDTCItemID == itemToMoveUp.TRDTCItemID);
                itemToMoveUp.DependentTRDTCItemID = prevItemToMoveUp.DependentTRDTCItemID;
                prevItemToMoveUp.DependentTRDTCItemID = null;

                var prevItemToMoveUpRunningShares = db.TRDTCItem.SingleOrDefault(tdi => tdi.DependentTRDTCItemID == prevItemToMoveUp.TRDTCItemID);

                if (prevItemToMoveUpRunningShares != null)
                {
                    prevItemToMoveUpRunningShares.DependentTRDTCItemID = itemToMoveUp.TRDTCItemID;
                }

                if (runningShareItem != null)
                {
                    runningShareItem.DependentTRDTCItemID = prevItemToMoveUp.TRDTCItemID;
                }

                // don't forget to tell any successive items about the change
                var following = db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID && tdi.CalculationGroupID == itemToMoveUp.CalculationGroupID && tdi.DTCGroupOrder > itemToMoveUp.DTCGroupOrder);

                foreach (var tfi in following)
                {
                    tfi.DependentTRDTCItemID = null;
                }

                // finally swap the move order pointers
                int tempOrder = itemToMoveUp.DTCGroupOrder;
                itemToMoveUp.DTCGroupOrder = prevItemToMoveUp.DTCGroupOrder;
                prevItemToMoveUp.DTCGroupOrder = tempOrder;

                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped possible dependent"));
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped item order"));
            }
        }

        /// <summary>
        /// Swaps an item between Additions/Disposals group and the Additions With Concessions/Deductions group
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The ID of the tax return year you are calculating</param>
        /// <param name="itemID">The item to swap between Additions/Disposals group and the Additions With Concessions/Deductions group</param>
        /// <param name="lockInfo">This user</param>
        public static async Task SwapItem(IRenveFenDbContext db, int trYearID, long itemID, LockInfo lockInfo)
        {
            var itemToSwapIn = db.TRDTCItem.Single(tdi => tdi.TRDTCItemID == itemID);
            // Only items in the "Concessions" group can be swapped out, and the item itself is
            // excluded. Ordering by group and then order position picks the lowest-positioned
            // concession. The group filter runs in memory after AsEnumerable, so every item of the
            // year is loaded first.
            var itemToSwapOut = db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID && tdi.TRDTCItemID != itemID)
                                .OrderBy(tdi => tdi.CalculationGroupID)
                                .ThenBy(tdi => tdi.DTCGroupOrder)
                                .AsEnumerable()
                                .Where(tdi => tdi.CalculationGroup != null && tdi.CalculationGroup.Name == "Concessions").FirstOrDefault();

            // null check
            if (itemToSwapOut != null)
            {
                // swap the position of the item
                int itemInLocation = itemToSwapIn.DTCGroupOrder;
                // Positions are exchanged before the groups so that each item lands where the
                // other stood. The renumbering below then closes any gaps this leaves.
                itemToSwapIn.DTCGroupOrder = itemToSwapOut.DTCGroupOrder;
                itemToSwapOut.DTCGroupOrder = itemInLocation;

                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped group order of items"));

                // swap the item number
                int itemInNumber = itemToSwapIn.CalculationGroupID ?? 0;
                itemToSwapIn.CalculationGroupID = itemToSwapOut.CalculationGroupID;
                itemToSwapOut.CalculationGroupID = itemInNumber;

                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped CalculationGroupID"));

                // renumber
                var allItems = db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID).OrderBy(tdi => tdi.CalculationGroupID).ThenBy(tdi => tdi.DTCGroupOrder);

                int groupID = 0;
                int orderInGroup = 0;

                foreach (var itr in allItems)
                {
                    // Items are sorted by group and then order, and numbering restarts at 1
                    // whenever the group changes. For example, group 3 with orders 1, 4, 7 becomes
                    // 1, 2, 3. The starting groupID of 0 means the first group always triggers a
                    // reset.
                    if (groupID != itr.CalculationGroupID)
                    {
                        orderInGroup = 0;
                        groupID = (int)itr.CalculationGroupID;
                    }

                    itr.DTCGroupOrder = ++orderInGroup;
                }

                // This runs after the groups have been exchanged, so
                // itemToSwapOut.CalculationGroup now reflects its new group and decides which name
                // is logged.
                string calculationName = itemToSwapOut.CalculationGroup.Name == "Concessions" ? "Additions" : "Concessions";

                // Both audit entries are written after renumbering, and each save commits whatever
                // is still pending.
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped nonmonetary - {itemToSwapIn.TRDTCItemID}"));
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Swapped to {calculationName}"));
            }
        }

        /// <summary>
        /// Checks the tax return year is editable based on the roles a user has and the tax return state
        /// </summary>
        /// <param name="db">IRenveFenDbContext</param>
        /// <param name="trYearID">The ID of the tax return year you are calculating</param>
        /// <param name="roles">The calling users WindowsAccount.DomainRolesOnly</param>
        /// <returns>True if a user has the role and the state is in a state they can edit</returns>
        internal static bool IsTaxReturnEditable(IRenveFenDbContext db, int trYearID, string[] roles)
        {
            // retrieve the data
            List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);
            DatabaseSelector.SelectTRYear(db, trYearID);

            // Company is included because the reviewer and approver checks below read its
            // editability flags.
            TRYear tryear = db.TRYear.Include(x => x.Company).Single(tryear => tryear.TRYearID == trYearID);

            // check for the state the user is in based on the roles assigned to them
            if (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)"))
            {
                if (tryear.CalculationStateID == states.FilterByName("New").CalculationStateID ||
                    tryear.CalculationStateID == states.FilterByName("Needs Adjustments").CalculationStateID)
                {
                    return true;
                }
            }

            if (roles.Contains("Reviewer") &&
                tryear.Company.ReviewerCalculationEditable &&
                tryear.CalculationStateID == states.FilterByName("Review Requested").CalculationStateID)
            {
                return true;
            }

            if (roles.Contains("Approver") &&
                tryear.Company.ApproverCalculationEditable &&
                tryear.CalculationStateID == states.FilterByName("Approval Requested").CalculationStateID)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes an item provided and calculates the status change (disposal)
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are operating on</param>
        /// <param name="openingCA">The opening capital amount</param>
        /// <param name="openingTB">The opening deferred tax balance</param>
        /// <param name="rate">How much DTC are we allowing per year</param>
        /// <param name="scDRJournal">The journal to apply to the account which controls the deferred tax balance</param>
        /// <param name="scCRJournal">The journal to apply to the account which controls the capital account</param>
        /// <param name="dtCRJournal">The journal to apply to the deferred taxation provision account</param>
        /// <param name="lockInfo">Who we are</param>
        public static async Task DoStatusChange(IRenveFenDbContext db, int trYearID, long itemID, decimal openingCA, decimal openingTB, decimal rate, string scJournalName, string scDRJournal, string scCRJournal, string dtCRJournal, LockInfo lockInfo)
        {
            // The default status change journals are written before the item is loaded, so they
            // exist even if the steps below throw.
            await upsertDefaultSCJournals(db, trYearID, lockInfo);

            var item = db.TRDTCItem.Single(tdi => tdi.TRDTCItemID == itemID);

            // get opening values
            decimal newOpeningCA = openingCA;
            decimal newOpeningTB = openingTB;

            // create the new values
            decimal newCA = 0;
            decimal newTB = 0;
            decimal newRate = rate;

            var syncKey = new SyncKeyCalculation(db);
            var tryear = DatabaseSelector.SelectTRYear(db, (int)item.TRYearID);
            syncKey.AddTRYear(tryear);

            // The item must depend on an existing item, because Single throws if there is none.
            // That item's CA and TB are zeroed before the dependency link is removed.
            var dependentTo = db.TRDTCItem.Single(tdi => tdi.TRDTCItemID == item.DependentTRDTCItemID);
            dependentTo.CA = 0;
            dependentTo.TB = 0;

            // remove dependencies
            item.DependentTRDTCItemID = null;

            // update the fields on the item being disposed to the new closing and dependency planning
            item.OpeningCA = newOpeningCA;
            item.OpeningTB = newOpeningTB;
            item.Rate = newRate;
            item.CA = newCA;
            item.TB = newTB;

            if (scCRJournal != null && scCRJournal != "")
            {
                // recalculate dependent items
                await doRecalculationAuto(db, dependentTo.TRDTCItemID, dependentTo.CA, dependentTo.TB, (decimal)dependentTo.Rate, scCRJournal, dtCRJournal, lockInfo);
            }

            await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Item status change - {item.TRDTCItemID}"));
        }

        /// <summary>
        /// Takes an item provided and calculates the rate change
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are operating on</param>
        /// <param name="rate">How much DTC are we allowing per year</param>
        /// <param name="trCRJournal">The journal to apply to the account which controls the deferred tax balance</param>
        /// <param name="dtCRJournal">The journal to apply to the deferred taxation provision account</param>
        /// <param name="afterCurrentYear">Whether we are calculating the rate change from the following year ie. dynamic values</param>
        /// <param name="lockInfo">Who we are</param>
        public static async Task DoRateChange(IRenveFenDbContext db, int trYearID, long itemID, decimal rate, string trCRJournal, string dtCRJournal, bool afterCurrentYear, LockInfo lockInfo)
        {
            var item = db.TRDTCItem.Single(tdi => tdi.TRDTCItemID == itemID);
            decimal ca, tb, newRate;

            // For a change from the following year, the current closing CA and TB are used and the
            // stored rate is kept. The rate argument is then ignored. Otherwise the opening values
            // are used with the new rate.
            if (afterCurrentYear)
            {
                ca = (decimal)item.CA;
                tb = (decimal)item.TB;
                newRate = (decimal)item.Rate;
            }
            else
            {
                ca = (decimal)item.OpeningCA;
                tb = (decimal)item.OpeningTB;
                newRate = rate;
            }

            await doRateChange(db, itemID, ca, tb, newRate, trCRJournal, dtCRJournal, lockInfo);
        }

        /// <summary>
        /// Takes an item provided and splits it
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are operating on</param>
        /// <param name="items">The item split</param>
        /// <param name="linkedItems">The linked items split</param>
        /// <param name="lockInfo">Who we are</param>
        public static async Task DoSplit(IRenveFenDbContext db, int trYearID, long itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo)
        {
            // variables
            var trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            // The item is read before it is deleted. Its group, rate and residency are copied onto
            // every split item created below.
            var itemAs = DatabaseSelector.SelectTRDTCItem(db, itemID);
            var taxRateYear = trYear.TaxRateYearID;
            var formationDate = trYear.Company.FormationDate;

            // delete the current item
            db.DeleteTRDTCItem(itemID);

            // check if anything exists on the item from internal requests
            bool hasInternalRequest = db.TRInternalRequest.Any(tdi => tdi.TRDTCItemID == itemID);

            // the inserts
            int groupNumber = 0;
            long syncKey = db.GetID("TRDTCItem");

            // get the number of items that are not being split
            var allItemsThatAreNotThisOne = db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID && tdi.CalculationGroupID == itemAs.CalculationGroupID).ToList();
            var numberOfItemsThatAreNotThisOne = allItemsThatAreNotThisOne.Count;

            // create all the items
            for (int i = 0; i < items.Length; i++)
            {
                // instantiate a new entity
                TRDTCItem item = new TRDTCItem();

                // transpose across values provided by the user
                item.TRYearID = trYearID;
                item.CalculationGroupID = itemAs.CalculationGroupID;
                item.DTCGroupOrder = numberOfItemsThatAreNotThisOne + ++groupNumber;
                item.Title = items[i].Title;
                item.Cost = items[i].Cost;
                item.OriginalCost = items[i].OriginalCost;

                // apply objects not from entity
                item.Rate = itemAs.Rate;
                item.Residential = trYear.Residential == true;
                item.TaxRateYearID = taxRateYear;
                item.SyncKey = syncKey;

                // calculated values
                item.OpeningTB = 0;
                item.TB = 0;
                item.CalculationTB = false;

                // has the user specified an opening CA
                if (items[i].OpeningCA != 0)
                {
                    item.OpeningCA = items[i].OpeningCA;
                    item.CA = items[i].OpeningCA;
                    item.CalculationCA = true;
                    item.ForOpeningCA = 0;
                    item.ForCostExchangeRate = 1;
                    item.SyncKey = db.GetID("TRDTCItem");
                }
                else
                {
                    item.OpeningCA = 0;
                    item.CA = 0;
                    item.CalculationCA = false;
                }

                // now save
                db.TRDTCItem.Add(item);
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Item split - {item.TRDTCItemID}"));
            }

            // create all the linked items
            for (int i = 0; i < linkedItems.Length; i++)
            {
                // instantiate a new entity
                TRDTCItem item = new TRDTCItem();

                // transpose across values provided by the user
                item.TRYearID = trYearID;
                item.CalculationGroupID = itemAs.CalculationGroupID;
                // groupNumber keeps counting from the split items, so linked items are placed
                // after them.
                item.DTCGroupOrder = numberOfItemsThatAreNotThisOne + ++groupNumber;
                item.Title = linkedItems[i].Title;
                item.Cost = linkedItems[i].Cost;
                item.OriginalCost = linkedItems[i].OriginalCost;

                // apply objects not from entity
                item.Rate = itemAs.Rate;
                item.Residential = trYear.Residential == true;
                item.TaxRateYearID = taxRateYear;
                item.SyncKey = syncKey;

                // calculated values
                item.OpeningTB = 0;
                item.TB = 0;
                item.CalculationTB = false;

                // has the user specified an opening CA
                if (linkedItems[i].OpeningCA != 0)
                {
                    item.OpeningCA = linkedItems[i].OpeningCA;
                    item.CA = linkedItems[i].OpeningCA;
                    item.CalculationCA = true;
                    item.ForOpeningCA = 0;
                    item.ForCostExchangeRate = 1;
                    item.SyncKey = db.GetID("TRDTCItem");
                }
                else
                {
                    item.OpeningCA = 0;
                    item.CA = 0;
                    item.CalculationCA = false;
                }

                // now save
                db.TRDTCItem.Add(item);
                await db.SaveChangesAsync(new AuditInfo(lockInfo, $"Linked item split - {item.TRDTCItemID}"));
            }

            // sync key
            var syncKeyCalculation = new SyncKeyCalculation(db);
            var tryear = DatabaseSelector.SelectTRYear(db, trYearID);
            syncKeyCalculation.AddTRYear(tryear);

            // renumber the objects
            var itemsToRenumber = db.TRDTCItem.Where(tdi => tdi.TRYearID == trYearID).OrderBy(tdi => tdi.CalculationGroupID).ThenBy(tdi => tdi.DTCGroupOrder);
            // groupNumber is reused here as the group tracker for renumbering, and it restarts at
            // 0.
            groupNumber = 0;
            int orderInGroup = 0;

            foreach (var itr in itemsToRenumber)
            {
                if (groupNumber != itr.CalculationGroupID)
                {
                    orderInGroup = 0;
                    groupNumber = (int)itr.CalculationGroupID;
                }

                itr.DTCGroupOrder = ++orderInGroup;
            }

            await db.SaveChangesAsync(new AuditInfo(lockInfo, "Item split"));

            // mark the items of any related internal request as changed
            if (hasInternalRequest)
            {
                var internalRequest = db.TRInternalRequest.Where(tdi => tdi.TRDTCItemID == itemID).FirstOrDefault();

                foreach (var item in internalRequest.TRDTCFunctionalAllocation)
                {
                    // Stamping Versionless with the current UTC time marks each allocated item of
                    // the request as changed.
                    item.TRDTCItem.Versionless = DateTime.UtcNow;
                }
            }

            // save
            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Creates the XML for an adjustment
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are operating on</param>
        /// <param name="inFC">Whether to present values the user entered in foreign currency</param>
        /// <param name="adjustmentType">The reason for the opening of the deferred tax calculator</param>
        /// <param name="openingCA">The opening capital amount</param>
        /// <param name="openingTB">The opening deferred tax balance</param>
        /// <param name="lockInfo">Who we are</param>
        /// <param name="roles">Our roles</param>
        internal static async Task<GridResult> CreateAdjustmentXML(IRenveFenDbContext db, int trYearID, long itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, string[] roles)
        {
            string gridRow = await GetAdjustmentXML(db, trYearID, itemID, inFC, adjustmentType, openingCA, openingTB, lockInfo, roles);
            TRDTCItem item = db.TRDTCItem.Include(x => x.CalculationGroup).Single(tdi => tdi.TRDTCItemID == itemID);
            bool editable = IsTaxReturnEditable(db, trYearID, roles);

            // The row is marked for update only when the return is editable. Otherwise the state
            // is None, so the grid receives the markup without an edit state.
            return new GridResult
            {
                Row = new RenveFen.Data.Grid.Row()
                {
                    RowKey = item.TRDTCItemID.ToString(),
                    CellValues = gridRow,
                    State = editable ? CrudEnum.Update : CrudEnum.None,
                },
            };
        }

        /// <summary>
        /// Creates the XML for a grid row after a user changed anything
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are creating the inline edit XML for</param>
        /// <param name="inFC">Whether to present values the user entered in foreign currency</param>
        /// <param name="adjustmentType">The reason for the opening of the deferred tax calculator</param>
        /// <param name="openingCA">The opening capital amount</param>
        /// <param name="openingTB">The opening deferred tax balance</param>
        /// <param name="lockInfo">Who we are</param>
        /// <param name="roles">The roles of the prepaerer</param>
        /// <returns>XML representing the item provided</returns>
        public static async Task<string> GetAdjustmentXML(IRenveFenDbContext db, int trYearID, long itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, string[] roles)
        {
            TRDTCItem item = db.TRDTCItem.Include(x => x.CalculationGroup).Single(tdi => tdi.TRDTCItemID == itemID);
            bool editable = IsTaxReturnEditable(db, trYearID, roles);
            // Values in foreign currency are divided by the exchange rate, and by twice the rate
            // when the item is shared. Outside foreign currency the divider is 1. For example, a
            // rate of 1.5 on a shared item gives a divider of 3, so an OpeningCA of 300 shows as
            // 100.00.
            decimal divider = inFC == true ? item.ForShared == true ? (decimal)item.ForCostExchangeRate * 2 : (decimal)item.ForCostExchangeRate : 1;

            return RuleEngine.CreateXML(
                new
                {
                    item.TRDTCItemID,
                    item.CalculationGroup.Name,
                    inFC,
                    item.Residential,
                    Disability1 = editable && item.Residential == false && (adjustmentType == DTCOBAdjustType.None || adjustmentType == DTCOBAdjustType.OpeningBalanceAdjustment),
                    Disability2 = true,
                    Disability3 = editable && (adjustmentType == DTCOBAdjustType.None || adjustmentType == DTCOBAdjustType.OpeningBalanceAdjustment),
                    Disability4 = editable && (adjustmentType == DTCOBAdjustType.None || adjustmentType == DTCOBAdjustType.OpeningBalanceAdjustment) && (bool)item.CalculationCA,
                    Disability5 = editable && (bool)item.CalculationCA && (adjustmentType == DTCOBAdjustType.None || adjustmentType == DTCOBAdjustType.OpeningBalanceAdjustment),
                    Disability8 = editable && item.Residential == true,
                    Disability12 = editable && (adjustmentType == DTCOBAdjustType.None && (item.CalculationGroup.Name == "Non-monetary" || item.CalculationGroup.Name == "Concessions" || item.CalculationGroup.Name == "Charitable")),
                    Title = item.Title,
                    CalculationType = @"by estimating " + Estimation.ToString(adjustmentType),
                    OpeningCA = Math.Round((decimal)item.OpeningCA / divider, 2).ToString("C", GUIConstants.ci),
                    OpeningCA1 = Math.Round((decimal)item.OpeningCA / divider, 2),
                    Rate = ((decimal)item.Rate / 100).ToString("P2"),
                    ForOpeningCA = Math.Round((decimal)item.ForOpeningCA, 2).ToString("C", GUIConstants.ci),
                    OpeningCA2 = Math.Round((decimal)item.OpeningCA, 2).ToString("C"),
                    OpeningTB = inFC == false ? Math.Round((decimal)item.OpeningTB, 2).ToString("C", GUIConstants.ci) : Math.Round((decimal)item.OpeningTB / divider, 2).ToString("C", GUIConstants.ci),
                    OpeningTB1 = inFC == false ? Math.Round((decimal)item.OpeningTB, 2) : Math.Round((decimal)item.OpeningTB / divider, 2),
                },
                @"
<row>
    <UNIQUE_ID>{TRDTCItemID}</UNIQUE_ID>
    <cells>
        <cell backcolor=""white"" forecolor=""{?Residential ? red : black}"">{Name ?? EMPTY}</cell>
        <cell forecolor=""{?Residential ? red : black}"">Adjustment</cell>
        <cell itemstyle=""{?Disability1 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability1 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability1 ? true : false}"" copyable=""{?Disability1 ? true : false}"">{Residential ? No : {Disability1 ? {Title} : {Title}}}</cell>
        <cell itemstyle=""{?Disability2 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability2 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability2 ? true : false}"" copyable=""{?Disability2 ? true : false}"">{Disability2 ? {CalculationType}: {CalculationType}}</cell>
        <cell itemstyle=""{?Disability3 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability3 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability3 ? true : false}"" copyable=""{?Disability3 ? true : false}"">{Disability3 ? {inFC ? {OpeningCA} : {OpeningCA1}} : {OpeningCA1}}</cell>
        <cell itemstyle=""{?Disability5 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability5 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability5 ? true : false}"" copyable=""{?Disability5 ? true : false}"">{Disability5 ? {inFC ? {ForOpeningCA} : {OpeningCA2}}: {OpeningCA2}}</cell>
        <cell itemstyle=""{?Disability4 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability4 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability4 ? true : false}"" copyable=""{?Disability4 ? true : false}""></cell>
        <cell itemstyle=""{?Disability8 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability8 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability8 ? true : false}"" copyable=""{?Disability8 ? true : false}"">{Rate}</cell>
        <cell itemstyle=""{?Disability12 ? DDLDarkGreenItem : RightDarkGreenItem}"" forecolor=""{?Disability12 ? black : black }"" focusedstyle=""{?Disability12 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability12 ? true : false}"" copyable=""{?Disability12 ? true : false}"">{Disability12 ? {inFC ? {OpeningTB} : {OpeningTB1}} : {OpeningTB1}}</cell>
    </cells>
</row>
");
        }

        /// <summary>
        /// Creates the XML for a Split
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item</param>
        /// <param name="items">The item split</param>
        /// <param name="linkedItems">The linked items split</param>
        /// <param name="lockInfo">Who we are</param>
        /// <param name="roles">Our roles</param>
        internal static async Task<GridResult> CreateSplitXML(IRenveFenDbContext db, int trYearID, long itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo, string[] roles)
        {
            string gridRow = await GetSplitXML(db, trYearID, itemID, items, linkedItems, lockInfo, roles);
            TRDTCItem item = db.TRDTCItem.Include(x => x.CalculationGroup).Single(tdi => tdi.TRDTCItemID == itemID);
            bool editable = IsTaxReturnEditable(db, trYearID, roles);

            return new GridResult
            {
                Row = new RenveFen.Data.Grid.Row()
                {
                    RowKey = item.TRDTCItemID.ToString(),
                    CellValues = gridRow,
                    State = editable ? CrudEnum.Update : CrudEnum.None,
                },
            };
        }

        /// <summary>
        /// Creates the XML for a grid row after a user changed anything
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item</param>
        /// <param name="items">The item split</param>
        /// <param name="linkedItems">The linked items split</param>
        /// <param name="lockInfo">Our lock info</param>
        /// <param name="roles">The roles of the prepaerer</param>
        /// <returns>XML representing the item provided</returns>
        public static async Task<string> GetSplitXML(IRenveFenDbContext db, int trYearID, long itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo, string[] roles)
        {
            TRDTCItem item = db.TRDTCItem.Include(x => x.CalculationGroup).Single(tdi => tdi.TRDTCItemID == itemID);
            bool editable = IsTaxReturnEditable(db, trYearID, roles);

            string splitItems;

            {
                string xmlRow = @"
<row>
    <UNIQUE_ID>{TRDTCItemID}</UNIQUE_ID>
    <cells>
        <cell>{Name}</cell>
        <cell>Split</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{Title}</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{?Cost ?= ""{Cost}"" : """"}</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{?OriginalCost ?= ""{OriginalCost}"" : """"}</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{OpeningCA}</cell>
        <cell></cell>
        <cell></cell>
    </cells>
</row>";

                // One row is produced per split entry. Every row carries the original item's ID as
                // UNIQUE_ID, so the rows are told apart only by position.
                splitItems = string.Concat(items.Select(i => RuleEngine.CreateXML(
                new
                {
                    item.TRDTCItemID,
                    item.CalculationGroup.Name,
                    i.OpeningCA,
                    i.Cost,
                    i.OriginalCost,
                    i.Title,
                }, xmlRow)));
            }

            string splitLinkedItems;

            {
                string xmlRow = @"
<row>
    <UNIQUE_ID>{TRDTCItemID}</UNIQUE_ID>
    <cells>
        <cell>{Name}</cell>
        <cell>Split</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{Title}</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{?Cost ?= ""{Cost}"" : """"}</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{?OriginalCost ?= ""{OriginalCost}"" : """"}</cell>
        <cell style=""RightYellow"" copyable=""true"" focusedstyle=""DDLDarkYellowItem"" itemstyle=""DDLDarkYellowItem"" readonly=""false"" itempasteable=""true"">{OpeningCA}</cell>
        <cell></cell>
        <cell></cell>
    </cells>
</row>";

                splitLinkedItems = string.Concat(linkedItems.Select(i => RuleEngine.CreateXML(
                new
                {
                    item.TRDTCItemID,
                    item.CalculationGroup.Name,
                    i.OpeningCA,
                    i.Cost,
                    i.OriginalCost,
                    i.Title,
                }, xmlRow)));
            }

            // Split item rows always come before linked item rows, matching the order in which
            // DoSplit creates them.
            return splitItems + splitLinkedItems;
        }

        /// <summary>
        /// Creates the XML for a rate change
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are operating on</param>
        /// <param name="currentYear">Is the rate change for the current year</param>
        /// <param name="rate">The amount of DTC to write off per year</param>
        /// <param name="lockInfo">Who we are</param>
        /// <param name="roles">Our roles</param>
        internal static async Task<GridResult> CreateRateChangeXML(IRenveFenDbContext db, int trYearID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, string[] roles)
        {
            string gridRow = await GetRateChangeXML(db, trYearID, itemID, currentYear, rate, lockInfo, roles);
            TRDTCItem item = db.TRDTCItem.Include(x => x.CalculationGroup).Single(tdi => tdi.TRDTCItemID == itemID);
            bool editable = IsTaxReturnEditable(db, trYearID, roles);

            return new GridResult
            {
                Row = new RenveFen.Data.Grid.Row()
                {
                    RowKey = item.TRDTCItemID.ToString(),
                    CellValues = gridRow,
                    State = editable ? CrudEnum.Update : CrudEnum.None,
                },
            };
        }

        /// <summary>
        /// Creates the XML for a grid row after a user changed anything
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are creating the inline edit XML for</param>
        /// <param name="currentYear">Is the rate change for the current year</param>
        /// <param name="rate">The amount of DTC to write off per year</param>
        /// <param name="lockInfo">Who we are</param>
        /// <param name="roles">The roles of the prepaerer</param>
        /// <returns>XML representing the item provided</returns>
        public static async Task<string> GetRateChangeXML(IRenveFenDbContext db, int trYearID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, string[] roles)
        {
            TRDTCItem item = db.TRDTCItem.Include(x => x.CalculationGroup).Single(tdi => tdi.TRDTCItemID == itemID);
            bool editable = IsTaxReturnEditable(db, trYearID, roles);

            return RuleEngine.CreateXML(
                new
                {
                    TRDTCItemID = itemID,
                    item.CalculationGroup.Name,
                    Count = rate != 0 ? (int)(100 / (decimal)rate) : 0,
                    Title = item.Title,
                    Residential = item.Residential,
                    currentYear,
                    Disability6 = editable && (item.Residential == false || item.Residential == null),
                    Disability7 = editable && item.Residential == true,
                    CalculationKey = (currentYear == true ? "Applies to the current year": @"From year-end "),
                    rate,
                },
                @"
<row>
    <UNIQUE_ID>{TRDTCItemID}</UNIQUE_ID>
    <cells>
        <cell backcolor=""white"" forecolor=""{?Residential ? red : black}"">{Name ?? EMPTY}</cell>
        <cell forecolor=""{?Residential ? red : black}"">Rate change</cell>
        <cell itemstyle=""{?Disability6 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability6 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability6 ? true : false}"" copyable=""{?Disability6 ? true : false}"">{Title}</cell>
        <cell itemstyle=""{?Disability6 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability6 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability6 ? true : false}"" copyable=""{?Disability6 ? true : false}"">{CalculationKey}</cell>
        <cell itemstyle=""{?Disability6 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability6 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability6 ? true : false}"" copyable=""{?Disability6 ? true : false}"">{?Count ? = ""Over {Count} years"" : """"}</cell>
        <cell itemstyle=""{?Disability7 ? DDLDarkGreenItem : RightDarkGreenItem}"" focusedstyle=""{?Disability7 ? DDLDarkGreenItem : RightDarkGreen}"" itempasteable=""{?Disability7 ? true : false}"" copyable=""{?Disability7 ? true : false}"">{rate}%</cell>
    </cells>
</row>
");
        }

        /// <summary>
        /// Creates the XML for a status change
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="trYearID">The TR Year ID</param>
        /// <param name="itemID">The item we are operating on</param>
        /// <param name="openingCA">The opening capital amount</param>
        /// <param name="openingTB">The opening deferred tax balance</param>
        /// <param name="rate">How much DTC are we allowing per year</param>
        /// <param name="lockInfo">Who we are</param>
        /// <param name="roles">Our roles</param>
        internal static async Task<GridResult> CreateStatusChangeXML(IRenveFenDbContext db, int trYearID, long itemID, decimal openingCA, decimal openingTB, decimal rate, LockInfo lockInfo, string[] roles)
        {
            // A status change row reuses the adjustment row without foreign currency and with
            // adjustment type None. The openingCA, openingTB and rate arguments are not used by
            // that rendering.
            string gridRow = await GetAdjustmentXML(db, trYearID, itemID, false, DTCOBAdjustType.None, openingCA, openingTB, lockInfo, roles);
            TRDTCItem item = db.TRDTCItem.Single(tdi => tdi.TRDTCItemID == itemID);
            bool editable = IsTaxReturnEditable(db, trYearID, roles);

            return new GridResult
            {
                Row = new RenveFen.Data.Grid.Row()
                {
                    RowKey = item.TRDTCItemID.ToString(),
                    CellValues = gridRow,
                    State = editable ? CrudEnum.Update : CrudEnum.None,
                },
            };
        }
    }
}
