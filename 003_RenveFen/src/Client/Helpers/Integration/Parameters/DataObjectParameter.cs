/*
 * Defines parameters that pull a value out of a target object and are identified by an identifier
 * plus input and output types. The generic subclass takes those two types from its type arguments.
 * Its untyped ExtractParameterValue casts the target and forwards it to the typed abstract
 * overload. The operators, Equals and GetHashCode all key on the same three values, so instances
 * behave consistently in dictionaries and sets.
 */
namespace RenveFen.Client.Helpers.Integration.Parameters
{
    using System;

    public abstract class DataObjectParameter : ParameterProcessingBaseObject, IEquatable<DataObjectParameter>
    {
        public abstract string Identifier { get; }

        public abstract object ExtractParameterValue(object target);

        public static bool operator ==(
            DataObjectParameter left,
            DataObjectParameter right)
        {
            // The static object.Equals handles a null on either side, then calls the virtual
            // Equals(object), which also requires matching runtime types.
            return Equals(left, right);
        }

        public static bool operator !=(
            DataObjectParameter left,
            DataObjectParameter right)
        {
            return !Equals(left, right);
        }

        public bool Equals(DataObjectParameter other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // This overload skips the runtime-type check, so instances of different subclasses
            // with equal keys compare equal here.
            return this.Identifier == other.Identifier && InputType == other.InputType && OutputType == other.OutputType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((DataObjectParameter)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each key is hashed, with null counting as 0, and folded in by multiplying by 397
                // and XOR-ing; unchecked lets overflow wrap.
                return ((this.Identifier != null ? this.Identifier.GetHashCode() : 0) * 397 ^ (this.InputType != null ? this.InputType.GetHashCode() : 0)) * 397 ^ (this.OutputType != null ? this.OutputType.GetHashCode() : 0);
            }
        }

        protected override ParameterDisplayInfo InitialiseDisplayInfo()
        {
            return new ParameterDisplayInfo("Parameters...", this.Identifier);
        }
    }

    public abstract class DataObjectParameter<TInput, TOutput> : DataObjectParameter
    {
        public override Type InputType
        {
            get { return typeof(TInput); }
        }

        public override Type OutputType
        {
            get { return typeof(TOutput); }
        }

        public override object ExtractParameterValue(object target)
        {
            // A target that is not a TInput throws InvalidCastException here.
            return this.ExtractParameterValue((TInput)target);
        }

        public abstract TOutput ExtractParameterValue(TInput target);
    }
}
