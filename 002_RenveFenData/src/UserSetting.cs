/*
 * Holds per-user setting fields, where the default group ID may be null; passes "usrSet" to
 * XmlObject.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
	public class UserSetting : XmlObject
	{
		public int ID;
		public int UserID;
		public string UserName;
		public string CalculationDisplayMode;
		public int? DefaultUserGroupID;
		public string DefaultUserGroup;

		public UserSetting() : base("usrSet") { }
	}
}
