/*
 * Builds a text list of the OLE DB providers that the root enumerator reports, with one
 * comma-separated line for each provider.
 */
using Serilog;
using System.Data.OleDb;

namespace RenveFen.Client.Helpers
{
    internal class OLEDBConnectionHelper
    {
        public string EnumerateProviders()
        {
            var providers = "";
            OleDbDataReader dr = OleDbEnumerator.GetRootEnumerator();
            // Each row adds its first and third columns joined by a comma, followed by a newline.
            // No rows gives an empty string.
            while (dr.Read())
                providers += dr[0] + "," + dr[2] + "\n";

            return providers;
        }

        public string GetProvider(string key)
        {
            string providers;
            providers = "";
            return providers;
        }
    }
}
