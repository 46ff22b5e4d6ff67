using RenveFen.Logic.Reporting.Base;

namespace RenveFen.Logic.Reporting
{
    /// <summary>
    /// Represents a laxed-typing list of data items.
    /// </summary>
    public class ItemList : KeyedObject<Item>
    {
        /// <summary>
        /// Initialises a new <see cref="ItemList"/>.
        /// </summary>
        public ItemList()
        {
        }

        /// <summary>
        /// Initialises a new <see cref="ItemList"/>.
        /// </summary>
        /// <param name="code">The code for the item list.</param>
        /// <param name="name">The name for the item list.</param>
        /// <param name="metaData">The item list meta-data.</param>
        public ItemList(string code, string name, params object[] metaData)
            : base(code, name, metaData)
        {
        }
    }
}
