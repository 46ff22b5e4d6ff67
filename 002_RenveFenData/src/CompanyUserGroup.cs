using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of a relationship between a Company and a User Group.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class CompanyUserGroup : XmlObject
	{
		/// <summary>
		/// One record links a single company to a single user group by their identifiers, with
		/// "cmpUsrGrp" as its element name.
		/// </summary>
		public CompanyUserGroup()
		: base("cmpUsrGrp")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CompanyUserGroup));

		public int ID;

		public int CompanyID;

		public int UserGroupID;
	}
}
