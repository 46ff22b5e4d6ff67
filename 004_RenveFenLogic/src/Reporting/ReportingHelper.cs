/*
 * Merges two report sections that share a code into a new section whose column groups, columns,
 * groups and items are the union of both sides, matched by caller-supplied comparisons and by
 * code. Each level is built the same way: both sides' objects are sorted together, one
 * representative is kept per run of equal codes, a new object is created under the merged parent
 * for each representative, and a dictionary is then redirected so each source object points at its
 * merged counterpart. Child levels are looked up through dictionaries keyed by the merged parents.
 * Once every dictionary is built, cell data from the left section and then the right is copied
 * through them into the merged objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Logic.Reporting.Base;
using RenveFen.Tracer.Serilog.Adapters;
using static MoreLinq.Extensions.GroupAdjacentExtension;


namespace RenveFen.Logic.Reporting
{
    public static class ReportingHelper
    {
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ReportingHelper));

        /// <summary>
        /// Returns a map from every input object to its representative, plus the list of
        /// representatives. Example: left [A, B] and right [B2, C] with B and B2 sharing a code
        /// sort to A, B, B2, C, which gives the representatives A, B, C and the entries A→A, B→B,
        /// B2→B, C→C.
        /// </summary>
        private static (Dictionary<T, T> itemItemMap, List<T> uniqueItems) CreateMappingDictionary<
            T>(IEnumerable<T> left, IEnumerable<T> right, Comparison<T> comparison) where T : CodedReportObject
        {
            IComparer<T> comparer = Comparer<T>.Create(comparison);
            // Sorting puts equal codes next to each other, because GroupAdjacent only collapses
            // runs of adjacent equal codes. The comparison must therefore order items with the
            // same code together.
            var combinedItems = left.Concat(right).OrderBy(item => item, comparer).ToList();
            var uniqueItems = combinedItems
                .GroupAdjacent((i) => i.Code).Select((g) => g.First())
                .ToList();
            // ToDictionary throws if one object occurs in both inputs. First throws if no
            // representative compares equal to an item.
            var mapping = (combinedItems.ToDictionary((c) => c, (c) => uniqueItems.First((uc) => comparison(uc, c) == 0)), 
                uniqueItems);
            return mapping;
            
        }

        /// <summary>
        /// Points every entry whose value compares equal to existingItem at newItem, whichever
        /// source object the entry's key is.
        /// </summary>
        private static void RemapValue<T>(Dictionary<T, T> itemToItemMap, T existingItem, T newItem,
            Comparison<T> comparison)
        {
            // The matching keys are copied to a list first, so the dictionary is not written to
            // while it is being enumerated.
            foreach (var key in itemToItemMap.Where((cm) => comparison(cm.Value, existingItem) == 0).Select((cm) => cm.Key).ToList())
            {
                itemToItemMap[key] = newItem;
            }
        }

        /// <summary>
        /// For each representative, this creates its merged counterpart under parent. It then
        /// redirects the map, so keys that resolved to the representative now resolve to the new
        /// object.
        /// </summary>
        private static void RemapUniqueChildren<TParent, TChild>(TParent parent, IEnumerable<TChild> uniqueChildren,
            Dictionary<TChild, TChild> childToChildMap, Comparison<TChild> orderChildren,
            Func<TParent, TChild, TChild> processUniqueChild)
        {
            foreach (var uniqueChild in uniqueChildren)
            {
                var uniqueMappedChild = processUniqueChild(parent, uniqueChild);
                RemapValue(childToChildMap, uniqueChild, uniqueMappedChild, orderChildren);
            }
        }
        
        /// <summary>
        /// For each representative parent, this builds a source-child-to-merged-child map keyed by
        /// the merged parent. Before calling it, RemapUniqueChildren must already have run on
        /// parentParentMap.
        /// </summary>
        private static Dictionary<TParent, Dictionary<TChild, TChild>> CreateParentChildMappings<
            TParent, TChild>(IEnumerable<TParent> uniqueParentList,
            Dictionary<TParent, TParent> parentParentMap, IEnumerable<TParent> leftParents,
            IEnumerable<TParent> rightParents, Comparison<TParent> orderParents,
            Comparison<TChild> orderChildren, Func<TParent, IEnumerable<TChild>> getChildrenFromParent, 
            Func<TParent, TChild, TChild> processUniqueChild) where TParent : CodedReportObject where TChild : CodedReportObject
        {
            var parentChildMaps = new Dictionary<TParent, Dictionary<TChild, TChild>>();
            foreach (var parent in uniqueParentList)
            {
                // The parent is looked up on each side by comparison. If only one side has it, the
                // other lookup yields null.
                var firstLeftParent = leftParents.FirstOrDefault((p) => orderParents(p, parent) == 0);
                var firstRightParent = rightParents.FirstOrDefault((p) => orderParents(p, parent) == 0);
                var uniqueChildren = new List<TChild>();
                // Because the parent map was already remapped, this is the merged parent rather
                // than a source object.
                var uniqueParent = parentParentMap[parent];
                
                // The parent exists only on the right, so each of its children maps to itself and
                // is a representative.
                if (Equals(firstLeftParent, default(TParent)))
                {
                    parentChildMaps[uniqueParent] = getChildrenFromParent(firstRightParent)
                        .ToDictionary((i) => i, (i) => i);
                    uniqueChildren = getChildrenFromParent(firstRightParent).ToList();
                }
                else if (Equals(firstRightParent, default(TParent)))
                {
                    parentChildMaps[uniqueParent] = getChildrenFromParent(firstLeftParent)
                        .ToDictionary((i) => i, (i) => i);
                    uniqueChildren = getChildrenFromParent(firstLeftParent).ToList();
                }
                else
                {
                    // The parent exists on both sides, so its two child lists are merged exactly
                    // like the top level.
                    var childChildMap = new Dictionary<TChild, TChild>();
                    (childChildMap, uniqueChildren) = ReportingHelper
                        .CreateMappingDictionary(getChildrenFromParent(firstLeftParent),
                            getChildrenFromParent(firstRightParent), orderChildren);
                    parentChildMaps[uniqueParent] = childChildMap;
                }
                
                
                // Creates the merged children under the merged parent and redirects the child map
                // to them.
                ReportingHelper.RemapUniqueChildren(uniqueParent, uniqueChildren, parentChildMaps[uniqueParent],
                    orderChildren, processUniqueChild);
            }

            return parentChildMaps;
        }
            
        /// <summary>
        /// Copies each cell of sourceContainer into the slot of destinationContainer that belongs
        /// to the merged column. The source column is resolved to its merged column through the
        /// group map and then the column map.
        /// </summary>
        private static void SetColumnMappedData<T>(T sourceContainer, T destinationContainer,
            Dictionary<ColumnGroup, ColumnGroup> columnGroupToColumnGroupMap,
            Dictionary<ColumnGroup, Dictionary<Column, Column>> columnGroupToColumnColumnMap) where T: Item
        {
            foreach (var sourceColumnGroup in sourceContainer.ColumnGroups)
            {
                var destinationColumnGroup = columnGroupToColumnGroupMap[sourceColumnGroup];
                // The column maps are keyed by merged column groups, so the source group has to be
                // translated first.
                var destinationColumnMap = columnGroupToColumnColumnMap[destinationColumnGroup];
                foreach (var sourceColumn in sourceColumnGroup.Columns)
                {
                    var destinationColumn = destinationColumnMap[sourceColumn];
                    var sourceData = sourceContainer[sourceColumn];
                    // The position of the merged column within the destination's column groups
                    // decides where SetData writes.
                    var columnGroupIndex = destinationContainer.ColumnGroups.IndexOf(destinationColumn);
                    destinationContainer.SetData(columnGroupIndex, sourceData);
                }
            }
        }

        /// <summary>
        /// Copies one source section's data into the merged tree: first each group's own cells,
        /// then the cells of each item in that group.
        /// </summary>
        private static void SetSectionData<T>(T section, Dictionary<Group, Group> groupToGroupMap,
            Dictionary<Group, Dictionary<Item, Item>> groupToItemItemMap, 
            Dictionary<ColumnGroup, ColumnGroup> columnGroupToColumnGroupMap, 
            Dictionary<ColumnGroup, Dictionary<Column, Column>> columnGroupToColumnColumnMap) where T: Section
        {
            // Every child of the section is treated as a Group. A child of any other type makes
            // the cast throw.
            foreach (Group group in section.Children)
            {
                var destinationGroup = groupToGroupMap[group];
                SetColumnMappedData(group, destinationGroup, columnGroupToColumnGroupMap, columnGroupToColumnColumnMap);
                var itemMap = groupToItemItemMap[destinationGroup];
                foreach (var item in group.Children)
                {
                    var destinationItem = itemMap[item];
                    SetColumnMappedData(item, destinationItem, columnGroupToColumnGroupMap,
                        columnGroupToColumnColumnMap);
                }
            }
        }

        /// <summary>
        /// Throws when the codes differ. The returned section is built from new objects, and the
        /// two input sections are only read.
        /// </summary>
        public static Section Merge(Section leftSection, Section rightSection,
            Comparison<ColumnGroup> orderColumnGroups, Comparison<Column> orderColumns,
            Comparison<Group> orderGroups, Comparison<Item> orderItems)
        {
            if (!leftSection.Code.Equals(rightSection.Code))
            {
                throw new InvalidOperationException("Can only merge two sections with the same code");
            }

            var (columnGroupColumnGroupMap, uniqueColumnGroups) =
                ReportingHelper.CreateMappingDictionary(leftSection.ColumnGroups, rightSection.ColumnGroups,
                    orderColumnGroups);

            // The code, name and metadata come from the left section. A null is passed as the
            // first argument.
            var mergedSection = new Section(null, leftSection.Code, leftSection.Name,
                leftSection.MetaData.Cast<object>().ToArray());
            // The merged column groups must exist before the column mappings run, because those
            // mappings are keyed by them.
            ReportingHelper.RemapUniqueChildren(mergedSection, uniqueColumnGroups, columnGroupColumnGroupMap,
                orderColumnGroups, (parent, child) =>
                    parent.ColumnGroups.Add(child.Code, child.Name, child.MetaData.Cast<object>().ToArray()));

            var uniqueColumnGroupsToColumnColumnMap = ReportingHelper
                .CreateParentChildMappings(uniqueColumnGroups, columnGroupColumnGroupMap,
                    leftSection.ColumnGroups, rightSection.ColumnGroups, orderColumnGroups, orderColumns,
                    parent => parent.Columns,
                    (parent, child) => parent.AddColumn(child.Code, child.Name, child.ValueType,
                        child.MetaData.Cast<object>().ToArray()));

            // Groups are merged in the same way as column groups, with items taking the place of
            // columns.
            var (groupGroupMap, uniqueGroups) = ReportingHelper.CreateMappingDictionary(leftSection.Children,
         
               rightSection.Children, orderGroups);

            ReportingHelper.RemapUniqueChildren(mergedSection, uniqueGroups, groupGroupMap,
                orderGroups, (parent, child) => parent.AddChild(child.Code, child.Name, child.MetaData.Cast<object>().ToArray()));
            
            var uniqueGroupToItemItemMap = ReportingHelper.CreateParentChildMappings(uniqueGroups, groupGroupMap, 
                leftSection.Children, rightSection.Children, orderGroups, orderItems, parent => parent.Children, 
                (parent, child) => parent.AddChild(child.Code, child.Name, child.MetaData.Cast<object>().ToArray()));
            
            // The right section's data is set after the left's. For a cell that both sides fill,
            // the right section's call therefore comes last.
            SetSectionData(leftSection, groupGroupMap, uniqueGroupToItemItemMap, columnGroupColumnGroupMap, 
                uniqueColumnGroupsToColumnColumnMap);
            SetSectionData(rightSection, groupGroupMap, uniqueGroupToItemItemMap, columnGroupColumnGroupMap,
                uniqueColumnGroupsToColumnColumnMap);

            return mergedSection;
        }
    }
}
