/*
 * Links a calculation type and ID to an item type and ID at a worksheet row, with sign-change flag
 * and percentage; passes "wksMap" to XmlObject.
 */
using System;
using Newtonsoft.Json;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	public class WorksheetMapping : XmlObject
	{
		public long ID;
		public String CalculationType;
		public int CalculationID;
		public String ItemType;
		public long ItemID;
		public int WorksheetRow;
		public bool SignChange;
		public decimal Percentage;

		public WorksheetMapping() : base("wksMap") { }

	}
}
