/*
 * Holds a long ID, calculation type and ID, defined name, file name and sequence; passes "wksAtt"
 * to XmlObject.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
	public class WorksheetAttachment : XmlObject
	{
		public long ID;
		public string CalculationType;
		public int CalculationID;
		public string DefinedName;
		public string FileName;
		public int Sequence;

		public WorksheetAttachment() : base("wksAtt") { }
	}
}
