/*
 * Maps SchemaVersions onto _SchemaVersions, in schema "dbo" unless another is passed, and
 * configures the identity key and two required columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Maps SchemaVersions to the upgrade script log dbo._SchemaVersions.
    /// </summary>
    public class SchemaVersionsConfiguration : EntityTypeConfiguration<RenveFen.Framework.Model.Entities.SchemaVersions>
    {
        public SchemaVersionsConfiguration() : this("dbo") { }

        public SchemaVersionsConfiguration(string schema)
        {
            ToTable("_SchemaVersions", schema);
            HasKey(x => x.Id);

            // The database assigns Id on insert, so EF leaves it out of the INSERT and reads the
            // new value back.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ScriptName).HasColumnName("ScriptName").HasColumnType("nvarchar").IsRequired().HasMaxLength(255);
            // SQL datetime cannot hold DateTime.MinValue, so Applied must be set before saving.
            Property(x => x.Applied).HasColumnName("Applied").HasColumnType("datetime").IsRequired();
        }
    }
}
