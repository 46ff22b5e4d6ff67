/*
 * Maps one item, named by ItemType and ItemID, to a worksheet row of a calculation, with a sign
 * flag and a percentage. The constructor defaults CalculationType to "TP", WorksheetRow to 0,
 * SignChange to false and Percentage to 100, then sets creation data and Active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
		public class WorksheetMapping : ModifiedFieldsWithActiveBaseObject
		{
			public WorksheetMapping()
			{
				this.CalculationType = "TP";
				WorksheetRow = 0;
				SignChange = false;
				Percentage = 100;
				DateCreated = System.DateTime.Now;
				DateModified = System.DateTime.Now;
				Active = true;
			}
			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="Worksheet mapping ID")]
			public long WorksheetMappingID { get; set; }

			[MaxLength(10)]
			[StringLength(10)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="Calculation type")]
			public string CalculationType { get; set; }

			[Required]
			[Display(Name="Calculation ID")]
			public int CalculationID { get; set; }

			[Required]
			[Display(Name="Worksheet row")]
			public int WorksheetRow { get; set; }

			[MaxLength(200)]
			[StringLength(200)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="Item type")]
			public string ItemType { get; set; }

			[Required]
			[Display(Name="Item ID")]
			public long ItemID { get; set; }

			[Required]
			[Display(Name="Sign change")]
			public bool SignChange { get; set; }

			/// <summary>
			/// Defaults to 100 in the constructor; nothing in this class bounds it between 0 and
			/// 100.
			/// </summary>
			[Required]
			[Display(Name="Percentage")]
			public decimal Percentage { get; set; }
		}
}
