/*
 * Maps each CalculationApproval value to a user-facing message through a fixed dictionary, and
 * turns a combined flag value into the list of messages for the members it contains. GetAll walks
 * the values produced by MiscUtils.GetEnumEnumerable and tests each against the input with a
 * bitwise AND. It calls Get for each match, so any yielded member that passes the test must have a
 * dictionary entry or the whole call fails. Both methods wrap their work in the same tracing
 * pattern: an entry trace, then a leave trace carrying either the result or the thrown exception,
 * each gated by the logger's ShouldTrace check.
 */
using System;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;


namespace RenveFen.Data
{
    public static class CalculationApprovalMessage
    {
        /// <summary>
        /// Lookup table read by Get, built once when the class is first used and not changed
        /// afterwards. Several keys share the same text: CTCBrokenMappings, ProvCTCBrokenMappings
        /// and TRCTCBrokenMappings all read "CTC: There are broken mappings", so callers cannot
        /// tell those keys apart from the message alone.
        /// </summary>
        private static readonly Dictionary<CalculationApproval, string> _Messages
        = new Dictionary<CalculationApproval, string>
        {
            {CalculationApproval.AllOK,                 "All clear!"},
            {CalculationApproval.DTCNotAccepted,        "DTC: Opening balances have not been accepted"},
            {CalculationApproval.DTCNotMapped,          "DTC: There are still items that need to be mapped"},
            {CalculationApproval.DTCMismatch,           "DTC: Not balancing - CTC and TD movement totals must agree"},
            {CalculationApproval.CTLNotAccepted,        "CTL: Opening balances have not been accepted"},
            {CalculationApproval.RTLNotAccepted,        "RTL: Opening balances have not been accepted"},
            {CalculationApproval.RTLPYAMismatch,        "RTL: The royalty PYA total for the current year on the CTC and RTL needs to agree" },
            {CalculationApproval.GLRNotMapped,          "GL Recon: There are still items that need to be mapped"},
            {CalculationApproval.DDTNotMapped,          "Disclosure D/T: There are items on one or more views that have not been mapped"},
            {CalculationApproval.DISBSNotMapped,        "Disclosure I/S: There are items on one or more views that have not been mapped"},
            {CalculationApproval.DISBSMismatch,         "Disclosure I/S: Not balancing"},
            {CalculationApproval.ProvInvalidLineModes,  "CTC: There are invalid line modes (marked with an X)"},
            {CalculationApproval.CBCBrokenMappings,     "CbCR: There are broken mappings"},
            {CalculationApproval.CTCBrokenMappings,     "CTC: There are broken mappings"},
            {CalculationApproval.RTCBrokenMappings,     "RTC: There are broken mappings"},
            {CalculationApproval.DTCBrokenMappings,     "DTC: There are broken mappings"},
            {CalculationApproval.CTLBrokenMappings,     "CTL: There are broken mappings"},
            {CalculationApproval.RTLBrokenMappings,     "RTL: There are broken mappings"},
            {CalculationApproval.DISBSBrokenMappings,   "Disclosure I/S: There are broken mappings"},
            {CalculationApproval.GLRBrokenMappings,     "GL Recon: There are broken mappings"},
            {CalculationApproval.ProvSummaryBrokenMappings, "Summary: There are broken mappings"},
            {CalculationApproval.ProvCTCBrokenMappings, "CTC: There are broken mappings"},
            {CalculationApproval.ProvRTCBrokenMappings, "RTC: There are broken mappings"},
            {CalculationApproval.TRCTCBrokenMappings,   "CTC: There are broken mappings"},
            {CalculationApproval.TRRTCBrokenMappings,   "RTC: There are broken mappings"},
            {CalculationApproval.TRDTCBrokenMappings,   "DTC: There are broken mappings"},
            { CalculationApproval.CFCMissingExchangeRate,   "There are one or more CFC calculations that have a zero exchange rate."},
            { CalculationApproval.DesignatedEntityOtherEntitiesNotApproved,   "There are one or more divisions that do not have a matching tax period, or one or more whose calculation is not in the planned state." },
            { CalculationApproval.CTCMismatch,          "CTC: Mining capital redemption allowance is not agreeing to Capex utilised" },
            { CalculationApproval.RTCMismatch,          "RTC: Mining capital redemption allowance is not agreeing to Capex utilised" }
        };

        /// <summary>
        /// Shared by both methods; all tracing in this class goes through this one logger.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalculationApprovalMessage));
        
        /// <summary>
        /// Returns the message for a single key. The Dictionary indexer throws KeyNotFoundException
        /// for a key with no entry, such as a value combining several flags, so pass only
        /// individual members here and use GetAll for combined values.
        /// </summary>
        public static string Get(CalculationApproval key)
        {
            const string methodName = "Get(CalculationApproval)";

            // Stays zero when the entry check declines, and in that case the leave traces receive
            // zero as their start time.
            long startTimestamp = default;
            var traceTags = new[] { Tuple.Create("traceLevel", "4") };
            var argumentNames = new[] { "key" };
            var argumentValues = new object[] { key };
            // The argument arrays are built before the check so ShouldTrace can decide from the
            // method name, tags and argument values together. The timestamp is taken after
            // TraceEnter, so the entry trace itself is not part of the measured time.
            if (logger.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                logger.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                result = _Messages[key];
            }
            catch (System.Exception exception)
            {
                // Traces the failure as a leave event whose only value is the exception.
                var exceptionTags = new[] { Tuple.Create("traceLevel", "4") };
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (logger.ShouldTrace(methodName, exceptionTags, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(methodName, exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the same exception with its original stack trace, so
                // tracing never replaces the caller's error.
                throw;
            }

            var resultTags = new[] { Tuple.Create("traceLevel", "4") };
            // A single null name stands for the return value, which has no parameter name, in the
            // leave trace.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace(methodName, resultTags, resultNames, resultValues))
            {
                logger.TraceLeave(methodName, resultTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        public static List<string> GetAll(CalculationApproval values)
        {
            const string methodName = "GetAll(CalculationApproval)";

            long startTimestamp = default;
            var traceTags = new[] { Tuple.Create("traceLevel", "4") };
            var argumentNames = new[] { "values" };
            var argumentValues = new object[] { values };
            if (logger.ShouldTrace(methodName, traceTags, argumentNames, argumentValues))
            {
                logger.TraceEnter(methodName, traceTags, argumentNames, argumentValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            List<string> result;
            try
            {
                var list = new List<string>();
                // For example, if values holds DTCNotMapped and CTLNotAccepted, the list gets
                // those two messages in the order this enumeration yields them. Members that share
                // text add repeated strings.
                foreach (var value in MiscUtils.GetEnumEnumerable<CalculationApproval>())
                {
                    // A member whose AND with the input is zero is skipped; a member whose own
                    // value is zero can never pass this test.
                    if ((values & value) != 0)
                        list.Add(Get(value));
                }
                // Assigned only after the loop finishes, so an exception from any Get call leaves
                // no partial list and goes to the catch below.
                result = list;
            }
            catch (System.Exception exception)
            {
                var exceptionTags = new[] { Tuple.Create("traceLevel", "4") };
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (logger.ShouldTrace(methodName, exceptionTags, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(methodName, exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            var resultTags = new[] { Tuple.Create("traceLevel", "4") };
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace(methodName, resultTags, resultNames, resultValues))
            {
                logger.TraceLeave(methodName, resultTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

    }
}
