/*
 * Maps files attached to a calculation's worksheet onto tbl_WorksheetAttachment. It uses a bigint
 * identity key and keeps the file bytes in a required varbinary(max) column. Each row is placed by
 * CalculationType, CalculationID and a Sequence that defaults to 0, and carries a file name and a
 * defined name. No foreign keys are declared, and the default constructor uses "dbo".
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class WorksheetAttachmentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<WorksheetAttachment>
    {
        public WorksheetAttachmentConfiguration()
            : this("dbo")
        {
        }

        public WorksheetAttachmentConfiguration(string schema)
        {
            ToTable("tbl_WorksheetAttachment", schema);
            HasKey(x => x.WorksheetAttachmentID);
            Property(x => x.WorksheetAttachmentID).HasColumnName("WorksheetAttachmentID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("nvarchar").IsRequired().HasMaxLength(10).HasStringDefaultSqlValue("TP");
            Property(x => x.CalculationID).HasColumnName("CalculationID").HasColumnType("int").IsRequired();
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
            // FileName allows up to 2048 characters, far more than the 150 allowed for file names
            // in tbl_WorkbookAttachments_New.
            Property(x => x.FileName).HasColumnName("FileName").HasColumnType("nvarchar").IsRequired().HasMaxLength(2048);
            Property(x => x.DefinedName).HasColumnName("DefinedName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Attachment).HasColumnName("Attachment").HasColumnType("varbinary(max)").IsRequired();
            // The index orders one calculation's attachments by Sequence but is not unique. Two
            // attachments may share a sequence number, and with the default of 0 every row
            // inserted without one does.
            HasIndex(x => new { x.CalculationType, x.CalculationID, x.Sequence }).HasName("IX_tbl_WorksheetAttachment_CalculationType_CalculationID_Sequence");
        }
    }
}
