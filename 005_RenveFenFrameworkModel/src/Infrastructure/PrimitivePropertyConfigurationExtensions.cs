/*
 * Attaches SQL default-value text to Entity Framework column configurations under one annotation
 * key. Every overload funnels into the string HasDefaultSqlValue, which stores the text as given.
 * The typed overloads only format their value into SQL text first: strings are quoted, decimals
 * use invariant culture, and dates become quoted ISO literals or GETDATE/GETUTCDATE calls. Each
 * overload returns the same configuration object, so calls can be chained.
 */
using System;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Globalization;

namespace RenveFen.Framework.Model.Infrastructure
{
    public static class PrimitivePropertyConfigurationExtensions
    {
        /// <summary>
        /// This is the column annotation name under which every default value in this class is
        /// stored.
        /// </summary>
        public const string SQL_DEFAULT_VALUE_ANNOTATION_KEY = "SqlDefaultValue";

        public static PrimitivePropertyConfiguration HasDefaultSqlValue(this PrimitivePropertyConfiguration primitivePropertyConfiguration, string sqlDefaultValue)
        {
            primitivePropertyConfiguration.HasColumnAnnotation(SQL_DEFAULT_VALUE_ANNOTATION_KEY, sqlDefaultValue);

            return primitivePropertyConfiguration;
        }

        public static PrimitivePropertyConfiguration HasStringDefaultSqlValue(this PrimitivePropertyConfiguration primitivePropertyConfiguration, string sqlDefaultValue)
        {
            // The value is wrapped in single quotes as given, so abc is stored as 'abc'.
            return primitivePropertyConfiguration.HasDefaultSqlValue($"'{sqlDefaultValue}'");
        }

        public static PrimitivePropertyConfiguration HasEmptyStringDefaultSqlValue(this PrimitivePropertyConfiguration primitivePropertyConfiguration)
        {
            return primitivePropertyConfiguration.HasDefaultSqlValue($"''");
        }

        /// <summary>
        /// The string-property form, so a length can still be set after it, as in
        /// .HasEmptyStringDefaultSqlValue().HasMaxLength(100).
        /// </summary>
        public static StringPropertyConfiguration HasEmptyStringDefaultSqlValue(this StringPropertyConfiguration stringPropertyConfiguration)
        {
            // The base overload returns the object it was given, so the cast gets back the same
            // string configuration.
            return HasDefaultSqlValue(stringPropertyConfiguration, $"''") as StringPropertyConfiguration;
        }

        public static DecimalPropertyConfiguration HasDefaultSqlValue(this DecimalPropertyConfiguration decimalPropertyConfiguration, decimal sqlDefaultValue)
        {
            // Invariant culture keeps a period as the decimal separator, so 1.5m is always stored
            // as "1.5", even where the local culture writes "1,5".
            return HasDefaultSqlValue(decimalPropertyConfiguration, sqlDefaultValue.ToString(CultureInfo.InvariantCulture)) as DecimalPropertyConfiguration;
        }

        public static DateTimePropertyConfiguration HasDefaultSqlValue(
            this DateTimePropertyConfiguration dateTimePropertyConfiguration,
            DateTime sqlDefaultValue)
        {
            // The text is inserted as a quoted ISO 8601 SQL date literal, e.g.
            // '2020-01-02T00:00:00.000'.
            return
                HasDefaultSqlValue(
                    dateTimePropertyConfiguration,
                    $"'{sqlDefaultValue.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture)}'") as DateTimePropertyConfiguration;
        }

        public static DateTimePropertyConfiguration HasGetDateDefaultSqlValue(
            this DateTimePropertyConfiguration dateTimePropertyConfiguration)
        {
            // The text is stored unquoted, unlike the string overloads, so it stays a function
            // call rather than a literal.
            return HasDefaultSqlValue(dateTimePropertyConfiguration, "GETDATE()") as DateTimePropertyConfiguration;
        }

        public static DateTimePropertyConfiguration HasGetUtcDateDefaultSqlValue(
            this DateTimePropertyConfiguration dateTimePropertyConfiguration)
        {
            return HasDefaultSqlValue(dateTimePropertyConfiguration, "GETUTCDATE()") as DateTimePropertyConfiguration;
        }
    }
}
