/*
 * Deletes one company income category from a calculation header: its rate row, each CTC item in
 * that category, and each item's PII field, worksheet mapping and DTC mappings, then the matching
 * RTC passthrough data through ManagerLogic. Every removal is staged on the shared context and
 * committed by one save at the end. The screen lock is taken first, and a once-off lock is
 * released afterwards whether the work succeeds or throws.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using CICRate = RenveFen.Framework.Model.Entities.CICRate;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    /// <summary>
    /// Case to Compute Logic Class
    /// </summary>
    public static partial class CTCLogic
    {
        #region Public Services

        /// <summary>
        /// Deletes the income category.
        /// </summary>
        /// <param name="db">Entity Framework DB context.</param>
        /// <param name="companyIncomeCategoryID">ID of the entity to delete.</param>
        /// <param name="calcHeaderID">ID of the parent to delete.</param>
        /// <param name="currentItemIDs">List of known Item IDs.</param>
        /// <param name="currentGroupIDs">List of known Group IDs.</param>
        /// <param name="lockInfo">Temporary logical lock on a screen</param>
        public static async Task DeleteIncomeCategory(IRenveFenDbContext db, int companyIncomeCategoryID, int calcHeaderID, List<long> currentItemIDs, List<long> currentGroupIDs, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if acquiring it fails, the finally block
            // never runs and no lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);

            try
            {
                // Get current visible CTC Items (and their PII Fields)

                List<CTCItem> ctCTCItemsAll = DatabaseSelector.TrackCTCItems(db, calcHeaderID);

                // Load rest of object graphs

                CalcHeader ctCalcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID).ConfigureAwait(false);

                // Excel metas and mappings are loaded by the header's tax period under type "TP",
                // so the calc header must be loaded before these calls.
                List<ExcelMeta> ctExcelMeta = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", ctCalcHeader.TaxPeriodId).FilterByItemType("CTC");

                List<WorksheetMapping> ctMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", ctCalcHeader.TaxPeriodId);

                CICRate ctCompanyIncomeCategory = DatabaseSelector.TrackCICRatesByTaxPeriod(db, ctCalcHeader.TaxPeriodId).FilterByCompanyIncomeCategory(companyIncomeCategoryID);

                // The rate row is removed only when CreatedByUserID is nonzero; rows with a
                // creator ID of 0 are kept.
                if (ctCompanyIncomeCategory.CreatedByUserID != 0)
                {
                    db.CICRate.Remove(ctCompanyIncomeCategory);
                }

                // Remove CTC entries

                foreach (CTCItem ctItem in ctCTCItemsAll.Where(x => x.CompanyIncomeCategoryID == companyIncomeCategoryID))
                {
                    // Remove associated PII Fields

                    ExcelMeta piiField = ctExcelMeta.FilterByItemTypeSubtypeAndID("CTC", string.Empty, ctItem.CTCItemID);

                    // An item may have no PII field, and removing it is skipped in that case.
                    if (piiField != null)
                    {
                        db.ExcelMeta.Remove(piiField);
                    }

                    // Remove associated mappings

                    WorksheetMapping ctMapping = ctMappings.FilterDetail("CTC", string.Empty, ctItem.CTCItemID);
                    // As with the rate row, a mapping is removed only when its CreatedByUserID is
                    // nonzero.
                    if (ctMapping.CreatedByUserID != 0)
                    {
                        db.WorksheetMapping.Remove(ctMapping);
                    }

                    // Delete mappings

                    List<DTCMapping> dtMappings = db.DTCMapping.Where(x => x.CTCItemID == ctItem.CTCItemID).ToList();

                    // All DTC mappings that point at this CTC item are queried and removed
                    // together, so none are left referring to the deleted item.
                    db.DTCMapping.RemoveRange(dtMappings);

                    // Remove CTC items

                    db.CTCItem.Remove(ctItem);
                }

                // Delete passthrough RTC

                RTCHeader ctRTCHeader = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, calcHeaderID);

                // Groups, items and RTC items are loaded for the RTC header linked to this calc
                // header and passed to the passthrough delete below.
                List<CalculationGroup> ctRTCCalculationGroupAll = FetchHelper.SelectCalculationGroupsRTCByHeader(db, ctRTCHeader.RTCHeaderID);

                List<CalculationItem> ctRTCCalculationItemAll = FetchHelper.SelectCalculationItemsRTCByHeader(db, ctRTCHeader.RTCHeaderID);

                List<RTCItem> ctRTCItemAll = DatabaseSelector.TrackRTCItems(db, ctRTCHeader.RTCHeaderID);

                // ctMappings is the same list used in the CTC loop above, so the passthrough
                // delete works on the same tracked mapping entities.
                ManagerLogic.DeleteRTCIncomeCategoryPassthrough(db, companyIncomeCategoryID, ctRTCCalculationGroupAll,
                    ctRTCCalculationItemAll, ctRTCItemAll, ctMappings,
                    lockInfo);

                // This is the only save, so nothing is persisted if any earlier step throws.
                await db.SaveChangesAsync().ConfigureAwait(false);
            }
            finally
            {
                // Only once-off locks are released here; other locks stay held for the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
                }
            }
        }

        #endregion Public Services
    }
}
