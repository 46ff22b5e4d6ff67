/*
 * Maps CBCNote to tbl_CBCNote, in dbo by default. It gives each property its column and SQL type,
 * and links each note to a TaxYear and to two users.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class CBCNoteConfiguration : EntityTypeConfiguration<CBCNote>
    {
        public CBCNoteConfiguration() : this("dbo")
        {
        }

        public CBCNoteConfiguration(string schema)
        {
            ToTable("tbl_CBCNote", schema);            
            HasKey(x => x.CBCNoteID);            
            // CBCNoteID is an identity column, so the database assigns it on insert.
            Property(x => x.CBCNoteID).HasColumnName(@"CBCNoteID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxYearID).HasColumnName(@"TaxYearID").HasColumnType("int").IsRequired();
            // nvarchar(max) leaves the note's length unbounded, and IsRequired makes the column
            // non-nullable. An empty string is stored, but null is rejected on save.
            Property(x => x.Note).HasColumnName(@"Note").HasColumnType("nvarchar(max)").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // Each User relationship names a separate inverse collection so the creator and
            // modifier keys stay apart. None of the three relationships cascades deletes to notes.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CBCNote_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_CBCNote_CreatedByUser
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CBCNote_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_CBCNote_ModifiedByUser
            HasRequired(a => a.TaxYear).WithMany(b => b.CBCNote).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false); // FK_tbl_CBCNote_TaxYear
        }
    }

}
