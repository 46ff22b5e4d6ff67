/*
 * Parameters that pull a value out of a target object, compared by identifier plus input and
 * output types. The generic subclass takes those types from its type arguments and routes untyped
 * extraction to the typed overload by casting.
 */
using System;
using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Helpers.Integration.Parameters
{
	[TraceRoot]
	public abstract class DataObjectParameter : ParameterProcessingBaseObject, IEquatable<DataObjectParameter>
	{
		public abstract string Identifier { get; }

		public abstract object ExtractParameterValue(object target);

		public static bool operator ==(DataObjectParameter left, DataObjectParameter right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(DataObjectParameter left, DataObjectParameter right)
		{
			return !Equals(left, right);
		}

		public bool Equals(DataObjectParameter other)
		{
			if (other is null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Parameters with the same identifier but different input or output types are not
			// equal.
			return Identifier == other.Identifier && InputType == other.InputType && OutputType == other.OutputType;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Runtime types must match exactly here, while the typed overload compares only the
			// three values.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((DataObjectParameter)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Hashes the same three values equality uses; unchecked lets the multiply by 397
				// wrap instead of throwing.
				var hashCode = (Identifier != null ? Identifier.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (InputType != null ? InputType.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (OutputType != null ? OutputType.GetHashCode() : 0);
				return hashCode;
			}
		}

		protected override ParameterDisplayInfo InitialiseDisplayInfo()
		{
			return new ParameterDisplayInfo("Parameters...", Identifier);
		}
	}

	[TraceRoot]
	public abstract class DataObjectParameter<TInput, TOutput> : DataObjectParameter
	{
		public override Type InputType => typeof(TInput);

		public override Type OutputType => typeof(TOutput);

		public abstract TOutput ExtractParameterValue(TInput target);

		public override object ExtractParameterValue(object target)
		{
			// Throws if the target is not a TInput, including null when TInput is a value type.
			return ExtractParameterValue((TInput)target);
		}
	}
}
