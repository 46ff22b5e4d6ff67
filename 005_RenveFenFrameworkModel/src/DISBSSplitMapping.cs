/*
 * Defines the DISBSSplitMapping entity and its Entity Framework 6 mapping to
 * tbl_DISBSSplitMapping. Each row assigns a DISBSSplitMappingItem within a DISBSView to one
 * CompanyIncomeCategory. It carries the same audit columns as DISBSHeader and DISBSItem: the
 * creating and modifying User, the two dates and an Active flag. The constructor fills in the
 * dates and Active, leaving the five foreign keys to the caller. All five relationships are
 * required and none cascades on delete, so deleting a parent row does not delete these rows.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DISBSSplitMapping
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name = "Disbss plit mapping ID")]
        public long DISBSSplitMappingID { get; set; } // DISBSSplitMappingID (Primary key)

        [Required]
        [Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; } // DISBSViewID

        /// <summary>
        /// The split item key is int while the row's own key is long, matching the int and bigint
        /// column types in the configuration.
        /// </summary>
        [Required]
        [Display(Name = "Disbss plit mapping item ID")]
        public int DISBSSplitMappingItemID { get; set; } // DISBSSplitMappingItemID

        [Required]
        [Display(Name = "Company income category ID")]
        public int CompanyIncomeCategoryID { get; set; } // CompanyIncomeCategoryID

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; } // DateCreated

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; } // DateModified

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } // Active


        // Foreign keys

        /// <summary>
        /// Parent CompanyIncomeCategory pointed by [tbl_DISBSSplitMapping].([CompanyIncomeCategoryID]) (FK_DISBSSplitMapping_CompanyIncomeCategory)
        /// </summary>
        public CompanyIncomeCategory CompanyIncomeCategory { get; set; } // FK_DISBSSplitMapping_CompanyIncomeCategory

        /// <summary>
        /// Parent DISBSSplitMappingItem pointed by [tbl_DISBSSplitMapping].([DISBSSplitMappingItemID]) (FK_DISBSSplitMapping_DISBSSplitMappingItem)
        /// </summary>
        public DISBSSplitMappingItem DISBSSplitMappingItem { get; set; } // FK_DISBSSplitMapping_DISBSSplitMappingItem

        /// <summary>
        /// Parent DISBSView pointed by [tbl_DISBSSplitMapping].([DISBSViewID]) (FK_DISBSSplitMapping_DISBSView)
        /// </summary>
        public DISBSView DISBSView { get; set; } // FK_DISBSSplitMapping_DISBSView

        /// <summary>
        /// Parent User pointed by [tbl_DISBSSplitMapping].([CreatedByUserID]) (FK_DISBSSplitMapping_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_DISBSSplitMapping_User

        /// <summary>
        /// Parent User pointed by [tbl_DISBSSplitMapping].([ModifiedByUserID]) (FK_DISBSSplitMapping_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_DISBSSplitMapping_User1

        /// <summary>
        /// Both dates come from two separate DateTime.Now calls in local time, so they can differ
        /// by a few ticks.
        /// </summary>
        public DISBSSplitMapping()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }
    }
    // DISBSSplitMapping

    public class DISBSSplitMappingConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DISBSSplitMapping>
    {
        public DISBSSplitMappingConfiguration()
            : this("dbo")
        {
        }

        public DISBSSplitMappingConfiguration(string schema)
        {
            ToTable("tbl_DISBSSplitMapping", schema);
            HasKey(x => x.DISBSSplitMappingID);
            // The database assigns the bigint identity key on insert and it is read back after
            // SaveChanges, so DISBSSplitMappingID stays zero on a new entity until then.
            Property(x => x.DISBSSplitMappingID).HasColumnName("DISBSSplitMappingID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.DISBSViewID).HasColumnName("DISBSViewID").HasColumnType("int").IsRequired();
            Property(x => x.DISBSSplitMappingItemID).HasColumnName("DISBSSplitMappingItemID").HasColumnType("int").IsRequired();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // SQL Server datetime keeps time only to about 3 milliseconds, so saved dates can
            // differ slightly from the values set in the constructor.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CompanyIncomeCategory).WithMany(b => b.DISBSSplitMapping).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false); // FK_DISBSSplitMapping_CompanyIncomeCategory
            // The creating and modifying User links each use their own inverse collection on User,
            // which keeps the two User relationships distinct.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DISBSSplitMapping_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_DISBSSplitMapping_User
            // Both DISBSSplitMappingItemID and CompanyIncomeCategoryID are required foreign keys,
            // so a row with either ID left at its default zero saves only if a parent row with
            // that ID exists.
            HasRequired(a => a.DISBSSplitMappingItem).WithMany(b => b.DISBSSplitMapping).HasForeignKey(c => c.DISBSSplitMappingItemID).WillCascadeOnDelete(false); // FK_DISBSSplitMapping_DISBSSplitMappingItem
            HasRequired(a => a.DISBSView).WithMany(b => b.DISBSSplitMapping).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false); // FK_DISBSSplitMapping_DISBSView
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DISBSSplitMapping_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_DISBSSplitMapping_User1
        }
    }
    // DISBSSplitMapping
}
