using System.ComponentModel;

namespace RenveFen.Data.DataIntegration
{
    /// <summary>
    /// Comparison operators of a predefined group condition formula. The description is the
    /// operator text put into the formula template in place of [CustomFormulaComparisonOperators].
    /// </summary>
    public enum PreDefinedFormulaComparisonOperators
    {
        [Description(">")]
        LargerThan,
    }
}
