using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {
    /// <summary>
    /// Holds an input value plus the delimiters used in the input.
    /// </summary>
    public class ParameterisedInputValue {
        static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ParameterisedInputValue));

        private const string Seperator = "::##::";

        private string _rawValue;

        private string _parameterDelimiterUsed;

        /// <summary>
        /// Both parts compare ignoring case, unlike ParameterDelimiter, which compares exactly.
        /// </summary>
        protected bool Equals(ParameterisedInputValue other) {
            return string.Equals(RawValue, other.RawValue, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ParameterDelimiterUsed, other.ParameterDelimiterUsed, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) {
            if(ReferenceEquals(null, obj))
                return false;

            if(ReferenceEquals(this, obj))
                return true;

            if(obj.GetType() != GetType())
                return false;

            return Equals((ParameterisedInputValue)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Null hashes like the empty string, which agrees with Equals, since string.Equals
                // never matches null against "".
                return (StringComparer.OrdinalIgnoreCase.GetHashCode(RawValue ?? string.Empty) * 397)
                    ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ParameterDelimiterUsed ?? string.Empty);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rawValue">Param: rawValue.</param>
        /// <param name="parameterDelimiterUsed">Param: parameterDelimiterUsed.</param>
        public ParameterisedInputValue(string rawValue, string parameterDelimiterUsed) {
            RawValue = rawValue ?? string.Empty;
            // Unlike the raw value, the delimiter may stay null, and then it saves as the empty
            // string.
            ParameterDelimiterUsed = parameterDelimiterUsed;
        }

        /// <summary>
        /// Static method to construct an instance based on default (or previously saved) string value.
        /// </summary>
        /// <param name="value">Param: string-encoded delimiter and input value, or null to return null instance.</param>
        /// <returns>The static method return value.</returns>
        public static ParameterisedInputValue CreateFromSingleStringSaveValue(string value) {
            if(string.IsNullOrWhiteSpace(value))
                return null;

            // Empty pieces are kept, so an empty raw value or delimiter still gives two pieces.
            string[] valueBeforeAndAfterSeperator = value.Split(new[] { Seperator }, StringSplitOptions.None);

            // A separator inside either part gives more than two pieces, so this throws rather
            // than guess where the split belongs.
            if(valueBeforeAndAfterSeperator.Length != 2)
                throw new FormatException("Value does not appear to be saved parameter value.");

            return new ParameterisedInputValue(valueBeforeAndAfterSeperator[0],
                valueBeforeAndAfterSeperator[1]);
        }

        /// <summary>
        /// Get/set.
        /// </summary>
        public string RawValue {
            get {
                return _rawValue;
            }

            set {
                _rawValue = value;
            }
        }

        /// <summary>
        /// Get/set.
        /// </summary>
        public string ParameterDelimiterUsed {
            get {
                return _parameterDelimiterUsed;
            }

            set {
                _parameterDelimiterUsed = value;
            }
        }

        /// <summary>
        /// Method: Gets delimiter and value encode as single string e.g. for saving.
        /// </summary>
        /// <returns>The method return value.</returns>
        public string GetSingleStringForSaving() {
            // The separator is not escaped, so a value containing it cannot be read back by
            // CreateFromSingleStringSaveValue; e.g. "a" and "{" save as "a::##::{".
            return RawValue + Seperator + ParameterDelimiterUsed;
        }

        /// <summary>
        /// Method: String.
        /// </summary>
        /// <returns>The method return value.</returns>
        public override string ToString() {
            // Only the raw value is shown; the delimiter is left out.
            return RawValue;
        }
    }
}
