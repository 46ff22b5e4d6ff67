/*
 * Models a link row that joins one workbook to one stored attachment file. Both sides are
 * WithMany, so one file can be linked to many workbooks and one workbook can hold many files. The
 * entity has its own identity key plus the two foreign-key IDs. The configuration class maps it to
 * the WorkbookAttachmentToWorkbook table and wires both required relationships to the inverse
 * collections on Workbook and WorkbookAttachments_New.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Model;


namespace RenveFen.Framework.Model
{
    public class WorkbookAttachmentToWorkbook
    {
        #region Properties

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }

        [Required]
        [Display(Name = "Workbook ID")]
        public Int32 WorkbookId { get; set; }

        [Required]
        [Display(Name = "Workbook attachment new ID")]
        public Int32 WorkbookAttachment_NewId { get; set; }

        public Workbook Workbook { get; set; }

        public WorkbookAttachments_New WorkbookAttachments_New { get; set; }
        #endregion
    }

    #region EntityTypeConfiguration

    public class WorkbookAttachmentToWorkbookConfiguration : EntityTypeConfiguration<WorkbookAttachmentToWorkbook>
    {
        /// <summary>
        /// Chains to the schema overload with "dbo", so both constructors build the same mapping.
        /// </summary>
        public WorkbookAttachmentToWorkbookConfiguration()
            : this("dbo")
        {

        }

        public WorkbookAttachmentToWorkbookConfiguration(String schema)
        {
            ToTable("WorkbookAttachmentToWorkbook", schema);
            // The key is Id alone, so this mapping declares no uniqueness over the pair of
            // WorkbookId and WorkbookAttachment_NewId.
            HasKey(x => x.Id );
            // Identity means the database assigns Id on insert and EF reads it back after
            // SaveChanges, so a value set before saving is not what gets stored.
            Property(x => x.Id)
                .HasColumnName("Id")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.WorkbookId)
                .HasColumnName("WorkbookId")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.WorkbookAttachment_NewId)
                .HasColumnName("WorkbookAttachment_NewId")
                .HasColumnType("int")
                .IsRequired();

            // Foreign keys

            HasRequired(a => a.Workbook)
                .WithMany(b => b.WorkbookAttachmentToWorkbook)
                .HasForeignKey(c => c.WorkbookId)
                .WillCascadeOnDelete(false);

            // Cascade is off on both links. Deleting a workbook or an attachment file that link
            // rows still reference is refused by the database instead of also removing those rows.
            HasRequired(a => a.WorkbookAttachments_New)
                .WithMany(b => b.WorkbookAttachmentToWorkbook)
                .HasForeignKey(c => c.WorkbookAttachment_NewId)
                .WillCascadeOnDelete(false);

        }
    }

    #endregion
}
