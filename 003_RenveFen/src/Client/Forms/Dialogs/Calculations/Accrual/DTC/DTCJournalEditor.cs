/*
 * Shows one calculation item's journal lines in an editable grid and posts each cell edit to the
 * server. Load fills LockInfo and then calls DoRefresh. DoRefresh posts for the editor XML, parses
 * the reply, reads the CalculationItem entry that this form's ProcessUpdateLocalData override adds
 * to the results, and redraws the grid. A dirty cell is committed at once so that CellValueChanged
 * fires; that handler picks one of two save routes from the cell's type, marks the form Modified,
 * asks the program to refresh, then reloads and redraws the grid. Every method and accessor except
 * the constructor runs inside the same enter/leave tracing, which logs any exception and rethrows
 * it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Text;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using RenveFen.Client.Forms.Base;
using DevExpress.Utils;
using RenveFen.Utilities.Xml;

using RenveFen.Data;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;


using RenveFen.Client.Properties;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Forms;
namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    public partial class DTCJournalEditor : StatusBaseForm
    {
        #region Data
        /// <summary>
        /// One logger shared by all instances of the form. Each traced member asks ShouldTrace
        /// before calling TraceEnter or TraceLeave, so with tracing off the cost is mostly the
        /// small argument arrays built up front.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DTCJournalEditor));

        /// <summary>
        /// Lock ID the caller supplies through CurrentLockID. Load copies it into LockInfo.LockID,
        /// but LoadLists then overwrites that with ThisLock.ID, so this value only stands until the
        /// first server reply has been parsed.
        /// </summary>
        private Guid _currentLockID;
        /// <summary>
        /// Company ID the caller sets before the form loads. Load writes it into LockInfo.ItemID
        /// and into the CompanyID identity entry; if it is never set, 0 is used.
        /// </summary>
        private int _currentCompanyID;
        private int _currentCalculationID;
        /// <summary>
        /// Sent as DTCalculationItemID when a dropdown, CR-style or lookup cell is saved. It must
        /// be set before the user edits such a cell, otherwise the long default of 0 is posted.
        /// </summary>
        private long _currentItemID;
        /// <summary>
        /// Backing field for Modified. Load sets it to false, and it becomes true after each save
        /// post that returns without throwing.
        /// </summary>
        private bool _modified;

        /// <summary>
        /// Item whose journal is shown, read from LocalData on every LoadLists. PopulateGrid puts
        /// its Name in the window title, so it must be non-null before the grid is drawn.
        /// </summary>
        private CalculationItem ThisCalculationItem;
        /// <summary>
        /// Refreshed from ThisCalculation.Editable by Workflow on every LoadLists.
        /// </summary>
        private bool Editable;
        #endregion

        #region Properties
        /// <summary>
        /// The five properties below each read or write a single backing field, wrapped in the
        /// shared trace code and tagged traceLevel 3. Handlers and helpers use traceLevel 2 and
        /// DoRefresh uses 1.
        /// </summary>
        public Guid CurrentLockID
        {
            get
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                long startTicks = 0;
                if (log.ShouldTrace("get_CurrentLockID()", traceAttributes, null, null))
                {
                    log.TraceEnter("get_CurrentLockID()", traceAttributes, null, null);
                    // The start timestamp is taken only when the entry was traced. Otherwise
                    // startTicks stays 0, and that 0 is what a later TraceLeave receives as its
                    // start.
                    startTicks = Stopwatch.GetTimestamp();
                }
                Guid result;
                try
                {
                    result = _currentLockID;
                }
                catch (System.Exception ex)
                {
                    // On failure the exception is recorded under the name $exception and the leave
                    // is logged. The bare throw then rethrows the same exception with its original
                    // stack trace.
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("get_CurrentLockID()", traceAttributes, exNames, exValues))
                        log.TraceLeave("get_CurrentLockID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                // A single null name labels the return value, so the leave record carries the
                // result the getter is about to return.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace("get_CurrentLockID()", traceAttributes, resultNames, resultValues))
                    log.TraceLeave("get_CurrentLockID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
                return result;
            }
            set
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                // The incoming value is captured under the name value before the assignment, so
                // the entry trace shows what was requested even if the set fails.
                var traceNames = new[] { "value" };
                var traceValues = new object[] { value };
                long startTicks = 0;
                if (log.ShouldTrace("set_CurrentLockID(Guid)", traceAttributes, traceNames, traceValues))
                {
                    log.TraceEnter("set_CurrentLockID(Guid)", traceAttributes, traceNames, traceValues);
                    startTicks = Stopwatch.GetTimestamp();
                }
                try
                {
                    _currentLockID = value;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("set_CurrentLockID(Guid)", traceAttributes, exNames, exValues))
                        log.TraceLeave("set_CurrentLockID(Guid)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                // A setter has no result, so the leave record passes null names and values.
                if (log.ShouldTrace("set_CurrentLockID(Guid)", traceAttributes, null, null))
                    log.TraceLeave("set_CurrentLockID(Guid)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Must be set before Load runs: Load reads it for LockInfo.ItemID and for the CompanyID
        /// entry in the identity dictionary.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                long startTicks = 0;
                if (log.ShouldTrace("get_CurrentCompanyID()", traceAttributes, null, null))
                {
                    log.TraceEnter("get_CurrentCompanyID()", traceAttributes, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }
                int result;
                try
                {
                    result = _currentCompanyID;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("get_CurrentCompanyID()", traceAttributes, exNames, exValues))
                        log.TraceLeave("get_CurrentCompanyID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace("get_CurrentCompanyID()", traceAttributes, resultNames, resultValues))
                    log.TraceLeave("get_CurrentCompanyID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
                return result;
            }
            set
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                var traceNames = new[] { "value" };
                var traceValues = new object[] { value };
                long startTicks = 0;
                if (log.ShouldTrace("set_CurrentCompanyID(Int32)", traceAttributes, traceNames, traceValues))
                {
                    log.TraceEnter("set_CurrentCompanyID(Int32)", traceAttributes, traceNames, traceValues);
                    startTicks = Stopwatch.GetTimestamp();
                }
                try
                {
                    _currentCompanyID = value;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("set_CurrentCompanyID(Int32)", traceAttributes, exNames, exValues))
                        log.TraceLeave("set_CurrentCompanyID(Int32)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                if (log.ShouldTrace("set_CurrentCompanyID(Int32)", traceAttributes, null, null))
                    log.TraceLeave("set_CurrentCompanyID(Int32)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
        public int CurrentCalculationID
        {
            get
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                long startTicks = 0;
                if (log.ShouldTrace("get_CurrentCalculationID()", traceAttributes, null, null))
                {
                    log.TraceEnter("get_CurrentCalculationID()", traceAttributes, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }
                int result;
                try
                {
                    result = _currentCalculationID;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("get_CurrentCalculationID()", traceAttributes, exNames, exValues))
                        log.TraceLeave("get_CurrentCalculationID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace("get_CurrentCalculationID()", traceAttributes, resultNames, resultValues))
                    log.TraceLeave("get_CurrentCalculationID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
                return result;
            }
            set
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                var traceNames = new[] { "value" };
                var traceValues = new object[] { value };
                long startTicks = 0;
                if (log.ShouldTrace("set_CurrentCalculationID(Int32)", traceAttributes, traceNames, traceValues))
                {
                    log.TraceEnter("set_CurrentCalculationID(Int32)", traceAttributes, traceNames, traceValues);
                    startTicks = Stopwatch.GetTimestamp();
                }
                try
                {
                    _currentCalculationID = value;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("set_CurrentCalculationID(Int32)", traceAttributes, exNames, exValues))
                        log.TraceLeave("set_CurrentCalculationID(Int32)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                if (log.ShouldTrace("set_CurrentCalculationID(Int32)", traceAttributes, null, null))
                    log.TraceLeave("set_CurrentCalculationID(Int32)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
        public long CurrentItemID
        {
            get
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                long startTicks = 0;
                if (log.ShouldTrace("get_CurrentItemID()", traceAttributes, null, null))
                {
                    log.TraceEnter("get_CurrentItemID()", traceAttributes, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }
                long result;
                try
                {
                    result = _currentItemID;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("get_CurrentItemID()", traceAttributes, exNames, exValues))
                        log.TraceLeave("get_CurrentItemID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace("get_CurrentItemID()", traceAttributes, resultNames, resultValues))
                    log.TraceLeave("get_CurrentItemID()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
                return result;
            }
            set
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                var traceNames = new[] { "value" };
                var traceValues = new object[] { value };
                long startTicks = 0;
                if (log.ShouldTrace("set_CurrentItemID(Int64)", traceAttributes, traceNames, traceValues))
                {
                    log.TraceEnter("set_CurrentItemID(Int64)", traceAttributes, traceNames, traceValues);
                    startTicks = Stopwatch.GetTimestamp();
                }
                try
                {
                    _currentItemID = value;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("set_CurrentItemID(Int64)", traceAttributes, exNames, exValues))
                        log.TraceLeave("set_CurrentItemID(Int64)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                if (log.ShouldTrace("set_CurrentItemID(Int64)", traceAttributes, null, null))
                    log.TraceLeave("set_CurrentItemID(Int64)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Anyone can read it, but only code inside the form can change it. After the first
        /// successful save it stays true until Load runs again.
        /// </summary>
        public bool Modified
        {
            get
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                long startTicks = 0;
                if (log.ShouldTrace("get_Modified()", traceAttributes, null, null))
                {
                    log.TraceEnter("get_Modified()", traceAttributes, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }
                bool result;
                try
                {
                    result = _modified;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("get_Modified()", traceAttributes, exNames, exValues))
                        log.TraceLeave("get_Modified()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (log.ShouldTrace("get_Modified()", traceAttributes, resultNames, resultValues))
                    log.TraceLeave("get_Modified()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
                return result;
            }
            // Private, so within this form only Load and the two save paths in CellValueChanged
            // change the flag.
            private set
            {
                var traceAttributes = new[] { Tuple.Create("traceLevel", "3") };
                var traceNames = new[] { "value" };
                var traceValues = new object[] { value };
                long startTicks = 0;
                if (log.ShouldTrace("set_Modified(Boolean)", traceAttributes, traceNames, traceValues))
                {
                    log.TraceEnter("set_Modified(Boolean)", traceAttributes, traceNames, traceValues);
                    startTicks = Stopwatch.GetTimestamp();
                }
                try
                {
                    _modified = value;
                }
                catch (System.Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (log.ShouldTrace("set_Modified(Boolean)", traceAttributes, exNames, exValues))
                        log.TraceLeave("set_Modified(Boolean)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }
                if (log.ShouldTrace("set_Modified(Boolean)", traceAttributes, null, null))
                    log.TraceLeave("set_Modified(Boolean)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Only builds the controls. The IDs and lock are assigned afterwards through the
        /// properties and are first used when the Load event fires.
        /// </summary>
        public DTCJournalEditor() : base()
        {
            InitializeComponent();
        }
        #endregion
        #region Events
        #region dgvJournal
        /// <summary>
        /// Runs when the form first loads. LockInfo is filled in before DoRefresh, so its type
        /// (Company), item (the company ID) and screen (DTJnl) are already set when the first
        /// server call is made.
        /// </summary>
        private void DTCJournalEditor_Load(object sender, EventArgs e)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "sender", "e" };
            var traceValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace("DTCJournalEditor_Load(Object, EventArgs)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("DTCJournalEditor_Load(Object, EventArgs)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // The inner catch passes load errors to Program.HandleError so they do not escape
                // the Load event. The outer catch only traces and rethrows whatever escapes
                // HandleError itself.
                try
                {
                    Modified = false;
                    // This lock ID lasts only until LoadLists, inside DoRefresh, replaces it with
                    // ThisLock.ID from the server reply.
                    LockInfo.LockID = CurrentLockID;
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    LockInfo.Screen = "DTJnl";
                    DoRefresh();
                    // Built after DoRefresh so that ThisTaxPeriod is read only once the reply has
                    // been parsed. If the refresh throws, control jumps to the catch and this
                    // dictionary is not built in this call.
                    _identity = new System.Collections.Generic.Dictionary<string, string>()
                    {
                        {"CompanyID",CurrentCompanyID.ToString() },
                        {"TaxPeriodID",ThisTaxPeriod.ID.ToString() },
                        {"Window","DTCJournalEditor" }
                    };

                }
                catch (System.Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (System.Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("DTCJournalEditor_Load(Object, EventArgs)", traceAttributes, exNames, exValues))
                    log.TraceLeave("DTCJournalEditor_Load(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("DTCJournalEditor_Load(Object, EventArgs)", traceAttributes, null, null))
                log.TraceLeave("DTCJournalEditor_Load(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        #endregion
        #endregion Events
        #region Methods
        #region Overrides
        /// <summary>
        /// Reloads from the server and then redraws. LoadLists must run first because PopulateGrid
        /// reads ThisCalculationItem, ThisCompany and ThisTaxPeriod for the title. Any exception is
        /// traced and passed on to the caller.
        /// </summary>
        public override void DoRefresh()
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "1") };
            long startTicks = 0;
            if (log.ShouldTrace("DoRefresh()", traceAttributes, null, null))
            {
                log.TraceEnter("DoRefresh()", traceAttributes, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("DoRefresh()", traceAttributes, exNames, exValues))
                    log.TraceLeave("DoRefresh()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("DoRefresh()", traceAttributes, null, null))
                log.TraceLeave("DoRefresh()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Extends the base parse of a server reply. It returns whatever the base produces plus a
        /// CalculationItem built from the same XML, stored under the key CalculationItem that
        /// LoadLists later casts back out.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "data" };
            var traceValues = new object[] { data };
            long startTicks = 0;
            if (log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            Dictionary<string, object> results;
            try
            {
                results = base.ProcessUpdateLocalData(data);

                // For null data the base results are returned without a CalculationItem entry.
                if (data != null)
                    results["CalculationItem"] = XmlHelpers.ParseAndCreateFromXML<CalculationItem>(data);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceAttributes, exNames, exValues))
                    log.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { results };
            if (log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceAttributes, resultNames, resultValues))
                log.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            return results;
        }
        #endregion
        /// <summary>
        /// Fetches and applies the editor data: posts EditorXmlParameters() to EditorXmlRoute,
        /// hands the string reply to ParseReceivedXML, then reads the lock and calculation item and
        /// refreshes Editable. Failures are traced and rethrown to DoRefresh or to the cell
        /// handler.
        /// </summary>
        private void LoadLists()
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (log.ShouldTrace("LoadLists()", traceAttributes, null, null))
            {
                log.TraceEnter("LoadLists()", traceAttributes, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                ParseReceivedXML(Utils.ServerPostCall<string>(
                    EditorXmlRoute,
                    EditorXmlParameters()
                  ));
                // From here on every save post carries the server's lock ID in LockInfo, not the
                // one passed in through CurrentLockID.
                LockInfo.LockID = ThisLock.ID;
                // The direct cast requires the LocalData entry to be a CalculationItem.
                ThisCalculationItem = (CalculationItem)LocalData["CalculationItem"];
                // Called after the reply is parsed, so Workflow reads ThisCalculation as it stands
                // after this load.
                Workflow();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("LoadLists()", traceAttributes, exNames, exValues))
                    log.TraceLeave("LoadLists()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("LoadLists()", traceAttributes, null, null))
                log.TraceLeave("LoadLists()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Copies the calculation's Editable flag. Toolbar layout is suspended around the work and
        /// resumed in finally, so an exception still leaves tsMain laying itself out again.
        /// </summary>
        private void Workflow()
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (log.ShouldTrace("Workflow()", traceAttributes, null, null))
            {
                log.TraceEnter("Workflow()", traceAttributes, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    tsMain.SuspendLayout();

                    Editable = ThisCalculation.Editable;
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("Workflow()", traceAttributes, exNames, exValues))
                    log.TraceLeave("Workflow()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("Workflow()", traceAttributes, null, null))
                log.TraceLeave("Workflow()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Sets the window title from the loaded company, tax period and item, then hands
        /// dgvJournal to DrawGrid. All three objects come from the server data, so this runs only
        /// after LoadLists.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "doRedraw" };
            var traceValues = new object[] { doRedraw };
            long startTicks = 0;
            if (log.ShouldTrace("PopulateGrid(Boolean)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("PopulateGrid(Boolean)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // For example, company North, period P1 and item Rent give the title "DTC -
                // Journal Detail - [North - P1]  (Rent)", with two spaces before the parenthesis.
                this.Text = "DTC - Journal Detail - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]  (" + ThisCalculationItem.Name + ")";
                // DrawGrid fills dgvJournal; doRedraw is passed straight through from the caller.
                DrawGrid(
                  gridView: dgvJournal,
                  doRedraw: doRedraw
                );
                
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("PopulateGrid(Boolean)", traceAttributes, exNames, exValues))
                    log.TraceLeave("PopulateGrid(Boolean)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("PopulateGrid(Boolean)", traceAttributes, null, null))
                log.TraceLeave("PopulateGrid(Boolean)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        #endregion
        #region dgvJournal
        /// <summary>
        /// Fires when the current cell changes between dirty and clean.
        /// </summary>
        private void dgvJournal_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "sender", "e" };
            var traceValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace("dgvJournal_CurrentCellDirtyStateChanged(Object, EventArgs)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("dgvJournal_CurrentCellDirtyStateChanged(Object, EventArgs)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // Changes made while dgvJournal is Redrawing, and cells that are not dirty, are
                // left alone, so filling the grid does not cause commits.
                try
                {
                    // The data changed signal does not get raised until line is commited
                    // so if we want to be able to respond to events in the grid, we need to 
                    // commit the edit; then we can respond to the CellValueChanged event.
                    // CommitEdit forces the edit to be commited to the data source but
                    // leaves the cell in edit mode.
                    if (!dgvJournal.Redrawing && dgvJournal.IsCurrentCellDirty)
                        dgvJournal.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
                catch (Exception ex)
                {
                    // A failed commit is reported through Program.HandleError, and the handler
                    // then returns normally.
                    Program.HandleError(ex);
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("dgvJournal_CurrentCellDirtyStateChanged(Object, EventArgs)", traceAttributes, exNames, exValues))
                    log.TraceLeave("dgvJournal_CurrentCellDirtyStateChanged(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("dgvJournal_CurrentCellDirtyStateChanged(Object, EventArgs)", traceAttributes, null, null))
                log.TraceLeave("dgvJournal_CurrentCellDirtyStateChanged(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Saves one edited cell and then reloads the whole grid from the server. Nothing happens
        /// while the grid is Redrawing, so values set during a redraw do not post saves.
        /// </summary>
        private void dgvJournal_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "sender", "e" };
            var traceValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace("dgvJournal_CellValueChanged(Object, DataGridViewCellEventArgs)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("dgvJournal_CellValueChanged(Object, DataGridViewCellEventArgs)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    if (!dgvJournal.Redrawing)
                    {
                        // A null or empty value skips the save but still reaches the reload below,
                        // so the grid is rebuilt from the server's data.
                        if (dgvJournal.CurrentCell.Value != null && !string.IsNullOrEmpty(dgvJournal.CurrentCell.Value.ToString()))
                        {
                            // The value and tag are read from the grid's current cell, not from
                            // the event arguments. The tag's CellType chooses the route, and its
                            // ItemID is sent as TaxJournalItemID.
                            string value = dgvJournal.CurrentCell.Value.ToString();
                            // The direct cast requires the edited cell to carry a CellTag.
                            CellTag ct = (CellTag)dgvJournal.CurrentCell.Tag;
                            // Text, memo-style and editable-text cells post only the line ID, the
                            // new text and LockInfo to DescriptionUpdateRoute.
                            if (ct.CellType == CellType.Text || ct.CellType == CellType.Memo_StyleTextbox || ct.CellType == CellType.EditableText)
                            {
                                Utils.ServerPostCall<string>(DescriptionUpdateRoute, new Dictionary<string, object>
                                       {
                                        { "TaxJournalItemID", ct.ItemID.Value },
                                        { "NewValue", value },
                                        { "LockInfo", LockInfo }
                                       });
                                // Modified and the program-wide refresh come after the post, so a
                                // post that throws leaves Modified unchanged and skips
                                // Program.DoRefresh(Identity).
                                Modified = true;
                                Program.DoRefresh(Identity);
                            }
                            else if (ct.CellType == CellType.MultiLineDropDown || ct.CellType == CellType.CR_StyleTextbox || ct.CellType == CellType.LookupRef)
                            {
                                // Multi-line dropdown, CR-style and lookup cells go to
                                // CRJournalUpdateRoute and also send CurrentItemID as
                                // DTCalculationItemID. Any other CellType posts nothing.
                                Utils.ServerPostCall<string>(CRJournalUpdateRoute, new Dictionary<string, object>
                                       {
                                        { "TaxJournalItemID", ct.ItemID.Value },
                                        { "DTCalculationItemID", CurrentItemID },
                                        { "NewValue", value },
                                        { "LockInfo", LockInfo }
                                       });
                                Modified = true;
                                Program.DoRefresh(Identity);
                            }
                            
                        }
                        // Runs after every change made outside a redraw, whether or not a post was
                        // made, so the grid is reloaded and redrawn after each edit.
                        LoadLists();
                        PopulateGrid(true);
                    }
                }
                catch (Exception ex)
                {
                    // After the error is reported, the grid is rebuilt from the server data. If
                    // that reload also fails, the second error is only logged, so the handler does
                    // not throw a second time.
                    Program.HandleError(ex);
                    try
                    {
                        LoadLists();
                        PopulateGrid(true);
                    }
                    catch (Exception reloadEx)
                    {
                        log.Error(reloadEx);
                    }
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("dgvJournal_CellValueChanged(Object, DataGridViewCellEventArgs)", traceAttributes, exNames, exValues))
                    log.TraceLeave("dgvJournal_CellValueChanged(Object, DataGridViewCellEventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("dgvJournal_CellValueChanged(Object, DataGridViewCellEventArgs)", traceAttributes, null, null))
                log.TraceLeave("dgvJournal_CellValueChanged(Object, DataGridViewCellEventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Passes the journal grid to SetNumOp on every selection change.
        /// </summary>
        private void dgvJournal_SelectionChanged(object sender, EventArgs e)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "sender", "e" };
            var traceValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace("dgvJournal_SelectionChanged(Object, EventArgs)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("dgvJournal_SelectionChanged(Object, EventArgs)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                SetNumOp(dgvJournal);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("dgvJournal_SelectionChanged(Object, EventArgs)", traceAttributes, exNames, exValues))
                    log.TraceLeave("dgvJournal_SelectionChanged(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("dgvJournal_SelectionChanged(Object, EventArgs)", traceAttributes, null, null))
                log.TraceLeave("dgvJournal_SelectionChanged(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        #endregion
        #region Menu Items
        /// <summary>
        /// Wraps the form's XML in a single renvefen root element, as in
        /// &lt;renvefen&gt;…&lt;/renvefen&gt;, and hands the resulting string to a new PrintGrid
        /// form.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "sender", "e" };
            var traceValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace("btnPrint_Click(Object, EventArgs)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("btnPrint_Click(Object, EventArgs)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    StringBuilder sb = new StringBuilder("<renvefen>");
                    sb.Append(XML);
                    sb.Append("</renvefen>");
                    PrintGrid myForm = new PrintGrid();
                    myForm.SetPrintData(sb.ToString());
                    // Show with this form as owner opens the print form without blocking, so the
                    // editor stays usable while it is open.
                    myForm.Show(this);
                }
                catch (Exception ex)
                {
                    // Errors while building or opening the print form go to Program.HandleError
                    // instead of escaping the click handler.
                    Program.HandleError(ex);
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("btnPrint_Click(Object, EventArgs)", traceAttributes, exNames, exValues))
                    log.TraceLeave("btnPrint_Click(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            if (log.ShouldTrace("btnPrint_Click(Object, EventArgs)", traceAttributes, null, null))
                log.TraceLeave("btnPrint_Click(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Closes the form. Nothing here checks Modified or saves anything, because each edit was
        /// already posted when its cell changed.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "sender", "e" };
            var traceValues = new object[] { sender, e };
            long startTicks = 0;
            if (log.ShouldTrace("btnClose_Click(Object, EventArgs)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("btnClose_Click(Object, EventArgs)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                Close();
            }
            catch (System.Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("btnClose_Click(Object, EventArgs)", traceAttributes, exNames, exValues))
                    log.TraceLeave("btnClose_Click(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("btnClose_Click(Object, EventArgs)", traceAttributes, null, null))
                log.TraceLeave("btnClose_Click(Object, EventArgs)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        #endregion
        #region Methods
        #region Overrides
        /// <summary>
        /// Releases the designer components only on an explicit dispose (disposing is true), then
        /// calls the base form's Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "disposing" };
            var traceValues = new object[] { disposing };
            long startTicks = 0;
            if (log.ShouldTrace("Dispose(Boolean)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("Dispose(Boolean)", traceAttributes, traceNames, traceValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                if (disposing)
                {
                    // components is null until InitializeComponent creates it; this check skips
                    // disposal in that case.
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
            catch (System.Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("Dispose(Boolean)", traceAttributes, exNames, exValues))
                    log.TraceLeave("Dispose(Boolean)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("Dispose(Boolean)", traceAttributes, null, null))
                log.TraceLeave("Dispose(Boolean)", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        #endregion
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (log.ShouldTrace("InitializeComponent()", traceAttributes, null, null))
            {
                log.TraceEnter("InitializeComponent()", traceAttributes, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DTCJournalEditor));
                DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnPrint = new System.Windows.Forms.ToolStripButton();
                this.tssClose = new System.Windows.Forms.ToolStripSeparator();
                this.btnClose = new System.Windows.Forms.ToolStripButton();
                this.dgvJournal = new OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvJournal)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.btnPrint,
                this.tssClose,
                this.btnClose});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(792, 25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "toolStrip1";
                // 
                // btnPrint
                // 
                this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
                this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnPrint.Name = "btnPrint";
                this.btnPrint.Size = new System.Drawing.Size(45, 22);
                this.btnPrint.Text = "&Print...";
                this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
                // 
                // tssClose
                // 
                this.tssClose.Name = "tssClose";
                this.tssClose.Size = new System.Drawing.Size(6, 25);
                // 
                // btnClose
                // 
                this.btnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
                this.btnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnClose.Name = "btnClose";
                this.btnClose.Size = new System.Drawing.Size(40, 22);
                this.btnClose.Text = "Close";
                this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
                // 
                // dgvJournal
                // 
                this.dgvJournal.AllowUserToAddRows = false;
                this.dgvJournal.AllowUserToDeleteRows = false;
                this.dgvJournal.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                dataGridViewCellStyle.ForeColor = System.Drawing.Color.FromArgb(32, 31, 53);
                dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvJournal.DefaultCellStyle = dataGridViewCellStyle;
                this.dgvJournal.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvJournal.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
                this.dgvJournal.Location = new System.Drawing.Point(0, 25);
                this.dgvJournal.Name = "dgvJournal";
                this.dgvJournal.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvJournal.Size = new System.Drawing.Size(792, 326);
                this.dgvJournal.TabIndex = 1;
                this.dgvJournal.CellValueChanged += new EventHandler<CellValueChangedEventArgs>(this.dgvJournal_CellValueChanged);
                this.dgvJournal.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvJournal_CurrentCellDirtyStateChanged);
                this.dgvJournal.SelectionChanged += new System.EventHandler(this.dgvJournal_SelectionChanged);
                // 
                // DTCJournalEditor
                // 
                this.Appearance.Options.UseFont = true;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(792, 373);
                this.Controls.Add(this.dgvJournal);
                this.Controls.Add(this.tsMain);
                this.Name = "DTCJournalEditor";
                this.Text = "Journal Editor";
                this.Load += new System.EventHandler(this.DTCJournalEditor_Load);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvJournal, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvJournal)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (System.Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (log.ShouldTrace("InitializeComponent()", traceAttributes, exNames, exValues))
                    log.TraceLeave("InitializeComponent()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }
            if (log.ShouldTrace("InitializeComponent()", traceAttributes, null, null))
                log.TraceLeave("InitializeComponent()", traceAttributes, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
        #endregion Component Designer generated code
        #region Menu Items
        /// <summary>
        /// Toolbar holding the Print and Close buttons. Workflow suspends its layout while it reads
        /// the Editable flag.
        /// </summary>
        private System.Windows.Forms.ToolStrip tsMain;

        /// <summary>
        /// Journal grid. InitializeComponent sets it to cell selection, edit on enter, and no rows
        /// added or deleted by the user. Its Redrawing flag is what the dirty-state and
        /// value-changed handlers check before committing or saving.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvJournal;
        private System.Windows.Forms.ToolStripButton btnPrint;
        private System.Windows.Forms.ToolStripSeparator tssClose;
        /// <summary>
        /// Wired to btnClose_Click. The separator tssClose sits between this button and Print.
        /// </summary>
        private System.Windows.Forms.ToolStripButton btnClose;
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
