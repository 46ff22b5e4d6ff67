/*
 * Re-resolves stored comments against freshly rendered calculation grids, makes each comment's
 * item ID, meta address and section match the cell it lands on, and saves it back. Clicking the
 * start button fetches a map of tax period IDs to calc type names, then fetches each period's
 * comments and hands them to ProcessTaxPeriod. For each accepted calc type, ProcessTaxPeriod
 * requests the calc's XML, parses and draws it into the single shared grid, and looks every
 * comment up in the resulting address table. Each parse redraws that same grid, so coordinates
 * from a lookup only hold until the next parse. Running counters kept as instance fields feed the
 * progress bars, labels and log box, and each method other than the constructor is wrapped in the
 * same trace-and-rethrow pattern.
 */
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Comments;
using static RenveFen.Client.Helpers.Utils;


namespace RenveFen.Client.Forms.Comments
{
    /// <summary>
    /// Keeps the run counters as instance fields so that button1_Click and ProcessTaxPeriod, which
    /// it calls once per tax period, update the same totals. The form also owns the one grid that
    /// every calc XML is drawn into.
    /// </summary>
    public class ReAddressLegacyComments : XtraForm
    {

        /// <summary>
        /// One static logger for the type, shared by every instance. Each method passes its own
        /// signature string and a trace level of "1" or "2" to ShouldTrace, so tracing can be
        /// filtered per method and level.
        /// </summary>
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ReAddressLegacyCommentsTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ReAddressLegacyComments));

        /// <summary>
        /// Despite their names, totalCalcsProcessed and totalCalcsToProcess count tax periods, that
        /// is, entries of the population map. totalTemplatesProcessed counts calc names visited,
        /// including the ones the calc-type filter skips.
        /// </summary>
        int totalCalcsProcessed = 0;
        int totalCalcsToProcess = 0;
        int totalTemplatesProcessed = 0;
        /// <summary>
        /// Incremented once per comment examined. It rises before the missed-percentage division,
        /// so that division never divides by zero.
        /// </summary>
        int totalCommentsProcessed = 0;
        int totalCommentsMissed = 0;
        /// <summary>
        /// Sum of the per-period durations in seconds, shown as elapsed minutes after each period.
        /// </summary>
        double totalSecondsElappsed = 0;

        /// <summary>
        /// Counts comments whose ItemID was changed to match their cell, and comments whose
        /// MetaAddress differed from the cell metadata before being overwritten.
        /// </summary>
        int itemIDsReasigned = 0;
        int metaResigned = 0;

        /// <summary>
        /// Set only by ParseReceivedXML, and only when the XML has a /u/d node. If a later XML
        /// lacks that node, both fields keep the values from the earlier parse.
        /// </summary>
        private string LocalDataXML;
        private Dictionary<string, object> LocalData;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBox1;
        /// <summary>
        /// The single grid every parsed calc is drawn into. Address-table coordinates index its
        /// Rows and Cells directly.
        /// </summary>
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView addrGrid;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;


        public ReAddressLegacyComments()
        {
            // Builds the controls and wires the Load and button Click handlers. No processing
            // happens until the start button is clicked.
            InitializeComponent();
        }

        /// <summary>
        /// Apart from tracing the body is empty, so loading the form does no work.
        /// </summary>
        private void ReAddressLegacyComments_Load(object sender, EventArgs e)
        {
            // Packs argument names and values and asks ShouldTrace whether this method at this
            // level is traced. Only then does it log entry and take a Stopwatch timestamp;
            // __InternalMethod1 stays 0 when tracing is off, and the TraceLeave calls below
            // receive it as the start time.
            object[] _ = { sender, e }; string[] __ = { "sender", "e" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("ReAddressLegacyComments_Load(Object, EventArgs)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("ReAddressLegacyComments_Load(Object, EventArgs)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            try
            {
            }
            catch (Exception _exception)
            {
                // On any exception the exception itself is traced as the leave value. It is then
                // rethrown with a bare throw, so the caller sees the original stack trace.
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ReAddressLegacyComments_Load(Object, EventArgs)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ReAddressLegacyComments_Load(Object, EventArgs)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            // Normal exit traces leave with no values for a void method. Methods that return a
            // value pass it as a single unnamed entry instead.
            if (ReAddressLegacyCommentsTracer.ShouldTrace("ReAddressLegacyComments_Load(Object, EventArgs)", ___traceLevels, (string[])null, (object[])null)) { ReAddressLegacyCommentsTracer.TraceLeave("ReAddressLegacyComments_Load(Object, EventArgs)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null); }
        }


        /// <summary>
        /// Fetches the map of tax period IDs to calc type names that button1_Click iterates in the
        /// dictionary's enumeration order.
        /// </summary>
        public Dictionary<int, List<string>> GetCalcCommentPopulation()
        {
            object[] _ = null; string[] __ = null; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "1") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("GetCalcCommentPopulation()", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("GetCalcCommentPopulation()", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }


            Dictionary<int, List<string>> retval;

            try
            {

                // The server result on the next statement replaces this empty dictionary. The
                // request sends TaxPeriodID 0 and expects keys that are later passed on as tax
                // period IDs.
                retval = new Dictionary<int, List<string>>();

                //get a laundry list of calcs with comments
                retval = ServerPostCall<Dictionary<int, List<string>>>("Comments/GetCommentsPopulationKeys", new Dictionary<string, object>
                {
                    { "TaxPeriodID", 0 }
                });


            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("GetCalcCommentPopulation()", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("GetCalcCommentPopulation()", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            string[] __returnNames = { null }; object[] __returnValues = { retval }; if (ReAddressLegacyCommentsTracer.ShouldTrace("GetCalcCommentPopulation()", ___traceLevels, __returnNames, __returnValues)) { ReAddressLegacyCommentsTracer.TraceLeave("GetCalcCommentPopulation()", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __returnNames, __returnValues); }
            // Returns whatever the server call produced. If the call throws, the exception is
            // traced and rethrown before button1_Click starts any processing.
            return retval;
        }


        /// <summary>
        /// calcs is the period's list of calc type names, and calcComments holds all of its
        /// non-Workbook comments, which are filtered per calc below. Each calc's XML is drawn into
        /// addrGrid before its comments are looked up, so lookups and saves for one calc finish
        /// before the grid is redrawn for the next.
        /// </summary>
        public void ProcessTaxPeriod(int taxPeriodID, List<string> calcs, List<CommentItemDto> calcComments)
        {
            object[] _ = { taxPeriodID, calcs, calcComments }; string[] __ = { "taxPeriodID", "calcs", "calcComments" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "1") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessTaxPeriod(Int32, List`1, List`1)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("ProcessTaxPeriod(Int32, List`1, List`1)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }


            try
            {

                // counter is fixed at the list size, and progressBar2 runs from 1 to counter as
                // innerCount rises. An empty list leaves the maximum at 0 and skips the loop
                // entirely.
                int counter = calcs.Count();
                int innerCount = 0;

                progressBar2.Maximum = counter; //counter will be the max and innerCount the progress

                // One lock descriptor with fixed values and the current user's ID is built per
                // period. It is sent with every GetCalcXML request for that period.
                LockInfo _calcLockInfo = new LockInfo();
                _calcLockInfo.CalculationType = "Company";
                _calcLockInfo.ItemID = 1;
                _calcLockInfo.Screen = "CTC";
                _calcLockInfo.UserID = Program.CurrentUser.ID;

                foreach (string calc in calcs)
                {
                    // Counted before the type filter, so skipped calc names are included in the
                    // template total.
                    totalTemplatesProcessed++;

                    innerCount++;
                    // Example: the third of five calcs, named DTC, shows "DTC[3/5]:".
                    label2.Text = calc + "[" + innerCount.ToString() + "/" + counter.ToString() + "]:";
                    progressBar2.Value = innerCount;

                    int commentsFound = 0;
                    int missed = 0;

                    // Only calc names in this fixed list are re-addressed. Any other name,
                    // Workbook included, is passed over with no log line and no server call.
                    if ((calc != "Workbook") &&
                        ((calc == "CTC") ||
                        (calc == "CTC_DE") ||
                        (calc == "DTC") ||
                        (calc == "DDT") ||
                        (calc == "RTC") ||
                        (calc == "RTL") ||
                        (calc == "CTL") ||
                        (calc == "DISBS") ||
                        (calc == "ProvCTC") ||
                        (calc == "ProvRTC") ||
                        (calc == "ProvSummary") ||
                        (calc == "TRCTC") ||
                        (calc == "GLRecon"))
                        )
                        {

                        // Shows tax-period progress from the counters set in button1_Click, not
                        // calc progress within this period.
                        label1.Text = "Overall [" + totalCalcsProcessed.ToString() + "/" + totalCalcsToProcess.ToString() + "]";


                        // Selects this calc's comments by exact, case-sensitive CalculationType
                        // match. A calc with no comments still fetches and draws its XML.
                        var calcCmtsWB = calcComments.Where(x => x.CalculationType == calc).ToList();

                        AddLogEntry(calc + ">>" + calcCmtsWB.Count + " comments");

                        // Requests this calc's XML for the period, sending the shared lock info
                        // and the program roles with it.
                        string calcXML = ServerPostCall<string>("Comments/GetCalcXML", new Dictionary<string, object>
                        {
                            { "taxPeriodID", taxPeriodID },
                            { "calcType", calc },
                            { "LockInfo", _calcLockInfo },
                            { "Roles", Program.Roles }
                        });

                        // Parsing also redraws addrGrid, so the returned definition's address
                        // table describes exactly what the grid now shows.
                        GridRegistationDef _winDef = ParseReceivedXML(calcXML, calc);


                        foreach ( var calcComment in calcCmtsWB)
                        {

                            // Resolves the comment's stored item definition to a grid column X and
                            // row Y. Only X is tested; -1 there means the comment could not be
                            // placed.
                            var calcCmtXY = _winDef.addressTable.GetXYByItemDefinition(calcComment);
                            
                            totalCommentsProcessed++;

                            // Unplaced comments are only counted; they are neither changed nor
                            // saved.
                            if (calcCmtXY.X == -1)
                            {
                                missed++;
                                totalCommentsMissed++;
                            }
                            else
                            {


                                // Rows is indexed by Y and Cells by X, the reverse of the (X, Y)
                                // order of the lookup result.
                                var cellToFlag = addrGrid.Rows[calcCmtXY.Y].Cells[calcCmtXY.X];
                                // The reverse lookup from the cell gives its current item key,
                                // metadata and section, which become the comment's new values
                                // below.
                                var _addLookup = _winDef.addressTable.GetCellAddressByGridCell(cellToFlag);

                                // -1 marks a cell with no item key. A non-empty key that is not an
                                // integer makes Convert.ToInt32 throw a FormatException, which
                                // propagates out of button1_Click and ends the run.
                                int _currentCellItemID = -1;

                                if ((_addLookup.ItemKey != null ) && (_addLookup.ItemKey.Length >0) )
                                {
                                    _currentCellItemID = Convert.ToInt32(_addLookup.ItemKey);
                                }
                                    


                                //whether they exist or not, saving will attempt (if no checklist specified) to write
                                //cell information to the record as it exists. So prior to saving, lets make sure that the
                                //itemids and other metadata are synchronized just in case.


                                //first if the item ids are different, reassign.
                                if (calcComment.ItemID.HasValue || (_currentCellItemID != -1) )
                                {
                                    // With nullable comparison the cases run as follows. Comment 5
                                    // with cell 5 does nothing; comment 5 with cell 7 sets 7;
                                    // comment 5 with cell -1 sets null; comment null with cell 7
                                    // sets 7, because null != 7 is true. Comment null with cell -1
                                    // never gets here, since the outer test fails.
                                    if (calcComment.ItemID != _currentCellItemID)
                                    {
                                        itemIDsReasigned++;

                                        // A cell without an item key clears the comment's ItemID
                                        // instead of storing the -1 marker.
                                        if (_currentCellItemID == -1 )
                                        {
                                            calcComment.ItemID = null;
                                        }
                                        else
                                        {
                                            calcComment.ItemID = _currentCellItemID;

                                            //if we are bound to excel, we should also take this opportunity to reset the valueWhenSet

                                            if (calcComment.CheckListValidated)
                                            {
                                                // Only checklist-validated comments whose ItemID
                                                // moved to a real item get ValueWhenSet refreshed
                                                // from the cell's displayed value.
                                                try
                                                {
                                                    // Parses the cell value's text as a decimal using
                                                    // the current culture. A null value or non-numeric
                                                    // text throws, and the empty catch keeps the old
                                                    // ValueWhenSet while processing continues.
                                                    Decimal _currentExcelValue = Convert.ToDecimal(cellToFlag.Value.ToString());

                                                    calcComment.ValueWhenSet = _currentExcelValue;
                                                }
                                                catch
                                                {
                                                    //will possibly break, for instance if bound to an calc selector quality check
                                                }
                                                

                                            }
                                        }

                                       

                                    }
                                }



                                //for computed ItemId's (maybe), save is not sufficient. previous comments need to have itemId's changed... 
                                //but not gonna fix them, just ignore and let something else overwtite them.


                                //but for regular ItemIds, this resolves any missing item ids 
                                //and potentially changes one that is pointing to an incorrect row

                                //metaAddress, if different in the db, tries to get properly set.

                                //so lets get meta resigs back in there
                                if (calcComment.MetaAddress != _addLookup.CellMetaData)
                                {
                                    // The count is taken before the overwrite below, because the
                                    // comparison needs the comment's previous MetaAddress.
                                    metaResigned++;
                                }
                                // MetaAddress and Section are overwritten for every placed
                                // comment, whether or not they differed.
                                calcComment.MetaAddress = _addLookup.CellMetaData;
                                calcComment.Section = _addLookup.Section;


                                //set the cell as changed on the screen, just to be obvious
                                cellToFlag.Style.BackColor = Color.MediumPurple;
                                // Invalidating the recoloured cell makes the grid repaint it with
                                // the new background.
                                addrGrid.InvalidateCell(cellToFlag);

                                // Each comment is saved as soon as it is placed, so comments
                                // handled before a later exception stay saved.
                                CommentsController.SaveComment(calcComment);

                                commentsFound++;
                            }

                            // This is the missed share of all comments so far, across every
                            // period. Example: 3 missed of 40 processed gives 7.5, shown as 7.50
                            // with N2 formatting.
                            decimal _percentMissed = (((decimal)totalCommentsMissed) / ((decimal)totalCommentsProcessed)) * 100;

                            // The labels refresh after every comment, whether it was placed or
                            // missed.
                            label3.Text = totalCommentsProcessed.ToString() + " Total Processed";
                            label4.Text = totalCommentsMissed.ToString() + " Total Missed (" + _percentMissed.ToString("N2") + "%)";

                            label6.Text = "Reassignments: ItemIDs: " + itemIDsReasigned.ToString() + " , MetaData: " + metaResigned.ToString();
                        }

                        // Written once per calc after all its comments, and only for calcs that
                        // passed the type filter.
                        AddLogEntry(calc + "//Missed:" + missed.ToString() + ", Found:" + commentsFound.ToString());

                    }
                }
            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessTaxPeriod(Int32, List`1, List`1)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessTaxPeriod(Int32, List`1, List`1)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessTaxPeriod(Int32, List`1, List`1)", ___traceLevels, (string[])null, (object[])null)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessTaxPeriod(Int32, List`1, List`1)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null); }
        }


        /// <summary>
        /// Runs the whole job synchronously inside the click handler. It resets the main counters,
        /// clears the log, fetches the population, then processes each tax period in turn.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            object[] _ = { sender, e }; string[] __ = { "sender", "e" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("button1_Click(Object, EventArgs)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("button1_Click(Object, EventArgs)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            try
            {
                // Resetting these lets a second click start its totals from zero.
                // totalCalcsToProcess is reassigned from the population below.
                totalCalcsProcessed = 0;
                totalTemplatesProcessed = 0;
                totalCommentsProcessed = 0;
                totalCommentsMissed = 0;
                totalSecondsElappsed = 0;


                // Assigning Text rather than appending discards the log of any previous run.
                textBox1.Text = "Re-Address comments start :>" + DateTime.Now.ToString();
                textBox1.Text += "\r\n" + "-------------------------------------------------------";


                Dictionary<int, List<string>> population = GetCalcCommentPopulation();

                //count all the calcs with comments
                totalCalcsToProcess = population.Count();
                // progressBar1 advances once per tax period and reaches its maximum at the last
                // one.
                progressBar1.Maximum = totalCalcsToProcess;



                //loop through all the calcs
                foreach (KeyValuePair<int, List<string>> item in population)
                {
                    totalCalcsProcessed++;
                    progressBar1.Value = totalCalcsProcessed;

                    // Fetches every comment of the period in one call. The Workbook filter below
                    // keeps those comments from ever reaching ProcessTaxPeriod, consistent with
                    // the calc-type list there.
                    List<CommentItemDto> _allComments = ServerPostCall<List<CommentItemDto>>("Comments/FetchComments", new Dictionary<string, object>
                    {
                        { "TaxPeriodID", item.Key }
                    });

                    var calcComments = _allComments.Where(x => x.CalculationType != "Workbook").ToList();



                    DateTime _startCAlcTime = DateTime.Now;
                    AddLogEntry("Processing Calculation [ID:" + item.Key.ToString() + "] = " + calcComments.Count().ToString() + "comments");

                    // item.Key is the tax period ID and item.Value is its list of calc names.
                    ProcessTaxPeriod(item.Key, item.Value, calcComments);

                    // Wall-clock duration of one period, measured with DateTime.Now.
                    TimeSpan _CalcTime = DateTime.Now - _startCAlcTime;

                    AddLogEntry("Done--------->[ID:" + item.Key.ToString() + "] " + _CalcTime.TotalSeconds.ToString() + "(s)");
                     
                    totalSecondsElappsed += _CalcTime.TotalSeconds;
                    Double _totalMinutes = totalSecondsElappsed / 60;
                    // Extrapolates only the latest period's duration over the periods left.
                    // Example: 12 s for the 4th of 10 periods gives 12 × 6 / 60 = 1.20 minutes.
                    Double _estimatedMinutesLeft = (_CalcTime.TotalSeconds * (totalCalcsToProcess - totalCalcsProcessed)) / 60;

                    label5.Text = "Total Time Elapsed: " + _totalMinutes.ToString("N2") + " mins, est. time to complete: " + _estimatedMinutesLeft.ToString("N2");

                    
                }

                // Written only when every period completes; an exception anywhere skips it.
                AddLogEntry("DONE: Calcs processed:" + totalCalcsProcessed.ToString() +
                    ", total templates processed: "  + totalTemplatesProcessed.ToString() +
                    ", total comments processed:" + totalCommentsProcessed.ToString());



            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("button1_Click(Object, EventArgs)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("button1_Click(Object, EventArgs)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            if (ReAddressLegacyCommentsTracer.ShouldTrace("button1_Click(Object, EventArgs)", ___traceLevels, (string[])null, (object[])null)) { ReAddressLegacyCommentsTracer.TraceLeave("button1_Click(Object, EventArgs)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null); }
        }


        /// <summary>
        /// Keeps earlier text and moves the caret to the end, so the box follows the latest
        /// timestamped entry.
        /// </summary>
        private void AddLogEntry(string text)
        {
            object[] _ = { text }; string[] __ = { "text" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("AddLogEntry(String)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("AddLogEntry(String)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            try
            {
                textBox1.AppendText("\r\n" + DateTime.Now.ToString() + ":" + text);
            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("AddLogEntry(String)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("AddLogEntry(String)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            if (ReAddressLegacyCommentsTracer.ShouldTrace("AddLogEntry(String)", ___traceLevels, (string[])null, (object[])null)) { ReAddressLegacyCommentsTracer.TraceLeave("AddLogEntry(String)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null); }
        }


        /// <summary>  
        /// Parses the received xml  
        /// </summary>  
        /// <param name="receivedXML">The received xml.</param>  
        /// <returns>Grid registration definition</returns>  
        public GridRegistationDef ParseReceivedXML(string receivedXML, string winName)
        {
            object[] _ = { receivedXML, winName }; string[] __ = { "receivedXML", "winName" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "1") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("ParseReceivedXML(String, String)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("ParseReceivedXML(String, String)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }


            // Stays null only when an exception occurs, and that exception is rethrown. Callers
            // therefore get either a definition or an exception.
            GridRegistationDef _grDef = null;

            try
            {

                // A null string makes StringReader throw, and malformed XML makes XPathDocument
                // throw an XmlException. Both are traced and rethrown.
                var doc = new XPathDocument(new StringReader(receivedXML));
                var nav = doc.CreateNavigator();



                //Parse out any RD Objects

                var localDataData = nav.SelectSingleNode("/u/d");
                // The /u/d node is optional; without it the two local-data fields are left
                // untouched.
                if (localDataData != null)
                {
                    LocalDataXML = localDataData.OuterXml;
                    // ProcessUpdateLocalData ignores the node and returns an empty dictionary.
                    // LocalData therefore ends up empty while LocalDataXML keeps the raw markup.
                    LocalData = ProcessUpdateLocalData(localDataData);
                }


                // Parses the grid under /u, calling the row, column and cell callbacks during
                // parsing. Each callback returns an empty dictionary here, so a subclass that
                // overrides them decides what per-item data is kept.
                var processResult = GridViewHelper.ParseGridXml<Grid>(nav, ProcessRowLocalData, ProcessColumnLocalData, ProcessCellLocalData, "/u");
                // Draws the parsed result, Item1 together with Item2, into the shared addrGrid,
                // replacing whatever the previous calc drew.
                GridViewHelper.DrawGrid(addrGrid, processResult.Item1, processResult.Item2, true, false);

                // Binds the calc name, the grid and the parsed definition. ProcessTaxPeriod takes
                // addressTable from this object.
                _grDef = new GridRegistationDef(winName, addrGrid, processResult.Item1);
            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ParseReceivedXML(String, String)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ParseReceivedXML(String, String)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            string[] __returnNames = { null }; object[] __returnValues = { _grDef }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ParseReceivedXML(String, String)", ___traceLevels, __returnNames, __returnValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ParseReceivedXML(String, String)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __returnNames, __returnValues); }
            return _grDef;
        }


        /// <summary>  
        /// Processes the localized update data.  
        /// </summary>  
        /// <param name="data">The data.</param>  
        /// <returns>Dictionary of data</returns>  
        public Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            object[] _ = { data }; string[] __ = { "data" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "1") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }


            Dictionary<string, object> retVal = null;

            try
            {

                // Returns a new empty dictionary for any input, including null.
                retVal = new Dictionary<string, object>();

            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            string[] __returnNames = { null }; object[] __returnValues = { retVal }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", ___traceLevels, __returnNames, __returnValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __returnNames, __returnValues); }
            return retVal;
        }


        /// <summary>  
        /// Processes the data of a column  
        /// </summary>  
        /// <param name="colIndex">Index of the col.</param>  
        /// <param name="data">The data.</param>  
        /// <returns>Dictionary of data</returns>  
        protected virtual Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            object[] _ = { colIndex, data }; string[] __ = { "colIndex", "data" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessColumnLocalData(Int32, XPathNavigator)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("ProcessColumnLocalData(Int32, XPathNavigator)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            // Callback for ParseGridXml; every column gets an empty dictionary unless a subclass
            // overrides this.
            Dictionary<string, object> retVal = null;

            try
            {

                retVal = new Dictionary<string, object>();

            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessColumnLocalData(Int32, XPathNavigator)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessColumnLocalData(Int32, XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            string[] __returnNames = { null }; object[] __returnValues = { retVal }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessColumnLocalData(Int32, XPathNavigator)", ___traceLevels, __returnNames, __returnValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessColumnLocalData(Int32, XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __returnNames, __returnValues); }
            return retVal;
        }


        /// <summary>  
        /// Processes the data of a row  
        /// </summary>  
        /// <param name="rowIndex">Index of the row.</param>  
        /// <param name="data">The data.</param>  
        /// <returns>Dictionary of data</returns>  
        protected virtual Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            object[] _ = { rowIndex, data }; string[] __ = { "rowIndex", "data" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("ProcessRowLocalData(Int32, XPathNavigator)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            // Callback for ParseGridXml; every row gets an empty dictionary unless a subclass
            // overrides this.
            Dictionary<string, object> retVal = null;

            try
            {

                retVal = new Dictionary<string, object>();


            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            string[] __returnNames = { null }; object[] __returnValues = { retVal }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessRowLocalData(Int32, XPathNavigator)", ___traceLevels, __returnNames, __returnValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessRowLocalData(Int32, XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __returnNames, __returnValues); }
            return retVal;
        }


        /// <summary>  
        /// Processes the data of a cell  
        /// </summary>  
        /// <param name="rowIndex">Index of the row.</param>  
        /// <param name="columnIndex">Index of the column.</param>  
        /// <param name="data">The data.</param>  
        /// <returns>Dictionary of data</returns>  
        protected virtual Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            object[] _ = { rowIndex, columnIndex, data }; string[] __ = { "rowIndex", "columnIndex", "data" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessCellLocalData(Int32, Int32, XPathNavigator)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("ProcessCellLocalData(Int32, Int32, XPathNavigator)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            // Callback for ParseGridXml; every cell gets an empty dictionary unless a subclass
            // overrides this.
            Dictionary<string, object> retVal = null;

            try
            {

                retVal = new Dictionary<string, object>();


            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessCellLocalData(Int32, Int32, XPathNavigator)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessCellLocalData(Int32, Int32, XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            string[] __returnNames = { null }; object[] __returnValues = { retVal }; if (ReAddressLegacyCommentsTracer.ShouldTrace("ProcessCellLocalData(Int32, Int32, XPathNavigator)", ___traceLevels, __returnNames, __returnValues)) { ReAddressLegacyCommentsTracer.TraceLeave("ProcessCellLocalData(Int32, Int32, XPathNavigator)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __returnNames, __returnValues); }
            return retVal;
        }

        protected override void Dispose(bool disposing)
        {
            object[] _ = { disposing }; string[] __ = { "disposing" }; System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("Dispose(Boolean)", ___traceLevels, __, _)) { ReAddressLegacyCommentsTracer.TraceEnter("Dispose(Boolean)", ___traceLevels, __, _); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            try
            {
                // The designer container is disposed only on an explicit Dispose, not during
                // finalization. The base form then releases its own resources.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("Dispose(Boolean)", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("Dispose(Boolean)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            if (ReAddressLegacyCommentsTracer.ShouldTrace("Dispose(Boolean)", ___traceLevels, (string[])null, (object[])null)) { ReAddressLegacyCommentsTracer.TraceLeave("Dispose(Boolean)", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null); }
        }

        /// <summary>
        /// Creates the controls and positions them absolutely, wiring button1_Click and the Load
        /// handler. It brackets addrGrid setup with BeginInit/EndInit and form setup with
        /// SuspendLayout/ResumeLayout, so the settings take effect together.
        /// </summary>
        private void InitializeComponent()
        {
            System.Tuple<string, string>[] ___traceLevels = { System.Tuple.Create("traceLevel", "2") }; long __InternalMethod1 = default; if (ReAddressLegacyCommentsTracer.ShouldTrace("InitializeComponent()", ___traceLevels, (string[])null, (object[])null)) { ReAddressLegacyCommentsTracer.TraceEnter("InitializeComponent()", ___traceLevels, (string[])null, (object[])null); __InternalMethod1 = System.Diagnostics.Stopwatch.GetTimestamp(); }
            try
            {
                this.components = new System.ComponentModel.Container();
                this.button1 = new System.Windows.Forms.Button();
                this.textBox1 = new System.Windows.Forms.TextBox();
                this.progressBar1 = new System.Windows.Forms.ProgressBar();
                this.progressBar2 = new System.Windows.Forms.ProgressBar();
                this.label1 = new System.Windows.Forms.Label();
                this.label2 = new System.Windows.Forms.Label();
                this.addrGrid = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.label3 = new System.Windows.Forms.Label();
                this.label4 = new System.Windows.Forms.Label();
                this.label5 = new System.Windows.Forms.Label();
                this.label6 = new System.Windows.Forms.Label();
                ((System.ComponentModel.ISupportInitialize)(this.addrGrid)).BeginInit();
                this.SuspendLayout();
                // 
                // button1
                // 
                this.button1.Location = new System.Drawing.Point(12, 12);
                this.button1.Name = "button1";
                this.button1.Size = new System.Drawing.Size(88, 24);
                this.button1.TabIndex = 0;
                this.button1.Text = "Start >";
                this.button1.UseVisualStyleBackColor = true;
                this.button1.Click += new System.EventHandler(this.button1_Click);
                // 
                // textBox1
                // 
                this.textBox1.Font = new System.Drawing.Font("Courier New", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.textBox1.Location = new System.Drawing.Point(12, 61);
                this.textBox1.Multiline = true;
                this.textBox1.Name = "textBox1";
                this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
                this.textBox1.Size = new System.Drawing.Size(502, 715);
                this.textBox1.TabIndex = 1;
                this.textBox1.WordWrap = false;
                // 
                // progressBar1
                // 
                this.progressBar1.Location = new System.Drawing.Point(248, 12);
                this.progressBar1.Name = "progressBar1";
                this.progressBar1.Size = new System.Drawing.Size(880, 13);
                this.progressBar1.TabIndex = 3;
                // 
                // progressBar2
                // 
                this.progressBar2.Location = new System.Drawing.Point(248, 31);
                this.progressBar2.Name = "progressBar2";
                this.progressBar2.Size = new System.Drawing.Size(880, 13);
                this.progressBar2.TabIndex = 3;
                // 
                // label1
                // 
                this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                this.label1.Location = new System.Drawing.Point(106, 12);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(136, 13);
                this.label1.TabIndex = 4;
                this.label1.Text = "Overall Progress:";
                this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                // 
                // label2
                // 
                this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                this.label2.Location = new System.Drawing.Point(106, 31);
                this.label2.Name = "label2";
                this.label2.Size = new System.Drawing.Size(136, 13);
                this.label2.TabIndex = 4;
                this.label2.Text = "Current:";
                this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                // 
                // addrGrid
                // 
                this.addrGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                this.addrGrid.Location = new System.Drawing.Point(520, 61);
                this.addrGrid.Name = "addrGrid";
                this.addrGrid.Size = new System.Drawing.Size(781, 715);
                this.addrGrid.TabIndex = 2;
                // 
                // label3
                // 
                this.label3.AutoSize = true;
                this.label3.Location = new System.Drawing.Point(1154, 12);
                this.label3.Name = "label3";
                this.label3.Size = new System.Drawing.Size(115, 13);
                this.label3.TabIndex = 5;
                this.label3.Text = "0 cooments Processed";
                // 
                // label4
                // 
                this.label4.AutoSize = true;
                this.label4.Location = new System.Drawing.Point(1154, 31);
                this.label4.Name = "label4";
                this.label4.Size = new System.Drawing.Size(101, 13);
                this.label4.TabIndex = 5;
                this.label4.Text = "0 Comments Missed";
                // 
                // label5
                // 
                this.label5.Location = new System.Drawing.Point(12, 779);
                this.label5.Name = "label5";
                this.label5.Size = new System.Drawing.Size(412, 18);
                this.label5.TabIndex = 4;
                this.label5.Text = "Total Time Elapsed:";
                this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                // 
                // label6
                // 
                this.label6.Location = new System.Drawing.Point(517, 779);
                this.label6.Name = "label6";
                this.label6.Size = new System.Drawing.Size(630, 18);
                this.label6.TabIndex = 4;
                this.label6.Text = "Reassignments:";
                this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                // 
                // ReAddressLegacyComments
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(1313, 806);
                this.Controls.Add(this.label4);
                this.Controls.Add(this.label3);
                this.Controls.Add(this.label2);
                this.Controls.Add(this.label6);
                this.Controls.Add(this.label5);
                this.Controls.Add(this.label1);
                this.Controls.Add(this.progressBar2);
                this.Controls.Add(this.progressBar1);
                this.Controls.Add(this.addrGrid);
                this.Controls.Add(this.textBox1);
                this.Controls.Add(this.button1);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
                this.Name = "ReAddressLegacyComments";
                this.Text = "Re-Address Legacy Comments Utility:";
                this.Load += new System.EventHandler(this.ReAddressLegacyComments_Load);
                ((System.ComponentModel.ISupportInitialize)(this.addrGrid)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception _exception)
            {
                string[] __exceptionNames = { "$exception" }; object[] __exceptionValues = { _exception }; if (ReAddressLegacyCommentsTracer.ShouldTrace("InitializeComponent()", ___traceLevels, __exceptionNames, __exceptionValues)) { ReAddressLegacyCommentsTracer.TraceLeave("InitializeComponent()", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues); } throw;
            }
            if (ReAddressLegacyCommentsTracer.ShouldTrace("InitializeComponent()", ___traceLevels, (string[])null, (object[])null)) { ReAddressLegacyCommentsTracer.TraceLeave("InitializeComponent()", ___traceLevels, __InternalMethod1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null); }
        }
    }
}
