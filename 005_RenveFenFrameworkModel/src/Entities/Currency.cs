/*
 * Entity for a currency: a code of up to three characters, a name, a reporting-currency flag and
 * an optional own conversion rate, plus the rows that reference it. Exchange-rate headers point at
 * a currency twice, once as origin and once as destination, so two separate collections hold them.
 * ToString builds a short label from the code, the name and the reporting flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace RenveFen.Framework.Model.Entities
{
    
    public class Currency : ModifiedFieldsWithActiveBaseObject
    {

        #region Constructors
        /// <summary>
        /// Explicitly starts every new currency as not the reporting currency, active, stamped with
        /// local time, and with all five collections empty.
        /// </summary>
        public Currency()
        {
            this.IsReportingCurrency = false;
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.ControlledForeignCompanyCalculation = new List<ControlledForeignCompanyCalculation>();
            this.CompanyCurrency = new List<CompanyCurrency>();
            this.ERHeader_DestinationCurrencyID = new List<ERHeader>();
            this.ERHeader_OriginCurrencyID = new List<ERHeader>();
            this.Group = new List<Group>();
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Currency ID")]
        public int CurrencyID { get; set; }
        
        /// <summary>
        /// MaxLength shapes the column; StringLength and Required(AllowEmptyStrings = true) drive
        /// validation, which rejects null and anything over three characters but accepts an empty
        /// string.
        /// </summary>
        [MaxLength(3)]
        [StringLength(3)]
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Currency code")]
        public string CurrencyCode { get; set; }
        
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Currency name")]
        public string CurrencyName { get; set; }
        
        [Required]
		[Display(Name = "Is reporting currency")]
        public bool IsReportingCurrency { get; set; }

        /// <summary>
        /// A conversion rate set on the currency itself; HasLocalCurrencyOverride says it overrides the
        /// local currency rate.
        /// </summary>
		[Display(Name = "Convert rate")]
        public decimal? ConvertRate { get; set; }

        [Required]
		[Display(Name = "Has local currency override")]
        public bool HasLocalCurrencyOverride { get; set; }

        #endregion

        #region Relationship properties
        public ICollection<CompanyCurrency> CompanyCurrency { get; set; }
        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }
        /// <summary>
        /// Two collections of the same type are needed because ERHeader relates to Currency through
        /// two keys; each lists the headers on one side.
        /// </summary>
        public ICollection<ERHeader> ERHeader_DestinationCurrencyID { get; set; }
        public ICollection<ERHeader> ERHeader_OriginCurrencyID { get; set; }
        public ICollection<Group> Group { get; set; }
        #endregion


        #region Methods
        [SuppressMessage("ReSharper", "FormatStringProblem")]
        public override string ToString()
        {
            // Example: code "USD", name "US Dollar" and IsReportingCurrency true give "USD: US
            // Dollar (R)"; a non-reporting currency gets no suffix, and a null code formats as
            // empty text.
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}{2}", CurrencyCode, CurrencyName, IsReportingCurrency ? " (R)" : string.Empty);
        }
        #endregion
    }

}
