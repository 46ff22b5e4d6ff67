/*
 * Wraps the client's calls to the server so that each one shows a wait cursor and keeps the main
 * form's ServerUnavailable flag in step with the callbacks handed to ConnectionUtils. The blocking
 * post checks the request path to decide whether to run the call inside a blocking wait window,
 * with a caption built from the path, or to call the server directly. Logout and lock records both
 * use the shared Program.InstanceToken, so a lock built after a completed logout carries user ID 0
 * and an empty session. Each method of Utils itself logs and rethrows exceptions through a
 * per-call trace scope. The nested DownloadManager races a file download against a timeout and the
 * wait operation's cancellation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout.Utils;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Client.Helpers.GoMenuHelper;
using Control = System.Windows.Forms.Control;
using Image = System.Drawing.Image;

namespace RenveFen.Client.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// Blocking GET that never opens a wait window, unlike ServerPostCall; serverUrl is passed
        /// through to ConnectionUtils unchanged.
        /// </summary>
        public static T ServerGetCall<T>(string path, string serverUrl = null)
        {
            // The trace scope is disposed when the method leaves. The catch below only logs at the
            // same trace level and rethrows with a bare throw, so callers see the original
            // exception and stack.
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path, serverUrl }, traceLevel: 1);
            try
            {
                T result;

                // The cursor is reset in the finally, so a failed call does not leave the wait
                // cursor showing.
                Program.CursorWait();
                try
                {
                    result = ConnectionUtils.ServerGetCall<T>(
                        path,
                        Program.InstanceToken,
                        Program.Proxy,
                        () =>
                        {
                            // The first callback clears ServerUnavailable and the other two set
                            // it; ConnectionUtils decides which one runs. Every server call in
                            // this class passes the same three callbacks.
                            Program.MainTCForm.ServerUnavailable = false;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        },
                        serverUrl
                    );
                }
                finally
                {
                    Program.CursorNormal();
                }
                return result;;
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1, __exception);
                throw;
            }
        }

        /// <summary>
        /// Returns false at once when a wait form is already open, so wait windows are never nested
        /// and path is not read in that case. Examples with no form open: "Workbook/PreviewSheet"
        /// gives true, "Comments/GetListXML" gives false because of the prefix, and
        /// "Workbook/GetWorkbookMappableCellListXML" gives false even though it ends in XML and
        /// contains /Get.
        /// </summary>
        private static bool DisplayWaitWindow(string path)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path }, traceLevel: 2);
            try
            {
                // && binds tighter than ||, so the last alternative means "ends with XML and also
                // contains /Get". A path such as "Sheet/SaveXML" therefore gives false.
                return
                    !WaitOperationManager.WaitFormIsAleadyOpen &&
                        path != "Workbook/GetWorkbookMappableCellListXML" &&
                        !path.StartsWith("Comments/") &&
                        !path.StartsWith("Global/") &&
                        (
                            path.StartsWith("Workbook/Preview") ||
                            path.Contains("/UpdateListOfCellValues") ||
                            path.EndsWith("XML") && path.Contains("/Get")
                        );
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 2, __exception);
                throw;
            };
        }

        /// <summary>
        /// Used only to tell the UpdateListOfCellValues case apart. Any other path comes back
        /// unchanged, which ServerPostCall detects by comparing the result with the path.
        /// </summary>
        private static string GetGenericProgressText(string path)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path }, traceLevel: 2);
            try
            {
                return path.Contains("/UpdateListOfCellValues") ?
                    "Please Wait:" : path;
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 2, __exception);
                throw;
            }
        }

        public static T ServerPostCall<T>(string path, object data = null) // callers post some paths without a body
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path, data }, traceLevel: 1);
            try
            {
                // Starts at default so the variable is definitely assigned, because in the
                // wait-window branch it is set only inside the delegate.
                T result = default;

                Program.CursorWait();
                try
                {
                    // Paths chosen by DisplayWaitWindow run inside a blocking wait operation on
                    // the main form; all other paths call the server directly on this thread.
                    if (DisplayWaitWindow(path))
                    {
                        // The text before the first '/' picks the caption, e.g.
                        // "Workbook/PreviewSheet" gives "Workbook". A path with no '/' is used
                        // whole.
                        string section = path.Split('/')[0];
                        string progressText = GetGenericProgressText(path);
                        string message = "Retrieving: " + GoMenuCaptionsLookup.GetSourceCaption(section);
                        // Differs only for UpdateListOfCellValues paths, which give "Please
                        // Wait:..." in place of "Retrieving: <caption>...".
                        if (progressText != path)
                            message = progressText;

                        // The task is indeterminate, with an empty second text. The delegate's
                        // controller argument is not used.
                        WaitOperationManager.Instance.StartBlockingWaitOperation(
                            Program.MainTCForm,
                            new IndeterminateWaitOperationTask(message + "...", string.Empty),
                            controller =>
                            {
                                result = _ServerPostCall<T>(path, data);
                            }
                        );
                    }
                    else
                        result = _ServerPostCall<T>(path, data);
                }
                finally
                {
                    Program.CursorNormal();
                }
                return result;;
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1, __exception);
                throw;
            }
        }

        /// <summary>
        /// Does the actual POST without a cursor change or a wait window, so it can run inside the
        /// wait operation started by ServerPostCall.
        /// </summary>
        private static T _ServerPostCall<T>(string path, object data)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path, data }, traceLevel: 2);
            try
            {
                return ConnectionUtils.ServerPostCall<T>(
                    path,
                    data,
                    Program.InstanceToken,
                    Program.Proxy,
                    () =>
                    {
                        Program.MainTCForm.ServerUnavailable = false;
                    },
                    () =>
                    {
                        Program.MainTCForm.ServerUnavailable = true;
                    },
                    () =>
                    {
                        Program.MainTCForm.ServerUnavailable = true;
                    }
                );
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 2, __exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the task as soon as ConnectionUtils creates it. The finally therefore resets the
        /// cursor when the call starts, not when the task completes, and the catch here sees only
        /// exceptions thrown while starting the request.
        /// </summary>
        public static Task<T> ServerGetCallAsync<T>(string path)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path }, traceLevel: 1);
            try
            {
                Task<T> result;

                Program.CursorWait();
                try
                {
                    // Takes no serverUrl, unlike the blocking GET.
                    result = ConnectionUtils.ServerGetCallAsync<T>(path, Program.InstanceToken, Program.Proxy,
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = false;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        }
                    );
                }
                finally
                {
                    Program.CursorNormal();
                }
                return result;;
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1, __exception);
                throw;
            }
        }


        /// <summary>
        /// Unlike the other async wrappers, the await is inside the try, so the wait cursor stays
        /// until the download finishes, fails or is cancelled.
        /// </summary>
        public static async Task ServerDownloadAsync(string path, Stream destination, IProgress<float> progressReporting, CancellationToken cancellationToken = default)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path, destination, progressReporting, cancellationToken }, traceLevel: 1);
            try
            {
                Program.CursorWait();
                try
                {
                    // Progress reports and cancellationToken go straight to ConnectionUtils, which
                    // writes into destination; this method does not open, seek or dispose that
                    // stream.
                    await ConnectionUtils.ServerDownloadAsync(path, destination, progressReporting,
                                            Program.InstanceToken, Program.Proxy,
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = false;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        },
                        cancellationToken);
                }
                finally
                {
                    Program.CursorNormal();
                }
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1, __exception);
                throw;
            }
        }

        /// <summary>
        /// Like ServerGetCallAsync, this resets the cursor once the task is created and never shows
        /// a wait window; data has no default here.
        /// </summary>
        public static Task<T> ServerPostCallAsync<T>(string path, object data)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { path, data }, traceLevel: 1);
            try
            {
                Task<T> result;

                Program.CursorWait();
                try
                {
                    result = ConnectionUtils.ServerPostCallAsync<T>(path, data, Program.InstanceToken, Program.Proxy,
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = false;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        },
                        () =>
                        {
                            Program.MainTCForm.ServerUnavailable = true;
                        }
                    );
                }
                finally
                {
                    Program.CursorNormal();
                }
                return result;;
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1, __exception);
                throw;
            }
        }

        /// <summary>
        /// Does nothing when CurrentUserID is already 0, so a second call after a completed logout
        /// makes no server request.
        /// </summary>
        public static void LogoutUser()
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( null, traceLevel: 1);
            try
            {
                if (Program.InstanceToken.CurrentUserID != 0)   // if user is logged in then inform server so it can kill session
                {
                    try
                    {
                        // Goes through ServerPostCall, but "Access/LogoutUser" matches none of the
                        // wait-window rules, so the post runs directly under the wait cursor.
                        Utils.ServerPostCall<string>("Access/LogoutUser", new Dictionary<string, object>() { { "InstanceID", Program.InstanceToken.InstanceID } });
                    }
                    catch (Exception txp)
                    {
                        // Only these two exact message prefixes are swallowed, compared ordinally
                        // and case sensitively. In those cases the logout counts as done and the
                        // local session fields below are cleared as after a successful post.
                        if (!txp.Message.StartsWith("Invalid object name ", StringComparison.Ordinal) &&
                            !txp.Message.StartsWith("You are not authorised to perform this action", StringComparison.Ordinal))
                        {
                            // if the procedure does not exist then ignore: if logout is a problem
                            // the user must exit anyway: because any server access will return an ID =>
                            // login will logg in existing user
                            throw;
                        }
                    }
                    // The local session state is cleared once the server has accepted the logout
                    // or refused it with one of the two messages above.
                    Program.IsLoggedIn = false;
                    Program.CurrentUser = null;
                    Program.InstanceToken.CurrentUserID = 0;
                    Program.InstanceToken.SessionID = string.Empty;
                    // Roles becomes an empty array rather than null, so code that enumerates it
                    // keeps working after logout.
                    Program.Roles = new string[] { };
                }
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1, __exception);
                throw;
            }
        }

        /// <summary>
        /// Copies the identity fields from Program.InstanceToken at call time. A lock built before
        /// LogoutUser keeps the old user ID and session ID, and one built after it has 0 and an
        /// empty session ID.
        /// </summary>
        public static LockInfo CreateLockInfo(Guid lockID, string type, long id, string screen, bool onceOff = false)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { lockID, type, id, screen, onceOff }, traceLevel: 1);
            try
            {
                return new LockInfo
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
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1 , __exception);
                throw;
            }
        }

        /// <summary>
        /// Placeholder lock with Guid.Empty, empty strings, ItemID 0 and OnceOff false, carrying
        /// only the current instance, session, machine and user.
        /// </summary>
        public static LockInfo CreateLockInfo()
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( null, traceLevel: 1);
            try
            {
                return new LockInfo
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
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1 , __exception);
                throw;
            }
        }

        /// <summary>
        /// ResourceManager.GetObject returns null for an unknown name, and the cast passes that
        /// null through. A resource of another type throws InvalidCastException instead.
        /// </summary>
        public static Bitmap GetImage(string name)
        {
            using var __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Helpers.Utils)).TraceDebugMethod( new { name }, traceLevel: 1);
            try
            {
                return (Bitmap)Properties.Resources.ResourceManager.GetObject(name, Properties.Resources.Culture);
            }
            catch (Exception __exception)
            {
                __trace.LogDebugException(traceLevel: 1 , __exception);
                throw;
            }
        }
        /// <summary>
        /// Downloads one file (the update installer) to a path, showing its progress in the blocking wait operation
        /// that runs it. The download stops with a TimeoutException after the timeout and with an
        /// OperationCanceledException when the wait operation is cancelled.
        /// </summary>
        public sealed class DownloadManager : IDisposable
        {
            /// <summary>
            /// Holds one download at a time. StartDownloadAsync disposes any earlier one before
            /// replacing it, and Dispose clears it.
            /// </summary>
            private ConnectionUtils.HttpClientDownloadWithProgress _download;

            /// <summary>
            /// waitController may be null. In that case no progress is shown and only the timeout
            /// can end the wait early.
            /// </summary>
            public async Task StartDownloadAsync(string url, string destinationPath, TimeSpan timeout, WaitOperationManager.BlockingWaitOperationController waitController)
            {
                _download?.Dispose();
                _download = new ConnectionUtils.HttpClientDownloadWithProgress(url, destinationPath, Global.GetProxyInfo(), Program.InstanceToken);
                // A null percentage shows as 0, and the cast truncates, so 42.7 percent shows as
                // 42 out of 100.
                _download.ProgressChanged += (totalFileSize, totalBytesDownloaded, progressPercentage) =>
                    waitController?.UpdateOperation(new MeasuredWaitOperationTask("Downloading update", Path.GetFileName(destinationPath), 100, (int)(progressPercentage ?? 0)));

                var downloadTask = _download.StartDownload();
                // Without a controller, CancellationToken.None is used, so the delay below can
                // only end by running out.
                var cancellationToken = waitController?.CancellationToken ?? CancellationToken.None;
                // Task.WhenAny does not throw for a faulted task. If the delay wins, the download
                // task is not awaited here and keeps running until _download is disposed.
                var finished = await Task.WhenAny(downloadTask, Task.Delay(timeout, cancellationToken)).ConfigureAwait(false);
                if (finished != downloadTask)
                {
                    // A cancelled token makes the delay complete first, so cancellation is
                    // reported as OperationCanceledException before the timeout check. Only an
                    // uncancelled delay becomes a TimeoutException.
                    cancellationToken.ThrowIfCancellationRequested();
                    throw new TimeoutException($"The download of {url} did not finish within {timeout}.");
                }
                // Awaiting the completed task rethrows any exception from the download, which
                // WhenAny would otherwise hide.
                await downloadTask.ConfigureAwait(false);
            }

            /// <summary>
            /// Setting the field to null makes a second Dispose call do nothing.
            /// </summary>
            public void Dispose()
            {
                _download?.Dispose();
                _download = null;
            }
        }
    }  //  class Utils

} //  namespace RenveFen.Client.Helpers
