using System;
using System.Collections.Generic;
using System.Text;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Objects
{
    /// <summary>
    /// This is going to be used in a SortedDictionary&lt;string, string&gt;.
    /// I have this so I can cusomize it eventually.
    /// </summary>
    public class RefreshData : SortedDictionary<string, string>
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RefreshData));

        /// <summary>
        /// Stores the sender under the fixed key "SENDER"; a null sender is allowed as a value, but
        /// adding "SENDER" again later throws.
        /// </summary>
        public RefreshData(string sender)
        {
            this.Add("SENDER", sender);
        }

        public RefreshData(Dictionary<string, string> data) : base(data) { }


        /// <summary>
        /// Records the current local time under the key; adding an existing key throws
        /// ArgumentException, and a null key throws ArgumentNullException.
        /// </summary>
        public void Add(string key)
        {
            this.Add(key, DateTime.Now.ToString("yyyy MMM d H:mm:ss t"));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            bool isFirst = true;
            // Iterates in ordinal-comparer key order, so output is sorted, e.g. "A:1 | SENDER:x".
            foreach (KeyValuePair<string, string> kvp in this)
            {
                if (!isFirst)
                {
                    sb.AppendFormat(" | ");
                }
                else
                {
                    isFirst = false;
                }
                sb.AppendFormat("{0}:{1}", kvp.Key, kvp.Value);
            }

            return sb.ToString();
        }
        /// <summary>The message keys the calculation windows listen for (their value is the time sent, see Add(string)).</summary>
        public static class _Keys
        {
            public const string _GLR_NAVIGATE = "GLR-NAVIGATE";
            public const string _CBC_NAVIGATE = "CBC-NAVIGATE";
            public const string _DISBS_NAVIGATE = "DISBS-NAVIGATE";
            public const string _WORKBOOK_NAVIGATE = "WORKBOOK-NAVIGATE";
        }

        /// <summary>The argument keys a message carries beside its key.</summary>
        public static class _ArgumentKeys
        {
            public const string _TaxPeriodID = "TaxPeriodID";
            public const string _CalculationID = "CalculationID";
            public const string _CalculationType = "CalculationType";
            public const string _ItemID = "ItemID";
            public const string _Qualifier = "Qualifier";
            public const string _Cell = "Cell";
        }
    }
}
