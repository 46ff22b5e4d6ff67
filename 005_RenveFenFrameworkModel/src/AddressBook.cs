/*
 * Describes one postal address owned by a company, both as validation rules on the class and as
 * its mapping to the AddressBook table. The data annotations on AddressBook drive validation and
 * display names, while AddressBookConfiguration sets the column types, lengths, nullability and
 * keys. Each address row must point at a Company through CompanyId. Addresses are also reachable
 * from data-provider and facility records through three collections that the constructor creates
 * empty.
 */
using System.Collections.Generic;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model
{
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.Spatial;

    public class AddressBook : IIdItem
    {
        #region Primitive properties
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Id")]
        public int Id
        {
            get;
            set;
        }
        
        /// <summary>
        /// Required with AllowEmptyStrings lets validation accept "" but reject null, and the
        /// configuration maps the column as NOT NULL, so an empty string is the way to store "no
        /// value" here.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Address label")]
        public string AddressLabel
        {
            get;
            set;
        }
        
        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Address line 1")]
        public string AddressLine1
        {
            get;
            set;
        }
        
        /// <summary>
        /// AddressLine2 is the only text column with no Required rule, so it may be null both in
        /// validation and in the database.
        /// </summary>
        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name="Address line 2")]
        public string AddressLine2
        {
            get;
            set;
        }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="State or province")]
        public string StateOrProvince
        {
            get;
            set;
        }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Post code")]
        public string PostCode
        {
            get;
            set;
        }
        
        /// <summary>
        /// Mapped as decimal(18,7): up to 11 digits before the point and 7 after, so a value like
        /// 51.5072034 is stored exactly, while an eighth decimal place is rounded away.
        /// </summary>
        [Display(Name="Latitude")]
        public decimal? Latitude
        {
            get;
            set;
        }
        
        [Display(Name="Longitude")]
        public decimal? Longitude
        {
            get;
            set;
        }
        
        [Required]
        [Display(Name="Company ID")]
        public int CompanyId
        {
            get;
            set;
        }

        #endregion
        #region Navigation properties
    
        /// <summary>
        /// Two separate collections of the same element type, so mailing and physical address links
        /// are kept apart rather than merged into one list.
        /// </summary>
        public ICollection<carbonx_DataProvider> carbonx_DataProvider_MailingAddressId
        {
            get;
            set;
        }
    
        public ICollection<carbonx_DataProvider> carbonx_DataProvider_PhysicalAddressId
        {
            get;
            set;
        }
    
        public ICollection<carbonx_Facility> carbonx_Facility
        {
            get;
            set;
        }
    
        public Company Company
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Creating the lists up front lets callers add related records to a new AddressBook
        /// without a null check first.
        /// </summary>
        public AddressBook()
        {
            carbonx_DataProvider_MailingAddressId = new List<carbonx_DataProvider>();
            carbonx_DataProvider_PhysicalAddressId = new List<carbonx_DataProvider>();
            this.carbonx_Facility = new List<carbonx_Facility>();
        }
    }
}

namespace RenveFen.Framework.Model
{
	using System.Collections.Generic;
	using System.Data.Entity;
	using System.Data.Entity.ModelConfiguration;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.Spatial;

    // AddressBook
    public class AddressBookConfiguration : EntityTypeConfiguration<AddressBook>
    {
        public AddressBookConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// The table goes into the given schema, and the parameterless constructor passes "dbo".
        /// </summary>
        public AddressBookConfiguration(string schema)
        {
            ToTable("AddressBook", schema);
            HasKey(x => x.Id);

            // Identity means the database assigns Id on insert, so any value set on a new entity
            // is not written and Id is filled in after saving.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.AddressLabel).HasColumnName("AddressLabel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.AddressLine1).HasColumnName("AddressLine1").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            Property(x => x.AddressLine2).HasColumnName("AddressLine2").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.StateOrProvince).HasColumnName("StateOrProvince").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.PostCode).HasColumnName("PostCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Latitude).HasColumnName("Latitude").HasColumnType("decimal").IsOptional().HasPrecision(18,7);
            Property(x => x.Longitude).HasColumnName("Longitude").HasColumnType("decimal").IsOptional().HasPrecision(18,7);
            // CompanyId is the foreign key for the required Company relationship set up below.
            // Cascade delete is off, so the database refuses to delete a Company while AddressBook
            // rows still reference it.
            Property(x => x.CompanyId).HasColumnName("CompanyId").HasColumnType("int").IsRequired();

            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.AddressBook).HasForeignKey(c => c.CompanyId).WillCascadeOnDelete(false);
        }
    }

}
