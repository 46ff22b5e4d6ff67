/*
 * Defines an integration definition tied to one Workbook and one sheet name, and maps it onto
 * tbl_IntegrationDefinition. A definition has an effective date, a recon flag, settings text and
 * an optional pointer to one IntegrationColumn as its unique identifier column. IntegrationColumn
 * rows refer to it, and DataImportMapDefinition rows are linked to it. Columns require a
 * definition, but the definition's link back is optional, so a definition can be saved first with
 * no identifier column and pointed at one of its columns afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class IntegrationDefinition
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; }
        /// <summary>
        /// The constructor does not set EffectiveDate, so a new instance holds DateTime.MinValue
        /// until it is assigned. The datetime2 column mapped below can store that value.
        /// </summary>
        [Required]
        [Display(Name = "Effective date")]
        public DateTime EffectiveDate { get; set; }
        [Display(Name = "Unique identifier integration column ID")]
        public int? UniqueIdentifierIntegrationColumnID { get; set; }
        [Required]
        [Display(Name = "Work book ID")]
        public int WorkBookID { get; set; }
        [MaxLength(250)]
        [StringLength(250)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Sheet name")]
        public string SheetName { get; set; }
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        [Required]
        [Display(Name = "Is recon sheet")]
        public bool IsReconSheet { get; set; }
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Settings")]
        public string Settings { get; set; }


        /// <summary>
        /// These hold the data import map definitions linked to this definition and the columns
        /// whose IntegrationDefinitionID refers to it.
        /// </summary>
        public ICollection<DataImportMapDefinition> DataImportMapDefinition { get; set; }
        public ICollection<IntegrationColumn> IntegrationColumn_IntegrationDefinitionID { get; set; }
        public IntegrationColumn UniqueIdentifierIntegrationColumn { get; set; }
        public Workbook Workbook { get; set; }

        /// <summary>
        /// New definitions start active and not marked as a recon sheet, with empty Settings and
        /// empty, non-null collections. The empty Settings is accepted by both the
        /// Required-with-empty-strings rule and the non-null column. WorkBookID is left at 0, so it
        /// must be set to an existing workbook before saving.
        /// </summary>
        public IntegrationDefinition()
        {
            Active = true;
            IsReconSheet = false;
            Settings = "";
            DataImportMapDefinition = new List<DataImportMapDefinition>();
            IntegrationColumn_IntegrationDefinitionID = new List<IntegrationColumn>();
        }
    }
    public class IntegrationDefinitionConfiguration : EntityTypeConfiguration<IntegrationDefinition>
    {
        public IntegrationDefinitionConfiguration()
            : this("dbo")
        {
        }

        public IntegrationDefinitionConfiguration(string schema)
        {
            ToTable("tbl_IntegrationDefinition", schema);
            HasKey(x => x.ID);

            Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // datetime2 keeps the full DateTime range and precision, so dates before 1753 and
            // sub-millisecond ticks survive the round trip.
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.UniqueIdentifierIntegrationColumnID).HasColumnName("UniqueIdentifierIntegrationColumnID").HasColumnType("int").IsOptional();
            Property(x => x.WorkBookID).HasColumnName("WorkBookID").HasColumnType("int").IsRequired();
            Property(x => x.SheetName).HasColumnName("SheetName").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            Property(x => x.IsReconSheet).HasColumnName("IsReconSheet").HasColumnType("bit").IsRequired();
            Property(x => x.Settings).HasColumnName("Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);

            // Foreign keys
            HasOptional(a => a.UniqueIdentifierIntegrationColumn).WithMany(b => b.IntegrationDefinition_UniqueIdentifierIntegrationColumnID).HasForeignKey(c => c.UniqueIdentifierIntegrationColumnID).WillCascadeOnDelete(false);
            // Cascade delete is off on both links. A Workbook that still has definitions cannot be
            // deleted until those definitions are removed. A column chosen as some definition's
            // unique identifier cannot be deleted until that pointer is cleared.
            HasRequired(a => a.Workbook).WithMany(b => b.IntegrationDefinition).HasForeignKey(c => c.WorkBookID).WillCascadeOnDelete(false);
        }
    }
}
