/*
 * Holds an activity amount and unit, a device and an optional gas type, and routes every property
 * access, the constructor and Clone through the Traced helpers. Each helper calls Enter, runs the
 * body, then calls Leave, so the logger gets the arguments, a start timestamp, and either the
 * result or the thrown exception. The static logger L is shared by all instances.
 */
using System;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    [DisplayColumns(new string[] { nameof(ActivityAmount), nameof(ActivityUnit) })]
    public class PeriodInputDto : DtoBase
    {
        static LoggerAdapter L = LogManagerAdapter.GetLogger(typeof(PeriodInputDto));

        private decimal activityAmount;
        private string activityUnit;
        private DeviceDto device;
        private GasType? gasType;

        public PeriodInputDto()
        {
            // The default unit is assigned through the setter, so its trace is nested inside the
            // constructor's trace.
            Traced(".ctor()", "5", null, null, () => ActivityUnit = "Kg");
        }

        [Required]
        [Display(Name = "Activity amount")]
        public decimal ActivityAmount
        {
            get { return Traced("get_ActivityAmount()", "4", () => activityAmount); }
            set { Traced("set_ActivityAmount(Decimal)", "4", new[] { "value" }, new object[] { value }, () => activityAmount = value); }
        }

        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]
        [MaxLength(50)]
        [Display(Name = "Activity unit")]
        public string ActivityUnit
        {
            get { return Traced("get_ActivityUnit()", "4", () => activityUnit); }
            set { Traced("set_ActivityUnit(String)", "4", new[] { "value" }, new object[] { value }, () => activityUnit = value); }
        }

        public DeviceDto Device
        {
            get { return Traced("get_Device()", "4", () => device); }
            set { Traced("set_Device(DeviceDto)", "4", new[] { "value" }, new object[] { value }, () => device = value); }
        }

        public GasType? GasType
        {
            get { return Traced("get_GasType()", "4", () => gasType); }
            set { Traced("set_GasType(Nullable`1)", "4", new[] { "value" }, new object[] { value }, () => gasType = value); }
        }

        public override object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same DeviceDto instance as the
            // original.
            return Traced("Clone()", "4", () => MemberwiseClone());
        }

        private static Tuple<string, string>[] TraceConfig(string level)
        {
            return new[] { Tuple.Create("traceLevel", level) };
        }

        private static long Enter(string method, string level, string[] names, object[] values)
        {
            var config = TraceConfig(level);
            // When tracing is off, no enter entry is written and the start timestamp is 0.
            if (!L.ShouldTrace(method, config, names, values))
                return 0;
            L.TraceEnter(method, config, names, values);
            return Stopwatch.GetTimestamp();
        }

        private static void Leave(string method, string level, long start, string[] names, object[] values)
        {
            var config = TraceConfig(level);
            // ShouldTrace is asked again here with the leave's own names and values, not the ones
            // Enter used.
            if (L.ShouldTrace(method, config, names, values))
                L.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
        }

        private static T Traced<T>(string method, string level, Func<T> body)
        {
            long start = Enter(method, level, null, null);
            T result;
            try
            {
                result = body();
            }
            catch (Exception ex)
            {
                // The exception is logged under the "$exception" name before being rethrown.
                Leave(method, level, start, new[] { "$exception" }, new object[] { ex });
                // A bare throw keeps the original stack trace.
                throw;
            }
            // The return value is logged with a null name.
            Leave(method, level, start, new string[] { null }, new object[] { result });
            return result;
        }

        private static void Traced(string method, string level, string[] names, object[] values, Action body)
        {
            long start = Enter(method, level, names, values);
            try
            {
                body();
            }
            catch (Exception ex)
            {
                Leave(method, level, start, new[] { "$exception" }, new object[] { ex });
                throw;
            }
            // A void body has no result, so Leave gets null names and values.
            Leave(method, level, start, null, null);
        }
    }
}
