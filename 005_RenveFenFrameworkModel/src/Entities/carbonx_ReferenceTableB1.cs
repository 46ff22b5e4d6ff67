using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using RenveFen.Data.DTO.CarbonX;
using Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;


namespace RenveFen.Framework.Model.Entities
{
	/// <summary>
	/// Represents a row in the Reference Table B1, containing emission factors or fuel properties.
	/// </summary>
	public class carbonx_ReferenceTableB1 : RenveFen.Framework.Model.Custom.CarbonX.IReferenceTableItem
	{
		/// <summary>
		/// One logger shared by every instance, used only to trace EmptyValues.
		/// </summary>
		private static Tracer.Serilog.Adapters.LoggerAdapter log = Logger.GetLogger(typeof(carbonx_ReferenceTableB1));

		public carbonx_ReferenceTableB1()
		{
			// Default constructor
		}

		/// <summary>
		/// IPCC code (ej: 1.A.1, 1.B.2.b.ii)
		/// </summary>
		[MaxLength(100)]
		[StringLength(100)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Ipccc ode")]
		public string IPCCCode { get; set; }

		/// <summary>
		/// Source category or activity (ej: Fuel type, process step description)
		/// </summary>
		[MaxLength(100)]
		[StringLength(100)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Source category activity")]
		public string SourceCategoryActivity { get; set; }

		/// <summary>
		/// Gas type
		/// </summary>
		[Required]
		[Display(Name = "Gas type")]
		public int GasType { get; set; }

		/// <summary>
		/// General value (can be NCV, emission factor, or mass percent)
		/// </summary>
		[Required]
		[Display(Name = "Value")]
		public decimal Value { get; set; }

		/// <summary>
		/// “No Data” flag
		/// </summary>
		[Display(Name = "No data")]
		public bool? NoData { get; set; }

		/// <summary>
		/// “Not Applicable” flag
		/// </summary>
		[Display(Name = "Not applicable")]
		public bool? NotApplicable { get; set; }

		/// <summary>
		/// Units used for the calculation (ej. kg/TJ, t/TJ)
		/// </summary>
		[MaxLength(50)]
		[StringLength(50)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Units")]
		public string Units { get; set; }

		/// <summary>
		/// Primary Key
		/// </summary>
		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Id")]
		public int Id { get; set; }

		/// <summary>
		/// Calculation label this row belongs to
		/// </summary>
		[Required]
		[Display(Name = "Calculation label")]
		public CalculationLabel CalculationLabel { get; set; }

		/// <summary>
		/// Effective date from which the row is valid
		/// </summary>
		[Required]
		[Display(Name = "Effective date")]
		public DateTime EffectiveDate { get; set; }

		/// <summary>
		/// Builds a placeholder row with Value 0 and all strings null, so it would fail the
		/// Required string checks if validated or saved.
		/// </summary>
		public static carbonx_ReferenceTableB1 EmptyValues()
		{
			// The trace scope closes when the using block ends, after the object has been built
			// and returned.
			using (log.AutoTrace())
			{
				return new carbonx_ReferenceTableB1()
				{
					Value = 0

				};
			}
		}
	}
}
