/*
 * Maps WorkbookAttachments to tbl_WorkbookAttachments, storing an attachment's identifier string,
 * file name, optional binary content and optional hash under a database-generated key, with no
 * relationships.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // WorkbookAttachments
    public class WorkbookAttachmentsConfiguration : EntityTypeConfiguration<WorkbookAttachments>
    {
        public WorkbookAttachmentsConfiguration()
            : this("dbo")
        {
        }
 
        public WorkbookAttachmentsConfiguration(string schema)
        {
            ToTable("tbl_WorkbookAttachments", schema);
            HasKey(x => x.SystemID);

            Property(x => x.SystemID).HasColumnName(@"SystemID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // A required string of up to 40 characters that is separate from the SystemID key and
            // has no unique index in this configuration.
            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("nvarchar").IsRequired().HasMaxLength(40);
            Property(x => x.FileName).HasColumnName(@"FileName").HasColumnType("nvarchar").IsRequired().HasMaxLength(150);
            // FileData may be null, so a row can hold a file name with no content.
            Property(x => x.FileData).HasColumnName(@"FileData").HasColumnType("varbinary(max)").IsOptional();
            // A variable-length binary column capped at 20 bytes, so any hash value stored here
            // must fit within that size.
            Property(x => x.Hash).HasColumnName(@"Hash").HasColumnType("varbinary").IsOptional().HasMaxLength(20);
        }
    }
}
