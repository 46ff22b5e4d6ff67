/*
 * Records one save action on a workbook: which workbook, when and by which user, plus an unbounded
 * text data block; the date and the user are both nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
	public class WorkbookActionLog
	{
		[Required]
		[Display(Name="Id")]
		public int ID { get; set; }
    
		[Required]
		[Display(Name="Workbook ID")]
		public int WorkbookID { get; set; }
    
		[Display(Name="Date saved")]
		public DateTime? DateSaved { get; set; }
    
		[Display(Name="Saved by user")]
		public int? SavedByUser { get; set; }
    
		[Display(Name="Data block")]
		public string DataBlock { get; set; }
    
		} 
}
