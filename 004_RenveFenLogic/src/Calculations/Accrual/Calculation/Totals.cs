namespace RenveFen.Logic.Calculations.Accrual.Calculation
{
  /// <summary>
  /// The local and foreign-currency totals of a set of calculation items. Totals of several sets
  /// add up field by field with the + operator.
  /// </summary>
  public class Totals
  {
    public Totals(decimal totalCalculationValue, decimal totalCalculationFCValue)
    {
      TotalCalculationValue = totalCalculationValue;
      TotalCalculationFCValue = totalCalculationFCValue;
    }

    /// <summary>
    /// The sum of the items' local calculation values.
    /// </summary>
    public decimal TotalCalculationValue { get; }

    /// <summary>
    /// The sum of the items' foreign-currency calculation values.
    /// </summary>
    public decimal TotalCalculationFCValue { get; }

    public static Totals operator +(Totals left, Totals right)
    {
      return new Totals(left.TotalCalculationValue + right.TotalCalculationValue,
        left.TotalCalculationFCValue + right.TotalCalculationFCValue);
    }
  }
}
