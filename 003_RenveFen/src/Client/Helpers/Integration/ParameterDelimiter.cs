/*
 * Holds a start and end text that mark a parameter, with a display form joining them around an
 * ellipsis. Equality and hashing use the same two strings, compared ordinally and
 * case-sensitively, so equal instances hash alike and can serve as dictionary keys.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {
    public class ParameterDelimiter : IEquatable<ParameterDelimiter> {
        static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ParameterDelimiter));

        private readonly string _startText;

        private readonly string _endText;

        public ParameterDelimiter(string startText, string endText) {
            _startText = startText;
            _endText = endText;
        }

        public string StartText {
            get {
                return _startText;
            }
        }

        public string EndText {
            get {
                return _endText;
            }
        }

        public string DisplayValue {
            get {
                // With start "{" and end "}" this gives "{...}"; a null part adds nothing.
                return StartText + "..." + EndText;
            }
        }

        public bool Equals(ParameterDelimiter other) {
            if(ReferenceEquals(other, null))
                return false;

            if(ReferenceEquals(this, other))
                return true;

            return StartText == other.StartText && EndText == other.EndText;
        }

        public override bool Equals(object obj) {
            if(ReferenceEquals(null, obj))
                return false;

            if(ReferenceEquals(this, obj))
                return true;

            // Requiring the exact runtime type means a subclass instance never equals a base
            // instance holding the same texts.
            if(obj.GetType() != GetType())
                return false;

            return Equals((ParameterDelimiter)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Null texts hash as 0, and unchecked lets the multiply by 397 wrap instead of
                // throwing on overflow.
                return ((StartText != null ? StartText.GetHashCode() : 0) * 397)
                    ^ (EndText != null ? EndText.GetHashCode() : 0);
            }
        }

        public static bool operator ==(ParameterDelimiter left, ParameterDelimiter right) {
            // The static object.Equals returns true for two nulls and false for one null before
            // reaching the override.
            return Equals(left, right);
        }

        public static bool operator !=(ParameterDelimiter left, ParameterDelimiter right) {
            return !Equals(left, right);
        }
    }
}
