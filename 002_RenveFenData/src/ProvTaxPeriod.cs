/*
 * Holds one tax period with its start, payment and display dates, a percentage, and an optional
 * penalty range with its flag. It passes a fixed key to the base constructor.
 */
using System;
using System.Data.Common;
using RenveFen.Utilities;

namespace RenveFen.Data {
	#region ***** ProvTaxPeriod *****
	public class ProvTaxPeriod : XmlObject {
		#region Fields
		public int ID;
		public string Description;
		public DateTime StartDate;
		public DateTime PaymentDate;
	    public DateTime DisplayDate;
		public decimal Percentage;
		public bool HasUnderestimatePenalty;
		public decimal? PenaltyRange;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ProvTaxPeriod() : base("provTaxPer") {
		}
		#endregion Constructor

		#region Methods
		/// <summary>
		/// Returns Description unchanged, so the result is null when no description has been set.
		/// </summary>
		public override String ToString() {
			return Description;
		}
		#endregion Methods
	}
	#endregion ProvTaxPeriod

}
