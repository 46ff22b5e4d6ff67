using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration.Parameters
{
    /// <summary>
    /// Adapts a caller-supplied function into a typed data object parameter under a fixed
    /// identifier.
    /// </summary>
    public class GenericDataObjectParameter<TInput, TOutput> : DataObjectParameter<TInput, TOutput>
    {

        //-------------------------------------------------------------------
        // Global static variable(s)
        //-------------------------------------------------------------------

        private static LoggerAdapter _s_logWriter = LogManagerAdapter.GetLogger(
            typeof(GenericDataObjectParameter<TInput, TOutput>));

        //-------------------------------------------------------------------
        // Instance variable(s)
        //-------------------------------------------------------------------

        private readonly Func<TInput, TOutput> _parameterExtractionFunc;
        private readonly ParameterDisplayInfo _displayInfo;
        private readonly string _identifier;

        //-------------------------------------------------------------------
        // Constructors
        //-------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericDataObjectParameter{TInput, TOutput}"/> class.
        /// </summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        /// <param name="parameterExtractionFunc">The parameter extraction function.</param>
        /// <param name="displayInfo">The display information.</param>
        public GenericDataObjectParameter(string parameterIdentifier, Func<TInput, TOutput> parameterExtractionFunc,
            ParameterDisplayInfo displayInfo = null)
        {
            // The identifier is checked when the object is built so that a blank one can never
            // reach the Identifier property.
            if (string.IsNullOrWhiteSpace(parameterIdentifier))
            {
                throw new ArgumentException("Value cannot be null or whitespace.",
                    nameof(parameterIdentifier));
            }

            _identifier = parameterIdentifier;
            // The extraction function is required because ExtractParameterValue calls it without a
            // null check.
            _parameterExtractionFunc = parameterExtractionFunc ??
                                       throw new ArgumentNullException(nameof(parameterExtractionFunc));
            // This may be null, in which case the display information from the base class is used.
            _displayInfo = displayInfo;
        }

        //-------------------------------------------------------------------
        // Process handling region(s)
        //-------------------------------------------------------------------

        /// <summary>
        /// Gets the parameter identifier.
        /// </summary>
        /// <value>
        /// The parameter identifier.
        /// </value>
        public override string Identifier
        {
            //---------------------------------------------------------------
            // Property(s) IMPLEMENTATION
            //---------------------------------------------------------------
            //...............................................................
            // Getter(s) property
            //...............................................................
            get
            {
                return _identifier;
            }
        }

        /// <summary>
        /// Extracts a parameter value from the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// The extracted and formatted parameter value.
        /// </returns>
        public override TOutput ExtractParameterValue(TInput target)
        {
            // Any exception thrown by the supplied function passes straight to the caller, and the
            // result is returned unchanged.
            return _parameterExtractionFunc(target);
        }

        protected override ParameterDisplayInfo InitialiseDisplayInfo()
        {
            // The display information passed to the constructor takes priority over the base class
            // default.
            return _displayInfo ?? base.InitialiseDisplayInfo();
        }
    } //Cls
} //NSpc
