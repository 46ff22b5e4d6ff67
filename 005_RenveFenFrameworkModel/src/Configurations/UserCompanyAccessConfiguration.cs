/*
 * Maps UserCompanyAccess onto tbl_UserCompanyAccess, in schema "dbo" unless another is given. Each
 * row pairs a user and a company with a begin tax period and an optional end tax period.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;

    public partial class UserCompanyAccessConfiguration : EntityTypeConfiguration<RenveFen.Framework.Model.Entities.UserCompanyAccess>
    {
        public UserCompanyAccessConfiguration()
            : this("dbo")
        {
        }
    
        public UserCompanyAccessConfiguration(string schema)
        {
            ToTable("tbl_UserCompanyAccess", schema);
            HasKey(x => x.UserCompanyAccessId);
            // Property names end in Id but columns end in ID; the database generates the key on
            // insert.
            Property(x => x.UserCompanyAccessId).HasColumnName("UserCompanyAccessID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyId).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.UserId).HasColumnName("UserID").HasColumnType("int").IsRequired();
            Property(x => x.BeginTaxPeriodId).HasColumnName("BeginTaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.EndTaxPeriodId).HasColumnName("EndTaxPeriodID").HasColumnType("int").IsOptional();
            // Every row needs a Company; with cascade delete off, the foreign key rejects deleting
            // a company that still has access rows.
            HasRequired(a => a.Company).WithMany(b => b.UserCompanyAccess).HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false);
            // Runs last so a partial implementation can adjust this mapping.
            InitializePartial();
        }

        partial void InitializePartial();
    }
}
