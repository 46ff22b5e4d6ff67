/*
 * Loads a view's source and target calculation items from the server and shows each set as a
 * two-level tree of groups over items, in two side-by-side tree lists. When a drag starts in the
 * source tree, a screen point is recorded at the right edge of each selected visible row. While
 * the pointer is over a destination row, that row's left edge becomes the end point, and the
 * centre empty-space item repaints a red line from each start point to it. One field holds this
 * drag state: the source BeginDragDrop sets it, the destination DragOver updates it, the centre's
 * custom draw reads it, and the source EndDragDrop clears it.
 */
using DevExpress.Utils.DragDrop;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DDT
{
    public partial class FullMapping : XtraForm
    {
        /// <summary>
        /// Sent as the query value when the mapping data is fetched on load.
        /// </summary>
        private readonly int viewId;
        /// <summary>
        /// Null whenever no source drag is in progress, and the centre paint then draws no lines.
        /// </summary>
        private LineDrawInfo currentDragOperationLineInfo;
        #region Properties
        /// <summary>
        /// Row type bound to both trees: ItemText is the node key and ParentItemText the parent
        /// key, so groups and items share one key space and item names are expected not to repeat a
        /// group name or each other.
        /// </summary>
        private class MappingTreeItem
        {
            public MappingTreeItem(
            string itemText,
            string parentItemText,
            int orderSequence,
            long? itemId
            )
            {
                ParentItemText = parentItemText;
                ItemText = itemText;
                OrderSequence = orderSequence;
                ItemId = itemId;
            }

            public string ParentItemText { get; }
            public string ItemText { get; }
            public int OrderSequence { get; }
            public long? ItemId { get; }
        }

        /// <summary>
        /// Points are kept in screen coordinates so that rows from two different tree controls can
        /// be mapped into the one layout control where the lines are drawn.
        /// </summary>
        private class LineDrawInfo
        {
            /// <summary>
            /// Only rows present in the view info get a point, so rows scrolled out of sight are
            /// skipped. For a first cell with top 40 and height 20, the point is its right edge at
            /// y 50.
            /// </summary>
            public LineDrawInfo(IEnumerable<TreeListNode> sourceNodes, DevExpress.XtraTreeList.TreeList sourceControl)
            {
                StartingPoints = new List<Point>();
                foreach (var sourceNode in sourceNodes)
                {
                    var rowInfo = sourceControl.ViewInfo.RowsInfo[sourceNode];
                    if (rowInfo == null)
                        continue;
                    var cell = rowInfo.Cells[0];

                    var rect = cell.Bounds;
                    var screenPt = sourceControl.PointToScreen(new Point(rect.Right, rect.Top + rect.Height / 2));

                    StartingPoints.Add(screenPt);
                }
            }
            public List<Point> StartingPoints { get; }
            public Point? EndPoint { get; set; }

            /// <summary>
            /// The node must be one the target tree currently displays, because its row info is
            /// indexed without a check; the caller only passes nodes found by hit testing.
            /// </summary>
            public void UpdateEndPointFromNode(TreeListNode targetNode, DevExpress.XtraTreeList.TreeList targetControl)
            {
                var cell = targetControl.ViewInfo.RowsInfo[targetNode].Cells[0];
                var rect = cell.Bounds;
                EndPoint = targetControl.PointToScreen(new Point(rect.Left, rect.Top + rect.Height / 2));
            }
        }
        #endregion

        public FullMapping(int viewId)
        {
            InitializeComponent();
            this.viewId = viewId;
        }

        /// <summary>
        /// Group rows are built first from the distinct group names, then one row per item. Each
        /// name is looked up in its matching sequence map.
        /// </summary>
        private void FullMapping_Load(object sender, EventArgs e)
        {
            var v = Helpers.Utils.ServerGetCall<RenveFen.Data.DTO.DDTMappingDataDto>($"DDT/GetMappingData?viewId={viewId}", null);

            var sourceGroupTreeItems = v.SourceDTCItems
                .Select(x => x.CalculationGroupName)
                .Distinct()
                .Select(x => new MappingTreeItem(
                    x,
                    null,
                    v.SourceDTCCalculationGroupsSequence[x],
                    null
                )).ToList();

            sourceGroupTreeItems.AddRange(
                v.SourceDTCItems
                    .Select(x => new MappingTreeItem(
                        x.CalculationItemName,
                        x.CalculationGroupName,
                        v.SourceDTCCalculationItemsSequence[x.CalculationItemName],
                        x.Id
                    )).ToList()
            );

            var targetGroupTreeItems = v.TargetDDTItems
                .Select(x => x.CalculationGroupName)
                .Distinct()
                .Select(x => new MappingTreeItem(
                    x,
                    null,
                    v.TargetDDTCalculationGroupsSequence[x],
                    null
                )).ToList();

            targetGroupTreeItems.AddRange(
                v.TargetDDTItems
                    .Select(x => new MappingTreeItem(
                        x.CalculationItemName,
                        x.CalculationGroupName,
                        v.TargetDDTCalculationItemsSequence[x.CalculationItemName],
                        x.Id
                    )).ToList()
            );

            // Groups have a null parent text, so they become root nodes, and each item nests under
            // the group whose text equals its group name.
            tlSourceItems.KeyFieldName = "ItemText";
            tlSourceItems.ParentFieldName = "ParentItemText";
            tlSourceItems.DataSource = sourceGroupTreeItems;

            tlDestinationItems.KeyFieldName = "ItemText";
            tlDestinationItems.ParentFieldName = "ParentItemText";
            tlDestinationItems.DataSource = targetGroupTreeItems;
        }

        private void DrawLine()
        {
        }

        private void tlDestinationItems_DragDrop(object sender, DragEventArgs e)
        {
        }

        #region Event handling
        /// <summary>
        /// The drag is set to move only when it comes from the source tree, and it is marked
        /// handled in both cases.
        /// </summary>
        private void sourceDragDropEvents_DragOver(object sender, DragOverEventArgs e)
        {
            if (e.Source == tlSourceItems)
            {
                e.Action = DragDropActions.Move;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Start points are taken once at drag start and are not updated if the source tree scrolls
        /// during the drag.
        /// </summary>
        private void sourceDragDropEvents_BeginDragDrop(object sender, BeginDragDropEventArgs e)
        {
            currentDragOperationLineInfo = new LineDrawInfo(
                tlSourceItems.Selection.AsEnumerable(),
                tlSourceItems);
        }

        private void sourceDragDropEvents_DragDrop(object sender, DragDropEventArgs e)
        {
        }

        private void sourceDragDropEvents_DragEnter(object sender, DragEnterEventArgs e)
        {
        }
        private void sourceDragDropEvents_DragLeave(object sender, DragLeaveEventArgs e)
        {
        }

        /// <summary>
        /// The state is cleared before repainting so the repaint leaves only the default background
        /// and the lines vanish.
        /// </summary>
        private void sourceDragDropEvents_EndDragDrop(object sender, EndDragDropEventArgs e)
        {
            currentDragOperationLineInfo = null;
            esiCentre.Invalidate();
        }

        private void destinationDragDropEvents_BeginDragDrop(object sender, BeginDragDropEventArgs e)
        {
        }

        private void destinationDragDropEvents_DragDrop(object sender, DragDropEventArgs e)
        {
        }

        private void destinationDragDropEvents_DragEnter(object sender, DragEnterEventArgs e)
        {
        }

        private void destinationDragDropEvents_DragLeave(object sender, DragLeaveEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every pointer move over the destination. Pointing at no row or at the
        /// auto-filter row clears the end point, which hides the lines until a real row is reached.
        /// </summary>
        private void destinationDragDropEvents_DragOver(object sender, DragOverEventArgs e)
        {
            var destNode = GetDestNode(e.Location, tlDestinationItems);
            if (currentDragOperationLineInfo != null)
            {
                if (destNode != null)
                {
                    currentDragOperationLineInfo.UpdateEndPointFromNode(destNode, tlDestinationItems);
                }
                else
                {
                    currentDragOperationLineInfo.EndPoint = null;
                }
            }
            esiCentre.Invalidate();


            // A zero-size insert indicator hides the usual drop marker, because the line already
            // shows the target row.
            if (e.InsertType != InsertType.None)
            {
                e.InsertIndicatorSize = new Size(0, 0);
                e.Action = DragDropActions.Move;
                e.Handled = true;
            }
        }
        private void destinationDragDropEvents_EndDragDrop(object sender, EndDragDropEventArgs e)
        {
        }

        /// <summary>
        /// The drag location arrives in screen coordinates and is converted before hit testing. The
        /// result is null over empty space and also for the auto-filter row.
        /// </summary>
        private TreeListNode GetDestNode(Point hitPoint, DevExpress.XtraTreeList.TreeList targetTreeList)
        {
            var pt = targetTreeList.PointToClient(hitPoint);
            var node = targetTreeList.CalcHitInfo(pt).Node;
            if (node is TreeListAutoFilterNode)
                return null;
            return node;
        }
        #endregion        

        #region Drawing
        /// <summary>
        /// Default drawing runs first so the lines paint over the item. Both endpoints are
        /// converted from screen to layout-control client coordinates, and every start point
        /// connects to the single end point.
        /// </summary>
        private void esiCentre_CustomDraw(object sender, DevExpress.XtraLayout.ItemCustomDrawEventArgs e)
        {
            e.DefaultDraw();
            if (currentDragOperationLineInfo != null && currentDragOperationLineInfo.EndPoint.HasValue)
            {
                var endPoint = layoutControl1.PointToClient(currentDragOperationLineInfo.EndPoint.Value);
                foreach (var startPoint in currentDragOperationLineInfo.StartingPoints)
                {
                    var client = layoutControl1.PointToClient(startPoint);
                    e.Graphics.DrawLine(Pens.Red, client, endPoint);
                }
            }
        }
        #endregion
        /// <summary>
        /// The container also owns the behaviour manager and both drag-drop event components, so
        /// disposing it releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
