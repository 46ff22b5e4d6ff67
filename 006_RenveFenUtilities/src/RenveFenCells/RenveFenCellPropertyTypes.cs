namespace RenveFen.Utilities.RenveFenCells
{
    /// <summary>
    /// Keys of the properties a RenveFenCell carries.
    /// </summary>
    public enum RenveFenCellPropertyTypes
    {
        StatusFlag,
        HiddenSheetRow,
        MapCount,
        isLookup,
        isMapped,
        isCommentValidatable,
        isCommentValidated,
        isDataReconSheet,
        isLegacyReconSheet,
        isReconSheetBalanced,
        LinksToReconSheetName,
        XRef_RowKey
    }
}
