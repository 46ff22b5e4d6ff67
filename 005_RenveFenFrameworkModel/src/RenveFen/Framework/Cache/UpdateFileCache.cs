/*
 * A cache mapping string keys to Update entities, built on the shared RenveFen cache base.
 */
namespace RenveFen.Framework.Cache
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Utilities.Configuration;

    public class UpdateFileCache : RenveFenCache<string, Update>, IUpdateFileCache
    {
        /// <summary>
        /// Settings come from the update-file section of the server's cache configuration.
        /// </summary>
        public UpdateFileCache(ServerConfigurationOptions serverConfigurationOptions)
            : base(serverConfigurationOptions.CacheConfiguration.UpdateFileCacheSettings)
        {
        }
    }
}
