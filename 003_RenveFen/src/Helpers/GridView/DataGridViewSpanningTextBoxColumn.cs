namespace RenveFen.Helpers.GridView
{
    #region

    using System;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// A specialized DataGridViewTextBoxColumn that supports spanning cells.
    /// </summary>
    public class DataGridViewSpanningTextBoxColumn : DataGridViewTextBoxColumn, ISpanningColumn
    {
        /// <summary>
        /// The base width of the cell.
        /// </summary>
        protected int _baseWidth;

        /// <summary>
        /// Gets or sets the base width of the cell.
        /// </summary>
        public int BaseWidth
        {
            get => _baseWidth;
            set
            {
                if (value >= 0)
                {
                    _baseWidth = value;
                    // The template may be replaced by one that is not a spanning cell; then only
                    // the column keeps the width.
                    if (CellTemplate is ISpanningCell)
                    {
                        ((ISpanningCell)CellTemplate).BaseWidth = _baseWidth;
                    }
                }
                else
                {
                    // The field keeps its old value when a negative width is rejected.
                    throw new ArgumentException("Base width must be greater than or equal to zero.");
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewSpanningTextBoxColumn"/> class.
        /// </summary>
        public DataGridViewSpanningTextBoxColumn()
        {
            // The parameterless constructor leaves the base width at zero, matching the new cell's
            // template.
            CellTemplate = new DataGridViewSpanningTextBoxCell();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewSpanningTextBoxColumn"/> class.
        /// </summary>
        /// <param name="baseWidth">The base width of the cell.</param>
        public DataGridViewSpanningTextBoxColumn(int baseWidth)
        {
            // The field is set directly here, so the setter's negative-width check does not run; a
            // negative value reaches the cell template unchecked.
            _baseWidth = baseWidth;

            var cell = new DataGridViewSpanningTextBoxCell
            {
                BaseWidth = baseWidth
            };
            CellTemplate = cell;

        }
    }
}
