namespace RenveFen.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using RenveFen.Data;
    using RenveFen.Data.DTO;
    using RenveFen.Data.Objects;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Logic.Extensions;
    using RenveFen.Logic.Services;
    using RenveFen.Tracer.Serilog;
    using RenveFen.Utilities;
    using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
    using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
    using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

    /// <summary>
    /// The CTC logic class
    /// </summary>
    public static partial class CTCLogic
    {
        /// <summary>
        /// Creates the calculation layout.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="groupLookup">The group lookup.</param>
        /// <param name="itemLookup">The item lookup.</param>
        /// <returns>A sequence of CalculationLayoutDto.</returns>
#if NOT_YET_COMPILING // CTCHelper.SliceCalculationItemsInGroup is declared nowhere
        public static IEnumerable<CalculationLayoutDto> GetCalculationLayout(
            IRenveFenDbContext db,
            Func<IRenveFenDbContext, IEnumerable<CalculationGroup>> groupLookup,
            Func<IRenveFenDbContext, IEnumerable<CalculationItem>> itemLookup)
        {
            // Groups are ordered by Sequence first, so the output follows group order whatever
            // order the lookup returns.
            var groups = groupLookup(db).OrderBy(x => x.Sequence).ToList();
            var items = itemLookup(db).ToList();

            var list = new List<CalculationLayoutDto>();

            for (var i = 0; i < groups.Count; i++)
            {
                var calculationGroup = groups[i];

                // Items are ordered by their own Sequence within the group only. Items that fit no
                // group never appear in the layout.
                var itemSlice = CTCHelper.SliceCalculationItemsInGroup(calculationGroup, items)
                    .OrderBy(x => x.Sequence)
                    .Select(x => x.ToLayout())
                    .ToList();

                // Group sequence values are scaled by 100 so the header sorts ahead of its item
                // rows, e.g. sequence 3 gives 300.
                var groupLayout = calculationGroup.FromCalculationGroup(j => j * 100);
                list.Add(groupLayout);
                // Each group header is followed directly by its own items, so the list order is
                // header, items, next header.
                list.AddRange(itemSlice);
            }

            return list;
        }
#endif

        /// <summary>
        /// Cleans the assessable loss mappings.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="calcGroupList">The calculate group list.</param>
        /// <param name="calcItemList">The calculate item list.</param>
        /// <param name="ctcItemList">The CTC item list.</param>
        /// <param name="wmList">The worksheet mapping list.</param>
        /// <returns>The result message.</returns>
#if NOT_YET_COMPILING // written for another model: CTCItem.AssessableLossSource*/Destination*, WorksheetMapping.ColumnName/CellName/SheetName
        internal static MetaMessage CleanAssessableLossMappings(IRenveFenDbContext db
            , List<CalculationGroup> calcGroupList
            , List<CalculationItem> calcItemList
            , List<CTCItem> ctcItemList
            , List<WorksheetMapping> wmList)
        {
            var retMessage = new MetaMessage { Message = MetaMessage.Messages.Success };

            var updated = false;

            // guard
            var AssessableLossGroupItem = calcGroupList.FirstOrDefault(x => x.GroupCode == "CTC_I");
            // With no CTC_I group nothing is removed and Success is returned unchanged.
            if (AssessableLossGroupItem != null)
            {
                // Only CTC items in the CTC_I group are checked. ToList snapshots them before any
                // worksheet mapping is removed.
                foreach (var cellItem in ctcItemList.Where(x => x.CalculationGroupID == AssessableLossGroupItem.CalculationGroupID).ToList())
                {
                    // worksheet mapping for assessable loss mappings in calculation group code = CTC_I
                    var AssessableLossMappingItem = wmList.FirstOrDefault(x => x.ColumnName == cellItem.AssessableLossSourceCellName
                                                                        && x.CellName == cellItem.AssessableLossDestinationCellName
                                                                        && x.SheetName == cellItem.AssessableLossSourceSheet);
                    if (AssessableLossMappingItem != null)
                    {
                        // The match comes from the in-memory wmList, so the tracked entity is
                        // fetched again by ID. Remove needs an entity attached to this context.
                        var wmItem = db.WorksheetMapping.FirstOrDefault(x => x.WorksheetMappingID == AssessableLossMappingItem.WorksheetMappingID);
                        if (wmItem != null)
                        {
                            // found a bad mapping, remove it!
                            updated = true;
                            db.WorksheetMapping.Remove(wmItem);

                            // removed the bad one here as well
                            wmList.Remove(AssessableLossMappingItem);
                        }
                    }
                }

                // after we loop through the cells so we need save
                if (updated)
                {
                    // Saving once after the loop commits all removals together. Nothing is written
                    // when no mapping matched.
                    db.SaveChanges();
                    retMessage.Message = MetaMessage.Messages.Updated;
                }
            }
            return retMessage;
        }
#endif

        /// <summary>
        /// Create the error for multi group tax payer lock.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <returns>MultiplePayersInGroupException.</returns>
        private static MultiplePayersInGroupException CreateMultiGroupTaxPayerError(IRenveFenDbContext db, int companyId)
        {
            // Every tax-payer group the company belongs to is collected so the exception can list
            // all of them.
            var groups = (from cg in db.CompanyGroup where cg.CompanyID == companyId && cg.Group.IsTaxPayer select cg.Group).ToList();
            return new MultiplePayersInGroupException(groups);
        }

        /// <summary>
        /// Determines whether [is capex allocation group] [the specified group code].
        /// </summary>
        /// <param name="groupCode">The group code.</param>
        /// <returns>A value indicating whether it's capex allocation group</returns>
        public static bool IsCapexAllocationGroup(string groupCode)
        {
            return groupCode == "CTC_Q" || groupCode == "CTC_R";
        }

        /// <summary>
        /// Determines whether [is capex group] [the specified group code].
        /// </summary>
        /// <param name="groupCode">The group code.</param>
        /// <returns>A value indicating a capex group.</returns>
        public static bool IsCapexGroup(string groupCode)
        {
            // Capex covers CTC_P plus the allocation groups CTC_Q and CTC_R.
            return groupCode == "CTC_P" || IsCapexAllocationGroup(groupCode);
        }

        /// <summary>
        /// Determines whether [is mining group] [the specified group code].
        /// </summary>
        /// <param name="groupCode">The group code.</param>
        /// <returns>A value indicating whether it's a mining group</returns>
        public static bool IsMiningGroup(string groupCode)
        {
            // Mining groups are CTC_O plus every capex group, so changes to the capex codes also
            // change this result.
            return groupCode == "CTC_O" || IsCapexGroup(groupCode);
        }

        /// <summary>
        /// Determines whether [is mining adjustments group] [the specified group code].
        /// </summary>
        /// <param name="groupCode">The group code.</param>
        /// <returns>A value indicating whether it's a mining adjustment group</returns>
        public static bool IsMiningAdjustmentsGroup(string groupCode)
        {
            // Codes must match exactly, since the comparison is case-sensitive. A null code
            // returns false.
            return new List<string> { "CTC_Group_Capex_Adjustment_Breakdown", "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown"
                , "CTC_Gold_Mining_Tax_Rates_Breakdown", "CTC_IncomeTaxAdjustment"
                    , "CTC_GroupCapexAdjustment" }.Contains(groupCode);
        }
    }
}
