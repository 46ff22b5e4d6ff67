
/*
 * Carries an item id, its new income statement destination and lock information as an immutable
 * object whose three values are set only through the constructor.
 */
namespace RenveFen.Data.DTO;

public class CurrentTaxCalculationIncomeStatementChangeDto
{
    public CurrentTaxCalculationIncomeStatementChangeDto(long itemId, IncomeStatementDestination newIncomeStatementDestination, LockInfo lockInfo)
    {
        ItemId = itemId;
        NewIncomeStatementDestination = newIncomeStatementDestination;
        LockInfo = lockInfo;
    }

    public long ItemId { get; }
    public IncomeStatementDestination NewIncomeStatementDestination { get; }
    public LockInfo LockInfo { get; }
}
