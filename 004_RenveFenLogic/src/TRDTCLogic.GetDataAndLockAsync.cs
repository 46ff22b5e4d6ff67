/*
 * Builds the display data for the DTC calculation grid of one tax year and locks DTC items for
 * editing. GetDataAsync loads the year, company, visible groups and items and the saved
 * calculation state. It asks UserLogic which buttons the caller's roles may see and checks for an
 * existing TRDTC lock through CheckIfExistLockAsync. It then has the first of five fresh
 * CalculationGrid objects write its XML, which is packed as strings into a GridResult.
 * LockItemAsync gets or creates a lock for an item and writes the lock ID into three summary
 * tables through CalculationStateLogic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Group = RenveFen.Framework.Model.Entities.Group;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(TRDTCLogic));

        #region GetData

        /// <summary>
        ///     Returns the Parameters grid.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trYearID"></param>
        /// <param name="itemID"></param>
        /// <param name="lockInfo"></param>
        /// <param name="roles"></param>
        /// <param name="items"></param>
        /// <param name="linkedItems"></param>
        /// <returns></returns>
        public static async Task<GridResult> GetDataAsync(IRenveFenDbContext db, int trYearID, long itemID, LockInfo lockInfo, string[] roles, DTCInfo[] items, DTCInfo[] linkedItems)
        {
            // This method is called a lot, and all the methods we use are read-only, so performance can be gained by setting the
            // auto detect changes off
            db.Configuration.AutoDetectChangesEnabled = false;

            // Any exception below is handed to ExceptionLogic.ShowException and answered with an
            // empty GridResult, so callers can receive null (no state), an empty result or a
            // filled one.
            try
            {
                var taxYear = await db.TRYear.FindAsync(trYearID);
                var company = await CompanyLogic.FindCompanyAsync(db, taxYear);
                // When the year is not found, 0 is passed as the year ID to both group and item
                // lookups.
                var groups = await GroupLogic.GetAllVisibleItemsOrderedAsync(db, taxYear != null ? taxYear.TRYearID : 0);
                var dtcItems = await TRDTCItemLogic.GetAllVisibleDTCItemsOrderedAsync(db, taxYear != null ? taxYear.TRYearID : 0);

                // A missing state returns null, not an empty GridResult, so callers must handle
                // both outcomes.
                var state = CalculationState.GetState(db, trYearID, itemID, CalcType.Grid1);
                if (state == null)
                    return null;

                // Either selection may be null when the state's IDs are not among the visible
                // rows; the null is passed on to the calculation wrappers as is.
                var selectedGroup = groups.FirstOrDefault(b => b.ID == state.GroupID);
                var selectedDTCItem = dtcItems.FirstOrDefault(b => b.ID == state.ItemID);
                var calculationGroup = new CalculationGroup(selectedGroup);
                var calculationItem = new CalculationItem(selectedDTCItem, CalcType.Grid1);

                var showUpdateButton = UserLogic.IsUpdateButtonVisible(roles);
                // && binds tighter than ||, so the button shows when either array is non-null and
                // non-empty; for example items null and linkedItems with one entry gives true.
                var showShowLinkedDependenciesButton = items != null && items.Any() || linkedItems != null && linkedItems.Any();
                var showUnlockButton = UserLogic.IsUnlockButtonVisible(roles);
                var showZeroValuesButton = UserLogic.IsShowZerosButtonVisible(roles);
                var showLockStatusLabel = UserLogic.IsLockStatusLabelVisible(roles);
                var showTargetEstimateButton = UserLogic.IsShowEstimateButtonVisible(roles);

                var existLock = await CheckIfExistLockAsync(db, taxYear, groups, dtcItems);
                var currentUser = await UserLogic.GetCurrentUserAsync(db);

                // All five grids on the state are replaced on every call and share the same
                // lockInfo; slots 4 and 5 hold Grid6 and Grid7, and only the first grid produces
                // XML here.
                state.Item1 = new CalculationGrid(CalcType.Grid1, lockInfo);
                state.Item2 = new CalculationGrid(CalcType.Grid2, lockInfo);
                state.Item3 = new CalculationGrid(CalcType.Grid3, lockInfo);
                state.Item4 = new CalculationGrid(CalcType.Grid6, lockInfo);
                state.Item5 = new CalculationGrid(CalcType.Grid7, lockInfo);

                var grid1 = state.Item1;
                var xmlList = new XmlList();
                var xmlListLinkedAssociated = new XmlList();
                var xmlListLinkedExpected = new XmlList();

                var columnList = new ColumnList();
                var rowList = new RowList();

                // PrintData holds the same columnList instance that GenerateGridXml receives next.
                var printData = new PrintData
                {
                    Company = company,
                    TaxYear = taxYear,
                    User = currentUser,
                    Groups = groups,
                    Items = dtcItems,
                    Columns = columnList,
                    ShowTargetEstimate = showTargetEstimateButton
                };

                // Fills the three XML lists plus the column and row lists, which are read only
                // after this call.
                grid1.GenerateGridXml(xmlList, xmlListLinkedAssociated, xmlListLinkedExpected, columnList, rowList, printData, calculationGroup, calculationItem);

                // lockInfo is dereferenced here, so a null value ends in the catch block;
                // lockedItemID is set only while the lock is held, and linkedItems is always
                // returned as null whatever was passed in.
                var gridResult = new GridResult
                {
                    trYearID = trYearID,
                    trItemID = itemID,
                    existLock = existLock,
                    lockedItemID = lockInfo.IsLocked ? lockInfo.EntityID : (long?)null,
                    showUpdateButton = showUpdateButton,
                    showShowLinkedDependenciesButton = showShowLinkedDependenciesButton,
                    showUnlockButton = showUnlockButton,
                    showZeroValuesButton = showZeroValuesButton,
                    showLockStatusLabel = showLockStatusLabel,
                    showTargetEstimateButton = showTargetEstimateButton,
                    grid = grid1,

                    styles = RenveFenStyleList.XmlGreenGrid(true),
                    groups = (from g in groups
                              select new RenveFenGridGroup { ID = g.ID, Label = g.Label }).ToArray(),
                    items = (from g in dtcItems
                             select new RenveFenGridItem { ID = g.ID, GroupID = g.TRGroupID, Label = g.Label, Sublevel = g.Sublevel }).ToArray(),
                    linkedItems = null,
                    xml = xmlList.ToString(),
                    xmlLinkedAssociated = xmlListLinkedAssociated.ToString(),
                    xmlLinkedExpected = xmlListLinkedExpected.ToString()
                };

                return gridResult;
            }
            catch (Exception ex)
            {
                ExceptionLogic.ShowException(ex);
                return new GridResult();
            }
        }

        /// <summary>
        /// Returns true only when GetExistingLockAsync reports a lock, its record is non-null and
        /// its LockValue parses as a long; for example "42" gives true, while "abc" or no lock
        /// gives false.
        /// </summary>
        private static async Task<bool> CheckIfExistLockAsync(IRenveFenDbContext db, Framework.Model.Entities.TRYear tr, IList<Group> groups, IList<TRDTCItem> dtcItems)
        {
            var xresult = await LockLogic.GetExistingLockAsync(db, Framework.Model.Entities.Lock.LockType.TRDTC, tr.TRYearID);
            if (xresult.Item1 && xresult.Item2 != null)
            {
                if (long.TryParse(xresult.Item2.LockValue, out var itemID))
                {
                    // The group is matched through its dTCItems' ID, while the item is matched on
                    // TRDTCItemID.
                    var group = groups.FirstOrDefault(b => b.dTCItems.Any(a => a.ID == itemID));
                    var item = dtcItems.FirstOrDefault(b => b.TRDTCItemID == itemID);
                    var calculationGroup = new CalculationGroup(group, true);
                    var calculationItem = new CalculationItem(item, CalcType.Grid1, true);

                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Lock/Unlock

        /// <summary>
        ///     Locks the item and returns the lock ID, or -1 when no lock is obtained.
        /// </summary>
        /// <returns></returns>
        public static async Task<long> LockItemAsync(IRenveFenDbContext db, int trYearID, CalcType calcType, long itemID)
        {
            // Prevent unwanted lock error messages by checking if the item belongs to the current tax year
            var item = await TRDTCItemLogic.GetItemAsync(db, itemID);
            // An item from another tax year returns -1 before any lock is taken, for example an
            // item whose group is in year 5 when trYearID is 6; an item that is not found still
            // goes on to the lock attempt.
            if (item != null && item.Group.TRYearID != trYearID)
                return -1;

            var lock1 = await LockLogic.GetOrCreateLockAsync(db, trYearID, itemID, Framework.Model.Entities.Lock.LockType.TRDTC);

            // -1 signals that no lock was obtained, and no summary table is touched.
            if (lock1 == null)
                return -1;

            // Retrieve IDs based on the CalcType
            var dTCItemID = (long?)null;
            // At most one of the three IDs is set, chosen by calcType; Grid2 or Grid3 leave all
            // three null.
            var associatedID = (long?)null;
            var expectedID = (long?)null;

            if (calcType == CalcType.Grid1)
                dTCItemID = itemID;
            else if (calcType == CalcType.Grid6)
                associatedID = itemID;
            else if (calcType == CalcType.Grid7)
                expectedID = itemID;

            // Each of the three summary tables gets the same IDs and lock ID, updated one after
            // another on the same context.
            var types = new Type[] { typeof(TRDTCItemSummary), typeof(TRDTCItemSummaryAssociated), typeof(TRDTCItemSummaryExpected) };

            // Iterate through the tables that we need to update with the LockID
            foreach (var type in types)
            {
                await CalculationStateLogic.SetLockIDAsync(db, type, trYearID, dTCItemID, associatedID, expectedID, lock1.ID);
            }

            // The lock's own ID is returned, distinct from the -1 failure value.
            return lock1.ID;
        }

        #endregion
    }
}
