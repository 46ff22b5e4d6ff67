using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global; 
#pragma warning disable AsyncAwaitBestPractices
#if DotNet6
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
#else 
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
#endif

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {
		#region RTC Transitional Credit Methods
		public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            List<string> exceptionList = new List<string>();

            await AccessLogic.GetLockOrFail(db, lockInfo);


            bool noException = true;

            try
            {
                foreach (var cell in cellValues)
                {
                    noException = true;
                    var rtcHeader = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, cell.TaxPeriodID);

                    List<CalculationItem> calculationItemsList = FetchHelper.SelectCalculationItemsRTCByHeader(db, rtcHeader.RTCHeaderID);
                    CalculationItem calculationItem = EnumerableFilter.FilterItem(calculationItemsList, cell.CalculationItemID);

                    string oldDisplayText = calculationItem.DisplayText;
                    int oldCalculationGroupId = calculationItem.CalculationGroupID;

                    foreach (var item in EnumerableFilter.FilterByGroup(calculationItemsList, calculationItem.CalculationGroupID))
                    {
                        if (item.DisplayText == cell.CellDisplaytext)
                        {
                            exceptionList.Add(cell.CellDisplaytext);
                            noException = false;
                            break;
                        }
                    }
                    if (!noException)
                        continue;

                    long newCalculationItemId = await _detachCalculationItem(db, rtcHeader.RTCHeaderID, cell.CalculationItemID, lockInfo);

                    calculationItem = DatabaseSelector.TrackCalculationItem(db, newCalculationItemId);

                    LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem, obj =>
                    {
                        obj.DisplayText = cell.CellDisplaytext;
                    });

                    Comments.CommentsLogic.RenameCommentItemName(db, cell.TaxPeriodID, cell.CalculationItemID, newCalculationItemId, cell.CellDisplaytext, oldCalculationGroupId, oldDisplayText);

                    await db.SaveChangesAsync();
                }
                return exceptionList;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            RTCItem rtcItem = new RTCItem();

            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                foreach (XmlDataGridMultiplePaste cell in cellValues)
                {
                    rtcItem = DatabaseSelector.TrackRTCItem(db, cell.CalculationItemID);
                    //If the value does not exist on the database
                    if (rtcItem.CreatedByUserID == 0)
                    {
                        return false;
                    }
                    cell.CellValue = Math.Round(cell.CellValue, await GlobalLogic.GetDecimalPlaces(db));

                    UpdateCellValuePassthrough(db, rtcItem, cell.CellValue, lockInfo);

                    await db.SaveChangesAsync();
                }

                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByRTCHeader(db, rtcItem.RTCHeaderID);

                await CalculationLogic.CalculateRTC(db, calcHeader.TaxPeriodId, lockInfo);
                await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);

                return true;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task<bool> UpdateTransitionalCreditRefined(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int taxPeriodId = 0;
                foreach (XmlDataGridMultiplePaste cell in cellValues)
                {
                    RTCHeader rtcHeader = DatabaseSelector.TrackRTCHeaderByTaxPeriod(db, cell.TaxPeriodID);

                    taxPeriodId = cell.TaxPeriodID;

                    //If the value does not exist on the database
                    if (rtcHeader.CreatedByUserID == 0)
                    {
                        return false;
                    }
                    cell.CellValue = Math.Round(cell.CellValue, await GlobalLogic.GetDecimalPlaces(db));

                    if (UpdateTransitionalCreditRefinedPassthrough(db, rtcHeader, cell.CellValue, lockInfo))
                        await db.SaveChangesAsync();
                    else
                    {
                        return false;
                    }
                }
                await CalculationLogic.CalculateRTC(db, taxPeriodId, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodId, lockInfo);
                return true;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
		#endregion
    }
}
