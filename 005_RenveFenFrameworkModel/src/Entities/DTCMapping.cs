namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class DTCMapping : ModifiedFieldsWithActiveBaseObject
	{
		/// <summary>
		/// Creation and modification stamps use local time, and a new mapping starts active.
		/// </summary>
		public DTCMapping()
		{
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Dtcm apping ID")]
		public long DTCMappingID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Calc header ID")]
		public int CalcHeaderID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Dtci tem ID")]
		public long DTCItemID { get; set; }
	
		/// <summary>
		/// Each row ties one DTC item to one CTC item within a single calc header; neither side is
		/// nullable.
		/// </summary>
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Ctci tem ID")]
		public long CTCItemID { get; set; }
	
		[Display(Name="Ctc used ID")]
		public long? CTCUsedID { get; set; }
	
		[Display(Name="Balance")]
		public decimal? Balance { get; set; }
	
		/// <summary>
		/// Set on a mapping that is about to be removed from the context, so code still holding it can tell; not stored.
		/// </summary>
		[NotMapped]
		public bool PendingDeletion { get; set; }
	
		public CalcHeader CalcHeader { get; set; }
		public CTCItem CTCItem { get; set; }
		public DTCItem DTCItem { get; set; }
		
	}
}
