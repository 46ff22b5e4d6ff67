/*
 * Holds one row of a reference table: a fuel name, a net value, its unit and an optional density,
 * on top of the calculation label and effective date kept by its base class. The property
 * accessors, the constructor and Clone each wrap their work between TraceEnter and TraceLeave.
 * TraceEnter asks the logger whether the call should be traced and returns a start timestamp, or 0
 * when it should not. TraceLeave reports either the result or the caught exception together with
 * that timestamp. A caught exception is rethrown after it is traced, so the caller still receives
 * it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    public class ReferenceTableD1Dto : ReferenceTableDtoBase
    {
        /// <summary>
        /// Shared by all instances of this class, and used only through the static TraceEnter and
        /// TraceLeave helpers; the base class logs its own inherited accessors through a separate
        /// logger.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ReferenceTableD1Dto));

        #region Properties
        private string fuel;
        /// <summary>
        /// MaxLength and StringLength both cap Fuel at 100 characters. AllowEmptyStrings lets an
        /// empty string pass the Required check, while null still fails it.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Fuel")]
        public string Fuel
        {
            get
            {
                // Level "4" is passed as the traceLevel config value; startTicks is 0 when the
                // logger declines the entry trace.
                long startTicks = TraceEnter("get_Fuel()", "4", null, null);
                string result;
                try
                {
                    result = this.fuel;
                }
                catch (Exception exception)
                {
                    // The exception is traced under the name "$exception", then rethrown with a
                    // bare throw so its original stack trace is kept.
                    TraceLeave("get_Fuel()", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                // A single null parameter name marks the traced value as the getter's return
                // value.
                TraceLeave("get_Fuel()", "4", startTicks, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                // The incoming value is traced as the only parameter, named "value".
                long startTicks = TraceEnter("set_Fuel(String)", "4", new[] { "value" }, new object[] { value });
                try
                {
                    this.fuel = value;
                }
                catch (Exception exception)
                {
                    TraceLeave("set_Fuel(String)", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                // A setter returns nothing, so the leave trace carries no names or values.
                TraceLeave("set_Fuel(String)", "4", startTicks, null, null);
            }
        }

        private decimal netValue;
        /// <summary>
        /// Required never fails on a non-nullable decimal, because an unset value is 0 rather than
        /// null.
        /// </summary>
        [Required]
        [Display(Name = "Net value")]
        public Decimal NetValue
        {
            get
            {
                long startTicks = TraceEnter("get_NetValue()", "4", null, null);
                decimal result;
                try
                {
                    result = this.netValue;
                }
                catch (Exception exception)
                {
                    TraceLeave("get_NetValue()", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("get_NetValue()", "4", startTicks, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = TraceEnter("set_NetValue(Decimal)", "4", new[] { "value" }, new object[] { value });
                try
                {
                    this.netValue = value;
                }
                catch (Exception exception)
                {
                    TraceLeave("set_NetValue(Decimal)", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("set_NetValue(Decimal)", "4", startTicks, null, null);
            }
        }

        private string unit;
        /// <summary>
        /// Unit is capped at 50 characters and, like Fuel, accepts an empty string but not null.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Unit")]
        public string Unit
        {
            get
            {
                long startTicks = TraceEnter("get_Unit()", "4", null, null);
                string result;
                try
                {
                    result = this.unit;
                }
                catch (Exception exception)
                {
                    TraceLeave("get_Unit()", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("get_Unit()", "4", startTicks, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = TraceEnter("set_Unit(String)", "4", new[] { "value" }, new object[] { value });
                try
                {
                    this.unit = value;
                }
                catch (Exception exception)
                {
                    TraceLeave("set_Unit(String)", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("set_Unit(String)", "4", startTicks, null, null);
            }
        }

        /// <summary>
        /// Nullable and without Required, so a row may leave its density unset.
        /// </summary>
        private Decimal? density;
        [Display(Name = "Density")]
        public Decimal? Density
        {
            get
            {
                long startTicks = TraceEnter("get_Density()", "4", null, null);
                Decimal? result;
                try
                {
                    result = this.density;
                }
                catch (Exception exception)
                {
                    TraceLeave("get_Density()", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("get_Density()", "4", startTicks, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                // The trace name spells the parameter type as Nullable`1, the runtime name of
                // Decimal?.
                long startTicks = TraceEnter("set_Density(Nullable`1)", "4", new[] { "value" }, new object[] { value });
                try
                {
                    this.density = value;
                }
                catch (Exception exception)
                {
                    TraceLeave("set_Density(Nullable`1)", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("set_Density(Nullable`1)", "4", startTicks, null, null);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// MemberwiseClone makes a shallow copy of every field, inherited ones included.
        /// Reference-type field values are therefore shared between the original and the copy
        /// rather than duplicated.
        /// </summary>
        public override object Clone()
        {
            long startTicks = TraceEnter("Clone()", "4", null, null);
            object result;
            try
            {
                result = this.MemberwiseClone();
            }
            catch (Exception exception)
            {
                TraceLeave("Clone()", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                throw;
            }
            TraceLeave("Clone()", "4", startTicks, new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// When ShouldTrace declines, this returns 0 and logs nothing. Otherwise it logs the entry
        /// and returns a Stopwatch timestamp, which TraceLeave passes to the logger as the start of
        /// the elapsed time. For example, a traced getter gets a nonzero timestamp T, and
        /// TraceLeave later hands the logger both T and a fresh timestamp.
        /// </summary>
        private static long TraceEnter(string methodInfo, string traceLevel, string[] paramNames, object[] paramValues)
        {
            Tuple<string, string>[] configParameters = { Tuple.Create("traceLevel", traceLevel) };
            if (!log.ShouldTrace(methodInfo, configParameters, paramNames, paramValues))
            {
                return 0;
            }
            log.TraceEnter(methodInfo, configParameters, paramNames, paramValues);
            return Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// ShouldTrace is asked again here with the leave-time names and values. An entry and its
        /// leave are therefore decided separately, and startTicks may be 0 if the entry was not
        /// traced.
        /// </summary>
        private static void TraceLeave(string methodInfo, string traceLevel, long startTicks, string[] paramNames, object[] paramValues)
        {
            Tuple<string, string>[] configParameters = { Tuple.Create("traceLevel", traceLevel) };
            if (log.ShouldTrace(methodInfo, configParameters, paramNames, paramValues))
            {
                log.TraceLeave(methodInfo, configParameters, startTicks, Stopwatch.GetTimestamp(), paramNames, paramValues);
            }
        }
        #endregion

        #region Constructors
        public ReferenceTableD1Dto()
        {
            // The constructor is traced at level "5" rather than "4". The base constructor, with
            // its own trace pair, has already run before these calls.
            long startTicks = TraceEnter(".ctor()", "5", null, null);
            TraceLeave(".ctor()", "5", startTicks, null, null);
        }
        #endregion
    }
}
