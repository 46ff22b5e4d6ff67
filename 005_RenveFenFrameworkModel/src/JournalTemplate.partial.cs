/*
 * Maps the JournalTemplate entity onto tbl_JournalTemplate. The configuration uses an identity
 * integer key, length-limited nvarchar text columns, audit user IDs and dates, and an Active flag.
 * It links the entity to two required users, the creator and the last modifier, and neither link
 * cascades on delete.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model    
{
    public class JournalTemplateConfiguration : EntityTypeConfiguration<JournalTemplate>
    {
        /// <summary>
        /// Defaults the schema to "dbo".
        /// </summary>
        public JournalTemplateConfiguration()
            : this("dbo")
        {
        }
    
        public JournalTemplateConfiguration(string schema)
        {
            ToTable("tbl_JournalTemplate", schema);
            HasKey(x => x.JournalTemplateID);
            Property(x => x.JournalTemplateID).HasColumnName("JournalTemplateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Code allows up to 50 nvarchar characters. The description and the two display texts
            // each allow up to 300.
            Property(x => x.Code).HasColumnName("Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.DRDisplayText).HasColumnName("DRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.CRDisplayText).HasColumnName("CRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // These columns are datetime, not datetime2, so the lowest date they accept is
            // 1753-01-01. An unset DateTime (0001-01-01) would fail on insert.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.JournalTemplate_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_JournalTemplate_CreatedByUser
            // Both links point at the same user type, so each needs its own inverse collection on
            // the user. Because cascade is off, deleting a user that a template still references
            // is blocked by the foreign key and does not remove the template.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.JournalTemplate_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_JournalTemplate_ModifiedByUser
        }
    }
}
