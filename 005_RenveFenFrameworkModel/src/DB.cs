using System.Data.Entity;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// The context behind <see cref="IDB"/>, used by <see cref="DBFactory"/> (EF6 tools) and the
    /// licensing code. It is the RenveFenDbContext model plus the vw_Overview view and the upgrade
    /// script log; IDB's older ITL* set names map to the CTL* sets (tables tbl_ITL*).
    /// </summary>
    public class DB : RenveFenDbContext, IDB
    {
        /// <summary>Uses the "Default" connection string of the configuration file.</summary>
        public DB() : this("Name=Default")
        {
        }

        public DB(string connectionString) : base(connectionString)
        {
        }

        public DbSet<OverviewView> OverviewView { get; set; } // vw_Overview

        public DbSet<SchemaVersions> SchemaVersions { get; set; }

        DbSet<CTLHeader> IDB.ITLHeader { get => CTLHeader; set => CTLHeader = value; }

        DbSet<CTLItem> IDB.ITLItem { get => CTLItem; set => CTLItem = value; }

        DbSet<CTLOBHeader> IDB.ITLOBHeader { get => CTLOBHeader; set => CTLOBHeader = value; }

        DbSet<CTLOBItem> IDB.ITLOBItem { get => CTLOBItem; set => CTLOBItem = value; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Configurations.Add(new OverviewViewConfiguration());
            modelBuilder.Configurations.Add(new Configurations.SchemaVersionsConfiguration());
        }
    }
}
