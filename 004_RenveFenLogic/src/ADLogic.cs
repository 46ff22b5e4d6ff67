/*
 * Checks a user's domain credentials in one of two ways after passing the supplied password
 * through Encryption.Decrypt: a bool through a domain principal context, or a Win32 error code
 * through a network logon. LoginErrors turns those codes into short messages. Every method logs
 * its entry and its exit or exception through the shared Logger, with the password masked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using RenveFen.Framework.Security;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
#pragma warning disable IDE1006, SA1400 // Naming rule violation: These words cannot contain lower case characters
    public static class ADLogic
    {
        /// <summary>
        /// Logged in place of the password argument, so the caller's value never reaches the trace
        /// output.
        /// </summary>
        private const string MaskedValue = "********";

        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ADLogic));

        /// <summary>
        /// Keys are the Win32 codes that CheckUserLogonWin32 can return; for example, a result of
        /// 1909 looks up "Account locked.". Static initializers run in textual order, so Logger is
        /// already set when InitialiseLoginErrors traces.
        /// </summary>
        public static Dictionary<int, string> LoginErrors = InitialiseLoginErrors();

        /// <summary>
        /// Returns 0 when tracing is off for this call; otherwise it returns the entry timestamp
        /// that TraceLeave uses to time the call.
        /// </summary>
        private static long TraceEnter(string methodName, string traceLevel, string[] names, object[] values)
        {
            var traceAttributes = new[] { Tuple.Create("traceLevel", traceLevel) };
            long startTimestamp = 0;
            if (Logger.ShouldTrace(methodName, traceAttributes, names, values))
            {
                Logger.TraceEnter(methodName, traceAttributes, names, values);
                // The timestamp is taken after the entry log is written, so the duration leaves
                // out that logging.
                startTimestamp = Stopwatch.GetTimestamp();
            }
            return startTimestamp;
        }

        /// <summary>
        /// Logs a single value: the result on a normal return, or the exception under the name
        /// "$exception".
        /// </summary>
        private static void TraceLeave(string methodName, string traceLevel, long startTimestamp, string name, object value)
        {
            var names = new[] { name };
            var values = new[] { value };
            var traceAttributes = new[] { Tuple.Create("traceLevel", traceLevel) };
            if (Logger.ShouldTrace(methodName, traceAttributes, names, values))
            {
                Logger.TraceLeave(methodName, traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), names, values);
            }
        }

        private static Dictionary<int, string> InitialiseLoginErrors()
        {
            const string methodName = "InitialiseLoginErrors()";
            // Level "2" is used for this internal helper, while the public checks trace at level
            // "1".
            var startTimestamp = TraceEnter(methodName, "2", null, null);
            Dictionary<int, string> loginErrors;
            try
            {
                loginErrors = new Dictionary<int, string>
                {
                    { 1311, "No logon servers available." },
                    { 1327, "Account restricted." },
                    { 1328, "Invalid login hours." },
                    { 1329, "Invalid workstation." },
                    { 1330, "Password expired." },
                    { 1331, "Account disabled." },
                    { 1385, "Network login not allowed." },
                    { 1793, "Account expired." },
                    { 1907, "Password must change." },
                    { 1909, "Account locked." }
                };
            }
            catch (Exception exception)
            {
                TraceLeave(methodName, "2", startTimestamp, "$exception", exception);
                // A bare throw rethrows with the original stack trace after the exit has been
                // traced.
                throw;
            }
            TraceLeave(methodName, "2", startTimestamp, null, loginErrors);
            return loginErrors;
        }

        /// <summary>
        /// Validates the credentials against the domain through a principal context.
        /// </summary>
        public static bool CheckUserLogon(string username, string password, string domain)
        {
            const string methodName = "CheckUserLogon(String, String, String)";
            var startTimestamp = TraceEnter(methodName, "1", new[] { "username", "password", "domain" }, new object[] { username, MaskedValue, domain });
            bool isValid;
            try
            {
                // Decryption runs inside the try, so a decryption failure is traced and then
                // rethrown like any other error.
                var unencryptedPassword = Encryption.Decrypt(password);
                isValid = false;
                // The using block disposes the context on both success and failure.
                using (var pc = new PrincipalContext(ContextType.Domain, domain, $@"CN=Domain Users,DC={domain}"))
                {
                    // The method returns false for rejected credentials; only errors from
                    // decryption or the directory call throw.
                    isValid = pc.ValidateCredentials(username, unencryptedPassword, ContextOptions.Negotiate);
                }
            }
            catch (Exception exception)
            {
                TraceLeave(methodName, "1", startTimestamp, "$exception", exception);
                throw;
            }
            TraceLeave(methodName, "1", startTimestamp, null, isValid);
            return isValid;
        }

        /// <summary>
        /// Validates the credentials with a network logon and returns the Win32 error code, or 0 on success.
        /// </summary>
        public static int CheckUserLogonWin32(string username, string password, string domain)
        {
            const string methodName = "CheckUserLogonWin32(String, String, String)";
            var startTimestamp = TraceEnter(methodName, "1", new[] { "username", "password", "domain" }, new object[] { username, MaskedValue, domain });
            int result;
            try
            {
                var unencryptedPassword = Encryption.Decrypt(password);
                result = 0;
                // Starts as IntPtr.Zero so the finally block has a defined handle even if
                // LogonUser throws before setting it.
                var userHandle = IntPtr.Zero;
                try
                {
                    if (!NativeMethods.LogonUser(username, domain, unencryptedPassword, NativeMethods.LogonTypes.Network, NativeMethods.LogonProviders.Default, out userHandle))
                    {
                        // The last error is read straight after the failed call, before any other
                        // call can overwrite it. Success leaves result at 0.
                        result = Marshal.GetLastWin32Error();
                    }
                }
                finally
                {
                    // Runs whether the logon succeeded or failed, so a handle opened by a
                    // successful logon is always released.
                    NativeMethods.CloseHandle(userHandle);
                }
            }
            catch (Exception exception)
            {
                TraceLeave(methodName, "1", startTimestamp, "$exception", exception);
                throw;
            }
            TraceLeave(methodName, "1", startTimestamp, null, result);
            return result;
        }
    }
#pragma warning restore IDE1006, SA1400 // Naming Styles
}
