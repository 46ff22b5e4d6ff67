/*
 * Maps per-company income categories to tbl_CompanyIncomeCategory, setting column types and
 * lengths, SQL defaults through the Infrastructure HasDefaultSqlValue extension, and a unique
 * four-column index.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    public partial class CompanyIncomeCategoryConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CompanyIncomeCategory>
    {
        public CompanyIncomeCategoryConfiguration()
            : this("dbo")
        {
        }
    
        public CompanyIncomeCategoryConfiguration(string schema)
        {
            ToTable("tbl_CompanyIncomeCategory", schema);
            HasKey(x => x.CompanyIncomeCategoryID);
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.CategoryCode).HasColumnName("CategoryCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.CategoryDescription).HasColumnName("CategoryDescription").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            Property(x => x.MineTypeID).HasColumnName("MineTypeID").HasColumnType("int").IsRequired();
            // These defaults are SQL literals: MineNumber gets 1, and the bit flags get 0, which
            // is false; IsRefined is the only optional flag, so its column allows NULL.
            Property(x => x.MineNumber).HasColumnName("MineNumber").HasColumnType("int").IsRequired().HasDefaultSqlValue("1");
            Property(x => x.IsNewMine).HasColumnName("IsNewMine").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.IsIsolated).HasColumnName("IsIsolated").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.IsRefined).HasColumnName("IsRefined").HasColumnType("bit").IsOptional().HasDefaultSqlValue("0");
            Property(x => x.ExcludeFromSupplementary).HasColumnName("ExcludeFromSupplementary").HasColumnType("bit").IsRequired();
            HasRequired(a => a.Company).WithMany(b => b.CompanyIncomeCategory).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // Uniqueness covers the four columns together: with CompanyID 5, code "A", description
            // "Rock" and sequence 1, a second identical row is rejected, but one with sequence 2
            // is allowed.
            HasIndex(x => new { x.CompanyID, x.CategoryCode, x.CategoryDescription, x.Sequence }).HasName("IX_tbl_CompanyIncomeCategory_Unique").IsUnique();
            // Called last so a hand-written part of this partial class can add to or adjust the
            // mappings above; with no such part the call is compiled away.
            InitializePartial();
        }

        partial void InitializePartial();
    }
}
