/*
 * Maps contacts to the Contact table, each belonging to exactly one company through CompanyId,
 * with a required label and first and last names and an optional title, middle name, email and
 * phone. It derives straight from EntityTypeConfiguration rather than the shared modified-fields
 * base.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    public partial class ContactConfiguration : EntityTypeConfiguration<RenveFen.Framework.Model.Entities.Contact>
    {
        public ContactConfiguration()
            : this("dbo")
        {
        }

        public ContactConfiguration(string schema)
        {
            ToTable("Contact", schema);
            // Id is both the key and an identity, so the database assigns it on insert and a new
            // contact can be added with it left at zero.
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.ContactLabel).HasColumnName("ContactLabel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Title).HasColumnName("Title").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.FirstName).HasColumnName("FirstName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.LastName).HasColumnName("LastName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.MiddleName).HasColumnName("MiddleName").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.EmailAddress).HasColumnName("EmailAddress").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.PhoneNumber).HasColumnName("PhoneNumber").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.CompanyId).HasColumnName("CompanyId").HasColumnType("int").IsRequired();

            HasRequired(a => a.Company).WithMany(b => b.Contact).HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false);
            // HasUniqueConstraint comes from the Infrastructure namespace; it receives the two
            // column names ContactLabel and CompanyId as one comma-separated string, and null as
            // its second argument.
            this.HasUniqueConstraint("ContactLabel,CompanyId", null);

            InitializePartial();
        }

        partial void InitializePartial();
    }
}
