using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations;

/// <summary>
/// EF Mapping for the aspnet_SchemaVersions table.
/// </summary>
public class aspnet_SchemaVersionConfiguration : EntityTypeConfiguration<aspnet_SchemaVersion>
{
    #region Constructors

    /// <summary>
    /// Configures the default schema
    /// </summary>
    public aspnet_SchemaVersionConfiguration()
        : this("dbo")
    {
    }

    /// <summary>
    /// Assigns the table name, primary key and properties.
    /// Configures All foreign keys, navigation properties, and cascade delete rules.
    /// </summary>
    /// <param name="schema">in the database</param>
    public aspnet_SchemaVersionConfiguration(string schema)
    {
        //Table (for custom initialization use sql file: 001_create_aspnet_tables.sql)
        ToTable("aspnet_SchemaVersions", schema);

        //Primary Key
        HasKey(x => new { x.Feature, x.CompatibleSchemaVersion });

        //Columns
        Property(x => x.Feature)
            .HasColumnName("Feature")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(128)
            .HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);

        // The key is Feature plus version, so one feature may list several compatible versions,
        // and IsCurrentVersion marks which one is current.
        Property(x => x.CompatibleSchemaVersion)
            .HasColumnName("CompatibleSchemaVersion")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(128)
            .HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);

        // Nothing in this mapping limits how many rows per feature have this flag set.
        Property(x => x.IsCurrentVersion)
            .HasColumnName("IsCurrentVersion")
            .HasColumnType("bit")
            .IsRequired();
    }

    #endregion

}
