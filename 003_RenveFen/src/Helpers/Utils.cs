/*
 * Sends every server request through ConnectionUtils with the program's instance token and proxy,
 * and keeps the main form's ServerUnavailable flag current through three callbacks: the first
 * clears it, the other two set it. Each request shows the wait cursor and restores it in a finally
 * block, even when the call throws. LogoutUser builds on ServerPostCall, and both CreateLockInfo
 * overloads copy the caller's identity from the same instance token. Every method uses the same
 * tracing: an enter record with a start timestamp, then a leave record with the result or the
 * exception, which is rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Properties;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// Shared logger for all tracing in this class. ShouldTrace decides per call whether enter
        /// and leave records are written, and the start timestamp is taken only when the enter
        /// record is.
        /// </summary>
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter __cbt = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(Utils));
        /// <summary>
        /// Synchronous GET: blocks the calling thread until ConnectionUtils returns the response
        /// converted to T, with the wait cursor shown the whole time. An exception from the call
        /// passes through unchanged after the cursor is restored and the failure is traced.
        /// </summary>
        public static T ServerGetCall<T>(string path)
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("ServerGetCall(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path" }, new object[] { path }))
            {
                __cbt.TraceEnter("ServerGetCall(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path" }, new object[] { path });
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            T res;
            try
            {
                Program.CursorWait();
                // The inner try/finally restores the cursor before the outer catch traces the
                // exception, so a failed call does not leave the wait cursor showing.
                try
                {
                    // The three lambdas write Program.MainTCForm.ServerUnavailable, so MainTCForm
                    // must exist whenever one of them runs. Which request outcome fires each
                    // lambda is decided inside ConnectionUtils.
                    res = ConnectionUtils.ServerGetCall<T>(path, Program.InstanceToken, Program.Proxy, () => Program.MainTCForm.ServerUnavailable = false, () => Program.MainTCForm.ServerUnavailable = true, () => Program.MainTCForm.ServerUnavailable = true);
                }
                finally
                {
                    Program.CursorNormal();
                }
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("ServerGetCall(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("ServerGetCall(String)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                // Rethrowing with a bare throw keeps the original exception and its stack trace,
                // so callers see the failure from ConnectionUtils itself.
                throw;
            }
            // The leave record uses a null name slot paired with the returned value, so the trace
            // shows what the call produced.
            if (__cbt.ShouldTrace("ServerGetCall(String)", new[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { res }))
            {
                __cbt.TraceLeave("ServerGetCall(String)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { res });
            }
            return res;
        }

        /// <summary>
        /// Synchronous POST with the same flow as ServerGetCall, except that data is passed along
        /// to ConnectionUtils with the path.
        /// </summary>
        public static T ServerPostCall<T>(string path, object data)
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("ServerPostCall(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path", "data" }, new object[] { path, data }))
            {
                __cbt.TraceEnter("ServerPostCall(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path", "data" }, new object[] { path, data });
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            T res;
            try
            {
                Program.CursorWait();
                try
                {
                    res = ConnectionUtils.ServerPostCall<T>(path, data, Program.InstanceToken, Program.Proxy, () => Program.MainTCForm.ServerUnavailable = false, () => Program.MainTCForm.ServerUnavailable = true, () => Program.MainTCForm.ServerUnavailable = true);
                }
                finally
                {
                    Program.CursorNormal();
                }
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("ServerPostCall(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("ServerPostCall(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("ServerPostCall(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { res }))
            {
                __cbt.TraceLeave("ServerPostCall(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { res });
            }
            return res;
        }

        /// <summary>
        /// Returns the Task from ConnectionUtils without awaiting it. The finally therefore
        /// restores the cursor as soon as the task is handed back, which can be before the request
        /// finishes. A failure that surfaces later through the task is not traced here; only
        /// exceptions thrown while starting the call are. The leave record logs the Task object,
        /// not its result.
        /// </summary>
        public static Task<T> ServerGetCallAsync<T>(string path)
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("ServerGetCallAsync(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path" }, new object[] { path }))
            {
                __cbt.TraceEnter("ServerGetCallAsync(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path" }, new object[] { path });
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Task<T> res;
            try
            {
                Program.CursorWait();
                try
                {
                    // An exception thrown before a task exists is caught and traced below, unlike
                    // a failure stored in the returned task, which only whoever awaits it will
                    // see.
                    res = ConnectionUtils.ServerGetCallAsync<T>(path, Program.InstanceToken, Program.Proxy, () => Program.MainTCForm.ServerUnavailable = false, () => Program.MainTCForm.ServerUnavailable = true, () => Program.MainTCForm.ServerUnavailable = true);
                }
                finally
                {
                    Program.CursorNormal();
                }
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("ServerGetCallAsync(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("ServerGetCallAsync(String)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("ServerGetCallAsync(String)", new[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { res }))
            {
                __cbt.TraceLeave("ServerGetCallAsync(String)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { res });
            }
            return res;
        }

        /// <summary>
        /// Unlike the other wrappers this method is async and awaits the download. The wait cursor
        /// therefore stays up until the whole transfer ends or fails, and any exception raised
        /// during the transfer is traced before being rethrown. Progress reporting and the
        /// cancellation token go straight to ConnectionUtils.
        /// </summary>
        public static async Task ServerDownloadAsync(string path, Stream destination, IProgress<float> progressReporting, CancellationToken cancellationToken = default)
        {
            // Tracing here does not consult ShouldTrace: the start timestamp is always taken and
            // the enter and leave records are always handed to the logger.
            long __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            __cbt.TraceEnter("ServerDownloadAsync(String, Stream, IProgress`1, CancellationToken)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path", "destination", "progressReporting", "cancellationToken" }, new object[] { path, destination, progressReporting, cancellationToken });
            try
            {
                Program.CursorWait();
                try
                {
                    // destination is written by ConnectionUtils; this method itself neither
                    // disposes nor rewinds it.
                    await ConnectionUtils.ServerDownloadAsync(path, destination, progressReporting, Program.InstanceToken, Program.Proxy, () => Program.MainTCForm.ServerUnavailable = false, () => Program.MainTCForm.ServerUnavailable = true, () => Program.MainTCForm.ServerUnavailable = true, cancellationToken);
                }
                finally
                {
                    Program.CursorNormal();
                }
            }
            catch (Exception __cbex)
            {
                __cbt.TraceLeave("ServerDownloadAsync(String, Stream, IProgress`1, CancellationToken)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                throw;
            }
            __cbt.TraceLeave("ServerDownloadAsync(String, Stream, IProgress`1, CancellationToken)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Asynchronous POST with the same behaviour as ServerGetCallAsync. The task is returned
        /// unawaited, so the cursor is restored once the call has started, and later failures reach
        /// only whoever awaits the task.
        /// </summary>
        public static Task<T> ServerPostCallAsync<T>(string path, object data)
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("ServerPostCallAsync(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path", "data" }, new object[] { path, data }))
            {
                __cbt.TraceEnter("ServerPostCallAsync(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "path", "data" }, new object[] { path, data });
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Task<T> res;
            try
            {
                Program.CursorWait();
                try
                {
                    res = ConnectionUtils.ServerPostCallAsync<T>(path, data, Program.InstanceToken, Program.Proxy, () => Program.MainTCForm.ServerUnavailable = false, () => Program.MainTCForm.ServerUnavailable = true, () => Program.MainTCForm.ServerUnavailable = true);
                }
                finally
                {
                    Program.CursorNormal();
                }
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("ServerPostCallAsync(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("ServerPostCallAsync(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("ServerPostCallAsync(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { res }))
            {
                __cbt.TraceLeave("ServerPostCallAsync(String, Object)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { res });
            }
            return res;
        }

        /// <summary>
        /// Does nothing when no user is logged in (CurrentUserID is 0). Local session state is
        /// cleared only after the server logout call succeeds or fails with one of the two
        /// tolerated messages.
        /// </summary>
        public static void LogoutUser()
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("LogoutUser()", new[] { Tuple.Create("traceLevel", "4") }, null, null))
            {
                __cbt.TraceEnter("LogoutUser()", new[] { Tuple.Create("traceLevel", "4") }, null, null);
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Only CurrentUserID decides whether a logout is attempted. IsLoggedIn is not
                // read, so a nonzero ID with IsLoggedIn already false still triggers the server
                // call.
                if (Program.InstanceToken.CurrentUserID != 0)
                    {
                        try
                        {
                            // The server is told what to log out by InstanceID alone, and the
                            // string reply is discarded. Going through ServerPostCall shows the
                            // wait cursor and updates ServerUnavailable like any other request.
                            ServerPostCall<string>("Access/LogoutUser", new Dictionary<string, object> { { "InstanceID", Program.InstanceToken.InstanceID } });
                        }
                        catch (Exception ex)
                        {
                            // Errors whose message starts with one of these two exact prefixes are
                            // swallowed, and the comparison is ordinal and case-sensitive. In that
                            // case the logout counts as done and the local login state is cleared
                            // below. Any other error is rethrown.
                            if (!ex.Message.StartsWith("Invalid object name ", StringComparison.Ordinal) &&
                                !ex.Message.StartsWith("You are not authorised to perform this action", StringComparison.Ordinal))
                                throw;
                        }
                        // These resets run only if the POST did not throw or threw one of the two
                        // messages above. The order of the resets themselves does not matter.
                        Program.IsLoggedIn = false;
                        Program.CurrentUser = null;
                        Program.InstanceToken.CurrentUserID = 0;
                        Program.InstanceToken.SessionID = string.Empty;
                        // Roles becomes an empty array rather than null, so code that enumerates
                        // it after logout finds no roles instead of failing.
                        Program.Roles = new string[0];
                    }
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("LogoutUser()", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("LogoutUser()", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("LogoutUser()", new[] { Tuple.Create("traceLevel", "4") }, null, null))
            {
                __cbt.TraceLeave("LogoutUser()", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Builds the lock description for one item. lockID, type (stored as CalculationType), id
        /// (ItemID), screen and onceOff come from the caller. Instance, session, machine and user
        /// are read from Program.InstanceToken at the moment of the call, so a LockInfo built
        /// before LogoutUser keeps the old session and user.
        /// </summary>
        public static LockInfo CreateLockInfo(Guid lockID, string type, long id, string screen, bool onceOff = false)
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("CreateLockInfo(Guid, String, Int64, String, Boolean)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "lockID", "type", "id", "screen", "onceOff" }, new object[] { lockID, type, id, screen, onceOff }))
            {
                __cbt.TraceEnter("CreateLockInfo(Guid, String, Int64, String, Boolean)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "lockID", "type", "id", "screen", "onceOff" }, new object[] { lockID, type, id, screen, onceOff });
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            LockInfo __cbr;
            try
            {
                __cbr = new LockInfo
                {
                    LockID = lockID,
                    CalculationType = type,
                    ItemID = id,
                    Screen = screen,
                    InstanceID = Program.InstanceToken.InstanceID,
                    SessionID = Program.InstanceToken.SessionID,
                    MachineName = Program.InstanceToken.MachineName,
                    UserID = Program.InstanceToken.CurrentUserID,
                    OnceOff = onceOff
                };
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("CreateLockInfo(Guid, String, Int64, String, Boolean)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("CreateLockInfo(Guid, String, Int64, String, Boolean)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("CreateLockInfo(Guid, String, Int64, String, Boolean)", new[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { __cbr }))
            {
                __cbt.TraceLeave("CreateLockInfo(Guid, String, Int64, String, Boolean)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __cbr });
            }
            return __cbr;
        }

        /// <summary>
        /// Returns a LockInfo that names no item: LockID, CalculationType, ItemID, Screen and
        /// OnceOff are left at empty, zero or false values. As in the other overload, only the
        /// caller's identity is filled from Program.InstanceToken.
        /// </summary>
        public static LockInfo CreateLockInfo()
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("CreateLockInfo()", new[] { Tuple.Create("traceLevel", "4") }, null, null))
            {
                __cbt.TraceEnter("CreateLockInfo()", new[] { Tuple.Create("traceLevel", "4") }, null, null);
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            LockInfo __cbr;
            try
            {
                __cbr = new LockInfo
                {
                    LockID = Guid.Empty,
                    CalculationType = string.Empty,
                    ItemID = 0,
                    Screen = string.Empty,
                    InstanceID = Program.InstanceToken.InstanceID,
                    SessionID = Program.InstanceToken.SessionID,
                    MachineName = Program.InstanceToken.MachineName,
                    UserID = Program.InstanceToken.CurrentUserID,
                    OnceOff = false
                };
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("CreateLockInfo()", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("CreateLockInfo()", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("CreateLockInfo()", new[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { __cbr }))
            {
                __cbt.TraceLeave("CreateLockInfo()", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __cbr });
            }
            return __cbr;
        }

        /// <summary>
        /// Looks up a resource by name. ResourceManager.GetObject returns null for an unknown name
        /// and the cast passes null through, so callers get null rather than an exception. A
        /// resource that exists but is not a Bitmap makes the cast throw InvalidCastException,
        /// which is traced and rethrown.
        /// </summary>
        public static Bitmap GetImage(string name)
        {
            long __cbstartTime = 0;
            if (__cbt.ShouldTrace("GetImage(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "name" }, new object[] { name }))
            {
                __cbt.TraceEnter("GetImage(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "name" }, new object[] { name });
                __cbstartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Bitmap __cbr;
            try
            {
                // When Resources.Culture is null, the ResourceManager falls back to the current UI
                // culture.
                __cbr = (Bitmap)RenveFen.Properties.Resources.ResourceManager.GetObject(name, RenveFen.Properties.Resources.Culture);
            }
            catch (Exception __cbex)
            {
                if (__cbt.ShouldTrace("GetImage(String)", new[] { Tuple.Create("traceLevel", "4") }, new[] { "$exception" }, new object[] { __cbex }))
                {
                    __cbt.TraceLeave("GetImage(String)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __cbex });
                }
                throw;
            }
            if (__cbt.ShouldTrace("GetImage(String)", new[] { Tuple.Create("traceLevel", "4") }, new string[] { null }, new object[] { __cbr }))
            {
                __cbt.TraceLeave("GetImage(String)", new[] { Tuple.Create("traceLevel", "4") }, __cbstartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { __cbr });
            }
            return __cbr;
        }
    }
}
