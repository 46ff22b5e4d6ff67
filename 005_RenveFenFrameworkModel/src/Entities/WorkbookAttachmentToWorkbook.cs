/*
 * Join row linking one workbook to one attachment from WorkbookAttachments_New, each side required
 * and reachable through a navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
	public class WorkbookAttachmentToWorkbook
	{
		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name="Id")]
		public int Id { get; set; }
    
		/// <summary>
		/// Holds the workbook's key; unlike the attachment key below it carries no ForeignKey
		/// attribute.
		/// </summary>
		[Required]
		[Display(Name="Workbook ID")]
		public int WorkbookId { get; set; }
    
		/// <summary>
		/// The ForeignKey attribute pairs this key with the navigation below.
		/// </summary>
		[Required]
		[ForeignKey("WorkbookAttachments_New")]
		[Display(Name="Workbook attachment new ID")]
		public int WorkbookAttachment_NewId { get; set; }
    
		public Workbook Workbook { get; set; }
		public WorkbookAttachments_New WorkbookAttachments_New { get; set; }
		} 
}
