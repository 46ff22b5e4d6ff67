/*
 * Runs a modal dialog that splits one deferred-tax calculation item into named sub-items and, when
 * a linked entry exists, into matching linked sub-items that carry a calculation group's name. The
 * caller sets the lock, company, calculation and item IDs before showing the form. Load copies
 * them into LockInfo and calls DoRefresh, which posts the in-memory Items and LinkedItems to the
 * server, parses the reply into LocalData, rebuilds ThisDTI, Items and LinkedItems from it, and
 * redraws the grid. Add, delete and cell edits change the two lists in memory and then make the
 * same round trip, so the grid always shows the server's recomputed rows. Accept posts the final
 * lists and closes with OK.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Data;

using RenveFen.Data;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Forms.Base;
using RenveFen.Utilities.Xml;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    public partial class DTCSplit : StatusBaseForm
    {
        //The Trace instance for this class.
        private static LoggerAdapter Trace = LogManagerAdapter.GetLogger(typeof(DTCSplit));

        #region Attributes (properties)

        /// <summary>
        /// Backing field for CurrentLockID. Load copies it into LockInfo.LockID before the first
        /// server call, so the caller must set it before the form is shown; after that LoadLists
        /// overwrites LockInfo.LockID from the response and this field is not read again.
        /// </summary>
        private Guid hCurrentLockID;
        /// <summary>
        /// Declared with new, so it hides an inherited member of the same name: code that reaches
        /// this form through a base-typed reference reads the inherited property, not this field.
        /// </summary>
        public new Guid CurrentLockID
        {
            get
            {
                // Every accessor in this region tags its trace calls with traceLevel 3, while the
                // event handlers and helpers below use 2 and DoRefresh uses 1; the one array is
                // passed to ShouldTrace, TraceEnter and TraceLeave so all three see the same
                // level.
                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                // Stays 0 unless the entry trace was written, so a TraceLeave that ShouldTrace
                // allows for the return or exception arguments can still receive 0 as its start
                // timestamp.
                long tracestart = 0;
                if (Trace.ShouldTrace("get_CurrentLockID()", traceattrs, null, null))
                {
                    Trace.TraceEnter("get_CurrentLockID()", traceattrs, null, null);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // The value is copied to a local so it can be logged under the name "$return"
                    // before it is returned.
                    Guid retVal = hCurrentLockID;

                    // Names and values travel as two parallel arrays matched by index: "$return"
                    // in retargs pairs with retVal in retargvals.
                    string[] retargs = new string[] {"$return"};
                    object[] retargvals = new object[] {retVal};
                    if (Trace.ShouldTrace("get_CurrentLockID()", traceattrs, retargs, retargvals))
                    {
                        Trace.TraceLeave("get_CurrentLockID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), retargs, retargvals);
                    }
                    return retVal;
                }
                catch (Exception exception) {
                    // On any exception the exit is logged with the exception under "$exception",
                    // and the bare throw then rethrows the same object with its original stack
                    // trace, so callers see the failure unchanged.
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("get_CurrentLockID()", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("get_CurrentLockID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
            }
            set
            {
                // The setter logs the incoming value on entry, using the same parallel name and
                // value arrays as the return path of the getter.
                string[] args = new string[] {"value"};
                object[] argvals = new object[] {value};

                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                long tracestart = 0;
                if (Trace.ShouldTrace("set_CurrentLockID(Guid)", traceattrs, args, argvals))
                {
                    Trace.TraceEnter("set_CurrentLockID(Guid)", traceattrs, args, argvals);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // A plain store with no validation or change notification; nothing else in the
                    // form reacts when this value changes.
                    hCurrentLockID = value;
                }
                catch (Exception exception) {
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("set_CurrentLockID(Guid)", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("set_CurrentLockID(Guid)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
                // The normal exit is logged with null arguments, because a setter has no return
                // value to record.
                if (Trace.ShouldTrace("set_CurrentLockID(Guid)", traceattrs, null, null))
                {
                    Trace.TraceLeave("set_CurrentLockID(Guid)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }

            }
        }

        /// <summary>
        /// Backing field for CurrentCompanyID. Load sends it as LockInfo.ItemID with
        /// CalculationType "Company", so the lock is taken on the company rather than on the
        /// calculation.
        /// </summary>
        private int hCurrentCompanyID;
        public int CurrentCompanyID
        {
            get
            {
                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                long tracestart = 0;
                // Same trace wrapper as CurrentLockID, here over an int; the method name passed to
                // the tracer includes the parameter type so getter and setter log under distinct
                // names.
                if (Trace.ShouldTrace("get_CurrentCompanyID()", traceattrs, null, null))
                {
                    Trace.TraceEnter("get_CurrentCompanyID()", traceattrs, null, null);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    int retVal = hCurrentCompanyID;

                    string[] retargs = new string[] {"$return"};
                    object[] retargvals = new object[] {retVal};
                    if (Trace.ShouldTrace("get_CurrentCompanyID()", traceattrs, retargs, retargvals))
                    {
                        Trace.TraceLeave("get_CurrentCompanyID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), retargs, retargvals);
                    }
                    return retVal;
                }
                catch (Exception exception) {
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("get_CurrentCompanyID()", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("get_CurrentCompanyID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
            }
            set
            {
                string[] args = new string[] {"value"};
                object[] argvals = new object[] {value};

                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                long tracestart = 0;
                if (Trace.ShouldTrace("set_CurrentCompanyID(Int32)", traceattrs, args, argvals))
                {
                    Trace.TraceEnter("set_CurrentCompanyID(Int32)", traceattrs, args, argvals);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // Accepts any int, including zero or negative values, without checks.
                    hCurrentCompanyID = value;
                }
                catch (Exception exception) {
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("set_CurrentCompanyID(Int32)", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("set_CurrentCompanyID(Int32)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
                if (Trace.ShouldTrace("set_CurrentCompanyID(Int32)", traceattrs, null, null))
                {
                    Trace.TraceLeave("set_CurrentCompanyID(Int32)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }

            }
        }

        /// <summary>
        /// Backing field for CurrentCalculationID, sent as CalcHeaderID in both the DTC/GetSplitXML
        /// and DTC/DoSplit posts.
        /// </summary>
        private int hCurrentCalculationID;
        public int CurrentCalculationID
        {
            get
            {
                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                long tracestart = 0;
                if (Trace.ShouldTrace("get_CurrentCalculationID()", traceattrs, null, null))
                {
                    Trace.TraceEnter("get_CurrentCalculationID()", traceattrs, null, null);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    int retVal = hCurrentCalculationID;

                    string[] retargs = new string[] {"$return"};
                    object[] retargvals = new object[] {retVal};
                    if (Trace.ShouldTrace("get_CurrentCalculationID()", traceattrs, retargs, retargvals))
                    {
                        Trace.TraceLeave("get_CurrentCalculationID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), retargs, retargvals);
                    }
                    return retVal;
                }
                catch (Exception exception) {
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("get_CurrentCalculationID()", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("get_CurrentCalculationID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
            }
            set
            {
                string[] args = new string[] {"value"};
                object[] argvals = new object[] {value};

                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                long tracestart = 0;
                if (Trace.ShouldTrace("set_CurrentCalculationID(Int32)", traceattrs, args, argvals))
                {
                    Trace.TraceEnter("set_CurrentCalculationID(Int32)", traceattrs, args, argvals);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // Stored as given; the value is read only when LoadLists or btnAccept_Click
                    // build their request dictionaries.
                    hCurrentCalculationID = value;
                }
                catch (Exception exception) {
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("set_CurrentCalculationID(Int32)", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("set_CurrentCalculationID(Int32)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
                if (Trace.ShouldTrace("set_CurrentCalculationID(Int32)", traceattrs, null, null))
                {
                    Trace.TraceLeave("set_CurrentCalculationID(Int32)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }

            }
        }

        /// <summary>
        /// Backing field for CurrentItemID, a long, sent as DTCalculationItemID in both server
        /// posts to name the item being split.
        /// </summary>
        private long hCurrentItemID;
        public long CurrentItemID
        {
            get
            {
                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                long tracestart = 0;
                if (Trace.ShouldTrace("get_CurrentItemID()", traceattrs, null, null))
                {
                    Trace.TraceEnter("get_CurrentItemID()", traceattrs, null, null);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    long retVal = hCurrentItemID;

                    string[] retargs = new string[] {"$return"};
                    object[] retargvals = new object[] {retVal};
                    if (Trace.ShouldTrace("get_CurrentItemID()", traceattrs, retargs, retargvals))
                    {
                        Trace.TraceLeave("get_CurrentItemID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), retargs, retargvals);
                    }
                    return retVal;
                }
                catch (Exception exception) {
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("get_CurrentItemID()", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("get_CurrentItemID()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
            }
            set
            {
                string[] args = new string[] {"value"};
                object[] argvals = new object[] {value};

                Tuple<string, string>[] traceattrs = {
                    new Tuple<string, string>("traceLevel", "3")
                };

                long tracestart = 0;
                if (Trace.ShouldTrace("set_CurrentItemID(Int64)", traceattrs, args, argvals))
                {
                    Trace.TraceEnter("set_CurrentItemID(Int64)", traceattrs, args, argvals);
                    tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // Stored as given; changing it after Load has no effect until the next
                    // LoadLists call sends it.
                    hCurrentItemID = value;
                }
                catch (Exception exception) {
                    string[] exceptionargs = new string[] {"$exception"};
                    object[] exceptionargvals = new object[] {exception};
                    if (Trace.ShouldTrace("set_CurrentItemID(Int64)", traceattrs, exceptionargs, exceptionargvals))
                    {
                        Trace.TraceLeave("set_CurrentItemID(Int64)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                    }
                    throw;
                }
                if (Trace.ShouldTrace("set_CurrentItemID(Int64)", traceattrs, null, null))
                {
                    Trace.TraceLeave("set_CurrentItemID(Int64)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }

            }
        }
        #endregion Properties (properties)
        #region Local Attributes

        /// <summary>
        /// The unlinked entry with the highest ID in the last response, or the only entry when the
        /// response has exactly one. Its rates seed new sub-items, and its opening and closing
        /// totals are the base for proportional closing values.
        /// </summary>
        private DTCInfo ThisDTI;
        /// <summary>
        /// The linked entry with the highest ID in the last response. It stays null until a
        /// response holds more than one entry and at least one of them carries a LinkedID, and
        /// btnAdd_Click and btnDelete_Click only handle linked sub-items when it is set and
        /// populated.
        /// </summary>
        private DTCInfo ThisLinkedDTI;
        /// <summary>
        /// Sub-items sent with every server call. They start empty, gain negative IDs when added
        /// here, and are replaced from each response by the remaining unlinked entries once ThisDTI
        /// has been taken off the top.
        /// </summary>
        private List<RenveFen.Data.DTCInfo> Items = new List<DTCInfo>();
        /// <summary>
        /// Linked sub-items. Each one's LinkedID points at the ID of an entry in Items, and IDs
        /// added or renumbered here count down from -10010 so they never clash with the Items range
        /// that counts down from -10.
        /// </summary>
        private List<RenveFen.Data.DTCInfo> LinkedItems = new List<DTCInfo>();
        /// <summary>
        /// Groups parsed from the response; a linked sub-item's name is built from one of these
        /// group names.
        /// </summary>
        private List<RenveFen.Data.CalculationGroup> ThisCalculationGroups;

        /// <summary>
        /// Copied from ThisCalculation.Editable in Workflow; it only gates whether btnAccept can
        /// become visible.
        /// </summary>
        private bool Editable;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DTCSplit()
        {
            // Errors during control creation go to Program.HandleError instead of escaping the
            // constructor, so the caller still gets a form object even when initialization failed
            // part way.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Load runs once when the dialog is first shown. The lock fields must be filled before
        /// DoRefresh, because LoadLists sends LockInfo in its first server call.
        /// </summary>
        private void DTCSplit_Load(object sender, EventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("DTCSplit_Load(Object, EventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("DTCSplit_Load(Object, EventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // The inner catch hands errors to Program.HandleError and swallows them, so the outer
            // trace catch only sees exceptions thrown by that handler itself; the form stays open
            // even if the first load fails.
            try
            {
                try
                {
                    //Populate the lock info out of the created GUID and the parameters.
                    LockInfo.LockID = CurrentLockID;
                    // The lock is described as a company-level lock keyed by CurrentCompanyID, not
                    // by the calculation or item ID.
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    // The screen name sent with the lock is "DTSplit", which differs from the
                    // class name.
                    LockInfo.Screen = "DTSplit";
                    //Refresh, since there's no autoload from dialog.
                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("DTCSplit_Load(Object, EventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("DTCSplit_Load(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("DTCSplit_Load(Object, EventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("DTCSplit_Load(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }
        #endregion

        #region StatusBaseForm implementation
        /// <summary>
        /// Always loads before drawing: PopulateGrid reads ThisCompany, ThisTaxPeriod and the grid
        /// data that LoadLists brings back, and it passes true so the Add and Delete buttons are
        /// reset. btnAdd_Click and btnDelete_Click call this after changing the lists so the server
        /// recomputes the rows.
        /// </summary>
        public override void DoRefresh()
        {
            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "1")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("DoRefresh()", traceattrs, null, null))
            {
                Trace.TraceEnter("DoRefresh()", traceattrs, null, null);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                //Load the lists.
                LoadLists();

                //Populate the grid.
                PopulateGrid(true);
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("DoRefresh()", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("DoRefresh()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("DoRefresh()", traceattrs, null, null))
            {
                Trace.TraceLeave("DoRefresh()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }


        /// <summary>
        /// Extends the base dictionary with two typed lists parsed from the reply, under the keys
        /// "DTInfos" and "CalculationGroups". LoadLists reads LocalData with exactly these keys and
        /// casts the values to List, so renaming a key here or there makes that lookup fail.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            string[] args = { "data" };
            object[] argvals = { data };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The base result is kept and added to, so whatever the base class puts in the
                // dictionary stays available alongside these two lists.
                Dictionary<string, object> ldat = base.ProcessUpdateLocalData(data);
                // The "dtil" element's children become DTCInfo objects; both unlinked and linked
                // entries arrive in this one list and LoadLists separates them by whether LinkedID
                // has a value.
                ldat["DTInfos"] = XmlHelpers.ParseAndCreateListFromXML<RenveFen.Data.DTCInfo>(data, "dtil");
                ldat["CalculationGroups"] = XmlHelpers.ParseAndCreateListFromXML<RenveFen.Data.CalculationGroup>(data, "cgl");
                

                string[] retargs = new string[] {"$return"};
                object[] retargvals = new object[] {ldat};
                if (Trace.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceattrs, retargs, retargvals))
                {
                    Trace.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), retargs, retargvals);
                }
                return ldat;

            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }

        }


        /// <summary>
        /// Adds per-row objects that the grid event handlers read back from Row.LocalData:
        /// "AddDelete" drives the toolbar buttons and "DTInfo" identifies which sub-item a row
        /// stands for.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            string[] args = { "rowIndex", "data" };
            object[] argvals = { rowIndex, data };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("ProcessRowLocalData(Int32, XPathNavigator)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // As in the update override, the base dictionary is kept and extended rather than
                // replaced.
                Dictionary<string, object> ldat = base.ProcessRowLocalData(rowIndex, data);

                // When a row has no XML, neither key is added; the handlers check ContainsKey
                // before reading, so such rows leave dtInfo or ad null.
                if (data != null)
                {
                    ldat["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);
                    ldat["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data, null);
                }

                string[] retargs = new string[] {"$return"};
                object[] retargvals = new object[] {ldat};
                if (Trace.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", traceattrs, retargs, retargvals))
                {
                    Trace.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), retargs, retargvals);
                }
                return ldat;

            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Posts the current in-memory Items and LinkedItems together with the lock and the user's
        /// roles, so edits made on the client go to the server and come back recomputed. It then
        /// rebuilds the fields from the reply and re-evaluates the toolbar through Workflow.
        /// </summary>
        private void LoadLists()
        {
            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("LoadLists()", traceattrs, null, null))
            {
                Trace.TraceEnter("LoadLists()", traceattrs, null, null);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // The reply is parsed before any field is read, because LocalData, ThisLock and
            // ThisCalculation are read right after it in this method and in Workflow.
            try
            {
                //Make the call and obtain the XML.
                ParseReceivedXML(Utils.ServerPostCall<string>("DTC/GetSplitXML", new Dictionary<string, object> {
                    { "CalcHeaderID", CurrentCalculationID },
                    { "DTCalculationItemID", CurrentItemID },
                    { "Items", Items.ToArray() },
                    { "LinkedItems", LinkedItems.ToArray() },
                    { "LockInfo", LockInfo },
                    { "Roles", Program.Roles }
                }));

                //Store the relevant values.
                LockInfo.LockID = ThisLock.ID;
                // dtis is the full list from the reply; sortedDTIs is reused, first for the
                // unlinked entries and then for the linked ones.
                List<RenveFen.Data.DTCInfo> dtis;
                List<RenveFen.Data.DTCInfo> sortedDTIs;
                // The key matches the one written by ProcessUpdateLocalData; the cast assumes that
                // override has run for this reply.
                dtis = (List<RenveFen.Data.DTCInfo>)LocalData["DTInfos"];
                // With exactly one entry it becomes ThisDTI whether or not it is linked, and Items
                // and LinkedItems keep their previous contents. For example, on the first load
                // both lists are empty, so they stay empty.
                if (dtis.Count == 1)
                {
                    ThisDTI = dtis[0];
                }
                else
                {
                    // Unlinked entries in descending ID order. For IDs 42, -10 and -20 the order
                    // is 42, -10, -20, so ThisDTI is 42 and Items becomes [-10, -20]. A positive
                    // ID always sorts ahead of the negative IDs given to new sub-items.
                    sortedDTIs = dtis.Where(d => !d.LinkedID.HasValue).OrderByDescending(d => d.ID).ToList();
                    if (sortedDTIs.Count > 0)
                    {
                        ThisDTI = sortedDTIs[0];
                        // GetRange copies the tail after the first entry into a new list, so Items
                        // holds new references from the reply and not the objects that were just
                        // sent.
                        Items = sortedDTIs.GetRange(1, sortedDTIs.Count - 1);
                    }

                    // The same split for linked entries. If the reply has no linked entries,
                    // ThisLinkedDTI and LinkedItems keep whatever they held before, which is null
                    // and an empty list when nothing linked has been received yet.
                    sortedDTIs = dtis.Where(d => d.LinkedID.HasValue).OrderByDescending(d => d.ID).ToList();
                    if (sortedDTIs.Count > 0)
                    {
                        ThisLinkedDTI = sortedDTIs[0];
                        LinkedItems = sortedDTIs.GetRange(1, sortedDTIs.Count - 1);
                    }
                }

                // The groups are refreshed on every load and read later when naming linked
                // sub-items.
                ThisCalculationGroups = (List<RenveFen.Data.CalculationGroup>)LocalData["CalculationGroups"];

                // Workflow runs after ThisCalculation is available from the parsed reply, because
                // it reads Editable and AllowAccept from it.
                Workflow();

            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("LoadLists()", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("LoadLists()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("LoadLists()", traceattrs, null, null))
            {
                Trace.TraceLeave("LoadLists()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Decides whether the Accept button is shown. It starts hidden and becomes visible only
        /// when the calculation is editable, AllowAccept holds true, and the user has the Preparer
        /// or the Approver role.
        /// </summary>
        private void Workflow()
        {
            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("Workflow()", traceattrs, null, null))
            {
                Trace.TraceEnter("Workflow()", traceattrs, null, null);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // Layout is suspended while the button's visibility changes, and the finally
                    // block resumes it even if reading ThisCalculation throws, so the tool strip
                    // is never left suspended.
                    tsMain.SuspendLayout();

                    //Default to false and check for allowance
                    btnAccept.Visible = false;

                    // Editable is stored on the form before the role checks read it.
                    Editable = ThisCalculation.Editable;

                    // AllowAccept is nullable, and a null value counts as not allowed: HasValue
                    // must be true before Value is read.
                    if (Program.Roles.Contains("Preparer") && Editable && ThisCalculation.AllowAccept.HasValue && ThisCalculation.AllowAccept.Value)
                    {
                        btnAccept.Visible = true;
                    }

                    if (Program.Roles.Contains("Approver") && Editable && ThisCalculation.AllowAccept.HasValue && ThisCalculation.AllowAccept.Value)
                    {
                        btnAccept.Visible = true;
                    }
                }
                finally
                {
                    // ResumeLayout with no argument also performs any pending layout, so the tool
                    // strip redraws with the new visibility at once.
                    tsMain.ResumeLayout();
                }
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("Workflow()", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("Workflow()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("Workflow()", traceattrs, null, null))
            {
                Trace.TraceLeave("Workflow()", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Sets the window title from ThisCompany and ThisTaxPeriod, then redraws dgvSplit through
        /// DrawGrid. When doRedraw is true the Add and Delete buttons are also disabled, because
        /// the previous selection no longer applies; dgvSplit_CurrentCellChanged enables them again
        /// once a cell with add or delete rights is selected.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            string[] args = { "doRedraw" };
            object[] argvals = { doRedraw };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("PopulateGrid(Boolean)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("PopulateGrid(Boolean)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // This replaces the title set in the designer, and it throws if ThisCompany or
                // ThisTaxPeriod has not been filled by the preceding load.
                this.Text = "DTC - Split Opening Balance - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]";

                // doRedraw is passed through, so DrawGrid and the button reset always agree on
                // whether this is a full redraw.
                DrawGrid(dgvSplit, doRedraw);

                if (doRedraw)
                {
                    btnAdd.Enabled = false;
                    btnDelete.Enabled = false;
                }
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("PopulateGrid(Boolean)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("PopulateGrid(Boolean)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("PopulateGrid(Boolean)", traceattrs, null, null))
            {
                Trace.TraceLeave("PopulateGrid(Boolean)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }
        #endregion

        /// <summary>
        /// Asks for a title, appends a new sub-item with a fresh negative ID to Items, and, when a
        /// populated linked entry exists, also appends a linked partner named after a calculation
        /// group. It then refreshes so the server returns the recomputed rows.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("btnAdd_Click(Object, EventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("btnAdd_Click(Object, EventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // The dialog's default text is empty, so it returns empty when the user enters
                    // nothing.
                    string title = DevExpress.XtraEditors.XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);

                    // An empty title, whether typed or returned on cancel, adds nothing and skips
                    // the refresh.
                    if (!string.IsNullOrEmpty(title))
                    {
                        // A new sub-item inherits both rates from ThisDTI; its amounts are left at
                        // their defaults until the user edits the row.
                        DTCInfo dti = new RenveFen.Data.DTCInfo()
                        {
                            Name = title,
                            OpeningRate = ThisDTI.OpeningRate,
                            ClosingRate = ThisDTI.ClosingRate
                        };
                        // New IDs are 10 below the smallest existing ID, and never above -10. For
                        // Items [-10, -20] the minimum is -20, which gives -30; with no items the
                        // start is 0, which gives -10.
                        long minID = Items.Count > 0 ? Items.Min(i => i.ID) : 0;
                        // A positive minimum is pulled back to 0, so with Items [5, 7] the new ID
                        // is -10 rather than -5. New IDs therefore stay in the negative range.
                        if (minID > 0) minID = 0;
                        minID -= 10;
                        dti.ID = minID;

                        Items.Add(dti);
                        
                        // Linked partners are only created when the last reply held a linked
                        // entry; IsPopulated is checked as well as null.
                        if (ThisLinkedDTI != null && ThisLinkedDTI.IsPopulated)
                        {
                            // The group name is taken from the row under the cursor, so Add
                            // depends on a current row whose LocalData was filled by
                            // ProcessRowLocalData.
                            Row row = dgvSplit.CurrentRow.Tag as Row;
                            DTCInfo dtInfo = null;
                            if (row.LocalData.ContainsKey("DTInfo")) dtInfo = row.LocalData["DTInfo"] as DTCInfo;
                            CalculationGroup cg = null;
                            // On a linked row the partner is named after that row's own group; on
                            // an unlinked row it takes the first group whose ID differs. For
                            // example, with groups 1 and 2 and an unlinked row in group 1, the
                            // partner is named after group 2.
                            if (dtInfo.LinkedID.HasValue)
                            {
                                cg = ThisCalculationGroups.Where(g => g.ID == row.CalculationGroup.Value).FirstOrDefault();
                            }
                            else
                            {
                                cg = ThisCalculationGroups.Where(g => g.ID != row.CalculationGroup.Value).FirstOrDefault();
                            }

                            DTCInfo linkedDTI = new RenveFen.Data.DTCInfo()
                            {
                                Name = title + " - " + cg.Name,
                                OpeningRate = ThisLinkedDTI.OpeningRate,
                                ClosingRate = ThisLinkedDTI.ClosingRate
                            };
                            // Linked IDs start from -10000 instead of 0. With no linked items the
                            // first one is -10010, the next -10020, which keeps them apart from
                            // Items IDs such as -10 or -20.
                            minID = LinkedItems.Count > 0 ? LinkedItems.Min(i => i.ID) : -10000;
                            // A positive minimum is reset to -10000, the same way the Items branch
                            // resets to 0.
                            if (minID > 0) minID = -10000;
                            minID -= 10;
                            linkedDTI.ID = minID;
                            // The partner points at the ID just given to the new sub-item;
                            // btnDelete_Click and the rename code in dgvSplit_CellValueChanged
                            // both find partners through this link.
                            linkedDTI.LinkedID = dti.ID;
                            LinkedItems.Add(linkedDTI);
                        }
                        // Refreshing sends the enlarged lists to the server, so the new rows only
                        // appear after the round trip.
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("btnAdd_Click(Object, EventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("btnAdd_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("btnAdd_Click(Object, EventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("btnAdd_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Removes the sub-item behind the current row, together with its linked partner, then
        /// renumbers what remains so that IDs stay dense before it refreshes.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("btnDelete_Click(Object, EventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("btnDelete_Click(Object, EventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // The delete proceeds on any answer other than No.
                    if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
                    {
                        // The row is read from the current row's Tag, so the delete acts on
                        // whichever row holds the cursor.
                        Row row = dgvSplit.CurrentRow.Tag as Row;
                        DTCInfo dtInfo = null;
                        if (row.LocalData.ContainsKey("DTInfo")) dtInfo = row.LocalData["DTInfo"] as DTCInfo;
                        DTCInfo itemToDelete = null;
                        // A linked row resolves to the sub-item it points at. Deleting either row
                        // of a pair therefore targets the same entry in Items.
                        if (!dtInfo.LinkedID.HasValue)
                        {
                            itemToDelete = Items.Where(i => i.ID == dtInfo.ID).FirstOrDefault();
                        }
                        else
                        {
                            // For a linked row, LinkedID holds the ID of the sub-item in Items, so
                            // matching on it finds the parent rather than the linked row itself.
                            itemToDelete = Items.Where(i => i.ID == dtInfo.LinkedID.Value).FirstOrDefault();
                        }

                        // Partners are removed only when a populated linked entry exists, matching
                        // the condition under which btnAdd_Click creates them.
                        if (ThisLinkedDTI != null && ThisLinkedDTI.IsPopulated)
                        {
                            //We have a linked item to remove that points to this item that we're about to delete. Search and delete the linked item.
                            LinkedItems.RemoveAll(i => i.LinkedID == itemToDelete.ID);
                        }

                        // Every entry with that ID is removed, so duplicates of the same ID would
                        // all go together.
                        Items.RemoveAll(i => i.ID == itemToDelete.ID);

                        // The remaining items are renumbered -10, -20, ... in list order so IDs
                        // stay dense for the next add. Each linked partner is looked up by the old
                        // ID before any ID changes, then pointed to the new one. Example: deleting -20
                        // from [-10, -20, -30] turns -30 into -20, and its partner's LinkedID
                        // follows.
                        long current = 0;
                        DTCInfo foundLinked;
                        List<DTCInfo> partners = Items.Select(it => LinkedItems.Where(li => li.LinkedID == it.ID).FirstOrDefault()).ToList();
                        for (int i = 0; i < Items.Count; i++)
                        {
                            DTCInfo item = Items[i];
                            foundLinked = partners[i];
                            current -= 10;
                            item.ID = current;
                            if (foundLinked != null)
                            {
                                foundLinked.LinkedID = item.ID;
                            }
                        }

                        // Linked items are renumbered separately from -10000, in list order. Three
                        // remaining partners become -10010, -10020 and -10030. Their LinkedID
                        // values were already set in the loop above, so this loop only changes
                        // their own IDs.
                        long currentLinked = -10000;
                        for (int i = 0; i < LinkedItems.Count; i++)
                        {
                            DTCInfo largs = LinkedItems[i];
                            currentLinked -= 10;
                            largs.ID = currentLinked;
                        }

                        // The refresh sends the renumbered lists to the server, which returns the
                        // grid without the deleted rows.
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("btnDelete_Click(Object, EventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("btnDelete_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("btnDelete_Click(Object, EventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("btnDelete_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Posts the final Items and LinkedItems with the lock to DTC/DoSplit. Unlike LoadLists it
        /// sends no roles. Only a post that does not throw sets OK and closes the dialog.
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("btnAccept_Click(Object, EventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("btnAccept_Click(Object, EventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    //Execute call
                    Utils.ServerPostCall<string>("DTC/DoSplit", new Dictionary<string, object> {
                        { "CalcHeaderID", CurrentCalculationID },
                        { "DTCalculationItemID", CurrentItemID },
                        { "Items", Items.ToArray() },
                        { "LinkedItems", LinkedItems.ToArray() },
                        { "LockInfo", LockInfo }
                    });

                    // DialogResult is set before Close, so a caller that opened this with
                    // ShowDialog sees OK only after the server call has returned without an
                    // exception.
                    DialogResult = DialogResult.OK;
                    Close();
                }
                catch (Exception ex)
                {
                    // If the post fails, the error is shown and the dialog stays open with the
                    // lists unchanged, so the user can try Accept again or cancel.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("btnAccept_Click(Object, EventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("btnAccept_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("btnAccept_Click(Object, EventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("btnAccept_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Closes without setting DialogResult, so the caller never sees OK from this path and
        /// nothing is posted to DoSplit.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("btnCancel_Click(Object, EventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                Close();
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("btnCancel_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("btnCancel_Click(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Accept is disabled while a cell is being edited, and dgvSplit_CellEndEdit enables it
        /// again. This only changes Enabled; whether the button is visible at all stays with
        /// Workflow.
        /// </summary>
        private void dgvSplit_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("dgvSplit_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("dgvSplit_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                btnAccept.Enabled = false;
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("dgvSplit_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("dgvSplit_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("dgvSplit_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("dgvSplit_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Enables Accept again after any edit ends, whether or not the value changed, and without
        /// looking at the role checks Workflow made.
        /// </summary>
        private void dgvSplit_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("dgvSplit_CellEndEdit(Object, DataGridViewCellEventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("dgvSplit_CellEndEdit(Object, DataGridViewCellEventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                btnAccept.Enabled = true;
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("dgvSplit_CellEndEdit(Object, DataGridViewCellEventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("dgvSplit_CellEndEdit(Object, DataGridViewCellEventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("dgvSplit_CellEndEdit(Object, DataGridViewCellEventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("dgvSplit_CellEndEdit(Object, DataGridViewCellEventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Copies an edited cell back into Items or LinkedItems, then reloads from the server so
        /// the grid shows the recomputed rows. Currency edits set amounts, and an opening edit also
        /// sets a proportional closing amount. Text edits rename the sub-item and its linked
        /// partner.
        /// </summary>
        private void dgvSplit_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("dgvSplit_CellValueChanged(Object, DataGridViewCellEventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("dgvSplit_CellValueChanged(Object, DataGridViewCellEventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // Redrawing is checked so that values written while the grid is being filled
                    // are not treated as user edits; without this guard each redraw would reload
                    // and redraw again.
                    if (!dgvSplit.Redrawing)
                    {
                        // The edited cell is read from the event's row and column, and its Tag
                        // must be a CellTag, because the cast throws otherwise.
                        DataGridViewCell cell = dgvSplit.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        CellTag tag = (CellTag)cell.Tag;
                        Row row = dgvSplit.CurrentRow.Tag as Row;

                        DTCInfo dtInfo = null;
                        // A row without "DTInfo" leaves dtInfo null, so the branches below that
                        // read LinkedID rely on every editable row having it.
                        if (row.LocalData.ContainsKey("DTInfo")) dtInfo = row.LocalData["DTInfo"] as DTCInfo;

                        //Let's get how many decimal places we're supposed to handle.
                        int decimalPlaces = Utils.ServerGetCall<int>("Global/GetDecimalPlaces", null);

                        if (tag.CellType == CellType.Currency)
                        {
                            //If money, find the item (the money cell's column index will tell us if it's opening vs closing). Then, calculate based on opening what closing was.
                            switch (cell.OwningColumn.Name)
                            {
                                // A closing amount is stored exactly as entered, with no
                                // proportion and no rounding. Unlinked rows update Items and
                                // linked rows update LinkedItems, and the loop stops at the first
                                // matching ID.
                                case "ClosingCA":
                                    if (!dtInfo.LinkedID.HasValue)
                                    {
                                        foreach (DTCInfo i in Items)
                                        {
                                            if (i.ID == dtInfo.ID) { i.ClosingCA = (decimal)cell.Value; break; }
                                        }
                                    }
                                    else
                                    {
                                        foreach (DTCInfo i in LinkedItems)
                                        {
                                            if (i.ID == dtInfo.ID) { i.ClosingCA = (decimal)cell.Value; break; }
                                        }
                                    }
                                    break;
                                // Same as ClosingCA but for the TB closing amount; only the field
                                // written differs.
                                case "ClosingTB":
                                    if (!dtInfo.LinkedID.HasValue)
                                    {
                                        foreach (DTCInfo i in Items)
                                        {
                                            if (i.ID == dtInfo.ID) { i.ClosingTB = (decimal)cell.Value; break; }
                                        }
                                    }
                                    else
                                    {
                                        foreach (DTCInfo i in LinkedItems)
                                        {
                                            if (i.ID == dtInfo.ID) { i.ClosingTB = (decimal)cell.Value; break; }
                                        }
                                    }
                                    break;
                                // An opening edit also derives the closing amount from ThisDTI's
                                // totals. For example, with ThisDTI.OpeningCA 1000 and ClosingCA
                                // 1200, entering 250 gives a proportion of 0.25 and a ClosingCA of
                                // 300, rounded to decimalPlaces.
                                case "OpeningCA":
                                    if (!dtInfo.LinkedID.HasValue)
                                    {
                                        foreach (DTCInfo i in Items)
                                        {
                                            if (i.ID == dtInfo.ID)
                                            {
                                                i.OpeningCA = (decimal)cell.Value;
                                                // When the total opening amount is zero, the
                                                // proportion is 0 instead of a division by zero, so
                                                // the closing amount becomes 0 whatever was entered.
                                                decimal proportion = ThisDTI.OpeningCA == 0 ? 0 : i.OpeningCA / ThisDTI.OpeningCA;
                                                i.ClosingCA = Math.Round(ThisDTI.ClosingCA * proportion, decimalPlaces);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (DTCInfo i in LinkedItems)
                                        {
                                            if (i.ID == dtInfo.ID)
                                            {
                                                i.OpeningCA = (decimal)cell.Value;
                                                // Linked rows scale against ThisLinkedDTI's totals,
                                                // not ThisDTI's, so each side of a pair is
                                                // proportioned within its own entry.
                                                decimal proportion = ThisLinkedDTI.OpeningCA == 0 ? 0 : i.OpeningCA / ThisLinkedDTI.OpeningCA;
                                                i.ClosingCA = Math.Round(ThisLinkedDTI.ClosingCA * proportion, decimalPlaces);
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                // The TB pair repeats the CA logic with ThisDTI's or
                                // ThisLinkedDTI's TB totals. For example, OpeningTB 400, ClosingTB
                                // 500 and an entered 100 give 125.
                                case "OpeningTB":
                                    if (!dtInfo.LinkedID.HasValue)
                                    {
                                        foreach (DTCInfo i in Items)
                                        {
                                            if (i.ID == dtInfo.ID)
                                            {
                                                i.OpeningTB = (decimal)cell.Value;
                                                decimal proportion = ThisDTI.OpeningTB == 0 ? 0 : i.OpeningTB / ThisDTI.OpeningTB;
                                                i.ClosingTB = Math.Round(ThisDTI.ClosingTB * proportion, decimalPlaces);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (DTCInfo i in LinkedItems)
                                        {
                                            if (i.ID == dtInfo.ID)
                                            {
                                                i.OpeningTB = (decimal)cell.Value;
                                                decimal proportion = ThisLinkedDTI.OpeningTB == 0 ? 0 : i.OpeningTB / ThisLinkedDTI.OpeningTB;
                                                i.ClosingTB = Math.Round(ThisLinkedDTI.ClosingTB * proportion, decimalPlaces);
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                // Currency cells in any other column change nothing here, but the
                                // reload below still runs.
                                default:
                                    break;
                            }
                        }
                        else if (tag.CellType == CellType.Text)
                        {
                            //If text, update the description per Item.
                            if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                            {
                                // Only non-empty text reaches this point; clearing a name cell
                                // leaves the stored name as it was.
                                string value = cell.Value.ToString();
                                // The sub-item is found by the row's own ID, or on a linked row
                                // by the ID of the sub-item it points to.
                                long parentID = dtInfo.LinkedID ?? dtInfo.ID;
                                // The sub-item in Items always takes the new name; the first match
                                // is used, and a missing match throws on the Name assignment,
                                // which the catch below reports.
                                Items.Where(i => i.ID == parentID).FirstOrDefault().Name = value;
                                //If the item clicked was the linked item, rename both. Otherwise, only rename the linked item if it exists. 
                                foreach (DTCInfo i in LinkedItems)
                                {
                                    if (i.LinkedID == parentID)
                                    {
                                        CalculationGroup cg = null;
                                        // The group is chosen the same way as in btnAdd_Click: the
                                        // row's own group for a linked row, otherwise the first
                                        // group with a different ID.
                                        if (dtInfo.LinkedID.HasValue)
                                        {

                                            cg = ThisCalculationGroups.Where(g => g.ID == row.CalculationGroup.Value).FirstOrDefault();
                                        }
                                        else
                                        {
                                            cg = ThisCalculationGroups.Where(g => g.ID != row.CalculationGroup.Value).FirstOrDefault();
                                        }
                                        // The partner's name is rebuilt as the new name plus " - "
                                        // plus the group name, and the loop stops at the first
                                        // partner that points at parentID.
                                        i.Name = value + " - " + cg.Name;
                                        break;
                                    }
                                }
                            }
                        }

                        // The reload runs after both currency and text edits, so the server's
                        // recomputed values replace what was just typed.
                        LoadLists();
                        PopulateGrid(true);
                    }
                }
                catch (Exception ex)
                {
                    // After reporting an error, the form tries to reload so the grid does not keep
                    // a half-applied edit; a failure during that reload is reported separately and
                    // does not escape the handler.
                    Program.HandleError(ex);
                    try
                    {
                        LoadLists();
                        PopulateGrid(true);
                    }
                    catch (Exception reloadEx)
                    {
                        Program.HandleError(reloadEx);
                    }
                }

            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("dgvSplit_CellValueChanged(Object, DataGridViewCellEventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("dgvSplit_CellValueChanged(Object, DataGridViewCellEventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("dgvSplit_CellValueChanged(Object, DataGridViewCellEventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("dgvSplit_CellValueChanged(Object, DataGridViewCellEventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Recomputes the Add and Delete buttons for the newly selected cell. Both are turned off
        /// first and turned back on only from the row's AddDelete flags, so moving to a row without
        /// rights always leaves them disabled.
        /// </summary>
        private void dgvSplit_CurrentCellChanged(object sender, EventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("dgvSplit_CurrentCellChanged(Object, EventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("dgvSplit_CurrentCellChanged(Object, EventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // During a redraw, current-cell changes are ignored and the buttons keep the
                    // state PopulateGrid gave them.
                    if (!dgvSplit.Redrawing)
                    {
                        // Disabling first means that any path below which does not enable a button
                        // leaves it off.
                        btnAdd.Enabled = false;
                        btnDelete.Enabled = false;

                        //Check if our selected row has add/delete allowance.
                        CellTag ct = (CellTag)dgvSplit.CurrentCell.Tag;
                        // Only cells whose tag carries an ItemID count as belonging to an item;
                        // cells with no tag, or with no ItemID, keep both buttons disabled.
                        if (ct != null && ct.ItemID.HasValue)
                        {
                            Row row = dgvSplit.CurrentRow.Tag as Row;

                            AddDelete ad = null;
                            if (row.LocalData.ContainsKey("AddDelete")) ad = row.LocalData["AddDelete"] as AddDelete;

                            // A missing or unpopulated AddDelete counts as no rights; otherwise
                            // Add and Delete are enabled independently from the two flags.
                            if (ad != null && ad.IsPopulated)
                            {
                                if (ad.Add) btnAdd.Enabled = true;
                                if (ad.Delete) btnDelete.Enabled = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }

            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("dgvSplit_CurrentCellChanged(Object, EventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("dgvSplit_CurrentCellChanged(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("dgvSplit_CurrentCellChanged(Object, EventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("dgvSplit_CurrentCellChanged(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Each selection change passes the grid to SetNumOp, which receives dgvSplit as its only
        /// argument.
        /// </summary>
        private void dgvSplit_SelectionChanged(object sender, EventArgs e)
        {
            string[] args = { "sender", "e" };
            object[] argvals = { sender, e };

            Tuple<string, string>[] traceattrs = {
                new Tuple<string, string>("traceLevel", "2")
            };

            long tracestart = 0;
            if (Trace.ShouldTrace("dgvSplit_SelectionChanged(Object, EventArgs)", traceattrs, args, argvals))
            {
                Trace.TraceEnter("dgvSplit_SelectionChanged(Object, EventArgs)", traceattrs, args, argvals);
                tracestart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Exceptions from SetNumOp are not handled here; they are traced and rethrown to
                // the caller of the event.
                SetNumOp(dgvSplit);
            }
            catch (Exception exception) {
                string[] exceptionargs = new string[] {"$exception"};
                object[] exceptionargvals = new object[] {exception};
                if (Trace.ShouldTrace("dgvSplit_SelectionChanged(Object, EventArgs)", traceattrs, exceptionargs, exceptionargvals))
                {
                    Trace.TraceLeave("dgvSplit_SelectionChanged(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionargs, exceptionargvals);
                }
                throw;
            }
            if (Trace.ShouldTrace("dgvSplit_SelectionChanged(Object, EventArgs)", traceattrs, null, null))
            {
                Trace.TraceLeave("dgvSplit_SelectionChanged(Object, EventArgs)", traceattrs, tracestart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }

        }
    }
}
