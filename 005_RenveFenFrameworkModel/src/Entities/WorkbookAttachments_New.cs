/*
 * Stores an attachment file whose bytes are required, with a file name and up to 20 hash bytes;
 * the constructor starts its collection of workbook links empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
		public class WorkbookAttachments_New
		{
			public WorkbookAttachments_New()
			{
				this.WorkbookAttachmentToWorkbook = new List<WorkbookAttachmentToWorkbook>();
			}

			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="Id")]
			public int Id { get; set; }

			/// <summary>
			/// Unlike WorkbookAttachments.FileData this is required, yet an empty array still
			/// passes.
			/// </summary>
			[Required]
			[Display(Name="File data")]
			public byte[] FileData { get; set; }

			[MaxLength(150)]
			[StringLength(150)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="File name")]
			public string FileName { get; set; }

			[MaxLength(20)]
			[Display(Name="Hash")]
			public byte[] Hash { get; set; }




			public ICollection<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get; set; }
		}
}
