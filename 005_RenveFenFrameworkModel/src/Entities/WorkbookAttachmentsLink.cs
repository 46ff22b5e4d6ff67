/*
 * Links a workbook to an attachment by a string AttachmentID, which shares the 40-character limit
 * of WorkbookAttachments.ID, and records who added it and when.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
	public class WorkbookAttachmentsLink
	{
		[Required]
		[Display(Name="System ID")]
		public int SystemID { get; set; }
    
		[Required]
		[Display(Name="Workbook ID")]
		public int WorkbookID { get; set; }
    
		[MaxLength(40)]
		[StringLength(40)]
		[Required(AllowEmptyStrings=true)]
		[Display(Name="Attachment ID")]
		public string AttachmentID { get; set; }
    
		/// <summary>
		/// The adding user is kept as text of up to 150 characters, not as an integer user ID.
		/// </summary>
		[MaxLength(150)]
		[StringLength(150)]
		[Display(Name="Added by user")]
		public string AddedByUser { get; set; }
    
		[Display(Name="Date added")]
		public DateTime? DateAdded { get; set; }
    
		} 
}
