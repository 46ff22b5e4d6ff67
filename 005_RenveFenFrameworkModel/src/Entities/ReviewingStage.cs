namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// The review stage a review request (TaskHeader) was sent to, as the RTC grid reads it: the
    /// external reviewer's stage (calculation states 1 and 2) or the approver's stage (states 3 and 4).
    /// </summary>
    public enum ReviewingStage
    {
        ExternalReview = 1,
        Approver = 2
    }
}
