/*
 * Both methods first take the lock described by lockInfo through AccessLogic, and fail if they
 * can't. In a finally block they release the screen lock only when lockInfo.OnceOff is set, so a
 * one-off lock is freed even if a step throws. AddProvHeaderCol appends a column to a prov header
 * and seeds it with zero values. AddMapping reads the requested row from the rendered workbook's
 * hidden mapping worksheet, then records a worksheet mapping and updates it.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using static RenveFen.Framework.Model.FetchHelper;

namespace RenveFen.Logic;

public static partial class ProvHeaderLogic {
    public static async Task AddProvHeaderCol(IRenveFenDbContext db, int provHeaderID, string description, LockInfo lockInfo) {
        await AccessLogic.GetLockOrFail(db, lockInfo);

        try {
            // Database Selection
            DatabaseSelector.TrackProvHeader(db, provHeaderID);
            var provEstimationTypes = FetchHelper.SelectProvEstimationTypesForProvHeader(db, provHeaderID);
            // Despite its name, this holds the header's existing columns, and its Count + 1 sets
            // the new column's position; for example, three columns give position 4.
            var numTaxYears = DatabaseSelector.SelectProvHeaderColsForProvHeader(db, provHeaderID);

            // Creation
            var provHeaderCol = CreateHelper.CreateProvHeaderCol(db, provHeaderID, numTaxYears.Count + 1, description, lockInfo, true);
            // Each estimation type gets two zero values, a plain one and one labelled "Royalty
            // Tax", so two types create four values.
            foreach (var provBudgetType in provEstimationTypes) {
                CreateHelper.CreateProvHeaderColValue(db, provHeaderCol.ProvHeaderColID, provBudgetType.ProvEstimationTypeID, 0, lockInfo, false);
                CreateHelper.CreateProvHeaderColValue(db, provHeaderCol.ProvHeaderColID, provBudgetType.ProvEstimationTypeID, 0, lockInfo, "Royalty Tax", false);
            }

            // All the created rows are saved in this one call.
            await db.SaveChangesAsync();
        } finally {
            if (lockInfo.OnceOff) {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }

    public static async Task AddMapping(IRenveFenDbContext db, int provHeaderID, string itemType, long itemID, int row, LockInfo lockInfo) {
        await AccessLogic.GetLockOrFail(db, lockInfo);

        try {
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            var workbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "PH", provHeaderID, lockInfo.UserID);
            var worksheetPair = WorkbookUtils.GetHiddenMappingWorksheet((IWorkbook)workbook.RenderedWorkbook);
            // Gets the mapping details for the given row from the used rows of the hidden
            // worksheet.
            var mappingInfoDetails = WorkbookUtils.GetMappingInfo(WorkbookUtils.GetUsedRows(worksheetPair), row);
            _ = Math.Round(Convert.ToDecimal(mappingInfoDetails.Item3), decimalPlaces);

            // The mapping ID returned here is what UpdateMapping works on, so these two calls must
            // run in this order.
            var worksheetMappingID = WorkbookLogic.AddMappingPassthrough(db, "PH", provHeaderID, itemType, itemID, row, lockInfo);
            await WorkbookLogic.UpdateMapping(db, worksheetMappingID, lockInfo);
        } finally {
            if (lockInfo.OnceOff) {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
