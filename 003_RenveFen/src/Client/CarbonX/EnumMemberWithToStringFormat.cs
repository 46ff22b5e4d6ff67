using System;
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.CarbonX
{
    /// <summary>
    /// Pairs an enum member with one display format so lists can bind to Value and show the
    /// formatted text for the same item.
    /// </summary>
    public class EnumMemberWithToStringFormat
    {
        private readonly EnumFormat _enumFormat;
        private readonly EnumMember _enumMember;

        public EnumMemberWithToStringFormat(EnumFormat enumFormat, EnumMember enumMember)
        {
            _enumFormat = enumFormat;
            _enumMember = enumMember;
        }
        
        /// <summary>
        /// Gets Enum Format Local Variable
        /// </summary>
        public EnumFormat EnumFormat => _enumFormat;

        /// <summary>
        /// Gets Enum Member Local Variable
        /// </summary>
        public EnumMember EnumMember => _enumMember;
        
        /// <summary>
        /// Gets Value
        /// </summary>
        public object Value => EnumMember.Value;

        /// <summary>
        /// Gets Formatted Value Using to String
        /// </summary>
        public string FormattedValue => ToString();
        
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // FormattedValue goes through here too, so the bound text and the displayed text
            // always match for the chosen format.
            return EnumMember.AsString(EnumFormat);
        }
    }
}
