/*
 * Dialog for editing the opening carrying amount and tax base of one deferred tax calculation item
 * as a revaluation, prior year adjustment or intercompany transfer, and posting that adjustment to
 * the server. The caller sets the lock, company, calculation, item, currency flag and adjustment
 * type before the form loads. Load puts them into LockInfo, fetches the item through LoadLists and
 * then redraws through DoRefresh. Each grid edit updates the pending openings, re-posts them to
 * DTC/GetAdjustmentXML and redraws, so the grid shows values worked out by the server. Accept
 * gathers journal names, partly through journal dialogs, sends them with the edited openings to
 * DTC/DoAdjustment and closes with OK.
 */
using RenveFen.Client.Helpers.GridView;
using System;
using System.Diagnostics;
using System.Linq;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    public partial class DTCAdjustment : RenveFen.Client.Forms.Base.StatusBaseForm
    {
        /// <summary>
        /// One logger is shared by every instance. Each traced member calls ShouldTrace first, so
        /// TraceEnter and TraceLeave run only when the logger accepts the member name, its
        /// traceLevel tag and, where they are passed, the argument names and values.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DTCAdjustment));

        #region "Fields / Properties"
        /// <summary>
        /// Backing value of AdjustmentType. LoadLists posts it to the server, the setter and
        /// PopulateGrid choose window titles from it, and AcceptAdjustment chooses journal names
        /// and dialog presets from it.
        /// </summary>
        private RenveFen.Data.DTCOBAdjustType _adjustmentType;
        /// <summary>
        /// Lock identifier supplied by the caller. Load copies it into LockInfo.LockID, but after
        /// the first server reply LoadLists replaces LockInfo.LockID with ThisLock.ID, so this
        /// value only seeds the first request.
        /// </summary>
        public System.Guid CurrentLockID
        {
            get
            {
                // Properties trace at level 3, handlers and helpers at level 2 and DoRefresh at
                // level 1. traceStatus stays 0 unless entry was traced, and that start stamp is
                // the one TraceLeave receives on either exit path.
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace("get_CurrentLockID()", new[] {traceParams}))
                {
                    logger.TraceEnter("get_CurrentLockID()", new[] {traceParams});
                    traceStatus = Stopwatch.GetTimestamp();
                }

                System.Guid returnValue;

                try
                {
                    // A plain field read. The catch around it only traces the exception on leave
                    // and rethrows it unchanged, which is the same shape every traced member in
                    // this class follows.
                    returnValue = _CurrentLockID;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("get_CurrentLockID()", new[] {traceParams}, exceptionParams, exceptionValues))
                        logger.TraceLeave("get_CurrentLockID()", new[] {traceParams}, traceStatus,
                            Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }

                // The return value is traced under a null parameter name paired with the value in
                // returnValues, so the leave record shows what the getter returned.
                string returnParam = null;
                var returnValues = new object[] {returnValue};
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("get_CurrentLockID()", new[] {traceParams}, new[] {returnParam}, returnValues))
                    logger.TraceLeave("get_CurrentLockID()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

                return returnValue;
            }
            set
            {
                // Setter arguments are traced under the name "value". They are also handed to the
                // trace gate, so a filter on argument values can decide whether this particular
                // set is logged.
                var methodParams = new[] {nameof(value)};
                var methodValues = new object[] {value};
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace(
                    "set_CurrentLockID(Guid)",
                    new[] {traceParams}, methodParams, methodValues))
                {
                    logger.TraceEnter("set_CurrentLockID(Guid)", new[] {traceParams},
                        methodParams, methodValues);
                    traceStatus = Stopwatch.GetTimestamp();
                }

                try
                {
                    _CurrentLockID = value;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("set_CurrentLockID(Guid)", new[] {traceParams},
                        exceptionParams, exceptionValues))
                        logger.TraceLeave("set_CurrentLockID(Guid)", new[] {traceParams},
                            traceStatus, Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("set_CurrentLockID(Guid)", new[] {traceParams}))
                    logger.TraceLeave("set_CurrentLockID(Guid)", new[] {traceParams},
                        traceStatus, Stopwatch.GetTimestamp());
            }
        }

        /// <summary>
        /// Company the dialog works on. Load stores it in LockInfo.ItemID with CalculationType
        /// "Company", so the lock posted with every server call names the company, not the
        /// calculation item.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace("get_CurrentCompanyID()", new[] {traceParams}))
                {
                    logger.TraceEnter("get_CurrentCompanyID()", new[] {traceParams});
                    traceStatus = Stopwatch.GetTimestamp();
                }

                int returnValue;

                try
                {
                    returnValue = _CurrentCompanyID;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("get_CurrentCompanyID()", new[] {traceParams}, exceptionParams, exceptionValues))
                        logger.TraceLeave("get_CurrentCompanyID()", new[] {traceParams}, traceStatus,
                            Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }

                string returnParam = null;
                var returnValues = new object[] {returnValue};
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("get_CurrentCompanyID()", new[] {traceParams}, new[] {returnParam}, returnValues))
                    logger.TraceLeave("get_CurrentCompanyID()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

                return returnValue;
            }
            set
            {
                var methodParams = new[] {nameof(value)};
                var methodValues = new object[] {value};
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace(
                    "set_CurrentCompanyID(Int32)",
                    new[] {traceParams}, methodParams, methodValues))
                {
                    logger.TraceEnter("set_CurrentCompanyID(Int32)", new[] {traceParams},
                        methodParams, methodValues);
                    traceStatus = Stopwatch.GetTimestamp();
                }

                try
                {
                    _CurrentCompanyID = value;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("set_CurrentCompanyID(Int32)", new[] {traceParams},
                        exceptionParams, exceptionValues))
                        logger.TraceLeave("set_CurrentCompanyID(Int32)", new[] {traceParams},
                            traceStatus, Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("set_CurrentCompanyID(Int32)", new[] {traceParams}))
                    logger.TraceLeave("set_CurrentCompanyID(Int32)", new[] {traceParams},
                        traceStatus, Stopwatch.GetTimestamp());
            }
        }

        /// <summary>
        /// Calculation header. It is posted as CalcHeaderID to both DTC/GetAdjustmentXML and
        /// DTC/DoAdjustment.
        /// </summary>
        public int CurrentCalculationID
        {
            get
            {
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace("get_CurrentCalculationID()", new[] {traceParams}))
                {
                    logger.TraceEnter("get_CurrentCalculationID()", new[] {traceParams});
                    traceStatus = Stopwatch.GetTimestamp();
                }

                int returnValue;

                try
                {
                    returnValue = _CurrentCalculationID;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("get_CurrentCalculationID()", new[] {traceParams}, exceptionParams, exceptionValues))
                        logger.TraceLeave("get_CurrentCalculationID()", new[] {traceParams}, traceStatus,
                            Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }

                string returnParam = null;
                var returnValues = new object[] {returnValue};
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("get_CurrentCalculationID()", new[] {traceParams}, new[] {returnParam}, returnValues))
                    logger.TraceLeave("get_CurrentCalculationID()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

                return returnValue;
            }
            set
            {
                var methodParams = new[] {nameof(value)};
                var methodValues = new object[] {value};
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace(
                    "set_CurrentCalculationID(Int32)",
                    new[] {traceParams}, methodParams, methodValues))
                {
                    logger.TraceEnter("set_CurrentCalculationID(Int32)", new[] {traceParams},
                        methodParams, methodValues);
                    traceStatus = Stopwatch.GetTimestamp();
                }

                try
                {
                    _CurrentCalculationID = value;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("set_CurrentCalculationID(Int32)", new[] {traceParams},
                        exceptionParams, exceptionValues))
                        logger.TraceLeave("set_CurrentCalculationID(Int32)", new[] {traceParams},
                            traceStatus, Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("set_CurrentCalculationID(Int32)", new[] {traceParams}))
                    logger.TraceLeave("set_CurrentCalculationID(Int32)", new[] {traceParams},
                        traceStatus, Stopwatch.GetTimestamp());
            }
        }

        /// <summary>
        /// Item identifier posted as DTCalculationItemID when loading. Accepting posts ThisDTI.ID
        /// under that key instead, which is the item picked from the server's reply and not
        /// necessarily this value.
        /// </summary>
        public long CurrentItemID
        {
            get
            {
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace("get_CurrentItemID()", new[] {traceParams}))
                {
                    logger.TraceEnter("get_CurrentItemID()", new[] {traceParams});
                    traceStatus = Stopwatch.GetTimestamp();
                }

                long returnValue;

                try
                {
                    returnValue = _CurrentItemID;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("get_CurrentItemID()", new[] {traceParams}, exceptionParams, exceptionValues))
                        logger.TraceLeave("get_CurrentItemID()", new[] {traceParams}, traceStatus,
                            Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }

                string returnParam = null;
                var returnValues = new object[] {returnValue};
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("get_CurrentItemID()", new[] {traceParams}, new[] {returnParam}, returnValues))
                    logger.TraceLeave("get_CurrentItemID()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

                return returnValue;
            }
            set
            {
                var methodParams = new[] {nameof(value)};
                var methodValues = new object[] {value};
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace(
                    "set_CurrentItemID(Int64)",
                    new[] {traceParams}, methodParams, methodValues))
                {
                    logger.TraceEnter("set_CurrentItemID(Int64)", new[] {traceParams},
                        methodParams, methodValues);
                    traceStatus = Stopwatch.GetTimestamp();
                }

                try
                {
                    _CurrentItemID = value;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("set_CurrentItemID(Int64)", new[] {traceParams},
                        exceptionParams, exceptionValues))
                        logger.TraceLeave("set_CurrentItemID(Int64)", new[] {traceParams},
                            traceStatus, Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("set_CurrentItemID(Int64)", new[] {traceParams}))
                    logger.TraceLeave("set_CurrentItemID(Int64)", new[] {traceParams},
                        traceStatus, Stopwatch.GetTimestamp());
            }
        }

        /// <summary>
        /// When true, every opening balance read and written here uses the FC fields of DTCInfo
        /// (FCOpeningCA, FCOpeningTB) instead of OpeningCA and OpeningTB. It is posted as InFC when
        /// loading and as IsFC when accepting.
        /// </summary>
        public bool InFC
        {
            get
            {
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace("get_InFC()", new[] {traceParams}))
                {
                    logger.TraceEnter("get_InFC()", new[] {traceParams});
                    traceStatus = Stopwatch.GetTimestamp();
                }

                bool returnValue;

                try
                {
                    returnValue = _InFC;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("get_InFC()", new[] {traceParams}, exceptionParams, exceptionValues))
                        logger.TraceLeave("get_InFC()", new[] {traceParams}, traceStatus,
                            Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }

                string returnParam = null;
                var returnValues = new object[] {returnValue};
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("get_InFC()", new[] {traceParams}, new[] {returnParam}, returnValues))
                    logger.TraceLeave("get_InFC()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

                return returnValue;
            }
            set
            {
                var methodParams = new[] {nameof(value)};
                var methodValues = new object[] {value};
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace(
                    "set_InFC(Boolean)",
                    new[] {traceParams}, methodParams, methodValues))
                {
                    logger.TraceEnter("set_InFC(Boolean)", new[] {traceParams},
                        methodParams, methodValues);
                    traceStatus = Stopwatch.GetTimestamp();
                }

                try
                {
                    _InFC = value;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("set_InFC(Boolean)", new[] {traceParams},
                        exceptionParams, exceptionValues))
                        logger.TraceLeave("set_InFC(Boolean)", new[] {traceParams},
                            traceStatus, Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("set_InFC(Boolean)", new[] {traceParams}))
                    logger.TraceLeave("set_InFC(Boolean)", new[] {traceParams},
                        traceStatus, Stopwatch.GetTimestamp());
            }
        }

        /// <summary>
        /// Must be set before the form is shown, because Load's first LoadLists call already posts
        /// it. The setter sets a first title, and PopulateGrid later replaces that title with one
        /// that adds the company and tax period.
        /// </summary>
        public RenveFen.Data.DTCOBAdjustType AdjustmentType
        {
            get
            {
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace("get_AdjustmentType()", new[] {traceParams}))
                {
                    logger.TraceEnter("get_AdjustmentType()", new[] {traceParams});
                    traceStatus = Stopwatch.GetTimestamp();
                }

                RenveFen.Data.DTCOBAdjustType returnValue;

                try
                {
                    returnValue = this._adjustmentType;
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("get_AdjustmentType()", new[] {traceParams}, exceptionParams, exceptionValues))
                        logger.TraceLeave("get_AdjustmentType()", new[] {traceParams}, traceStatus,
                            Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                    throw;
                }

                string returnParam = null;
                var returnValues = new object[] {returnValue};
                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace("get_AdjustmentType()", new[] {traceParams}, new[] {returnParam}, returnValues))
                    logger.TraceLeave("get_AdjustmentType()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

                return returnValue;
            }
            set
            {
                var methodParams = new[] {nameof(value)};
                var methodValues = new object[] {value};
                var traceParams = new Tuple<string, string>("traceLevel", "3");
                var traceStatus = default(long);
                if (logger.ShouldTrace(
                    "set_AdjustmentType(DTCOBAdjustType)",
                    new[] {traceParams}, methodParams, methodValues))
                {
                    logger.TraceEnter("set_AdjustmentType(DTCOBAdjustType)", new[] {traceParams},
                        methodParams, methodValues);
                    traceStatus = Stopwatch.GetTimestamp();
                }

                try
                {
                    _adjustmentType = value;
                    // Each of the three types gets its own title. A value that matches none of
                    // them keeps the title set in InitializeComponent.
                    if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.Revaluation) this.Text = "Deferred Tax Calculation - Revaluation";
                    if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.PriorYearAdjustment) this.Text = "Deferred Tax Calculation - Prior Year Adjustment";
                    if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.Intercompany) this.Text = "Deferred Tax Calculation - Intercompany";
                }
                catch (System.Exception ex)
                {
                    var exceptionParams = new[] {"$exception"};
                    var exceptionValues = new object[] {ex};
                    traceParams = new Tuple<string, string>("traceLevel", "3");
                    if (logger.ShouldTrace("set_AdjustmentType(DTCOBAdjustType)", new[] {traceParams},
                        exceptionParams, exceptionValues))
                        logger.TraceLeave("set_AdjustmentType(DTCOBAdjustType)",
                            new[] {traceParams}, traceStatus, Stopwatch.GetTimestamp(), exceptionParams,
                            exceptionValues);

                    throw;
                }

                traceParams = new Tuple<string, string>("traceLevel", "3");
                if (logger.ShouldTrace(
                    "set_AdjustmentType(DTCOBAdjustType)", new[] {traceParams}))
                    logger.TraceLeave("set_AdjustmentType(DTCOBAdjustType)",
                        new[] {traceParams}, traceStatus, Stopwatch.GetTimestamp());
            }
        }

        /// <summary>
        /// _CurrentLockID through _InFC are backing stores for the traced properties above, and
        /// only those setters write them.
        /// </summary>
        private System.Guid _CurrentLockID;
        private int _CurrentCompanyID;
        private int _CurrentCalculationID;
        private long _CurrentItemID;
        private bool _InFC;
        /// <summary>
        /// The main calculation item, chosen by LoadLists from the server's list as the entry
        /// without a LinkedID. Load seeds the pending openings from it. AcceptAdjustment posts its
        /// ID and, in the older journal path, overwrites its opening fields in memory.
        /// </summary>
        private RenveFen.Data.DTCInfo ThisDTI;
        private RenveFen.Data.DTCInfo ThisLinkedDTI;
        /// <summary>
        /// Pending opening carrying amount and tax base. They start at 0, are seeded from ThisDTI
        /// on load and change when a numeric OpeningCA or OpeningTB cell is edited. Every LoadLists
        /// call posts them as OCA and OTB so the server can recalculate.
        /// </summary>
        private decimal newOpeningCA;
        private decimal newOpeningTB;
        /// <summary>
        /// Set by Workflow from ThisCalculation.Editable on every LoadLists. It decides, together
        /// with the user's roles, whether Accept is shown.
        /// </summary>
        private bool Editable;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Any exception while building the controls goes to Program.HandleError and the
        /// constructor still returns normally. A caller can therefore get a form whose controls are
        /// only partly created.
        /// </summary>
        public DTCAdjustment()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region "Form Events"

        /// <summary>
        /// Runs when the form first loads, and the order of its steps matters. LockInfo is filled
        /// before LoadLists because it is posted with the request. ThisDTI only exists after
        /// LoadLists, so the pending openings can only be seeded from it afterwards. The first
        /// request therefore posts OCA and OTB as 0, and DoRefresh then repeats the request with
        /// the seeded values.
        /// </summary>
        private void DTCAdjustment_Load(object sender, EventArgs e)
        {
            var methodParams = new[] {nameof(sender), nameof(e)};
            var methodValues = new object[] {sender, e};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("DTCAdjustment_Load(Object, EventArgs)", new[] {traceParams}, methodParams, methodValues))
            {
                logger.TraceEnter("DTCAdjustment_Load(Object, EventArgs)", new[] {traceParams}, methodParams, methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                // Errors in the load steps are reported through Program.HandleError and swallowed.
                // The outer catch only sees an exception that HandleError itself throws.
                try
                {
                    // The lock registered here is keyed on the company with screen "DTAdj".
                    // LoadLists posts this object and then takes the lock ID from ThisLock.
                    LockInfo.LockID = CurrentLockID;
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    LockInfo.Screen = "DTAdj";
                    LoadLists();
                    // Example: with InFC true and ThisDTI.FCOpeningCA = 1000 and FCOpeningTB =
                    // 800, the pending values become 1000 and 800 and the local currency fields
                    // are ignored.
                    if (InFC)
                    {
                        newOpeningCA = ThisDTI.FCOpeningCA;
                        newOpeningTB = ThisDTI.FCOpeningTB;
                    }
                    else
                    {
                        newOpeningCA = ThisDTI.OpeningCA;
                        newOpeningTB = ThisDTI.OpeningTB;
                    }

                    DoRefresh();
                }
                catch (System.Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("DTCAdjustment_Load(Object, EventArgs)", new[] {traceParams}, exceptionParams, exceptionValues))
                    logger.TraceLeave("DTCAdjustment_Load(Object, EventArgs)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("DTCAdjustment_Load(Object, EventArgs)", new[] {traceParams}))
                logger.TraceLeave("DTCAdjustment_Load(Object, EventArgs)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Public refresh: fetches fresh data with the current pending openings, then redraws the
        /// whole grid. LockInfo is changed only as far as LoadLists changes it.
        /// </summary>
        public override void DoRefresh()
        {
            var traceParams = new Tuple<string, string>("traceLevel", "1");
            var traceStatus = default(long);
            if (logger.ShouldTrace("DoRefresh()", new[] {traceParams}))
            {
                logger.TraceEnter("DoRefresh()", new[] {traceParams});
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                LoadLists();
                PopulateGrid(true);
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "1");
                if (logger.ShouldTrace("DoRefresh()", new[] {traceParams}, exceptionParams, exceptionValues))
                    logger.TraceLeave("DoRefresh()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "1");
            if (logger.ShouldTrace("DoRefresh()", new[] {traceParams}))
                logger.TraceLeave("DoRefresh()", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Adds the calculation items parsed from the server XML to the base local data under
        /// "DTInfos", the key LoadLists reads and casts to List&lt;DTCInfo&gt;. The items are
        /// parsed under the name "dtil". When data is null, only the base entries are returned.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, object>
            ProcessUpdateLocalData(System.Xml.XPath.XPathNavigator data)
        {
            var methodParams = new[] {nameof(data)};
            var methodValues = new object[] {data};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", new[] {traceParams}, methodParams,
                methodValues))
            {
                logger.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", new[] {traceParams}, methodParams,
                    methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            System.Collections.Generic.Dictionary<string, object> returnValue;

            try
            {
                var LocalDataCollection = base.ProcessUpdateLocalData(data);
                if (data != null)
                    LocalDataCollection["DTInfos"] =
                        Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<RenveFen.Data.DTCInfo>(data, "dtil");
                returnValue = LocalDataCollection;
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", new[] {traceParams}, exceptionParams,
                    exceptionValues))
                    logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            string returnParam = null;
            var returnValues = new object[] {returnValue};
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", new[] {traceParams}, new[] {returnParam}, returnValues))
                logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

            return returnValue;
        }

        /// <summary>
        /// Builds the local data for one grid row. The row XML is parsed twice: once as a DTCInfo
        /// stored under "DTInfo", and once as a Validate stored under "Validate". AcceptAdjustment
        /// reads "DTInfo" to get the edited openings, so that key exists only when row XML was
        /// given.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, object> ProcessRowLocalData(
            int rowIndex, System.Xml.XPath.XPathNavigator data)
        {
            var methodParams = new[] {nameof(rowIndex), nameof(data)};
            var methodValues = new object[] {rowIndex, data};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", new[] {traceParams}, methodParams,
                methodValues))
            {
                logger.TraceEnter("ProcessRowLocalData(Int32, XPathNavigator)", new[] {traceParams}, methodParams,
                    methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            System.Collections.Generic.Dictionary<string, object> returnValue;

            try
            {
                var localDataCollection = base.ProcessRowLocalData(rowIndex, data);
                if (data != null)
                {
                    localDataCollection["DTInfo"] =
                        Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.DTCInfo>(data);
                    localDataCollection["Validate"] =
                        Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.Validate>(data);
                }

                returnValue = localDataCollection;
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", new[] {traceParams}, exceptionParams,
                    exceptionValues))
                    logger.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            string returnParam = null;
            var returnValues = new object[] {returnValue};
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", new[] {traceParams}, new[] {returnParam}, returnValues))
                logger.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp(), new[] {returnParam}, returnValues);

            return returnValue;
        }

        #region "Data & Workflow"
        /// <summary>
        /// The central data round trip. It posts the calculation, item, currency flag, adjustment
        /// type, pending openings, lock and roles to DTC/GetAdjustmentXML and hands the returned
        /// string to ParseReceivedXML. Then LockInfo takes its lock ID from ThisLock, ThisDTI is
        /// chosen from the parsed list, and Workflow sets the Accept button. Load, refresh, every
        /// cell edit and every cancelled journal dialog go through here.
        /// </summary>
        private void LoadLists()
        {
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("LoadLists()", new[] {traceParams}))
            {
                logger.TraceEnter("LoadLists()", new[] {traceParams});
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("DTC/GetAdjustmentXML", new System.Collections.Generic.Dictionary<string, object>
                 {
                     {"CalcHeaderID", CurrentCalculationID},
                     {"DTCalculationItemID", CurrentItemID},
                     {"InFC", InFC},
                     {"AdjustmentType", _adjustmentType},
                     {"OCA", newOpeningCA},
                     {"OTB", newOpeningTB},
                     {"LockInfo", LockInfo},
                     {"Roles", Program.Roles}
                 }));
                // From here on, requests carry the lock held now, ThisLock.ID, not the
                // CurrentLockID the caller supplied.
                LockInfo.LockID = ThisLock.ID;
                var infoList = (System.Collections.Generic.List<RenveFen.Data.DTCInfo>) LocalData["DTInfos"];
                // A single entry becomes ThisDTI whether or not it has a LinkedID. With several
                // entries, each one without a LinkedID overwrites ThisDTI and each one with a
                // LinkedID overwrites ThisLinkedDTI, so the last of each kind wins. With none,
                // neither field changes, and on first load ThisDTI stays null.
                if (infoList.Count == 1)
                {
                    ThisDTI = infoList[0];
                }
                else
                {
                    foreach (var info in infoList)
                    {
                        if (!info.LinkedID.HasValue) ThisDTI = info;
                        else ThisLinkedDTI = info;
                    }
                }
                // Called on every load, so whether Accept is shown follows the latest
                // ThisCalculation.Editable and roles.
                Workflow();
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("LoadLists()", new[] {traceParams}, exceptionParams, exceptionValues))
                    logger.TraceLeave("LoadLists()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("LoadLists()", new[] {traceParams}))
                logger.TraceLeave("LoadLists()", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Decides whether Accept is shown. The button is hidden first and shown again only when
        /// ThisCalculation.Editable is true and Program.Roles contains "Preparer" or "Approver".
        /// Example: on an editable calculation, a user whose only role is "Reviewer" sees no Accept
        /// button, while a user with "Approver" does.
        /// </summary>
        private void Workflow()
        {
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("Workflow()", new[] {traceParams}))
            {
                logger.TraceEnter("Workflow()", new[] {traceParams});
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    // Tool strip layout is suspended while the button changes and resumed in the
                    // finally block, so it is resumed even if reading the calculation or the roles
                    // throws.
                    tsMain.SuspendLayout();

                    btnAccept.Visible = false;

                    Editable = false;

                    Editable = ThisCalculation.Editable;
                    if (Program.Roles.Contains("Preparer") && Editable)
                    {
                        btnAccept.Visible = true;
                    }

                    if (Program.Roles.Contains("Approver") && Editable)
                    {
                        btnAccept.Visible = true;
                    }
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("Workflow()", new[] {traceParams}, exceptionParams, exceptionValues))
                    logger.TraceLeave("Workflow()", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("Workflow()", new[] {traceParams}))
                logger.TraceLeave("Workflow()", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Sets a title that names the adjustment type, company and tax period, then draws the
        /// grid. Example: a prior year adjustment for a company named Alpha in a period described
        /// as FY1 gets the title "DTC - PYA - [Alpha - FY1]". Every call in this class passes true
        /// for doRedraw.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            var methodParams = new[] {nameof(doRedraw)};
            var methodValues = new object[] {doRedraw};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("PopulateGrid(Boolean)", new[] {traceParams}, methodParams, methodValues))
            {
                logger.TraceEnter("PopulateGrid(Boolean)", new[] {traceParams}, methodParams, methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.Revaluation) this.Text = "DTC - Revaluation - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]";
                if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.PriorYearAdjustment) this.Text = "DTC - PYA - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]";
                if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.Intercompany) this.Text = "DTC - IC - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]";
                DrawGrid(dgvAdjustment, doRedraw);
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("PopulateGrid(Boolean)", new[] {traceParams}, exceptionParams,
                    exceptionValues))
                    logger.TraceLeave("PopulateGrid(Boolean)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("PopulateGrid(Boolean)", new[] {traceParams}))
                logger.TraceLeave("PopulateGrid(Boolean)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }
        #endregion
        #region "Formatting"
        #endregion
        #region "Methods"

        /// <summary>
        /// Runs AcceptAdjustment and reports any failure through Program.HandleError. When it
        /// fails, the form stays open, because DialogResult and Close are only reached at the end
        /// of AcceptAdjustment.
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e)
        {
            var methodParams = new[] {nameof(sender), nameof(e)};
            var methodValues = new object[] {sender, e};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("btnAccept_Click(Object, EventArgs)", new[] {traceParams}, methodParams,
                methodValues))
            {
                logger.TraceEnter("btnAccept_Click(Object, EventArgs)", new[] {traceParams}, methodParams, methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    AcceptAdjustment();
                }
                catch (System.Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("btnAccept_Click(Object, EventArgs)", new[] {traceParams}, exceptionParams, exceptionValues))
                    logger.TraceLeave("btnAccept_Click(Object, EventArgs)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("btnAccept_Click(Object, EventArgs)", new[] {traceParams}))
                logger.TraceLeave("btnAccept_Click(Object, EventArgs)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Posts the adjustment described by the grid. It finds the row that carries the edited
        /// DTCInfo and returns quietly if there is none or it is not populated. It then builds
        /// journal names in one of two ways, chosen by ThisCalculation.NewJNMethodValid, posts to
        /// DTC/DoAdjustment and closes with OK. Cancelling any journal dialog reloads and redraws
        /// instead and leaves the form open. Exceptions are not caught here; btnAccept_Click
        /// handles them.
        /// </summary>
        private void AcceptAdjustment()
        {
            RenveFen.Data.Grid.Row row = null;
            // Stops at the first row whose Tag is a Grid.Row with at least one LocalData entry. If
            // there is no such row, row ends as the last Grid.Row seen, or null when no row is
            // tagged, and the checks below then return.
            foreach (System.Windows.Forms.DataGridViewRow gridRow in dgvAdjustment.Rows)
            {
                if (gridRow.Tag == null) continue;
                row = gridRow.Tag as RenveFen.Data.Grid.Row;
                if(row is null) continue;
                if (row.LocalData.Count > 0) break;
            }

            if ((row == null)) return;

            RenveFen.Data.DTCInfo tDTI = null;
            if (row.LocalData.ContainsKey("DTInfo")) tDTI = row.LocalData["DTInfo"] as RenveFen.Data.DTCInfo;
            // When there is no DTCInfo, or it is not populated, the method returns without
            // posting, without a message and without closing the form.
            if (object.ReferenceEquals(tDTI, null)) return;
            if (!tDTI.IsPopulated) return;
            // New journal method: the user only picks credit journals. Names and debit sides are
            // preset here, and the name and debit fields are posted as empty strings.
            if (ThisCalculation.NewJNMethodValid)
            {
                RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCNewJournalDetails form = new DTCNewJournalDetails() {AdjustmentType = _adjustmentType};

                // Presets the first dialog by type. Revaluation and prior year adjustment credit
                // the deferred tax income statement, and intercompany credits an intercompany
                // journal. The switch has no default, so any other type leaves the name and credit
                // journal unset.
                switch (_adjustmentType)
                {
                    case RenveFen.Data.DTCOBAdjustType.Revaluation:
                        form.SetName("Revaluation");
                        form.SetCreditJournal("Deferred tax income statement");
                        break;
                    case RenveFen.Data.DTCOBAdjustType.PriorYearAdjustment:
                        form.SetName("Prior year adjustment");
                        form.SetCreditJournal("Deferred tax income statement");
                        break;
                    case RenveFen.Data.DTCOBAdjustType.Intercompany:
                        form.SetName("Intercompany transfer of deferred tax");
                        form.SetCreditJournal("Intercompany");
                        break;
                } 
                form.SetDebitJournal("Deferred tax balance sheet");

                // Any result other than OK drops the edit: LoadLists and PopulateGrid restore the
                // server's state, and the method returns before anything is posted.
                if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                {
                    LoadLists();
                    PopulateGrid(true);
                    return;
                }
                // Only the credit side the user chose is kept from this dialog. It is posted as
                // AdjCRJournal.
                var adjCRJournal = form.CRDisplayText;

                // The row's own default journal is used for the deferred tax side without asking.
                // Only when it is null or empty is the same dialog instance shown a second time,
                // preset for the standing journal.
                var dtJournal = tDTI.DefaultJournal;
                if (string.IsNullOrEmpty(dtJournal))
                {
                    form.SetName("Deferred tax - standing journal");
                    form.SetDebitJournal("Deferred tax balance sheet");
                    form.SetCreditJournal("Deferred tax income statement");

                    if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                    {
                        LoadLists();
                        PopulateGrid(true);
                        return;
                    }
                    // The standing journal's credit choice is posted as DTCRJournal. Its name and
                    // debit side are posted empty, like those of the adjustment journal.
                    dtJournal = form.CRDisplayText;
                }

                // The posted openings come from the edited row's DTCInfo, FC or local by InFC,
                // while the item ID comes from ThisDTI.
                var nOCA = default(decimal);
                var nOTB = default(decimal);
                if (InFC)
                {
                    nOCA = tDTI.FCOpeningCA;
                    nOTB = tDTI.FCOpeningTB;
                }
                else
                {
                    nOCA = tDTI.OpeningCA;
                    nOTB = tDTI.OpeningTB;
                }
                // The returned string is not used. If this call throws, the exception reaches
                // btnAccept_Click and the form stays open.
                Helpers.Utils.ServerPostCall<string>("DTC/DoAdjustment", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "CalcHeaderID", CurrentCalculationID },
                    { "DTCalculationItemID", ThisDTI.ID },
                    { "IsFC", InFC },
                    { "OCA", nOCA },
                    { "OTB", nOTB },
                    { "AdjJournal", string.Empty },
                    { "AdjDRJournal", string.Empty },
                    { "AdjCRJournal", adjCRJournal },
                    { "DTJournal", string.Empty },
                    { "DTDRJournal", string.Empty },
                    { "DTCRJournal", dtJournal },
                    { "AdjustmentType", _adjustmentType },
                    { "LockInfo", LockInfo }
                });

            }
            else
            {
                // Older journal path: works out the change in deferred tax that the new openings
                // cause. OExDT is GetDT on ThisDTI's current openings. Those openings are then
                // overwritten in memory with the row's values, and OInDT is GetDT on the new ones.
                // Both use ThisDTI.OpeningRate.
                decimal OExDT= default;
                decimal OInDT= default;
                if (InFC)
                {
                    OExDT = RenveFen.Data.DTCInfo.GetDT(ThisDTI.FCOpeningCA,ThisDTI.FCOpeningTB,ThisDTI.OpeningRate);
                    // ThisDTI is written before any dialog is shown. If a dialog is later
                    // cancelled, the LoadLists that follows reassigns ThisDTI from the reloaded
                    // list.
                    ThisDTI.FCOpeningCA = tDTI.FCOpeningCA;
                    ThisDTI.FCOpeningTB = tDTI.FCOpeningTB;
                    OInDT = RenveFen.Data.DTCInfo.GetDT(ThisDTI.FCOpeningCA,ThisDTI.FCOpeningTB,ThisDTI.OpeningRate);
                }
                else
                {
                    OExDT = RenveFen.Data.DTCInfo.GetDT(ThisDTI.OpeningCA,ThisDTI.OpeningTB,ThisDTI.OpeningRate);
                    ThisDTI.OpeningCA = tDTI.OpeningCA;
                    ThisDTI.OpeningTB = tDTI.OpeningTB;
                    OInDT = RenveFen.Data.DTCInfo.GetDT(ThisDTI.OpeningCA,ThisDTI.OpeningTB,ThisDTI.OpeningRate);
                }

                // Example: if GetDT gives 200 for the old openings and 260 for the new ones, amt
                // is 60. That is the amount shown for the adjustment journal, and dtJournalAmt
                // below becomes -60.
                var amt = OInDT - OExDT;

                var adjJournal = string.Empty;
                // Journal name by adjustment type. Any other type leaves it empty.
                if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.Revaluation) adjJournal = "Revaluation";
                if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.PriorYearAdjustment) adjJournal = "Prior year adjustment";
                if (_adjustmentType == RenveFen.Data.DTCOBAdjustType.Intercompany) adjJournal = "Intercompany transfer of deferred tax";
                var adjDRJournal = "Deferred tax balance sheet";
                // The credit side defaults to the edited row's DefaultJournal. Only when that is
                // null or empty is the dialog shown, preset with the name, debit side, income
                // statement credit and amt. All three names are then taken from what the user
                // chose.
                var adjCRJournal = tDTI.DefaultJournal;
                if (string.IsNullOrEmpty(adjCRJournal))
                {
                    RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCJournalDetails form = new DTCJournalDetails();

                    form.SetName(adjJournal);
                    form.SetDebitJournal(adjDRJournal);
                    form.SetCreditJournal("Deferred tax income statement");
                    form.SetAmount(amt);

                    if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                    {
                        LoadLists();
                        PopulateGrid(true);
                        return;
                    }

                    adjJournal = form.JournalName;
                    adjDRJournal = form.DRDisplayText;
                    adjCRJournal = form.CRDisplayText;
                }

                // The standing journal reverses the adjustment: multiplying by minus one turns 60
                // into -60, and 0 stays 0.
                var dtJournalAmt = decimal.MinusOne * amt;

                var dtJournal = "Deferred tax - standing journal";
                var dtDRJournal = "Deferred tax balance sheet";
                var dtJournalDefault = "Deferred tax income statement";
                // This check reads ThisDTI.DefaultJournal, not the row's DefaultJournal used
                // above. When a default is present, it becomes the credit side, the standing
                // journal name and debit side keep their presets, and the dialog is skipped.
                if (!string.IsNullOrEmpty(ThisDTI.DefaultJournal)) dtJournalDefault = ThisDTI.DefaultJournal;
                else
                {
                    RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCJournalDetails form = new RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCJournalDetails();
                    form.SetName(dtJournal);         
                    form.SetDebitJournal(dtDRJournal);
                    form.SetCreditJournal(dtJournalDefault);
                    form.SetAmount(dtJournalAmt);

                    // Cancelling here also drops the adjustment journal already chosen above,
                    // because nothing has been posted yet.
                    if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                    {
                        LoadLists();
                        PopulateGrid(true);
                        return;
                    }

                    dtJournal = form.JournalName;
                    dtDRJournal = form.DRDisplayText;
                    dtJournalDefault = form.CRDisplayText;
                }
                // The posted openings again come from the row's DTCInfo. ThisDTI's fields were
                // already set to the same values above, so both sources give the same numbers
                // here.
                var nOCA2 = default(decimal);
                var nOTB2 = default(decimal);
                if (InFC)
                {
                    nOCA2 = tDTI.FCOpeningCA;
                    nOTB2 = tDTI.FCOpeningTB;
                }
                else
                {
                    nOCA2 = tDTI.OpeningCA;
                    nOTB2 = tDTI.OpeningTB;
                }
                // Unlike the new journal method, this posts every journal name and both debit
                // sides.
                Helpers.Utils.ServerPostCall<string>("DTC/DoAdjustment", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "CalcHeaderID", CurrentCalculationID },
                    { "DTCalculationItemID", ThisDTI.ID },
                    { "IsFC", InFC },
                    { "OCA", nOCA2 },
                    { "OTB", nOTB2 },
                    { "AdjJournal", adjJournal },
                    { "AdjDRJournal", adjDRJournal },
                    { "AdjCRJournal", adjCRJournal },
                    { "DTJournal", dtJournal },
                    { "DTDRJournal", dtDRJournal },
                    { "DTCRJournal", dtJournalDefault },
                    { "AdjustmentType", _adjustmentType },
                    { "LockInfo", LockInfo }
                });

            }
            
            // Reached only after a post. Setting DialogResult to OK lets the caller tell an
            // accepted adjustment apart from a cancel or a plain close.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes without setting DialogResult and without calling DTC/DoAdjustment. Pending
        /// openings edited in the grid are dropped with the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            var methodParams = new[] {nameof(sender), nameof(e)};
            var methodValues = new object[] {sender, e};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("btnCancel_Click(Object, EventArgs)", new[] {traceParams}, methodParams,
                methodValues))
            {
                logger.TraceEnter("btnCancel_Click(Object, EventArgs)", new[] {traceParams}, methodParams, methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                Close();
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("btnCancel_Click(Object, EventArgs)", new[] {traceParams}, exceptionParams, exceptionValues))
                    logger.TraceLeave("btnCancel_Click(Object, EventArgs)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("btnCancel_Click(Object, EventArgs)", new[] {traceParams}))
                logger.TraceLeave("btnCancel_Click(Object, EventArgs)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Accept is disabled while a cell is in edit mode and enabled again in
        /// dgvAdjustment_CellEndEdit, so an uncommitted value cannot be accepted. This changes only
        /// Enabled, never Visible, which Workflow controls.
        /// </summary>
        private void dgvAdjustment_CellBeginEdit(object sender,
            System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            var methodParams = new[] {nameof(sender), nameof(e)};
            var methodValues = new object[] {sender, e};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("dgvAdjustment_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", new[] {traceParams}, methodParams,
                methodValues))
            {
                logger.TraceEnter("dgvAdjustment_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", new[] {traceParams}, methodParams,
                    methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                btnAccept.Enabled = false;
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("dgvAdjustment_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", new[] {traceParams}, exceptionParams,
                    exceptionValues))
                    logger.TraceLeave("dgvAdjustment_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("dgvAdjustment_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", new[] {traceParams}))
                logger.TraceLeave("dgvAdjustment_CellBeginEdit(Object, DataGridViewCellCancelEventArgs)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Enables Accept again once editing ends, whether or not the value changed.
        /// </summary>
        private void dgvAdjustment_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            var methodParams = new[] {nameof(sender), nameof(e)};
            var methodValues = new object[] {sender, e};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("dgvAdjustment_CellEndEdit(Object, DataGridViewCellEventArgs)", new[] {traceParams}, methodParams,
                methodValues))
            {
                logger.TraceEnter("dgvAdjustment_CellEndEdit(Object, DataGridViewCellEventArgs)", new[] {traceParams}, methodParams,
                    methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                btnAccept.Enabled = true;
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("dgvAdjustment_CellEndEdit(Object, DataGridViewCellEventArgs)", new[] {traceParams}, exceptionParams,
                    exceptionValues))
                    logger.TraceLeave("dgvAdjustment_CellEndEdit(Object, DataGridViewCellEventArgs)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("dgvAdjustment_CellEndEdit(Object, DataGridViewCellEventArgs)", new[] {traceParams}))
                logger.TraceLeave("dgvAdjustment_CellEndEdit(Object, DataGridViewCellEventArgs)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Turns a user edit into a server recalculation. Changes made while the grid reports
        /// Redrawing are ignored, so only changes outside a redraw lead to a reload. A numeric cell
        /// in the OpeningCA or OpeningTB column becomes the new pending value. Any other cell
        /// change still reloads, with the pending values unchanged. Example: typing 1500 into
        /// OpeningCA sets newOpeningCA to 1500, LoadLists posts OCA = 1500 with the old OTB, and
        /// the grid is redrawn from the reply.
        /// </summary>
        private void dgvAdjustment_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var methodParams = new[] {nameof(sender), nameof(e)};
            var methodValues = new object[] {sender, e};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("dgvAdjustment_CellValueChanged(Object, CellValueChangedEventArgs)", new[] {traceParams}, methodParams,
                methodValues))
            {
                logger.TraceEnter("dgvAdjustment_CellValueChanged(Object, CellValueChangedEventArgs)", new[] {traceParams},
                    methodParams, methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    if (!dgvAdjustment.Redrawing)
                    {
                        var cell = dgvAdjustment.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        // The cast throws if the cell's Tag is not a CellTag, and a null Tag fails
                        // on the next line. The inner catch then reports the error and reloads.
                        var ct = (RenveFen.Data.CellTag) cell.Tag;
                        if (ct.CellType == RenveFen.Data.CellType.Numeric)
                        {
                            switch (dgvAdjustment.Columns[cell.ColumnIndex].Name)
                            {
                                case "OpeningCA":
                                    // Unboxing to decimal needs the cell to hold a boxed decimal.
                                    // Any other value type throws InvalidCastException, which is
                                    // handled like any other error below.
                                    newOpeningCA = (decimal) cell.Value;
                                    break;
                                case "OpeningTB":
                                    newOpeningTB = (decimal) cell.Value;
                                    break;
                            }
                        }

                        // Reloading after every change keeps the grid's derived figures in line
                        // with what the server works out from the pending openings.
                        LoadLists();
                        PopulateGrid(true);
                    }
                }
                catch (System.Exception ex)
                {
                    // After an error the grid is reloaded so it shows the server's state again. If
                    // that reload also fails, its exception is logged.
                    Program.HandleError(ex);
                    try
                    {
                        LoadLists();
                        PopulateGrid(true);
                    }
                    catch (System.Exception reloadEx)
                    {
                        logger.Error(reloadEx);
                    }
                }
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("dgvAdjustment_CellValueChanged(Object, CellValueChangedEventArgs)", new[] {traceParams},
                    exceptionParams, exceptionValues))
                    logger.TraceLeave("dgvAdjustment_CellValueChanged(Object, CellValueChangedEventArgs)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("dgvAdjustment_CellValueChanged(Object, CellValueChangedEventArgs)", new[] {traceParams}))
                logger.TraceLeave("dgvAdjustment_CellValueChanged(Object, CellValueChangedEventArgs)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        private void dgvAdjustment_SelectionChanged(object sender, EventArgs e)
        {
            var methodParams = new[] {nameof(sender), nameof(e)};
            var methodValues = new object[] {sender, e};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("dgvAdjustment_SelectionChanged(Object, EventArgs)", new[] {traceParams},
                methodParams, methodValues))
            {
                logger.TraceEnter("dgvAdjustment_SelectionChanged(Object, EventArgs)", new[] {traceParams},
                    methodParams, methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                // Each change of the selected cells passes the grid to SetNumOp. Nothing else in
                // this class depends on the selection.
                SetNumOp(dgvAdjustment);
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("dgvAdjustment_SelectionChanged(Object, EventArgs)", new[] {traceParams},
                    exceptionParams, exceptionValues))
                    logger.TraceLeave("dgvAdjustment_SelectionChanged(Object, EventArgs)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("dgvAdjustment_SelectionChanged(Object, EventArgs)", new[] {traceParams}))
                logger.TraceLeave("dgvAdjustment_SelectionChanged(Object, EventArgs)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }

        #endregion
        #region "ComboBox Events"
        #endregion

        #endregion

        /// <summary>
        /// Disposes the designer's component container only when disposing is true, that is when
        /// called from Dispose and not from a finalizer. It then always passes disposing on to the
        /// base form's Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            var methodParams = new[] {nameof(disposing)};
            var methodValues = new object[] {disposing};
            var traceParams = new Tuple<string, string>("traceLevel", "2");
            var traceStatus = default(long);
            if (logger.ShouldTrace("Dispose(Boolean)", new[] {traceParams}, methodParams, methodValues))
            {
                logger.TraceEnter("Dispose(Boolean)", new[] {traceParams}, methodParams, methodValues);
                traceStatus = Stopwatch.GetTimestamp();
            }

            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
            catch (System.Exception ex)
            {
                var exceptionParams = new[] {"$exception"};
                var exceptionValues = new object[] {ex};
                traceParams = new Tuple<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("Dispose(Boolean)", new[] {traceParams}, exceptionParams, exceptionValues))
                    logger.TraceLeave("Dispose(Boolean)", new[] {traceParams}, traceStatus,
                        Stopwatch.GetTimestamp(), exceptionParams, exceptionValues);

                throw;
            }
            traceParams = new Tuple<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("Dispose(Boolean)", new[] {traceParams}))
                logger.TraceLeave("Dispose(Boolean)", new[] {traceParams}, traceStatus,
                    Stopwatch.GetTimestamp());
        }
    }
}
