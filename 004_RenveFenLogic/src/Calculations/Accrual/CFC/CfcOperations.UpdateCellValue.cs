using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Data.DTO.CFC;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        /// <summary>
        /// Makes sure the two income items and the rebate item exist for a CTC header or a tax
        /// return. When any were added, it marks the income item, the rebate item and the income
        /// group as not editable.
        /// </summary>
#if NOT_YET_COMPILING // its only caller is CfcOperations.CreateOrRollForwardCfcCalculation.cs (another model, listed out); its TRCTCLogic.AddItems calls pass the calculation before the group, while the built TRCTCLogic.AddItemsAndSetValue.cs copy takes the group first
        public static async Task SetupCtcItemsIfNeeded(IRenveFenDbContext db, int parentEntityId, CfcParent parentType, LockInfo lockInfo)
        {
            List<CalculationItem> items = parentType == CfcParent.CTC
                ? FetchHelper.SelectCalculationItemsCTCByHeader(db, parentEntityId)
                : FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, parentEntityId);
            List<CalculationGroup> groups = parentType == CfcParent.CTC
                ? FetchHelper.SelectCalculationGroupsCTCByHeader(db, parentEntityId)
                : FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, parentEntityId);

            // FilterByCode is used here without a null check, so both the "CTC_G" and "CTC_M"
            // groups must already exist for the parent.
            CalculationGroup incomeCalculationGroup = groups.FilterByCode("CTC_G");
            CalculationGroup rebateCalculationGroup = groups.FilterByCode("CTC_M");
            List<CalculationItem> incomeCtcItems = items.FilterByGroup(incomeCalculationGroup.CalculationGroupID);
            List<CalculationItem> rebateCtcItems = items.FilterByGroup(rebateCalculationGroup.CalculationGroupID);

            bool wasAdded = false;

            // SingleOrDefault throws if two income items share this title, so duplicates stop the
            // setup instead of adding a third.
            if (incomeCtcItems.SingleOrDefault(x => x.DisplayText == IncomeItemTitle) == null)
            {
                if (parentType == CfcParent.CTC)
                    await CTCLogic.AddItems(db, parentEntityId, incomeCalculationGroup.CalculationGroupID, IncomeItemTitle,
                        1, lockInfo);
                else
                    await TRCTCLogic.AddItems(db, parentEntityId, incomeCalculationGroup.CalculationGroupID, IncomeItemTitle,
                        1, lockInfo);
                wasAdded = true;
            }

            if (incomeCtcItems.SingleOrDefault(x => x.DisplayText == OtherCfcIncomeTitle) == null)
            {
                if (parentType == CfcParent.CTC)
                    await CTCLogic.AddItems(db, parentEntityId, incomeCalculationGroup.CalculationGroupID, OtherCfcIncomeTitle,
                    1, lockInfo);
                else
                    await TRCTCLogic.AddItems(db, parentEntityId, incomeCalculationGroup.CalculationGroupID, OtherCfcIncomeTitle,
                    1, lockInfo);
                wasAdded = true;
            }

            if (rebateCtcItems.SingleOrDefault(x => x.DisplayText == RebateItemTitle) == null)
            {
                if (parentType == CfcParent.CTC)
                    await CTCLogic.AddItems(db, parentEntityId, rebateCalculationGroup.CalculationGroupID, RebateItemTitle,
                        1, lockInfo);
                else
                    await TRCTCLogic.AddItems(db, parentEntityId, rebateCalculationGroup.CalculationGroupID, RebateItemTitle,
                        1, lockInfo);
                wasAdded = true;
            }

            // The new items must be saved before the re-fetch below can find them.
            await db.SaveChangesAsync();

            // The lock-down below runs only when something was inserted in this call, so items
            // that already existed keep whatever AllowEdit they have.
            if (wasAdded)
            {
                // The lists read before the inserts do not contain the new items, so they are
                // fetched again; otherwise the Single calls below would throw for a newly added
                // title.
                items = parentType == CfcParent.CTC
                    ? FetchHelper.SelectCalculationItemsCTCByHeader(db, parentEntityId)
                    : FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, parentEntityId);
                incomeCtcItems = items.FilterByGroup(incomeCalculationGroup.CalculationGroupID);
                rebateCtcItems = items.FilterByGroup(rebateCalculationGroup.CalculationGroupID);

                // Set it to false this way: the user will NEVER be able to update.
                var incomeCalculationItem = incomeCtcItems.Single(x => x.DisplayText == IncomeItemTitle);
                // The item from the initial fetch is only used for its ID; it is re-read from the
                // context so the AllowEdit change is made on a tracked entity and saved below.
                incomeCalculationItem =
                    db.CalculationItem.Single(x => x.CalculationItemID == incomeCalculationItem.CalculationItemID);
                incomeCalculationItem.AllowEdit = false;

                var rebateCalculationItem = rebateCtcItems.Single(x => x.DisplayText == RebateItemTitle);
                rebateCalculationItem =
                    db.CalculationItem.Single(x => x.CalculationItemID == rebateCalculationItem.CalculationItemID);
                rebateCalculationItem.AllowEdit = false;

                var calculationGroup = await db.CalculationGroup.FindAsync(incomeCalculationGroup.CalculationGroupID);
                incomeCalculationGroup = calculationGroup;
                incomeCalculationGroup.AllowEdit = false;

                await db.SaveChangesAsync();
            }
        }

#endif

        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                foreach (var cell in cellValues)
                {
                    // Each pasted cell's CalculationItemID is treated as a CTCItem ID. An unknown
                    // ID makes Single throw, which still reaches the finally block.
                    var item = db.CTCItem.Include(x => x.CalculationGroup).Single(x => x.CTCItemID == cell.CalculationItemID);
                    // This returns on the first such item. Cells before it are already saved and
                    // recalculated, and later cells are skipped.
                    if (item.CreatedByUserID == 0)
                        return false;

                    var header = await DatabaseSelector.SelectCalcHeader(db, item.CalcHeaderID);
                    var excelMetaList = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", header.TaxPeriodId);
                    var excelMeta = excelMetaList.FilterByItemTypeSubtypeAndID("CFC", "", cell.CalculationItemID);

                    UpdateCellValuePassthrough(db, item, excelMeta, cell.CellValue, lockInfo);
                    // The value is saved before CalculateCfc runs, so the recalculation reads the
                    // pasted value.
                    await db.SaveChangesAsync();

                    var cfcCalculation = db.ControlledForeignCompanyCalculation.Single(x => x.CalculationCalcHeaderId == item.CalcHeaderID);
                    await CfcCalculation.CalculateCfc(db, cfcCalculation.Id, lockInfo);
                }

                return true;
            }
            finally
            {
                // A once-off lock is released whether the paste succeeds, stops early or throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
