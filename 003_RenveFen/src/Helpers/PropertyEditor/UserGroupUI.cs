/*
 * Presents a user group to a property editor. The UserGroup constructor copies the group's ID and
 * name. The ID is hidden and read-only, so only the name shows for editing, under Details.
 */
using System;
using System.ComponentModel;

using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using Serilog;

namespace RenveFen.Helpers.PropertyEditor
{
    public class UserGroupUI
    {
        private int _usergroupid;
        private string _usergroupname;

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("User Group ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int UserGroupID { 
			get => this._usergroupid;
			set => this._usergroupid = value;
		}

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("User Group Name")]
        public string UserGroupName { 
			get => this._usergroupname;
			set => this._usergroupname = value;
		}

        public UserGroupUI()
        {
            // The name starts empty rather than null.
            UserGroupName = String.Empty;
        }

		public UserGroupUI(UserGroup group)
		{
            // This empty value is set first and then replaced below by the group's name.
            UserGroupName = String.Empty;

            UserGroupID = group.ID;
            UserGroupName = group.Name;
        }

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(UserGroupUI));

    }
}
