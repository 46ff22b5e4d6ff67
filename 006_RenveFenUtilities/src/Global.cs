namespace RenveFen.Utilities {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;

    using Microsoft.Win32;

    using Serilog;

    public static class Global {

        public static readonly string ServiceEventViewerSource = "RenveFen.Service";
        public static readonly string EventViewerLogName = "Application";
        public const string RENVEFEN_KEY = @"HKEY_CURRENT_USER\Software\RenveFen";

        public static WebProxy GetProxyInfo() {
            string[] proxyInfo = new string[0];
            try {
                // The setting is stored as "address|user|password|domain". If the key or value is
                // absent, an empty string or null is returned, and no proxy results.
                string info = (string)Registry.GetValue(RENVEFEN_KEY, "ClientProxy", string.Empty);
                if (!string.IsNullOrEmpty(info)) {
                    proxyInfo = info.Split('|');
                }
            }
            catch (Exception e) {
                Log.Error(e, "Error fetching proxy");
            }

            // A value that cannot be read, or an empty address, means that no proxy is used.
            if (proxyInfo.Length < 1|| string.IsNullOrEmpty(proxyInfo[0])) {
                return null;
            }

            // Setting the second argument to false means local addresses also go through the
            // proxy.
            WebProxy proxy = new WebProxy(proxyInfo[0], false);
            if (proxyInfo.Length > 1) {
                // Any value with more than one field is read as user and password, and exactly
                // four fields add a domain. Two fields give an empty password.
                NetworkCredential proxyCredentials = 
                    proxyInfo.Length == 4
                    ? new NetworkCredential(proxyInfo[1], proxyInfo[2], proxyInfo[3])
                    : new NetworkCredential(proxyInfo[1], proxyInfo.Length > 2 ? proxyInfo[2] : string.Empty);
                proxy.Credentials = proxyCredentials;
            }
            return proxy;
        }

        /// <summary>
        ///  Generate a unique name from the prospective name that doesn't already
        /// exist in <paramref name="possibleConflicts"/>.
        /// <remarks>
        /// If the name is ultimately uniquified, the name will be of the form
        /// "<<paramref name="prospectiveName"/>> (#)" where # is the uniquified number for that name.
        /// </remarks>
        /// </summary>
        /// <param name="prospectiveName">The name to make sure doesn't already exist in <paramref name="possibleConflicts"/>.</param>
        /// <param name="possibleConflicts">The enumerable of strings that contains the names in question.</param>
        /// <returns>The string that is <paramref name="prospectiveName"/> if it doesn't already exist in
        /// <paramref name="possibleConflicts"/>, or <<paramref name="prospectiveName"/>> (#)
        /// otherwise.</returns>
        public static string CreateUniqueName(string prospectiveName, IEnumerable<string> possibleConflicts) {
            string currentPossibleValue = prospectiveName;
            int currentNonConflictIndex = 1;
            bool foundUnique = false;
            do {
                // The comparison is case-insensitive, so "report" conflicts with "Report". The
                // conflicts are enumerated again on every pass and must not contain null.
                if (!possibleConflicts.Select(x => x.ToLowerInvariant()).Contains(currentPossibleValue.ToLowerInvariant())) {
                    foundUnique = true;
                } else {
                    currentNonConflictIndex++;
                    // The first suffix tried is " (2)", because the index starts at 1 and is
                    // incremented before formatting. With "Report" and "Report (2)" present, the
                    // result is "Report (3)".
                    currentPossibleValue = string.Format("{0} ({1})", prospectiveName, currentNonConflictIndex);
                }
            } while (!foundUnique);
            return currentPossibleValue;
        }
    }
}
