namespace RenveFen.Data
{
    /// <summary>
    /// Result of matching a calculation's period with its group's companies (Calculation/CheckGroupMismatch).
    /// </summary>
    public enum GroupMismatchType
    {
        None,
        NoMismatch,
        CalcStartTooLate,
        CalcEndTooEarly,
        PeriodMismatch,
        NoCompanyInGroup,
        Acquisition,
        Disposal,
        AcquisitionAndDisposal,
        Correct,
        CorrectionMade,
    }
}
