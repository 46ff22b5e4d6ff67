/*
 * Holds the header record with the state, tax period end date, estimated tax payable and the users
 * at each review and approval step. It passes a fixed key to the base constructor and renders
 * itself as state name and amount.
 */
using System;
using RenveFen.Utilities;

namespace RenveFen.Data {
	#region ***** ProvHeader *****
	public class ProvHeader : XmlObject  {
		#region Fields
		public int ID;
		public bool Editable;
		public int StateID;
		public string StateName;
		public DateTime? TaxPeriodEndDate;
		public int Sequence;
		public int? GroupID;
		public decimal EstimatedTaxPayable;
		public string CreatingUser;
		public string ReviewRequestedUser;
		public string ReviewedUser;
		public string ApprovalRequestedUser;
		public string ApprovalUser;
		public int OpenReviewComments;
		public string StateRollbackByName;
		#endregion Fields

		#region Constructor
		public ProvHeader() : base("provHdr") {
		}
		#endregion Constructor

		#region Methods
		/// <summary>
		/// Gives "StateName : EstimatedTaxPayable", so "Draft" and 1250.50 give "Draft : 1250.50",
		/// and a null StateName gives " : 1250.50".
		/// </summary>
		public override string ToString() {
			return string.Format("{0} : {1}", StateName, EstimatedTaxPayable);
		}
		#endregion Methods
	}
	#endregion ProvHeader

}
