/*
 * Exposes a user group as a flat object whose System.ComponentModel attributes place its ID and
 * name under "Details" for a property editor. The UserGroup constructor copies both values in, and
 * the parameterless one leaves zero and an empty name.
 */
using System.ComponentModel;

using RenveFen.Data;
using RenveFen.Tracer.Serilog;
using Adapters = global::RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.PropertyEditor
{
    public class UserGroupUI
    {
        private static Adapters.LoggerAdapter logger = Adapters.LogManagerAdapter.GetLogger(typeof(UserGroupUI));

        private int _usergroupid;
        /// <summary>
        /// The ID is hidden and read-only in the editor but still kept on the object.
        /// </summary>
        [Category("Details"), DisplayName("User Group ID"), Description("This is a required field."), Browsable(false), ReadOnly(true)]
        public int UserGroupID { get => _usergroupid; set => _usergroupid = value; }


        private string _usergroupname = string.Empty;
        [Category("Details"), DisplayName("User Group Name"), Description("This is a required field.")]
        public string UserGroupName { get => _usergroupname; set => _usergroupname = value; }

        public UserGroupUI() { }

        /// <summary>
        /// A null group throws at the first member access.
        /// </summary>
        public UserGroupUI(UserGroup group)
        {
            UserGroupID = group.ID;
            UserGroupName = group.Name;
        }
    }
}
