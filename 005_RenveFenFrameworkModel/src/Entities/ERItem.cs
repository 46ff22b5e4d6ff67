namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.Globalization;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class ERItem : ModifiedFieldsWithActiveBaseObject
	{
		public ERItem()
		{
			// Both dates default to the current moment, including the time of day.
			this.StartDate = DateTime.Now;
			this.EndDate = DateTime.Now;
			this.SwapOpening = false;
			this.SwapAverage = false;
			this.SwapClosing = false;
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Eri tem ID")]
		public long ERItemID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Erh eader ID")]
		public int ERHeaderID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Start date")]
		public System.DateTime StartDate { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="End date")]
		public System.DateTime EndDate { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Opening rate")]
		public decimal OpeningRate { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Swap opening")]
		public bool SwapOpening { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Average rate")]
		public decimal AverageRate { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Swap average")]
		public bool SwapAverage { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Closing rate")]
		public decimal ClosingRate { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Swap closing")]
		public bool SwapClosing { get; set; }
	
		public ERHeader ERHeader { get; set; }
		
		/// <summary>
		/// Get a formatted string for display.
		/// </summary>
		public override string ToString()
		{
			// The date formats carry no provider, so month names follow the current culture. "(S)"
			// marks each rate whose swap flag is set.
			string result = string.Format(CultureInfo.InvariantCulture,
				"{0} - {1}: O={2}{3} A={4}{5} C={6}{7}",
				StartDate.ToString("d-MMM-yyyy"),
				EndDate.ToString("d-MMM-yyyy"),
				OpeningRate,
				(SwapOpening) ? "(S)" : string.Empty,
				AverageRate,
				(SwapAverage) ? "(S)" : string.Empty,
				ClosingRate,
				(SwapClosing) ? "(S)" : string.Empty);
			return result;
		}
		/// <summary>
		/// Get a blank placeholder of some sort, for when we cannot find a rate or something.
		/// </summary>
		public static ERItem Blank()
		{
			// ERHeaderID -1 ties the row to no header, and rates of 1 make both multiply and
			// divide return the input value.
			ERItem result = new ERItem { ERHeaderID = -1, StartDate = RenveFen.Data.Company.MIN_DATE, EndDate = RenveFen.Data.Company.MIN_DATE, OpeningRate = 1, AverageRate = 1, ClosingRate = 1 };
			return result;
		}
		/// <summary>
		/// At Opening Rate.
		/// </summary>
		public decimal AtOpeningRate(decimal value, bool swapRate)
		{
			decimal result;
			// With OpeningRate 2 and value 100: if both flags match, the result is 100 / 2 = 50;
			// if exactly one is true, it is 100 * 2 = 200.
			if (SwapOpening ^ swapRate)
			{ result = value * OpeningRate; } else
			{ if (OpeningRate == decimal.Zero) { result = decimal.Zero; } else { result = value / OpeningRate; } }
			return result;
		}
		/// <summary>
		/// At Average Rate.
		/// </summary>
		public decimal AtAverageRate(decimal value, bool swapRate, bool hyperInflationary)
		{
			decimal result;
			// When hyperInflationary is true, the closing rate and SwapClosing are used, so the
			// result equals AtClosingRate.
			if (!hyperInflationary)
			{ if (SwapAverage ^ swapRate) { result = value * AverageRate; } else { if (AverageRate == decimal.Zero) { result = decimal.Zero; } else { result = value / AverageRate; } } } else
			{ if (SwapClosing ^ swapRate) { result = value * ClosingRate; } else { if (ClosingRate == decimal.Zero) { result = decimal.Zero; } else { result = value / ClosingRate; } } }
			return result;
		}
		/// <summary>
		/// At Closing Rate.
		/// </summary>
		public decimal AtClosingRate(decimal value, bool swapRate)
		{
			decimal result;
			if (SwapClosing ^ swapRate)
			{ result = value * ClosingRate; } else
			{ if (ClosingRate == decimal.Zero) { result = decimal.Zero; } else { result = value / ClosingRate; } }
			return result;
		}
	}
}
