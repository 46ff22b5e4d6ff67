/*
 * Holds the previous-period comparison flags and a version string. VersionList parses that string
 * lazily and caches the result until TBVersions changes.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Utilities;

namespace RenveFen.Data {
	#region ***** TBVersionInfo *****
	public class TBVersionInfo : XmlObject  {
		#region Fields
		public string PreviousPeriodDescription;
		public bool CanCompareToPreviousPeriod;
		public bool IsPreviousPeriodTBDifferent;
		public string TBVersions;
		string _PreviousVersionsString;
		List<int> _VersionList;
		#endregion Fields

		#region Properties
		public List<int> VersionList {
			get {
				// The cache is rebuilt only when TBVersions differs by value from the string last
				// parsed, so repeated reads skip parsing.
				if(TBVersions != this._PreviousVersionsString) {
					this._PreviousVersionsString = TBVersions;
					// Sorts the parsed integers highest first, so parsed values 1, 3, 2 become 3,
					// 2, 1. The same list instance is returned until TBVersions changes.
					_VersionList = MiscUtils.ParseIntSequenceString(TBVersions).OrderByDescending(x => x).ToList();
				}
				return _VersionList; 
			}
		}
		#endregion Properties

		#region Constructor
		public TBVersionInfo() : base("tbvInf") {
		}
		#endregion Constructor
	}
	#endregion TBVersionInfo

}
