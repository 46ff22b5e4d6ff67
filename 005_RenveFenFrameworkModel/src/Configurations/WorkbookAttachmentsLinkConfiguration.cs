/*
 * Maps the workbook-to-attachment link entity onto tbl_WorkbookAttachmentsLink with a three-part
 * composite key and no navigation properties or foreign keys. The default constructor passes "dbo"
 * to the schema constructor.
 */
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class WorkbookAttachmentsLinkConfiguration : EntityTypeConfiguration<WorkbookAttachmentsLink>
    {
        public WorkbookAttachmentsLinkConfiguration()
            : this("dbo")
        {
        }

        public WorkbookAttachmentsLinkConfiguration(string schema)
        {
            ToTable("tbl_WorkbookAttachmentsLink", schema);
            // The key is the whole triple, so the same workbook and attachment pair may appear
            // more than once as long as SystemID differs.
            HasKey(x => new { x.SystemID, x.WorkbookID, x.AttachmentID });
            // SystemID is an identity column inside the key, while the other two key parts are
            // marked None so the values set on the entity are sent.
            Property(x => x.SystemID).HasColumnName("SystemID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.WorkbookID).HasColumnName("WorkbookID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            Property(x => x.AttachmentID).HasColumnName("AttachmentID").HasColumnType("nvarchar").IsRequired().HasMaxLength(40).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            Property(x => x.AddedByUser).HasColumnName("AddedByUser").HasColumnType("nvarchar").IsOptional().HasMaxLength(150);
            Property(x => x.DateAdded).HasColumnName("DateAdded").HasColumnType("datetime").IsOptional();
        }
    }
}
