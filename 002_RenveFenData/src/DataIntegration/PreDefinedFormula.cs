/*
 * Supplies spreadsheet formula templates as string enumeration values: the template sums the
 * source column over rows sharing the current row's group, then yields the row's source value if
 * that total passes the comparison, else 0. Bracketed and braced tokens stay literal for later
 * filling; GroupConditionFormula pairs it with LargerThan and 1000000.
 */
using RenveFen.Data.Objects;

namespace RenveFen.Data.DataIntegration
{
	/// <summary>
	/// 預定義公式類別。
	/// </summary>
	public abstract class PreDefinedFormula : EnumerationString
	{
		/// <summary>Group_Condition_Formula_Template。</summary>
		public const string Group_Condition_Formula_Template = @"=IF(SUMIF([GroupingColumnEntire]{Separator}[GroupingColumn]{RowNumber}{Separator}[SourceColumnEntire])[CustomFormulaComparisonOperators][ComparisonValue]{Separator}[SourceColumn]{RowNumber}{Separator}0)";

		/// <summary>GroupConditionFormula。</summary>
		public static readonly GroupCondition GroupConditionFormula = new GroupCondition(Group_Condition_Formula_Template, "Group source and total up values", PreDefinedFormulaComparisonOperators.LargerThan, 1000000);

		/// <summary>
		/// Lets subclasses build an instance without a formula or display name, implicitly calling
		/// the base parameterless constructor.
		/// </summary>
		protected PreDefinedFormula()
		{
		} // PreDefinedFormula

		/// <summary>產生器。</summary>
		/// <param name="formula">公式。</param>
		/// <param name="displayName">顯示名稱。</param>
		protected PreDefinedFormula(string formula, string displayName) : base(formula, displayName)
		{
		} // PreDefinedFormula
	} // PreDefinedFormula
} // RenveFen.Data.DataIntegration
