/*
 * Immutable record of one issue raised by a calculation state change: a severity, a message and an
 * optional reference link, each set only in the constructor and exposed through getter-only
 * properties.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    public class CalculationStateChangeIssueDto
    {
        private readonly string _message;
        private readonly string _referenceLink;
        private readonly IssueSeverity _severity;

        /// <summary>
        /// When referenceLink is omitted it defaults to null, so callers reading ReferenceLink must
        /// allow for null.
        /// </summary>
        public CalculationStateChangeIssueDto(IssueSeverity severity, string message, string referenceLink = default)
        {
            _severity = severity;
            _message = message;
            _referenceLink = referenceLink;
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }

        public string ReferenceLink
        {
            get
            {
                return _referenceLink;
            }
        }

        public IssueSeverity Severity
        {
            get
            {
                return _severity;
            }
        }
    }
}
