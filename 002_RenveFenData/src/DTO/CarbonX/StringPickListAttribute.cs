using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Represents an attribute that provides a custom validation for string properties by restricting their values to a
    /// predefined list.
    /// </summary>
    /// <remarks>Apply this attribute to a string property to enforce that it can only be assigned one of the
    /// values specified in a comma-separated list. Optionally, a default value can be provided.</remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public class StringPickListAttribute : Attribute
    {
        #region //// Fields ////

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(StringPickListAttribute));
        private readonly string _commaSeparatedAllowedValues;
        private readonly object _defaultValue;
        private readonly IList<string> _allowedValues;

        #endregion

        #region //// Constructor ////

        /// <summary>
        /// Initializes a new instance of the <see cref="StringPickListAttribute"/> class with the specified allowed
        /// values and default value.
        /// </summary>
        /// <remarks>Use this attribute to enforce that a string property can only assume one of the
        /// specified values. If a default value is provided, it must be included in the comma-separated list of allowed
        /// values.</remarks>
        /// <param name="commaSeparatedAllowedValues">A comma-separated string containing the allowed values. Each value should be separated by a comma and
        /// optional whitespace.</param>
        /// <param name="defaultValue">The default value to use if none is specified. If provided, this value must be one of the allowed values. If
        /// <see langword="null"/> or not specified, no default value is set.</param>
        /// <exception cref="ArgumentException">Thrown if <paramref name="defaultValue"/> is not <see langword="null"/> and does not match any of the allowed
        /// values.</exception>
        public StringPickListAttribute(string commaSeparatedAllowedValues, string defaultValue = null)
        {
            _commaSeparatedAllowedValues = commaSeparatedAllowedValues;
            // Stored untrimmed and as object, so DefaultValue returns exactly the string passed
            // in, or null.
            _defaultValue = defaultValue;

            // Splitting keeps empty pieces, so they are dropped after trimming; "A, B,,C " gives
            // the list A, B, C. A null list string throws here before any default check.
            var values = commaSeparatedAllowedValues.Split(',');
            _allowedValues = values.Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

            // A default that is null, empty or whitespace skips this check and is still stored as
            // given. The comparison is exact and case-sensitive against the trimmed entries, so "
            // A" is rejected even when "A" is allowed.
            if (!string.IsNullOrWhiteSpace(defaultValue) && !_allowedValues.Contains(defaultValue))
            {
                throw new ArgumentException("Default value must be one of the allowed values.", nameof(defaultValue));
            }
        }

        #endregion

        #region //// Properties ////

        #region //// Private ////

        /// <summary>
        /// Keeps the raw text exactly as passed in, before splitting and trimming.
        /// </summary>
        private string CommaSeparatedAllowedValues
        {
            get
            {
                return _commaSeparatedAllowedValues;
            }
        }

        #endregion

        #region //// Public ////

        /// <summary>
        /// Gets the default value to use if no value is specified.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                return _defaultValue;
            }
        }

        /// <summary>
        /// Gets a collection of all allowed values for an option.
        /// </summary>
        public IList<string> AllowedValues
        {
            get
            {
                // The same list instance is returned on every call, so changes made through it
                // affect every reader of this attribute.
                return _allowedValues;
            }
        }

        #endregion

        #endregion
    }
}
