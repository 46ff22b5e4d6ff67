/*
 * Pairs a view ID with a group ID, passing "viewGroupMapping" to XmlObject.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
	public class ViewGroupMapping : XmlObject
	{
		public int ViewId;
		public int GroupId;

		public ViewGroupMapping() : base("viewGroupMapping") { }
	}
}
