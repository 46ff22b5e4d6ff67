namespace RenveFen.Client.Helpers.Objects
{
    /// <summary>
    /// The keys of the state a document window is identified by (MainForm.BringWindowToFront matches an open
    /// window's state against them).
    /// </summary>
    public static class _FormWindowState
    {
        public const string RequestedWindowType = "RequestedWindowType";
        public const string CompanyID = "CompanyID";
        public const string TaxPeriodID = "TaxPeriodID";
        public const string CalculationID = "CalculationID";
        public const string CalculationType = "CalculationType";
    }
}
