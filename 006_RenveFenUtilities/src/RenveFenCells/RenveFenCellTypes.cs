namespace RenveFen.Utilities.RenveFenCells
{
    /// <summary>
    /// Kinds of RenveFen content found on a workbook cell.
    /// </summary>
    public enum RenveFenCellTypes
    {
        OpeningBalanceCell,
        ClosingBalanceCell,
        MappingCell,
        CommentCell,
        ReconSheetSourceCell
    }
}
