/*
 * A modal picker that loads a currency list from the server, shows each currency as one row, and
 * returns the row the user chose. The form's Load event runs LoadXML, which posts to
 * "Manager/GetCurrencyListXML" and parses the XML reply into ThisCurrencies, and then
 * PopulateGroups, which builds one list row per currency. The Select button and item activation
 * both call DoSelect; it stores the tagged Currency in SelectedCurrency, sets DialogResult.OK and
 * closes the form. Every method follows the same tracing pattern: ShouldTrace and TraceEnter with
 * a start timestamp, then TraceLeave with the exception before rethrowing, or TraceLeave on normal
 * exit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Xml;

using RenveFen.Tracer.Serilog.Adapters;
using System.Reflection;

namespace RenveFen.Client.Forms.Dialogs.Managers
{
    /// <summary>
    /// The caller opens this form as a dialog and reads SelectedCurrency afterwards, but only when
    /// DialogResult is OK, because no other path sets the value.
    /// </summary>
    public class CurrencySelector : Base.AutoCloseBaseForm
    {
        /// <summary>
        /// Backing field for SelectedCurrency. It stays null until DoSelect runs with a row
        /// selected, so Cancel, a closed window or a failed load all leave it null.
        /// </summary>
        Currency selectedCurrency = null;


        /// <summary>
        /// Filled only by LoadXML and read by PopulateGroups, so LoadXML must run first. If LoadXML
        /// throws, the shared try block skips PopulateGroups, and the field is never read while it
        /// is still null.
        /// </summary>
        private List<Currency> ThisCurrencies;

        /// <summary>
        /// One static logger is shared by every instance of this dialog. It is keyed to the
        /// declaring type through reflection, so it keeps the right type if the class is renamed.
        /// </summary>
        static LoggerAdapter log = LogManagerAdapter.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public CurrencySelector()
        {

            // Errors from building the controls are reported through Program.HandleError and not
            // thrown. The constructor therefore always returns a form, even one whose controls are
            // only partly set up.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        private void CurrencySelector_Load(object sender, EventArgs e)
        {
            const string traceName = "CurrencySelector_Load(Object, EventArgs)";
            // Most methods here trace at level "2". The SelectedCurrency accessors use "3", so the
            // two kinds can be switched on separately in the tracer.
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            // startTicks stays 0 when tracing was off at entry. A later TraceLeave then gets 0 as
            // its start time, for example if tracing is switched on while the method runs.
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                log.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // The inner try swallows load errors after reporting them. The outer catch
                // therefore sees only exceptions thrown by HandleError or Close themselves.
                try
                {
                    // The network fetch and the parsing happen here, inside the Load event, so a
                    // slow server delays the dialog's first paint.
                    LoadXML();

                    PopulateGroups();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);

                    // After a failed load the dialog closes at once, so the user never sees an
                    // empty list with a disabled Select button.
                    this.Close();
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        void LoadXML()
        {
            const string traceName = "LoadXML()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceEnter(traceName, traceLevel, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // The server call returns its body as a string that is expected to hold XML. The
                // named flag travels with the request as a posted parameter.
                var ser = Utils.ServerPostCall<string>("Manager/GetCurrencyListXML", new Dictionary<string, object>
                {
                    { "ReportingOnly",  true },
                });

                // The reply is read through a StringReader, so nothing is written to disk. A null
                // reply makes the StringReader constructor throw, and that exception reaches the
                // Load handler's catch.
                System.Xml.XPath.XPathDocument doc = new System.Xml.XPath.XPathDocument(new System.IO.StringReader(ser));

                var nav = doc.CreateNavigator();

                // Replaces any earlier list with the currencies parsed from "cl" nodes under the
                // navigator. If no nodes match, the list is empty and the dialog shows no rows.
                this.ThisCurrencies = XmlHelpers.ParseAndCreateListFromXML<Currency>(nav, "cl");
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        private void PopulateGroups()
        {
            const string traceName = "PopulateGroups()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceEnter(traceName, traceLevel, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // Clearing first means a repeat call rebuilds the list and does not add each
                // currency a second time.
                lvCurrency.Items.Clear();

                foreach (var au in this.ThisCurrencies)
                {
                    // Tag keeps the Currency object itself, which DoSelect later casts back. Text
                    // is the code followed by the name in brackets; for Code "EUR" and Name "Euro"
                    // the row reads "EUR (Euro)". The list sorts ascending by this text, so rows
                    // appear in code order, not in server order.
                    var li = new ListViewItem()
                    {
                        Text = au.Code + " (" + au.Name + ")",
                        Tag = au,
                    };

                    lvCurrency.Items.Add(li);
                }

                // Rebuilding the list clears the selection, so Select stays disabled until
                // SelectedIndexChanged reports a selected row.
                btnSelect.Enabled = false;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        private void DoSelect()
        {
            const string traceName = "DoSelect()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceEnter(traceName, traceLevel, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // With nothing selected this does nothing: the dialog stays open and
                // SelectedCurrency keeps its old value.
                if (this.lvCurrency.SelectedItems.Count > 0)
                {
                    // The list allows only one selected row, so index 0 is the only one. The cast
                    // works because PopulateGroups puts a Currency in every Tag.
                    var cg = (Currency)lvCurrency.SelectedItems[0].Tag;

                    this.SelectedCurrency = cg;

                    // DialogResult is set before Close so the code that showed the dialog receives
                    // OK and knows SelectedCurrency is valid.
                    this.DialogResult = DialogResult.OK;

                    this.Close();
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Read-only from outside. The getter logs the returned Currency as an unnamed return
        /// value, and the private setter logs the incoming value.
        /// </summary>
        public Currency SelectedCurrency
        {
            get
            {
                const string traceName = "get_SelectedCurrency()";
                var traceLevel = new[] { Tuple.Create("traceLevel", "3") };
                long startTicks = 0;
                if (log.ShouldTrace(traceName, traceLevel, null, null))
                {
                    log.TraceEnter(traceName, traceLevel, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }
                Currency ret;
                try
                {
                    ret = selectedCurrency;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                    {
                        log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                // The single null entry in the name array marks the traced value as the return
                // value and not a named argument.
                var returnNames = new string[] { null };
                var returnValues = new object[] { ret };
                if (log.ShouldTrace(traceName, traceLevel, returnNames, returnValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return ret;
            }

            // Only DoSelect assigns the value, so the only way to set it is to choose a row.
            private set
            {
                const string traceName = "set_SelectedCurrency(Currency)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "3") };
                var argNames = new[] { "value" };
                var argValues = new object[] { value };
                long startTicks = 0;
                if (log.ShouldTrace(traceName, traceLevel, argNames, argValues))
                {
                    log.TraceEnter(traceName, traceLevel, argNames, argValues);
                    startTicks = Stopwatch.GetTimestamp();
                }
                try
                {
                    selectedCurrency = value;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                    {
                        log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                if (log.ShouldTrace(traceName, traceLevel, null, null))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// An error in DoSelect is reported but not rethrown. The dialog stays open so the user can
        /// try again or cancel.
        /// </summary>
        private void btnSelect_Click(object sender, EventArgs e)
        {
            const string traceName = "btnSelect_Click(Object, EventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                log.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    DoSelect();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// DialogResult is set to Cancel through the button's own property in InitializeComponent,
        /// so closing here hands the caller Cancel and leaves SelectedCurrency as it was.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            const string traceName = "btnCancel_Click(Object, EventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                log.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                this.Close();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// InitializeComponent wires this to lvCurrency's SelectedIndexChanged. It keeps btnSelect
        /// enabled exactly while a row is selected, so the Accept button cannot run DoSelect with
        /// an empty selection.
        /// </summary>
        private void lvCompanyGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string traceName = "lvCompanyGroup_SelectedIndexChanged(Object, EventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                log.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    if (this.lvCurrency.SelectedItems.Count > 0)
                    {
                        btnSelect.Enabled = true;
                    }
                    else
                    {
                        btnSelect.Enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// InitializeComponent wires this to lvCurrency's ItemActivate, so activating a row selects
        /// it without the button. The selection count is checked here and again in DoSelect, and
        /// errors are reported instead of thrown.
        /// </summary>
        private void lvCompanyGroup_ItemActivate(object sender, EventArgs e)
        {
            const string traceName = "lvCompanyGroup_ItemActivate(Object, EventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "sender", "e" };
            var argValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                log.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    if (this.lvCurrency.SelectedItems.Count > 0)
                    {
                        DoSelect();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// When disposing is true, the components container is released first. base.Dispose runs in
        /// every case and still runs inside the traced try, so its exceptions are logged and
        /// rethrown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            const string traceName = "Dispose(Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "disposing" };
            var argValues = new object[] { disposing };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, argNames, argValues))
            {
                log.TraceEnter(traceName, traceLevel, argNames, argValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // components is checked for null because it is only assigned when the form holds
                // container-owned components.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // The base form's Dispose must run even when there is no container, so that the
                // window handle and child controls are released.
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Builds and lays out the list, label and two buttons, and wires every event handler in
        /// this class, including Load. AcceptButton maps Enter to btnSelect and CancelButton maps
        /// Escape to btnCancel. Layout is suspended while properties are set, then resumed in one
        /// pass.
        /// </summary>
        private void InitializeComponent()
        {
            const string traceName = "InitializeComponent()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceEnter(traceName, traceLevel, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(CurrencySelector));
                this.lvCurrency = new System.Windows.Forms.ListView();
                this.GroupName = new System.Windows.Forms.ColumnHeader();
                this.label1 = new System.Windows.Forms.Label();
                this.btnCancel = new System.Windows.Forms.Button();
                this.btnSelect = new System.Windows.Forms.Button();
                this.SuspendLayout();
                // 
                // lvCurrency
                // 
                this.lvCurrency.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                this.lvCurrency.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.GroupName});
                this.lvCurrency.FullRowSelect = true;
                this.lvCurrency.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                this.lvCurrency.HideSelection = false;
                this.lvCurrency.Location = new System.Drawing.Point(12, 25);
                this.lvCurrency.MultiSelect = false;
                this.lvCurrency.Name = "lvCurrency";
                this.lvCurrency.ShowGroups = false;
                this.lvCurrency.Size = new System.Drawing.Size(268, 134);
                this.lvCurrency.Sorting = System.Windows.Forms.SortOrder.Ascending;
                this.lvCurrency.TabIndex = 1;
                this.lvCurrency.UseCompatibleStateImageBehavior = false;
                this.lvCurrency.View = System.Windows.Forms.View.Details;
                this.lvCurrency.ItemActivate += new System.EventHandler(this.lvCompanyGroup_ItemActivate);
                this.lvCurrency.SelectedIndexChanged += new System.EventHandler(this.lvCompanyGroup_SelectedIndexChanged);
                // 
                // GroupName
                // 
                this.GroupName.Text = "Name";
                this.GroupName.Width = 200;
                // 
                // label1
                // 
                this.label1.AutoSize = true;
                this.label1.Location = new System.Drawing.Point(12, 9);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(65, 13);
                this.label1.TabIndex = 0;
                this.label1.Text = "Currencies :";
                // 
                // btnCancel
                // 
                this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.btnCancel.Location = new System.Drawing.Point(205, 165);
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(75, 23);
                this.btnCancel.TabIndex = 3;
                this.btnCancel.Text = "Cancel";
                this.btnCancel.UseVisualStyleBackColor = true;
                this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
                // 
                // btnSelect
                // 
                this.btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                this.btnSelect.Location = new System.Drawing.Point(124, 165);
                this.btnSelect.Name = "btnSelect";
                this.btnSelect.Size = new System.Drawing.Size(75, 23);
                this.btnSelect.TabIndex = 2;
                this.btnSelect.Text = "&Select";
                this.btnSelect.UseVisualStyleBackColor = true;
                this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
                // 
                // CurrencySelector
                // 
                this.AcceptButton = this.btnSelect;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.CancelButton = this.btnCancel;
                this.ClientSize = new System.Drawing.Size(292, 200);
                this.Controls.Add(this.btnSelect);
                this.Controls.Add(this.btnCancel);
                this.Controls.Add(this.label1);
                this.Controls.Add(this.lvCurrency);
                this.MaximizeBox = false;
                this.Name = "CurrencySelector";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Select Currency";
                this.Load += new System.EventHandler(this.CurrencySelector_Load);
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(traceName, traceLevel, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(traceName, traceLevel, null, null))
            {
                log.TraceLeave(traceName, traceLevel, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Container for components that need disposing. InitializeComponent never assigns it, so
        /// it stays null and Dispose's null check skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// A details view with a single column, single selection, ascending sort by row text, and
        /// the selection kept visible when focus moves away.
        /// </summary>
        private System.Windows.Forms.ListView lvCurrency;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Disabled after each repopulation and re-enabled only by the selection-change handler. It
        /// is also the form's AcceptButton.
        /// </summary>
        private System.Windows.Forms.Button btnSelect;
        /// <summary>
        /// The only column in lvCurrency, titled "Name" and 200 pixels wide. Each row's text
        /// appears under it.
        /// </summary>
        private System.Windows.Forms.ColumnHeader GroupName;
    }
}
