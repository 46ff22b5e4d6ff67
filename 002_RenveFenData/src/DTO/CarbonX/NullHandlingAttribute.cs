using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Instructs ESP how to (de)serialize NULL values in responses.
    /// </summary>
    public class NullHandlingAttribute : Attribute
    {
        #region //// Fields ////

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(NullHandlingAttribute));
        private readonly string _nullText;
        private readonly bool _allowNull;

        #endregion

        #region //// Constructor ////

        /// <summary>
        /// Instructs ESP how to (de)serialize NULL values in responses.
        /// </summary>
        /// <param name="allowNull">Whether or not to allow NULL values in responses.</param>
        /// <param name="nullText">Optionally use this string to represent NULL values in responses. CAUTION: This will be a string regardless of the actual
        /// datatype of the property being decorated.</param>
        public NullHandlingAttribute(bool allowNull, string nullText = null)
        {
            // Both values are fixed at construction; the attribute holds no other state.
            _allowNull = allowNull;
            // Null means no substitute text is given; nothing here checks it against allowNull, so
            // the two settings can disagree and callers must decide which one applies.
            _nullText = nullText;
        }

        #endregion

        #region //// Properties ////

        #region //// Public ////

        /// <summary>
        /// The <see cref="string"/> with which to represent NULL in serialized responses.
        /// </summary>
        public string NullText
        {
            get
            {
                // May be null, empty or whitespace; it is returned exactly as passed in.
                return _nullText;
            }
        }

        /// <summary>
        /// Whether or not to allow NULL in serialized responses.
        /// </summary>
        public bool AllowNull
        {
            get
            {
                return _allowNull;
            }
        }

        #endregion

        #endregion
    }
}
