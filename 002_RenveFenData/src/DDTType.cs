namespace RenveFen.Data
{
    /// <summary>
    /// Type of a disclosure deferred tax item or view.
    /// </summary>
    public enum DDTType
    {
        Movement,
        MoveBalance,
        NoCloseRequired,
        Recon,
        ReconAnalysisByCompany,
        ReconAnalysisByDTCItem,
        ValuationAllowanceByCompany,
        ValuationAllowanceByItem,
        ValuationAllowanceParent,
    }
}
