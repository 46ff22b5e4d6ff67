using System;
using Newtonsoft.Json.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration.Parameters
{
    //-----------------------------------------------------------------------------
    // GenericJsonDataParameter Class
    //-----------------------------------------------------------------------------
    /// <summary>
    /// Represents a JSON specific parameter processing object. This class can be derived from
    /// to provide JSON parameter resolution from object types that are encoded as string in JSON.
    /// </summary>
    public class GenericJsonDataParameter : DataObjectParameter
    {
        //-------------------------------------------------------------------
        // Global static variable(s)
        //-------------------------------------------------------------------

        private static LoggerAdapter _s_logWriter = LogManagerAdapter.GetLogger(typeof(GenericJsonDataParameter));

        //-------------------------------------------------------------------
        // Instance variable(s)
        //-------------------------------------------------------------------

        private readonly Func<object, string> _dataAccessor;
        /// <summary>
        /// This holds the identifier with the "data-" prefix added, e.g. "amount" becomes
        /// "data-amount".
        /// </summary>
        private readonly string _identifier;
        private readonly Type _inputType;
        private readonly Type _outputType;

        //-------------------------------------------------------------------
        // Instance functions (Public)
        //-------------------------------------------------------------------
        //---------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------

        public GenericJsonDataParameter(string identifier, Type inputType, Type outputType, Func<object, string> dataAccessor)
        {
            // None of the constructor arguments are checked. A null accessor only fails when a
            // value is extracted, and a null type only fails when display information is built.
            _dataAccessor = dataAccessor;
            _inputType = inputType;
            _outputType = outputType;
            // The prefix is stripped again wherever the JSON property name is needed, so the
            // stored form is always "data-" plus the raw identifier.
            _identifier = $"data-{identifier}";
        }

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
        /// Gets the parameter type.
        /// </summary>
        /// <value>
        /// The parameter type.
        /// </value>
        public override Type InputType
        {
            //---------------------------------------------------------------
            // Property(s) IMPLEMENTATION
            //---------------------------------------------------------------
            //...............................................................
            // Getter(s) property
            //...............................................................
            get
            {
                return _inputType;
            }
        }

        public override Type OutputType
        {
            //---------------------------------------------------------------
            // Property(s) IMPLEMENTATION
            //---------------------------------------------------------------
            //...............................................................
            // Getter(s) property
            //...............................................................
            get
            {
                return _outputType;
            }
        }

        /// <summary>
        /// Extracts a parameter value from the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// The extracted and formatted parameter value.
        /// </returns>
        public override object ExtractParameterValue(object target)
        {
            // Attempt to extract the JSON from the input i.e. the target object.
            var extractedJsonString = _dataAccessor(target);

            // Make sure we have something extracted (although this could be string empty).
            if (string.IsNullOrWhiteSpace(extractedJsonString))
            {
                // Null, empty or whitespace JSON gives an empty string instead of an error, so a
                // missing payload is not the same as a parse failure.
                return string.Empty;
            }
            
            // Parse the string as JSON.
            var jsonObject = JObject.Parse(extractedJsonString);

            // At this point we should have the JSON string. We now go and extract
            // the parameter value from it; a missing property gives an empty string.
            return jsonObject.Property(Identifier
                .Replace("data-", string.Empty))?.Value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The label shows the input type name and the unprefixed identifier, while the last
        /// argument keeps the "data-" prefix, e.g. "data-amount".
        /// </summary>
        protected override ParameterDisplayInfo InitialiseDisplayInfo()
        {
            return new ParameterDisplayInfo(
                "JSON data parameters...",
                $"{InputType.Name} - {Identifier.Replace("data-", string.Empty)}",
                null,
                Identifier);
        }
    } //Cls
} //NSpc
