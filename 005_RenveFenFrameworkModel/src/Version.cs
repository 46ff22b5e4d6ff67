/*
 * Records a decimal version number with creation, modification and active fields, keyed by
 * VersionID. The constructor stamps local times and marks the record active. ToString prints the
 * number alone using the invariant culture, traced on entry and exit through the static Log.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenveFen.Data;
using RenveFen.Data.DataAnnotations;
using RenveFen.Data.Filters;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Framework.Security;
using ListItem = System.Web.UI.WebControls.ListItem;
using static RenveFen.Framework.Common;
using System.Security.Cryptography.X509Certificates;

namespace RenveFen.Framework.Model
{
    public class Version
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(Version));

        /// <summary>
        /// No default is set, so a new instance starts at 0.
        /// </summary>
        [Required]
        [Display(Name = "Version number")]
        public decimal VersionNumber { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// The key is declared after the four properties above, and Column Order 5 gives it the
        /// fifth position.
        /// </summary>
        [Key]
        [Column(Order = 5)]
        [Required]
        [Display(Name = "Version ID")]
        public int VersionID { get; set; }

        public Version()
        {
            // Local time from two separate calls, so the created and modified stamps may differ by
            // a few ticks.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }

        public override string ToString()
        {
            long startTimestamp = TraceEnter("ToString()");

            string result;
            try
            {
                // The invariant culture keeps a decimal point, so 1.5m prints "1.5" even where the
                // current culture uses a comma; decimal keeps trailing zeros, so 2.10m prints
                // "2.10".
                result = String.Format
                (
                    CultureInfo.InvariantCulture,
                    "{0}",
                    VersionNumber
                );
            }
            catch (Exception ex)
            {
                // Records the exception under $exception, then rethrows it.
                TraceLeave("ToString()", startTimestamp, "$exception", ex);
                throw;
            }

            TraceLeave("ToString()", startTimestamp, null, result);
            return result;
        }

        private static long TraceEnter(string methodName)
        {
            // A return of 0 means entry tracing was off and no clock reading was taken.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            if (!Log.ShouldTrace(methodName, traceConfig, null, null))
            {
                return 0;
            }

            Log.TraceEnter(methodName, traceConfig, null, null);
            return Stopwatch.GetTimestamp();
        }

        private static void TraceLeave(string methodName, long startTimestamp, string name, object value)
        {
            // Whether the leave record is written is decided again here, with the formatted number
            // or the exception attached.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] names = { name };
            object[] values = { value };
            if (Log.ShouldTrace(methodName, traceConfig, names, values))
            {
                Log.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), names, values);
            }
        }
    }
}
