using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations;

/// <summary>
/// EF Mapping for the BusinessActivity table.
/// </summary>
public class BusinessActivityConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<BusinessActivity>
{
    #region Constructors

    /// <summary>
    /// Configures the default schema
    /// </summary>
    public BusinessActivityConfiguration()
        : this("dbo")
    {
    }

    /// <summary>
    /// Assigns the table name, primary key and properties.
    /// Configures All foreign keys, navigation properties, and cascade delete rules.
    /// </summary>
    /// <param name="schema">in the database</param>
    public BusinessActivityConfiguration(string schema)
    {
        //Table (for custom initialization use sql file table_<name>.sql)
        ToTable("tbl_BusinessActivity", schema);

        //Primary Key
        HasKey(x => x.BusinessActivityId);

        //Columns
        Property(x => x.BusinessActivityId)
            .HasColumnName("BusinessActivityID")
            .HasColumnType("int")
            .IsRequired()
            .HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

        // The unique index below rejects duplicate names; whether case matters depends on the
        // database collation.
        Property(x => x.ActivityName)
            .HasColumnName("ActivityName")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(100);

        //Indexes
        HasIndex(x => x.ActivityName)
            .IsUnique()
            .HasName("IX_tbl_BusinessActivity_Unique");
    }

    #endregion

}
