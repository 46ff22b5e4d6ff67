/*
 * Defines the TRFixedRebate entity, which ties a year and a calculation item to a percentage and
 * carries audit fields and navigation properties, along with TRFixedRebateConfiguration, which
 * maps it to tbl_TRFixedRebate. The data annotations and the fluent calls describe the same
 * columns, and where they overlap in EF6 the fluent configuration takes precedence. The
 * constructor seeds defaults so that a new instance already meets every required, non-null column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace RenveFen.Framework.Model
{
	#region TRFixedRebate

	/// <summary>
	/// TRFixedRebate
	/// </summary>
	public class TRFixedRebate 
	{
		// Primary key
		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Trf ixed rebate ID")]
		public int TRFixedRebateID { get; set; } // TRFixedRebateID (Primary key)

		[Required]
		[Display(Name = "Try ear ID")]
		public int TRYearID { get; set; } // TRYearID

		/// <summary>
		/// Unlike TRDTCItem, CalculationItemID here is a non-nullable long, which matches the
		/// HasRequired relationship in the configuration.
		/// </summary>
		[Required]
		[Display(Name = "Calculation item ID")]
		public long CalculationItemID { get; set; } // CalculationItemID

		/// <summary>
		/// The annotations give no precision, so decimal(28,9) comes only from the fluent mapping.
		/// </summary>
		[Required]
		[Display(Name = "Percentage")]
		public decimal Percentage { get; set; } // Percentage

		[Required]
		[Display(Name = "Created by user ID")]
		public int CreatedByUserID { get; set; } // CreatedByUserID

		/// <summary>
		/// SQL Server datetime starts at 1753, so leaving this at DateTime.MinValue would fail on
		/// insert; the constructor avoids that by assigning the current time.
		/// </summary>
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
		
		// Constructor
		public TRFixedRebate()
		{
			// A new rebate defaults to 100 percent.
			this.Percentage = 100M;
			// DateTime.Now is local time and is read twice, so DateCreated and DateModified can
			// differ by a few ticks.
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			// New rows start as active.
			this.Active = true;
		}
		#region Associations
		// Reverse navigation

		/// <summary>
		/// Child TRFixedRebates where [tbl_TRFixedRebate].[CalculationItemID] point to this entity (tbl_TRFixedRebate_tbl_CalculationItem)
		/// </summary>
		public CalculationItem CalculationItem { get; set; } // tbl_TRFixedRebate_tbl_CalculationItem
		
		/// <summary>
		/// Child TRFixedRebates where [tbl_TRFixedRebate].[TRYearID] point to this entity (tbl_TRFixedRebate_tbl_TRYear)
		/// </summary>
		public TRYear TRYear { get; set; } // tbl_TRFixedRebate_tbl_TRYear
		
		/// <summary>
		/// Parent User pointed by [tbl_TRFixedRebate].([CreatedByUserID]) (tbl_TRFixedRebate_tbl_User_CreatedBy)
		/// </summary>
		public User CreatedByUser { get; set; } // tbl_TRFixedRebate_tbl_User_CreatedBy
		
		/// <summary>
		/// Parent User pointed by [tbl_TRFixedRebate].([ModifiedByUserID]) (tbl_TRFixedRebate_tbl_User_ModifiedBy)
		/// </summary>
		public User ModifiedByUser { get; set; } // tbl_TRFixedRebate_tbl_User_ModifiedBy

		#endregion
	}
	#endregion

}
namespace RenveFen.Framework.Model
{
	#region TRFixedRebate

	// TRFixedRebate
	public  class TRFixedRebateConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TRFixedRebate>
	{
		/// <summary>
		/// Uses the "dbo" schema by default.
		/// </summary>
		public TRFixedRebateConfiguration()
			: this("dbo")
		{
		}
		
		public TRFixedRebateConfiguration(string schema)
		{
			ToTable("tbl_TRFixedRebate", schema);
			HasKey(x => x.TRFixedRebateID);
 			
			// The int key is generated by the database on insert.
			Property(x => x.TRFixedRebateID).HasColumnName("TRFixedRebateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
			Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsRequired();
			// bigint matches the long property and the CalculationItem key type.
			Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired();
			// decimal(28,9) keeps 9 fractional digits, so 12.5 is stored as 12.500000000.
			Property(x => x.Percentage).HasColumnName("Percentage").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
 			
			// All four relationships are required with cascade off, so deleting a referenced
			// CalculationItem, TRYear or User does not remove rebate rows.
			HasRequired(a => a.CalculationItem).WithMany(b => b.TRFixedRebate).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // tbl_TRFixedRebate_tbl_CalculationItem
			HasRequired(a => a.CreatedByUser).WithMany(b => b.TRFixedRebate_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // tbl_TRFixedRebate_tbl_User_CreatedBy
			HasRequired(a => a.ModifiedByUser).WithMany(b => b.TRFixedRebate_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // tbl_TRFixedRebate_tbl_User_ModifiedBy
			HasRequired(a => a.TRYear).WithMany(b => b.TRFixedRebate).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false); // tbl_TRFixedRebate_tbl_TRYear

		}
	}

	#endregion

}
