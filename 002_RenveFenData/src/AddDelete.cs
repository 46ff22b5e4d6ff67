#region Imports

using static RenveFen.Utilities.XmlObject;

#endregion

namespace RenveFen.Data
{
    /// <summary>
    /// Row permissions for one table, written and read as an XML element named "addDel".
    /// </summary>
    public class AddDelete :
        RenveFen.Utilities.XmlObject
    {
        #region Constructors

        /// <summary>
        /// The element name passed to the base class must match what stored data uses, or existing
        /// permissions stop loading.
        /// </summary>
        public AddDelete()
            : base("addDel") { }

        #endregion

	    /// <summary>
	    /// Gets or sets a flag defining if the user is allowed to Add Rows
	    /// </summary>
	    public bool Add;

	    /// <summary>
	    /// Gets or sets a flag defining if the user is allowed to Delete Rows
	    /// </summary>
	    public bool Delete;

	    /// <summary>
	    /// Gets or sets a flag defining if the user is allowed to Edit Rows
	    /// </summary>
	    public bool? Edit;

	    /// <summary>
	    /// Gets or sets a flag defining if the Linked Flag can be switched off
	    /// </summary>
	    public bool Linked;
    }
}
