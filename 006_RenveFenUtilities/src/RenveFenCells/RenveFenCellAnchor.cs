/*
 * Keeps the list of marker cells attached to one spreadsheet anchor cell and answers questions
 * about them. Each marker is a RenveFenCell with a type, a name and a property dictionary. The
 * public AddOrUpdate helpers build a fresh dictionary and pass it to one private upsert keyed on
 * type and name. The Has, Is and count queries then filter that list by type and read properties
 * back. The list is created empty in the constructor, so the queries can run before anything is
 * added.
 */
#region Using directives
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;

using RenveFen.Utilities.Comments;

#endregion

namespace RenveFen.Utilities.RenveFenCells
{
    public class RenveFenCellAnchor
    {
        #region Public Properties

        private Cell _anchorCell; public Cell AnchorCell
        {
            // These get/set's expose the class for JSON serialization/deserialization
            get { return _anchorCell; }
            set { _anchorCell = value; }
        }

        /// <summary>
        /// Reads the numeric form of the anchor cell's current value straight from the spreadsheet
        /// cell, so it follows later edits to the sheet without any copy held here.
        /// </summary>
        public double NumericValue
        {
            get { return AnchorCell.Value.NumericValue; }
        }

        public string CellAddress
        {
            get { return "A1"; }
        }

        public string SheetName
        {
            get { return "A1"; }
        }

        /// <summary>
        /// Holds all marker cells for this anchor, of mixed types. The helpers keep at most one
        /// entry per type-and-name pair.
        /// </summary>
        private List<RenveFenCell> _renveFenCells; public List<RenveFenCell> RenveFenCells
        {
            get { return _renveFenCells; }
            set { _renveFenCells = value; }
        }

        private Color _backgroundColor; public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Starts with a gray background and an empty marker list, so every query below works on a
        /// new anchor and returns false or zero.
        /// </summary>
        public RenveFenCellAnchor(Cell Anchor)
        {
            // Initialize variables
            _backgroundColor = Color.Gray;

            // Set data
            AnchorCell = Anchor;
            RenveFenCells = new List<RenveFenCell>();
        }
        #endregion
        #region Class Methods
        /// <summary>
        /// Shared by most of the Has methods. It is true as soon as one marker of the given type
        /// exists, whatever its properties.
        /// </summary>
        public bool HasCellType(RenveFenCellTypes searchCellType)
        {
            // Search the renvefen cells in this anchor to see if there is a cell of the given type
            return RenveFenCells.Any(x => x.cellType == searchCellType);
        }

        public bool HasMappable()
        {
            return HasCellType(RenveFenCellTypes.MappingCell);
        }

        /// <summary>
        /// Unlike HasMappable, a mapping marker counts here only when its isLookup property reads
        /// true.
        /// </summary>
        public bool HasMappableLookup()
        {
            // Search mapping cells to see if one has the isLookup cell property
            var MappingCells = RenveFenCells.Where(x => x.cellType == RenveFenCellTypes.MappingCell).ToList();
            // With no mapping markers the loop would also fall through to false; this exits early.
            if (MappingCells.Count == 0) { return false; }
            foreach (RenveFenCell mappingCell in MappingCells)
            {
                if (mappingCell.Property<bool>(RenveFenCellPropertyTypes.isLookup)) { return true; }
            }
            return false;
        }

        public bool HasOpeningBalance()
        {
            return HasCellType(RenveFenCellTypes.OpeningBalanceCell);
        }

        public bool HasClosingBalance()
        {
            return HasCellType(RenveFenCellTypes.ClosingBalanceCell);
        }

        public bool HasReconSourceCell()
        {
            return HasCellType(RenveFenCellTypes.ReconSheetSourceCell);
        }

        /// <summary>
        /// Only the presence of the isLegacyReconSheet key is tested, not its value.
        /// AddOrUpdateReconSourceCell sets exactly one of the legacy or data keys, so these two
        /// checks split recon source markers between them.
        /// </summary>
        public bool IsReconLegacySheetLink()
        {
            return RenveFenCells.Any(x => x.cellType == RenveFenCellTypes.ReconSheetSourceCell && x.Properties.ContainsKey(RenveFenCellPropertyTypes.isLegacyReconSheet));
        }

