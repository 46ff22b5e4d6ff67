/*
 * Opens an overview calculation tab in the main window and holds a shared display year range.
 * OpenNewOverview builds an OverviewControl, adds it as a document of the main form, pins it with
 * the pin button hidden, then focuses and activates it. It then also activates and selects it in
 * tvMain. The call is wrapped by tracing that records entry, elapsed time and any exception, which
 * is rethrown.
 */
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using System;
using RenveFen.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Calculations;

namespace RenveFen.Helpers
{
    public static class OverviewHelper
    {
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter __cbt = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(OverviewHelper));
        /// <summary>
        /// Both bounds are computed once, in the static constructor, from the local clock's current
        /// year Y: start is Y-2 and end is Y+1, four years inclusive. Because the fields are public
        /// and writable, a later assignment changes the range for every reader.
        /// </summary>
        public static int DisplayYearStart;
        public static int DisplayYearEnd;

        static OverviewHelper()
        {
            DisplayYearStart = DateTime.Now.Year - 2;
            DisplayYearEnd = DateTime.Now.Year + 1;
        }

        public static void OpenNewOverview()
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("OpenNewOverview()", new[] { Tuple.Create("traceLevel", "4") }, null, null))
            {
                __cbt.TraceEnter("OpenNewOverview()", new[] { Tuple.Create("traceLevel", "4") }, null, null);
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                var mainForm = Program.MainTCForm;

                var control = new OverviewControl();
                // The as-cast relies on AddDocument returning a tabbed Document; any other type
                // leaves doc null and the next line throws.
                var doc = mainForm.AddDocument(control) as Document;
                doc.Properties.ShowPinButton = DevExpress.Utils.DefaultBoolean.False;
                doc.Pinned = true;
                doc.Form.Focus();
                doc.Manager.View.ActivateDocument(control);

                mainForm.tvMain.Controller.Activate(doc);
                mainForm.tvMain.Controller.Select(doc);
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("OpenNewOverview()", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("OpenNewOverview()", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("OpenNewOverview()", new[] { Tuple.Create("traceLevel", "4") }, null, null))
            {
                __cbt.TraceLeave("OpenNewOverview()", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
