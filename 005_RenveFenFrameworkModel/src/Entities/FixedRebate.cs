/*
 * Holds a rebate Percentage for one calculation item within one calc header, with navigation
 * properties to both.
 */
namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class FixedRebate : ModifiedFieldsWithActiveBaseObject
	{
		public FixedRebate()
		{
			// New rows start at 100 rather than at the decimal default of zero.
			this.Percentage = 100M;
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Fixed rebate ID")]
		public int FixedRebateID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Calc header ID")]
		public int CalcHeaderID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Calculation item ID")]
		public long CalculationItemID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Percentage")]
		public decimal Percentage { get; set; }
	
		public CalcHeader CalcHeader { get; set; }
		public CalculationItem CalculationItem { get; set; }
		
	}
}
