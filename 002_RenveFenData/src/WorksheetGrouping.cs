/*
 * Stores a grouping name with OBCell and CBCell strings, passing "wksGrp" to XmlObject.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
	public class WorksheetGrouping : XmlObject
	{
		public int ID;
		public string GroupingName;
		public string OBCell;
		public string CBCell;

		public WorksheetGrouping() : base("wksGrp") { }
	}
}
