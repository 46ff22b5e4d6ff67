using System;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Calculation group codes of the inter-company (CTL) template groups whose opening-balance changes are posted to
        /// a template journal (UpdateCellValuePassthrough, CTLLogic.UpdateCellValuePassthrough.cs: CTL_C to CTL_J each to a fixed journal, CTL_K to a
        /// new journal per change). The names are the GroupCode values compared by name.
        /// </summary>
        public enum InterCompanyGroupCode
        {
            CTL_C,
            CTL_D,
            CTL_E,
            CTL_F,
            CTL_G,
            CTL_H,
            CTL_I,
            CTL_J,
            CTL_K
        }

        /// <summary>
        /// Company journal codes of the inter-company template journals the CTL groups post to; the names are the
        /// CompanyJournal codes looked up by name.
        /// </summary>
        public enum InterCompanyJournalCode
        {
            JN_05,
            JN_06,
            JN_07,
            JN_08,
            JN_09,
            JN_10,
            JN_11,
            JN_12,
            JN_13,
            JN_14
        }
    }

    /// <summary>Rounding of stored amounts to the company's decimal places, called as <c>value.Round(decimalPlaces)</c>.</summary>
    public static class DecimalRoundingExtensions
    {
        public static decimal Round(this decimal value, int decimalPlaces) => Math.Round(value, decimalPlaces);
    }
}
