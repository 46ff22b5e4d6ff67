/*
 * Describes one worksheet cell: its location, name, numeric value and invalid flag, plus lookup
 * key, the sheets and columns for key and value, and whether the lookup was found; passes "wksCel"
 * to XmlObject.
 */
using Newtonsoft.Json;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	public class WorksheetCell : XmlObject
	{
		public int ID;
		public string SheetLocation;
		public string LocationName;
		public bool IsInvalid;
		public double Value;
		public bool IsLookup;
		public string LookupKey;
		public string LookupSheetForKey;
		public string LookupColumnForKey;
		public string LookupSheetForValue;
		public string LookupColumnForValue;
		public bool LookupWasFound;
		public string Metadata;

		public WorksheetCell() : base("wksCel") { }
	}
}
