/*
 * Shows a dialog that lists the groups fetched from the server as a checklist. Names already in
 * the comma-separated Groups string start out checked. Done writes the checked names back into
 * Groups as a comma-joined string and closes. Cancel closes and leaves Groups as it was. Every
 * member is wrapped in the same TraceStart/TraceStop/TraceFailure pattern, and Groups must hold a
 * non-null string before the form loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using System.Xml.XPath;
using RenveFen.Framework;
using System.IO;
using RenveFen.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Helpers.PropertyForms
{
    public class GroupEditorForm : AutoCloseBaseForm
    {
        /// <summary>
        /// One static logger shared by all instances; every trace helper below goes through it.
        /// </summary>
        private static LoggerAdapter log = GetLogger(typeof(GroupEditorForm));
        /// <summary>
        /// Backing field for Groups, holding names separated by commas with no spaces; it stays
        /// null until something assigns it.
        /// </summary>
        private string groups;

        public GroupEditorForm()
        {
            var start = TraceStart(".ctor()", null, null);
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                TraceFailure(".ctor()", start, ex);
                throw;
            }
            TraceStop(".ctor()", start, null, null);
        }

        /// <summary>
        /// Every trace call carries this single traceLevel tag, which is passed to ShouldTrace,
        /// TraceEnter and TraceLeave.
        /// </summary>
        private static Tuple<string, string>[] TraceTags()
        {
            return new[] { Tuple.Create("traceLevel", "4") };
        }

        /// <summary>
        /// Returns 0 and logs nothing when ShouldTrace declines; otherwise it logs entry and
        /// returns a Stopwatch timestamp, which the caller later hands to TraceStop.
        /// </summary>
        private static long TraceStart(string method, string[] names, object[] values)
        {
            var tags = TraceTags();
            if (!log.ShouldTrace(method, tags, names, values))
            {
                return 0;
            }
            log.TraceEnter(method, tags, names, values);
            return System.Diagnostics.Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Asks ShouldTrace again with the leave-time names and values, then logs the start
        /// timestamp (0 if TraceStart skipped tracing) together with the current timestamp.
        /// </summary>
        private static void TraceStop(string method, long start, string[] names, object[] values)
        {
            var tags = TraceTags();
            if (log.ShouldTrace(method, tags, names, values))
            {
                log.TraceLeave(method, tags, start, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
            }
        }

        /// <summary>
        /// Logs the exception as a value named "$exception" through the leave path; every caller
        /// rethrows right after this call.
        /// </summary>
        private static void TraceFailure(string method, long start, Exception ex)
        {
            TraceStop(method, start, new System.String[] { "$exception" }, new System.Object[] { ex });
        }

        private void btnCancel_Click(Object sender, EventArgs e)
        {
            const string method = "btnCancel_Click(Object, EventArgs)";
            var start = TraceStart(method, new System.String[] { "sender", "e" }, new System.Object[] { sender, e });
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                TraceFailure(method, start, ex);
                throw;
            }
            TraceStop(method, start, null, null);
        }

        private void btnDone_Click(Object sender, EventArgs e)
        {
            const string method = "btnDone_Click(Object, EventArgs)";
            var start = TraceStart(method, new System.String[] { "sender", "e" }, new System.Object[] { sender, e });
            try
            {
                // With nothing checked, Groups becomes an empty string instead of null, so a later
                // Load can still call Split on it.
                if (lstGroups.CheckedItems.Count == 0)
                {
                    Groups = string.Empty;
                    Close();
                }
                else
                {
                    // Joins the checked items in list order; for example, checked "A" and "C" give
                    // "A,C". Aggregate without a seed needs at least one element, which the Count
                    // check above guarantees.
                    var selected = lstGroups.CheckedItems.Cast<string>().Aggregate((group, next) => group + "," + next);
                    Groups = selected;

                    Close();
                }
            }
            catch (Exception ex)
            {
                TraceFailure(method, start, ex);
                throw;
            }
            TraceStop(method, start, null, null);
        }

        private void GroupEditorForm_Load(Object sender, EventArgs e)
        {
            const string method = "GroupEditorForm_Load(Object, EventArgs)";
            var start = TraceStart(method, new System.String[] { "sender", "e" }, new System.Object[] { sender, e });
            try
            {
                var lockInfo = Utils.CreateLockInfo();

                // Sends the lock info to the server, receives the group list as XML text, and
                // parses the entries under "gl" into Group objects.
                var document = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Group/GetGroupListXML", new Dictionary<string, object> { { "LockInfo", lockInfo } })));
                var groupList = XmlHelpers.ParseAndCreateListFromXML<Group>(document.CreateNavigator(), "gl");

                // BeginUpdate suppresses repainting while the list is cleared and refilled, and
                // EndUpdate below repaints once.
                lstGroups.BeginUpdate();
                lstGroups.Items.Clear();

                // For example, "A,B" gives ["A","B"]. The comparison below is exact and
                // case-sensitive with no trimming, so an entry " B" would not match "B".
                var selectedGroups = this.Groups.Split(',');

                foreach (var group in groupList)
                {
                    bool found = false;
                    foreach (string grp in selectedGroups)
                    {
                        // Each server group is added exactly once and is checked if any selected
                        // name equals it. Selected names that are missing from the server list are
                        // not shown, so Done drops them from Groups.
                        if (group.Name == grp) { lstGroups.Items.Add(group.Name, true); found = true; break; }
                    }

                    if (!found)
                    {
                        lstGroups.Items.Add(group.Name);
                    }
                }

                lstGroups.EndUpdate();
            }
            catch (Exception ex)
            {
                TraceFailure(method, start, ex);
                throw;
            }
            TraceStop(method, start, null, null);
        }

        public string Groups
        {
            get
            {
                const string method = "get_Groups()";
                var start = TraceStart(method, null, null);
                System.String result;
                try
                {
                    result = groups;
                }
                catch (Exception ex)
                {
                    TraceFailure(method, start, ex);
                    throw;
                }
                // Logs the returned value under a null name.
                TraceStop(method, start, new System.String[] { null }, new System.Object[] { result });
                return result;
            }
            set
            {
                const string method = "set_Groups(String)";
                var start = TraceStart(method, new System.String[] { "value" }, new System.Object[] { value });
                try
                {
                    groups = value;
                }
                catch (Exception ex)
                {
                    TraceFailure(method, start, ex);
                    throw;
                }
                TraceStop(method, start, null, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            const string method = "Dispose(Boolean)";
            var start = TraceStart(method, new System.String[] { "disposing" }, new System.Object[] { disposing });
            try
            {
                // Releases the designer's component container when disposing from code, then lets
                // the base form dispose its own resources.
                if (disposing && (components != null)) { components.Dispose(); }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                TraceFailure(method, start, ex);
                throw;
            }
            TraceStop(method, start, null, null);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds and lays out the label, checklist and both buttons, and wires the Click handlers
        /// and the Load handler used above.
        /// </summary>
        private void InitializeComponent()
        {
            const string method = "InitializeComponent()";
            var start = TraceStart(method, null, null);
            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupEditorForm));
                this.btnCancel = new System.Windows.Forms.Button();
                this.btnDone = new System.Windows.Forms.Button();
                this.lstGroups = new System.Windows.Forms.CheckedListBox();
                this.label1 = new System.Windows.Forms.Label();
                this.SuspendLayout();
                // 
                // btnCancel
                // 
                this.btnCancel.Location = new System.Drawing.Point(228, 41);
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(93, 23);
                this.btnCancel.TabIndex = 3;
                this.btnCancel.Text = "Cancel";
                this.btnCancel.UseVisualStyleBackColor = true;
                this.btnCancel.Click += btnCancel_Click;
                // 
                // btnDone
                // 
                this.btnDone.Location = new System.Drawing.Point(228, 12);
                this.btnDone.Name = "btnDone";
                this.btnDone.Size = new System.Drawing.Size(93, 23);
                this.btnDone.TabIndex = 2;
                this.btnDone.Text = "Done";
                this.btnDone.UseVisualStyleBackColor = true;
                this.btnDone.Click += btnDone_Click;
                // 
                // lstGroups
                // 
                this.lstGroups.CheckOnClick = true;
                this.lstGroups.FormattingEnabled = true;
                this.lstGroups.Location = new System.Drawing.Point(12, 25);
                this.lstGroups.Name = "lstGroups";
                this.lstGroups.Size = new System.Drawing.Size(210, 199);
                this.lstGroups.TabIndex = 1;
                // 
                // label1
                // 
                this.label1.AutoSize = true;
                this.label1.Location = new System.Drawing.Point(12, 9);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(44, 13);
                this.label1.TabIndex = 0;
                this.label1.Text = "Groups:";
                // 
                // GroupEditorForm
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(333, 236);
                this.Controls.Add(this.label1);
                this.Controls.Add(this.lstGroups);
                this.Controls.Add(this.btnDone);
                this.Controls.Add(this.btnCancel);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "GroupEditorForm";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Group Editor";
                this.Load += GroupEditorForm_Load;
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception ex)
            {
                TraceFailure(method, start, ex);
                throw;
            }
            TraceStop(method, start, null, null);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckedListBox lstGroups;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnDone;
    }
}
