using RenveFen.Logic.Reporting;

namespace RenveFen.Logic.Reporting.Base
{
    /// <summary>
    /// Represent a <see cref="Reporting.Base.CodedReportObject"/> that contains column group information.
    /// </summary>
    public abstract class CodedReportObjectWithColumnGroups : CodedReportObject
    {
        #region Lifetime

        /// <summary>
        /// Creates a new instance of the <see cref="CodedReportObjectWithColumnGroups"/> class.
        /// </summary>
        /// <param name="code">The code of the new object.</param>
        /// <param name="name">The name of the new object.</param>
        /// <param name="columnGroups">The column groups of this object.</param>
        /// <param name="metaData">The meta data of the new object.</param>
        protected CodedReportObjectWithColumnGroups(string code, string name, ColumnGroupList columnGroups, params object[] metaData)
            : base(code, name, metaData)
        {
            // Unlike ChangeColumnGroupList, the constructor does not call SetParent, so a list
            // passed in here is not linked back to this object.
            ColumnGroups = columnGroups;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the column groups of this object.
        /// </summary>
        public ColumnGroupList ColumnGroups { get; private set; }

        #endregion
        #region Service methods

        /// <summary>
        /// Changes the reference to the <see cref="ColumnGroupList"/> of this object.
        /// </summary>
        /// <param name="columnGroups">The new column group list for this object.</param>
        public virtual void ChangeColumnGroupList(ColumnGroupList columnGroups)
        {
            // Overriding classes that hand the list on to children must do so themselves; only
            // this object's reference changes here.
            ColumnGroups = columnGroups;
            // The new list is told this object is its parent after the reference is swapped, so
            // the list can reach its owner; a null argument throws here after ColumnGroups is
            // already set to null.
            columnGroups.SetParent(this);
        }

        #endregion
    }
}
