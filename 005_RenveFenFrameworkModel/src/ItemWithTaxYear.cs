namespace RenveFen.Framework.Model
{
    /// <summary>
    /// An opening-balance item paired with a tax year row (see the CTLOBItem/RTLOBItem pair
    /// filters in EnumerableFilter); the filters read the item through <see cref="Item"/>.
    /// </summary>
    public class ItemWithTaxYear<TItem, TYear>
    {
        public TItem Item { get; set; }
    }
}
