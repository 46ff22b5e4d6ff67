/*
 * Defines the DISBSHeader entity and its Entity Framework 6 mapping to tbl_DISBSHeader. A header
 * belongs to one Company and one TaxPeriod, and it records the User who created it and the User
 * who last modified it through two separate foreign keys. It is also the parent of a collection of
 * DISBSView rows. The constructor fills in the audit dates, the Active flag and an empty child
 * list, so a freshly built header still needs its four foreign key values before it can be saved.
 * None of the relationships configured here cascades on delete.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DISBSHeader
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name = "Disbsh eader ID")]
        public int DISBSHeaderID { get; set; } // DISBSHeaderID (Primary key)

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; } // CompanyID

        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; } // TaxPeriodID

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
        /// Pointed by [tbl_DISBSView].([DISBSHeaderID]) (FK_DISBSView_DISBSHeader_Cascade)
        /// </summary>
        public System.Collections.Generic.ICollection<DISBSView> DISBSView { get; set; } // DISBSView.FK_DISBSView_DISBSHeader_Cascade

        /// <summary>
        /// Parent Company pointed by [tbl_DISBSHeader].([CompanyID]) (FK_DISBSHeader_Company)
        /// </summary>
        public Company Company { get; set; } // FK_DISBSHeader_Company

        /// <summary>
        /// Parent TaxPeriod pointed by [tbl_DISBSHeader].([TaxPeriodID]) (FK_DISBSHeader_TaxPeriod)
        /// </summary>
        public TaxPeriod TaxPeriod { get; set; } // FK_DISBSHeader_TaxPeriod

        /// <summary>
        /// Parent User pointed by [tbl_DISBSHeader].([CreatedByUserID]) (FK_DISBSHeader_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_DISBSHeader_User

        /// <summary>
        /// Parent User pointed by [tbl_DISBSHeader].([ModifiedByUserID]) (FK_DISBSHeader_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_DISBSHeader_User1

        /// <summary>
        /// These defaults let callers build a header without setting audit fields. DateCreated and
        /// DateModified come from two separate DateTime.Now calls, so they are in local time and
        /// can differ by a few ticks.
        /// </summary>
        public DISBSHeader()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            // Starting with an empty list lets callers add DISBSView children without checking for
            // null first.
            this.DISBSView = new System.Collections.Generic.List<DISBSView>();
        }
    }
    // DISBSHeader

    public class DISBSHeaderConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DISBSHeader>
    {
        public DISBSHeaderConfiguration()
            : this("dbo")
        {
        }

        public DISBSHeaderConfiguration(string schema)
        {
            ToTable("tbl_DISBSHeader", schema);
            HasKey(x => x.DISBSHeaderID);
            // The database assigns DISBSHeaderID on insert, so it stays zero on a new header until
            // SaveChanges reads the value back.
            Property(x => x.DISBSHeaderID).HasColumnName("DISBSHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // SQL Server datetime keeps time only to about 3 milliseconds, so a date read back can
            // differ slightly from the DateTime.Now value set in the constructor.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.DISBSHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false); // FK_DISBSHeader_Company
            // CreatedByUser and ModifiedByUser both point at User. Each one uses its own inverse
            // collection on User (DISBSHeader_CreatedByUserID and DISBSHeader_ModifiedByUserID),
            // which keeps the two relationships distinct.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DISBSHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_DISBSHeader_User
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DISBSHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_DISBSHeader_User1
            HasRequired(a => a.TaxPeriod).WithMany(b => b.DISBSHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false); // FK_DISBSHeader_TaxPeriod
        }
    }
    // DISBSHeader
}
