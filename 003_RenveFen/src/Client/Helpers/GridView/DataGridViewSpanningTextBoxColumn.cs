/*
 * A text-box grid column whose cells are created from a spanning cell template that carries a base
 * width; the column keeps its own copy of that width and copies each accepted BaseWidth value onto
 * the template when the template implements ISpanningCell.
 */
using System;

namespace RenveFen.Client.Helpers.GridView
{
    public class DataGridViewSpanningTextBoxColumn : System.Windows.Forms.DataGridViewTextBoxColumn
    {
        private int _baseWidth;


        public int BaseWidth
        {
            get
            {
                return _baseWidth;
            }
            set
            {
                // A negative value throws ArgumentException and leaves the stored width unchanged.
                if (value >= 0)
                {
                    _baseWidth = value;

                    // Only the template is updated, and a template that does not implement
                    // ISpanningCell keeps its old width.
                    if (this.CellTemplate is ISpanningCell spanningCell)
                        spanningCell.BaseWidth = _baseWidth;
                }
                else
                    throw new ArgumentException("Base width must be greater than or equal to zero.");
            }
        }


        public DataGridViewSpanningTextBoxColumn() : base()
        {
            // The field keeps its default of zero here until BaseWidth is set.
            this.CellTemplate = new DataGridViewSpanningTextBoxCell();
        }


        public DataGridViewSpanningTextBoxColumn(int baseWidth) : base()
        {
            // The field and the new template cell get the width directly, not through the
            // BaseWidth setter.
            this._baseWidth = baseWidth;

            DataGridViewSpanningTextBoxCell cell = new DataGridViewSpanningTextBoxCell
            {
                BaseWidth = baseWidth
            };
            this.CellTemplate = cell;
        }
    }
}
