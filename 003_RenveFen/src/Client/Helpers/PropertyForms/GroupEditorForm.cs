/*
 * Lets the user pick groups from a list fetched from the server and hands the choice back as one
 * comma-separated string. A caller sets Groups before the form opens. On Load the form posts a
 * request carrying lock info, parses the XML reply into Group objects and fills a checked list,
 * ticking each group whose name appears in Groups. Done writes the ticked names back into Groups
 * and closes, while Cancel closes and leaves Groups as it was. Every method shares one static
 * logger and the same wrapper: it traces entry, traces the exception and rethrows on failure, and
 * traces the exit on success.
 */
using System.Linq;

namespace RenveFen.Client.Helpers.PropertyForms
{
    public class GroupEditorForm : RenveFen.Client.Forms.Base.AutoCloseBaseForm
    {
        /// <summary>
        /// Shared by all instances. Every method asks ShouldTrace before each TraceEnter or
        /// TraceLeave, so when tracing is off those calls and the timestamp read are skipped; the
        /// argument arrays are still built.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.PropertyForms.GroupEditorForm));
        /// <summary>
        /// Backing store for Groups. It is null until a caller assigns it.
        /// </summary>
        string groups;
        /// <summary>
        /// Comma-separated group names with no added spaces. Load reads it to pre-tick items and
        /// Done writes it. Both accessors trace at level "3", while every other method here uses
        /// "2".
        /// </summary>
        public string Groups
        {
            get {
                global::System.Tuple<string, string>[] traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "3") };
                long timestamp = default(long);
                // The timestamp is read only when the entry trace fires. Otherwise it stays 0 and
                // is passed to TraceLeave as is.
                if (logger.ShouldTrace("get_Groups()", traceInfo, (string[])null, (object[])null)) {
                    logger.TraceEnter("get_Groups()", traceInfo, (string[])null, (object[])null);
                    timestamp = global::System.Diagnostics.Stopwatch.GetTimestamp();
                }
                string result;
                try {
                    result = groups;
                }
                catch (global::System.Exception ex) {
                    // Failure path: the exception goes to the logger under the name "$exception"
                    // along with the entry timestamp. It is then rethrown with throw;, which keeps
                    // its original stack trace.
                    global::System.Exception exception = ex;
                    string[] exceptionNames = new string[1] { "$exception" };
                    object[] exceptionValues = new object[1] { exception };
                    traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "3") };
                    if (logger.ShouldTrace("get_Groups()", traceInfo, exceptionNames, exceptionValues)) {
                        logger.TraceLeave("get_Groups()", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }

                // The return value is traced with a null name, while arguments elsewhere carry
                // their parameter names.
                string[] resultNames = new string[1] { null };
                object[] resultValues = new object[1] { result };
                traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "3") };
                if (logger.ShouldTrace("get_Groups()", traceInfo, resultNames, resultValues)) {
                    logger.TraceLeave("get_Groups()", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            set {
                string[] argNames = new string[1] { "value" };
                // The incoming value is traced under the name "value" so the logged entry shows
                // what was assigned.
                object[] argValues = new object[1] { value };
                global::System.Tuple<string, string>[] traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "3") };
                long timestamp = default(long);
                if (logger.ShouldTrace("set_Groups(String)", traceInfo, argNames, argValues)) {
                    logger.TraceEnter("set_Groups(String)", traceInfo, argNames, argValues);
                    timestamp = global::System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try {
                    groups = value;
                }
                catch (global::System.Exception ex) {
                    global::System.Exception exception2 = ex;
                    argNames = new string[1] { "$exception" };
                    argValues = new object[1] { exception2 };
                    traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "3") };
                    if (logger.ShouldTrace("set_Groups(String)", traceInfo, argNames, argValues)) {
                        logger.TraceLeave("set_Groups(String)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), argNames, argValues);
                    }
                    throw;
                }

                // The success exit passes null arrays because a setter has no result to report.
                traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "3") };
                if (logger.ShouldTrace("set_Groups(String)", traceInfo, (string[])null, (object[])null)) {
                    logger.TraceLeave("set_Groups(String)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
                }
            }
        }
        /// <summary>
        /// Only builds the controls and hooks the Load, Done and Cancel handlers. Nothing is
        /// fetched from the server until the form loads.
        /// </summary>
        public GroupEditorForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Closes the form without touching Groups, so the caller still sees the value it set
        /// before opening the form.
        /// </summary>
        private void btnCancel_Click(object sender, global::System.EventArgs e)
        {
            string[] argNames = new string[2] { "sender", "e" };
            object[] argValues = new object[2] { sender, e };
            global::System.Tuple<string, string>[] traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            long timestamp = default(long);
            if (logger.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceInfo, argNames, argValues)) {
                logger.TraceEnter("btnCancel_Click(Object, EventArgs)", traceInfo, argNames, argValues);
                timestamp = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // This is the only work in the handler. The trace wrapper around it follows the
                // same pattern as every other method.
                Close();
            }
            catch (global::System.Exception ex) {
                global::System.Exception exception = ex;
                string[] name = new string[1] { "$exception" };
                object[] args = new object[1] { exception };
                traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
                if (logger.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceInfo, name, args)) {
                    logger.TraceLeave("btnCancel_Click(Object, EventArgs)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), name, args);
                }
                throw;
            }

            traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            if (logger.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceInfo, (string[])null, (object[])null)) {
                logger.TraceLeave("btnCancel_Click(Object, EventArgs)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Turns the ticked items into the Groups string and closes the form. Groups is assigned
        /// before Close, so the caller can read it once the dialog is gone.
        /// </summary>
        private void btnDone_Click(object sender, global::System.EventArgs e)
        {
            long timestamp = default(long);
            string text = null;
            string[] argNames = new string[2] { "sender", "e" };
            object[] argValues = new object[2] { sender, e };
            global::System.Tuple<string, string>[] traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            if (logger.ShouldTrace("btnDone_Click(Object, EventArgs)", traceInfo, argNames, argValues)) {
                logger.TraceEnter("btnDone_Click(Object, EventArgs)", traceInfo, argNames, argValues);
                timestamp = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // Aggregate without a seed throws InvalidOperationException on an empty sequence.
                // So the no-selection case is handled here and gives an empty string rather than
                // null.
                if (lstGroups.CheckedItems.Count == 0) {
                    Groups = global::System.String.Empty;
                    Close();
                }
                else {
                    // Joins the ticked names in list order with no spaces. For example, ticked A
                    // and C give "A,C". The Cast to string holds because Load adds only name
                    // strings to the list.
                    text = lstGroups.CheckedItems.Cast<string>().Aggregate((string group, string next) => {
                        return group + "," + next;
                    });
                    Groups = text;
                    Close();
                }
            }
            catch (global::System.Exception ex) {
                global::System.Exception exception = ex;
                string[] name = new string[1] { "$exception" };
                object[] args = new object[1] { exception };
                traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
                if (logger.ShouldTrace("btnDone_Click(Object, EventArgs)", traceInfo, name, args)) {
                    logger.TraceLeave("btnDone_Click(Object, EventArgs)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), name, args);
                }
                throw;
            }

            traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            if (logger.ShouldTrace("btnDone_Click(Object, EventArgs)", traceInfo, (string[])null, (object[])null)) {
                logger.TraceLeave("btnDone_Click(Object, EventArgs)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Fills the list from the server on each load and pre-ticks the names already held in
        /// Groups. Any failure, whether in the server call, the XML parse or the Split, is traced
        /// and rethrown to the caller.
        /// </summary>
        private void GroupEditorForm_Load(object sender, global::System.EventArgs e)
        {
            string[] argNames = new string[2] { "sender", "e" };
            object[] argValues = new object[2] { sender, e };
            global::System.Tuple<string, string>[] traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            long timestamp = default(long);
            if (logger.ShouldTrace("GroupEditorForm_Load(Object, EventArgs)", traceInfo, argNames, argValues)) {
                logger.TraceEnter("GroupEditorForm_Load(Object, EventArgs)", traceInfo, argNames, argValues);
                timestamp = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // The lock info travels with the request under the key "LockInfo". The reply is
                // read as a string of XML and parsed in memory through a StringReader.
                global::RenveFen.Data.LockInfo lockInfo = Utils.CreateLockInfo();
                global::System.Xml.XPath.XPathDocument xmlDoc = new global::System.Xml.XPath.XPathDocument(new global::System.IO.StringReader(Utils.ServerPostCall<string>("Group/GetGroupListXML", new global::System.Collections.Generic.Dictionary<string, object>
                {
                    { "LockInfo", lockInfo }
                })));
                // Parses the reply into a list of Group objects. The "gl" argument is passed to
                // the helper as is, and only each item's Name is used below.
                global::System.Collections.Generic.List<global::RenveFen.Data.Group> list = global::RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<global::RenveFen.Data.Group>(xmlDoc.CreateNavigator(), "gl");
                // BeginUpdate and EndUpdate stop the list from redrawing for each added item.
                // Clear drops the items left by any earlier load.
                lstGroups.BeginUpdate();
                lstGroups.Items.Clear();
                // Groups must be non-null here, because Split on null throws. Example: Groups
                // "A,B" with server groups A and C ticks A and leaves C unticked. B is not in the
                // server list, so it is not shown and disappears on the next Done. An empty Groups
                // splits into one empty name, which leaves every item unticked unless a group's
                // name is empty.
                string[] selectedGroups = Groups.Split(',');
                foreach (global::RenveFen.Data.Group item in list) {
                    bool found = false;
                    string[] names = selectedGroups;
                    // The comparison is exact, ordinal and case-sensitive with no trimming. So "A,
                    // B" would not tick group B, because of the leading space. The break stops
                    // after the first match, so a name repeated in Groups still adds the item only
                    // once.
                    foreach (string value in names) {
                        if (item.Name == value) {
                            lstGroups.Items.Add(item.Name, true);
                            found = true;
                            break;
                        }
                    }

                    // Each server group is added exactly once, ticked or not. Duplicate names in
                    // the server list therefore show up as duplicate entries.
                    if (!found) {
                        lstGroups.Items.Add(item.Name, false);
                    }
                }

                lstGroups.EndUpdate();
            }
            catch (global::System.Exception ex) {
                global::System.Exception exception = ex;
                string[] name = new string[1] { "$exception" };
                object[] args = new object[1] { exception };
                traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
                if (logger.ShouldTrace("GroupEditorForm_Load(Object, EventArgs)", traceInfo, name, args)) {
                    logger.TraceLeave("GroupEditorForm_Load(Object, EventArgs)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), name, args);
                }
                throw;
            }

            traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            if (logger.ShouldTrace("GroupEditorForm_Load(Object, EventArgs)", traceInfo, (string[])null, (object[])null)) {
                logger.TraceLeave("GroupEditorForm_Load(Object, EventArgs)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Standard dispose override, wrapped in the same trace pattern as the other methods.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            string[] argNames = new string[1] { "disposing" };
            object[] argValues = new object[1] { disposing };
            global::System.Tuple<string, string>[] traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            long timestamp = default(long);
            if (logger.ShouldTrace("Dispose(Boolean)", traceInfo, argNames, argValues)) {
                logger.TraceEnter("Dispose(Boolean)", traceInfo, argNames, argValues);
                timestamp = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                // The components container is disposed only on an explicit dispose and only when
                // it exists. base.Dispose runs in every case, including when called from a
                // finalizer.
                if (disposing && components != null) {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
            catch (global::System.Exception ex) {
                global::System.Exception exception = ex;
                string[] name = new string[1] { "$exception" };
                object[] args = new object[1] { exception };
                traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
                if (logger.ShouldTrace("Dispose(Boolean)", traceInfo, name, args)) {
                    logger.TraceLeave("Dispose(Boolean)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), name, args);
                }
                throw;
            }

            traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            if (logger.ShouldTrace("Dispose(Boolean)", traceInfo, (string[])null, (object[])null)) {
                logger.TraceLeave("Dispose(Boolean)", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }
        /// <summary>
        /// Builds the layout: a label and a checked list on the left, with Done above Cancel on the
        /// right in a fixed dialog centred on its parent. CheckOnClick lets one click toggle an
        /// item. Load is hooked here, so the server fetch runs when the form is first shown.
        /// </summary>
        private void InitializeComponent()
        {
            global::System.Tuple<string, string>[] traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            long timestamp = default(long);
            if (logger.ShouldTrace("InitializeComponent()", traceInfo, (string[])null, (object[])null)) {
                logger.TraceEnter("InitializeComponent()", traceInfo, (string[])null, (object[])null);
                timestamp = global::System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                new global::System.ComponentModel.ComponentResourceManager(typeof(RenveFen.Client.Helpers.PropertyForms.GroupEditorForm));
                btnCancel = new global::System.Windows.Forms.Button();
                btnDone = new global::System.Windows.Forms.Button();
                lstGroups = new global::System.Windows.Forms.CheckedListBox();
                label1 = new global::System.Windows.Forms.Label();
                SuspendLayout();
                btnCancel.Location = new global::System.Drawing.Point(228, 41);
                btnCancel.Name = "btnCancel";
                btnCancel.Size = new global::System.Drawing.Size(93, 23);
                btnCancel.TabIndex = 3;
                btnCancel.Text = "Cancel";
                btnCancel.UseVisualStyleBackColor = true;
                btnCancel.Click += new global::System.EventHandler(btnCancel_Click);
                btnDone.Location = new global::System.Drawing.Point(228, 12);
                btnDone.Name = "btnDone";
                btnDone.Size = new global::System.Drawing.Size(93, 23);
                btnDone.TabIndex = 2;
                btnDone.Text = "Done";
                btnDone.UseVisualStyleBackColor = true;
                btnDone.Click += new global::System.EventHandler(btnDone_Click);
                lstGroups.CheckOnClick = true;
                lstGroups.FormattingEnabled = true;
                lstGroups.Location = new global::System.Drawing.Point(12, 25);
                lstGroups.Name = "lstGroups";
                lstGroups.Size = new global::System.Drawing.Size(210, 199);
                lstGroups.TabIndex = 1;
                label1.AutoSize = true;
                label1.Location = new global::System.Drawing.Point(12, 9);
                label1.Name = "label1";
                label1.Size = new global::System.Drawing.Size(44, 13);
                label1.TabIndex = 0;
                label1.Text = "Groups:";
                base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
                base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
                base.ClientSize = new global::System.Drawing.Size(333, 236);
                base.Controls.Add(label1);
                base.Controls.Add(lstGroups);
                base.Controls.Add(btnDone);
                base.Controls.Add(btnCancel);
                base.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
                base.MaximizeBox = false;
                base.MinimizeBox = false;
                base.Name = "GroupEditorForm";
                base.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
                Text = "Group Editor";
                Load += new global::System.EventHandler(GroupEditorForm_Load);
                ResumeLayout(false);
                PerformLayout();
            }
            catch (global::System.Exception ex) {
                global::System.Exception exception = ex;
                string[] name = new string[1] { "$exception" };
                object[] args = new object[1] { exception };
                traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
                if (logger.ShouldTrace("InitializeComponent()", traceInfo, name, args)) {
                    logger.TraceLeave("InitializeComponent()", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), name, args);
                }
                throw;
            }

            traceInfo = new global::System.Tuple<string, string>[1] { global::System.Tuple.Create<string, string>("traceLevel", "2") };
            if (logger.ShouldTrace("InitializeComponent()", traceInfo, (string[])null, (object[])null)) {
                logger.TraceLeave("InitializeComponent()", traceInfo, timestamp, global::System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }
        private global::System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds plain name strings only. Its checked items are the dialog's result.
        /// </summary>
        private global::System.Windows.Forms.CheckedListBox lstGroups;
        private global::System.Windows.Forms.Label label1;
        private global::System.Windows.Forms.Button btnCancel;
        private global::System.Windows.Forms.Button btnDone;
    }
}
