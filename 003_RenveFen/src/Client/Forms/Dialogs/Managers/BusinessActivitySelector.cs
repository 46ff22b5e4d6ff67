/*
 * Shows a checklist of business activities fetched from the server and hands back the ones the
 * user checked. LoadData asks the server for an XML list, parses it into BusinessActivities and
 * then calls the base LoadData. PopulateList fills the list view from that list and pre-checks
 * rows whose ID matches an entry in SelectedBusinessActivities. DoSelect rebuilds
 * SelectedBusinessActivities from the checked rows. A caller can set SelectedBusinessActivities
 * before showing the dialog to preselect rows, and read it afterwards. Every member follows the
 * same trace-enter and trace-leave pattern, logging any exception before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;

using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Managers
{
    /// <summary>
    /// lvItems, btnSelect and the overridden hooks are not declared in this class, so they come
    /// from SelectorBaseForm.
    /// </summary>
    public class BusinessActivitySelector : SelectorBaseForm
    {
        /// <summary>
        /// Null until a caller assigns it or PopulateList replaces null with an empty list.
        /// </summary>
        List<BusinessActivity> _selectedBusinessActivities;

        /// <summary>
        /// Serves as input, for preselection compared by ID, and as output, holding the checked
        /// activities after DoSelect.
        /// </summary>
        public List<BusinessActivity> SelectedBusinessActivities
        {
            get
            {
                // The property traces at level 3, while the methods below use level 2.
                const string traceName = "get_SelectedBusinessActivities()";
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                // Stays 0 when ShouldTrace turns down the entry trace, but it is still passed to
                // TraceLeave on exit.
                long startTimestamp = 0;
                if (log.ShouldTrace(traceName, traceConfig, null, null))
                {
                    log.TraceEnter(traceName, traceConfig, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }

                List<BusinessActivity> retVal;
                try
                {
                    retVal = _selectedBusinessActivities;
                }
                catch (Exception ex)
                {
                    // Logs the exception under the name $exception, then uses throw; so the
                    // original stack trace is kept.
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                    {
                        log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                    }
                    throw;
                }

                // TraceLeave receives the result as a single null name paired with the returned
                // value.
                var retNames = new string[] { null };
                var retValues = new object[] { retVal };
                if (log.ShouldTrace(traceName, traceConfig, retNames, retValues))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), retNames, retValues);
                }
                return retVal;
            }
            set
            {
                const string traceName = "set_SelectedBusinessActivities(List`1)";
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                var argNames = new[] { "value" };
                var argValues = new object[] { value };
                long startTimestamp = 0;
                if (log.ShouldTrace(traceName, traceConfig, argNames, argValues))
                {
                    log.TraceEnter(traceName, traceConfig, argNames, argValues);
                    startTimestamp = Stopwatch.GetTimestamp();
                }

                try
                {
                    _selectedBusinessActivities = value;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                    {
                        log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                    }
                    throw;
                }

                if (log.ShouldTrace(traceName, traceConfig, null, null))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Holds the full list parsed in LoadData. PopulateList loops over it, so if it is still
        /// null the foreach throws.
        /// </summary>
        List<BusinessActivity> BusinessActivities;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// A single static logger serves every instance and every trace call in this class.
        /// </summary>
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(BusinessActivitySelector));

        public BusinessActivitySelector()
        {
            // InitializeComponent sets properties on lvItems and btnSelect, so both must already
            // exist when it runs.
            InitializeComponent();
        }

        protected override void LoadData()
        {
            const string traceName = "LoadData()";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTimestamp = 0;
            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceEnter(traceName, traceConfig, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // Posts to Manager/GetBusinessActivityListXML with no payload and loads the
                // returned string into an XPathDocument. A failed call or malformed XML throws
                // here and is logged and rethrown below.
                var des = new XPathDocument(new System.IO.StringReader(Utils.ServerPostCall<string>("Manager/GetBusinessActivityListXML", null)));
                var nav = des.CreateNavigator();

                // Replaces any list loaded earlier with the activities parsed under the name bal.
                BusinessActivities = XmlHelpers.ParseAndCreateListFromXML<BusinessActivity>(nav, "bal");

                // Runs after BusinessActivities is assigned, so anything the base LoadData
                // triggers sees the new list.
                base.LoadData();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        protected override void PopulateList()
        {
            const string traceName = "PopulateList()";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTimestamp = 0;
            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceEnter(traceName, traceConfig, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // Ensures the ID lookup below never runs against null; the assignment goes through
                // the traced setter.
                if (SelectedBusinessActivities == null)
                {
                    SelectedBusinessActivities = new List<BusinessActivity>();
                }

                // BeginUpdate and EndUpdate batch the additions into one redraw. Clear removes
                // rows from an earlier population, so reloading does not duplicate them.
                lvItems.BeginUpdate();
                lvItems.Items.Clear();

                foreach (var ba in BusinessActivities)
                {
                    // Rows keep the order of BusinessActivities, and Tag carries the activity for
                    // DoSelect to read back. Checked matches on ID, not on reference: if
                    // SelectedBusinessActivities holds ID 5 and the list has IDs 3 and 5, only the
                    // ID 5 row starts checked.
                    var lvi = new ListViewItem(ba.ActivityName)
                    {
                        Tag = ba,
                        Checked = SelectedBusinessActivities.Any(x => x.ID == ba.ID)
                    };
                    lvItems.Items.Add(lvi);
                }

                lvItems.EndUpdate();

                base.PopulateList();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        protected override bool EnableSelectButton()
        {
            const string traceName = "EnableSelectButton()";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTimestamp = 0;
            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceEnter(traceName, traceConfig, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            bool retVal;
            try
            {
                // True once at least one row is checked; with zero checked rows it returns false.
                retVal = lvItems.CheckedItems.Count > 0;
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            var retNames = new string[] { null };
            var retValues = new object[] { retVal };
            if (log.ShouldTrace(traceName, traceConfig, retNames, retValues))
            {
                log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), retNames, retValues);
            }
            return retVal;
        }

        protected override void DoSelect()
        {
            const string traceName = "DoSelect()";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTimestamp = 0;
            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceEnter(traceName, traceConfig, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // Builds a new list rather than clearing the old one, so a list the caller passed
                // in stays unchanged.
                SelectedBusinessActivities = new List<BusinessActivity>();

                // Walks the rows in display order and keeps the Tag of each checked row.
                // PopulateList set every Tag to a BusinessActivity, so the cast holds.
                foreach (ListViewItem lvi in lvItems.Items)
                {
                    if (lvi.Checked)
                    {
                        var ba = (BusinessActivity)lvi.Tag;
                        SelectedBusinessActivities.Add(ba);
                    }
                }

                // Runs only after SelectedBusinessActivities has been rebuilt.
                base.DoSelect();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            const string traceName = "Dispose(Boolean)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "disposing" };
            var argValues = new object[] { disposing };
            long startTimestamp = 0;
            if (log.ShouldTrace(traceName, traceConfig, argNames, argValues))
            {
                log.TraceEnter(traceName, traceConfig, argNames, argValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // components is disposed only when disposing is true and it is not null. The base
                // form is disposed in both cases.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Turns on check boxes in lvItems and leaves sorting off, so rows stay in
        /// BusinessActivities order. Labels btnSelect OK, with Alt+O as its shortcut, and sets a
        /// 292 by 411 client area and the title. All of this happens between SuspendLayout and
        /// ResumeLayout, so layout runs once, in PerformLayout.
        /// </summary>
        private void InitializeComponent()
        {
            const string traceName = "InitializeComponent()";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTimestamp = 0;
            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceEnter(traceName, traceConfig, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // suspend layout
                this.SuspendLayout();

                // lvItems
                this.lvItems.CheckBoxes = true;
                this.lvItems.Sorting = System.Windows.Forms.SortOrder.None;

                // btnSelect
                this.btnSelect.Text = "&OK";

                // resize the control and set its title
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.ClientSize = new System.Drawing.Size(292, 411);
                this.Name = "BusinessActivitySelector";
                this.Text = "Select Business Activities";

                // resume layout
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace(traceName, traceConfig, exNames, exValues))
                {
                    log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }

            if (log.ShouldTrace(traceName, traceConfig, null, null))
            {
                log.TraceLeave(traceName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion
    }
}
