/*
 * Entity Framework code-based configuration that binds the "System.Data.SqlClient" provider name
 * to SQL Server provider services and turns off database initialization for RenveFenDbContext.
 */
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.SqlServer;

namespace RenveFen.Framework.Model
{
    public class DBConfig : System.Data.Entity.DbConfiguration
    {
        public DBConfig()
        {
            SetProviderServices("System.Data.SqlClient", System.Data.Entity.SqlServer.SqlProviderServices.Instance);
            // A null initializer stops EF from creating or checking the schema, so the database
            // must already exist when the context is used.
            SetDatabaseInitializer<RenveFenDbContext>(null);
        }
    }
}
