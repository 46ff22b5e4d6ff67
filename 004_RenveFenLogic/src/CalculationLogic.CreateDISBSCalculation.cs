/*
 * Rolls a company's DISBS disclosure forward from a previous tax period into a new one. It creates
 * a new header, then takes each view of the previous header, plus a "Default" view when the
 * previous calculation is absent or has no creating user. For each view it clones the view and
 * rebuilds its items from the disclosure template's groups and items, carrying values over. It
 * then copies the view's CTC mappings, split mapping items and split mappings. Along the way it
 * fills the caller's calcGroupMapping and calcItemMapping with previous-to-new IDs and registers
 * comment bridge mappings, saving inside loops wherever a later step needs a generated ID.
 */
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;


namespace RenveFen.Logic
{
    /// <summary>
    /// Calculation-related logic.
    /// </summary>
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Create DISBS calculation from a DISBS header.
        /// </summary>
        public static async Task<(int progressCounter, DISBSHeader previousDISBS)> CreateDISBSCalculation(
            IRenveFenDbContext db,
            WaitOperationUpdateChannel waitOperationUpdateChannel,
            MeasuredWaitOperationTask waitOperationTask,
            int companyId,
            int previousCalculationId,
            TaxPeriod previousTaxPeriod,
            TaxPeriod newTaxPeriod,
            List<CalculationGroup> companyCalculationGroups,
            List<CalculationItem> companyCalculationItems,
            List<CalculationTemplate> companyCalculationTemplates,
            int progressCounter,
            Dictionary<long, long> calcGroupMapping,
            Dictionary<long, long?> calcItemMapping,
            bool inNewTaxYear,
            List<CTCItem> prevCTCItems,
            CommentItemRollforwardHelper commentItemRollforwardHelper,
            LockInfo lockInfo
            )
        {
            // The update reports the counter as passed in; only the returned value carries the
            // increment.
            await waitOperationUpdateChannel.SendUpdateAsync(waitOperationTask.UpdateTask("Processing: Creating Tax Calculations - DISBS", progressCounter));

            // The caller receives the advanced counter so later steps keep counting, e.g. 30
            // passed in is shown as 30 and returned as 40.
            progressCounter += 10;

            // Create new DISBS
            var newDISBS = CreateHelper.CreateDISBSHeader(db, companyId, newTaxPeriod.TaxPeriodID, lockInfo, true);

            // Create new Items based from Previous Values
            var templateDisplayText = "Disclosure on Income Statement and Balance Sheet";

            // The template is located by its display text rather than an ID, and its groups and
            // ForTemplate items define which items the new view gets.
            var ctTemplate = companyCalculationTemplates.FilterItem(templateDisplayText);
            var groupsForTemplate = companyCalculationGroups.FilterByTemplate(ctTemplate.CalculationTemplateID);

            var calcItems = companyCalculationItems
                .FilterCalculationItemsByTemplate(ctTemplate.CalculationTemplateID, groupsForTemplate)
                .Where(x => x.ForTemplate)
                .ToList();

            // The previous header supplies the views, items and mappings that are copied; its ID
            // drives the queries below.
            var previousDISBS = db.SelectDISBSHeaderByCompanyTaxPeriod(companyId, previousTaxPeriod.TaxPeriodID);

            // Items are selected through their view's header, so this list spans every previous
            // view and is later narrowed per view.
            var previousDisbsItemsList = db.DISBSItem.Where(x => x.DISBSView.DISBSHeaderID == previousDISBS.DISBSHeaderID).ToList();
            var previousDisbsViewsList = db.DISBSView.Where(x => x.DISBSHeaderID == previousDISBS.DISBSHeaderID).ToList();

            // Create default view
            if (previousCalculationId == 0 || previousDISBS.CreatedByUserID == 0)
            {
                // Adding the default view to the previous list lets it pass through the same
                // cloning loop as real views; its DISBSViewID stays 0, which the branch below the
                // item loop relies on.
                var defaultDisbsView = db.DISBSView.Create();
                defaultDisbsView.DISBSHeader = newDISBS;
                defaultDisbsView.Name = "Default";
                defaultDisbsView.UseForJournals = true;
                previousDisbsViewsList.Add(defaultDisbsView);
            }

            // Create new views based on copies of previous views, with previous DISBS creation and modification data
            var newDisbsViewsList = previousDisbsViewsList.Select(v => v.Clone()).ToList();

            foreach (var previousDisbsView in previousDisbsViewsList)
            {
                // Views are paired with their clones by Name, so Single throws if two views share
                // a name.
                var newDisbsView = newDisbsViewsList.Single(x => x.Name == previousDisbsView.Name);
                // Both the foreign key and the navigation property are pointed at the new header.
                newDisbsView.DISBSHeaderID = newDISBS.DISBSHeaderID;
                newDisbsView.DISBSHeader = newDISBS;

                // Create new DISBS items based from previous values
                var prevDisbsItems = previousDisbsItemsList.Where(x => x.DISBSViewID == previousDisbsView.DISBSViewID).ToList();

                // Only groups and items that the previous view's items actually reference are
                // considered when matching against the template.
                var groupsDISBS = companyCalculationGroups.FilterCalculationGroupsDISBSByDISBSItems(prevDisbsItems).OrderBy(cg => cg.Sequence);
                var itemsDISBS = companyCalculationItems.FilterCalculationItemsDISBSByDISBSItems(prevDisbsItems);

                foreach (var groupByCode in groupsForTemplate)
                {
                    // The previous-view group with the same GroupCode is paired with the template
                    // group, and the shared calcGroupMapping records previous ID to template ID;
                    // the indexer overwrites, so repeating this for every view does not throw.
                    var groupDISBS = groupsDISBS.FilterByCode(groupByCode.GroupCode);
                    calcGroupMapping[groupDISBS.CalculationGroupID] = groupByCode.CalculationGroupID;

                    var itemsForTemplate = calcItems.FilterByGroup(groupByCode.CalculationGroupID).OrderBy(ci => ci.Sequence);
                    var itemsForDisbs = itemsDISBS.FilterByGroup(groupByCode.CalculationGroupID).OrderBy(ci => ci.Sequence);

                    var itemsToLoop = itemsForTemplate.ToList();

                    // There are multiple calculation items for these 2 groups that will be mapped to one DISBS item, need to check
                    //  DISBS text instead (eg. opening dec-liabs and closing dec-liabs will be mapped to a DISBS text of 'Decommissioning and Restoration Provision'
                    //  and a DISBS item of DISBS_C and DISBS_F respectively)
                    if (groupByCode.GroupCode == "DISBS_C" || groupByCode.GroupCode == "DISBS_F")
                    {
                        // For these two groups the loop runs over the items referenced by previous
                        // DISBS items, so the new item takes the ID of the item found among
                        // itemsForDisbs.
                        itemsToLoop = itemsForDisbs.ToList();
                    }

                    foreach (var itemByCode in itemsToLoop)
                    {
                        // Items are paired by DisplayText rather than ID, and calcItemMapping
                        // records previous item ID to new item ID.
                        var itemDISBS = itemsForDisbs.FilterByDisplayText(itemByCode.DisplayText);
                        calcItemMapping[itemDISBS.CalculationItemID] = itemByCode.CalculationItemID;

                        // The previous stored item is looked up by the previous group and item
                        // IDs, while the new item below is keyed by the template IDs.
                        var prevDisbsItem = prevDisbsItems.FilterByCalculationGroupAndItem(groupDISBS.CalculationGroupID, itemDISBS.CalculationItemID);

                        var newDisbsItem = db.DISBSItem.Create();
                        newDisbsItem.DISBSView = newDisbsView;
                        newDisbsItem.CalculationGroupID = groupByCode.CalculationGroupID;
                        newDisbsItem.CalculationItemID = itemByCode.CalculationItemID;

                        // In a new tax year values shift one column: a previous item with current
                        // 500 and previous 300 gives current 0 and previous 500 (same for the FC
                        // pair); otherwise both values are copied, giving 500 and 300.
                        if (inNewTaxYear)
                        {
                            newDisbsItem.CurrentYearValue = 0;
                            newDisbsItem.PreviousYearValue = prevDisbsItem.CurrentYearValue;
                            newDisbsItem.FCCurrentYearValue = 0;
                            newDisbsItem.FCPreviousYearValue = prevDisbsItem.FCCurrentYearValue;
                        }
                        else
                        {
                            newDisbsItem.CurrentYearValue = prevDisbsItem.CurrentYearValue;
                            newDisbsItem.PreviousYearValue = prevDisbsItem.PreviousYearValue;
                            if (newDisbsItem.PreviousYearValue != null)
                            {
                                newDisbsItem.PreviousYearValue = (decimal)newDisbsItem.PreviousYearValue;
                            }
                            newDisbsItem.FCCurrentYearValue = prevDisbsItem.FCCurrentYearValue;
                            newDisbsItem.FCPreviousYearValue = prevDisbsItem.FCPreviousYearValue;
                            if (newDisbsItem.FCPreviousYearValue != null)
                            {
                                newDisbsItem.FCPreviousYearValue = (decimal)newDisbsItem.FCPreviousYearValue;
                            }
                        }

                        // DateModified is copied from DateCreated so both hold one identical
                        // timestamp.
                        newDisbsItem.CreatedByUserID = lockInfo.UserID;
                        newDisbsItem.DateCreated = DateTime.Now;
                        newDisbsItem.ModifiedByUserID = lockInfo.UserID;
                        newDisbsItem.DateModified = newDisbsItem.DateCreated;

                        db.DISBSItem.Add(newDisbsItem);

                        // Check if we want to add the bridging comment mapping
                        if (prevDisbsItem.DISBSItemID != 0)
                        {
                            commentItemRollforwardHelper.AddBridgeMapping("DISBS", prevDisbsItem.DISBSItemID, newDisbsItem);
                        }
                    }
                }

                // A view with ID 0 is the default view built in this call; it has no previous
                // mappings to copy, so it only gets a single "Normal Income" split mapping item
                // with Sequence -1 and the rest of the loop body is skipped.
                if (previousDisbsView.DISBSViewID == 0)
                {
                    var normalIncomeSplitMapping = db.DISBSSplitMappingItem.Create();
                    normalIncomeSplitMapping.DISBSView = newDisbsView;
                    normalIncomeSplitMapping.Description = "Normal Income";
                    normalIncomeSplitMapping.Sequence = -1;
                    normalIncomeSplitMapping.CreatedByUserID = lockInfo.UserID;
                    normalIncomeSplitMapping.DateCreated = DateTime.Now;
                    normalIncomeSplitMapping.ModifiedByUserID = lockInfo.UserID;
                    normalIncomeSplitMapping.DateModified = normalIncomeSplitMapping.DateCreated;

                    db.DISBSSplitMappingItem.Add(normalIncomeSplitMapping);

                    await db.SaveChangesAsync();
                    continue;
                }

                // Saving first gives the new view and its items database IDs that the reload and
                // the mappings below depend on.
                await db.SaveChangesAsync();

                // The view is reloaded with each item's CalculationGroup and CalculationItem so
                // the code-based matching below can read GroupCode and TemplateItemCode.
                newDisbsView = db.DISBSView
                    .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                    .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                    .Single(x => x.DISBSViewID == newDisbsView.DISBSViewID);

                var itemsToMap = newDisbsView.FilterDISBSItemsToMap();
                // These are the CTC items of the new tax period; previous CTC items are matched to
                // them by ExpenseCode.
                var prevCtcItemsToMap = FetchHelper.FetchCTDISBSItemsToMap(db, newTaxPeriod.TaxPeriodID);

                var prevDisbsMappingsList = db.DISBSMapping.Where(x => x.DISBSViewID == previousDisbsView.DISBSViewID).ToList();
                foreach (var prevDisbsMapping in prevDisbsMappingsList)
                {
                    // Look for the disbs item by using the mapped DISBSItem code
                    var prevDisbsItem = previousDisbsItemsList.FilterItem(prevDisbsMapping.DISBSItemID);
                    // Old and new items are matched by group code plus item code, not by ID,
                    // because the IDs changed in the new period. SingleOrDefault returns null when
                    // nothing matches; that mapping has no item to go to and is not carried over.
                    var disbsItemToMap = itemsToMap.SingleOrDefault(x => x.CalculationGroup.GroupCode == prevDisbsItem.CalculationGroup.GroupCode &&
                                                                    x.CalculationItem.TemplateItemCode == prevDisbsItem.CalculationItem.TemplateItemCode);
                    if (disbsItemToMap == null) continue;

                    // A mapping with a CTCItemID is remapped to the new period's CTC item; one
                    // without it is copied through PreviousCTCItemID only outside a new tax year
                    // and is dropped in a new tax year.
                    if (prevDisbsMapping.CTCItemID != null)
                    {
                        // Look for the CTC item by code
                        var prevCTCItem = prevCTCItems.FilterItem(prevDisbsMapping.CTCItemID.Value);
                        // No CTC item with the expense code yields null and the mapping is not
                        // copied; SingleOrDefault throws if two share the code.
                        var ctToMap = prevCtcItemsToMap.SingleOrDefault(x => x.ExpenseCode == prevCTCItem.ExpenseCode);

                        if (ctToMap != null)
                        {
                            var newDisbsMapping = db.DISBSMapping.Create();
                            newDisbsMapping.DISBSItemID = disbsItemToMap.DISBSItemID;
                            newDisbsMapping.CTCItemID = ctToMap.CTCItemID;
                            newDisbsMapping.DISBSView = newDisbsView;

                            db.DISBSMapping.Add(newDisbsMapping);

                            // In a new tax year the DISBS item gets two mappings: one to the new
                            // CTC item and one pointing back to the previous period's CTC item
                            // through PreviousCTCItemID.
                            if (inNewTaxYear)
                            {
                                // This is to create a bridging mapping for CTC Items with respect to DTLAs / DTAs
                                var newBridgedDisbsMapping = db.DISBSMapping.Create();
                                newBridgedDisbsMapping.DISBSItemID = disbsItemToMap.DISBSItemID;
                                newBridgedDisbsMapping.PreviousCTCItemID = prevCTCItem.CTCItemID;
                                newBridgedDisbsMapping.DISBSView = newDisbsView;

                                db.DISBSMapping.Add(newBridgedDisbsMapping);
                            }
                        }
                    }
                    else if(!inNewTaxYear)
                    {
                        // The below mapping is for DISBS mappings that are mapped to the TaxPlanningCTC mapping
                        var newDisbsMapping = db.DISBSMapping.Create();
                        newDisbsMapping.DISBSItemID = disbsItemToMap.DISBSItemID;
                        // Value requires PreviousCTCItemID to be set on any mapping that has no
                        // CTCItemID; Nullable.Value throws InvalidOperationException otherwise.
                        newDisbsMapping.PreviousCTCItemID = prevDisbsMapping.PreviousCTCItemID.Value;
                        newDisbsMapping.DISBSView = newDisbsView;
                        db.DISBSMapping.Add(newDisbsMapping);
                    }
                }

                // Split mapping items and their split mappings are read from the previous view and
                // recreated under the new view with the current user and time.
                var prevSplitMappingItemsList = db.DISBSSplitMappingItem.Where(x => x.DISBSViewID == previousDisbsView.DISBSViewID).ToList();
                var prevSplitMappingsList = db.DISBSSplitMapping.Where(x => x.DISBSViewID == previousDisbsView.DISBSViewID).ToList();

                foreach (var prevSplitMappingItem in prevSplitMappingItemsList)
                {
                    var newSplitMappingItem = db.DISBSSplitMappingItem.Create();
                    newSplitMappingItem.DISBSView = newDisbsView;
                    newSplitMappingItem.Description = prevSplitMappingItem.Description;
                    newSplitMappingItem.Sequence = prevSplitMappingItem.Sequence;

                    newSplitMappingItem.CreatedByUserID = lockInfo.UserID;
                    newSplitMappingItem.DateCreated = DateTime.Now;
                    newSplitMappingItem.ModifiedByUserID = lockInfo.UserID;
                    newSplitMappingItem.DateModified = newSplitMappingItem.DateCreated;

                    db.DISBSSplitMappingItem.Add(newSplitMappingItem);

                    // Each new split mapping item is saved before its children so that its
                    // generated ID can be written into their DISBSSplitMappingItemID, which is set
                    // by ID and not by navigation property.
                    await db.SaveChangesAsync();

                    // Children are chosen by the previous item's ID and reattached to the new
                    // item, keeping each CompanyIncomeCategoryID.
                    foreach (var prevSplitMapping in prevSplitMappingsList.FilterByDISBSSplitMappingItem(prevSplitMappingItem.DISBSSplitMappingItemID))
                    {
                        var newSplitMapping = db.DISBSSplitMapping.Create();
                        newSplitMapping.DISBSView = newDisbsView;
                        newSplitMapping.DISBSSplitMappingItemID = newSplitMappingItem.DISBSSplitMappingItemID;
                        newSplitMapping.CompanyIncomeCategoryID = prevSplitMapping.CompanyIncomeCategoryID;

                        newSplitMapping.CreatedByUserID = lockInfo.UserID;
                        newSplitMapping.DateCreated = DateTime.Now;
                        newSplitMapping.ModifiedByUserID = lockInfo.UserID;
                        newSplitMapping.DateModified = newSplitMapping.DateCreated;

                        db.DISBSSplitMapping.Add(newSplitMapping);
                    }
                }
            }

            // The split mappings added after the last per-item save are only persisted here.
            await db.SaveChangesAsync();

            // The previous header is returned with the counter so the caller can reuse it without
            // querying again.
            return (progressCounter, previousDISBS);
        }
    }
}
