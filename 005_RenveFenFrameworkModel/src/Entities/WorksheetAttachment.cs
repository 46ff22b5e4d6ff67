/*
 * Stores a file attached to a calculation, identified by calculation type and ID with a Sequence
 * number, along with the file's bytes, its name and a defined name. The constructor defaults
 * CalculationType to "TP" and Sequence to 0, then sets creation data and Active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
		public class WorksheetAttachment : ModifiedFieldsWithActiveBaseObject
		{
			public WorksheetAttachment()
			{
				this.CalculationType = "TP";
				Sequence = 0;
				DateCreated = System.DateTime.Now;
				DateModified = System.DateTime.Now;
				Active = true;
			}
			/// <summary>
			/// The key is a long, unlike the int keys of the workbook entities.
			/// </summary>
			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="Worksheet attachment ID")]
			public long WorksheetAttachmentID { get; set; }

			[MaxLength(10)]
			[StringLength(10)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="Calculation type")]
			public string CalculationType { get; set; }

			[Required]
			[Display(Name="Calculation ID")]
			public int CalculationID { get; set; }

			[Required]
			[Display(Name="Sequence")]
			public int Sequence { get; set; }

			/// <summary>
			/// File names may run to 2048 characters, far longer than the 150 allowed on the
			/// workbook attachment entities.
			/// </summary>
			[MaxLength(2048)]
			[StringLength(2048)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="File name")]
			public string FileName { get; set; }

			[MaxLength(100)]
			[StringLength(100)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="Defined name")]
			public string DefinedName { get; set; }

			[Required]
			[Display(Name="Attachment")]
			public byte[] Attachment { get; set; }
		}
}
