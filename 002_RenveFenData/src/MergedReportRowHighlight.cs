namespace RenveFen.Data
{
    /// <summary>
    /// Highlight of a row in a merged report preview.
    /// </summary>
    public enum MergedReportRowHighlight
    {
        None,
        BlankKey,
        Changed,
        Critical,
        Delete,
        Deleted,
        DeletedButKept,
        Duplicate,
        DuplicateInCurrentSubmission,
        DuplicateKey,
        Imported,
        Insert,
        Inserted,
        KeptDeleted,
        New,
        PreviousImportDuplicateNowUnique,
        ReImported,
        ValidDuplicate,
    }
}
