/*
 * Describes a stored workbook owned by a company, holding the uploaded file bytes and a
 * calculation type and ID. The constructor defaults CalculationType to "TP", sets creation data
 * and Active, and starts both child collections empty so related rows can be attached before
 * saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
		public class Workbook : ModifiedFieldsWithActiveBaseObject
		{
			public Workbook()
			{
				this.CalculationType = "TP";
				DateCreated = System.DateTime.Now;
				DateModified = System.DateTime.Now;
				Active = true;

				this.IntegrationDefinition = new List<IntegrationDefinition>();
				this.WorkbookAttachmentToWorkbook = new List<WorkbookAttachmentToWorkbook>();
			}

			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="Workbook ID")]
			public int WorkbookID { get; set; }

			[Required]
			[Display(Name="Company ID")]
			public int CompanyID { get; set; }

			[MaxLength(10)]
			[StringLength(10)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="Calculation type")]
			public string CalculationType { get; set; }

			[Required]
			[Display(Name="Calculation ID")]
			public int CalculationID { get; set; }

			/// <summary>
			/// Required rejects only null, so an empty byte array still passes validation.
			/// </summary>
			[Required]
			[Display(Name="Original file")]
			public byte[] OriginalFile { get; set; }




			public ICollection<IntegrationDefinition> IntegrationDefinition { get; set; }
			public ICollection<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get; set; }
			public Company Company { get; set; } 
		}
}
