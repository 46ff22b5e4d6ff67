/*
 * Attaches a formula or substance-name string to an enum or enum member and exposes it to EnumsNET
 * as a custom format, so enum values can be rendered with that string. The static constructor
 * registers the format once, before any member of the class is first used. FormulaEnumFormat hands
 * out the resulting handle for callers to pass to EnumsNET formatting calls. The constructor and
 * each getter are wrapped in the same tracing pattern: a ShouldTrace check, an entry trace with a
 * timestamp, the body, then a leave trace on success, or on exception before rethrowing.
 */
using System;
using System.Diagnostics;
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Attribute used on enums or enum members to display the chemical formula of the substance
    /// or the name of a substance (working as the substance name when EnumsNET displays enum names)
    /// </summary>
    public class FormulaAttribute : Attribute
    {
        /// <summary>
        /// Set once by the constructor; it may be null, since the argument is stored without a
        /// check.
        /// </summary>
        private readonly string _chemicalFormula;

        /// <summary>
        /// Handle returned by EnumsNET for the custom format; it is shared by every instance and
        /// assigned only in the static constructor.
        /// </summary>
        private static readonly EnumFormat _formulaEnumFormat;
        /// <summary>
        /// Logger shared by all members; its field initializer runs before the static constructor
        /// body, so it is ready for any traced call.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(FormulaAttribute));
        static FormulaAttribute()
        {
            // For each enum member that EnumsNET formats with this format, the lambda looks up the
            // member's FormulaAttribute and returns its formula, or null when the member has none.
            // Reading ChemicalFormula here goes through the traced getter, so every such lookup
            // can emit trace entries.
            _formulaEnumFormat = Enums.RegisterCustomEnumFormat(member =>
                member.Attributes.Get<FormulaAttribute>()?.ChemicalFormula
            );
        }

        public FormulaAttribute(string chemicalFormula)
        {
            // Trace level string sent with every trace check in this constructor; the getters pass
            // "4" instead.
            var configParameters = new[] { Tuple.Create("traceLevel", "5") };
            var parameterNames = new[] { "chemicalFormula" };
            var parameterValues = new object[] { chemicalFormula };
            // Stays 0 when the entry check returns false; the leave checks are made separately, so
            // a leave trace can still be written with 0 as its start.
            long startTimestamp = 0;
            if (Log.ShouldTrace(".ctor(String)", configParameters, parameterNames, parameterValues))
            {
                Log.TraceEnter(".ctor(String)", configParameters, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                _chemicalFormula = chemicalFormula;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (Log.ShouldTrace(".ctor(String)", configParameters, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(".ctor(String)", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original exception and stack trace after the leave trace
                // is written.
                throw;
            }
            if (Log.ShouldTrace(".ctor(String)", configParameters, null, null))
            {
                Log.TraceLeave(".ctor(String)", configParameters, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }


        /// <summary>
        /// The chemical formula of the enum member, or null when not specified
        /// </summary>
        public string ChemicalFormula
        {
            get
            {
                var configParameters = new[] { Tuple.Create("traceLevel", "4") };
                long startTimestamp = 0;
                if (Log.ShouldTrace("get_ChemicalFormula()", configParameters, null, null))
                {
                    Log.TraceEnter("get_ChemicalFormula()", configParameters, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                string result;
                try
                {
                    result = _chemicalFormula;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (Log.ShouldTrace("get_ChemicalFormula()", configParameters, exceptionNames, exceptionValues))
                    {
                        Log.TraceLeave("get_ChemicalFormula()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                // The result is reported under a null name, which sets it apart from named
                // parameters and the "$exception" entry.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (Log.ShouldTrace("get_ChemicalFormula()", configParameters, resultNames, resultValues))
                {
                    Log.TraceLeave("get_ChemicalFormula()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }

        /// <summary>
        /// The registered EnumFormat member to include in format strings
        /// </summary>
        public static EnumFormat FormulaEnumFormat
        {
            // Any access to this class first runs the static constructor, so the handle read here
            // has already been registered.
            get
            {
                var configParameters = new[] { Tuple.Create("traceLevel", "4") };
                long startTimestamp = 0;
                if (Log.ShouldTrace("get_FormulaEnumFormat()", configParameters, null, null))
                {
                    Log.TraceEnter("get_FormulaEnumFormat()", configParameters, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                EnumFormat result;
                try
                {
                    result = _formulaEnumFormat;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (Log.ShouldTrace("get_FormulaEnumFormat()", configParameters, exceptionNames, exceptionValues))
                    {
                        Log.TraceLeave("get_FormulaEnumFormat()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (Log.ShouldTrace("get_FormulaEnumFormat()", configParameters, resultNames, resultValues))
                {
                    Log.TraceLeave("get_FormulaEnumFormat()", configParameters, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }
    }
}
