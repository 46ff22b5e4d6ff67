using System.Windows.Forms;
using System.Drawing.Drawing2D;
using RenveFen.Client.Helpers;
using SourceGrid;

namespace RenveFen.Client.Helpers.GridView
{
    /// <summary>
    /// Allows for DataGridView or Sheet's height or width to automatically adjust to content
    /// </summary>
    internal enum DataGridViewFreeDimension
    {
        Both,
        Height,
        Width
    }

    /// <summary>
    /// Column whose BaseWidth is the width before any spanning.
    /// </summary>
    public interface ISpanningColumn
    {
        int BaseWidth { get; set; }
    }

    /// <summary>
    /// Cell that may spread across SpanColumns columns.
    /// </summary>
    public interface ISpanningCell
    {
        /// <summary>
        /// Number of columns this cell covers.
        /// </summary>
        int SpanColumns { get; set; }
        /// <summary>
        /// Width the cell would have without spanning.
        /// </summary>
        int BaseWidth { get; set; }
    }
}
