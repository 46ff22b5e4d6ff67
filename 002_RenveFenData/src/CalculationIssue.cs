/*
 * An XmlObject built under the name CalculationIssue, holding a severity and message string.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class CalculationIssue : XmlObject
    {
        public CalculationIssue() : base("CalculationIssue") { }

        public string Severity;
        public string Message;
    }
}
