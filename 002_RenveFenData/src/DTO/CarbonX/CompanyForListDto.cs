/*
 * Name and division flag of a company, tagged for grouping by IsDivision through a custom
 * formatter.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NJsonSchema.Annotations;
using RenveFen.Utilities;

namespace RenveFen.Data.DTO.CarbonX {
	[GroupBy("IsDivision", typeof(CompanyForListDtoGroupByFormatter))]
	public class CompanyForListDto : DtoBase {
		[Display]
		public string Name { get; set; }

		[Display(Name = "Is a division", AutoGenerateField = true)]
		public bool IsDivision { get; set; }

		/// <summary>
		/// A shallow copy is enough here, since the only fields are a string and a bool.
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
