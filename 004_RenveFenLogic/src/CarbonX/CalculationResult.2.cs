namespace RenveFen.Logic.CarbonX
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CalculationResult<T>
    {
        private readonly T result;
        private readonly IEnumerable<CalculationIssue> issues;

        public CalculationResult(IEnumerable<CalculationIssue> issues)
        {
            result = default;
            // Issues-only results must name their issues, so a null list is rejected here rather
            // than failing later in HasError or HasWarning.
            this.issues = issues ?? throw new ArgumentNullException(nameof(issues));
        }

        public CalculationResult(T value, IEnumerable<CalculationIssue> issues = null)
        {
            result = value;
            // A null list becomes empty, so a value with no issues reports neither error nor
            // warning.
            this.issues = issues ?? new List<CalculationIssue>();
        }

        public T Result
        {
            get
            {
                return result;
            }
        }

        public IEnumerable<CalculationIssue> Issues
        {
            get
            {
                return issues;
            }
        }

        public bool HasError
        {
            get
            {
                // The lazy sequence is enumerated again on every call.
                return Issues.Any(x => x.Severity == CalculationIssueSeverity.Error);
            }
        }

        public bool HasWarning
        {
            get
            {
                return Issues.Any(x => x.Severity == CalculationIssueSeverity.Warning);
            }
        }
    }
}
