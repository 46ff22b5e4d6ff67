using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations;

/// <summary>
/// EF Mapping for the AuditLog table.
/// </summary>
public class AuditLogConfiguration : EntityTypeConfiguration<AuditLog>
{
    #region Constructors

    /// <summary>
    /// Configures the default schema
    /// </summary>
    public AuditLogConfiguration()
        : this("dbo")
    {
    }

    /// <summary>
    /// Assigns the table name, primary key and properties.
    /// Configures All foreign keys, navigation properties, and cascade delete rules.
    /// </summary>
    /// <param name="schema">in the database</param>
    public AuditLogConfiguration(string schema)
    {
        //Table (for custom initialization use sql file table_<name>.sql)
        ToTable("AuditLog", schema);

        //Primary Key
        HasKey(x => x.AuditId);

        //Columns
        Property(x => x.AuditId)
            .HasColumnName("AuditId")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)
            .HasDefaultSqlValue("NEWID()");

        // EntityType allows 500 characters, enough for fully qualified type names.
        Property(x => x.EntityType)
            .HasColumnName("EntityType")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(500);

        // nvarchar(max) already gives the full type, so no max length is set here.
        Property(x => x.AuditData)
            .HasColumnName("AuditData")
            .HasColumnType("nvarchar(max)")
            .IsRequired();

        // datetime2 accepts the full DateTime range, unlike the datetime columns elsewhere.
        Property(x => x.AuditDate)
            .HasColumnName("AuditDate")
            .HasColumnType("datetime2")
            .IsRequired();

        // Up to 100 characters; longer user strings fail on save.
        Property(x => x.UserData)
            .HasColumnName("UserData")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(100);

        // The primary key of the audited row is stored as text so one column serves any key type;
        // composite keys must fit into 100 characters.
        Property(x => x.TablePK)
            .HasColumnName("TablePK")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(100);

        // The empty default only applies to inserts that omit the column, because EF always sends
        // the property and a null still fails the required rule.
        Property(x => x.TransactionId)
            .HasColumnName("TransactionId")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(500)
            .HasEmptyStringDefaultSqlValue();

        // The default text only appears on rows inserted without this column; EF inserts with a
        // null Description still fail.
        Property(x => x.Description)
            .HasColumnName("Description")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(500)
            .HasStringDefaultSqlValue("Details not recorded");
        
        // Non-unique, since one row can have many audit entries; it supports looking up an
        // entity's history by key.
        HasIndex(x => x.TablePK)
            .HasName("IX_AuditLog_TablePK");
    }

    #endregion

}
