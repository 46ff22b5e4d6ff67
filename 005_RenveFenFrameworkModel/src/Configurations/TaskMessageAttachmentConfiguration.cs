/*
 * Maps TaskMessageAttachment to tbl_TaskMessageAttachment. Each row holds an attachment's bytes,
 * name, size and timestamps under a database-generated GUID key, with a required, non-cascading
 * link to its task message. A unique index over the message and sequence number gives each
 * attachment a distinct position within its message.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class TaskMessageAttachmentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaskMessageAttachment>
    {         
        public TaskMessageAttachmentConfiguration()
            : this("dbo")
        {
        }
    
        public TaskMessageAttachmentConfiguration(string schema) 
        {
            this.ToTable("tbl_TaskMessageAttachment", schema);
            this.HasKey(x => x.TaskMessageAttachmentID);

            this.Property(x => x.TaskMessageAttachmentID).HasColumnName(@"TaskMessageAttachmentID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.TaskMessageID).HasColumnName(@"TaskMessageID").HasColumnType("uniqueidentifier").IsRequired();
            this.Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired();
            // Name accepts up to 2048 characters and is required, so an empty name must still be a
            // non-null string.
            this.Property(x => x.Name).HasColumnName(@"Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(2048);
            // Size is stored next to the varbinary(max) content, so it can be read without loading
            // the bytes.
            this.Property(x => x.Size).HasColumnName(@"Size").HasColumnType("bigint").IsRequired();
            this.Property(x => x.CreationDate).HasColumnName(@"CreationDate").HasColumnType("datetime").IsRequired().HasGetDateDefaultSqlValue();
            this.Property(x => x.ModificationDate).HasColumnName(@"ModificationDate").HasColumnType("datetime").IsRequired().HasGetDateDefaultSqlValue();
            this.Property(x => x.Attachment).HasColumnName(@"Attachment").HasColumnType("varbinary(max)").IsRequired();
            this.HasRequired(a => a.TaskMessage).WithMany(b => b.TaskMessageAttachment).HasForeignKey(c => c.TaskMessageID).WillCascadeOnDelete(false);
            // No two attachments of one message may share a Sequence value. For example, inserting
            // a second attachment with Sequence 2 on the same message fails on save, so sequence
            // numbers must be assigned uniquely per message before inserting.
            this.HasIndex(x => new { x.TaskMessageID, x.Sequence }).HasName("IX_tbl_TaskMessageAttachment").IsUnique();
        }
    }
}
