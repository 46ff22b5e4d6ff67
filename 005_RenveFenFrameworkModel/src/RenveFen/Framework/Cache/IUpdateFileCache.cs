namespace RenveFen.Framework.Cache
{
    using RenveFen.Framework.Model.Entities;

    /// <summary>
    /// The cache of update files (<see cref="Update"/> rows) by key, so a service can take it by
    /// interface.
    /// </summary>
    public interface IUpdateFileCache : IRenveFenCache<string, Update>
    {
    }
}
