/*
 * Tracks one tree node as the drop target and paints it through the tree's per-node cell style
 * event. Setting SelectedTreeList moves four event subscriptions from the old tree to the new one.
 * DragOver hit-tests the mouse point to find the node under it, and DragLeave and DragDrop clear
 * it. SetHighlightedNode then repaints only the nodes whose highlight changed. The highlighted
 * node is the one piece of state that the drag handlers write and the style handler reads.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Highlights the node under the mouse while something is dragged over <see cref="SelectedTreeList"/>,
    /// so the user sees where a drop lands; the highlight is cleared when the drag leaves or drops.
    /// </summary>
    public class DnDHighlightHelper : Component
    {
        private TreeList _selectedTreeList;
        private TreeListNode _highlightedNode;

        public Color HighlightColor { get; set; } = SystemColors.Highlight;

        public TreeList SelectedTreeList
        {
            get { return _selectedTreeList; }
            set
            {
                // Assigning the same tree again returns early, so its handlers are never attached
                // twice.
                if (_selectedTreeList == value) return;
                if (_selectedTreeList != null)
                {
                    _selectedTreeList.DragOver -= TreeList_DragOver;
                    _selectedTreeList.DragLeave -= TreeList_DragEnd;
                    _selectedTreeList.DragDrop -= TreeList_DragEnd;
                    _selectedTreeList.NodeCellStyle -= TreeList_NodeCellStyle;
                    // Clearing before the switch lets the old tree repaint its highlighted node
                    // while _selectedTreeList still points to it.
                    SetHighlightedNode(null);
                }
                _selectedTreeList = value;
                if (_selectedTreeList != null)
                {
                    _selectedTreeList.DragOver += TreeList_DragOver;
                    _selectedTreeList.DragLeave += TreeList_DragEnd;
                    _selectedTreeList.DragDrop += TreeList_DragEnd;
                    _selectedTreeList.NodeCellStyle += TreeList_NodeCellStyle;
                }
            }
        }

        private void TreeList_DragOver(object sender, DragEventArgs e)
        {
            // DragEventArgs gives screen coordinates, so they are converted to the tree's client
            // space before hit-testing. A point over no node gives a null node, which clears the
            // highlight.
            var hitInfo = _selectedTreeList.CalcHitInfo(_selectedTreeList.PointToClient(new Point(e.X, e.Y)));
            SetHighlightedNode(hitInfo.Node);
        }

        private void TreeList_DragEnd(object sender, System.EventArgs e)
        {
            SetHighlightedNode(null);
        }

        private void TreeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            if (e.Node != null && e.Node == _highlightedNode)
                e.Appearance.BackColor = HighlightColor;
        }

        private void SetHighlightedNode(TreeListNode node)
        {
            // Returning on an unchanged node skips the refresh on the many DragOver events fired
            // while the mouse stays over one node.
            if (_highlightedNode == node) return;
            var previous = _highlightedNode;
            _highlightedNode = node;
            if (previous != null) _selectedTreeList?.RefreshNode(previous);
            if (node != null) _selectedTreeList?.RefreshNode(node);
        }

        protected override void Dispose(bool disposing)
        {
            // Setting the tree to null detaches every handler and clears the highlight.
            if (disposing) SelectedTreeList = null;
            base.Dispose(disposing);
        }
    }
}
