/*
 * Pairs a computed value of type T with the calculation issues raised while producing it, and lets
 * callers ask whether any issue is an error or a warning. Results can be subtracted, which merges
 * the issue lists of both operands.
 */
namespace RenveFen.Logic.CarbonX
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CalculationResult<T>
    {
        private readonly T result;
        private readonly IEnumerable<CalculationIssue> issues;

        /// <summary>
        /// Issue-only results carry default(T), so callers should check HasError before reading
        /// Result.
        /// </summary>
        public CalculationResult(IEnumerable<CalculationIssue> issues)
        {
            result = default;
            this.issues = issues ?? throw new ArgumentNullException(nameof(issues));
        }

        public CalculationResult(T value, IEnumerable<CalculationIssue> issues = null)
        {
            result = value;
            // A null issue list becomes an empty list, so Issues and the severity checks never see
            // null.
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
                // Each read scans the whole issue sequence again and matches the severity exactly.
                return Issues.Any(x => x.Severity == CalculationIssueSeverity.Error);
            }
        }

        /// <summary>
        /// Subtracts the right result from the left; the issues of both operands carry through. Only numeric
        /// (double) results subtract; when either result is missing the difference is missing too.
        /// </summary>
        public static CalculationResult<T> operator -(CalculationResult<T> left, CalculationResult<T> right)
        {
            // Left issues come first, then right, copied into one list.
            var issues = left.Issues.Concat(right.Issues).ToList();
            if (left.Result is double leftValue && right.Result is double rightValue)
                return new CalculationResult<T>((T)(object)(leftValue - rightValue), issues);
            return new CalculationResult<T>(default(T), issues);
        }

        public bool HasWarning
        {
            get
            {
                // Like HasError, this rescans all issues on each read.
                return Issues.Any(x => x.Severity == CalculationIssueSeverity.Warning);
            }
        }
    }
}
