namespace RenveFen.Framework.Cache
{
    /// <summary>
    /// Contains a method that can be called on an object to obtain its approximate size in bytes.
    /// </summary>
    public interface ICacheable
    {
        /// <summary>
        /// Gets the approximate size of the object in bytes.
        /// </summary>
        /// <returns></returns>
        long GetCacheByteSize();
    }
}
