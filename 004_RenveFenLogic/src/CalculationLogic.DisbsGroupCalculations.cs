/*
 * Recalculates DISBS result rows from DTC group totals and saves them through the shared
 * DataService.Instance collections, with the lock holder's user ID as the audit stamp.
 * GetCalculationData fills the CalculationData object cached on a DISBSView, and each
 * CalculateDISBS_* method reads that object: it finds a named anchor item, locates or creates the
 * matching DISBSItem, and compares the four stored values with fresh Movement and Closing sums. A
 * row is written only when a value differs. It is then either queued in PendingDISBSItems as a
 * delegate keyed by its CalculationGroupItem, when pendingSave is set, or assigned and saved at
 * once. UpdateResultSet re-saves one result row, and CalculateRefAndRedemption derives refund and
 * allowance figures at fixed rates before saving the related CTC and DTC items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Logic.Calculations.Accrual.CFC;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    /// <summary>
    /// High level Logic for calculation purposes.
    /// </summary>
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Refreshes the current DISBS group after a calculation.
        /// </summary>
        /// <param name="result">Name of the original input DISBS group</param>
        /// <param name="calculationGroupID">Calculation Group ID</param>
        /// <param name="disbsItems">DISBS Items in the results group</param>
        public static void UpdateResultSet(string result, long calculationGroupID, List<DISBSItem> disbsItems)
        {
            // Stays null when result is null, in which case the method saves nothing.
            DISBSItem disbsItem = null;

            if (result != null)
            {
                // Precondition: the group must contain an item whose DisplayText equals result,
                // because the next line reads its IDs without a null check.
                CalculationItem calculationGroupItem = DataService.Instance.CalculationGroupItems.FirstOrDefault(i => i.CalculationGroupID == calculationGroupID && i.DisplayText == result);

                // Matches the passed-in result rows by group and item ID; this row's navigation
                // properties may be unset, and they are filled in below because the final lookup
                // compares GroupCode and Sequence through them.
                disbsItem = disbsItems.FirstOrDefault(x => x.CalculationGroupID == calculationGroupItem.CalculationGroupID && x.CalculationItemID == calculationGroupItem.Id);
                if (disbsItem.CalculationGroup == null)
                {
                    // Loaded from the shared groups by ID, so later reads of
                    // disbsItem.CalculationGroup.GroupCode have an object to use.
                    disbsItem.CalculationGroup = DataService.Instance.CalculationGroups.FirstOrDefault(o => o.CalculationGroupID == disbsItem.CalculationGroupID);
                }
                if (disbsItem.CalculationItem == null)
                {
                    disbsItem.CalculationItem = DataService.Instance.CalculationGroupItems.FirstOrDefault(o => o.Id == disbsItem.CalculationItemID);
                }
                // The row to save is matched within the same view by group code and item sequence rather than by ID.
                DISBSItem DISBSItemRes = DataService.Instance.DISBSItems.FirstOrDefault(x => x.DISBSViewID == disbsItem.DISBSViewID && x.CalculationGroup != null && x.CalculationItem != null && x.CalculationGroup.GroupCode == disbsItem.CalculationGroup.GroupCode && x.CalculationItem.Sequence == disbsItem.CalculationItem.Sequence);
                // Saves the row held in DataService.Instance.DISBSItems that the lookup above
                // found, which is not necessarily the list element passed in.
                DataService.Instance.SaveDISBSItem(DISBSItemRes);
            }
        }

        /// <summary>
        /// Sets the refund and allowance fields on redemptionAllowance in memory, then saves every
        /// group-level CTC_C item and finally all items of the DTC group mapped to
        /// redemptionAllowance.
        /// </summary>
        public static void CalculateRefAndRedemption(CTCItem refItem, CTCItem redemptionAllowance, CTCItem redemptionAllowanceReserved)
        {
            // Refund is 20% of the current-year figure, with a null CurYear counted as 0; for
            // example, CurYear 1000 gives RefundOfTax 200.
            redemptionAllowance.RefundOfTax = refItem.CurYear.GetValueOrDefault(0) * 0.2m;
            redemptionAllowance.RefundOfTaxFC = refItem.CurYearFC * 0.2m;
            // Allowance is 20% of BucketZero less the refund. With BucketZero 5000 and the refund
            // of 200 above, 1000 - 200 gives 800; this relies on RefundOfTax being set on the line
            // before.
            redemptionAllowance.CapitalAllowances = 0.2m * redemptionAllowance.BucketZero.GetValueOrDefault(0) - redemptionAllowance.RefundOfTax;
            redemptionAllowance.CapitalAllowancesFC = 0.2m * redemptionAllowance.BucketZeroFC - redemptionAllowance.RefundOfTaxFC;
            // The reserved item is optional. When present, 90% of its BucketZero is taken off as
            // well, so a reserved BucketZero of 300 turns 800 into 800 - 270 = 530.
            if (redemptionAllowanceReserved != null)
            {
                redemptionAllowance.CapitalAllowances -= redemptionAllowanceReserved.BucketZero.GetValueOrDefault(0) * 0.9m;
                redemptionAllowance.CapitalAllowancesFC -= redemptionAllowanceReserved.BucketZeroFC * 0.9m;
            }

            // Selects only items of the CTC_C group that have neither a CalculationItemID nor a
            // CompanyIncomeCategoryID, that is the group-level rows, and saves each without its
            // calculation item.
            foreach (CTCItem cti in DataService.Instance.CTCItems.Where(delegate(CTCItem cti)
                {
                    if (cti.CalculationGroupID == CalculationGroup.CTC_C.CalculationGroupID)
                    {
                        if (!cti.CalculationItemID.HasValue)
                        {
                            return !cti.CompanyIncomeCategoryID.HasValue;
                        }
                    }
                    return false;
                }))
            {
                DataService.Instance.SaveCTCItem(cti, saveCalculationItem: false);
            }
            // The mapping is matched on redemptionAllowance's CTCItemID; when no mapping exists,
            // the null-conditional skips SaveAllItems.
            DataService.Instance.DTCMappings.FirstOrDefault((DTCMapping mi) => mi.CTCItemID == redemptionAllowance.CTCItemID)?.DTCGroup.SaveAllItems();
        }

        /// <summary>
        /// Calculates DISBS_D.
        /// </summary>
        /// <param name="disbs_d">The disbs_d.</param>
        /// <param name="dtcGroup">The dtc group.</param>
        /// <param name="dtc_deprec_assetsGroup">The dtc_deprec_assets group.</param>
        /// <param name="pendingSave">if set to <c>true</c> [pending save].</param>
        public static void CalculateDISBS_D(CalculationData disbs_d, DTCGroup dtcGroup, DTCGroup dtc_deprec_assetsGroup, bool pendingSave)
        {
            // Precondition: disbs_d.calculationItemCollection must hold an item with exactly this
            // text, which GetCalculationData loads per group; First throws
            // InvalidOperationException otherwise.
            CalculationItem DISBS_D_Item = disbs_d.calculationItemCollection.First(i => i.DisplayText == "Movement (net off earnings threshold of £250K)");
            DISBSItem DISBS_D_Movement = disbs_d.disbsItemCollection.FirstOrDefault(x => x.CalculationGroupID == DISBS_D_Item.CalculationGroupID && x.CalculationItemID == DISBS_D_Item.CalculationItemID);
            // First-run path: makes sure the calculation item exists, adds a row filled with the
            // current totals, saves, reloads the rows and calls itself again so that the
            // comparison path below runs.
            if (DISBS_D_Movement == null)
            {
                // Searched by display text across every group, so an item with this text in any
                // group counts as present.
                CalculationItem newCI = DataService.Instance.CalculationGroupItems.FirstOrDefault((CalculationItem i) => i.DisplayText == DISBS_D_Item.DisplayText);
                if (newCI == null)
                {
                    // A created item gets Sequence 0 and ForTemplate false, with created and
                    // modified audit fields stamped with the lock holder and the current time.
                    DataService.Instance.CalculationGroupItems.Add(new CalculationItem
                    {
                        CalculationGroupID = DISBS_D_Item.CalculationGroupID,
                        DisplayText = DISBS_D_Item.DisplayText,
                        Sequence = 0,
                        ForTemplate = false,
                        CreatedByUserID = Global.LockManager.lockInfo.UserID,
                        DateCreated = DateTime.Now,
                        ModifiedByUserID = Global.LockManager.lockInfo.UserID,
                        DateModified = DateTime.Now
                    });
                    // Read back from the collection after the Add, so the row below takes its
                    // CalculationItemID from the stored item.
                    newCI = DataService.Instance.CalculationGroupItems.First((CalculationItem i) => i.DisplayText == DISBS_D_Item.DisplayText);
                }
                decimal? prevYearValue = null;
                decimal? fcPrevYearValue = null;
                // Previous-year values come from the Closing totals of dtc_deprec_assetsGroup, and
                // current-year values from the Movement totals of dtcGroup; LINQ Sum skips null
                // Closing values.
                if (dtc_deprec_assetsGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing).HasValue)
                {
                    prevYearValue = dtc_deprec_assetsGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing);
                    fcPrevYearValue = dtc_deprec_assetsGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC);
                }
                DataService.Instance.DISBSItems.Add(new DISBSItem
                {
                    CalculationGroupID = DISBS_D_Item.CalculationGroupID,
                    CalculationItemID = newCI.CalculationItemID,
                    CurrentYearValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement),
                    PreviousYearValue = prevYearValue,
                    FCCurrentYearValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC),
                    FCPreviousYearValue = fcPrevYearValue,
                    DISBSView = disbs_d.disbsView
                });
                // The save comes before the reload because the reload filters on DISBSViewID,
                // while the new row was given only its DISBSView reference.
                DataService.Instance.SaveChanges();
                disbs_d.disbsItemCollection = DataService.Instance.DISBSItems.Where((DISBSItem di) => di.CalculationGroupID == DISBS_D_Item.CalculationGroupID && di.DISBSViewID == disbs_d.disbsView.DISBSViewID).ToList();
                // On the second pass the row is found, so control reaches the comparison below,
                // where the freshly stored totals normally already match.
                CalculateDISBS_D(disbs_d, dtcGroup, dtc_deprec_assetsGroup, pendingSave);
                return;
            }

            // Same sources as the creation path: Movement from dtcGroup for the current year,
            // Closing from the asset group for the previous year, each paired with its FC variant.
            decimal newCurrentValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement);
            decimal? newPrevValue = dtc_deprec_assetsGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing);
            decimal fcNewCurrentValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC);
            decimal? fcNewPrevValue = dtc_deprec_assetsGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC);

            // The lifted != on nullable values treats null and 0 as different, so a stored null
            // PreviousYearValue against a 0 total still triggers a write.
            if (DISBS_D_Movement.CurrentYearValue != newCurrentValue || DISBS_D_Movement.PreviousYearValue != newPrevValue || DISBS_D_Movement.FCCurrentYearValue != fcNewCurrentValue || DISBS_D_Movement.FCPreviousYearValue != fcNewPrevValue)
            {
                // With pendingSave, the new values are captured by the delegate at this moment and
                // applied later to the row it is invoked on; otherwise the tracked row is changed
                // and saved immediately.
                if (pendingSave)
                {
                    DataService.Instance.PendingDISBSItems.Add(DISBS_D_Movement.CalculationGroupItem, delegate(DISBSItem x)
                    {
                        x.CurrentYearValue = newCurrentValue;
                        x.PreviousYearValue = newPrevValue;
                        x.FCCurrentYearValue = fcNewCurrentValue;
                        x.FCPreviousYearValue = fcNewPrevValue;
                        x.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                else
                {
                    DISBS_D_Movement.CurrentYearValue = newCurrentValue;
                    DISBS_D_Movement.PreviousYearValue = newPrevValue;
                    DISBS_D_Movement.FCCurrentYearValue = fcNewCurrentValue;
                    DISBS_D_Movement.FCPreviousYearValue = fcNewPrevValue;
                    DISBS_D_Movement.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                    DISBS_D_Movement.DateModified = DateTime.Now;
                    DataService.Instance.SaveDISBSItem(DISBS_D_Movement);
                }
            }
        }

        /// <summary>
        /// Calculates DISBS_H.
        /// </summary>
        /// <param name="disbs_h">The disbs_h.</param>
        /// <param name="dtcGroup">The dtc group.</param>
        /// <param name="dtc_intang_rightsGroup">The dtc_intang_rights group.</param>
        /// <param name="pendingSave">if set to <c>true</c> [pending save].</param>
        public static void CalculateDISBS_H(CalculationData disbs_h, DTCGroup dtcGroup, DTCGroup dtc_intang_rightsGroup, bool pendingSave)
        {
            // Same pattern as CalculateDISBS_D, with "Intangible Movements" as the anchor and
            // dtc_intang_rightsGroup supplying the previous-year Closing totals.
            CalculationItem DISBS_H_Item = disbs_h.calculationItemCollection.First(i => i.DisplayText == "Intangible Movements");
            DISBSItem DISBS_H_Movement = disbs_h.disbsItemCollection.FirstOrDefault(x => x.CalculationGroupID == DISBS_H_Item.CalculationGroupID && x.CalculationItemID == DISBS_H_Item.CalculationItemID);
            if (DISBS_H_Movement == null)
            {
                // When the row is missing, one row is created for each child view in
                // disbsView.DISBSViews, each holding the same totals, instead of a single row for
                // the current view.
                disbs_h.disbsView.DISBSViews.ForEach(delegate(DISBSView dv)
                {
                    DataService.Instance.DISBSItems.Add(new DISBSItem
                    {
                        CalculationGroupID = DataService.Instance.CalculationGroupItems.First((CalculationItem gi) => gi.DisplayText == "Intangible Movements").CalculationGroupID,
                        CalculationItemID = DataService.Instance.CalculationGroupItems.First((CalculationItem gi) => gi.DisplayText == "Intangible Movements").CalculationItemID,
                        CurrentYearValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement),
                        PreviousYearValue = dtc_intang_rightsGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing),
                        FCCurrentYearValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC),
                        FCPreviousYearValue = dtc_intang_rightsGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC),
                        DISBSView = dv,
                        CreatedByUserID = Global.LockManager.lockInfo.UserID,
                        DateCreated = DateTime.Now,
                        ModifiedByUserID = Global.LockManager.lockInfo.UserID,
                        DateModified = DateTime.Now
                    });
                });
                // A single save commits all the child-view rows; there is no reload or recursion,
                // so the comparison path runs only on a later call.
                DataService.Instance.SaveChanges();
            }
            else
            {
                // Update path: recompute the four totals and write only if one of them differs
                // from the stored row.
                decimal newCurrentValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement);
                decimal? newPrevValue = dtc_intang_rightsGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing);
                decimal fcNewCurrentValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC);
                decimal? fcNewPrevValue = dtc_intang_rightsGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC);
                if (DISBS_H_Movement.CurrentYearValue != newCurrentValue || DISBS_H_Movement.PreviousYearValue != newPrevValue || DISBS_H_Movement.FCCurrentYearValue != fcNewCurrentValue || DISBS_H_Movement.FCPreviousYearValue != fcNewPrevValue)
                {
                    if (pendingSave)
                    {
                        DataService.Instance.PendingDISBSItems.Add(DISBS_H_Movement.CalculationGroupItem, delegate(DISBSItem x)
                        {
                            x.CurrentYearValue = newCurrentValue;
                            x.PreviousYearValue = newPrevValue;
                            x.FCCurrentYearValue = fcNewCurrentValue;
                            x.FCPreviousYearValue = fcNewPrevValue;
                            x.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }
                    else
                    {
                        DISBS_H_Movement.CurrentYearValue = newCurrentValue;
                        DISBS_H_Movement.PreviousYearValue = newPrevValue;
                        DISBS_H_Movement.FCCurrentYearValue = fcNewCurrentValue;
                        DISBS_H_Movement.FCPreviousYearValue = fcNewPrevValue;
                        DISBS_H_Movement.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                        DISBS_H_Movement.DateModified = DateTime.Now;
                        DataService.Instance.SaveDISBSItem(DISBS_H_Movement);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates DISBS_F.
        /// </summary>
        /// <param name="disbs">The disbs.</param>
        /// <param name="dtcGroup">The dtc group.</param>
        /// <param name="dtc_propertyGroup">The dtc_property group.</param>
        /// <param name="pendingSave">if set to <c>true</c> [pending save].</param>
        public static void CalculateDISBS_F(CalculationData disbs, DTCGroup dtcGroup, DTCGroup dtc_propertyGroup, bool pendingSave)
        {
            // Same pattern again, with "Investment Property: Movements" as the anchor and
            // dtc_propertyGroup supplying the previous-year Closing totals.
            CalculationItem DISBS_F_Item = disbs.calculationItemCollection.First((CalculationItem i) => i.DisplayText == "Investment Property: Movements");
            DISBSItem DISBS_F_Movement = disbs.disbsItemCollection.FirstOrDefault((DISBSItem x) => x.CalculationGroupID == DISBS_F_Item.CalculationGroupID && x.CalculationItemID == DISBS_F_Item.CalculationItemID);
            CalculationItem newCI;
            if (DISBS_F_Movement == null)
            {
                // newCI only decides whether the item must be created; the rows below look the
                // item up again by display text.
                newCI = DataService.Instance.CalculationGroupItems.FirstOrDefault((CalculationItem i) => i.DisplayText == "Investment Property: Movements");
                if (newCI == null)
                {
                    // The item is created in the group whose GroupCode is "DISBS_F", with Sequence
                    // 0 and ForTemplate false.
                    CalculationGroup DISBS_F = DataService.Instance.CalculationGroups.FirstOrDefault((CalculationGroup i) => i.GroupCode == "DISBS_F");
                    DataService.Instance.CalculationGroupItems.Add(new CalculationItem
                    {
                        CalculationGroupID = DISBS_F.CalculationGroupID,
                        DisplayText = "Investment Property: Movements",
                        Sequence = 0,
                        ForTemplate = false,
                        CreatedByUserID = Global.LockManager.lockInfo.UserID,
                        DateCreated = DateTime.Now,
                        ModifiedByUserID = Global.LockManager.lockInfo.UserID,
                        DateModified = DateTime.Now
                    });
                }
                // As in CalculateDISBS_H, one row per child view. The group and item IDs are
                // looked up again for each row, after the possible Add above, so a newly created
                // item is found.
                foreach (DISBSView disbsView in disbs.disbsView.DISBSViews)
                {
                    DataService.Instance.DISBSItems.Add(new DISBSItem
                    {
                        CalculationGroupID = DataService.Instance.CalculationGroups.FirstOrDefault((CalculationGroup i) => i.GroupCode == "DISBS_F").CalculationGroupID,
                        CalculationItemID = DataService.Instance.CalculationGroupItems.First((CalculationItem i) => i.DisplayText == "Investment Property: Movements").CalculationItemID,
                        CurrentYearValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement),
                        PreviousYearValue = dtc_propertyGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing),
                        FCCurrentYearValue = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC),
                        FCPreviousYearValue = dtc_propertyGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC),
                        DISBSView = disbsView,
                        CreatedByUserID = Global.LockManager.lockInfo.UserID,
                        DateCreated = DateTime.Now,
                        ModifiedByUserID = Global.LockManager.lockInfo.UserID,
                        DateModified = DateTime.Now
                    });
                }
                DataService.Instance.SaveChanges();
                // As for DISBS_H, the new rows (one per child view) already carry the totals, so
                // there is no re-entry; the update path waits for the next call.
                return;
            }

            // Update path: recompute the totals and compare them field by field with the stored
            // row before writing.
            decimal newCurrentValue2 = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement);
            decimal? newPrevValue2 = dtc_propertyGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing);
            decimal fcNewCurrentValue2 = dtcGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC);
            decimal? fcNewPrevValue2 = dtc_propertyGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC);
            if (DISBS_F_Movement.CurrentYearValue != newCurrentValue2 || DISBS_F_Movement.PreviousYearValue != newPrevValue2 || DISBS_F_Movement.FCCurrentYearValue != fcNewCurrentValue2 || DISBS_F_Movement.FCPreviousYearValue != fcNewPrevValue2)
            {
                if (pendingSave)
                {
                    DataService.Instance.PendingDISBSItems.Add(DISBS_F_Movement.CalculationGroupItem, delegate(DISBSItem x)
                    {
                        x.CurrentYearValue = newCurrentValue2;
                        x.PreviousYearValue = newPrevValue2;
                        x.FCCurrentYearValue = fcNewCurrentValue2;
                        x.FCPreviousYearValue = fcNewPrevValue2;
                        x.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                else
                {
                    DISBS_F_Movement.CurrentYearValue = newCurrentValue2;
                    DISBS_F_Movement.PreviousYearValue = newPrevValue2;
                    DISBS_F_Movement.FCCurrentYearValue = fcNewCurrentValue2;
                    DISBS_F_Movement.FCPreviousYearValue = fcNewPrevValue2;
                    DISBS_F_Movement.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                    DISBS_F_Movement.DateModified = DateTime.Now;
                    DataService.Instance.SaveDISBSItem(DISBS_F_Movement);
                }
            }
        }

        /// <summary>
        /// Calculates DISBS_E.
        /// </summary>
        /// <param name="DISBS_E">The DISBS_E.</param>
        /// <param name="dtc_plantGroup">The dtc_plant group.</param>
        /// <param name="dtc_residentialGroup">The dtc_residential group.</param>
        /// <param name="dtc_commercialGroup">The dtc_commercial group.</param>
        /// <param name="dtc_expendGroup">The dtc_expend group.</param>
        /// <param name="prevYrDtc_plantGroup">The previous year dtc_plant group.</param>
        /// <param name="prevYrdtc_residentialGroup">The previous year dtc_residential group.</param>
        /// <param name="prevYrdtc_commercialGroup">The previous year dtc_commercial group.</param>
        /// <param name="prevYrdtc_expenditureGroup">The previous year dtc_expenditure group.</param>
        /// <param name="pendingSave">if set to <c>true</c> [pending save].</param>
        public static void CalculateDISBS_E(CalculationData DISBS_E, DTCGroup dtc_plantGroup, DTCGroup dtc_residentialGroup, DTCGroup dtc_commercialGroup, DTCGroup dtc_expendGroup, DTCGroup prevYrDtc_plantGroup, DTCGroup prevYrdtc_residentialGroup, DTCGroup prevYrdtc_commercialGroup, DTCGroup prevYrdtc_expenditureGroup, bool pendingSave)
        {
            // The anchor is looked up by the same display text as in CalculateDISBS_F, but within
            // DISBS_E's own item list, so the DISBS_E group must contain such an item.
            CalculationItem DISBS_E_Item = DISBS_E.calculationItemCollection.First((CalculationItem i) => i.DisplayText == "Investment Property: Movements");
            DISBSItem DISBS_E_Movement = DISBS_E.disbsItemCollection.FirstOrDefault((DISBSItem x) => x.CalculationGroupID == DISBS_E_Item.CalculationGroupID && x.CalculationItemID == DISBS_E_Item.CalculationItemID);
            // A missing anchor row is created empty, with only its IDs and audit fields set, and
            // saved. Unlike the D and F methods there is no return, so execution continues to the
            // Short Term, Long Term and Revenue Expenditure rows.
            if (DISBS_E_Movement == null)
            {
                // One timestamp is shared by DateCreated and DateModified so both hold the same
                // instant.
                DateTime dateCreated = DateTime.Now;
                DISBS_E_Movement = new DISBSItem
                {
                    CalculationGroupID = DISBS_E_Item.CalculationGroupID,
                    CalculationItemID = DISBS_E_Item.CalculationItemID,
                    DISBSViewID = DISBS_E.disbsView.DISBSViewID,
                    CreatedByUserID = Global.LockManager.lockInfo.UserID,
                    DateCreated = dateCreated,
                    ModifiedByUserID = Global.LockManager.lockInfo.UserID,
                    DateModified = dateCreated
                };
                DataService.Instance.DISBSItems.Add(DISBS_E_Movement);
                DataService.Instance.SaveChanges();
            }

            // Decides whether FC previous-year values are written for the queued Short Term update
            // and for a newly created Revenue Expenditure row.
            bool hasPreviousLastYearDisbsView = DISBS_E.previousLastYearDisbsView != null;
            decimal newCurrentValue = dtc_plantGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement);
            // Zero when there is no previous-year plant group or none of its items has a Closing;
            // otherwise the sum of the non-null Closings. For example, Closings 100, null and 50
            // give 150, and all null gives 0.
            decimal newPrevValue = prevYrDtc_plantGroup == null || !prevYrDtc_plantGroup.DTCItemCollection.Any((DTCItem i) => i.Closing.HasValue) ? 0m : (prevYrDtc_plantGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing) ?? 0m);
            decimal fcMovement = dtc_plantGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC);
            decimal newFCCurrentValue = fcMovement;
            // Starts at 0 and becomes the previous-year ClosingFC sum only when a previous-year
            // plant group was supplied.
            decimal? fcNewPrevValue = 0m;
            if (prevYrDtc_plantGroup != null)
            {
                fcNewPrevValue = prevYrDtc_plantGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC);
            }
            // The Short Term row must match DISBS_E's group, the ID of the first item anywhere
            // named "Short Term", and the current view; the comparison below reads it without a
            // null check, so such a row must exist.
            DISBSItem DISBS_E_ShortTerm = DISBS_E.disbsItemCollection.FirstOrDefault(delegate(DISBSItem x)
            {
                long? calculationGroupID = x.CalculationGroupID;
                long ctcIncomeRecognisedGroupId = DISBS_E.calculationGroup.CalculationGroupID;
                if (calculationGroupID.HasValue && calculationGroupID.GetValueOrDefault() == ctcIncomeRecognisedGroupId)
                {
                    long? calculationItemID = x.CalculationItemID;
                    long value = DataService.Instance.CalculationGroupItems.First((CalculationItem gi) => gi.DisplayText == "Short Term").CalculationItemID;
                    if (calculationItemID.HasValue && calculationItemID.GetValueOrDefault() == value && x.DISBSView.DISBSViewID == DISBS_E.disbsView.DISBSViewID)
                    {
                        return true;
                    }
                }
                return false;
            });
            if (DISBS_E_ShortTerm.CurrentYearValue != newCurrentValue || DISBS_E_ShortTerm.PreviousYearValue != newPrevValue || DISBS_E_ShortTerm.FCCurrentYearValue != fcMovement || DISBS_E_ShortTerm.FCPreviousYearValue != fcNewPrevValue)
            {
                if (pendingSave)
                {
                    DataService.Instance.PendingDISBSItems.Add(DISBS_E_ShortTerm.CalculationGroupItem, delegate(DISBSItem x)
                    {
                        x.CurrentYearValue = newCurrentValue;
                        x.PreviousYearValue = newPrevValue;
                        // In this queued path, FCPreviousYearValue is written only when a
                        // previous-year view was found, whereas the direct path below writes it in
                        // every case.
                        x.FCCurrentYearValue = newFCCurrentValue;
                        if (hasPreviousLastYearDisbsView)
                        {
                            x.FCPreviousYearValue = fcNewPrevValue;
                        }
                        x.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                else
                {
                    DISBS_E_ShortTerm.CurrentYearValue = newCurrentValue;
                    DISBS_E_ShortTerm.PreviousYearValue = newPrevValue;
                    DISBS_E_ShortTerm.FCCurrentYearValue = fcMovement;
                    DISBS_E_ShortTerm.FCPreviousYearValue = fcNewPrevValue;
                    DISBS_E_ShortTerm.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                    DISBS_E_ShortTerm.DateModified = DateTime.Now;
                    DataService.Instance.SaveDISBSItem(DISBS_E_ShortTerm);
                }
            }
            // Long Term movement is residential plus commercial; for example, 400 and 600 give
            // 1000, and the FC figures are combined the same way.
            decimal newCurrentValue2 = dtc_residentialGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement) + dtc_commercialGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement);
            decimal fcNewCurrentValue2 = dtc_residentialGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC) + dtc_commercialGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC);
            // Zero unless the previous-year residential group exists and has at least one Closing;
            // in that case commercial Closings are added, with a missing commercial group counted
            // as 0. For example, residential 200 and commercial 500 give 700, but residential all
            // null with commercial 500 gives 0.
            decimal newPrevValue2 = prevYrdtc_residentialGroup == null || !prevYrdtc_residentialGroup.DTCItemCollection.Any((DTCItem i) => i.Closing.HasValue) ? 0m : (prevYrdtc_residentialGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing) ?? 0m) + (prevYrdtc_commercialGroup?.DTCItemCollection.Sum((DTCItem i) => i.Closing) ?? 0m);
            decimal? fcNewPrevValue2 = 0m;
            // The residential FC part is its ClosingFC sum when any residential ClosingFC is set,
            // and 0 otherwise.
            decimal fcClosing = (prevYrdtc_residentialGroup != null && prevYrdtc_residentialGroup.DTCItemCollection.Any((DTCItem i) => i.ClosingFC.HasValue)) ? (prevYrdtc_residentialGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC) ?? 0m) : 0m;
            // The FC total is set only when commercial has at least one ClosingFC; otherwise it
            // stays 0 even if residential FC values exist. For example, residential FC 200 with
            // commercial FC all null leaves 0.
            if (prevYrdtc_commercialGroup != null && prevYrdtc_commercialGroup.DTCItemCollection.Any((DTCItem i) => i.ClosingFC.HasValue))
            {
                fcNewPrevValue2 = prevYrdtc_commercialGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC) + fcClosing;
            }
            // The "Long Term" item ID is looked up inside the predicate, so it is evaluated once
            // per candidate row; the row must exist because it is read without a null check.
            DISBSItem DISBS_E_LongTerm = DISBS_E.disbsItemCollection.FirstOrDefault((DISBSItem x) => x.CalculationGroupID == DISBS_E.calculationGroup.CalculationGroupID && x.CalculationItemID == DataService.Instance.CalculationGroupItems.First((CalculationItem gi) => gi.DisplayText == "Long Term").CalculationItemID && x.DISBSView.DISBSViewID == DISBS_E.disbsView.DISBSViewID);
            if (DISBS_E_LongTerm.CurrentYearValue != newCurrentValue2 || DISBS_E_LongTerm.PreviousYearValue != newPrevValue2 || DISBS_E_LongTerm.FCCurrentYearValue != fcNewCurrentValue2 || DISBS_E_LongTerm.FCPreviousYearValue != fcNewPrevValue2)
            {
                if (pendingSave)
                {
                    DataService.Instance.PendingDISBSItems.Add(DISBS_E_LongTerm.CalculationGroupItem, delegate(DISBSItem x)
                    {
                        x.CurrentYearValue = newCurrentValue2;
                        x.PreviousYearValue = newPrevValue2;
                        x.FCCurrentYearValue = fcNewCurrentValue2;
                        x.FCPreviousYearValue = fcNewPrevValue2;
                        x.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                else
                {
                    DISBS_E_LongTerm.CurrentYearValue = newCurrentValue2;
                    DISBS_E_LongTerm.PreviousYearValue = newPrevValue2;
                    DISBS_E_LongTerm.FCCurrentYearValue = fcNewCurrentValue2;
                    DISBS_E_LongTerm.FCPreviousYearValue = fcNewPrevValue2;
                    DISBS_E_LongTerm.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                    DISBS_E_LongTerm.DateModified = DateTime.Now;
                    DataService.Instance.SaveDISBSItem(DISBS_E_LongTerm);
                }
            }
            // Revenue Expenditure takes its totals from the expenditure group; its previous-year
            // value is 0 unless the prior group exists and has at least one Closing.
            decimal newCurrentValue3 = dtc_expendGroup.DTCItemCollection.Sum((DTCItem i) => i.Movement);
            decimal newPrevValue3 = prevYrdtc_expenditureGroup == null || !prevYrdtc_expenditureGroup.DTCItemCollection.Any((DTCItem i) => i.Closing.HasValue) ? 0m : (prevYrdtc_expenditureGroup.DTCItemCollection.Sum((DTCItem i) => i.Closing) ?? 0m);
            decimal fcMovement2 = dtc_expendGroup.DTCItemCollection.Sum((DTCItem i) => i.MovementFC);
            decimal newFCCurrentValue2 = fcMovement2;
            // Unlike newPrevValue3, this is 0 only when the prior group is missing; otherwise it
            // is the ClosingFC sum, with null values skipped.
            decimal fcNewPrevValue3 = prevYrdtc_expenditureGroup == null ? 0m : (prevYrdtc_expenditureGroup.DTCItemCollection.Sum((DTCItem i) => i.ClosingFC) ?? 0m);
            // The pattern match binds disbsEItem when the item exists, searched by display text
            // across all groups. Otherwise the item is created in DISBS_E with a Sequence halfway
            // between the Long Term and Short Term sequences, so 10 and 20 give 15.
            if (!(DataService.Instance.CalculationGroupItems.FirstOrDefault((CalculationItem i) => i.DisplayText == "Revenue Expenditure") is CalculationItem disbsEItem))
            {
                DataService.Instance.CalculationGroupItems.Add(new CalculationItem
                {
                    CalculationGroupID = DISBS_E.calculationGroup.CalculationGroupID,
                    DisplayText = "Revenue Expenditure",
                    Sequence = (DISBS_E_LongTerm.CalculationItem.Sequence + DISBS_E_ShortTerm.CalculationItem.Sequence) / 2,
                    CreatedByUserID = Global.LockManager.lockInfo.UserID,
                    DateCreated = DateTime.Now,
                    ModifiedByUserID = Global.LockManager.lockInfo.UserID,
                    DateModified = DateTime.Now
                });
                // Read back from the collection, so disbsEItem refers to the stored item used in
                // the row lookup below.
                disbsEItem = DataService.Instance.CalculationGroupItems.First((CalculationItem i) => i.DisplayText == "Revenue Expenditure");
            }
            DISBSItem DISBS_E_Revenue = DISBS_E.disbsItemCollection.FirstOrDefault((DISBSItem x) => x.CalculationGroupID == DISBS_E.calculationGroup.CalculationGroupID && x.CalculationItemID == disbsEItem.CalculationItemID && x.DISBSView.DISBSViewID == DISBS_E.disbsView.DISBSViewID);
            // A missing row is added with navigation references rather than IDs and is not saved
            // here; FCPreviousYearValue is null unless a previous-year view exists.
            if (DISBS_E_Revenue == null)
            {
                DataService.Instance.DISBSItems.Add(new DISBSItem
                {
                    DISBSView = DISBS_E.disbsView,
                    CalculationItem = disbsEItem,
                    CalculationGroup = DISBS_E.calculationGroup,
                    CurrentYearValue = newCurrentValue3,
                    PreviousYearValue = newPrevValue3,
                    FCCurrentYearValue = fcMovement2,
                    FCPreviousYearValue = (hasPreviousLastYearDisbsView ? fcNewPrevValue3 : (decimal?)null),
                    CreatedByUserID = Global.LockManager.lockInfo.UserID,
                    DateCreated = DateTime.Now,
                    ModifiedByUserID = Global.LockManager.lockInfo.UserID,
                    DateModified = DateTime.Now
                });
            }
            else if (DISBS_E_Revenue.CurrentYearValue != newCurrentValue3 || DISBS_E_Revenue.PreviousYearValue != newPrevValue3 || DISBS_E_Revenue.FCCurrentYearValue != fcMovement2 || DISBS_E_Revenue.FCPreviousYearValue != fcNewPrevValue3)
            {
                // Same queue-or-save choice as for the other rows; the queued delegate always
                // writes FCPreviousYearValue here.
                if (pendingSave)
                {
                    DataService.Instance.PendingDISBSItems.Add(DISBS_E_Revenue.CalculationGroupItem, delegate(DISBSItem x)
                    {
                        x.CurrentYearValue = newCurrentValue3;
                        x.PreviousYearValue = newPrevValue3;
                        x.FCCurrentYearValue = newFCCurrentValue2;
                        x.FCPreviousYearValue = fcNewPrevValue3;
                        x.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
                else
                {
                    DISBS_E_Revenue.CurrentYearValue = newCurrentValue3;
                    DISBS_E_Revenue.PreviousYearValue = newPrevValue3;
                    DISBS_E_Revenue.FCCurrentYearValue = fcMovement2;
                    DISBS_E_Revenue.FCPreviousYearValue = fcNewPrevValue3;
                    DISBS_E_Revenue.ModifiedByUserID = Global.LockManager.lockInfo.UserID;
                    DISBS_E_Revenue.DateModified = DateTime.Now;
                    DataService.Instance.SaveDISBSItem(DISBS_E_Revenue);
                }
            }
        }

        /// <summary>
        /// Get Current Period's Calculation Data
        /// </summary>
        public static CalculationData GetCalculationData(CalculationItem item, DISBSView disbsView, bool? relPeriodSource = null, bool checkPreviousYear = true)
        {
            // This overload passes calculateDTCMappings as false, so the view's DTC group
            // collection is left as it is.
            return GetCalculationData(item.CalculationGroupID, item.CalculationItemID, disbsView, relPeriodSource, checkPreviousYear, calculateDTCMappings: false);
        }

        /// <summary>
        /// Get Current Period's Calculation Data
        /// </summary>
        public static CalculationData GetCalculationData(long calculationGroupID, long calculationItemID, DISBSView disbsView, bool? relPeriodSource = null, bool checkPreviousYear = true, bool calculateDTCMappings = true)
        {
            // Results are stored on disbsView.CalculationData and that same object is returned, so
            // successive calls for the same view overwrite what earlier callers received. Items
            // are ordered by Sequence.
            disbsView.CalculationData.calculationItemCollection = DataService.Instance.CalculationGroupItems.Where((CalculationItem gi) => gi.CalculationGroupID == calculationGroupID).OrderBy((CalculationItem gi) => gi.Sequence).ToList();
            // Only rows of this group that belong to this exact view are loaded.
            disbsView.CalculationData.disbsItemCollection = DataService.Instance.DISBSItems.Where((DISBSItem di) => di.CalculationGroupID == calculationGroupID && di.DISBSViewID == disbsView.DISBSViewID).ToList();
            if (checkPreviousYear)
            {
                // The prior view must belong to the same company, start in the same year as this
                // view, end in that year and end before this view starts; the earliest-starting
                // match wins. When checkPreviousYear is false, the value left on the cached object
                // is kept.
                disbsView.CalculationData.previousLastYearDisbsView = DataService.Instance.DISBSViews.Where((DISBSView x) => x.CompanyID == disbsView.CompanyID && x.EndDate.Year == disbsView.StartDate.Year && disbsView.StartDate.Year == x.StartDate.Year && x.EndDate < disbsView.StartDate).OrderBy((DISBSView r) => r.StartDate).ToList().FirstOrDefault();
            }
            if (!relPeriodSource.HasValue)
            {
                relPeriodSource = DataService.Instance.DISBSItems.Any((DISBSItem di) => di.CalculationGroupID == calculationGroupID && di.DISBSViewID == disbsView.DISBSViewID && !di.CurrentYearValue.HasValue);
            }
            if (calculateDTCMappings.IfTrueDo(() => disbsView.CalculationData.dtcGroupCollection.NotAny()))
            {
                // The DTC groups loaded are those mapped with this group as target for the view's
                // company.
                disbsView.CalculationData.dtcGroupCollection = DataService.Instance.DTCMappings.Where((DTCMapping m) => m.CalculationGroupIDTarget == calculationGroupID && m.CompanyID == disbsView.CompanyID).Select((DTCMapping m) => m.DTCGroup).ToList();
            }
            return disbsView.CalculationData;
        }

        /// <summary>
        /// Calculates the DISBS_E execution.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="disbsView">The disbs view.</param>
        /// <param name="calculate">if set to <c>true</c> [calculate].</param>
        /// <param name="isTemplate">if set to <c>true</c> [is template].</param>
        public static void CalculateDISBS_EExecution(DISBSItem item, DISBSView disbsView, bool calculate, bool isTemplate)
        {
            // First throws if no group has code "DISBS_E".
            CalculationGroup DISBS_E = DataService.Instance.CalculationGroups.First((CalculationGroup o) => o.GroupCode == "DISBS_E");
            CalculationData dISBS_E_Data = GetCalculationData(DISBS_E, disbsView, relPeriodSource: true);
            // The highest Sequence among DISBS_E items, or 0 when the group has none.
            int last_disbs_e_sequence = DataService.Instance.CalculationGroupItems.Where((CalculationItem o) => o.CalculationGroupID == DISBS_E.CalculationGroupID).OrderByDescending((CalculationItem o) => o.Sequence).FirstOrDefault()?.Sequence ?? 0;
            // ToDictionary throws on duplicate keys, so each row's
            // RowGroupCodeAndCalculationSequence must be unique within the converted collection.
            Dictionary<string, DISBSItem> collection_3 = DISBS_E.ReportingCurrencyConvert(isTemplate).disbsItemCollection.ToDictionary((DISBSItem i) => i.RowGroupCodeAndCalculationSequence);
            // The loaded data, the group, the top sequence and the keyed rows are all handed to
            // DISBS_EExecution_Process together with the two flags.
            DISBS_EExecution_Process(calculate, isTemplate, dISBS_E_Data, DISBS_E, last_disbs_e_sequence, collection_3);
        }
    }
}
