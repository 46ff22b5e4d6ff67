namespace RenveFen.Logic
{
    /// <summary>
    /// The part of a tax return a total or report belongs to. The default part is the tax return
    /// itself ("TR"); Accrual maps to "TA" and Difference to "D" (see GroupLogic.GetTRPartCode).
    /// Parts are enumerated in this order when reports are built for each part.
    /// </summary>
    public enum TRPart
    {
        Tax_Return,
        Accrual,
        Difference
    }
}
