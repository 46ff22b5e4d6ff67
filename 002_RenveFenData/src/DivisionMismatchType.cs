/*
 * Names the outcomes of matching a division against its group or members, as an enum numbered
 * implicitly from zero in listed order.
 */
namespace RenveFen.Data
{
    /// <summary>
    /// Result of matching a division with its group or members.
    /// </summary>
    public enum DivisionMismatchType
    {
        /// <summary>
        /// None is zero and so the default; the later NONE is a distinct member with a different
        /// value, since enum names are case-sensitive.
        /// </summary>
        None,
        CompanyNotDivisionData,
        Correct,
        CorrectNull,
        CorrectPhaseIsn,
        CorrectionMade,
        Disposal,
        DisposalMismatch,
        DivisionEndTooEarly,
        DivisionMatched,
        DivisionPeriodEndMismatch,
        Divisions,
        FinalOutOfRange,
        GroupCompanyNotDiv,
        GroupCompanyNotDivision,
        GroupHasLessCompany,
        InitialFinalOutOfRange,
        MemberNotAccepted,
        MemberNotDivision,
        MemberPeriodEndMismatch,
        MismatchAccepted,
        NONE,
        NoDivision_NullGroupDiv,
        NoMismatch,
        Normal,
        NotAWorkbook,
        NotDivision,
        RefinedMismatch,
        TaxPeriodNotMatching,
    }
}
