using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration
{
	/// <summary>
	/// Represents the value the user has entered and the delimiter (prefix) used to represent that it is a parameterised value.
	/// </summary>
	public class ParameterisedInputValue
	{
		private string rawValue;

		private string parameterDelimiterUsed;

		[TraceProperty]
		public string RawValue
		{
			set
			{
				rawValue = value;
			}

			get
			{
				return rawValue;
			}
		}

		[TraceProperty]
		public string ParameterDelimiterUsed
		{
			set
			{
				parameterDelimiterUsed = value;
			}

			get
			{
				return parameterDelimiterUsed;
			}
		}

		/// <summary>
		/// Initialise.
		/// </summary>
		/// <param name="rawValue">The value of the input, including the delimiter.</param>
		/// <param name="parameterDelimiterUsed">The delimiter used to indicate a value is a parameter.</param>
		[Logger]
		public ParameterisedInputValue(string rawValue, string parameterDelimiterUsed)
		{
			// A null value is stored as empty, so RawValue is never null after construction, but
			// the delimiter may still be.
			RawValue = rawValue ?? "";
			ParameterDelimiterUsed = parameterDelimiterUsed;
		}

		protected bool Equals(ParameterisedInputValue other)
		{
			return string.Equals(RawValue, other.RawValue, StringComparison.OrdinalIgnoreCase) && string.Equals(ParameterDelimiterUsed, other.ParameterDelimiterUsed, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
			   return false;
			}

			if (ReferenceEquals(this, obj))
			{
			   return true;
			}

			// Exact type match keeps equality symmetric with derived classes.
			if (obj.GetType() != GetType())
			{
			   return false;
			}

			return Equals((ParameterisedInputValue)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Uses the same case-insensitive comparer as Equals, so values differing only in
				// case hash alike; 397 mixes the two parts so swapped values rarely collide.
				return ((RawValue != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(RawValue) : 0) * 397) ^ (ParameterDelimiterUsed != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(ParameterDelimiterUsed) : 0);
			}
		}

		/// <summary>
		/// The seperator used when saving this data as a single string.
		/// </summary>
		private const string Seperator = "::##::";

		/// <summary>
		/// Create an instance of this class from a single string upon which delimiter parsing has been carried out.
		/// </summary>
		/// <param name="value">The value to construct the instance from.</param>
		[Logger]
		public static ParameterisedInputValue CreateFromSingleStringSaveValue(string value)
		{
			// Null, empty or whitespace input yields null rather than an instance.
			if (string.IsNullOrWhiteSpace(value))
				return null;

			// Empty items are kept, so an empty RawValue or a null or empty delimiter still gives
			// two items and round-trips.
			string[] items = value.Split(new[] { Seperator }, StringSplitOptions.None);
			// A RawValue or delimiter containing the separator itself splits into more than two
			// items and is rejected here.
			if (items.Length != 2)
				throw new FormatException("Value does not appear to be saved parameter value.");

			return new ParameterisedInputValue(items[0], items[1]);
		}

		/// <summary>
		/// Gets a single string representation of this instance for saving purposes.
		/// </summary>
		[Logger]
		public string GetSingleStringForSaving()
		{
			return RawValue + Seperator + ParameterDelimiterUsed;
		}

		[Logger]
		public override string ToString()
		{
			return RawValue;
		}
	}
}
