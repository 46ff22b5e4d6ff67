/*
 * Links a calculation, named by CalculationType and CalculationID, to an item, named by ItemType
 * and ItemID, under a Guid key.
 */
namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class ExcelMeta : ModifiedFieldsWithActiveBaseObject
	{
		public ExcelMeta()
		{
			// The key is generated in the constructor, so each new instance has an identity before
			// it is saved.
			this.ExcelMetaID = Guid.NewGuid();
			// An empty ItemType passes validation because empty strings are allowed.
			// CalculationType starts null, so it must be set before Required accepts it.
			this.ItemType = "";
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Excel meta ID")]
		public System.Guid ExcelMetaID { get; set; }
	
		[StringLength(10)]
		[Required(AllowEmptyStrings=true)]
		[Display(Name="Calculation type")]
		[MaxLength(10)]
		public string CalculationType { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Calculation ID")]
		public int CalculationID { get; set; }
	
		[StringLength(50)]
		[Required(AllowEmptyStrings=true)]
		[Display(Name="Item type")]
		[MaxLength(50)]
		public string ItemType { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Item ID")]
		public long ItemID { get; set; }
		
	}
}
