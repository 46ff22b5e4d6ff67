/*
 * Lets the user choose, for each group, which view that group's reports use in one area. On load
 * and whenever the group list selection changes, the form looks up that group in its local copy of
 * the mappings. It then either selects the mapped view in the combo box or clears the combo box
 * and shows the unmapped warning. When the user picks a view, the choice is posted to the server
 * under the area's route and the local mapping list is updated to match. A stack acts as a busy
 * marker so that selections the form sets itself are never posted.
 */
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Traceable;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.WaitOperations;
using static RenveFen.Utilities.WaitOperations.WaitOperationManager;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Client.Forms.Dialogs.Calculations {
    [Traceable(ExcludeByDefault = true)]
    public partial class MultiViewGroupManager : AutoCloseBaseForm {

        private readonly List<ViewGroupMapping> _mappings;
        private readonly string _area;

        private readonly BindingList<MultiViewItem> _views;
        private readonly BindingList<RenveFen.Data.Group> _groups;

        /// <summary>
        /// Non-empty only while the form sets cbeViews.SelectedItem itself;
        /// cbeViews_SelectedIndexChanged posts nothing while any marker is on it, and the pushes
        /// and pops nest.
        /// </summary>
        private readonly Stack<object> _loadingQueue = new Stack<object>();

        public MultiViewGroupManager(IEnumerable<RenveFen.Data.Group> groups, IEnumerable<MultiViewItem> views, 
                                     IEnumerable<ViewGroupMapping> mappings, string area) {
            // The List constructor copies the elements, so the Add and Remove calls below change
            // only this form's list, not the caller's sequence.
            _mappings = new List<ViewGroupMapping>(mappings);
            _area = area;

            _views = new BindingList<MultiViewItem>(new List<MultiViewItem>(views));
            _groups = new BindingList<RenveFen.Data.Group>(new List<RenveFen.Data.Group>(groups));

            InitializeComponent();

            this.Text = "Manage " + area + " Group/View Mappings";

        }
        
        private void MultiViewControlManager_Load(object sender, EventArgs e) {

            // Without this marker, setting the combo selection below would raise
            // SelectedIndexChanged and post the existing mapping back to the server.
            _loadingQueue.Push("loading");

            lbcGroups.DataSource = _groups;
            cbeViews.Properties.Items.AddRange(_views);

            var selectedGroup = lbcGroups.SelectedValue as RenveFen.Data.Group;
            // Each group is expected to have at most one mapping: SingleOrDefault returns null for
            // none and throws for two or more.
            var viewGroupMapping = _mappings.SingleOrDefault(x => x.GroupId == selectedGroup.ID);

            if (viewGroupMapping == null) {
                cliGroupWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                cbeViews.SelectedItem = null;
            }
            else {
                cliGroupWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                // Single throws unless exactly one view in _views has the mapped ViewId.
                cbeViews.SelectedItem = _views.Single(x => x.ViewId == viewGroupMapping.ViewId);
            }

            // Clears the marker so later combo changes count as user choices.
            _loadingQueue.Pop();

        }

        private void sbClose_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void lbcGroups_CustomItemDisplayText(object sender, CustomItemDisplayTextEventArgs e) {
            // The list holds Group objects and shows each one by its Name.
            e.DisplayText = (e.Value as RenveFen.Data.Group).Name;
        }

        /// <summary>
        /// Repeats the load lookup for the newly selected group, under the same busy marker.
        /// </summary>
        private void lbcGroups_SelectedValueChanged(object sender, EventArgs e) {

            _loadingQueue.Push("loading");

            var selectedGroup = lbcGroups.SelectedValue as RenveFen.Data.Group;
            var viewGroupMapping = _mappings.SingleOrDefault(x => x.GroupId == selectedGroup.ID);

            if (viewGroupMapping == null) {
                cliGroupWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                cbeViews.SelectedItem = null;
            }
            else {
                cliGroupWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                cbeViews.SelectedItem = _views.Single(x => x.ViewId == viewGroupMapping.ViewId);
            }

            _loadingQueue.Pop();

        }

        private void cbeViews_SelectedIndexChanged(object sender, EventArgs e) {

            // Runs only for selections the user makes.
            if (!_loadingQueue.Any()) {

                WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Updating group mapping...", string.Empty), (controller) => {

                    var selectedGroup = lbcGroups.SelectedValue as RenveFen.Data.Group;
                    var selectedView = (cbeViews.SelectedItem as MultiViewItem);

                    // The route is built from the area, so "Sales" would post to
                    // "Sales/SetGroupViewMapping".
                    Utils.ServerPostCall<string>(_area + "/SetGroupViewMapping", new Dictionary<string, object>() {
                        { "GroupId", selectedGroup.ID },
                        { "ViewId", selectedView.ViewId },
                        { "LockInfo", LockInfo }
                    });

                    // Removing any old entry before adding keeps one mapping per group, which the
                    // SingleOrDefault lookups rely on.
                    var existingMapping = _mappings.SingleOrDefault(x => x.GroupId == selectedGroup.ID);
                    if (existingMapping != null) {
                        _mappings.Remove(existingMapping);
                    }

                    _mappings.Add(new ViewGroupMapping() { GroupId = selectedGroup.ID, ViewId = selectedView.ViewId });

                    // The group now has a mapping, so its unmapped warning no longer applies.
                    cliGroupWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

                });

            }

        }

    }

}
