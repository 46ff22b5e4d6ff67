namespace RenveFen.Framework.Model
{
    /// <summary>
    /// An opening-balance item paired with a tax year row (see the CTLOBItem/RTLOBItem pair
    /// filters in EnumerableFilter); the filters read the item through <see cref="i"/>.
    /// </summary>
    public class dx<TItem, TYear>
    {
        public TItem i { get; set; }
    }
}
