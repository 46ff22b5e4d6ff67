/*
 * Holds the result of parsing and validating one parameter reference: its name, whether it was
 * identified, an optional format string with its validation errors, and two type checks. The
 * constructor checks its inputs and stores every value in a read-only field, and getters expose
 * them. Derived properties combine the stored checks, and HasErrors gives a single pass/fail flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {
    public class ParsedParameterInfo {
        private readonly string rawParameterName;
        private readonly bool parameterIdentified;
        private readonly string rawFormatString;
        private readonly IEnumerable<string> formatStringValidationErrors;
        private readonly bool inputTypeValidated;
        private readonly bool? formatStringTypeValidated;

        public ParsedParameterInfo(string rawParameterName, bool parameterIdentified, string rawFormatString, IEnumerable<string> formatStringValidationErrors, bool inputTypeValidated, bool? formatStringTypeValidated) {
            // A name that is only whitespace is rejected here too, not just null or empty, and it
            // still raises ArgumentNullException.
            if (string.IsNullOrWhiteSpace(rawParameterName)) {
                throw new ArgumentNullException(nameof(rawParameterName));
            }

            this.rawParameterName = rawParameterName;
            this.parameterIdentified = parameterIdentified;
            this.rawFormatString = rawFormatString;
            // The error list may be empty but not null, because IsValidFormatString enumerates it.
            this.formatStringValidationErrors = formatStringValidationErrors ?? throw new ArgumentNullException(nameof(formatStringValidationErrors));
            this.inputTypeValidated = inputTypeValidated;
            this.formatStringTypeValidated = formatStringTypeValidated;
        }

        public string RawParameterName { get => rawParameterName; }
        public bool ParameterIdentified { get => parameterIdentified; }
        public string RawFormatString { get => rawFormatString; }
        /// <summary>
        /// Any() enumerates the stored sequence on every read, so a lazily built sequence is
        /// evaluated again each time.
        /// </summary>
        public bool IsValidFormatString { get => !FormatStringValidationErrors.Any(); }
        public bool HasFormatString { get => !string.IsNullOrEmpty(RawFormatString); }
        public IEnumerable<string> FormatStringValidationErrors { get => formatStringValidationErrors; }
        public bool InputTypeValidated { get => inputTypeValidated; }
        public bool? FormatStringTypeValidated { get => formatStringTypeValidated; }
        /// <summary>
        /// A null FormatStringTypeValidated means that check did not apply and adds no error; only
        /// an explicit false does. Example: identified, no format errors, input validated, null
        /// gives false.
        /// </summary>
        public bool HasErrors { get => !ParameterIdentified || !IsValidFormatString || !InputTypeValidated || (FormatStringTypeValidated != null && !FormatStringTypeValidated.Value); }

        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ParsedParameterInfo));
    }
}
