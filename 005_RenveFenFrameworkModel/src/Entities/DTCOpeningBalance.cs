/*
 * Holds the opening figures for one tax year and calculation group, optionally narrowed to one
 * calculation item, as an OpeningCA/OpeningTB pair and a matching FCOpeningCA/FCOpeningTB pair,
 * plus an OpeningRate. The read-only properties derive everything else: OpeningTD and FCOpeningTD
 * subtract CA from TB, and OpeningDT and FCOpeningDT apply OpeningRate as a percentage to those
 * differences. ToString reports only the non-FC figures.
 */
namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.Globalization;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class DTCOpeningBalance : ModifiedFieldsWithActiveBaseObject
	{
		public DTCOpeningBalance()
		{
			this.IsNonMonetary = false;
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Dtco pening balance ID")]
		public int DTCOpeningBalanceID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Tax year ID")]
		public int TaxYearID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Calculation group ID")]
		public int CalculationGroupID { get; set; }
	
		[Display(Name="Calculation item ID")]
		public long? CalculationItemID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Opening ca")]
		public decimal OpeningCA { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Fco pening ca")]
		public decimal FCOpeningCA { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Opening tb")]
		public decimal OpeningTB { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Fco pening tb")]
		public decimal FCOpeningTB { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Opening rate")]
		public decimal OpeningRate { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Is non monetary")]
		public bool IsNonMonetary { get; set; }
	
		public CalculationGroup CalculationGroup { get; set; }
		public CalculationItem CalculationItem { get; set; }
		public TaxYear TaxYear { get; set; }
		
		
		/// <summary>
		/// Total book opening temporary differences.
		/// </summary>
		public decimal OpeningTD
		{
			get
			{
				// Example: OpeningTB 1000 and OpeningCA 800 give 200; the result goes negative
				// whenever OpeningCA exceeds OpeningTB.
				return OpeningTB - OpeningCA;
			}
		}
		/// <summary>
		/// Total fc book opening temporary differences.
		/// </summary>
		public decimal FCOpeningTD
		{
			get
			{
				return FCOpeningTB - FCOpeningCA;
			}
		}
		/// <summary>
		/// Total opening deferred taxes from temporary differences.
		/// </summary>
		public decimal OpeningDT
		{
			get
			{
				// OpeningRate is treated as a percent: OpeningTD 200 at OpeningRate 28 gives 200 *
				// 28 / 100 = 56. No rounding is applied, and a zero rate gives zero.
				return (OpeningTD * OpeningRate) / 100;
			}
		}
		/// <summary>
		/// Total fc opening deferred taxes from temporary differences.
		/// </summary>
		public decimal FCOpeningDT
		{
			get
			{
				// Uses the same OpeningRate as OpeningDT, since there is no separate FC rate on
				// this row.
				return (FCOpeningTD * OpeningRate) / 100;
			}
		}

		/// <summary>
		/// Get a formatted string for DTC opening balance.
		/// </summary>
		public override string ToString()
		{
			// InvariantCulture fixes the decimal separator whatever the thread culture is, and the
			// FC figures are left out of the text.
			string result = string.Format(CultureInfo.InvariantCulture, "(O: {0} | {1} | {2} | {3}% | {4})", OpeningCA, OpeningTB, OpeningTD, OpeningRate, OpeningDT);
			return result;
		}
	}
}
