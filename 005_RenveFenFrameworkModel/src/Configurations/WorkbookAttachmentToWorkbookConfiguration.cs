/*
 * Maps the join entity linking a workbook to a stored attachment onto its table with Entity
 * Framework, using an identity key and two required foreign keys. The parameterless constructor
 * passes "dbo" to the schema constructor, so all mapping calls run in one place.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class WorkbookAttachmentToWorkbookConfiguration : EntityTypeConfiguration<WorkbookAttachmentToWorkbook>
    {
        public WorkbookAttachmentToWorkbookConfiguration()
            : this("dbo")
        {
        }

        public WorkbookAttachmentToWorkbookConfiguration(string schema)
        {
            ToTable("WorkbookAttachmentToWorkbook", schema);
            HasKey(x => x.Id);
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.WorkbookId).HasColumnName("WorkbookId").HasColumnType("int").IsRequired();
            Property(x => x.WorkbookAttachment_NewId).HasColumnName("WorkbookAttachment_NewId").HasColumnType("int").IsRequired();
            // Foreign keys
            HasRequired(a => a.Workbook).WithMany(b => b.WorkbookAttachmentToWorkbook).HasForeignKey(c => c.WorkbookId).WillCascadeOnDelete(false);
            // Neither relationship cascades, so the database constraint rejects deleting a
            // workbook or attachment row that still has join rows.
            HasRequired(a => a.WorkbookAttachments_New).WithMany(b => b.WorkbookAttachmentToWorkbook).HasForeignKey(c => c.WorkbookAttachment_NewId).WillCascadeOnDelete(false);
        }
    }
}
