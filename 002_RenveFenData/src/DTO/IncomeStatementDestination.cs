/*
 * Names where an income statement change is sent; members are numbered implicitly from zero in the
 * listed order.
 */
namespace RenveFen.Data.DTO
{
    /// <summary>
    /// Where an income statement change goes.
    /// </summary>
    public enum IncomeStatementDestination
    {
        /// <summary>
        /// Normal, as zero, is the default value.
        /// </summary>
        Normal,
        Both,
        Equity,
        ExemptProfit,
        GoldMiningIncomeStatement,
        GoldMiningIncomeStatementProfit,
        Income,
        IncomeStatement,
        Internal,
        OtherComprehensiveIncome,
        Profit,
        ProfitOrLoss,
        SurplusCash,
        Taxable,
    }
}
