/*
 * Adds a version, an inserted-rows string and a compared version to MergedReport, passing a fixed
 * key to the base constructor.
 */
using System;
using RenveFen.Utilities;

namespace RenveFen.Data {
	#region ***** TrialBalance *****
	public class TrialBalance : MergedReport {
		#region Fields
		public int Version;
		public string InsertedRows;
		public int ComparedVersion;
		#endregion Fields

		#region Constructor
		public TrialBalance() : base("triBal") {
		}
		#endregion Constructor
	}
	#endregion TrialBalance

}
