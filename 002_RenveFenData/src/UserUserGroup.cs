using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of the XML formatted relationship between a User
	///     and User Groups.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class UserUserGroup : XmlObject
	{
		/// <summary>
		/// One record links a single user to a single user group by identifiers, with "usrUsrGrp"
		/// as its element name.
		/// </summary>
		public UserUserGroup()
		: base("usrUsrGrp")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(UserUserGroup));

		public int ID;

		public int UserID;

		public int UserGroupID;
	}
}
