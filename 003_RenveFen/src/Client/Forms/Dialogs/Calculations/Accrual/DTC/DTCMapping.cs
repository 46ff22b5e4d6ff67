/*
 * Lets a user attach current tax calculation items to DTC items for one company and tax period, by
 * moving entries between an available list and a mapped list. On load the form fills in its lock
 * details and identity, then DoRefresh makes one server call. It parses the reply into three lists
 * and rebuilds the list views from them. Selecting a DTC item shows the entries mapped to it. The
 * arrow buttons, or a double click, post the selected entries to the server to map or unmap them,
 * then reload everything from the server. Editability comes from the calculation's workflow state
 * and gates every move, and most members wrap their real body in the same trace-enter and
 * trace-leave pattern.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
   /// <summary>
   /// Mapping movement to current tax calculation
   /// </summary>
   public class DTCMapping : GridBaseForm
   {
      #region Private Data

      /// <summary>
      /// Backs CurrentCompanyID and becomes the lock's item ID on load; it stays 0 unless a caller
      /// sets the property before the form's Load event runs.
      /// </summary>
      private int currentCompanyID;
      /// <summary>
      /// Backs CurrentTaxPeriodID and is the only identifier LoadLists sends besides the lock, so
      /// it must be set before the form loads; nothing in this class assigns it.
      /// </summary>
      private int currentTaxPeriodID;
      /// <summary>
      /// Backs ChangesMade; it only becomes true after a map or unmap call and the reload that
      /// follows have both succeeded, and nothing here sets it back to false.
      /// </summary>
      private bool changesMade;
      /// <summary>
      /// One logger shared by every instance; each traced member passes its own signature string,
      /// such as "DoRefresh()", so log entries can be told apart.
      /// </summary>
      private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DTCMapping));

      #endregion

      /// <summary>
      /// The current company identifier.
      /// </summary>
      public int CurrentCompanyID
      {
         // The getter only returns the field, but it is wrapped in tracing. ShouldTrace is asked
         // first with the member name and a traceLevel of 3. Only if it agrees are TraceEnter
         // logged and the start timestamp taken, so otherwise startTicks stays 0 and a later
         // TraceLeave receives that zero start.
         get
         {
            Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
            long startTicks = default;
            if (Log.ShouldTrace("get_CurrentCompanyID()", traceConfig, (string[])null, (object[])null))
            {
               Log.TraceEnter("get_CurrentCompanyID()", traceConfig, (string[])null, (object[])null);
               startTicks = Stopwatch.GetTimestamp();
            }
            int result;
            try
            {
               // The real work of this accessor; everything around it is the tracing wrapper.
               result = currentCompanyID;
            }
            catch (Exception traceException)
            {
               // Any exception is reported as a leave event with the exception stored under the
               // name $exception, then rethrown with a bare throw so the original stack trace is
               // kept.
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("get_CurrentCompanyID()", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("get_CurrentCompanyID()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
            // On success the returned value is logged paired with a null name, in place of a
            // parameter name, so the leave entry carries the result.
            string[] resultNames = new string[] { null };
            object[] resultValues = new object[] { result };
            if (Log.ShouldTrace("get_CurrentCompanyID()", traceConfig, resultNames, resultValues))
            {
               Log.TraceLeave("get_CurrentCompanyID()", traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
         }
         // The setter stores the value with no range check; the incoming value is logged under the
         // name value on entry, before the assignment happens.
         set
         {
            object[] paramValues = new object[] { value };
            Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
            long startTicks = default;
            if (Log.ShouldTrace("set_CurrentCompanyID(Int32)", traceConfig, new string[] { "value" }, paramValues))
            {
               Log.TraceEnter("set_CurrentCompanyID(Int32)", traceConfig, new string[] { "value" }, paramValues);
               startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
               currentCompanyID = value;
            }
            catch (Exception traceException)
            {
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("set_CurrentCompanyID(Int32)", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("set_CurrentCompanyID(Int32)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
            // A setter has no result, so its successful leave entry passes null names and values.
            if (Log.ShouldTrace("set_CurrentCompanyID(Int32)", traceConfig, (string[])null, (object[])null))
            {
               Log.TraceLeave("set_CurrentCompanyID(Int32)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
         }
      }

      /// <summary>
      /// The current tax period identifier.
      /// </summary>
      public int CurrentTaxPeriodID
      {
         // Same traced pass-through as CurrentCompanyID, reading the tax period field instead.
         get
         {
            Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
            long startTicks = default;
            if (Log.ShouldTrace("get_CurrentTaxPeriodID()", traceConfig, (string[])null, (object[])null))
            {
               Log.TraceEnter("get_CurrentTaxPeriodID()", traceConfig, (string[])null, (object[])null);
               startTicks = Stopwatch.GetTimestamp();
            }
            int result;
            try
            {
               result = currentTaxPeriodID;
            }
            catch (Exception traceException)
            {
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("get_CurrentTaxPeriodID()", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("get_CurrentTaxPeriodID()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
            string[] resultNames = new string[] { null };
            object[] resultValues = new object[] { result };
            if (Log.ShouldTrace("get_CurrentTaxPeriodID()", traceConfig, resultNames, resultValues))
            {
               Log.TraceLeave("get_CurrentTaxPeriodID()", traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
         }
         // Stores the tax period unchecked; LoadLists later sends whatever is here to the server,
         // so a value set after load only takes effect on the next refresh.
         set
         {
            object[] paramValues = new object[] { value };
            Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
            long startTicks = default;
            if (Log.ShouldTrace("set_CurrentTaxPeriodID(Int32)", traceConfig, new string[] { "value" }, paramValues))
            {
               Log.TraceEnter("set_CurrentTaxPeriodID(Int32)", traceConfig, new string[] { "value" }, paramValues);
               startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
               currentTaxPeriodID = value;
            }
            catch (Exception traceException)
            {
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("set_CurrentTaxPeriodID(Int32)", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("set_CurrentTaxPeriodID(Int32)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
            if (Log.ShouldTrace("set_CurrentTaxPeriodID(Int32)", traceConfig, (string[])null, (object[])null))
            {
               Log.TraceLeave("set_CurrentTaxPeriodID(Int32)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
         }
      }

      /// <summary>
      /// Public to read, private to write; only MoveRight and MoveLeft set it, and always to true,
      /// so it reports whether any map or unmap succeeded during the dialog's life.
      /// </summary>
      public bool ChangesMade
      {
         get
         {
            Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
            long startTicks = default;
            if (Log.ShouldTrace("get_ChangesMade()", traceConfig, (string[])null, (object[])null))
            {
               Log.TraceEnter("get_ChangesMade()", traceConfig, (string[])null, (object[])null);
               startTicks = Stopwatch.GetTimestamp();
            }
            bool result;
            try
            {
               result = changesMade;
            }
            catch (Exception traceException)
            {
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("get_ChangesMade()", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("get_ChangesMade()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
            string[] resultNames = new string[] { null };
            object[] resultValues = new object[] { result };
            if (Log.ShouldTrace("get_ChangesMade()", traceConfig, resultNames, resultValues))
            {
               Log.TraceLeave("get_ChangesMade()", traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
         }
         // Private so outside code cannot clear or fake the flag; the same tracing wrapper as the
         // public setters surrounds a plain assignment.
         private set
         {
            object[] paramValues = new object[] { value };
            Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
            long startTicks = default;
            if (Log.ShouldTrace("set_ChangesMade(Boolean)", traceConfig, new string[] { "value" }, paramValues))
            {
               Log.TraceEnter("set_ChangesMade(Boolean)", traceConfig, new string[] { "value" }, paramValues);
               startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
               changesMade = value;
            }
            catch (Exception traceException)
            {
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("set_ChangesMade(Boolean)", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("set_ChangesMade(Boolean)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
            if (Log.ShouldTrace("set_ChangesMade(Boolean)", traceConfig, (string[])null, (object[])null))
            {
               Log.TraceLeave("set_ChangesMade(Boolean)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
         }
      }

      /// <summary>
      /// Initializes a new instance of the DTCMapping class.
      /// </summary>
      public DTCMapping()
		{
         // Builds every control and hooks every event handler, including Load, so it has to run
         // before anything touches the controls.
         InitializeComponent();
         // Double buffering reduces flicker while the list views are cleared and refilled on every
         // refresh.
         this.DoubleBuffered = true;
		}

      /// <summary>
      /// List of current tax calculation items that can be mapped.
      /// </summary>
      private List<MapInfo> ThisCTIs;

      /// <summary>
      /// List of DTC items that can be mapped to a CT item.
      /// </summary>
      private List<DTCInfo> ThisDTIs;

      /// <summary>
      /// List of lists of items that can be mapped to a DT item.
      /// </summary>
      private List<List<MapInfo>> ThisMIs;
      /// <summary>
      /// Copied from ThisCalculation.Editable in Workflow on each load; it gates both arrow buttons
      /// and both double-click moves, and is false until the first load finishes.
      /// </summary>
      private bool Editable;

      /// <summary>
      /// Method that fires when the window loads
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void DTCMapping_Load( object sender, EventArgs e )
      {
         // Runs once when the form is first shown, through the Load handler hooked in
         // InitializeComponent, and prepares lock and identity data before the first server call.
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("DTCMapping_Load(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("DTCMapping_Load(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // The inner try hands any failure to Program.HandleError, so the outer tracing catch
            // only sees an exception thrown by HandleError itself.
            try
            {
            // The lock is described as a company-level lock on this screen; the same LockInfo
            // object is later sent with the load, map and unmap calls.
            LockInfo.CalculationType = "Company";
            // The int company ID is widened to long for the lock's ItemID; a 0 here means the
            // caller never set CurrentCompanyID.
            LockInfo.ItemID = (long)CurrentCompanyID;
            LockInfo.Screen = "DTMap";

            // Holds the company and tax period as strings plus the window name; it is built before
            // DoRefresh, so it reflects the IDs set before the form loaded.
            _identity = new Dictionary<string, string>
            {
                { "CompanyID", CurrentCompanyID.ToString() },
                { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                { "Window", "DTCMapping" }
            };

            // First load of data; any server or parsing failure lands in the catch below rather
            // than escaping the Load event.
            DoRefresh();
            }
            catch (Exception ex)
            {
               // Failures are reported at medium severity instead of propagating, so a failed load
               // leaves the form open with whichever lists were filled before the error.
               Program.HandleError(ex, Program.Severity.Medium);
            }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("DTCMapping_Load(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("DTCMapping_Load(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            // Rethrow keeps the original exception after it is traced; in practice only reached if
            // HandleError itself throws.
            throw;
         }
         if (Log.ShouldTrace("DTCMapping_Load(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("DTCMapping_Load(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Orchestrates the data loading for the window.  Loads up the list of DT items
      /// available to map.
      /// </summary>
      public override void DoRefresh()
		{
         // Traced at level 1, unlike the level 2 and 3 members, so refreshes can be logged while
         // the finer steps are left out.
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
         long startTicks = default;
         if (Log.ShouldTrace("DoRefresh()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("DoRefresh()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // The order is required: base work first, then LoadLists fetches and stores the lists,
            // then PopulateItems reads them. Calling PopulateItems first would fail on the first
            // load, while the lists are still null, and would show stale data afterwards.
            base.DoRefresh();
            LoadLists();
            PopulateItems();
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("DoRefresh()", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("DoRefresh()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            // DoRefresh catches nothing itself; failures go to the caller (Load, MoveRight or
            // MoveLeft), whose event handlers report them.
            throw;
         }
         if (Log.ShouldTrace("DoRefresh()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("DoRefresh()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Processes the data received from the server
      /// </summary>
      /// <param name="data"></param>
      /// <returns></returns>
      protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
         // Extends the base dictionary with three entries built from the server reply: the
         // available CT items, the DTC items, and for each DTC item its list of mapped entries.
         object[] paramValues = new object[] { data };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceConfig, new string[] { "data" }, paramValues))
         {
            Log.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", traceConfig, new string[] { "data" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         Dictionary<string, object> result;
         try
         {
            // The base result is taken first so its own keys are kept; the three assignments below
            // overwrite any entry of the same name the base might already hold.
            result = base.ProcessUpdateLocalData( data );

            // Available items come from the ctil element and become the left-hand list on the
            // mapping panel; btnClose later treats an empty list as fully mapped.
            result["CTInfos"] = XmlHelpers.ParseAndCreateListFromXML<MapInfo>(data, "ctil");

            // This throwaway instance only supplies XmlElementName for the XPath below; ti is
            // replaced by a parsed object on each match.
            DTCInfo ti = new DTCInfo();
            List<DTCInfo> tts = new List<DTCInfo>();
            List<List<MapInfo>> tieis = new List<List<MapInfo>>();
            // Each element under dtil yields one DTCInfo and one MapInfo list from its mil child,
            // added in the same pass, so index x of DTInfos and MapInfos always describe the same
            // DTC item. For example, three items whose mil hold 2, 0 and 1 entries give three
            // DTInfos and lists with 2, 0 and 1 entries.
            foreach (XPathNavigator item in data.Select("dtil/" + ti.XmlElementName))
            {
               ti = XmlHelpers.CreateFromXML<DTCInfo>( item );
               tts.Add( ti );

               // The mapped entries are read relative to the current DTC element, so they belong
               // only to that item and not to the whole reply.
               List<MapInfo> tmis = XmlHelpers.ParseAndCreateListFromXML<MapInfo>( item, "mil" );
               tieis.Add(tmis);
            }
            // These key names must match the ones LoadLists reads back; renaming one side without
            // the other breaks its casts.
            result["DTInfos"] = tts;
            result["MapInfos"] = tieis;
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         string[] resultNames = new string[] { null };
         object[] resultValues = new object[] { result };
         if (Log.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", traceConfig, resultNames, resultValues))
         {
            Log.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
         }
         return result;
      }

      /// <summary>
      /// Loads up the data from the server.
      /// </summary>
      private void LoadLists()
		{
         // Fetches the mapping data for the current tax period, stores the three lists in fields,
         // and refreshes the editable state; it is only called from DoRefresh.
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("LoadLists()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("LoadLists()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // Only the tax period identifies the data here; the company travels inside
            // LockInfo.ItemID, and the user's roles go along with every load.
            var args = new Dictionary<string, object>
            {
                { "TaxPeriodID", CurrentTaxPeriodID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            };
            // The reply is the raw XML text, which the next line parses.
            string xml = Utils.ServerPostCall<string>("DTC/GetDTMappingXML", args);
            ParseReceivedXML( xml );
            // The lock ID is read from ThisLock after parsing and stored on LockInfo, so the map
            // and unmap calls that send LockInfo carry it.
            LockInfo.LockID = ThisLock.ID;

            // The casts rely on LocalData holding the three keys, with the types that
            // ProcessUpdateLocalData stores; ThisDTIs and ThisMIs keep their parallel order.
            ThisCTIs = (List<MapInfo>)LocalData["CTInfos"];
            ThisDTIs = (List<DTCInfo>)LocalData["DTInfos"];
            ThisMIs = (List<List<MapInfo>>)LocalData["MapInfos"];

            // Runs after the data is parsed and before PopulateItems, so the buttons are enabled
            // from the calculation state that arrived with this load.
            Workflow();
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("LoadLists()", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("LoadLists()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("LoadLists()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("LoadLists()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Updates the editability of the window based on workflow.
      /// </summary>
      private void Workflow()
		{
         // Derives editability solely from the current calculation; no role or lock check is made
         // in this method.
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("Workflow()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("Workflow()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // ThisCalculation comes from the base form; its Editable value is copied so later
            // handlers can test a plain field.
            Editable = ThisCalculation.Editable;
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("Workflow()", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("Workflow()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("Workflow()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("Workflow()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Populates the list views
      /// </summary>
      private void PopulateItems()
      {
         // Rebuilds both item lists from the stored data and resets the buttons; it reads
         // ThisDTIs, ThisMIs and ThisCTIs, so LoadLists must have filled them first.
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("PopulateItems()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("PopulateItems()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // The mapped list shows entries for the selected DTC item only; the rebuild below
            // creates fresh unselected rows, so the old contents would no longer match any
            // selection.
            lvMapped.Items.Clear();

            // BeginUpdate and EndUpdate sit in try and finally so the list starts painting again
            // even if building a row throws.
            lvItems.BeginUpdate();
            try
            {
               lvItems.Items.Clear();

               // Walks ThisDTIs by index and reads ThisMIs at the same index, which depends on the
               // parallel order set up in ProcessUpdateLocalData.
               for (int x = 0; x < ThisDTIs.Count; x++)
                  {
                     DTCInfo ti = ThisDTIs[x];
                     List<MapInfo> tmis = ThisMIs[x];

                     ListViewItem lvi = new ListViewItem(ti.Name);
                     // The second column only reports whether the item has any mapping; for
                     // instance lists of 2, 0 and 1 entries show Yes, No and Yes.
                     if (tmis.Count == 0)
                     {
                        lvi.SubItems.Add("No");
                     }
                     else
                     {
                        lvi.SubItems.Add("Yes");
                     }

                     // The DTCInfo is kept in Tag so the selection handler and MoveRight can
                     // recover the item, and its ID, from the selected row.
                     lvi.Tag = ti;
                     lvItems.Items.Add(lvi);
                  }
               }
               finally
               {
                  lvItems.EndUpdate();
               }

            lvAvailable.BeginUpdate();
            try
            {
               lvAvailable.Items.Clear();

               // Every available CT item gets a row, with its MapInfo in Tag so MoveRight can send
               // the original objects to the server.
               foreach (MapInfo mi in ThisCTIs)
                  {
                     ListViewItem lvi = new ListViewItem(mi.Name) { Tag = mi };
                     lvAvailable.Items.Add(lvi);
                  }
               }
               finally
               {
                  lvAvailable.EndUpdate();
               }

            // Column widths are fitted only after both lists are filled, so they match the new
            // content.
            AutoResizeColumns();

            // Both arrows follow Editable right after a load; the selection handlers then narrow
            // them to the list the user last selected in.
            btnLeft.Enabled = Editable;
            btnRight.Enabled = Editable;
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("PopulateItems()", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("PopulateItems()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("PopulateItems()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("PopulateItems()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Moves items to the right between list views.
      /// </summary>
      private void MoveRight()
      {
         // Maps the selected available entries to the selected DTC item on the server, then
         // reloads the form from the server instead of moving rows locally.
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("MoveRight()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("MoveRight()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // With no available entry selected, nothing is sent and ChangesMade is left alone.
            if (lvAvailable.SelectedItems.Count > 0)
               {
                  // Takes the only selected DTC row, since lvItems disallows multiple selection.
                  // The list holding the available entries can only be used while its panel is
                  // enabled, and lvItems_SelectedIndexChanged enables it only when a DTC row is
                  // selected.
                  DTCInfo ti = (DTCInfo)lvItems.SelectedItems[0].Tag;
                  List<MapInfo> tmis = new List<MapInfo>();
                  // Several available entries can be selected and are all sent in one call.
                  foreach (ListViewItem lv in lvAvailable.SelectedItems)
                  {
                     MapInfo mi = (MapInfo)lv.Tag;
                     tmis.Add(mi);
                  }

                  // The DTC item's ID says which item to map to, the entries say what to map, and
                  // LockInfo carries the lock ID set in LoadLists.
                  var Args = new Dictionary<string, object>
                  {
                     { "DTCalculationItemID", ti.ID },
                     { "Items", tmis },
                     { "LockInfo", LockInfo }
                  };
                  Utils.ServerPostCall<string>("DTC/MapItems", Args);

                  // Program.DoRefresh is called with this window's identity before this form
                  // reloads its own data.
                  Program.DoRefresh( Identity );

                  // After the reload no DTC row is selected any more, so the arrow and the mapping
                  // panel are disabled to match; the user must pick an item again.
                  btnRight.Enabled = false;
                  scItems.Panel2.Enabled = false;
                  DoRefresh();
                  // Set last, so it only turns true once the server call and the reload have both
                  // succeeded; if either throws, the click handler reports the error and the flag
                  // stays unchanged.
                  ChangesMade = true;
               }
            }
            catch (Exception traceException)
            {
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("MoveRight()", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("MoveRight()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
         if (Log.ShouldTrace("MoveRight()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("MoveRight()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Moves items to the left between list views.
      /// </summary>
      private void MoveLeft()
      {
         // Removes the selected mapped entries on the server, then reloads everything, mirroring
         // MoveRight.
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("MoveLeft()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("MoveLeft()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // With no mapped entry selected nothing is sent and ChangesMade stays as it was.
            if (lvMapped.SelectedItems.Count > 0)
               {
                  List<MapInfo> tmis = new List<MapInfo>();
                  foreach( ListViewItem lv in lvMapped.SelectedItems )
                  {
                     MapInfo mi = (MapInfo)lv.Tag;
                     tmis.Add( mi );
                  }

                  // No DTC item ID is sent, so the entries and the lock alone identify what to
                  // unmap.
                  var Args = new Dictionary<string, object>
                  {
                     { "Items", tmis },
                     { "LockInfo", LockInfo }
                  };
                  Utils.ServerPostCall<string>("DTC/UnmapItems", Args);

                  Program.DoRefresh( Identity );

                  // As in MoveRight, the reload leaves no DTC row selected, so the left arrow and
                  // the mapping panel are disabled until the user picks an item again.
                  btnLeft.Enabled = false;
                  scItems.Panel2.Enabled = false;
                  DoRefresh();
                  ChangesMade = true;
               }
            }
            catch (Exception traceException)
            {
               string[] exceptionNames = new string[] { "$exception" };
               object[] exceptionValues = new object[] { traceException };
               if (Log.ShouldTrace("MoveLeft()", traceConfig, exceptionNames, exceptionValues))
               {
                  Log.TraceLeave("MoveLeft()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
               }
               throw;
            }
         if (Log.ShouldTrace("MoveLeft()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("MoveLeft()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Resizes the columns in the ListViews.
      /// </summary>
      private void AutoResizeColumns()
		{
         // Fits column widths in all three lists. It is called after every rebuild and every
         // selection change, so widths keep up with the rows currently shown.
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("AutoResizeColumns()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("AutoResizeColumns()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            lvItems.BeginUpdate();
            try
            {
               // An empty list has no content to measure, so it is fitted to its headers instead;
               // this keeps column titles readable.
               if (lvItems.Items.Count == 0)
               {
                  lvItems.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
               }
               else
               {
                  // The item name column is fitted to its text, while the Yes or No column is
                  // fitted to its header.
                  lvItems.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
                  lvItems.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.HeaderSize);
               }
            }
            finally
            {
               lvItems.EndUpdate();
            }

            lvAvailable.BeginUpdate();
            try
            {
               // The available list has a single column, fitted to its content when there are rows
               // and to its header otherwise.
               if (lvAvailable.Items.Count == 0)
               {
                  lvAvailable.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
               }
               else
               {
                  lvAvailable.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
               }
            }
            finally
            {
               lvAvailable.EndUpdate();
            }

            lvMapped.BeginUpdate();
            try
            {
               // The mapped list follows the same rule, so clearing it on a new selection shrinks
               // its column back to the header width.
               if (lvMapped.Items.Count == 0)
               {
                  lvMapped.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
               }
               else
               {
                  lvMapped.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
               }
            }
            finally
            {
               lvMapped.EndUpdate();
            }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("AutoResizeColumns()", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("AutoResizeColumns()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("AutoResizeColumns()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("AutoResizeColumns()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Closes the window; the result is OK only when everything is mapped
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void btnClose_Click(object sender, EventArgs e)
		{
         // Sets the dialog result from the stored lists, then closes the form.
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("btnClose_Click(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("btnClose_Click(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
            // The dialog result is OK only when the last load returned no available items; for
            // example, three items still available give Cancel. The check uses the stored list, so
            // it reflects the last refresh rather than the rows on screen.
            if (ThisCTIs.Count == 0)
            {
               DialogResult = DialogResult.OK;
            }
            else
            {
               // There are still items unmapped
               DialogResult = DialogResult.Cancel;
            }

            // Close runs in both cases, so Cancel here means the dialog ended with items unmapped,
            // not that the user aborted.
            this.Close();
         }
         catch (Exception ex)
         {
            // A failure while closing is reported rather than thrown, and the form may then stay
            // open.
            Program.HandleError(ex, Program.Severity.Medium);
         }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("btnClose_Click(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("btnClose_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("btnClose_Click(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("btnClose_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// populates details and enables move buttons
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
      {
         // Fills the mapped list for the newly selected DTC item and enables the mapping panel
         // only while an item is selected.
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("lvItems_SelectedIndexChanged(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("lvItems_SelectedIndexChanged(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
            lvMapped.BeginUpdate();
            try
            {
                  // The list is cleared first, so deselecting an item, or reaching this handler
                  // after a rebuild, leaves it empty.
                  lvMapped.Items.Clear();

                  if (lvItems.SelectedItems.Count > 0)
                  {
                     // The panel with the available and mapped lists and the arrows becomes usable
                     // only once a DTC item is chosen, which is what MoveRight relies on.
                     scItems.Panel2.Enabled = true;

                     DTCInfo ti = (DTCInfo)lvItems.SelectedItems[0].Tag;
                     // Finds the item's index by comparing IDs, because ThisMIs is only addressed
                     // by position. If no ID matches, the mapped list stays empty; if several rows
                     // share an ID, the first match wins because of the break.
                     for( int x = 0; x < ThisDTIs.Count; x++ )
                     {
                        if (ThisDTIs[x].ID == ti.ID)
                        {
                           // Each mapped entry keeps its MapInfo in Tag so MoveLeft can send the
                           // original objects to the server.
                           foreach (MapInfo mi in ThisMIs[x])
                           {
                              ListViewItem lvi = new ListViewItem(mi.Name) { Tag = mi };
                              lvMapped.Items.Add(lvi);
                           }

                           break;
                        }
                     }
                  }
                  else
                  {
                     // With no DTC item selected the panel is disabled, so neither arrow nor
                     // double click can act on it.
                     scItems.Panel2.Enabled = false;
                  }
               }
               finally
               {
                  lvMapped.EndUpdate();
               }

               // Widths are refitted so the mapped column matches its new rows, or shrinks to the
               // header when the list is empty.
               AutoResizeColumns();
            }
            catch (Exception ex)
            {
               Program.HandleError(ex, Program.Severity.Medium);
            }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("lvItems_SelectedIndexChanged(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("lvItems_SelectedIndexChanged(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("lvItems_SelectedIndexChanged(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("lvItems_SelectedIndexChanged(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Enables the ">" button which is only used for mapping an item.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void lvAvailable_SelectedIndexChanged(object sender, EventArgs e)
      {
         // Keeps the arrows consistent with a selection in the available list.
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("lvAvailable_SelectedIndexChanged(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("lvAvailable_SelectedIndexChanged(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
               // The right arrow needs both an editable calculation and at least one selected
               // available entry.
               btnRight.Enabled = Editable && lvAvailable.SelectedItems.Count > 0;
               // Selecting in one list disables the other arrow, so only the move for the list
               // last changed is offered; selections left in the other list are not acted on.
               btnLeft.Enabled = false;

               AutoResizeColumns();
            }
            catch (Exception ex)
            {
               Program.HandleError(ex, Program.Severity.Medium);
            }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("lvAvailable_SelectedIndexChanged(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("lvAvailable_SelectedIndexChanged(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("lvAvailable_SelectedIndexChanged(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("lvAvailable_SelectedIndexChanged(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Enables the "<" button which is only used for unmapping an item.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void lvMapped_SelectedIndexChanged(object sender, EventArgs e)
      {
         // Mirror of the available-list handler for the mapped list.
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("lvMapped_SelectedIndexChanged(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("lvMapped_SelectedIndexChanged(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
               // The left arrow needs an editable calculation and at least one selected mapped
               // entry; the right arrow is turned off for the same reason as before.
               btnLeft.Enabled = Editable && lvMapped.SelectedItems.Count > 0;
               btnRight.Enabled = false;

               AutoResizeColumns();
            }
            catch (Exception ex)
            {
               Program.HandleError(ex, Program.Severity.Medium);
            }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("lvMapped_SelectedIndexChanged(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("lvMapped_SelectedIndexChanged(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("lvMapped_SelectedIndexChanged(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("lvMapped_SelectedIndexChanged(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Runs MoveRight and reports any failure through Program.HandleError, so a failed server
      /// call or reload leaves the dialog open instead of escaping the event.
      /// </summary>
      private void btnRight_Click(object sender, EventArgs e)
      {
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("btnRight_Click(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("btnRight_Click(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
            // The button is only enabled when Editable is true and entries are selected, so
            // MoveRight does no check of its own on Editable.
            MoveRight();
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("btnRight_Click(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("btnRight_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("btnRight_Click(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("btnRight_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Runs MoveLeft with the same error handling as the right arrow.
      /// </summary>
      private void btnLeft_Click(object sender, EventArgs e)
      {
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("btnLeft_Click(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("btnLeft_Click(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
            MoveLeft();
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("btnLeft_Click(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("btnLeft_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("btnLeft_Click(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("btnLeft_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Fires if a user double clicks an item in the list view
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void lvAvailable_ItemActivate(object sender, EventArgs e)
		{
         // A double click, or Enter, on an available entry maps it at once, like pressing the
         // right arrow.
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("lvAvailable_ItemActivate(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("lvAvailable_ItemActivate(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
            // Activation does not pass through the button's Enabled state, so Editable is checked
            // here to keep a read-only calculation from being changed.
            if (Editable)
            {
               MoveRight();
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("lvAvailable_ItemActivate(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("lvAvailable_ItemActivate(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("lvAvailable_ItemActivate(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("lvAvailable_ItemActivate(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Fires if a user double clicks an item in the list view
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void lvMapped_ItemActivate(object sender, EventArgs e)
		{
         object[] paramValues = new object[] { sender, e };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("lvMapped_ItemActivate(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues))
         {
            Log.TraceEnter("lvMapped_ItemActivate(Object, EventArgs)", traceConfig, new string[] { "sender", "e" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            try
            {
            // Same guard as for the available list, for a double click on a mapped entry, which
            // unmaps it.
            if (Editable)
            {
               MoveLeft();
            }
         }
         catch (Exception ex)
         {
            Program.HandleError(ex, Program.Severity.Medium);
         }
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("lvMapped_ItemActivate(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("lvMapped_ItemActivate(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("lvMapped_ItemActivate(Object, EventArgs)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("lvMapped_ItemActivate(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing"></param>
      protected override void Dispose( bool disposing )
      {
         // Standard form cleanup, traced like the other members.
         object[] paramValues = new object[] { disposing };
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("Dispose(Boolean)", traceConfig, new string[] { "disposing" }, paramValues))
         {
            Log.TraceEnter("Dispose(Boolean)", traceConfig, new string[] { "disposing" }, paramValues);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            // The designer container is disposed only on an explicit dispose, not from a
            // finalizer, and only if it exists.
            if( disposing && (components != null) )
            {
               components.Dispose();
            }
            // The base dispose runs in every case, after the container, so the base form can
            // release its own resources.
            base.Dispose( disposing );
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("Dispose(Boolean)", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("Dispose(Boolean)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("Dispose(Boolean)", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("Dispose(Boolean)", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Container for designer components; disposed in Dispose when it is not null.
      /// </summary>
      private IContainer components;
      private Button btnClose;
      private Panel mainPanel;
      /// <summary>
      /// Left panel holds the DTC item list; the right panel holds the mapping table and starts
      /// disabled until a DTC item is selected.
      /// </summary>
      private SplitContainer scItems;
      /// <summary>
      /// Unmaps the selected mapped entries; starts disabled and is enabled by a load or a
      /// selection in the mapped list.
      /// </summary>
      private Button btnLeft;
      /// <summary>
      /// Maps the selected available entries to the selected DTC item; starts disabled like the
      /// left arrow.
      /// </summary>
      private Button btnRight;
      /// <summary>
      /// Three columns: the available list on the left, the two arrows stacked in a fixed middle
      /// column, and the mapped list on the right.
      /// </summary>
      private TableLayoutPanel tlpMap;
      /// <summary>
      /// Single-selection list of DTC items, showing the name and a Yes or No for whether anything
      /// is mapped to it.
      /// </summary>
      private ListView lvItems;
      private ColumnHeader Item;
      private ColumnHeader Mapped;
      /// <summary>
      /// Entries mapped to the selected DTC item; multiple selection is left at the default, so
      /// several can be unmapped at once.
      /// </summary>
      private ListView lvMapped;
      /// <summary>
      /// Available CT items, refilled from the server on each refresh; its selection drives the
      /// right arrow.
      /// </summary>
      private ListView lvAvailable;
      private ColumnHeader CTMappedItem;
      private ColumnHeader CTItem;

      /// <summary>
      /// Required method for Designer support.
      /// </summary>
      private void InitializeComponent()
      {
         Tuple<string, string>[] traceConfig = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
         long startTicks = default;
         if (Log.ShouldTrace("InitializeComponent()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceEnter("InitializeComponent()", traceConfig, (string[])null, (object[])null);
            startTicks = Stopwatch.GetTimestamp();
         }
         try
         {
            this.btnClose = new Button();
            this.mainPanel = new Panel();
            this.scItems = new SplitContainer();
            this.lvItems = new ListView();
            this.Item = new ColumnHeader();
            this.Mapped = new ColumnHeader();
            this.tlpMap = new TableLayoutPanel();
            this.lvMapped = new ListView();
            this.CTMappedItem = new ColumnHeader();
            this.lvAvailable = new ListView();
            this.CTItem = new ColumnHeader();
            this.btnRight = new Button();
            this.btnLeft = new Button();
            this.mainPanel.SuspendLayout();
            this.scItems.Panel1.SuspendLayout();
            this.scItems.Panel2.SuspendLayout();
            this.scItems.SuspendLayout();
            this.tlpMap.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Location = new Point(601, 288);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.mainPanel.Controls.Add(this.scItems);
            this.mainPanel.Location = new Point(12, 12);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new Size(668, 270);
            this.mainPanel.TabIndex = 3;
            // 
            // scItems
            // 
            this.scItems.Dock = DockStyle.Fill;
            this.scItems.Location = new Point(0, 0);
            this.scItems.Name = "scItems";
            this.scItems.Panel1.Controls.Add(this.lvItems);
            this.scItems.Panel2.Controls.Add(this.tlpMap);
            this.scItems.Panel2.Enabled = false;
            this.scItems.Size = new Size(668, 270);
            this.scItems.SplitterDistance = 226;
            this.scItems.TabIndex = 0;
            // 
            // lvItems
            // 
            this.lvItems.Columns.AddRange(new ColumnHeader[] { this.Item, this.Mapped });
            this.lvItems.Dock = DockStyle.Fill;
            this.lvItems.FullRowSelect = true;
            this.lvItems.HideSelection = false;
            this.lvItems.Location = new Point(0, 0);
            this.lvItems.MultiSelect = false;
            this.lvItems.Name = "lvItems";
            this.lvItems.Size = new Size(226, 270);
            this.lvItems.TabIndex = 0;
            this.lvItems.UseCompatibleStateImageBehavior = false;
            this.lvItems.View = View.Details;
            this.lvItems.SelectedIndexChanged += new EventHandler(this.lvItems_SelectedIndexChanged);
            // 
            // Item
            // 
            this.Item.Text = "Item";
            this.Item.Width = 150;
            // 
            // Mapped
            // 
            this.Mapped.Text = "Mapped";
            // 
            // tlpMap
            // 
            this.tlpMap.ColumnCount = 3;
            this.tlpMap.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpMap.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tlpMap.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpMap.Controls.Add(this.lvMapped, 2, 0);
            this.tlpMap.Controls.Add(this.lvAvailable, 0, 0);
            this.tlpMap.Controls.Add(this.btnRight, 1, 1);
            this.tlpMap.Controls.Add(this.btnLeft, 1, 2);
            this.tlpMap.Dock = DockStyle.Fill;
            this.tlpMap.Location = new Point(0, 0);
            this.tlpMap.Name = "tlpMap";
            this.tlpMap.RowCount = 4;
            this.tlpMap.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tlpMap.RowStyles.Add(new RowStyle());
            this.tlpMap.RowStyles.Add(new RowStyle());
            this.tlpMap.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tlpMap.Size = new Size(438, 270);
            this.tlpMap.TabIndex = 0;
            // 
            // lvMapped
            // 
            this.lvMapped.Columns.AddRange(new ColumnHeader[] { this.CTMappedItem });
            this.lvMapped.Dock = DockStyle.Fill;
            this.lvMapped.FullRowSelect = true;
            this.lvMapped.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvMapped.HideSelection = false;
            this.lvMapped.Location = new Point(247, 3);
            this.lvMapped.Name = "lvMapped";
            this.tlpMap.SetRowSpan(this.lvMapped, 4);
            this.lvMapped.Size = new Size(188, 264);
            this.lvMapped.TabIndex = 3;
            this.lvMapped.UseCompatibleStateImageBehavior = false;
            this.lvMapped.View = View.Details;
            this.lvMapped.ItemActivate += new EventHandler(this.lvMapped_ItemActivate);
            this.lvMapped.SelectedIndexChanged += new EventHandler(this.lvMapped_SelectedIndexChanged);
            // 
            // CTMappedItem
            // 
            this.CTMappedItem.Text = "Mapped";
            this.CTMappedItem.Width = 170;
            // 
            // lvAvailable
            // 
            this.lvAvailable.Columns.AddRange(new ColumnHeader[] { this.CTItem });
            this.lvAvailable.Dock = DockStyle.Fill;
            this.lvAvailable.FullRowSelect = true;
            this.lvAvailable.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvAvailable.HideSelection = false;
            this.lvAvailable.Location = new Point(3, 3);
            this.lvAvailable.Name = "lvAvailable";
            this.tlpMap.SetRowSpan(this.lvAvailable, 4);
            this.lvAvailable.Size = new Size(188, 264);
            this.lvAvailable.TabIndex = 0;
            this.lvAvailable.UseCompatibleStateImageBehavior = false;
            this.lvAvailable.View = View.Details;
            this.lvAvailable.ItemActivate += new EventHandler(this.lvAvailable_ItemActivate);
            this.lvAvailable.SelectedIndexChanged += new EventHandler(this.lvAvailable_SelectedIndexChanged);
            // 
            // CTItem
            // 
            this.CTItem.Text = "Available";
            this.CTItem.Width = 170;
            // 
            // btnRight
            // 
            this.btnRight.Anchor = AnchorStyles.None;
            this.btnRight.Enabled = false;
            this.btnRight.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnRight.Location = new Point(199, 107);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new Size(40, 25);
            this.btnRight.TabIndex = 1;
            this.btnRight.Text = "&>";
            this.btnRight.UseVisualStyleBackColor = true;
            this.btnRight.Click += new EventHandler(this.btnRight_Click);
            // 
            // btnLeft
            // 
            this.btnLeft.Anchor = AnchorStyles.None;
            this.btnLeft.Enabled = false;
            this.btnLeft.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnLeft.Location = new Point(199, 138);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new Size(40, 25);
            this.btnLeft.TabIndex = 2;
            this.btnLeft.Text = "&<";
            this.btnLeft.UseVisualStyleBackColor = true;
            this.btnLeft.Click += new EventHandler(this.btnLeft_Click);
            // 
            // DTCMapping
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(692, 323);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(600, 350);
            this.Name = "DTCMapping";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Map Movement in Current Tax Calculation";
            this.Load += new EventHandler(this.DTCMapping_Load);
            this.mainPanel.ResumeLayout(false);
            this.scItems.Panel1.ResumeLayout(false);
            this.scItems.Panel2.ResumeLayout(false);
            this.scItems.ResumeLayout(false);
            this.tlpMap.ResumeLayout(false);
            this.ResumeLayout(false);
         }
         catch (Exception traceException)
         {
            string[] exceptionNames = new string[] { "$exception" };
            object[] exceptionValues = new object[] { traceException };
            if (Log.ShouldTrace("InitializeComponent()", traceConfig, exceptionNames, exceptionValues))
            {
               Log.TraceLeave("InitializeComponent()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
            }
            throw;
         }
         if (Log.ShouldTrace("InitializeComponent()", traceConfig, (string[])null, (object[])null))
         {
            Log.TraceLeave("InitializeComponent()", traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
         }
      }

      #endregion
   }

}
