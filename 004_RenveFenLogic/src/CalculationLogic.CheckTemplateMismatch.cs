/*
 * Decides whether every template element of the source calculation has a counterpart in the
 * destination calculation, returning false at the first one missing and true only when none are.
 * The check runs in one direction, so the destination may hold extra groups or items and still
 * pass. Seven sections run in a fixed order. CTC, RTC and DTC load groups and items by each
 * calculation's Id. CTL and RTL load them through a header looked up by tax period. DDT and DISBS
 * walk views found by company and tax period. Every query goes through the same db context, and
 * each section loads both sides first and then compares the lists in memory.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic {
    /// <summary>
    /// Module for working with Calculations.
    /// </summary>
    public static partial class CalculationLogic {
        /// <summary>
        /// Check for Template match of Source and Destination Calculation.
        /// </summary>
        /// <param name="db">Database.</param>
        /// <param name="sourceCalculation">Source Calculation.</param>
        /// <param name="destinationCalculation">Destination Calculation.</param>
        /// <returns>Check result. True if Template match for all CalculationGroup and CalculationItem, otherwise False.</returns>
        public static bool CheckTemplateMismatch(IRenveFenDbContext db, CalcHeader sourceCalculation, CalcHeader destinationCalculation) {
            #region CTC Group

            // All four lists for this section are read before any comparison, so the loops below
            // run against in-memory lists and issue no further queries.
            List<CalculationGroup> sourceCTCCalcGroupList = FetchHelper.SelectCalculationGroupsCTCByHeader(db, sourceCalculation.Id);
            List<CalculationItem> sourceCTCCalcItemList =  FetchHelper.SelectCalculationItemsCTCByHeader(db, sourceCalculation.Id);
            List<CalculationGroup> destinationCTCCalcGroupList = FetchHelper.SelectCalculationGroupsCTCByHeader(db, destinationCalculation.Id);
            List<CalculationItem> destinationCTCCalcItemList = FetchHelper.SelectCalculationItemsCTCByHeader(db, destinationCalculation.Id);

            // Only source groups drive the loop, so a destination group with no source counterpart
            // is never looked at. An empty source list passes this section without any check.
            foreach (CalculationGroup sourceCTCCalcGroup in sourceCTCCalcGroupList) {
                // Groups are paired by GroupCode, while the item lists below are filtered by each
                // side's own CalculationGroupID. If the destination holds two groups with the same
                // code, SingleOrDefault throws InvalidOperationException instead of returning, so
                // codes must be unique per side.
                CalculationGroup destinationCTCGroup = destinationCTCCalcGroupList.SingleOrDefault(x => x.GroupCode == sourceCTCCalcGroup.GroupCode);
                if (destinationCTCGroup == null) {
                    return false;
                }

                // Each side's items are narrowed to the current group using that side's own group
                // id, so item codes are compared only between the paired groups and never across
                // groups.
                List<CalculationItem> sourceCTCCalcGroupItemList = sourceCTCCalcItemList.FilterForTemplateByGroup(sourceCTCCalcGroup.CalculationGroupID);
                List<CalculationItem> destinationCTCCalcGroupItemList = destinationCTCCalcItemList.FilterForTemplateByGroup(destinationCTCGroup.CalculationGroupID);

                // Every source item needs a destination item with the same TemplateItemCode. For
                // example, source codes A and B pass against destination A, B and C, but fail at B
                // against destination A alone.
                foreach (CalculationItem sourceCTCCalcGroupItem in sourceCTCCalcGroupItemList) {
                    // A TemplateItemCode that appears twice in the destination group makes
                    // SingleOrDefault throw rather than count as a match.
                    if (destinationCTCCalcGroupItemList.SingleOrDefault(x => x.TemplateItemCode == sourceCTCCalcGroupItem.TemplateItemCode) == null) {
                        return false;
                    }
                }
            }
            #endregion

            #region RTC Group

            // The RTC section repeats the CTC pairing rules with its own fetch helpers, again
            // keyed by the calculation Id.
            List<CalculationGroup> sourceRTCCalcGroupList = FetchHelper.SelectCalculationGroupsRTCByHeader(db, sourceCalculation.Id);
            List<CalculationItem> sourceRTCCalcItemList = FetchHelper.SelectCalculationItemsRTCByHeader(db, sourceCalculation.Id);
            List<CalculationGroup> destinationRTCCalcGroupList = FetchHelper.SelectCalculationGroupsRTCByHeader(db, destinationCalculation.Id);
            List<CalculationItem> destinationRTCCalcItemList = FetchHelper.SelectCalculationItemsRTCByHeader(db, destinationCalculation.Id);

            foreach (CalculationGroup sourceRTCCalcGroup in sourceRTCCalcGroupList) {
                // rsRTCGroup is the destination group paired with the current source group by
                // GroupCode.
                CalculationGroup rsRTCGroup = destinationRTCCalcGroupList.SingleOrDefault(x => x.GroupCode == sourceRTCCalcGroup.GroupCode);
                if (rsRTCGroup == null) {
                    return false;
                }

                List<CalculationItem> sourceRTCCalcGroupItemList = sourceRTCCalcItemList.FilterForTemplateByGroup(sourceRTCCalcGroup.CalculationGroupID);
                List<CalculationItem> destinationRTCCalcGroupItemList = destinationRTCCalcItemList.FilterForTemplateByGroup(rsRTCGroup.CalculationGroupID);

                foreach (CalculationItem sourceRTCCalcGroupItem in sourceRTCCalcGroupItemList) {
                    if (destinationRTCCalcGroupItemList.SingleOrDefault(x => x.TemplateItemCode == sourceRTCCalcGroupItem.TemplateItemCode) == null) {
                        return false;
                    }
                }
            }

            #endregion

            #region DTC Group

            // The DTC section follows the same group-then-item pairing, keyed by the calculation
            // Id.
            List<CalculationGroup> sourceDTCCalcGroupList = FetchHelper.SelectCalculationGroupsDTCByHeader(db, sourceCalculation.Id);
            List<CalculationItem> sourceDTCCalcItemList = FetchHelper.SelectCalculationItemsDTCByHeader(db, sourceCalculation.Id);
            List<CalculationGroup> destinationDTCCalcGroupList = FetchHelper.SelectCalculationGroupsDTCByHeader(db, destinationCalculation.Id);
            List<CalculationItem> destinationDTCCalcItemList = FetchHelper.SelectCalculationItemsDTCByHeader(db, destinationCalculation.Id);

            foreach (CalculationGroup sourceDTCCalcGroup in sourceDTCCalcGroupList) {
                CalculationGroup destinationDTCGroup = destinationDTCCalcGroupList.SingleOrDefault(x => x.GroupCode == sourceDTCCalcGroup.GroupCode);
                if (destinationDTCGroup == null) {
                    return false;
                }

                List<CalculationItem> sourceDTCCalcGroupItemList = sourceDTCCalcItemList.FilterForTemplateByGroup(sourceDTCCalcGroup.CalculationGroupID);
                List<CalculationItem> destinationDTCCalcGroupItemList = destinationDTCCalcItemList.FilterForTemplateByGroup(destinationDTCGroup.CalculationGroupID);

                foreach (CalculationItem sourceDTCCalcGroupItem in sourceDTCCalcGroupItemList) {
                    if (destinationDTCCalcGroupItemList.SingleOrDefault(x => x.TemplateItemCode == sourceDTCCalcGroupItem.TemplateItemCode) == null) {
                        return false;
                    }
                }
            }

            #endregion

            #region CTL Group

            // From here on, CTL data is reached through a header selected by the calculation's
            // TaxPeriodId rather than by its Id. The compared lists therefore depend on the tax
            // period the calculation belongs to.
            CTLHeader sourceCTLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, sourceCalculation.TaxPeriodId);
            List<CalculationGroup> sourceCTLCalcGroupList = FetchHelper.SelectCalculationGroupsCTLByHeader(db, sourceCTLHeader.CTLHeaderID);
            List<CalculationItem> sourceCTLCalcItemList = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, sourceCTLHeader.CTLHeaderID);

            CTLHeader destinationCTLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, destinationCalculation.TaxPeriodId);
            List<CalculationGroup> destinationCTLCalcGroupList = FetchHelper.SelectCalculationGroupsCTLByHeader(db, destinationCTLHeader.CTLHeaderID);
            List<CalculationItem> destinationCTLCalcItemList = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, destinationCTLHeader.CTLHeaderID);

            foreach (CalculationGroup sourceCTLCalcGroup in sourceCTLCalcGroupList) {
                CalculationGroup destinationCTLGroup = destinationCTLCalcGroupList.SingleOrDefault(x => x.GroupCode == sourceCTLCalcGroup.GroupCode);
                if (destinationCTLGroup == null) {
                    return false;
                }

                // The CTL_C group must still exist in the destination, because the group check
                // above runs first. Only its items are left uncompared.
                if (sourceCTLCalcGroup.GroupCode == "CTL_C") {
                    continue;
                }

                List<CalculationItem> sourceCTLCalcGroupItemList = sourceCTLCalcItemList.FilterForTemplateByGroup(sourceCTLCalcGroup.CalculationGroupID);
                List<CalculationItem> destinationCTLCalcGroupItemList = destinationCTLCalcItemList.FilterForTemplateByGroup(destinationCTLGroup.CalculationGroupID);

                foreach (CalculationItem sourceCTLCalcGroupItem in sourceCTLCalcGroupItemList) {
                    if (destinationCTLCalcGroupItemList.SingleOrDefault(x => x.TemplateItemCode == sourceCTLCalcGroupItem.TemplateItemCode) == null) {
                        return false;
                    }
                }
            }

            #endregion

            #region RTL Group

            // RTL mirrors CTL: the header comes from the tax period, and its id keys both the
            // group and item queries.
            RTLHeader sourceRTLHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, sourceCalculation.TaxPeriodId);
            List<CalculationGroup> sourceRTLCalcGroupList = FetchHelper.SelectCalculationGroupsRTLByHeader(db, sourceRTLHeader.RTLHeaderID);
            List<CalculationItem> sourceRTLCalcItemList =  FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, sourceRTLHeader.RTLHeaderID);

            RTLHeader destinationRTLHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, destinationCalculation.TaxPeriodId);
            List<CalculationGroup> destinationRTLCalcGroupList = FetchHelper.SelectCalculationGroupsRTLByHeader(db, destinationRTLHeader.RTLHeaderID);
            List<CalculationItem> destinationRTLCalcItemList = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, destinationRTLHeader.RTLHeaderID);

            foreach (CalculationGroup sourceRTLCalcGroup in sourceRTLCalcGroupList) {
                CalculationGroup destinationRTLGroup = destinationRTLCalcGroupList.SingleOrDefault(x => x.GroupCode == sourceRTLCalcGroup.GroupCode);
                if (destinationRTLGroup == null) {
                    return false;
                }

                // Like CTL_C, the RTL_C group is required to exist, but its items are not
                // compared.
                if (sourceRTLCalcGroup.GroupCode == "RTL_C") {
                    continue;
                }

                List<CalculationItem> sourceRTLCalcGroupItemList = sourceRTLCalcItemList.FilterForTemplateByGroup(sourceRTLCalcGroup.CalculationGroupID);
                List<CalculationItem> destinationRTLCalcGroupItemList = destinationRTLCalcItemList.FilterForTemplateByGroup(destinationRTLGroup.CalculationGroupID);

                foreach (CalculationItem sourceRTLCalcGroupItem in sourceRTLCalcGroupItemList) {
                    if (destinationRTLCalcGroupItemList.SingleOrDefault(x => x.TemplateItemCode == sourceRTLCalcGroupItem.TemplateItemCode) == null) {
                        return false;
                    }
                }
            }

            #endregion

            #region DDT

            // The DDT header is chosen by company and tax period. The two Include calls load each
            // view item's CalculationGroup and CalculationItem along with the views, so the
            // navigation properties read below are already populated.
            DDTHeader sourceDdt = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, sourceCalculation.CompanyId, sourceCalculation.TaxPeriodId);
            List<DDTView> sourceDdtViewList = db.DDTView.Where(x => x.DDTHeaderID == sourceDdt.DDTHeaderID).Include(x => x.DDTItem.Select(y => y.CalculationGroup)).Include(x => x.DDTItem.Select(y => y.CalculationItem)).ToList();

            DDTHeader destinationDdt = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, destinationCalculation.CompanyId, destinationCalculation.TaxPeriodId);
            List<DDTView> destinationDdtViewList = db.DDTView.Where(x => x.DDTHeaderID == destinationDdt.DDTHeaderID).Include(x => x.DDTItem.Select(y => y.CalculationGroup)).Include(x => x.DDTItem.Select(y => y.CalculationItem)).ToList();

            foreach (DDTView sourceDdtView in sourceDdtViewList) {
                // DDT views are paired by DDTType, and a type repeated in the destination makes
                // SingleOrDefault throw.
                DDTView destinationDdtView = destinationDdtViewList.SingleOrDefault(x => x.DDTType == sourceDdtView.DDTType);
                if (destinationDdtView == null) {
                    return false;
                }

                // The group list is built from the view's items. With Distinct, a group reached
                // through several items is listed once, as long as those items refer to the same
                // group object.
                List<CalculationGroup> sourceDdtCalcGroupList =
                    sourceDdtView.DDTItem.Select(x => x.CalculationGroup).Distinct().ToList();
                List<CalculationGroup> destinationDdtCalcGroupList =
                    destinationDdtView.DDTItem.Select(x => x.CalculationGroup).Distinct().ToList();

                foreach (CalculationGroup sourceDdtCalcGroup in sourceDdtCalcGroupList) {
                    // Unlike the template sections, DDT groups are paired by OriginalIndex, not by
                    // GroupCode.
                    CalculationGroup destinationDdtCalcGroup = destinationDdtCalcGroupList.SingleOrDefault(x => x.OriginalIndex == sourceDdtCalcGroup.OriginalIndex);
                    if (destinationDdtCalcGroup == null) {
                        return false;
                    }

                    // The item lists cover only the current group on each side. View items with no
                    // CalculationItem are dropped so that reading CalculationCode below cannot hit
                    // null.
                    List<CalculationItem> sourceDdtCalcItemList =
                        sourceDdtView.DDTItem.Where(x => x.CalculationGroup == sourceDdtCalcGroup).Select(x => x.CalculationItem).Where(y => y != null).Distinct()
                            .ToList();
                    // The destination side is filtered by the group paired through OriginalIndex,
                    // so items are compared only within the paired groups.
                    List<CalculationItem> destinationDdtCalcItemList =
                        destinationDdtView.DDTItem.Where(x => x.CalculationGroup == destinationDdtCalcGroup).Select(x => x.CalculationItem).Where(y => y != null).Distinct()
                            .ToList();

                    // A source group whose view items all lack a CalculationItem yields an empty
                    // list here, so it passes once its group counterpart exists.
                    foreach (CalculationItem sourceDdtCalcGroupItem in sourceDdtCalcItemList) {
                        // Items are matched by code within the matching destination group.
                        if (destinationDdtCalcItemList.SingleOrDefault(x => x.TemplateItemCode == sourceDdtCalcGroupItem.TemplateItemCode) == null) {
                            return false;
                        }
                    }
                }
            }
            #endregion

            #region DISB

            // DISBS follows the DDT pattern. The header comes from company and tax period, and
            // views are loaded with their items' groups and calculation items included.
            DISBSHeader sourceDisbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, sourceCalculation.CompanyId, sourceCalculation.TaxPeriodId);
            List<DISBSView> sourceDisbsViewList = db.DISBSView.Where(x => x.DISBSHeaderID == sourceDisbs.DISBSHeaderID).Include(x => x.DISBSItem.Select(y => y.CalculationGroup)).Include(x => x.DISBSItem.Select(y => y.CalculationItem)).ToList();

            DISBSHeader destinationDisbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, destinationCalculation.CompanyId, destinationCalculation.TaxPeriodId);
            List<DISBSView> destinationDisbsViewList = db.DISBSView.Where(x => x.DISBSHeaderID == destinationDisbs.DISBSHeaderID).Include(x => x.DISBSItem.Select(y => y.CalculationGroup)).Include(x => x.DISBSItem.Select(y => y.CalculationItem)).ToList();

            foreach (DISBSView sourceDisbsView in sourceDisbsViewList) {
                // DISBS views are paired by DISBSType. A missing type returns false, and a
                // repeated type in the destination throws.
                DISBSView destinationDisbsView = destinationDisbsViewList.SingleOrDefault(x => x.DISBSType == sourceDisbsView.DISBSType);
                if (destinationDisbsView == null) {
                    return false;
                }

                // As with DDT, groups come from the view's items, with Distinct listing each group
                // object once.
                List<CalculationGroup> sourceDisbsCalcGroupList =
                    sourceDisbsView.DISBSItem.Select(x => x.CalculationGroup).Distinct().ToList();
                List<CalculationGroup> destinationDisbsCalcGroupList =
                    destinationDisbsView.DISBSItem.Select(x => x.CalculationGroup).Distinct().ToList();

                foreach (CalculationGroup sourceDisbsCalcGroup in sourceDisbsCalcGroupList) {
                    // DISBS groups are also paired by OriginalIndex rather than GroupCode.
                    CalculationGroup destinationDisbsCalcGroup = destinationDisbsCalcGroupList.SingleOrDefault(x => x.OriginalIndex == sourceDisbsCalcGroup.OriginalIndex);
                    if (destinationDisbsCalcGroup == null) {
                        return false;
                    }

                    // As in DDT, the items are taken from the current group only.
                    List<CalculationItem> sourceDisbsCalcItemList =
                        sourceDisbsView.DISBSItem.Where(x => x.CalculationGroup == sourceDisbsCalcGroup).Select(x => x.CalculationItem).Where(y => y != null).Distinct()
                            .ToList();
                    // The destination items are limited to the paired destination group, and null
                    // CalculationItem entries are dropped.
                    List<CalculationItem> destinationDisbsCalcItemList =
                        destinationDisbsView.DISBSItem.Where(x => x.CalculationGroup == destinationDisbsCalcGroup).Select(x => x.CalculationItem).Where(y => y != null).Distinct()
                            .ToList();

                    foreach (CalculationItem sourceDisbsCalcGroupItem in sourceDisbsCalcItemList) {
                        // When the current group is DISBS_E, source items with Sequence 10 or
                        // higher are not required in the destination. A Sequence of 9 is still
                        // checked. Because the list covers only the current group, this skip
                        // applies to the items of DISBS_E alone.
                        if (sourceDisbsCalcGroup.GroupCode == "DISBS_E" && sourceDisbsCalcGroupItem.Sequence > 9) {
                            continue;
                        }

                        // Any source item not skipped above must match a destination item by
                        // TemplateItemCode. A duplicate code in the destination group throws.
                        if (destinationDisbsCalcItemList.SingleOrDefault(x => x.TemplateItemCode == sourceDisbsCalcGroupItem.TemplateItemCode) == null) {
                            return false;
                        }
                    }
                }
            }

            #endregion

            // This is reached only when all seven sections passed. That includes the case where
            // the source has no groups or views in any section, since every loop then runs zero
            // times.
            return true;
        }
    }
}
