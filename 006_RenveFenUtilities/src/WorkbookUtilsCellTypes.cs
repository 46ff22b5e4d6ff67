using System;

namespace RenveFen.Utilities
{
    public static partial class WorkbookUtils
    {
        /// <summary>
        /// The kinds of RenveFen-owned cells a worksheet range can hold (mapping targets, OB/CB groupings,
        /// reconciliation cells, comment cells). Mapping cells are those referenced from the mapping file or a datasheet.
        /// </summary>
        [Flags]
        public enum RenveFenWorksheetCellTypes
        {
            None = 0,
            MappingFile = 1,
            DatasheetFile = 2,
            RenveFenMapCells = MappingFile | DatasheetFile,
            RenveFenGroupingCells = 4,
            RenveFenReconCells = 8,
            RenveFenCommentCells = 16,
            Mapping = RenveFenMapCells,
            OBCB = RenveFenGroupingCells,
            /// <summary>The RenveFen cells that are not mapping cells (groupings, recon cells, comment cells).</summary>
            NonMappableCells = RenveFenGroupingCells | RenveFenReconCells | RenveFenCommentCells,
            All = RenveFenMapCells | RenveFenGroupingCells | RenveFenReconCells | RenveFenCommentCells
        }

        /// <summary>True when the set holds any RenveFen-owned cell type.</summary>
        public static bool DoesCellTypesContainRenveFenCells(RenveFenWorksheetCellTypes cellTypes)
        {
            return (cellTypes & RenveFenWorksheetCellTypes.All) != RenveFenWorksheetCellTypes.None;
        }
    }
}
