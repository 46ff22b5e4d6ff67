/*
 * Builds and runs netsh commands that bind an SSL certificate to an HTTP endpoint.
 * BuildBindCertificateNetshCommand turns a server URL, store name, certificate hash and app id
 * into "http add sslcert" argument text. PerformNetshCommandAndReturnErrorMessageIfAny feeds such
 * text to netsh.exe and returns what it printed. Both methods follow the same tracing pattern: an
 * enter trace gated by Log.ShouldTrace, a timestamp, and a leave trace through TraceLeave on both
 * the normal path and the exception path.
 */
using System;
using System.Diagnostics;
using System.Linq;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Installers
{
    public static class CmdInstallerHelpers
    {
        /// <summary>
        /// Shared by every method here; both the enter traces and TraceLeave go through it.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof (CmdInstallerHelpers));

        /// <summary>
        /// Returns false, with netshArguments left empty, when serverUrl is not an absolute URI;
        /// otherwise it returns true with the full argument text. A null certStoreName throws from
        /// Contains, and the catch traces and rethrows that exception.
        /// </summary>
        public static bool BuildBindCertificateNetshCommand(string certStoreName, string serverUrl, string upgradeCode, string certificateHash, out string netshArguments)
        {
            const string methodSignature = "BuildBindCertificateNetshCommand(String, String, String, String, out String&)";
            // Stays 0 when enter tracing is skipped; TraceLeave still receives it.
            long enterTimestamp = 0;
            var traceConfiguration = TraceConfiguration();
            var parameterNames = new[] { "certStoreName", "serverUrl", "upgradeCode", "certificateHash" };
            var parameterValues = new object[] { certStoreName, serverUrl, upgradeCode, certificateHash };

            if (Log.ShouldTrace(methodSignature, traceConfiguration, parameterNames, parameterValues))
            {
                Log.TraceEnter(methodSignature, traceConfiguration, parameterNames, parameterValues);
                enterTimestamp = Stopwatch.GetTimestamp();
            }

            #region function code

            bool result;
            try
            {
                // Assigned first so the out parameter has a value on every exit, including the
                // false return.
                netshArguments = string.Empty;

                // Quotes a store name that contains spaces so netsh reads it as one token, e.g. My
                // Store becomes "My Store".
                if (certStoreName.Contains(" "))
                {
                    certStoreName = "\"" + certStoreName + "\"";
                }

                if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out var uri))
                {
                    result = false;
                }
                else
                {
                    netshArguments = "http add sslcert ";
                    if (uri.HostNameType == UriHostNameType.IPv4)
                    {
                        netshArguments += "ipport=";
                    }
                    else if (uri.HostNameType == UriHostNameType.Dns)
                    {
                        netshArguments += "hostnameport=";
                    }

                    netshArguments += $"{uri.Host}:{uri.Port} certhash={certificateHash} certstorename={certStoreName} appid={upgradeCode}";

                    result = true;
                }
            }
            #endregion

            catch (Exception exception)
            {
                // Traces the exception under the name $exception, then rethrows with a bare throw
                // so the original stack trace is kept.
                TraceLeave(methodSignature, enterTimestamp, new[] { "$exception" }, new object[] { exception });
                throw;
            }

            TraceLeave(methodSignature, enterTimestamp, new[] { null, "netshArguments" }, new object[] { result, netshArguments });
            return result;
        }

        /// <summary>
        /// Runs given netsh commands.
        /// </summary>
        /// <param name="netshCommandInput">the netsh command input without netsh prefix, example: `http add sslcert ipport=0.0.0.0:20955 certstorename=MY-ROOT certhash=9fedecf697dafe948279ca8b62d248891358fbc3 appid={E0B25076-4C7F-4E3C-8921-6F3AA9179A00} certstorelocation=LocalMachine`</param>
        public static string PerformNetshCommandAndReturnErrorMessageIfAny(string netshCommandInput, string logPrefix = "", Action<string> logAction = null)
        {
            const string methodSignature = "PerformNetshCommandAndReturnErrorMessageIfAny(String, String, Action`1)";
            long enterTimestamp = 0;
            var traceConfiguration = TraceConfiguration();
            var parameterNames = new[] { "netshCommandInput", "logPrefix", "logAction" };
            var parameterValues = new object[] { netshCommandInput, logPrefix, logAction };

            if (Log.ShouldTrace(methodSignature, traceConfiguration, parameterNames, parameterValues))
            {
                Log.TraceEnter(methodSignature, traceConfiguration, parameterNames, parameterValues);
                enterTimestamp = Stopwatch.GetTimestamp();
            }

            #region function code

            string result;
            try
            {
                // A no-op delegate replaces a null logAction so the later calls need no null
                // checks.
                if (logAction == null)
                {
                    logAction = s => { };
                }

                using (var proc = new Process())
                {
                    // UseShellExecute must be false for the three stream redirections; the command
                    // text goes to netsh on standard input, not as arguments.
                    proc.StartInfo.FileName = "netsh.exe";

                    proc.StartInfo.RedirectStandardInput = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.UseShellExecute = false;

                    logAction($@"{logPrefix} -- Executing netsh command [{netshCommandInput}]");
                    logAction($@"{logPrefix} -- CMD output: START");
                    proc.Start();

                    // only a single command line may reach netsh
                    var singleLineCommand = netshCommandInput?.Replace("\r", " ").Replace("\n", " ");
                    proc.StandardInput.WriteLine(singleLineCommand);
                    proc.StandardInput.Flush();

                    // netsh would stay waiting if we don't close the input stream
                    proc.StandardInput.Close();

                    // Standard error is read asynchronously while standard output is read to the
                    // end, so a full error pipe cannot stall netsh while this thread waits on
                    // output.
                    var errTask = proc.StandardError.ReadToEndAsync();
                    var output = proc.StandardOutput.ReadToEnd();

                    proc.WaitForExit();

                    var err = errTask.Result;

                    logAction(output);
                    logAction($@"{logPrefix} -- CMD output: END");

                    // Any non-blank error text is returned in place of the output; the result is
                    // picked from the streams alone, not from the exit code.
                    if (!string.IsNullOrWhiteSpace(err))
                    {
                        logAction($@"{logPrefix} -- CMD ERROR: {err}");

                        result = err;
                    }
                    else
                    {
                        result = output;
                    }
                }
            }
            catch (Exception exception)
            {
                TraceLeave(methodSignature, enterTimestamp, new[] { "$exception" }, new object[] { exception });
                throw;
            }
            #endregion

            TraceLeave(methodSignature, enterTimestamp, new string[] { null }, new object[] { result });
            return result;
        }

        private static Tuple<string, string>[] TraceConfiguration()
        {
            return new[] { Tuple.Create("traceLevel", "5") };
        }

        /// <summary>
        /// Re-checks ShouldTrace with the leave names and values, so a leave can be traced even
        /// when the enter was not, in which case enterTimestamp is 0.
        /// </summary>
        private static void TraceLeave(string methodSignature, long enterTimestamp, string[] names, object[] values)
        {
            var traceConfiguration = TraceConfiguration();
            if (Log.ShouldTrace(methodSignature, traceConfiguration, names, values))
            {
                Log.TraceLeave(methodSignature, traceConfiguration, enterTimestamp, Stopwatch.GetTimestamp(), names, values);
            }
        }

    }
}
