/*
 * Pairs a predefined formula with a comparison operator and a decimal value to compare against,
 * plus the ID of a group column; the base class receives the formula text and display name.
 */
using System;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Data.DataIntegration
{
    public class GroupCondition : PreDefinedFormula
    {
        public PreDefinedFormulaComparisonOperators ComparisonOperator { get; set; }
        public decimal ComparisonValue { get; set; }
        public Guid GroupColumnUniqueID { get; set; }

        /// <summary>
        /// The constructor does not set GroupColumnUniqueID, so it keeps its default value until
        /// assigned afterwards.
        /// </summary>
        public GroupCondition(string formula, string displayName, PreDefinedFormulaComparisonOperators comparisonOperator, decimal comparisonValue)
          : base(formula, displayName)
        {
            this.ComparisonOperator = comparisonOperator;
            this.ComparisonValue = comparisonValue;
        }
    }
}
