/*
 * Groups ERItem rate rows under one pair of currencies, given by OriginCurrencyID and
 * DestinationCurrencyID, each with its own Currency navigation property.
 */
namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class ERHeader : ModifiedFieldsWithActiveBaseObject
	{
		public ERHeader()
		{
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
			// Creating the collection here lets callers add items to a new header without a null
			// check.
			this.ERItem = new List<ERItem>();
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Erh eader ID")]
		public int ERHeaderID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Origin currency ID")]
		public int OriginCurrencyID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Destination currency ID")]
		public int DestinationCurrencyID { get; set; }
	
		public ICollection<ERItem> ERItem { get; set; }
		public Currency DestinationCurrency { get; set; }
		public Currency OriginCurrency { get; set; }
		
	}
}
