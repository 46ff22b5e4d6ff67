using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace RenveFen.Framework.Model
{
	#region TRJournalItem

	/// <summary>
	/// TRJournalItem
	/// </summary>
	public class TRJournalItem 
	{
		// Primary key
		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Trj ournal item ID")]
		public long TRJournalItemID { get; set; } // TRJournalItemID (Primary key)

		[Required]
		[Display(Name = "Try ear ID")]
		public int TRYearID { get; set; } // TRYearID

		[Required]
		[Display(Name = "Is foreign currency")]
		public bool IsForeignCurrency { get; set; } // IsForeignCurrency

		/// <summary>
		/// Every line must belong to a company journal.
		/// </summary>
		[Required]
		[Display(Name = "Company journal ID")]
		public long CompanyJournalID { get; set; } // CompanyJournalID

		/// <summary>
		/// Nullable: a journal line may exist without a calculation item.
		/// </summary>
		[Display(Name = "Calculation item ID")]
		public long? CalculationItemID { get; set; } // CalculationItemID

		/// <summary>
		/// Debit and credit are held in separate non-negative-by-convention columns, both for the
		/// period and year to date; the shown code does not net or check them.
		/// </summary>
		[Required]
		[Display(Name = "Year to date drv alue")]
		public decimal YearToDateDRValue { get; set; } // YearToDateDRValue

		[Required]
		[Display(Name = "Year to date crv alue")]
		public decimal YearToDateCRValue { get; set; } // YearToDateCRValue

		[Required]
		[Display(Name = "Drv alue")]
		public decimal DRValue { get; set; } // DRValue

		[Required]
		[Display(Name = "Crv alue")]
		public decimal CRValue { get; set; } // CRValue

		/// <summary>
		/// FC columns hold the foreign-currency amounts alongside the base amounts; they are
		/// required even when IsForeignCurrency is false.
		/// </summary>
		[Required]
		[Display(Name = "Fcy ear to date drv alue")]
		public decimal FCYearToDateDRValue { get; set; } // FCYearToDateDRValue

		[Required]
		[Display(Name = "Fcy ear to date crv alue")]
		public decimal FCYearToDateCRValue { get; set; } // FCYearToDateCRValue

		[Required]
		[Display(Name = "Fcdrv alue")]
		public decimal FCDRValue { get; set; } // FCDRValue

		[Required]
		[Display(Name = "Fccrv alue")]
		public decimal FCCRValue { get; set; } // FCCRValue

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
		
		// Constructor
		public TRJournalItem()
		{
			// Lines default to base currency.
			this.IsForeignCurrency = false;
			// Audit dates default to local time when the object is built, not when it is saved.
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
		}
		#region Associations
		// Reverse navigation

		/// <summary>
		/// Child TRJournalItems where [tbl_TRJournalItem].[CalculationItemID] point to this entity (tbl_TRJournalItem_tbl_CalculationItem)
		/// </summary>
		public CalculationItem CalculationItem { get; set; } // tbl_TRJournalItem_tbl_CalculationItem
		
		/// <summary>
		/// Child TRJournalItems where [tbl_TRJournalItem].[CompanyJournalID] point to this entity (tbl_TRJournalItem_tbl_CompanyJournal)
		/// </summary>
		public CompanyJournal CompanyJournal { get; set; } // tbl_TRJournalItem_tbl_CompanyJournal
		
		/// <summary>
		/// Child TRJournalItems where [tbl_TRJournalItem].[TRYearID] point to this entity (tbl_TRJournalItem_tbl_TRYear)
		/// </summary>
		public TRYear TRYear { get; set; } // tbl_TRJournalItem_tbl_TRYear
		
		/// <summary>
		/// Parent User pointed by [tbl_TRJournalItem].([CreatedByUserID]) (tbl_TRJournalItem_tbl_User_CreatedBy)
		/// </summary>
		public User CreatedByUser { get; set; } // tbl_TRJournalItem_tbl_User_CreatedBy
		
		/// <summary>
		/// Parent User pointed by [tbl_TRJournalItem].([ModifiedByUserID]) (tbl_TRJournalItem_tbl_User_ModifiedBy)
		/// </summary>
		public User ModifiedByUser { get; set; } // tbl_TRJournalItem_tbl_User_ModifiedBy

		#endregion
	}
	#endregion

}
