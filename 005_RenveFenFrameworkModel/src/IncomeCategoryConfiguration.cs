/*
 * Maps the IncomeCategory entity onto tbl_IncomeCategory with Entity Framework 6 fluent
 * configuration, giving each property a column name, SQL type and required flag. A category has a
 * code of up to 50 characters, a description of up to 300, an integer Sequence and the usual audit
 * columns. Its only relationships are the two required links to the creating and modifying User.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class IncomeCategoryConfiguration : EntityTypeConfiguration<IncomeCategory>
    {
        public IncomeCategoryConfiguration()
            : this("dbo")
        {
        }

        public IncomeCategoryConfiguration(string schema)
        {
            ToTable("tbl_IncomeCategory", schema);
            HasKey(x => x.IncomeCategoryID);

            // The database assigns this identity key on insert.
            Property(x => x.IncomeCategoryID).HasColumnName("IncomeCategoryID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CategoryCode).HasColumnName("CategoryCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.CategoryDescription).HasColumnName("CategoryDescription").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.IncomeCategory_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            // Cascade delete is off on both links. A User who created or last modified a category
            // cannot be deleted while the category row refers to them.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.IncomeCategory_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
