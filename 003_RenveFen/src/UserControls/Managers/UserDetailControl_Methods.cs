/*
 * Checks the user record being edited in the property grid, builds a User from it and posts it to
 * the server as an update. The record comes from the UserUI wrapped by the DynamicTypeDescriptor
 * in pgMain.SelectedObject. The Changes flag decides whether anything is sent and is cleared after
 * a successful post.
 */
namespace RenveFen.UserControls.Managers
{
    using Data;
    using Data.Grid;
    using Data.JsonSchemas;
    using DevExpress.XtraEditors;
    using Helpers;
    using Helpers.GridView;
    using Helpers.PropertyEditor;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using RenveFen.Helpers.Events;
    using RenveFen.UserControls.Base;
    using RenveFen.UserControls.JsonSchemaEditors;
    using RenveFen.Utilities;
    using RenveFen.Utilities.Xml;

    partial class UserDetailControl : StatusControl
    {
        /// <summary>
        /// Returns true when there is nothing to save or the post went through, and false when
        /// validation stops the save. btnSave_Click refreshes only on true, and pgMain_Validating
        /// keeps focus on false.
        /// </summary>
        protected override bool SaveChanges()
        {
            if (!Changes)
                return true;

            if (this.pgMain.SelectedObject == null)
                return true;

            // The selected object is always a DynamicTypeDescriptor wrapping a UserUI, as built by
            // GetUserUiObject, so Component yields the edited UserUI.
            var ui = (UserUI)(this.pgMain.SelectedObject as DynamicTypeDescriptor).Component;

            if (String.IsNullOrEmpty(ui.RoleList))
            {
                XtraMessageBox.Show(this, "Field 'Roles' is mandatory (No value Supplied)", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // A new record (UserID 0) with an empty password is rejected when AD is off, and false
            // keeps the unsaved edits.
            if (ui.UserID == 0 && String.IsNullOrEmpty(ui.Password))
            {
                // Allow no password when using AD
                if (Program.MainTCForm.UseAD)
                {
                    ui.Password = ui.FirstName;
                }
                else
                {
                    XtraMessageBox.Show(this, "Please supply a password for this user!", "Missing Password",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            var user = new User
            {
                ID = ui.UserID,
                UserName = ui.UserName.Trim(),
                FirstName = ui.FirstName.Trim(),
                LastName = ui.LastName.Trim(),
                Email = ui.EmailAddress.Trim(),
                Roles = ui.RoleList,
                CreatedByUserID = ui.UserID,
                DateCreated = ui.DateCreated,
                ModifiedByUserID = ui.ModifiedByUserID,
                DateModified = ui.DateModified,
                AdditionalData = ui.AdditionalData
            };

            // A password is encrypted and set only when one was entered; otherwise the User's
            // Password is left unset.
            if (!String.IsNullOrEmpty(ui.Password))
                user.Password = EncryptionHelper.Encrypt(ui.Password);

            var li = Utils.CreateLockInfo(Guid.Empty, "User", user.ID, "UsrMan", true);

            Utils.ServerPostCall<String>("Manager/UpdateUser",
                                         new Dictionary<String, Object> { { "User", user }, { "LockInfo", li } });

            // Changes is cleared only after the post returns; if the call throws, the flag stays
            // set and the exception reaches the caller.
            Changes = false;

            return true;
        }
    }
}
