/*
 * Maps the CompanyDivisionEffectiveInfo entity to its table as a one-to-zero-or-one extension of
 * Company, keyed by the company's own id, so each company has at most one division effective date.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;

    public partial class CompanyDivisionEffectiveInfoConfiguration : EntityTypeConfiguration<RenveFen.Framework.Model.Entities.CompanyDivisionEffectiveInfo>
    {
        public CompanyDivisionEffectiveInfoConfiguration()
            : this("dbo")
        {
        }
    
        public CompanyDivisionEffectiveInfoConfiguration(string schema)
        {
            ToTable("CompanyDivisionEffectiveInfo", schema);
            // The key is CompanyId, not Id: with the WithOptional relation below, EF6 treats this
            // key as the foreign key to Company, which is why CompanyId is not database generated.
            HasKey(x => x.CompanyId);
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyId).HasColumnName("CompanyId").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            Property(x => x.DivisionEffectiveDate).HasColumnName("DivisionEffectiveDate").HasColumnType("datetime2").IsRequired();
            HasRequired(a => a.Company).WithOptional(b => b.CompanyDivisionEffectiveInfo).WillCascadeOnDelete(false);
            InitializePartial();
        }

        partial void InitializePartial();
    }
}
