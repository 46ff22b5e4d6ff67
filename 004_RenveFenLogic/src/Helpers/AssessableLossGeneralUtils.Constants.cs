namespace RenveFen.Logic.Helpers
{
    /// <summary>
    /// Constant values the assessable loss helpers compare against.
    /// </summary>
    internal static partial class Constants
    {
        /// <summary>
        /// Two-letter country code of South Africa, the jurisdiction whose assessable loss rules
        /// apply (compared with CountryCode.TwoLetterCode, as "ZA" is in AssessableLossGeneralUtils).
        /// </summary>
        public const string _JurisdictionSouthAfrica = "ZA";
    }
}
