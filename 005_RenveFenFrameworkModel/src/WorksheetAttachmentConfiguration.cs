/*
 * Maps WorksheetAttachment to tbl_WorksheetAttachment. It defines a bigint identity key, nvarchar
 * columns sized to the entity's length limits, a varbinary(max) file column, datetime audit
 * columns, and required links from both audit user IDs to User. Every mapped column is NOT NULL.
 * The parameterless constructor uses the dbo schema, and the schema overload lets the same mapping
 * target another schema.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Model;

namespace RenveFen.Framework.Model
{
    public class WorksheetAttachmentConfiguration : EntityTypeConfiguration<WorksheetAttachment>
    {
        public WorksheetAttachmentConfiguration()
            : this("dbo")
        {

        }

        public WorksheetAttachmentConfiguration(String schema)
        {
            ToTable("tbl_WorksheetAttachment", schema);
            HasKey(x => x.WorksheetAttachmentID);
            // bigint matches the Int64 key. Because it is an identity, the database generates the
            // value on insert and EF reads it back.
            Property(x => x.WorksheetAttachmentID)
                .HasColumnName("WorksheetAttachmentID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // nvarchar(10) NOT NULL: an empty string passes both the column and the
            // AllowEmptyStrings annotation, and null passes neither.
            Property(x => x.CalculationType)
                .HasColumnName("CalculationType")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(10);

            Property(x => x.CalculationID)
                .HasColumnName("CalculationID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.Sequence)
                .HasColumnName("Sequence")
                .HasColumnType("int")
                .IsRequired();

            // nvarchar(2048). The entity's MaxLength annotation also makes EF validation reject a
            // longer name before the insert.
            Property(x => x.FileName)
                .HasColumnName("FileName")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(2048);

            Property(x => x.DefinedName)
                .HasColumnName("DefinedName")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(100);

            // The attachment bytes go in varbinary(max), so the column does not limit their size.
            Property(x => x.Attachment)
                .HasColumnName("Attachment")
                .HasColumnType("varbinary(max)")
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

            // Foreign keys

            HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.WorksheetAttachment_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);

            // Cascade is off, so the database refuses to delete a User still referenced as the
            // creator or modifier of an attachment. The two inverse collections on User keep the
            // creator and modifier links as separate relationships.
            HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.WorksheetAttachment_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);

        }
    }
}
