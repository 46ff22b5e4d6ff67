/*
 * Shows server log entries pushed live over SignalR in a list view, newest first, and lets the
 * user copy one cell or a whole row to the clipboard. The Load handler opens the hub connection,
 * and each "sendLogEvent" message is routed to LogEvent, which builds a row and inserts it on the
 * UI thread, trimming the list to MaxItems. Mouse-down records the focused row and the clicked
 * column in _lastSubItemIndex, and the cell copy reads that shared state later, while Ctrl+C and
 * the context menu drive the copy methods. The Disposed handler closes the connection and unhooks
 * the list handlers. Every method is wrapped in the same tracing pattern: entry is traced with a
 * start timestamp, and the exit is traced with either the return value or the exception, which is
 * then rethrown unchanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.AspNet.SignalR.Client;
using Serilog.Sinks.SignalR.Data;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Collections.Generic;
using System.Diagnostics;

namespace RenveFen.Client.UserControls
{
    public partial class ServerLogStream : RefreshControl
    {
        /// <summary>
        /// Stays null until SetupSignalR runs from Load, so the Disposed handler has to tolerate a
        /// control that was never loaded or whose connection setup failed.
        /// </summary>
        private HubConnection _hubConnection;
        /// <summary>
        /// Static, so one logger is shared by every instance and by the designer half of this
        /// class, whose Dispose and InitializeComponent trace through it too.
        /// </summary>
        private static LoggerAdapter ServerLogStreamTracer = LogManagerAdapter.GetLogger(typeof(ServerLogStream));

        /// <summary>
        /// Constant caption for this control; the getter only wraps the fixed string in the trace
        /// calls.
        /// </summary>
        public override string Title
        {
            get
            {
                // Stays 0 when the entry is not traced, and the exit trace then receives 0 as its
                // start timestamp.
                long tSW2 = 0;
                if (ServerLogStreamTracer.ShouldTrace("get_Title()", new[] { Tuple.Create("traceLevel", "3") }, null, null))
                {
                    ServerLogStreamTracer.TraceEnter("get_Title()", new[] { Tuple.Create("traceLevel", "3") }, null, null);
                    tSW2 = Stopwatch.GetTimestamp();
                }

                string retValSW2 = "Server Logs";

                if (ServerLogStreamTracer.ShouldTrace("get_Title()", new[] { Tuple.Create("traceLevel", "3") }, new string[] { null }, new object[] { retValSW2 }))
                    ServerLogStreamTracer.TraceLeave("get_Title()", new[] { Tuple.Create("traceLevel", "3") }, tSW2, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { retValSW2 });
                return retValSW2;
            }
        }

        // max items in the log control
        private const int MaxItems = 100000;

        // remember last clicked sub-item (for copy-by-cell)
        private int _lastSubItemIndex = 0;

        /// <summary>
        /// InitializeComponent builds the list and its columns and hooks Load and Disposed; no
        /// connection is made until the control is loaded.
        /// </summary>
        public ServerLogStream()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Answers whether an existing instance satisfies a request to show a window. The base
        /// class decides first, so anything it accepts wins; otherwise a null dictionary gives
        /// false, and a dictionary gives true only when its "RequestedWindowType" entry equals
        /// "ServerLogStream" exactly, case-sensitive.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            long tSW1907 = 0;
            if (ServerLogStreamTracer.ShouldTrace("CanBringToFront(Dictionary`2)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "matchList" }, new object[] { matchList }))
            {
                ServerLogStreamTracer.TraceEnter("CanBringToFront(Dictionary`2)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "matchList" }, new object[] { matchList });
                tSW1907 = Stopwatch.GetTimestamp();
            }

            bool retValSW1907;
            try
            {
                if (base.CanBringToFront(matchList))
                {
                    retValSW1907 = true;
                }
                else if (matchList == null)
                {
                    retValSW1907 = false;
                }
                else
                {
                    retValSW1907 = false;
                    // Lookup errors are reported through Program.HandleError at medium severity
                    // rather than thrown, and the answer stays false.
                    try
                    {
                        if (matchList.ContainsKey("RequestedWindowType"))
                        {
                            if (matchList["RequestedWindowType"] == "ServerLogStream")
                                retValSW1907 = true;
                        }
                    }
                    catch (Exception e)
                    {
                        Program.HandleError(e, Program.Severity.Medium, null);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("CanBringToFront(Dictionary`2)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("CanBringToFront(Dictionary`2)", new[] { Tuple.Create("traceLevel", "1") }, tSW1907, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("CanBringToFront(Dictionary`2)", new[] { Tuple.Create("traceLevel", "1") }, new string[] { null }, new object[] { retValSW1907 }))
                ServerLogStreamTracer.TraceLeave("CanBringToFront(Dictionary`2)", new[] { Tuple.Create("traceLevel", "1") }, tSW1907, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { retValSW1907 });
            return retValSW1907;
        }

        /// <summary>
        /// Hub callback for one pushed event. The row text is built on the calling thread, and only
        /// the list mutation is marshalled through UIThread. SignalR client handlers may run off
        /// the UI thread, and touching the ListView from there is not allowed in WinForms.
        /// </summary>
        internal void LogEvent(LogEvent evt)
        {
            long tSW3 = 0;
            if (ServerLogStreamTracer.ShouldTrace("LogEvent(LogEvent)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "evt" }, new object[] { evt }))
            {
                ServerLogStreamTracer.TraceEnter("LogEvent(LogEvent)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "evt" }, new object[] { evt });
                tSW3 = Stopwatch.GetTimestamp();
            }

            try
            {
                // Formatted with the current culture, so weekday names follow the client's locale.
                var lvi = new ListViewItem(evt.Timestamp.ToString("ddd MM yyy - HH:mm:ss"));
                lvi.SubItems.Add($"[{evt.Level}] " + evt.RenderedMessage);
                // The Exception column is added only when an exception is present, so rows have
                // either two or three sub-items; CopyFocusedCell clamps its index for this reason.
                if (evt.Exception != null)
                    lvi.SubItems.Add(evt.Exception.ToString());

                // The lock is held for the whole UIThread call, so concurrent callbacks enter it
                // one at a time.
                lock (lvLog)
                {
                    this.UIThread(
                        () =>
                        {
                            // BeginUpdate and EndUpdate suppress repainting while a row is
                            // inserted and older rows are trimmed, so the list redraws once.
                            lvLog.BeginUpdate();

                            // Index 0 puts the newest entry at the top, which makes index MaxItems
                            // the first row past the limit. With 100000 rows, one insert gives
                            // 100001 rows, and RemoveAt(100000) drops the oldest row at the
                            // bottom, leaving 100000.
                            lvLog.Items.Insert(0, lvi);

                            // Keep the log lean
                            while (lvLog.Items.Count > MaxItems)
                                lvLog.Items.RemoveAt(MaxItems);

                            lvLog.EndUpdate();
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("LogEvent(LogEvent)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("LogEvent(LogEvent)", new[] { Tuple.Create("traceLevel", "2") }, tSW3, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("LogEvent(LogEvent)", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("LogEvent(LogEvent)", new[] { Tuple.Create("traceLevel", "2") }, tSW3, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// The handler is registered before Start so that no event arriving right after the
        /// connection opens is dropped. LogEvent is bound as a method group for the "sendLogEvent"
        /// message of the "SignalRSerilogHub" hub.
        /// </summary>
        private void SetupSignalR()
        {
            long tSW4 = 0;
            if (ServerLogStreamTracer.ShouldTrace("SetupSignalR()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
            {
                ServerLogStreamTracer.TraceEnter("SetupSignalR()", new[] { Tuple.Create("traceLevel", "2") }, null, null);
                tSW4 = Stopwatch.GetTimestamp();
            }

            try
            {
                // Connects to whatever ConnectionUtils.CurrentServerUrl holds at load time; a
                // later change to that value does not move an open stream.
                _hubConnection = new HubConnection(ConnectionUtils.CurrentServerUrl);
                var logHub = _hubConnection.CreateHubProxy("SignalRSerilogHub");
                logHub.On<LogEvent>("sendLogEvent", LogEvent);
                // Wait blocks the caller, which is the Load handler on the UI thread, until the
                // connection has started. A failed start surfaces from Wait and is traced and
                // rethrown.
                _hubConnection.Start().Wait();
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("SetupSignalR()", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("SetupSignalR()", new[] { Tuple.Create("traceLevel", "2") }, tSW4, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("SetupSignalR()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("SetupSignalR()", new[] { Tuple.Create("traceLevel", "2") }, tSW4, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Wired to Load in InitializeComponent. If SetupSignalR throws, the mouse, key and menu
        /// wiring below is skipped as well.
        /// </summary>
        private void ServerLogStream_Load(object sender, EventArgs e)
        {
            long tSW5 = 0;
            if (ServerLogStreamTracer.ShouldTrace("ServerLogStream_Load(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                ServerLogStreamTracer.TraceEnter("ServerLogStream_Load(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                tSW5 = Stopwatch.GetTimestamp();
            }

            try
            {
                SetupSignalR();

                // surface which item/subitem was clicked (enables per-cell copy)
                lvLog.MouseDown += LvLog_MouseDown;

                lvLog.KeyDown += LvLog_KeyDown;

                // The menu items call the same copy methods as the keyboard path. Both act on
                // FocusedItem, which LvLog_MouseDown sets before the menu opens on a right-click.
                var cms = new ContextMenuStrip();
                cms.Items.Add("Copy Cell", null, (s, ea) => CopyFocusedCell());
                cms.Items.Add("Copy Row", null, (s, ea) => CopyFocusedRow());

                lvLog.ContextMenuStrip = cms;
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("ServerLogStream_Load(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("ServerLogStream_Load(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW5, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("ServerLogStream_Load(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("ServerLogStream_Load(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW5, Stopwatch.GetTimestamp(), null, null);
        }

        // capture the clicked sub-item so the context menu can target "the cell"
        private void LvLog_MouseDown(object sender, MouseEventArgs e)
        {
            // Runs for any mouse button, so a right-click moves focus and selection to the row
            // under the cursor before the context menu appears.
            long tSW6 = 0;
            if (ServerLogStreamTracer.ShouldTrace("LvLog_MouseDown(Object, MouseEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                ServerLogStreamTracer.TraceEnter("LvLog_MouseDown(Object, MouseEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                tSW6 = Stopwatch.GetTimestamp();
            }

            try
            {
                var info = lvLog.HitTest(e.Location);
                // A click on empty space below the rows hits no item, so the previous focus and
                // column index are kept.
                if (info.Item != null)
                {
                    lvLog.FocusedItem = info.Item;
                    info.Item.Selected = true;

                    // IndexOf returns -1 when the hit test found no sub-item, for example a click
                    // to the right of the last column; this is mapped to 0, the Time column.
                    _lastSubItemIndex = info.Item.SubItems.IndexOf(info.SubItem);
                    if (_lastSubItemIndex < 0)
                        _lastSubItemIndex = 0;
                }
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("LvLog_MouseDown(Object, MouseEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("LvLog_MouseDown(Object, MouseEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW6, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("LvLog_MouseDown(Object, MouseEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("LvLog_MouseDown(Object, MouseEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW6, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Ctrl+C copies the whole focused row, not the last clicked cell. Handled stops the key
        /// from being processed further by the list.
        /// </summary>
        private void LvLog_KeyDown(object sender, KeyEventArgs e)
        {
            long tSW7 = 0;
            if (ServerLogStreamTracer.ShouldTrace("LvLog_KeyDown(Object, KeyEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                ServerLogStreamTracer.TraceEnter("LvLog_KeyDown(Object, KeyEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                tSW7 = Stopwatch.GetTimestamp();
            }

            try
            {
                if (e.Control && e.KeyCode == Keys.C)
                {
                    CopyFocusedRow();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("LvLog_KeyDown(Object, KeyEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("LvLog_KeyDown(Object, KeyEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW7, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("LvLog_KeyDown(Object, KeyEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("LvLog_KeyDown(Object, KeyEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW7, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Copies the text of the remembered column of the focused row. The index is clamped to
        /// that row's sub-items because the remembered column may come from a wider row. For
        /// example, a click on the Exception column records 2, and on a row without an exception (2
        /// sub-items) Min(2, 1) gives 1, so the Details text is copied.
        /// </summary>
        private void CopyFocusedCell()
        {
            long tSW8 = 0;
            if (ServerLogStreamTracer.ShouldTrace("CopyFocusedCell()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
            {
                ServerLogStreamTracer.TraceEnter("CopyFocusedCell()", new[] { Tuple.Create("traceLevel", "2") }, null, null);
                tSW8 = Stopwatch.GetTimestamp();
            }

            try
            {
                // Only the focused item is used; other selected rows are ignored.
                var item = lvLog.FocusedItem;
                if (item != null)
                {
                    int idx = Math.Max(0, Math.Min(_lastSubItemIndex, item.SubItems.Count - 1));
                    Clipboard.SetText(item.SubItems[idx].Text ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("CopyFocusedCell()", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("CopyFocusedCell()", new[] { Tuple.Create("traceLevel", "2") }, tSW8, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("CopyFocusedCell()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("CopyFocusedCell()", new[] { Tuple.Create("traceLevel", "2") }, tSW8, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Builds one tab-separated line from the focused row's sub-items for pasting into a
        /// spreadsheet or text file. Tabs, carriage returns and line feeds inside a cell become
        /// spaces so that a multi-line exception stack still yields a single line with the column
        /// boundaries intact.
        /// </summary>
        private void CopyFocusedRow()
        {
            long tSW9 = 0;
            if (ServerLogStreamTracer.ShouldTrace("CopyFocusedRow()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
            {
                ServerLogStreamTracer.TraceEnter("CopyFocusedRow()", new[] { Tuple.Create("traceLevel", "2") }, null, null);
                tSW9 = Stopwatch.GetTimestamp();
            }

            try
            {
                var item = lvLog.FocusedItem;
                if (item != null)
                {
                    // A row without an exception yields two fields, not an empty third field.
                    var line = string.Join("\t", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => (s.Text ?? string.Empty).Replace("\t", " ").Replace("\r", " ").Replace("\n", " ")));
                    Clipboard.SetText(line);
                }
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("CopyFocusedRow()", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("CopyFocusedRow()", new[] { Tuple.Create("traceLevel", "2") }, tSW9, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("CopyFocusedRow()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("CopyFocusedRow()", new[] { Tuple.Create("traceLevel", "2") }, tSW9, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Wired to Disposed in InitializeComponent. The null-conditional covers an instance that
        /// was never loaded or whose setup threw before the connection was assigned.
        /// </summary>
        private void ServerLogStream_Disposed(object sender, EventArgs e)
        {
            long tSW10 = 0;
            if (ServerLogStreamTracer.ShouldTrace("ServerLogStream_Disposed(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                ServerLogStreamTracer.TraceEnter("ServerLogStream_Disposed(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                tSW10 = Stopwatch.GetTimestamp();
            }

            try
            {
                // Disposing the connection ends the hub callbacks that reach LogEvent.
                _hubConnection?.Dispose();

                // cleanup handlers
                lvLog.MouseDown -= LvLog_MouseDown;
                lvLog.KeyDown -= LvLog_KeyDown;
            }
            catch (Exception ex)
            {
                if (ServerLogStreamTracer.ShouldTrace("ServerLogStream_Disposed(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { ex }))
                    ServerLogStreamTracer.TraceLeave("ServerLogStream_Disposed(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW10, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            if (ServerLogStreamTracer.ShouldTrace("ServerLogStream_Disposed(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, null, null))
                ServerLogStreamTracer.TraceLeave("ServerLogStream_Disposed(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, tSW10, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
