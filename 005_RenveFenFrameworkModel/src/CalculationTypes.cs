namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Calculation type ids of tbl_CalculationType that the selectors filter calc headers by.
    /// CTC is id 1, as DatabaseSelector.SelectAllCTCCalcHeaders compares it.
    /// </summary>
    public enum CalculationTypes
    {
        CTC = 1
    }
}
