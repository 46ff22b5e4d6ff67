/*
 * Stores Value, VAValue and FCA amounts with an optional Description for one calculation group
 * within one calc header, with navigation properties to both parents.
 */
namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class DTFCA : ModifiedFieldsWithActiveBaseObject
	{
		public DTFCA()
		{
			// Setting this to zero matches the decimal default; Value and FCA get the same zero
			// from that default.
			this.VAValue = decimal.Zero;
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Dtfcaid")]
		public int DTFCAID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Calc header ID")]
		public int CalcHeaderID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Calculation group ID")]
		public int CalculationGroupID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Value")]
		public decimal Value { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Vav alue")]
		public decimal VAValue { get; set; }
	
		/// <summary>
		/// Description is the only field without Required, so it may stay null.
		/// </summary>
		[Display(Name="Description")]
		public string Description { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="FCA")]
		public decimal FCA { get; set; }
	
		public CalcHeader CalcHeader { get; set; }
		public CalculationGroup CalculationGroup { get; set; }
		
	}
}
