/*
 * Defines a column that belongs to an integration definition and maps it onto
 * tbl_IntegrationColumn. A column has a name, a type, free-form tag values, settings text, an
 * ordering Sequence and an optional source column. Each column requires its IntegrationDefinition,
 * while a definition may in turn point at one column as its unique identifier, so the two tables
 * refer to each other. A column can also name another column as its source, which lets the table
 * refer to itself in chains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class IntegrationColumn
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; }
        [Required]
        [Display(Name = "Unique ID")]
        public Guid UniqueID { get; set; }
        [Required]
        [Display(Name = "Integration definition ID")]
        public int IntegrationDefinitionID { get; set; }
        /// <summary>
        /// Name and Type get no default, so they are null on a new instance. They fail both the
        /// Required check and the non-null column until set. AllowEmptyStrings still lets an empty
        /// string through.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Name")]
        public string Name { get; set; }
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Type")]
        public string Type { get; set; }
        /// <summary>
        /// TagValues is the only string here that may be null, which matches the optional
        /// varchar(max) column.
        /// </summary>
        [Display(Name = "Tag values")]
        public string TagValues { get; set; }
        [Display(Name = "Source column ID")]
        public int? SourceColumnID { get; set; }
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Settings")]
        public string Settings { get; set; }


        /// <summary>
        /// This is the inverse of IntegrationColumn_SourceColumnID: the columns whose
        /// SourceColumnID names this one.
        /// </summary>
        public ICollection<IntegrationColumn> IntegrationColumn1 { get; set; }
        /// <summary>
        /// This is the inverse of IntegrationDefinition.UniqueIdentifierIntegrationColumn: the
        /// definitions that use this column as their unique identifier.
        /// </summary>
        public ICollection<IntegrationDefinition> IntegrationDefinition_UniqueIdentifierIntegrationColumnID { get; set; }
        public IntegrationColumn IntegrationColumn_SourceColumnID { get; set; }
        public IntegrationDefinition IntegrationDefinition_IntegrationDefinitionID { get; set; }

        /// <summary>
        /// New columns start active at Sequence 0, with empty Settings and empty, non-null
        /// navigation collections, so callers can add to them without a null check. The empty
        /// Settings passes the Required-with-empty-strings rule and the non-null varchar(max)
        /// column.
        /// </summary>
        public IntegrationColumn()
        {
            Sequence = 0;
            Active = true;
            Settings = "";
            IntegrationColumn1 = new List<IntegrationColumn>();
            IntegrationDefinition_UniqueIdentifierIntegrationColumnID = new List<IntegrationDefinition>();
        }


    }
    public class IntegrationColumnConfiguration : EntityTypeConfiguration<IntegrationColumn>
    {
        public IntegrationColumnConfiguration()
            : this("dbo")
        {
        }

        public IntegrationColumnConfiguration(string schema)
        {
            ToTable("tbl_IntegrationColumn", schema);
            HasKey(x => x.ID);

            Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.UniqueID).HasColumnName("UniqueID").HasColumnType("uniqueidentifier").IsRequired();
            Property(x => x.IntegrationDefinitionID).HasColumnName("IntegrationDefinitionID").HasColumnType("int").IsRequired();
            // varchar with IsUnicode(false) stores non-Unicode text, so characters outside the
            // column's code page are not kept as written.
            Property(x => x.Name).HasColumnName("Name").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(100);
            Property(x => x.Type).HasColumnName("Type").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(50);
            Property(x => x.TagValues).HasColumnName("TagValues").HasColumnType("varchar(max)").IsOptional().IsUnicode(false);
            Property(x => x.SourceColumnID).HasColumnName("SourceColumnID").HasColumnType("int").IsOptional();
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            Property(x => x.Settings).HasColumnName("Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);

            // Foreign keys
            HasOptional(a => a.IntegrationColumn_SourceColumnID).WithMany(b => b.IntegrationColumn1).HasForeignKey(c => c.SourceColumnID).WillCascadeOnDelete(false);
            // SourceColumnID makes the table refer to itself, and because it is optional a column
            // with no source keeps it null. Cascade delete is off on both links. The database
            // refuses to delete a column that others name as their source, or a definition that
            // still has columns, until those rows are changed first.
            HasRequired(a => a.IntegrationDefinition_IntegrationDefinitionID).WithMany(b => b.IntegrationColumn_IntegrationDefinitionID).HasForeignKey(c => c.IntegrationDefinitionID).WillCascadeOnDelete(false);
        }
    }
}
