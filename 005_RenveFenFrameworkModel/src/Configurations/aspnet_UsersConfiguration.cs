using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations;

/// <summary>
/// EF Mapping for the aspnet_Users table.
/// </summary>
public class aspnet_UsersConfiguration : EntityTypeConfiguration<aspnet_Users>
{
    #region Constructors

    /// <summary>
    /// Configures the default schema
    /// </summary>
    public aspnet_UsersConfiguration()
        : this("dbo")
    {
    }

    /// <summary>
    /// Assigns the table name, primary key and properties.
    /// Configures All foreign keys, navigation properties, and cascade delete rules.
    /// </summary>
    /// <param name="schema">in the database</param>
    public aspnet_UsersConfiguration(string schema)
    {
        //Table (for custom initialization use sql file: 001_create_aspnet_tables.sql)
        ToTable("aspnet_Users", schema);

        //Primary Key
        HasKey(x => x.UserId, configuration => configuration.IsClustered(false));

        //Columns
        Property(x => x.ApplicationId)
            .HasColumnName("ApplicationId")
            .HasColumnType("uniqueidentifier")
            .IsRequired();

        // EF inserts the Guid set on the entity; the NEWID() default only applies to inserts made
        // outside EF that leave the column out.
        Property(x => x.UserId)
            .HasColumnName("UserId")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)
            .HasDefaultSqlValue("NEWID()");

        // Display-cased name; uniqueness is enforced through LoweredUserName, not this column.
        Property(x => x.UserName)
            .HasColumnName("UserName")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(256);

        // Must be written alongside UserName; with ApplicationId it forms the unique clustered
        // index, so names differing only by case count as duplicates.
        Property(x => x.LoweredUserName)
              .HasColumnName("LoweredUserName")
              .HasColumnType("nvarchar")
              .IsRequired()
              .HasMaxLength(256);

        // At most 16 characters; longer values fail on save.
        Property(x => x.MobileAlias)
            .HasColumnName("MobileAlias")
            .HasColumnType("nvarchar")
            .IsOptional()
            .HasMaxLength(16)
            .HasDefaultSqlValue("NULL");

        // The 0 default only affects inserts that omit the column; EF always sends the entity's
        // value.
        Property(x => x.IsAnonymous)
            .HasColumnName("IsAnonymous")
            .HasColumnType("bit")
            .IsRequired()
            .HasDefaultSqlValue("0");

        // Stored as datetime, which holds dates from 1753 onward only, so an unset
        // DateTime.MinValue fails on save.
        Property(x => x.LastActivityDate)
            .HasColumnName("LastActivityDate")
            .HasColumnType("datetime")
            .IsRequired();

        //Relationships

        // One to Many

        HasRequired(a => a.aspnet_Application)
            .WithMany(b => b.aspnet_Users)
            .HasForeignKey(c => c.ApplicationId)
            .WillCascadeOnDelete(false);        //Turn off cascade delete

        //Indexes

        HasIndex(x => new { x.ApplicationId, x.LoweredUserName })
             .HasName("aspnet_Users_Index")
             .IsUnique()
             .IsClustered();

        // Non-unique; supports queries that filter users of one application by activity date.
        HasIndex(x => new { x.ApplicationId, x.LastActivityDate })
            .HasName("aspnet_Users_Index2");
    }

    #endregion

}
