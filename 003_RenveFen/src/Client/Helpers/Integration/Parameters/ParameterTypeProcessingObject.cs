/*
 * Defines an abstract base for parameter processors whose identity is the pair of input and output
 * types they handle, plus a generic subclass that takes that pair from its type arguments. Callers
 * holding an untyped object call ProcessParameter, which the generic layer casts to TInput and
 * forwards to the concrete ResolveParameter. Equality, inequality and hashing all rest on
 * InputType and OutputType, so two processors for the same type pair count as equal and hash
 * alike.
 */
using System;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration.Parameters
{
  public abstract class ParameterTypeProcessingObject : ParameterProcessingBaseObject, IEquatable<ParameterTypeProcessingObject>
  {
    private static readonly LoggerAdapter T = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ParameterTypeProcessingObject));


    /// <summary>
    /// Static object.Equals returns true when both sides are null and false when only one is;
    /// otherwise it calls the Equals(object) override, so == also requires matching runtime types.
    /// </summary>
    public static bool operator ==(ParameterTypeProcessingObject left, ParameterTypeProcessingObject right)
    {
      using var _ = T.TraceScope("op_Equality(ParameterTypeProcessingObject, ParameterTypeProcessingObject)", () => new { left, right });
      
      var result = Equals(left, right);
      T.TraceVariables(() => new { result });
      return result;
    }

    public static bool operator !=(ParameterTypeProcessingObject left, ParameterTypeProcessingObject right)
    {
      using var _ = T.TraceScope("op_Inequality(ParameterTypeProcessingObject, ParameterTypeProcessingObject)", () => new { left, right });
      
      var result = !Equals(left, right);
      T.TraceVariables(() => new { result });
      return result;
    }
    
    public bool Equals(ParameterTypeProcessingObject other)
    {
      using var _ = T.TraceScope("Equals(ParameterTypeProcessingObject)", () => new { other });
      
      if (other is null) return false;
      if (ReferenceEquals(this, other)) return true;

      if (InputType != other.InputType)
        return false;

      if (OutputType != other.OutputType)
        return false;

      return true;
    }

    public override bool Equals(object obj)
    {
      using var _ = T.TraceScope("Equals(Object)", () => new { obj });
      
      if (obj is null) return false;
      if (ReferenceEquals(this, obj)) return true;

      // Instances of different concrete subclasses are unequal here even when their type pairs
      // match.
      if (obj.GetType() != GetType()) return false;
      return Equals((ParameterTypeProcessingObject) obj);
    }

    public override int GetHashCode()
    {
      using var _ = T.TraceScope();
      
      // Multiplication binds before XOR, and a null type contributes 0; for example, an input hash
      // of 1 and an output hash of 2 give 397 ^ 2 = 399.
      var hashCode = (InputType != null ? InputType.GetHashCode() : 0) * 397 ^ (OutputType != null ? OutputType.GetHashCode() : 0);
      T.TraceReturn(hashCode);
      return hashCode;
    }

    public abstract object ProcessParameter(object target, string formatString);
    
    public abstract IEnumerable<string> ValidateFormatString(string formatString);

    protected ParameterTypeProcessingObject()
    {
      using var _ = T.TraceScope(level: 2);
    }
  }

  public abstract class ParameterTypeProcessingObject<TInput, TOutput> : ParameterTypeProcessingObject
  {
    private static readonly LoggerAdapter T = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ParameterTypeProcessingObject<TInput, TOutput>));

    public override Type InputType
    {
      get
      {
        using var _ = T.TraceScope();
        
        var inputType = typeof(TInput);
        T.TraceReturn(inputType);
        return inputType;
      }
    }

    public override Type OutputType
    {
      get
      {
        using var _ = T.TraceScope();
        
        var outputType = typeof(TOutput);
        T.TraceReturn(outputType);
        return outputType;
      }
    }

    public abstract TOutput ResolveParameter(TInput target, string formatString);
    
    public override object ProcessParameter(object target, string formatString)
    {
      using var _ = T.TraceScope(target, formatString);
      
      // The cast throws InvalidCastException when target is not a TInput, and a null target fails
      // when TInput is a non-nullable value type; a value-type result is boxed on return.
      var result = ResolveParameter((TInput) target, formatString);
      T.TraceReturn(result);
      return result;
    }

    protected ParameterTypeProcessingObject()
    {
      using var _ = T.TraceScope(level: 2);
    }
  }
}
