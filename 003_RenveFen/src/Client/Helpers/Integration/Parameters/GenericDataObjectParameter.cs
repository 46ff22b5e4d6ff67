/*
 * Turns a caller-supplied function into a named parameter that extracts a TOutput value from a
 * TInput target. Display info supplied at construction is used when present, and otherwise the
 * base class default is used.
 */
using System;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration.Parameters
{
    public class GenericDataObjectParameter<TInput, TOutput> : DataObjectParameter<TInput, TOutput>
    {
        public GenericDataObjectParameter(string parameterIdentifier, Func<TInput, TOutput> parameterExtractionFunc, ParameterDisplayInfo displayInfo = null)
        {
            // The identifier and the extraction function are both required and are checked here,
            // so an invalid parameter can never be built.
            if (string.IsNullOrWhiteSpace(parameterIdentifier)) { throw new ArgumentException("Value cannot be null or whitespace.", "parameterIdentifier"); }
            _identifier = parameterIdentifier;
            _parameterExtractionFunc = parameterExtractionFunc ?? throw new ArgumentNullException("parameterExtractionFunc");
            _displayInfo = displayInfo;
        }

        public override string Identifier => _identifier;

        public override TOutput ExtractParameterValue(TInput target) => _parameterExtractionFunc.Invoke(target);

        /// <summary>
        /// Display info is optional: a null value passed to the constructor falls back to the base
        /// class default.
        /// </summary>
        protected override ParameterDisplayInfo InitialiseDisplayInfo() => _displayInfo ?? base.InitialiseDisplayInfo();

        private readonly Func<TInput, TOutput> _parameterExtractionFunc;
        private readonly ParameterDisplayInfo _displayInfo;
        private readonly string _identifier;
    }
}
