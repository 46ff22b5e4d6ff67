/*
 * Maps stored attachment files onto tbl_WorkbookAttachments_New. It uses an identity int key, the
 * file bytes in a required varbinary(max) column, a required name of up to 150 characters and an
 * optional hash. The default constructor uses the "dbo" schema.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class WorkbookAttachments_NewConfiguration : EntityTypeConfiguration<WorkbookAttachments_New>
    {
        public WorkbookAttachments_NewConfiguration()
            : this("dbo")
        {
        }

        public WorkbookAttachments_NewConfiguration(string schema)
        {
            ToTable("tbl_WorkbookAttachments_New", schema);
            HasKey(x => x.Id);
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.FileData).HasColumnName("FileData").HasColumnType("varbinary(max)").IsRequired();
            Property(x => x.FileName).HasColumnName("FileName").HasColumnType("nvarchar").IsRequired().HasMaxLength(150);
            // Hash is a varbinary of at most 20 bytes and may be null, so rows can exist without
            // one.
            Property(x => x.Hash).HasColumnName("Hash").HasColumnType("varbinary").IsOptional().HasMaxLength(20);
        }
    }
}
