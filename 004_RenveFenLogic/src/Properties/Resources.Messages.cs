namespace RenveFen.Logic.Properties {
    /// <summary>
    /// Message strings of the logic that have no resource file entry in this tree (their original text
    /// is not known): each property returns a plain description of the condition it reports.
    /// </summary>
    internal partial class Resources {

        /// <summary>
        ///   Shown with a journal when the beginning tax chart of accounts is missing or differs from
        ///   the one the journal was built with (PledgeReasonType.BeginningTaxCOAMismatch / Missing).
        /// </summary>
        internal static string BeginningCOADifferentMessage {
            get {
                return "The beginning tax chart of accounts is missing or differs from the chart of accounts used for this journal.";
            }
        }

        /// <summary>
        ///   Shown with a journal when the current tax chart of accounts is missing or differs from
        ///   the one the journal was built with (PledgeReasonType.CurrentTaxCOAMismatch / Missing).
        /// </summary>
        internal static string CurrentCOADifferentMessage {
            get {
                return "The current tax chart of accounts is missing or differs from the chart of accounts used for this journal.";
            }
        }
    }
}
