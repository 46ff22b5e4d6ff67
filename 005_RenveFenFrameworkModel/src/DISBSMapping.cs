/*
 * Defines the DISBSMapping entity and its Entity Framework 6 mapping to tbl_DISBSMapping. Each row
 * ties one DISBSItem within one DISBSView to up to two CTCItem rows: a current one through
 * CTCItemID and a previous one through PreviousCTCItemID. Either CTCItem link may be empty. The
 * constructor only sets Active, and none of the four relationships cascades on delete.
 */
namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DISBSMapping
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name = "Disbsm apping ID")]
        public long DISBSMappingID { get; set; } // DISBSMappingID (Primary key)

        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; } // DISBSViewID

        /// <summary>
        /// Nullable because the CTCItem link is optional; a null here is stored as NULL and leaves
        /// CTCItem_CTCItemID unset.
        /// </summary>
        [Display(Name = "Ctci tem ID")]
        public long? CTCItemID { get; set; } // CTCItemID

        [Required]
        [Display(Name = "Disbsi tem ID")]
        public long DISBSItemID { get; set; } // DISBSItemID

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } // Active

        /// <summary>
        /// Follows the same optional pattern as CTCItemID and points at the same CTCItem table
        /// through a second foreign key.
        /// </summary>
        [Display(Name = "Previous ctci tem ID")]
        public long? PreviousCTCItemID { get; set; } // PreviousCTCItemID


        // Foreign keys

        /// <summary>
        /// Parent CTCItem pointed by [tbl_DISBSMapping].([CTCItemID]) (FK_DISBSMapping_CTCItem)
        /// </summary>
        public CTCItem CTCItem_CTCItemID { get; set; } // FK_DISBSMapping_CTCItem

        /// <summary>
        /// Parent CTCItem pointed by [tbl_DISBSMapping].([PreviousCTCItemID]) (FK_DISBSMapping_CTCItem_2)
        /// </summary>
        public CTCItem PreviousCTCItem { get; set; } // FK_DISBSMapping_CTCItem_2

        /// <summary>
        /// Parent DISBSItem pointed by [tbl_DISBSMapping].([DISBSItemID]) (FK_DISBSMapping_DISBSItem)
        /// </summary>
        public DISBSItem DISBSItem { get; set; } // FK_DISBSMapping_DISBSItem

        /// <summary>
        /// Parent DISBSView pointed by [tbl_DISBSMapping].([DISBSViewID]) (FK_DISBSMapping_DISBSView)
        /// </summary>
        public DISBSView DISBSView { get; set; } // FK_DISBSMapping_DISBSView

        /// <summary>
        /// Only Active gets a default. The keys start at zero or null, and the two required ones
        /// must name existing DISBSItem and DISBSView rows before the mapping can be saved.
        /// </summary>
        public DISBSMapping()
        {
            Active = true;
        }
    }
    // DISBSMapping

    public class DISBSMappingConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DISBSMapping>
    {
        public DISBSMappingConfiguration()
            : this("dbo")
        {
        }

        public DISBSMappingConfiguration(string schema)
        {
            ToTable("tbl_DISBSMapping", schema);
            HasKey(x => x.DISBSMappingID);
            // The key, DISBSItemID and both CTCItem IDs are bigint, while DISBSViewID stays int.
            Property(x => x.DISBSMappingID).HasColumnName("DISBSMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.DISBSViewID).HasColumnName("DISBSViewID").HasColumnType("int").IsRequired();
            Property(x => x.CTCItemID).HasColumnName("CTCItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.DISBSItemID).HasColumnName("DISBSItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            Property(x => x.PreviousCTCItemID).HasColumnName("PreviousCTCItemID").HasColumnType("bigint").IsOptional();

            // Foreign keys
            HasOptional(a => a.CTCItem_CTCItemID).WithMany(b => b.DISBSMapping_CTCItemID).HasForeignKey(c => c.CTCItemID).WillCascadeOnDelete(false); // FK_DISBSMapping_CTCItem
            // Each CTCItem link uses HasOptional with its own inverse collection on CTCItem. A
            // mapping can therefore point to two different CTCItem rows, to one, or to none.
            HasOptional(a => a.PreviousCTCItem).WithMany(b => b.DISBSMapping_PreviousCTCItemID).HasForeignKey(c => c.PreviousCTCItemID).WillCascadeOnDelete(false); // FK_DISBSMapping_CTCItem_2
            HasRequired(a => a.DISBSItem).WithMany(b => b.DISBSMapping).HasForeignKey(c => c.DISBSItemID).WillCascadeOnDelete(false); // FK_DISBSMapping_DISBSItem
            HasRequired(a => a.DISBSView).WithMany(b => b.DISBSMapping).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false); // FK_DISBSMapping_DISBSView
        }
    }
    // DISBSMapping
}
