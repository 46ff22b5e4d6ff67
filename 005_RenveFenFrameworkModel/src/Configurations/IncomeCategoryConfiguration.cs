/*
 * Maps IncomeCategory onto tbl_IncomeCategory, giving each category a required code of up to 50
 * characters, a description of up to 300 and a Sequence that defaults to "0". The parameterless
 * constructor supplies "dbo" to the schema constructor, and this entity has no relations to other
 * tables.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure.Annotations;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    
    // IncomeCategory
    public class IncomeCategoryConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<IncomeCategory>
    {
        /// <summary>
        /// Passes "dbo" to the schema constructor, so this maps to dbo.tbl_IncomeCategory.
        /// </summary>
        public IncomeCategoryConfiguration() : 
                this("dbo")
        {
        }
        
        public IncomeCategoryConfiguration(string schema)
        {
            ToTable("tbl_IncomeCategory", schema);
            HasKey(x => x.IncomeCategoryID);
            // The key is an int identity that SQL Server assigns on insert.
            Property(x => x.IncomeCategoryID).HasColumnName(@"IncomeCategoryID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // The index on CategoryCode is not marked unique, unlike the GroupName index in
            // tbl_Group, so the database accepts duplicate codes.
            Property(x => x.CategoryCode).HasColumnName(@"CategoryCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.CategoryDescription).HasColumnName(@"CategoryDescription").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            // Nothing makes Sequence unique, so categories can share a sequence value.
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue(@"0");
            
            // Indexes
            HasIndex(x => x.CategoryCode).HasName(@"IX_tbl_IncomeCategory");
        }
    }

}
// </auto-generated>