        public bool IsReconDatasheetSheetLink()
        {
            return RenveFenCells.Any(x => x.cellType == RenveFenCellTypes.ReconSheetSourceCell && x.Properties.ContainsKey(RenveFenCellPropertyTypes.isDataReconSheet));
        }

        /// <summary>
        /// Scans markers of every type in list order and returns the sheet name from the first one
        /// that carries the LinksToReconSheetName key. If none carries it, a blank name comes back.
        /// </summary>
        public string GetLinkedReconSheetName()
        {
            foreach (var renveFenCell in RenveFenCells)
            {
                if (renveFenCell.Properties.ContainsKey(RenveFenCellPropertyTypes.LinksToReconSheetName))
                {
                    return renveFenCell.Property<string>(RenveFenCellPropertyTypes.LinksToReconSheetName);
                }
            }
            return "";
        }

        /// <summary>
        /// Is used to make sure that both the legacy reconciliation and the Data bridge versions
        /// both have the same balance state. This will update their properties based
        /// on what the incoming value is
        /// </summary>
        /// <param name="value">The reconciliation balance state</param>
        public void SetReconBalanced(bool value)
        {
            foreach (var renveFenCell in RenveFenCells.Where(x => x.cellType == RenveFenCellTypes.ReconSheetSourceCell).ToList())
            {
                renveFenCell.AddOrUpdateProperty(RenveFenCellPropertyTypes.isReconSheetBalanced, value);
            }
        }

