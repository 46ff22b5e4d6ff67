/*
 * Maps ReferenceCode to tbl_ReferenceCode, where each code belongs to a ReferenceType. Unlike the
 * other configurations shown, it derives directly from EntityTypeConfiguration. It declares its
 * own Active column and does not call InitializeRemainingCoreFields. A code is unique only within
 * its type.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;


namespace RenveFen.Framework.Model.Configurations
{
    public class ReferenceCodeConfiguration : EntityTypeConfiguration<ReferenceCode>
    {
        public ReferenceCodeConfiguration() : this("dbo")
        {
        }

        public ReferenceCodeConfiguration(string schema)
        {
            // The schema argument decides where the table lives; the parameterless constructor
            // passes dbo.
            ToTable("tbl_ReferenceCode", schema);
            HasKey(x => x.ReferenceCodeID);

            Property(x => x.ReferenceCodeID)
                .HasColumnName("ReferenceCodeID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ReferenceTypeID)
                .HasColumnName("ReferenceTypeID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.Code)
                .HasColumnName("Code")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(50);
            Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(300);
            // Value is nvarchar(max) and has no length limit, unlike Code (50) and Description
            // (300).
            Property(x => x.Value)
                .HasColumnName("Value")
                .HasColumnType("nvarchar(max)")
                .IsRequired();
            // IsHidden defaults to 0 (false) and Active defaults to 1 (true) when an insert omits
            // them.
            Property(x => x.IsHidden)
                .HasColumnName("IsHidden")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue("0");
            Property(x => x.Active)
                .HasColumnName("Active")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue("1");

            HasRequired(a => a.ReferenceType).WithMany(b => b.ReferenceCode).HasForeignKey(c => c.ReferenceTypeID).WillCascadeOnDelete(false);
            // Uniqueness is scoped by type: types 1 and 2 may both have code "A", but type 1
            // cannot hold "A" twice.
            HasIndex(x => new
                        {
                            x.ReferenceTypeID,
                            x.Code
                        })
                    .HasName("IX_tbl_ReferenceCode")
                    .IsUnique();
        }
    }
}
