using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Utilities.Comments.CellAddressingUtils;

namespace RenveFen.Utilities.Comments
{
    public class CellAddressingUtils
    {
        public class ColumnGroupDef
        {
            public string GroupName;
            public string GroupKey;
            public int RowIndex;
            public int ColIndex;
            public int ColSpan;
            public string Section; //Section A, B, C etc
        }
        public class CellAddressBox
        {
            /// <summary>
            /// The grid this address belongs to. It is not part of the equality check.
            /// </summary>
            public DataGridView ForDatagrid = null;

            public string GroupID;
            public string GroupName;
            public string GroupCode;
            public string ColumnGroupKey = ""; //originally mapped to the datatable's column deftype.rowname
            public string ColumnGroup; //details of the column group - a 36 (max) alphanumeric character // mapped to the column heading.
            public string ColumnName;
            public string ItemName; //the item name
            public string ItemKey; //the item key
            public string RowKey; //mapped to the data table columns.
            public string CellTypeName; //the cell type name - to be used for mapping the header column 
            public string Section = null; //the default column group.
            public string ColumnKey = "";
            /// <summary>
            /// Two addresses match when column group key, column key, item name, group code and row
            /// key are all equal. Comparison is ordinal string equality, so case or spacing
            /// differences count as different places.
            /// </summary>
            public bool IsAddressEqual(CellAddressBox cellAddress)
            {
                // A null argument never matches.
                if (cellAddress == null) return false;
                // Section is compared only when the argument has one. A null Section on the other
                // address acts as a wildcard, so a.IsAddressEqual(b) can differ from
                // b.IsAddressEqual(a).
                if (cellAddress.Section == null)
                {
                    if (cellAddress.ColumnGroupKey == this.ColumnGroupKey && cellAddress.ColumnKey == this.ColumnKey && cellAddress.ItemName == this.ItemName && cellAddress.GroupCode == this.GroupCode && cellAddress.RowKey == this.RowKey)
                    {
                        return true;
                    }
                }
                else
                {
                    if (cellAddress.ColumnGroupKey == this.ColumnGroupKey && cellAddress.ColumnKey == this.ColumnKey && cellAddress.ItemName == this.ItemName && cellAddress.GroupCode == GroupCode && cellAddress.Section == this.Section && cellAddress.RowKey == RowKey)
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// -1 means no grid position has been set yet.
            /// </summary>
            public int CurrentRowIndex = -1;
            public int CurrentColumnIndex = -1;
            public string IncomeCategoryID = "";
            public string CellMetaData = "";
            public bool IsIncomeCategory;
            public bool IsMiningIncome;
            public bool IsGoldMine;
            public bool IsReadOnly;
            /// <summary>
            /// Starts as an empty list, so callers can add comments without a null check.
            /// </summary>
            public List<CommentItemDto> AttachedComments = new List<CommentItemDto>();
        }
    }

}
