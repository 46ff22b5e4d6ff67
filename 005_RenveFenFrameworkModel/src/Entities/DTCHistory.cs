/*
 * Entity recording one operation on a DTCItem as a history row: a sequence number, an operation
 * name, a journal, and optional before and after TD and rate values. ToString renders these values
 * as a single line. It is wrapped in enter and leave calls to a static logger, so the returned
 * text or any thrown exception can be traced.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Diagnostics;
    using RenveFen.Utilities.Extensions;
    using RenveFen.Tracer.Serilog.Adapters;

    public class DTCHistory : ModifiedFieldsWithActiveBaseObject
    {
        public DTCHistory()
        {
            // Sequence starts at 0 and Journal at an empty string, but Operation stays null.
            // Operation must therefore be set before validation, because its Required attribute
            // only waives empty strings.
            this.Sequence = 0;
            this.Journal = "";
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Dtch istory ID")]
        public long DTCHistoryID { get; set; }

        [Required]
        [Display(Name = "Dtci tem ID")]
        public long DTCItemID { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        [MaxLength(20)]
        [StringLength(20)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Operation")]
        public String Operation { get; set; }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Journal")]
        public String Journal { get; set; }

        /// <summary>
        /// The From and To pairs are nullable, and ToString prints NULL for a missing one.
        /// </summary>
        [Display(Name = "From td")]
        public decimal? FromTD { get; set; }

        [Display(Name = "To td")]
        public decimal? ToTD { get; set; }

        [Display(Name = "From rate")]
        public decimal? FromRate { get; set; }

        [Display(Name = "To rate")]
        public decimal? ToRate { get; set; }

        public DTCItem DTCItem { get; set; }

        /// <summary>
        /// One logger per class, shared by all instances.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DTCHistory));
        public override string ToString()
        {
            const string methodInfo = "ToString()";
            Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "1") };
            // startTicks stays 0 unless the entry check passes and stamps the start time.
            long startTicks = 0;
            if (log.ShouldTrace(methodInfo, traceOptions, (string[])null, (object[])null))
            {
                log.TraceEnter(methodInfo, traceOptions, (string[])null, (object[])null);
                startTicks = Stopwatch.GetTimestamp();
            }

            string returnValue;
            try
            {
                // Example: Operation Update, Journal empty, Sequence 2, FromRate 20 and ToRate
                // null give "Op: Update Jnl: '' Seq: 2 ... From-Rate: 20% To-Rate: NULL%". The
                // nullable decimals are turned into strings before formatting, so they follow the
                // current culture rather than InvariantCulture.
                returnValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Op: {0} Jnl: '{1}' Seq: {2} FromTD: {3} ToTD: {4} From-Rate: {5}% To-Rate: {6}%", Operation, Journal, Sequence, FromTD == null ? "NULL" : FromTD.ToString(), ToTD == null ? "NULL" : ToTD.ToString(), FromRate == null ? "NULL" : FromRate.ToString(), ToRate == null ? "NULL" : ToRate.ToString());
            }
            catch (Exception t)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { t };
                if (log.ShouldTrace(methodInfo, traceOptions, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(methodInfo, traceOptions, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the original exception with its stack trace, after the
                // exception has been traced.
                throw;
            }
            string[] returnNames = { null };
            object[] returnValues = { returnValue };
            if (log.ShouldTrace(methodInfo, traceOptions, returnNames, returnValues))
            {
                log.TraceLeave(methodInfo, traceOptions, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return returnValue;
        }
    }
}
