namespace RenveFen.Data
{
    /// <summary>
    /// Calculation states by id (CalcHeader.CalculationStateId, CurrentCalculation.StateID), in the order the
    /// callers list them.
    /// </summary>
    public enum CalculationStateEnum
    {
        New = 1,
        Saved = 2,
        WaitingApproval = 3,
        Prepared = 4,
        Sent = 5,
        Archived = 6,
        Locked = 7,
    }
}
