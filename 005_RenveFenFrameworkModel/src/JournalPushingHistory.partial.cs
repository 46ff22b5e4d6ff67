/*
 * Defines an Entity Framework entity that records one push made under a journal pushing
 * definition, and the fluent configuration that maps it onto tbl_JournalPushingHistory. The data
 * annotations on the entity drive validation and display names. The configuration restates the
 * same columns with their exact SQL types, the identity key and the required link to
 * JournalPushingDefinition. Both must agree on lengths and nullability, because validation and the
 * database each check the value separately.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model    
{
    public class JournalPushingHistory
    {
        /// <summary>
        /// The database fills this value through its identity column, as set up in the
        /// configuration below. Any value set in code before an insert is not sent.
        /// </summary>
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Id")]
        public int ID { get; set; }
        
        
        [Required]
        [Display(Name="Journal pushing definition ID")]
        public int JournalPushingDefinitionID { get; set; }
        
        
        [Required]
        [Display(Name="Pushed date")]
        public DateTime PushedDate { get; set; }
        
        
        /// <summary>
        /// The 250 limit is declared here and again by HasMaxLength(250) below. AllowEmptyStrings
        /// lets "" pass validation, but null still fails it.
        /// </summary>
        [MaxLength(250)]
        [StringLength(250)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Pushed by")]
        public string PushedBy { get; set; }
        
        
        /// <summary>
        /// This property and the two strings that follow have no length attribute because they map
        /// to varchar(max) columns.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Pushed settings")]
        public string PushedSettings { get; set; }
        
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Pushed data")]
        public string PushedData { get; set; }
        
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Response data")]
        public string ResponseData { get; set; }
        
        
        [Required]
        [Display(Name="Pushed successfully")]
        public bool PushedSuccessfully { get; set; }
        
        
        // Foreign keys
        public JournalPushingDefinition JournalPushingDefinition { get; set; } // FK_JournalPushingHistory_ToJournalPushingDefinition
    
        /// <summary>
        /// The flag starts out false, so a history row counts as unsuccessful unless code sets it
        /// true. PushedDate is not set here and stays DateTime.MinValue.
        /// </summary>
        public JournalPushingHistory()
        {
            this.PushedSuccessfully = false;
        }
    }
    public class JournalPushingHistoryConfiguration : EntityTypeConfiguration<JournalPushingHistory>
    {
        /// <summary>
        /// The parameterless form maps the table into the "dbo" schema.
        /// </summary>
        public JournalPushingHistoryConfiguration()
            : this("dbo")
        {
        }
    
        public JournalPushingHistoryConfiguration(string schema)
        {
            ToTable("tbl_JournalPushingHistory", schema);
            HasKey(x => x.ID);
            Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.JournalPushingDefinitionID).HasColumnName("JournalPushingDefinitionID").HasColumnType("int").IsRequired();
            // The column is datetime2, so an unset PushedDate of 0001-01-01 still fits its range.
            Property(x => x.PushedDate).HasColumnName("PushedDate").HasColumnType("datetime2").IsRequired();
            // IsUnicode(false) makes this column and the three varchar(max) columns below store
            // non-Unicode text.
            Property(x => x.PushedBy).HasColumnName("PushedBy").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            Property(x => x.PushedSettings).HasColumnName("PushedSettings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);
            Property(x => x.PushedData).HasColumnName("PushedData").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);
            Property(x => x.ResponseData).HasColumnName("ResponseData").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);
            Property(x => x.PushedSuccessfully).HasColumnName("PushedSuccessfully").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.JournalPushingDefinition).WithMany(b => b.JournalPushingHistory).HasForeignKey(c => c.JournalPushingDefinitionID).WillCascadeOnDelete(false); // FK_JournalPushingHistory_ToJournalPushingDefinition
        }
    }
}