        /// <summary>
        /// True if any recon source marker reads as balanced. With one legacy marker balanced and
        /// one data marker not, this returns true. SetReconBalanced exists to keep both in step.
        /// </summary>
        public bool IsReconBalanced()
        {
            foreach (var renveFenCell in RenveFenCells.Where(x => x.cellType == RenveFenCellTypes.ReconSheetSourceCell).ToList())
            {
                if (renveFenCell.Property<bool>(RenveFenCellPropertyTypes.isReconSheetBalanced)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Counts the number of mapping endpoints
        /// </summary>
        public int MapCellEndpointCount()
        {
            // Sums GetMappedEndpointCount over every mapping marker. Two markers reporting 3 and 2
            // endpoints give 5.
            var MappingCells = RenveFenCells.Where(x => x.cellType == RenveFenCellTypes.MappingCell).ToList();

            if (MappingCells.Count == 0) { return 0; }

            int numEndpoints = 0;
            foreach (var mappingCell in MappingCells)
            {
                numEndpoints += mappingCell.GetMappedEndpointCount();
            }

            return numEndpoints;
        }

        public bool HasComments()
        {
            return HasCellType(RenveFenCellTypes.CommentCell);
        }

        /// <summary>
        /// Returns false when no comment is validatable, so an anchor with no checklist comments
        /// never counts as fully validated. Otherwise it is true only if every validatable comment
        /// is also validated.
        /// </summary>
        public bool AreAllCommentsValidated()
        {
            if (!RenveFenCells.Any(x => x.cellType == RenveFenCellTypes.CommentCell && x.IsCommentValidatable())) { return false; }

            // Loop over all comments and see if any need a validation
            foreach (var renveFenCell in RenveFenCells.Where(x => x.cellType == RenveFenCellTypes.CommentCell))
            {
                if (renveFenCell.IsCommentValidatable() && renveFenCell.IsCommentValidated() == false) { return false; }
            }
            return true;
        }

        /// <summary>
        /// The outer test needs at least one comment marker. After that, any marker that reports
        /// itself validatable makes this true.
        /// </summary>
        public bool HasValidatableComments()
        {
            // Search the renvefen cells in this anchor to see if there is a comment cell
            if (RenveFenCells.Any(x => x.cellType == RenveFenCellTypes.CommentCell))
            {
                foreach (RenveFenCell renveFenCell in RenveFenCells)
                {
                    if (renveFenCell.IsCommentValidatable()) { return true; }
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first mapping marker in list order is checked. Its StatusFlag must equal the
        /// shared delete flag from WorkbookUtils.
        /// </summary>
        public bool IsMappedCellMarkedForDelete()
        {
            // Search the renvefen cells in this anchor to see if there is a mapping cell
            if (RenveFenCells.Any(x => x.cellType == RenveFenCellTypes.MappingCell))
            {
                var MappingCell = RenveFenCells.FirstOrDefault(x => x.cellType == RenveFenCellTypes.MappingCell);
                if (MappingCell != null && MappingCell.Property<string>(RenveFenCellPropertyTypes.StatusFlag) == WorkbookUtils.RENVEFEN_CELL_FLAG_FOR_DELETE) { return true; }
                else { return false; }
            }
            return false;
        }

        public bool IsGroupingCellMarkedForDelete()
        {
            // Search the renvefen cells in this anchor to see if there is a balance cell
            if (RenveFenCells.Any(x => x.cellType == RenveFenCellTypes.OpeningBalanceCell || x.cellType == RenveFenCellTypes.ClosingBalanceCell))
            {
                // The opening balance marker wins when present: its flag alone decides. The
                // closing balance marker is consulted only when no opening marker exists. With an
                // opening marker not flagged and a closing marker flagged, the result is false.
                var OpeningBalanceCell = RenveFenCells.FirstOrDefault(x => x.cellType == RenveFenCellTypes.OpeningBalanceCell);
                if (OpeningBalanceCell != null)
                {
                    if (OpeningBalanceCell.Property<string>(RenveFenCellPropertyTypes.StatusFlag) == WorkbookUtils.RENVEFEN_CELL_FLAG_FOR_DELETE) { return true; }
                }
                else
                {
                    var ClosingBalanceCell = RenveFenCells.FirstOrDefault(x => x.cellType == RenveFenCellTypes.ClosingBalanceCell);
                    if (ClosingBalanceCell != null && ClosingBalanceCell.Property<string>(RenveFenCellPropertyTypes.StatusFlag) == WorkbookUtils.RENVEFEN_CELL_FLAG_FOR_DELETE) { return true; }
                }
            }
            return false;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Upsert keyed on both type and name. A new marker gets its type set once. An existing one
        /// keeps its place in the list.
        /// </summary>
        private void AddOrUpdateRenveFenCell(RenveFenCellTypes cellType, string name, string toolTipText, Dictionary<RenveFenCellPropertyTypes, object> Properties)
        {
            RenveFenCell cell = RenveFenCells.FirstOrDefault(x => x.cellType == cellType && x.Name == name);

            if (cell == null)
            {
                // Didn't find it so lets create a new renvefen cell and add it to the list
                cell = new RenveFenCell();
                cell.cellType = cellType;

                RenveFenCells.Add(cell);
            }

            // Now go ahead and update those values
            cell.Name = name;
            cell.ToolTipText = toolTipText;
            // The whole dictionary is replaced, not merged, so keys from an earlier call that the
            // new call does not supply are dropped.
            cell.Properties = Properties;
        }
        #endregion
        #region Outside Helper Methods
        public void AddOrUpdateMappingCell(int sheetRow, string name, int EndpointCount, bool isLookup, string toolTip, string statusFlag)
        {
            Dictionary<RenveFenCellPropertyTypes, object> Properties;
            Properties = new Dictionary<RenveFenCellPropertyTypes, object>();
            Properties[RenveFenCellPropertyTypes.MapCount] = EndpointCount;
            Properties[RenveFenCellPropertyTypes.HiddenSheetRow] = sheetRow;
            Properties[RenveFenCellPropertyTypes.isLookup] = isLookup;
            // Clamps negative endpoint counts to zero and stores the count itself, not a bool.
            // EndpointCount -1 stores 0, and 4 stores 4.
            Properties[RenveFenCellPropertyTypes.isMapped] = EndpointCount > 0 ? EndpointCount : 0;
            Properties[RenveFenCellPropertyTypes.StatusFlag] = statusFlag;

            AddOrUpdateRenveFenCell(RenveFenCellTypes.MappingCell, name, toolTip, Properties);
        }

        public void AddOrUpdateOpeningBalanceCell(int sheetRow, string name, string toolTip, string statusFlag)
        {
            Dictionary<RenveFenCellPropertyTypes, object> Properties;
            Properties = new Dictionary<RenveFenCellPropertyTypes, object>();
            Properties[RenveFenCellPropertyTypes.HiddenSheetRow] = sheetRow;
            Properties[RenveFenCellPropertyTypes.StatusFlag] = statusFlag;

            AddOrUpdateRenveFenCell(RenveFenCellTypes.OpeningBalanceCell, name, toolTip, Properties);
        }

        public void AddOrUpdateClosingBalanceCell(int sheetRow, string name, string toolTip, string statusFlag)
        {
            Dictionary<RenveFenCellPropertyTypes, object> Properties;
            Properties = new Dictionary<RenveFenCellPropertyTypes, object>();
            Properties[RenveFenCellPropertyTypes.HiddenSheetRow] = sheetRow;
            Properties[RenveFenCellPropertyTypes.StatusFlag] = statusFlag;

            AddOrUpdateRenveFenCell(RenveFenCellTypes.ClosingBalanceCell, name, toolTip, Properties);
        }

        /// <summary>
        /// All comment markers share the name "Comment", so repeated calls update a single comment
        /// marker per anchor rather than adding more.
        /// </summary>
        public void AddOrUpdateCommentCell(int sheetRow, CommentItemDto comment)
        {
            Dictionary<RenveFenCellPropertyTypes, object> Properties;
            Properties = new Dictionary<RenveFenCellPropertyTypes, object>();
            Properties[RenveFenCellPropertyTypes.HiddenSheetRow] = sheetRow;
            Properties[RenveFenCellPropertyTypes.isCommentValidatable] = comment.HasValidationChecklist();
            Properties[RenveFenCellPropertyTypes.isCommentValidated] = comment.CheckListValidated;

            // Tooltip text and the validatable and validated states come from the comment DTO at
            // the moment of the call. Later changes to the DTO need another call.
            AddOrUpdateRenveFenCell(RenveFenCellTypes.CommentCell, "Comment", comment.GetToolTipText(), Properties);
        }

        /// <summary>
        /// Exactly one of isLegacyReconSheet or isDataReconSheet is set, depending on isLegacy.
        /// Because the upsert replaces the dictionary, calling again with isLegacy flipped for the
        /// same name drops the old key, and the marker moves from one link kind to the other.
        /// </summary>
        public void AddOrUpdateReconSourceCell(int sheetRow, string name, bool isBalanced, bool isLegacy, string toolTip, string LinksToReconSheetName)
        {
            Dictionary<RenveFenCellPropertyTypes, object> Properties;
            Properties = new Dictionary<RenveFenCellPropertyTypes, object>();
            // Set the balanced type property
            Properties[RenveFenCellPropertyTypes.isReconSheetBalanced] = isBalanced;

            // Set the property to the correct recon sheet type
            if (isLegacy) { Properties[RenveFenCellPropertyTypes.isLegacyReconSheet] = true; }
            else { Properties[RenveFenCellPropertyTypes.isDataReconSheet] = true; }

            Properties[RenveFenCellPropertyTypes.HiddenSheetRow] = sheetRow;
            Properties[RenveFenCellPropertyTypes.LinksToReconSheetName] = LinksToReconSheetName;

            AddOrUpdateRenveFenCell(RenveFenCellTypes.ReconSheetSourceCell, name, toolTip, Properties);
        }
        #endregion
        #region Post Parse methods
        /// <summary>
        /// Takes all the comments in the renvefen cell list and clears their validated properties before doing file save.
        /// </summary>
        public void ClearCommentValidatedFlags()
        {
            // The indexer assignment adds the isCommentValidated key if a comment marker lacks it,
            // so every comment marker ends with the value false.
            foreach (RenveFenCell renveFenCell in this.RenveFenCells)
            {
                if (renveFenCell.cellType == RenveFenCellTypes.CommentCell)
                {
                    renveFenCell.Properties[RenveFenCellPropertyTypes.isCommentValidated] = false;
                }
            }
        }

        /// <summary>
        /// Removes cell types.  This is used when we changed schedule type information
        /// from the schedule level to the account level.
        /// </summary>
        public void RemoveCellTypes(RenveFenCellTypes cellType)
        {
            // Walks the list backwards so that removing an entry does not shift the positions of
            // entries not yet visited.
            for (int i = RenveFenCells.Count - 1; i >= 0; i--)
            {
                if (RenveFenCells[i].cellType == cellType)
                {
                    RenveFenCells.Remove(RenveFenCells[i]);
                }
            }
        }

        #endregion
    }
}
