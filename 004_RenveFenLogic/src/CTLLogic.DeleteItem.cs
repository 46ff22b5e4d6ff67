/*
 * Deletes one calculation item and its stored values for a tax period while holding a lock. The
 * lock is taken first, then the company's CTLOB header picks the path. If that header is accepted,
 * the item's CTL values across the CTL history years, their CTL worksheet mappings and the item
 * itself are removed. Otherwise CTLOB values and the item are removed, but only for the tax period
 * of the company's first calc header and only when no CTL header row is found. Each removal is
 * logged with the transaction ID and user, followed by a save and a CTL and journal recalculation,
 * and a once-off screen lock is released in the finally block.
 */
using DevExpress.Spreadsheet;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Reporting;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using DevExpressUtils = DevExpress.Utils;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        #region Public Methods

        public static async Task DeleteItem(
            IRenveFenDbContext db,
            int taxPeriodID,
            long calculationItemID,
            LockInfo lockInfo
        )
        {
            // This runs before the try block, so if getting the lock throws, the finally block
            // never runs and no screen lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(
                    db,
                    taxPeriodID
                );
                // The CTLOB header is looked up by the company of the tax period's calc header,
                // not by the tax period itself.
                CTLOBHeader ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(
                    db,
                    calcHeader.CompanyId
                );

                // Whether the company's CTLOB header is accepted decides the path. Accepted means
                // the item is deleted from the period's CTL data; otherwise the CTLOB data may be
                // changed instead.
                if (ctlobHeader.IsAccepted)
                {
                    CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(
                        db,
                        taxPeriodID
                    );

                    // Detaching returns a sequence ID, and the item is then looked up by that ID
                    // among the CTL header's items, not by the calculationItemID that was passed
                    // in.
                    long sequenceID = await _detachCTLItem(
                        db,
                        ctlHeader.CTLHeaderID,
                        calculationItemID,
                        lockInfo
                    );

                    CalculationItem item = FetchHelper
                        .SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID)
                        .FilterItem(sequenceID);

                    List<CTLItem> ctlItems = DatabaseSelector.TrackCTLItems(
                        db,
                        ctlHeader.CTLHeaderID
                    );
                    List<TaxYear> years = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(
                        db,
                        ctlHeader.CTLHeaderID
                    );

                    CalculationGroup ctlGroup = FetchHelper
                        .SelectCalculationGroupsCTLByHeader(db, ctlHeader.CTLHeaderID)
                        .FilterByCode("CTL_H");
                    // Mappings are loaded for calculation type "TP" and this tax period, then
                    // narrowed to type "CTL". The loop below searches and removes from this list.
                    List<WorksheetMapping> mappings = DatabaseSelector
                        .TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", ctlHeader.TaxPeriodID)
                        .FilterByType("CTL");

                    // Each CTL history year can hold one stored value for the item's group and
                    // item ID, and each value is handled separately.
                    foreach (TaxYear year in years)
                    {
                        CTLItem itemVal = ctlItems.FilterByGroupTaxYearAndCalculationItem(
                            item.CalculationGroupID,
                            year.TaxYearID,
                            item.CalculationItemID
                        );
                        // Only a filtered value with a nonzero CreatedByUserID is removed. A year
                        // whose lookup gives zero is skipped.
                        if (itemVal.CreatedByUserID != 0)
                        {
                            // The mapping is matched on the CTL item ID with an empty second key,
                            // so only a mapping tied to this exact value is removed.
                            WorksheetMapping mappingVal = mappings.FilterDetail(
                                "CTL",
                                string.Empty,
                                itemVal.CTLItemID
                            );
                            if (mappingVal.CreatedByUserID != 0)
                            {
                                db.WorksheetMapping.Remove(mappingVal);
                                LogLogic.LogDelete(
                                    db.TransactionID,
                                    mappingVal,
                                    lockInfo.UserID
                                );
                                // Taking the mapping out of the local list keeps later searches in
                                // this loop from finding a row that is already marked for removal.
                                mappings.Remove(mappingVal);
                            }

                            db.CTLItem.Remove(itemVal);
                            LogLogic.LogDelete(
                                db.TransactionID,
                                itemVal,
                                lockInfo.UserID
                            );
                            ctlItems.Remove(itemVal);
                        }
                    }

                    // The item is loaded again through TrackCalculationItem, and that instance is
                    // the one removed and logged.
                    CalculationItem getItemToDelete = DatabaseSelector.TrackCalculationItem(
                        db,
                        item.CalculationItemID
                    );
                    db.CalculationItem.Remove(getItemToDelete);
                    LogLogic.LogDelete(
                        db.TransactionID,
                        getItemToDelete,
                        lockInfo.UserID
                    );

                    ctlHeader = null;
                    // One save commits the value, mapping and item removals together with their
                    // log entries.
                    await db.SaveChangesAsync();
                }
                else
                {
                    // The first calc header for the company is compared with the requested tax
                    // period below, so CTLOB data can only be changed from that period.
                    CalcHeader fetchedCalcHeader =
                        await DatabaseSelector.SelectCalcHeaderFirstByCompany(
                            db,
                            calcHeader.CompanyId
                        );
                    CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(
                        db,
                        taxPeriodID
                    );

                    // Both conditions must hold. For example, if the first calc header has
                    // TaxPeriodId 5 and taxPeriodID is 7, nothing is deleted and the method
                    // returns.
                    if (
                        fetchedCalcHeader.TaxPeriodId == taxPeriodID
                        && ctlHeader.CreatedByUserID == 0
                    )
                    {
                        // In this path the item is found directly by calculationItemID among the
                        // CTLOB header's items, with no detach step.
                        CalculationItem item = FetchHelper
                            .SelectCalculationItemsCTLOBByCTLOBHeader(db, ctlobHeader.CTLOBHeaderID)
                            .FilterItem(calculationItemID);

                        List<CTLOBItem> ctlobItems = DatabaseSelector.TrackCTLOBItems(
                            db,
                            ctlobHeader.CTLOBHeaderID
                        );
                        List<TaxYear> years = FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(
                            db,
                            ctlobHeader.CTLOBHeaderID
                        );
                        CalculationTemplate template = DatabaseSelector
                            .SelectCalculationTemplateByCompanyAndName(
                                db,
                                calcHeader.CompanyId,
                                "Income Tax Liability"
                            );

                        CalculationGroup ctlobGroup = DatabaseSelector
                            .SelectCalculationGroupsByTemplate(db, template.CalculationTemplateID)
                            .FilterByCode("CTL_H");

                        foreach (TaxYear year in years)
                        {
                            // Values are matched per CTLOB history year on the item's group and
                            // item ID, in the same way as in the CTL path.
                            CTLOBItem itemVal = ctlobItems.FilterByGroupTaxYearAndCalculationItem(
                                item.CalculationGroupID,
                                year.TaxYearID,
                                item.CalculationItemID
                            );
                            if (itemVal.CreatedByUserID != 0)
                            {
                                db.CTLOBItem.Remove(itemVal);
                                LogLogic.LogDelete(
                                    db.TransactionID,
                                    itemVal,
                                    lockInfo.UserID
                                );
                                // The removed value is taken out of the local list too, so the
                                // list matches what is still stored.
                                ctlobItems.Remove(itemVal);
                            }
                        }

                        CalculationItem getItemToDelete = DatabaseSelector.TrackCalculationItem(
                            db,
                            item.CalculationItemID
                        );
                        db.CalculationItem.Remove(getItemToDelete);
                        LogLogic.LogDelete(
                            db.TransactionID,
                            getItemToDelete,
                            lockInfo.UserID
                        );
                        // This save happens only inside this condition, so the early return below
                        // leaves the database unchanged.
                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        // Returning here skips both recalculations, but the finally block still
                        // runs and can release a once-off lock.
                        return;
                    }
                }

                // Both recalculations run after either deleting path has saved. CTL is
                // recalculated first and the journal second, so the journal is built from the
                // updated CTL figures.
                await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);

                calcHeader = null;
                ctlobHeader = null;
            }
            finally
            {
                // Only a once-off lock is removed here. Any other lock stays in place after the
                // method ends, whether it ends normally, returns early or throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion Public Methods
    }
}
