/*
 * Builds the grid for one TRDTC item of the year given by trYearID. It loads that year, its
 * company, the calculation state, groups and all TRDTC items with owners. Without update rights
 * the item is recalculated through the calculation engine; with them, only its own formula and
 * formula type are derived again. It then works out the lock state, columns, rows and styles and
 * packs them into a GridResult whose print and style flags all follow one role check. Any
 * exception gets a user message added to its Data and is rethrown.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Group = RenveFen.Framework.Model.Entities.Group;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TRDTCLogic));

        public async static Task<GridResult> GetTRDTCItemsGridAsync(long itemID, IRenveFenDbContext db, int trYearID, LockInfo lockInfo, string[] roles, bool currentYear, decimal rate)
        {
            try
            {
                var trYear = await db.TRYear.GetItemByIDAsync(trYearID);
                var company = await db.Company.GetCompanyByTRYearIDAsync(trYearID);

                CalculationState calculationState = await RenveFenCalculationEngine.GetCalculationState(db, trYearID);
                List<Group> groups = await db.Group.GetAllGroupsByTRYearId(trYearID);
                List<CalculationGroup> calculationGroups = calculationState.CalculationGroups;
                List<CalculationItem> calculationItems = calculationState.CalculationItems;

                List<TRDTCItem> trDTCItems = await db.TRDTCItem.GetAllItemsWithOwner(trYearID);
                // isWebAccounting is true only when the actual access right is Update, while
                // hasWebAccounting only says whether a lock exists, so either can hold without the
                // other.
                bool isWebAccounting = lockInfo.ActualAccessRight == AccessRight.Update;
                bool hasWebAccounting = lockInfo.Lock != null;
                // Without update rights the full edit path runs, with a CalcType built from the
                // current user, that user's lock for this year and the whole calculation state.
                if (!isWebAccounting)
                {
                    var lockItem = await db.Lock.GetItemByUserIDAndTRYearIDAsync(lockInfo.CurrentUserId, trYearID);
                    var user = await db.User.GetItemByIDAsync(lockInfo.CurrentUserId);
                    CalcType calcType = new CalcType(company, rate, trYear, calculationState, user, lockItem, calculationGroups, calculationItems, currentYear);
                    await RenveFenCalculationEngine.EditTRDTC(calcType, trDTCItems, trYearID, itemID, db);
                }
                else
                {
                    CalcType calcType = new CalcType(company);
                    // SingleOrDefault throws if more than one item has this ItemID.
                    TRDTCItem trDTCItem = trDTCItems.SingleOrDefault(item => item.ItemID == itemID);
                    // The owner is set to the company before SetOwnFormula runs, which gets the
                    // item together with a CalcType built from the company alone.
                    trDTCItem.Owner = company;
                    TRDTCItemCalcEngine.SetOwnFormula(trDTCItem, calcType, db);
                    CalculatedFormula.DetermineFormulaType(trDTCItem);
                }


                // userCode stays empty when there is no lock; otherwise it is the code of the user
                // holding the lock, who may not be the current user.
                string userCode = string.Empty;
                if (lockInfo.Lock != null)
                    userCode = (await db.User.GetItemByIDAsync(lockInfo.Lock.UserID)).GetUserCode();

                var lockState = await RenveFenLock.GetLockStateAsync(lockInfo.Lock, isWebAccounting, hasWebAccounting, rate, db, userCode);

                // The current user's code is used only for the print data header below.
                string fullUserCode = await db.User.GetItemCodeByID(lockInfo.CurrentUserId);

                XmlList summaValue = new TRDTCData().GetSummaValue(roles, trYear, trDTCItems, company, db);
                XmlList chargeValue = new TRDTCData().GetChargeValue(roles, trYear, trDTCItems, company, db);

                var columnList = await new TRDTCData().GetColumnsAsync(roles, trYear, db, true);

                bool createColumnNumberBar;
                bool showPrintData;
                bool showGlobalTickMarkStyle;
                bool showLocalTickMarkStyle;
                bool showCommonStyle;
                await columnList.DetermineVisibilityForStyle(db);

                var rowList = await new TRDTCData().GetNewRowsAsync(trYear, company, db, itemID, calculationItems, false);

                PrintData printData;
                // One role check sets all five flags together: with print rights every flag is
                // true and print data is built, otherwise every flag is false and PrintData is
                // null.
                if (ShowPrintData(roles))
                {
                    // The lock argument is true for any lock state other than None.
                    printData = GenericLogic.GetPrintData(trYear, company, fullUserCode, lockState != RenveFenLockState.None, FormNumber.E199, calculationState.HasIncorrectRows);
                    createColumnNumberBar = true;
                    showPrintData = true;
                    showCommonStyle = true;
                    showGlobalTickMarkStyle = true;
                    showLocalTickMarkStyle = true;
                }
                else
                {
                    printData = null;
                    createColumnNumberBar = false;
                    showPrintData = false;
                    showGlobalTickMarkStyle = false;
                    showLocalTickMarkStyle = false;
                    showCommonStyle = false;
                }
                var styleList = await new TRDTCData().GetStylesAsync(db);


                var result = new GridResult
                {
                    Rows = rowList,
                    Columns = columnList,
                    Styles = styleList,
                    CreateColumnNumbersBar = createColumnNumberBar,
                    ShowPrintData = showPrintData,
                    PrintData = printData,
                    ShowGlobalTickMarkStyle = showGlobalTickMarkStyle,
                    ShowLocalTickMarkStyle = showLocalTickMarkStyle,
                    ShowCommonStyle = showCommonStyle
                };
                return result;
            }
            catch (Exception ex)
            {
                // The message goes into the exception's Data, and the bare throw rethrows the same
                // exception with its original stack trace.
                ex.Data.Add("User Message",
                    $"Something went wrong while TRDTCLogic::GetTRDTCItemsGridAsync was running: {ex.Message}");
                throw;
            }
        }
    }
}
