namespace RenveFen.Data
{
    /// <summary>
    /// Outcome of a delete request (member names as the callers use them).
    /// </summary>
    public enum DeleteObjectResult
    {
        OK,
        Deleted,
        DoesNotExist,
        Error,
        Failure,
        ForeignKeyConstraint,
        HasChildren,
        HasRelatedItems,
        InUse,
        ItemNotFound,
        NoItem,
        NotExist,
        NotFound,
        Notfound,
        ObjectDeleted,
        Ok,
        Periods,
        RelatedExists,
        Success,
    }
}
