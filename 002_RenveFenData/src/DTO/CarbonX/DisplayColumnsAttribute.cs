/*
 * Attribute holding an optional display label and an ordered, read-only list of column names
 * passed as params arguments. The list is fixed at construction, while the label stays settable.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class DisplayColumnsAttribute : Attribute
    {
        private readonly IReadOnlyList<string> columnNames;
        private string displayLabel;

        public DisplayColumnsAttribute(string displayLabel, params string[] columnName)
        {
            this.DisplayLabel = displayLabel;
            // ReadOnlyCollection wraps the given array rather than copying it, and throws
            // ArgumentNullException if the array is null.
            this.columnNames = new ReadOnlyCollection<string>(columnName);
        }

        /// <summary>
        /// This constructor leaves DisplayLabel null unless it is set as a named argument.
        /// </summary>
        public DisplayColumnsAttribute(params string[] columnName)
        {
            this.columnNames = new ReadOnlyCollection<string>(columnName);
        }

        public string DisplayLabel
        {
            get
            {
                return this.displayLabel;
            }

            set
            {
                this.displayLabel = value;
            }
        }

        public IReadOnlyList<string> ColumnNames
        {
            get
            {
                return this.columnNames;
            }
        }
    }
}
