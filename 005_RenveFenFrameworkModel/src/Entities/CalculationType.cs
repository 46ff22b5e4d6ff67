/*
 * Defines a calculation type identified by an int key and described by a short code and a longer
 * description, active and date-stamped on creation. ToString joins code and description. Like the
 * other entities, it reports entry, result or exception to the tracing logger only when
 * ShouldTrace allows it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class CalculationType : ModifiedFieldsWithActiveBaseObject
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalculationType));

        public CalculationType()
        {

            //Initialize empty object variables
            DateCreated = DateTime.Now; DateModified = DateTime.Now;
            Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }

        /// <summary>
        /// Null fails validation and an empty string passes; at most 50 characters.
        /// </summary>
        [Display(Name = "Code")]
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        public string Code { get; set; }

        /// <summary>
        /// Same rule as Code, but up to 300 characters.
        /// </summary>
        [Display(Name = "Description")]
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        public string Description { get; set; }
        /// <summary>
        /// Code "A" with Description "Basic" gives "A: Basic". A null part formats as empty, so a
        /// type with neither value set yields ": ".
        /// </summary>
        public override string ToString()
        {
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long id = 0;

            if (log.ShouldTrace("ToString()", traceConfig, null, null))
            {
                log.TraceEnter("ToString()", traceConfig, null, null);
                id = Stopwatch.GetTimestamp();
            }

            string result;

            try
            {
                result = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", Code, Description);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };

                if (log.ShouldTrace("ToString()", traceConfig, exceptionNames, exceptionValues))
                    log.TraceLeave("ToString()", traceConfig, id, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);

                throw;
            }

            string[] resultNames = { null };
            object[] resultValues = { result };

            if (log.ShouldTrace("ToString()", traceConfig, resultNames, resultValues))
                log.TraceLeave("ToString()", traceConfig, id, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return result;
        }
    }
}
