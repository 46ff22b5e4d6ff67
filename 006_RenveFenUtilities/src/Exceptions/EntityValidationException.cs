/*
 * Wraps a set of validation messages in an exception: they are exposed read-only through
 * ValidationMessages and joined one per line as Message. Json.NET rebuilds the exception through
 * the constructor marked JsonConstructor. Binary serialization stores the messages as a string
 * array under the "ValidationMessages" entry; GetObjectData writes that entry and the protected
 * constructor reads it back. Every member runs inside a MethodLogger scope on the one static
 * logger.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Exceptions
{
    [Serializable]
    public class EntityValidationException : Exception
    {
        #region [ Static Fields ]

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(EntityValidationException));

        #endregion

        #region [ Fields ]

        private readonly IEnumerable<string> _validationMessages;

        #endregion

        #region [ Constructor(s) ]

        public EntityValidationException()
        {
            using (new MethodLogger(_logger))
            {
                // The empty read-only list keeps ValidationMessages non-null, so Message can join
                // it without a null check.
                _validationMessages = new List<string>().AsReadOnly();
            }
        }


        [JsonConstructor]
        public EntityValidationException(IEnumerable<string> validationMessages)
        {
            using (new MethodLogger(_logger, validationMessages))
            {
                // Copying into a new list means later changes to the caller's sequence do not show
                // here; a null argument makes the List constructor throw.
                _validationMessages = new List<string>(validationMessages).AsReadOnly();
            }
        }

        #endregion

        /// <summary>
        /// Message is derived from ValidationMessages, so it is left out of JSON and rebuilt after
        /// deserialization.
        /// </summary>
        [JsonIgnore]
        public override string Message
        {
            get
            {
                using (new MethodLogger(_logger))
                {
                    // For example, the messages "Name required" and "Age too low" give two lines
                    // joined by Environment.NewLine.
                    string str = string.Join(Environment.NewLine, ValidationMessages);
                    return str;
                }
            }
        }

        #region [ Serializable Constructor ]

        protected EntityValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            using (new MethodLogger(_logger, info, context))
            {
                var messages = new List<string>();
                // If no entry has the expected name, or its value is not a string array, messages
                // stays empty rather than null.
                foreach (SerializationEntry entry in info)
                {
                    string[] stored = entry.Name == "ValidationMessages" ? info.GetValue(entry.Name, typeof(string[])) as string[] : null;
                    if (stored != null)
                    {
                        messages.AddRange(stored);
                    }
                }
                _validationMessages = messages.AsReadOnly();
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (new MethodLogger(_logger, info, context))
            {
                base.GetObjectData(info, context);
                // The messages are stored as an array so the stored value matches the string[]
                // type the deserializing constructor asks for.
                info.AddValue("ValidationMessages", new List<string>(_validationMessages).ToArray());
            }
        }

        #endregion

        public IEnumerable<string> ValidationMessages
        {
            get
            {
                using (new MethodLogger(_logger))
                {
                    return _validationMessages;
                }
            }
        }
    }
}
