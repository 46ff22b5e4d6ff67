using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid
{
    /// <summary>
    /// Represent a row in the RenveFen Grid
    /// </summary>
    public class Row : XmlObject, System.IComparable<Row>
    {
        /// <summary>
        /// The index number of this <see cref="Row"/>
        /// </summary>
        public int RowIndex;

        /// <summary>
        /// The default <see cref="RenveFenStyle"/> name for all <see cref="Cell"/> in this row.
        /// Can be overriden when initialising a <see cref="Cell"/>
        /// </summary>
        public string DefaultRowStyle;

        /// <summary>
        /// Indicates if this Row if read-only. All cells inside can override this setting when initiated.
        /// </summary>
        public bool? ReadOnly;

        /// <summary>
        /// Indicates if this Row is frozen (meaning will not scroll vertically). All cells inside can override this setting when initiated.
        /// </summary>
        public bool? Frozen;

        /// <summary>
        /// Indicates if this Row must autoresize height. All cells inside can override this setting when initiated.
        /// </summary>
        /// <remarks>
        /// If Frozen is true and AutoResize is false, then the row is frozen at TOP (well, normally).
        /// If Frozen is true and AutoResize is True then the row is frozen at BOTTOM and resize according to cell content
        /// </remarks>
        public bool? AutoResize;

        /// <summary>
        /// The Primary Key of the group
        /// </summary>
        public int? CalculationGroup; // Set by Report (eg Expenses and Recoveries got different calculation Groups and shift groups

        /// <summary>
        /// The code of the group (if the row calcs based on a group)
        /// </summary>
        public string CalculationGroupCode; // Set by Report

        /// <summary>
        /// The PrimaryKey of the item (if the row calcs based on a group and item(eg Expenses/ClientContribution)
        /// </summary>
        public long? CalculationItem; // ItemPrimaryKey

        /// <summary>
        /// The sequence of the item (if the row calcs based on a group and item(eg Expenses/ClientContribution)
        /// </summary>
        public int? CalculationItemSequence;

        /// <summary>
        /// A tag for the row. Can be used for anything you want. You can search rows (and pages) by the tag.
        /// </summary>
        public string Tag;

        /// <summary>
        /// Used by the calc engine
        /// </summary>
        public string Data;

        /// <summary>
        /// Local Data stored. Ideally loaded from Data above. Used in the Grid to move data between calcs
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> LocalData;

        /// <summary>
        /// The cell collection contained in this row.
        /// </summary>
        public CellList Cells;

        /// <summary>
        /// The Section this row belongs to.
        /// Used to group headers
        /// </summary>
        public string Section;

        /// <summary>
        /// Not set by Create, so new rows start visible.
        /// </summary>
        public bool Hidden;

        public bool? ShowAsGroup;

        public bool? GrandTotal;

        public bool? Total;

        public bool? AllowSelect;

        public bool? AllowFocus;

        public bool? HeadRow;

        /// <summary>
        /// The short tag "r" is the element name passed to the XmlObject base.
        /// </summary>
        public Row() : base("r")
        {
        }

        public int CompareTo(Row other) 
        {
            // Subtraction gives a negative, zero or positive result so rows sort by ascending
            // RowIndex, e.g. 3 - 7 = -4 puts row 3 first. Indexes far apart in sign (near
            // int.MinValue and int.MaxValue) overflow and sort wrongly. Other must not be null.
            return RowIndex - other.RowIndex;
        }

        public Cell GetCell(int cellIndex) 
        {
            // Returns the first cell whose ColumnIndex matches, or null when none does. Throws if
            // Cells was never set, which Create allows by passing no list.
            return Cells.FirstOrDefault(t => t.ColumnIndex == cellIndex);
        }

        /// <summary>
        /// Only the first cell with a matching ColumnIndex is used when duplicates exist.
        /// </summary>
        public Dictionary<string, object> GetCellLocalData(int cellIndex)
        {
            foreach (var cell in Cells)
            {
                if (cell.ColumnIndex != cellIndex) continue;
                // Returns the cell's own dictionary, so changes made by the caller land on the
                // cell. It may be null if the cell has none.
                return cell.LocalData;
            }

            // A missing column yields a fresh empty dictionary, not null; writes to it are not
            // kept anywhere.
            return new Dictionary<string, object>();
        }


        /// <summary>
        /// Every setting except the index is optional and left null so cells and styles can fall
        /// back to their own defaults. Cells stays null unless a list is given.
        /// </summary>
        public static Row Create(
            int index, 
            string defaultStyle = null,
            bool? readOnly = null,
            bool? frozen = null,
            bool? autoResize = null,
            int? calculationGroupID = null,
            string calculationGroupCode = null,
            long? calculationItemID = null,
            int? calculationItemSequence = null,
            string tag = null,
            CellList cells = null,
            string section = null,
            params IXmlGenerator[] children)
        {
            var result = new Row
            {
                RowIndex = index,
                DefaultRowStyle = defaultStyle,
                ReadOnly = readOnly,
                Frozen = frozen,
                AutoResize = autoResize,
                CalculationGroup = calculationGroupID,
                CalculationGroupCode = calculationGroupCode,
                CalculationItem = calculationItemID,
                CalculationItemSequence = calculationItemSequence,
                Tag = tag,
                Section = section,
                Cells = cells
            };

            // The params array is null only when a caller passes null explicitly; an empty call
            // gives an empty array and adds nothing.
            if (children != null) result.Children.AddRange(children);
            return result;
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="Row"/>s in the RenveFen Grid. UI will create a new instance every time data is changed.
    /// </summary>
    public class RowList : XmlList<Row>
    {
        public RowList() : base("rl")
        {
        }

        public RowList(IList<Row> rows) : base("rl", rows)
        {
        }
    }
}
