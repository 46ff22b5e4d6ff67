namespace RenveFen.Logic.Helpers
{
    /// <summary>
    /// User role names and calculation state names as stored in the database (the same strings the
    /// other logic files compare with roles.Contains(...) and CalculationState FilterByName(...)).
    /// </summary>
    internal static partial class Constants
    {
        public const string PreparerRole = "Preparer";
        public const string PreparerCaptureOnlyRole = "Preparer (Capture Only)";
        public const string ReviewerRole = "Reviewer";
        public const string ApproverRole = "Approver";
        public const string ExternalReviewerRole = "External Reviewer";

        public const string NewCalculationState = "New";
        public const string NeedsAdjustmentsCalculationState = "Needs Adjustments";
        public const string ReviewRequestedCalculationState = "Review Requested";
        public const string ReviewedCalculationState = "Reviewed";
        public const string ApprovalRequestedCalculationState = "Approval Requested";
        public const string ApprovedCalculationState = "Approved";
    }
}
