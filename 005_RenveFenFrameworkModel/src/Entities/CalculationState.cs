/*
 * Defines a named calculation state record with an int key, active by default and stamped with
 * local creation and modification times. Its ToString returns just the state name and reports the
 * call to the tracing logger in the same enter, leave and exception pattern the other entities
 * use.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class CalculationState : ModifiedFieldsWithActiveBaseObject
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalculationState));

        /// <summary>
        /// Sets Active and both audit dates; StateName is left null.
        /// </summary>
        public CalculationState()
        {

            //Initialize empty object variables
            DateCreated = DateTime.Now; DateModified = DateTime.Now;
            Active = true;
        }

        /// <summary>
        /// Primary key; CalculationStateHistory points at rows of this type through its
        /// PreviousState and NewState references.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Calculation state ID")]
        public int CalculationStateID { get; set; }

        /// <summary>
        /// Null fails validation and an empty string passes; at most 100 characters.
        /// </summary>
        [Display(Name = "State name")]
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        public string StateName { get; set; }

        /// <summary>
        /// Returns StateName alone; a null name formats to an empty string instead of throwing.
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
                result = string.Format(CultureInfo.InvariantCulture, "{0}", StateName);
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
