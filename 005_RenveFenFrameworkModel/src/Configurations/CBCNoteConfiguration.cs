/*
 * Maps CBCNote onto tbl_CBCNote: one required free-text note tied to a tax year, with the unique
 * index on TaxYearID allowing at most one note per year.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    // CBCNote
    public class CBCNoteConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CBCNote>
    {
        public CBCNoteConfiguration() : this("dbo")
        {
        }

        public CBCNoteConfiguration(string schema)
        {
            this.ToTable("tbl_CBCNote", schema);

            this.HasKey(x => x.CBCNoteID);

            this.Property(x => x.CBCNoteID)
                .HasColumnName($"CBCNoteID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            this.Property(x => x.TaxYearID)
                .HasColumnName($"TaxYearID")
                .HasColumnType("int")
                .IsRequired();

            // nvarchar(max) removes any length cap on the note, while IsRequired keeps the column
            // non-nullable.
            this.Property(x => x.Note)
                .HasColumnName($"Note")
                .HasColumnType("nvarchar(max)")
                .IsRequired();

            // Foreign keys
            this.HasRequired(a => a.TaxYear)
                .WithMany(b => b.CBCNote)
                .HasForeignKey(c => c.TaxYearID)
                .WillCascadeOnDelete(false);

            // Cascade delete is off on the TaxYear key above, so a year that still has its note
            // cannot be deleted; this unique index makes the database refuse a second note for the
            // same TaxYearID.
            this.HasIndex(x => x.TaxYearID)
                .HasName("IX_tbl_CBCNote_Unique")
                .IsUnique();
        }
    }
}
