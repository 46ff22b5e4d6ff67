/*
 * Holds the part shared by reference table rows: a calculation label and an effective date, both
 * read and written through traced accessors. Each accessor brackets its field access with this
 * class's own TraceEnter and TraceLeave helpers. These consult a logger for this base type and
 * pass level "4" for properties and "5" for the constructor. A caught exception is traced and then
 * rethrown. Derived rows add their own columns and their own tracing on top.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data.DTO.CarbonX
{
    [ForceJsonTypeNameHandling]
    public abstract class ReferenceTableDtoBase : DtoBase
    {
        /// <summary>
        /// Static logger for this base type. Derived classes keep their own, so traces from these
        /// inherited accessors are logged under this type.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ReferenceTableDtoBase));

        #region Properties
        private CalculationLabel calculationLabel;
        [Required]
        [DisplayAttribute(AutoGenerateField = false, Name = "Calculation label", Order = 90)]
        [Browsable(false)]
        public CalculationLabel CalculationLabel
        {
            get
            {
                // Traced at level "4" like the other properties; a start of 0 means the entry was
                // not traced.
                long startTicks = TraceEnter("get_CalculationLabel()", "4", null, null);
                CalculationLabel result;
                try
                {
                    result = this.calculationLabel;
                }
                catch (Exception exception)
                {
                    // The exception is traced under "$exception" and rethrown unchanged.
                    TraceLeave("get_CalculationLabel()", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("get_CalculationLabel()", "4", startTicks, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                // The new label is traced as the single parameter "value" before it is stored.
                long startTicks = TraceEnter("set_CalculationLabel(CalculationLabel)", "4", new[] { "value" }, new object[] { value });
                try
                {
                    this.calculationLabel = value;
                }
                catch (Exception exception)
                {
                    TraceLeave("set_CalculationLabel(CalculationLabel)", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("set_CalculationLabel(CalculationLabel)", "4", startTicks, null, null);
            }
        }

        private DateTime effectiveDate;
        /// <summary>
        /// A value type without Required, so an unset date stays at DateTime.MinValue rather than
        /// failing validation. Unlike CalculationLabel, it is shown in generated fields.
        /// </summary>
        [DisplayAttribute(AutoGenerateField = true, Order = 100)]
        public DateTime EffectiveDate
        {
            get
            {
                long startTicks = TraceEnter("get_EffectiveDate()", "4", null, null);
                DateTime result;
                try
                {
                    result = this.effectiveDate;
                }
                catch (Exception exception)
                {
                    TraceLeave("get_EffectiveDate()", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("get_EffectiveDate()", "4", startTicks, new string[] { null }, new object[] { result });
                return result;
            }
            set
            {
                long startTicks = TraceEnter("set_EffectiveDate(DateTime)", "4", new[] { "value" }, new object[] { value });
                try
                {
                    this.effectiveDate = value;
                }
                catch (Exception exception)
                {
                    TraceLeave("set_EffectiveDate(DateTime)", "4", startTicks, new[] { "$exception" }, new object[] { exception });
                    throw;
                }
                TraceLeave("set_EffectiveDate(DateTime)", "4", startTicks, null, null);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Wraps the level into a single traceLevel config tuple. It returns 0 without logging when
        /// ShouldTrace declines; otherwise it logs the entry and returns the Stopwatch timestamp
        /// that TraceLeave uses for elapsed time.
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
        /// The leave trace is gated by its own ShouldTrace check, independent of whether the entry
        /// was traced.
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
        /// <summary>
        /// Protected because the class is abstract. It runs before any derived constructor, so its
        /// level "5" trace pair comes before theirs.
        /// </summary>
        protected ReferenceTableDtoBase()
        {
            long startTicks = TraceEnter(".ctor()", "5", null, null);
            TraceLeave(".ctor()", "5", startTicks, null, null);
        }
        #endregion
    }
}
