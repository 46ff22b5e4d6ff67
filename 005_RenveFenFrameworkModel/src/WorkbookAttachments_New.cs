/*
 * Stores one attachment file: its bytes, its name, an optional hash of up to 20 bytes, and the
 * link rows that attach it to workbooks. The configuration class maps it to
 * tbl_WorkbookAttachments_New and declares no foreign keys of its own. Its relationship to
 * workbooks is defined from the link entity's side, through
 * WorkbookAttachmentToWorkbookConfiguration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Model;

namespace RenveFen.Framework.Model
{
    public class WorkbookAttachments_New
    {
        #region Properties
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }

        [Required]
        [Display(Name = "File data")]
        public Byte[] FileData { get; set; }

        [Required(AllowEmptyStrings=true)]
        [MaxLength(150)]
        [StringLength(150)]
        [Display(Name = "File name")]
        public String FileName { get; set; }

        /// <summary>
        /// Has no Required attribute and is IsOptional in the configuration, so Hash may be null.
        /// When set, it holds at most 20 bytes, stored as varbinary(20).
        /// </summary>
        [MaxLength(20)]
        [Display(Name = "Hash")]
        public Byte[] Hash { get; set; }

        public ICollection<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get; set; }

        #endregion

        public WorkbookAttachments_New()
        {
            // Starts as an empty list, so link rows can be added to a new file before it is saved.
            WorkbookAttachmentToWorkbook = new List<WorkbookAttachmentToWorkbook>();
        }
    }

    public class WorkbookAttachments_NewConfiguration : EntityTypeConfiguration<WorkbookAttachments_New>
    {
        public WorkbookAttachments_NewConfiguration()
            : this("dbo")
        {

        }

        public WorkbookAttachments_NewConfiguration(String schema)
        {
            // ToTable fixes the stored table name independently of the class name.
            ToTable("tbl_WorkbookAttachments_New", schema);
            HasKey(x => x.Id );
            Property(x => x.Id)
                .HasColumnName("Id")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // varbinary(max) lets the file grow past the 8000-byte limit of a sized varbinary
            // column.
            Property(x => x.FileData)
                .HasColumnName("FileData")
                .HasColumnType("varbinary(max)")
                .IsRequired();

            // nvarchar together with HasMaxLength(150) gives nvarchar(150) NOT NULL, matching the
            // 150-character annotations on the entity.
            Property(x => x.FileName)
                .HasColumnName("FileName")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(150);

            Property(x => x.Hash)
                .HasColumnName("Hash")
                .HasColumnType("varbinary")
                .IsOptional()
                .HasMaxLength(20);

        }
    }
}
