/*
 * Cache settings groups read from appsettings.json: default, update-file and workbook caches.
 */
using Microsoft.Extensions.Options;
using RenveFen.Framework.Cache;

namespace RenveFen.Framework.Configurator
{
    public class RenveFenSettings
    {
        public CacheSettings DefaultCacheSettings { get; set; }
        public CacheSettings UpdateFileCacheSettings { get; set; }
        public CacheSettings WorkbookCacheSettings { get; set; }
    }
}
