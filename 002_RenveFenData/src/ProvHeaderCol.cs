/*
 * Holds one column entry with an ID, a sequence number and a description, and renders itself as
 * sequence and description.
 */
using System.Data.Common;
using RenveFen.Utilities;

namespace RenveFen.Data {
	#region ***** ProvHeaderCol *****
	public class ProvHeaderCol : XmlObject  {
		#region Fields
		public int ID;
		public int Sequence;
		public string Description;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ProvHeaderCol() : base("provHdrCol") {
		}
		#endregion Constructor

		#region Methods
		/// <summary>
		/// No spaces around the colon, so Sequence 3 with Description "Tax" gives "3:Tax", and a
		/// null Description gives "3:".
		/// </summary>
		public override string ToString() {
			return string.Format("{0}:{1}", Sequence, Description);
		}
		#endregion Methods
	}
	#endregion ProvHeaderCol

}
