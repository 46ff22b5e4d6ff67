namespace RenveFen.Framework.Model
{
    /// <summary>
    /// An interface for various calc items.
    /// </summary>
    public interface ICalcItem
    {
        /// <summary>
        /// Gets the calculation identifier identifier.
        /// </summary>
        /// <value>
        /// The calculation identifier identifier.
        /// </value>
        int CalculationIdentifierId { get; }

        /// <summary>
        /// Gets or sets the calculation group identifier.
        /// </summary>
        /// <value>
        /// The calculation group identifier.
        /// </value>
        int CalculationGroupID { get; set; }

        /// <summary>
        /// Gets or sets the calculation item identifier.
        /// </summary>
        /// <value>
        /// The calculation item identifier.
        /// </value>
        long? CalculationItemID { get; set; }
    }
    
    /// <summary>
    /// An interface for calculation items with calculation value
    /// </summary>
    public interface ICalculationValueItem : ICalcItem
    {
        /// <summary>
        /// Gets or sets the calculation value.
        /// </summary>
        /// <value>
        /// The calculation value.
        /// </value>
        decimal CalculationValue { get; set; }
    }
}
