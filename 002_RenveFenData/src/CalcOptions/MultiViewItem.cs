/*
 * Holds a view's integer id, its name and a journals flag on an XmlObject base, with the same pair
 * of constructors that forward an element name.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class MultiViewItem : XmlObject
    {
        #region ctor

        public int ViewId;

        public string Name;

        public bool UseForJournals;

        public MultiViewItem() : this("multiViewItem")
        {
        }

        protected MultiViewItem(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion

        public override string ToString()
        {
            // Returns null while Name is still unassigned, because a string field starts as null.
            return Name;
        }
    }
}
