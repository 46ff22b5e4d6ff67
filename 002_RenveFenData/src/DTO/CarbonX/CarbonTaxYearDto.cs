/*
 * Holds one carbon tax period as a data-transfer object: a start and end date, a description of up
 * to 100 characters, a currency rate and a hidden data provider ID. Each value carries
 * System.ComponentModel.DataAnnotations rules for validation and display. Every property accessor,
 * Clone and the constructor are wrapped in one pattern built on the class-wide logger: ask
 * ShouldTrace, call TraceEnter and take a Stopwatch timestamp, run the one-line body, then report
 * the result or the exception through TraceLeave. Only the field reads and writes change state, so
 * callers may set properties in any order, and Clone copies whatever values are present when it is
 * called.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Derives from DtoBase and overrides its Clone, so a base-typed reference can be copied
    /// without knowing this concrete type.
    /// </summary>
    public class CarbonTaxYearDto : DtoBase
    {
        #region LoggerStaticFields

        /// <summary>
        /// Created once when the type is initialised and shared by every instance; it is requested
        /// for this class's type, so every trace call below is issued through that one logger.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CarbonTaxYearDto));

        #endregion LoggerStaticFields

        #region PropertyPrivateFields

        /// <summary>
        /// Until a setter runs, these backing fields hold their defaults: DateTime.MinValue for
        /// both dates, null for the description, 0 for the rate and 0 for the provider ID.
        /// </summary>
        private DateTime startDate_;
        private DateTime endDate_;
        private string description_;
        private decimal carbonTaxRate_;
        private int dataProviderId_;

        #endregion PropertyPrivateFields

        #region PublicProperties

        /// <summary>
        /// Required only rejects null, and a DateTime is never null, so an unset start date still
        /// holding DateTime.MinValue passes this check.
        /// </summary>
        [Required]
        [Display(Name = "Start date")]
        public DateTime StartDate
        {
            get
            {
                // Stays 0 when ShouldTrace declines at entry, and in that case every TraceLeave
                // call below receives 0 as its start timestamp.
                long timestamp = 0;
                // The tuple array tags the call with trace level 4, which every property accessor
                // in this class uses; the constructor uses level 5 instead.
                if (logger.ShouldTrace("get_StartDate()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceEnter("get_StartDate()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                    // Taken after TraceEnter returns, so the span measured by TraceLeave covers
                    // the body and not the entry logging itself.
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                // The result is kept in a local rather than returned inside try, because it still
                // has to be traced after the try block ends.
                DateTime return_;
                try
                {
                    return_ = this.startDate_;
                }
                catch (Exception exception)
                {
                    // The exception is reported under the fixed name $exception rather than as a
                    // return value, with the same array shapes TraceLeave receives for results.
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    // ShouldTrace is asked again, this time with the exception as its argument,
                    // rather than reusing the decision made on entry.
                    if (logger.ShouldTrace("get_StartDate()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("get_StartDate()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    // A bare throw rethrows the same exception with its original stack trace, so
                    // tracing never swallows or replaces a failure.
                    throw;
                }

                // The result is traced with a null name, which distinguishes it from the named
                // parameters a setter reports.
                string[] returnNames = new string[] { null };
                object[] returnValues = new object[] { return_ };
                if (logger.ShouldTrace("get_StartDate()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
                {
                    logger.TraceLeave("get_StartDate()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return return_;
            }

            set
            {
                // The incoming value is captured before assignment, so the entry trace records
                // exactly what the caller passed.
                string[] paramNames = new[] { "value" };
                object[] paramValues = new object[] { value };
                long timestamp = 0;
                // Setters identify themselves by name and parameter type, so each accessor has its
                // own trace key, separate from the getter's.
                if (logger.ShouldTrace("set_StartDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues))
                {
                    logger.TraceEnter("set_StartDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    this.startDate_ = value;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("set_StartDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("set_StartDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                // On success the setter leaves with null names and values, since a setter has no
                // result to report.
                if (logger.ShouldTrace("set_StartDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceLeave("set_StartDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Nothing in this class compares EndDate with StartDate; a pair where the end precedes the
        /// start is stored as given.
        /// </summary>
        [Required]
        [Display(Name = "End date")]
        public DateTime EndDate
        {
            get
            {
                long timestamp = 0;
                // Same trace-wrapped read as StartDate, applied to endDate_ under its own getter
                // name.
                if (logger.ShouldTrace("get_EndDate()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceEnter("get_EndDate()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                DateTime return_;
                try
                {
                    return_ = this.endDate_;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("get_EndDate()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("get_EndDate()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                string[] returnNames = new string[] { null };
                object[] returnValues = new object[] { return_ };
                if (logger.ShouldTrace("get_EndDate()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
                {
                    logger.TraceLeave("get_EndDate()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return return_;
            }

            set
            {
                string[] paramNames = new[] { "value" };
                object[] paramValues = new object[] { value };
                long timestamp = 0;
                if (logger.ShouldTrace("set_EndDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues))
                {
                    logger.TraceEnter("set_EndDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    // Stores any DateTime unchanged, including DateTime.MinValue and values of any
                    // Kind.
                    this.endDate_ = value;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("set_EndDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("set_EndDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                if (logger.ShouldTrace("set_EndDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceLeave("set_EndDate(DateTime)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// MaxLength and StringLength both cap the text at 100 characters, so a 101-character value
        /// fails validation. AllowEmptyStrings lets an empty description pass Required while null
        /// still fails. None of these limits run in the setter; they apply only when the object is
        /// validated, for example through Validator.TryValidateObject.
        /// </summary>
        [MaxLength(100)]
        [Required(AllowEmptyStrings = true)]
        [StringLength(100)]
        [Display(Name = "Description")]
        public string Description
        {
            get
            {
                long timestamp = 0;
                if (logger.ShouldTrace("get_Description()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceEnter("get_Description()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string return_;
                try
                {
                    return_ = this.description_;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("get_Description()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("get_Description()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                string[] returnNames = new string[] { null };
                object[] returnValues = new object[] { return_ };
                if (logger.ShouldTrace("get_Description()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
                {
                    logger.TraceLeave("get_Description()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return return_;
            }

            set
            {
                string[] paramNames = new[] { "value" };
                object[] paramValues = new object[] { value };
                long timestamp = 0;
                if (logger.ShouldTrace("set_Description(String)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues))
                {
                    logger.TraceEnter("set_Description(String)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    // Stores the reference as given, including null or text longer than 100
                    // characters; only validation applies the limits declared above.
                    this.description_ = value;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("set_Description(String)", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("set_Description(String)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                if (logger.ShouldTrace("set_Description(String)", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceLeave("set_Description(String)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// DataType.Currency and NumericEditMask only attach formatting metadata for whatever
        /// editor reads them; neither changes the decimal held in carbonTaxRate_.
        /// </summary>
        [Required]
        [DataType(DataType.Currency)]
        [Display(Name = "Carbon tax rate")]
        [NumericEditMask("R####.##;-R####.##")]
        public decimal CarbonTaxRate
        {
            get
            {
                long timestamp = 0;
                if (logger.ShouldTrace("get_CarbonTaxRate()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceEnter("get_CarbonTaxRate()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                decimal return_;
                try
                {
                    return_ = this.carbonTaxRate_;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("get_CarbonTaxRate()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("get_CarbonTaxRate()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                string[] returnNames = new string[] { null };
                object[] returnValues = new object[] { return_ };
                if (logger.ShouldTrace("get_CarbonTaxRate()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
                {
                    logger.TraceLeave("get_CarbonTaxRate()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return return_;
            }

            set
            {
                string[] paramNames = new[] { "value" };
                object[] paramValues = new object[] { value };
                long timestamp = 0;
                if (logger.ShouldTrace("set_CarbonTaxRate(Decimal)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues))
                {
                    logger.TraceEnter("set_CarbonTaxRate(Decimal)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    // Stored unchanged: no rounding, scaling or sign check happens here, so a
                    // negative or many-decimal rate is kept exactly.
                    this.carbonTaxRate_ = value;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("set_CarbonTaxRate(Decimal)", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("set_CarbonTaxRate(Decimal)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                if (logger.ShouldTrace("set_CarbonTaxRate(Decimal)", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceLeave("set_CarbonTaxRate(Decimal)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        [Browsable(false)]
        [Required]
        [Display(Name = "Data provider ID", AutoGenerateField = false)]
        public int DataProviderId
        {
            get
            {
                long timestamp = 0;
                if (logger.ShouldTrace("get_DataProviderId()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceEnter("get_DataProviderId()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                int return_;
                try
                {
                    // Same trace-wrapped read as the other getters; the int is boxed into
                    // returnValues for the trace.
                    return_ = this.dataProviderId_;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("get_DataProviderId()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("get_DataProviderId()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                string[] returnNames = new string[] { null };
                object[] returnValues = new object[] { return_ };
                if (logger.ShouldTrace("get_DataProviderId()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
                {
                    logger.TraceLeave("get_DataProviderId()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return return_;
            }

            set
            {
                string[] paramNames = new[] { "value" };
                object[] paramValues = new object[] { value };
                long timestamp = 0;
                if (logger.ShouldTrace("set_DataProviderId(Int32)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues))
                {
                    logger.TraceEnter("set_DataProviderId(Int32)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    // Any int is accepted, including 0 and negatives; Required cannot reject an
                    // int, since it is never null.
                    this.dataProviderId_ = value;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("set_DataProviderId(Int32)", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("set_DataProviderId(Int32)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                if (logger.ShouldTrace("set_DataProviderId(Int32)", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceLeave("set_DataProviderId(Int32)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        #endregion PublicProperties

        #region PublicMethods

        /// <summary>
        /// Returns object, so callers cast the result back to CarbonTaxYearDto.
        /// </summary>
        public override object Clone()
        {
            long timestamp = 0;
            if (logger.ShouldTrace("Clone()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
            {
                logger.TraceEnter("Clone()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            object return_;
            try
            {
                // MemberwiseClone makes a shallow copy without running the constructor, so no
                // constructor trace appears for the copy. The dates, rate and ID are copied by
                // value, and the copy shares the same description string instance, which cannot be
                // changed in place. The static logger is not part of the copy.
                return_ = this.MemberwiseClone();
            }
            catch (Exception exception)
            {
                string[] exceptionNames = new[] { "$exception" };
                object[] exceptionValues = new object[] { exception };
                if (logger.ShouldTrace("Clone()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("Clone()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                // Rethrown unchanged after tracing, like the property accessors.
                throw;
            }

            string[] returnNames = new string[] { null };
            object[] returnValues = new object[] { return_ };
            if (logger.ShouldTrace("Clone()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
            {
                logger.TraceLeave("Clone()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return return_;
        }

        #endregion PublicMethods

        #region Constructors

        /// <summary>
        /// Runs no initialisation of its own, so every field keeps the defaults listed above; the
        /// body only traces entry and exit at level 5.
        /// </summary>
        public CarbonTaxYearDto()
        {
            long timestamp = 0;
            if (logger.ShouldTrace(".ctor()", new[] { System.Tuple.Create("traceLevel", "5") }, null, null))
            {
                logger.TraceEnter(".ctor()", new[] { System.Tuple.Create("traceLevel", "5") }, null, null);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // Nothing runs between the entry and leave checks, so the span passed to TraceLeave
            // covers only the logging overhead.
            if (logger.ShouldTrace(".ctor()", new[] { System.Tuple.Create("traceLevel", "5") }, null, null))
            {
                logger.TraceLeave(".ctor()", new[] { System.Tuple.Create("traceLevel", "5") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion Constructors
    }
}
