/*
 * Read-only record of a calculation problem, pairing a severity with an optional message. With no
 * arguments it is a warning with a null message.
 */
namespace RenveFen.Logic.CarbonX
{
    public class CalculationIssue
    {
        private readonly string _message;
        private readonly CalculationIssueSeverity _severity;

        public CalculationIssue(
            CalculationIssueSeverity severity = CalculationIssueSeverity.Warning,
            string message = null)
        {
            _message = message;
            _severity = severity;
        }

        public string Message => _message;
        public CalculationIssueSeverity Severity => _severity;
    }
}
