/*
 * Holds one row of tbl_CompanyCurrency, tying a company to a currency with a sequence number, an
 * optional date range and spot rate, three change flags and audit fields. Annotations supply the
 * key, required markers and display names, while CompanyCurrencyConfiguration's fluent mapping
 * decides column types and relationships. The navigation properties are not virtual, so EF does
 * not lazy-load them. They are filled only when included or already tracked. The constructor seeds
 * the flags, both audit dates and Active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.StoredProcedures;

namespace RenveFen.Framework.Model
{
    public class CompanyCurrency
    {
        /// <summary>
        /// Column(Order = 1) matters only for composite keys; with this single key it leaves the
        /// mapping unchanged.
        /// </summary>
        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Company currency ID")]
        public int CompanyCurrencyID { get; set; } //CompanyCurrencyID (Primary key)

        /// <summary>
        /// [Required] on a non-nullable int never fails, because the value cannot be null; an unset
        /// CompanyID stays 0 and is sent to the database as 0.
        /// </summary>
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; } //CompanyID

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; } //Sequence

        [Required]
        [Display(Name = "Change lc")]
        public bool ChangeLC { get; set; } //ChangeLC

        [Required]
        [Display(Name = "Change fc")]
        public bool ChangeFC { get; set; } //ChangeFC

        [Required]
        [Display(Name = "Change hi")]
        public bool ChangeHI { get; set; } //ChangeHI

        [Required]
        [Display(Name = "Currency ID")]
        public int CurrencyID { get; set; } //CurrencyID

        /// <summary>
        /// Both dates may be null, so a row may have an open start, an open end, or neither.
        /// </summary>
        [Display(Name = "Start date")]
        public DateTime? StartDate { get; set; } //StartDate

        [Display(Name = "End date")]
        public DateTime? EndDate { get; set; } //EndDate

        /// <summary>
        /// Null when no rate is set; the fluent mapping stores it as decimal(28,9).
        /// </summary>
        [Display(Name = "Spot rate")]
        public decimal? SpotRate { get; set; } //SpotRate

        [Required]
        [Display(Name = "Implemented")]
        public bool Implemented { get; set; } //Implemented

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } //CreatedByUserID

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; } //DateCreated

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } //ModifiedByUserID

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; } //DateModified

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } //Active

        // Foreign keys

        /// <summary>
        /// Parent Company pointed by [tbl_CompanyCurrency].([CompanyID])
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Parent Currency pointed by [tbl_CompanyCurrency].([CurrencyID])
        /// </summary>
        public Currency Currency { get; set; }

        /// <summary>
        /// Parent User pointed by [tbl_CompanyCurrency].([CreatedByUserID])
        /// </summary>
        public User CreatedByUser { get; set; }

        /// <summary>
        /// Parent User pointed by [tbl_CompanyCurrency].([ModifiedByUserID])
        /// </summary>
        public User ModifiedByUser { get; set; }
        // Constructors
        public CompanyCurrency()
        {
            // The change flags start false while Implemented starts true, so a newly built row
            // counts as implemented unless a caller clears it.
            this.ChangeLC = false;
            this.ChangeFC = false;
            this.ChangeHI = false;
            this.Implemented = true;
            // Local time from two separate DateTime.Now calls, so the two dates can differ
            // slightly; the user IDs are left at 0 for the caller to fill.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }
    }
}
