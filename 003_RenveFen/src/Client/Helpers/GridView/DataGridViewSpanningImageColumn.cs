/*
 * Keeps a non-negative base width for an image column and copies it to the column's spanning cell
 * template, both when the column is built and when the width is set.
 */
using System.Windows.Forms;
namespace RenveFen.Client.Helpers.GridView {
    /// <summary>
    /// DataGridView image column that holds a base width and passes it on
    /// to its spanning cell template.
    /// </summary>
    public class DataGridViewSpanningImageColumn : DataGridViewImageColumn {
        private int _baseWidth;
        public int BaseWidth {
            get { return _baseWidth; }
            set {
                if (value >= 0) {
                    _baseWidth = value;
                    // The width reaches the template only when the template implements
                    // ISpanningCell, so a template swapped in later gets it only on the next set.
                    if (CellTemplate is ISpanningCell spanningCellTemplate) {
                        spanningCellTemplate.BaseWidth = _baseWidth;
                    }
                } else {
                    throw new System.ArgumentException("Base width must be greater than or equal to zero.");
                }
            }
        }
        public DataGridViewSpanningImageColumn() : this(0) {
        }
        public override object Clone() {
            var column = (DataGridViewSpanningImageColumn)base.Clone();
            // The base clone does not carry this field, so the copy would otherwise start at zero.
            column._baseWidth = _baseWidth;
            return column;
        }
        public DataGridViewSpanningImageColumn(int baseWidth) {
            _baseWidth = baseWidth;
            this.CellTemplate = new DataGridViewSpanningImageCell {
                BaseWidth = baseWidth
            };
        }
    }
}
