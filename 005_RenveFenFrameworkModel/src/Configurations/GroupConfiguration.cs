/*
 * Maps Group onto tbl_Group, giving each group a required unique name, several flags with SQL
 * defaults, a required reporting currency and an optional designated company. The parameterless
 * constructor supplies "dbo" to the schema constructor. Because the GroupName index is unique,
 * inserting a second group with an existing name fails in the database.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure.Annotations;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    
    // Group
    public class GroupConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Group>
    {
        /// <summary>
        /// Passes "dbo" to the schema constructor, so this maps to dbo.tbl_Group.
        /// </summary>
        public GroupConfiguration() : 
                this("dbo")
        {
        }
        
        public GroupConfiguration(string schema)
        {
            ToTable("tbl_Group", schema);
            HasKey(x => x.GroupID);
            Property(x => x.GroupID).HasColumnName(@"GroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // GroupName is required and capped at 300 characters; the unique index at the end of
            // the constructor is also built on it.
            Property(x => x.GroupName).HasColumnName(@"GroupName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            // The bit flags here and below are required and default to "0".
            Property(x => x.ShowForeignTax).HasColumnName(@"ShowForeignTax").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            // The SQL default "1" only works if a currency with that ID exists, because the
            // required relation below checks this key.
            Property(x => x.ReportingCurrencyID).HasColumnName(@"ReportingCurrencyID").HasColumnType("int").IsRequired().HasDefaultSqlValue(@"1");
            Property(x => x.StartingRate).HasColumnName(@"StartingRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(@"28");
            Property(x => x.ExcludeFromAllCompaniesList).HasColumnName(@"ExcludeFromAllCompaniesList").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            // Because SortMode is a tinyint, only 0 to 255 fit; its default is "1".
            Property(x => x.SortMode).HasColumnName(@"SortMode").HasColumnType("tinyint").IsRequired().HasDefaultSqlValue(@"1");
            Property(x => x.IsTaxPayer).HasColumnName(@"IsTaxPayer").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            Property(x => x.IsCBCGroup).HasColumnName(@"IsCBCGroup").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            // When this is null the group has no designated company; a value set here must name an
            // existing company through the optional relation below.
            Property(x => x.DesignatedEntityCompanyID).HasColumnName(@"DesignatedEntityCompanyID").HasColumnType("int").IsOptional();
            
            // Foreign keys
            HasOptional(a => a.Company).WithMany(b => b.Group).HasForeignKey(c => c.DesignatedEntityCompanyID).WillCascadeOnDelete(false); // FK_tbl_Group_tbl_Company
            // Neither relation cascades, so a company or currency that a group still references
            // cannot be deleted.
            HasRequired(a => a.Currency).WithMany(b => b.Group).HasForeignKey(c => c.ReportingCurrencyID).WillCascadeOnDelete(false); // FK_tbl_Group_tbl_Currency
            
            // Indexes
            HasIndex(x => x.GroupName).HasName(@"IX_tbl_Group").IsUnique();
        }
    }

}
// </auto-generated>
