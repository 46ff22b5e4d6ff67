using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using ReferenceType = RenveFen.Framework.Model.Entities.ReferenceType;
namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteSetupRecords.cs
        /// <summary>
        /// Deletes a provisional tax year with its periods, headers, header values and columns, CTC
        /// and RTC items and line modes, RTC global values, calculation history, reports, mappings,
        /// attachments and cached workbooks.
        /// </summary>
        public static async Task DeleteProvTaxYear(IRenveFenDbContext db, int provTaxYearId, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if GetLockOrFail throws, the finally
            // block never runs and no lock is removed here.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // The year and its periods are loaded before anything is removed, so they are
                // already tracked when the final removals run.
                ProvTaxYear provTaxYear = DatabaseSelector.TrackProvTaxYear(db, provTaxYearId);
                List<ProvTaxPeriod> provTaxPeriods = DatabaseSelector.TrackProvTaxPeriodsForTaxYear(db, provTaxYearId);
                // 1] Remove ProvHeaders
                List<ProvHeader> provHeaders = FetchHelper.TrackProvHeadersForProvTaxYear(db, provTaxYearId);
                List<ProvHeaderValue> provHeaderValues = FetchHelper.TrackProvHeaderValuesForProvTaxYear(db, provTaxYearId);
                List<ProvHeaderCol> provHeaderCols = FetchHelper.TrackProvHeaderColsForProvTaxYear(db, provTaxYearId);
                List<ProvHeaderColValue> provHeaderColValues = FetchHelper.TrackProvHeaderColValuesForProvTaxYear(db, provTaxYearId);
                // Remove ProvCTCItems
                List<ProvCTCItem> provCTCItems = FetchHelper.TrackProvCTCItemsForProvTaxYear(db, provTaxYearId);
                List<ProvCTCLineMode> provCTCLineModes = FetchHelper.TrackProvCTCLineModesForProvTaxYear(db, provTaxYearId);
                // Remove ProvRTCGlobalValues
                List<ProvRTCGlobalValue> provRTCGlobalValues = FetchHelper.TrackProvRTCGlobalValuesForProvTaxYear(db, provTaxYearId);
                // Remove ProvRTCItems
                List<ProvRTCItem> provRTCItems = FetchHelper.TrackProvRTCItemsForProvTaxYear(db, provTaxYearId);
                foreach (ProvRTCLineMode provRTCLineMode in FetchHelper.TrackProvRTCLineModesForProvTaxYear(db, provTaxYearId))
                {
                    db.ProvRTCLineMode.Remove(provRTCLineMode);
                }
                // Children are removed before the rows they hang off: RTC line modes before RTC
                // items, column values before columns, header values and reports before their
                // header, and periods before the year.
                foreach (ProvRTCItem provRTCItem in provRTCItems)
                {
                    db.ProvRTCItem.Remove(provRTCItem);
                }
                foreach (ProvRTCGlobalValue provRTCGlobalValue in provRTCGlobalValues)
                {
                    db.ProvRTCGlobalValue.Remove(provRTCGlobalValue);
                }
                foreach (ProvCTCLineMode provCTCLineMode in provCTCLineModes)
                {
                    db.ProvCTCLineMode.Remove(provCTCLineMode);
                }
                foreach (ProvCTCItem provCTCItem in provCTCItems)
                {
                    db.ProvCTCItem.Remove(provCTCItem);
                }
                foreach (ProvHeaderColValue provHeaderColValue in provHeaderColValues)
                {
                    db.ProvHeaderColValue.Remove(provHeaderColValue);
                }
                foreach (ProvHeaderCol provHeaderCol in provHeaderCols)
                {
                    db.ProvHeaderCol.Remove(provHeaderCol);
                }
                foreach (ProvHeaderValue provHeaderValue in provHeaderValues)
                {
                    db.ProvHeaderValue.Remove(provHeaderValue);
                }
                foreach (ProvHeader ph in provHeaders)
                {
                    // History rows are loaded with ToList so the loop iterates a materialised
                    // list, not a live query over the set that Remove is changing.
                    foreach (CalculationStateHistory calculationStateHistory in db.CalculationStateHistory.Where(x => x.ProvHeaderID == ph.ProvHeaderID).ToList())
                    {
                        db.CalculationStateHistory.Remove(calculationStateHistory);
                    }
                    // Remove reports
                    List<MergedReport> mergedReportList = DatabaseSelector.TrackWorksheetReportsByCalculationTypeAndID(
                        db, "PH", ph.ProvHeaderID
                    );
                    mergedReportList.AddRange(DatabaseSelector.TrackTrialBalancesByCalculationTypeAndID(
                        db, "PH", ph.ProvHeaderID)
                    );
                    // Only reports with a nonzero CreatedByUserID are removed; reports whose
                    // CreatedByUserID is 0 stay tracked and are left in the database.
                    foreach (MergedReport mergedReport in mergedReportList)
                        if (mergedReport.CreatedByUserID != 0)
                        {
                            foreach (MergedReportClassifier mergedReportClassifier in DatabaseSelector.TrackMergedReportClassifiersByMergedReport(db, mergedReport.MergedReportID))
                            {
                                db.MergedReportClassifier.Remove(mergedReportClassifier);
                            }
                            db.MergedReport.Remove(mergedReport);
                        }
                    // Remove mappings and attachments
                    foreach (WorksheetMapping worksheetMapping in DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "PH", ph.ProvHeaderID))
                    {
                        db.WorksheetMapping.Remove(worksheetMapping);
                    }
                    foreach (WorksheetAttachment worksheetAttachment in DatabaseSelector.TrackWorksheetAttachmentsByCalculationTypeAndID(db, "PH", ph.ProvHeaderID))
                    {
                        db.WorksheetAttachment.Remove(worksheetAttachment);
                    }
                    // Remove ProvHeader
                    await WorkbookCacheHelper.DeleteWorkbookAsync(db, "PH", ph.ProvHeaderID);
                    db.ProvHeader.Remove(ph);
                }
                // 2] Remove ProvTaxPeriods
                foreach (ProvTaxPeriod ptp in provTaxPeriods)
                {
                    db.ProvTaxPeriod.Remove(ptp);
                }
                // 3] Remove ProvTaxYear
                db.ProvTaxYear.Remove(provTaxYear);
                // This one SaveChangesAsync writes every Remove from the whole method, so nothing
                // reaches the database until every child collection has been queued.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Remove ScreenLock
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
#endif
        /// <summary>
        /// Removes one reference code under a screen lock; rows that still point to it are not
        /// touched here.
        /// </summary>
        public static async Task DeleteReferenceCode(IRenveFenDbContext db, int referenceCodeID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                ReferenceCode referenceCode = DatabaseSelector.TrackReferenceCode(db, referenceCodeID);
                db.ReferenceCode.Remove(referenceCode);
                await db.SaveChangesAsync();
            }
            finally
            {
                // Remove ScreenLock
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        /// <summary>
        /// Removes one reference type under a screen lock; the reference codes under it are not
        /// removed by this method.
        /// </summary>
        public static async Task DeleteReferenceType(IRenveFenDbContext db, int referenceTypeID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                ReferenceType referenceType = DatabaseSelector.TrackReferenceType(db, referenceTypeID);
                db.ReferenceType.Remove(referenceType);
                await db.SaveChangesAsync();
            }
            finally
            {
                // Remove ScreenLock
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
