/*
 * Maps TRDocumentItem to table tbl_TRDocumentItem with an identity bigint key, eleven further
 * columns with their SQL types and nullability, and seven foreign keys. All seven have cascade
 * delete off. Removing a referenced document, year, calculation type, group, item or user is
 * therefore refused while document items still point at it. Those items must first be removed or
 * repointed.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class TRDocumentItemConfiguration : EntityTypeConfiguration<TRDocumentItem>
    {
        /// <summary>
        /// Defaults to the dbo schema.
        /// </summary>
        public TRDocumentItemConfiguration() : this("dbo") { }
        public TRDocumentItemConfiguration(string schema)
        {
            ToTable("tbl_TRDocumentItem", schema);
            HasKey(x => new { x.TRDocumentItemID });

            // SQL Server generates the key on insert, so the new item's TRDocumentItemID is set
            // from the database after saving.
            Property(x => x.TRDocumentItemID)
                .HasColumnName("TRDocumentItemID")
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
            Property(x => x.CalculationGroupID)
                .HasColumnName("CalculationGroupID")
                .HasColumnType("int")
                .IsRequired();
            // A nullable bigint, matching the long? property and the optional relationship further
            // down.
            Property(x => x.CalculationItemID)
                .HasColumnName("CalculationItemID")
                .HasColumnType("bigint")
                .IsOptional();
            // Stored as a plain int; nothing in this mapping makes Sequence unique within a
            // document.
            Property(x => x.Sequence)
                .HasColumnName("Sequence")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.TRDocumentID)
                .HasColumnName("TRDocumentID")
                .HasColumnType("bigint")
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
            // Optional link: items with a null CalculationItemID are valid and simply have no
            // CalculationItem.
            HasOptional(a => a.CalculationItem)
                .WithMany(b => b.TRDocumentItem)
                .HasForeignKey(c => new { c.CalculationItemID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup)
                .WithMany(b => b.TRDocumentItem)
                .HasForeignKey(c => new { c.CalculationGroupID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationType)
                .WithMany(b => b.TRDocumentItem)
                .HasForeignKey(c => new { c.CalculationTypeID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.TRDocumentItem_CreatedByUserID)
                .HasForeignKey(c => new { c.CreatedByUserID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.TRDocumentItem_ModifiedByUserID)
                .HasForeignKey(c => new { c.ModifiedByUserID })
                .WillCascadeOnDelete(false);
            // Each item belongs to exactly one TRDocument, whose TRDocumentItem collection lists
            // its items.
            HasRequired(a => a.TRDocument)
                .WithMany(b => b.TRDocumentItem)
                .HasForeignKey(c => new { c.TRDocumentID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear)
                .WithMany(b => b.TRDocumentItem)
                .HasForeignKey(c => new { c.TRYearID })
                .WillCascadeOnDelete(false);
        }
    }
}
