/*
 * Maps TRDocument to table tbl_TRDocument. It gives the entity an identity bigint key and required
 * columns for year, calculation type, file name, file content and audit fields. It also sets four
 * required foreign keys with cascade delete off. The default constructor uses the dbo schema.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class TRDocumentConfiguration : EntityTypeConfiguration<TRDocument>
    {
        public TRDocumentConfiguration() : this("dbo") { }
        public TRDocumentConfiguration(string schema)
        {
            ToTable("tbl_TRDocument", schema);
            HasKey(x => new { x.TRDocumentID });

            Property(x => x.TRDocumentID)
                .HasColumnName("TRDocumentID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID)
                .HasColumnName("TRYearID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.CalculationTypeID)
                .HasColumnName("CalculationTypeID")
                .HasColumnType("int")
                .IsRequired();
            // FileName becomes nvarchar(300), so names longer than 300 characters do not fit the
            // column.
            Property(x => x.FileName)
                .HasColumnName("FileName")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(300);
            // The whole file is stored in the row as NOT NULL varbinary(max), so every query that
            // materializes a TRDocument entity also pulls these bytes; projecting only other
            // columns avoids that.
            Property(x => x.SupportingDocument)
                .HasColumnName("SupportingDocument")
                .HasColumnType("varbinary(max)")
                .IsRequired();
            Property(x => x.CreatedByUserID)
                .HasColumnName("CreatedByUserID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.DateCreated)
                .HasColumnName("DateCreated")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.ModifiedByUserID)
                .HasColumnName("ModifiedByUserID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.DateModified)
                .HasColumnName("DateModified")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.Active)
                .HasColumnName("Active")
                .HasColumnType("bit")
                .IsRequired();
            // Every document must point at an existing CalculationType and TRYear; with cascade
            // off, those rows cannot be deleted while documents still reference them.
            HasRequired(a => a.CalculationType)
                .WithMany(b => b.TRDocument)
                .HasForeignKey(c => new { c.CalculationTypeID })
                .WillCascadeOnDelete(false);
            // Each of the two User links has its own collection on User, so Entity Framework can
            // tell creator from modifier.
            HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.TRDocument_CreatedByUserID)
                .HasForeignKey(c => new { c.CreatedByUserID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.TRDocument_ModifiedByUserID)
                .HasForeignKey(c => new { c.ModifiedByUserID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear)
                .WithMany(b => b.TRDocument)
                .HasForeignKey(c => new { c.TRYearID })
                .WillCascadeOnDelete(false);
        }
    }
}
