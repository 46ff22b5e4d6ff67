/*
 * Full company record that adds facilities, yearly records, an optional associated company and
 * database name, and year-end dates to the list fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NJsonSchema.Annotations;
using RenveFen.Utilities;

namespace RenveFen.Data.DTO.CarbonX {
	public class CompanyDto : CompanyForListDto {
		/// <summary>
		/// Two collections start empty so items can be added at once; FinancialYearEndDates is not
		/// created here and stays null until assigned.
		/// </summary>
		public CompanyDto() {
			Facilities = new List<FacilityDto>();
			CompanyYears = new List<CompanyYearDto>();
		}

		[Editable(false)]
		public ICollection<FacilityDto> Facilities { get; set; }

		public int? AssociatedCompanyId { get; set; }

		public string AssociatedDataBaseName { get; set; }

		[Editable(false)]
		[Display(AutoGenerateField = false)]
		[Browsable(false)]
		public ICollection<CompanyYearDto> CompanyYears { get; set; }

		[Browsable(false)]
		public ICollection<DateTime> FinancialYearEndDates { get; set; }
	}
}
