#region Imports

using RenveFen.Tracer.Serilog.Attributes;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraPrinting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.EventManager;
using static RenveFen.Client.Helpers.EventManager.RenveFenEvents;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.JsonSchemaEditors;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Enumerations;
using RenveFen.Data.Grid;
using RenveFen.Data.JsonSchemas;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Xml;
using Control = System.Windows.Forms.Control;

#endregion

namespace RenveFen.Client.UserControls.Managers
{
	[LogAspect(InitialTracingLevel = InitialTracingLevel.DeveloperDefaults)]
	public partial class UserDetailControl : StatusControl
	{
		#region Properties

		private readonly IRestClient _restClient = RestClient.Instance;
		private List<UserAuthenticationStatus> _allUserAuthenticationStatuses = new List<UserAuthenticationStatus>();
		private List<User> _users = new List<User>();
		private bool _authenticationProvidersInitialized = false;
		private JsonSchemaStoreData _jsonSchemaStoreData;

		public override string Title => "Users";

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public UserDetailControl()
		{
			InitializeComponent();
			dgvMain.OverideCellSkinButtons = true;
			ToggleNumOpVisibility(true);
		}

		#endregion

		#region Form Events

		/// <summary>
		/// Handle when the UserControl loads
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			try
			{
				base.OnLoad(e);

				// Load data
				DoRefresh();

				btnAddNew.Enabled = true;

				#region Load lists

				// Load the roles
				XPathDocument xpathDoc = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Manager/GetRoleListXML", null)));
				// Fills the role filter. The first entry is an empty string, which means no role
				// filter.
				List<string> roles = XmlHelpers.ParseAndCreateListFromXML<Role>(xpathDoc.CreateNavigator(), "rl").Select(r => r.Value).ToList();
				ddlSearchRoles.Items.Clear();
				ddlSearchRoles.Items.Add(string.Empty);
				foreach (string role in roles)
				{
					ddlSearchRoles.Items.Add(role);
				}
				#endregion
				SetAuthProviders();
				// Each linked-provider event reloads the whole screen. The subscription is removed
				// in OnClose.
				RenveFenEventManager.Subscribe<AuthenticationProviderLinkedEvent>(UserAuthenticationLinked);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// This function is called when an authentication provider is linked.
		/// When that happens we need to refresh
		/// </summary>
		/// <param name="authProviderLinked"></param>
		private void UserAuthenticationLinked(AuthenticationProviderLinkedEvent authProviderLinked)
		{
			DoRefresh();
		}

		/// <summary>
		/// Check whether this window can be brought in front of a new window, and if it should be
		/// </summary>
		/// <param name="matchList"></param>
		/// <returns></returns>
		public override bool CanBringToFront(Dictionary<string, string> matchList)
		{
			bool result = base.CanBringToFront(matchList);

			try
			{
				// Quit function if already found
				if (result == false)
				{
					// Lets a request for the UserManager window reuse this open screen instead of
					// opening another.
					if ((matchList != null)
						&& matchList.ContainsKey("RequestedWindowType")
						&& matchList["RequestedWindowType"] == "UserManager")
					{
						result = true;
					}
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}

			return result;
		}

		/// <summary>
		/// Refresh the form with a certain call back
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
		{
			try
			{
				base.RefreshForm(sender, e);

				// Check to update form
				bool refresh = false;
				if (e.Objects != null)
				{
					// A refresh with no Window key applies to every window. Otherwise only the
					// UserManager window reloads.
					if (e.Objects.ContainsKey("Window") == false || e.Objects["Window"] == "UserManager")
					{
						refresh = true;
					}
				}

				if (refresh == true)
				{
					DoRefresh();
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		#endregion

		#region Functions

		/// <summary>
		/// Refresh data on the form
		/// </summary>
		public override void DoRefresh()
		{
			// Reset flags
			Changes = false;

			// Load data
			LoadLists();

			PopulateGrid();

			base.DoRefresh();
		}

		/// <summary>
		/// Save changes to the record
		/// </summary>
		/// <returns></returns>
		protected override bool SaveChanges()
		{
			var result = true;

			if (Changes)
			{
				if (pgMain.SelectedObject != null)
				{
					UserUI ui = (UserUI)(pgMain.SelectedObject as DynamicTypeDescriptor).Component;

					// Check the role
					if (string.IsNullOrEmpty(ui.RoleList) == true)
					{
						XtraMessageBox.Show(this, "Field 'Roles' is mandatory (No value Supplied)", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						result = false;
					}
					else
					{
						// Built from the three Allow flags on the form. For example, allowing
						// RenveFen and EntraId gives RenveFen | EntraId.
						AuthenticationProviderFlags newAuthes = ParseAllowedAuthenticationsAsFlag(ui);

						var userAuthenticationFlagsAndRoles = new UserAuthenticationFlagsAndRoles
						{
							UserId = ui.UserID,
							NewAuthenticationProviderFlags = newAuthes,
							NewUserRoles = ui.RoleList.Split(',').ToList()
						};

						// New users (ID 0) have no stored rights yet, so only existing users are
						// checked against the server before their sign-in rights or roles change.
						if (ui.UserID != 0)
						{
							var canFlagChange = AsyncExtensions.RunSynchronously(() => CanUserAuthFlagBeChanged(userAuthenticationFlagsAndRoles));

							if (canFlagChange == false)
							{
								XtraMessageBox.Show(this, "Cannot remove authentication rights from this user as no other User Admin will be able to log in", "Authentication Rights Issue", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								return false;
							}
						}

						// A new user with no password can only be saved when directory sign-in is
						// in use or an external key is set. In that case the first name fills the
						// password and the RenveFen flag is dropped.
						if (ui.UserID == 0 && string.IsNullOrEmpty(ui.Password) == true)
						{
							// if the program is set the login via AD or the user is linked to an AD account, draw in some ex-data
							if (Program.MainTCForm.UseAD || !string.IsNullOrWhiteSpace(ui.ActiveDirectoryAlternativeKey) || !string.IsNullOrWhiteSpace(ui.EntraIdAlternativeKey))
							{
								ui.Password = ui.FirstName;
								ui.AllowRenveFenAuthentication = false;
								// This clears the RenveFen flag and keeps the other
								// providers the user chose.
								newAuthes &= ~AuthenticationProviderFlags.RenveFen; // remove renvefen authentication
							}
							else
							{
								XtraMessageBox.Show(this, "Please supply a password for this user!", "Missing Password", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								return false;
							}
						}

						var usr = new User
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
							AdditionalData = ui.AdditionalData,
							AllowedAuthentication = newAuthes
						};

						User user = usr;
						if (!string.IsNullOrEmpty(ui.Password))
						{
							user.Password = EncryptionHelper.Encrypt(ui.Password);
						}

						var lockInfo = Utils.CreateLockInfo(Guid.Empty, "User", user.ID, "UsrMan", true);

						var args = new Dictionary<string, object>
						{
							{"User", user},
							{"LockInfo", lockInfo}
						};

						//Update User
						var theResult = Utils.ServerPostCall<User>("Manager/UpdateUser", args);

						// The server assigns the ID for a new user, so it is copied back before
						// the external keys are saved against that ID.
						if (ui.UserID == 0)
						{
							user.ID = theResult.ID;
							ui.UserID = theResult.ID;
						}

						// Both providers are always sent, blank keys included. SaveAlternativeKeys
						// treats each blank key as an unlink.
						var alternativeAuthKeys = new UserAlternativeAuthenticationKeys
						{
							UserId = user.ID,
							AlternativeAuthenticationKeys = new List<AlternativeAuthenticationKey>
							{
								new AlternativeAuthenticationKey
								{
									AuthenticationProvider = AuthenticationProviders.EntraID,
									AlternativeKey = ui.EntraIdAlternativeKey
								},
								new AlternativeAuthenticationKey
								{
									AuthenticationProvider = AuthenticationProviders.ActiveDirectory,
									AlternativeKey = ui.ActiveDirectoryAlternativeKey
								}
							}
						};

						AsyncExtensions.RunSynchronously(() => SaveAlternativeKeys(alternativeAuthKeys));

						Changes = false;
						result = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Create a flag that is the sum of the selected authentication providers
		/// </summary>
		/// <returns></returns>
		private AuthenticationProviderFlags ParseAllowedAuthenticationsAsFlag(UserUI ui)
		{
			var newAuthes = AuthenticationProviderFlags.None;
			if (ui.AllowRenveFenAuthentication)
			{
				newAuthes |= AuthenticationProviderFlags.RenveFen;
			}

			if (ui.AllowActiveDirectoryAuthentication)
			{
				newAuthes |= AuthenticationProviderFlags.ActiveDirectory;
			}

			if (ui.AllowEntraIdAuthentication)
			{
				newAuthes |= AuthenticationProviderFlags.EntraID;
			}

			return newAuthes;
		}

		/// <summary>
		/// Save alternative authentication keys
		/// </summary>
		/// <param name="userAlternativeAuthenticationKeys"></param>
		/// <returns></returns>
		private async Task SaveAlternativeKeys(UserAlternativeAuthenticationKeys userAlternativeAuthenticationKeys)
		{
			var requestHeader = _restClient.NewRenveFenRequestHeaders();

			requestHeader.UserId = Program.InstanceToken.CurrentUserID;

			await _restClient.PostAsync("AuthenticationProviders/SetAlternativeAuthenticationKeysForUser", userAlternativeAuthenticationKeys, requestHeader);

			// Each provider whose key is empty or whitespace is reported as unlinked, so listeners
			// can refresh.
			var authProvidersUnlinked = userAlternativeAuthenticationKeys.AlternativeAuthenticationKeys.Where(x => string.IsNullOrWhiteSpace(x.AlternativeKey)).Select(x => x.AuthenticationProvider).ToList();

			RenveFenEventManager.Publish(new AuthenticationProviderUnlinkedEvent { UnlinkedAuthenticationProviders = authProvidersUnlinked });
		}

		/// <summary>
		/// Checks to see if users authentication provider Flag is able to be changed or not
		/// </summary>
		/// <param name="userAuthenticationFlagsAndRoles"></param>
		/// <returns></returns>
		private async Task<bool> CanUserAuthFlagBeChanged(UserAuthenticationFlagsAndRoles userAuthenticationFlagsAndRoles)
		{
			RenveFenRequestHeaders requestHeader = _restClient.NewRenveFenRequestHeaders();
			requestHeader.UserId = Program.InstanceToken.CurrentUserID;

			return await _restClient.PostAsync<bool>("AuthenticationProviders/CanUserAuthFlagBeChanged", userAuthenticationFlagsAndRoles, requestHeader);
		}

		/// <summary>
		/// Load all the forms data from the database
		/// </summary>
		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
			var storedData = base.ProcessUpdateLocalData(data);

			storedData["SchemaData"] = XmlHelpers.ParseAndCreateFromXML<SchemaData>(data, null);

			return storedData;
		}

		/// <summary>
		/// Parse all the rows received from the load data call
		/// </summary>
		protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
		{
			var rowData = base.ProcessRowLocalData(rowIndex, data);

			if (data != null)
			{
				rowData["User"] = XmlHelpers.ParseAndCreateFromXML<User>(data, null);
				rowData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);
			}

			return rowData;
		}

		#endregion

		#region Load data

		/// <summary>
		/// Load and parse the Database Objects
		/// </summary>
		private void LoadLists()
		{
			#region Unit Tables

			// Parse and retrieve from XML recieved back from WebService
			ParseReceivedXML(Utils.ServerPostCall<string>("Manager/GetUserXML", null));

			// Retrieve Schema Definitions

			var schemaData = LocalData["SchemaData"] as SchemaData;
			// The schema comes from the SchemaData that the GetUserXML parse stored in LocalData,
			// so this must run after ParseReceivedXML.
			_jsonSchemaStoreData = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSchemaStoreData>(schemaData.EncodedSchemaData);

			#endregion

			#region Prepare mechanisms

			//Reset Search for Users
			txtSearch.Text = string.Empty;
			// Resetting the filters here means every DoRefresh shows all users again.
			ddlSearchRoles.SelectedItem = string.Empty;

			AsyncExtensions.RunSynchronously(() => LoadUserAuthenticationStatuses());

			#endregion
		}

		private async Task LoadUserAuthenticationStatuses()
		{
			try
			{
				// On failure the previous status list is kept and only a message is shown.
				_allUserAuthenticationStatuses = await _restClient.GetAsync<List<UserAuthenticationStatus>>("AuthenticationProviders/GetAllUserAuthenticationStatuses", _restClient.NewRenveFenRequestHeaders(),
					null);
			}
			catch (Exception)
			{
				XtraMessageBox.Show("Something went wrong with loading the authentication status of the users", "Error loading Authentication Status", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Populate the Grid with defined rows
		/// </summary>
		private void PopulateGrid()
		{
			// Redraws the grid from LocalData before filtering, so every search starts from the
			// full user list and not from the last filtered view.
			DrawGrid(dgvMain, true, false);

			_users.Clear();
			bool gridFilterFlag = false;

			foreach (DataGridViewRow row in dgvMain.Rows)
			{
				var gridRow = row.Tag as Row;
				if (gridRow == null)
				{
					// Skips only this row; later rows are still filtered and added to _users.
					continue;
				}

				User user = null;
				if (gridRow.LocalData.ContainsKey("User"))
				{
					user = gridRow.LocalData["User"] as User;
				}

				// Skips this row too, when it has no populated user.
				if (user == null || !user.IsPopulated)
				{
					continue;
				}

				_users.Add(user);

				// Tri-state result for this row: true shows it, false hides it, and null means no
				// filter applied so the row stays visible.
				bool? filter = null; //true = show, false = hide, null = show all
				// With both search text and a role chosen the match is an AND: the text must hit
				// user name, first or last name, and the user must also hold the role. Otherwise
				// the later block applies each filter alone.
				if (!string.IsNullOrEmpty(txtSearch.Text) && ddlSearchRoles.SelectedItem != null && !string.IsNullOrEmpty(ddlSearchRoles.SelectedItem.ToString()))
				{
					gridFilterFlag = true;
					//If both 'search' and role_dropdown are not empty then filter will be "and" filter

					List<string> userSearchFields = new List<string>
					{
						user.UserName.ToUpperInvariant(),
						user.FirstName.ToUpperInvariant(),
						user.LastName.ToUpperInvariant()
					};

					var request = txtSearch.Text.ToUpperInvariant();

					filter = userSearchFields.Any(str => str.Contains(request));

					if (filter == true)
					{
						var request1 = ddlSearchRoles.SelectedItem.ToString().ToLower(CultureInfo.InvariantCulture);
						string[] userRoleFields = user.RolesAsArray.Select(s => s.ToLower()).ToArray();
						filter = userRoleFields.Contains(request1);
					}
					else
					{
						filter = false;
					}
				}

				// When only one of text or role is set, that one decides. Once gridFilterFlag is
				// set by any row it stays set for the rest of the loop, so later rows skip this
				// block.
				if (gridFilterFlag == false) //must be 'OR' conditions
				{
					//Search Box
					if (!string.IsNullOrEmpty(txtSearch.Text))
					{
						List<string> userSearchFields = new List<string>
						{
							user.UserName.ToUpperInvariant(),
							user.FirstName.ToUpperInvariant(),
							user.LastName.ToUpperInvariant()
						};

						var request = txtSearch.Text.ToUpperInvariant();

						filter = userSearchFields.Any(str => str.Contains(request));
					}

					//Role Dropdown
					if (ddlSearchRoles.SelectedItem != null && !string.IsNullOrEmpty(ddlSearchRoles.SelectedItem.ToString()))
					{
						var request = ddlSearchRoles.SelectedItem.ToString().ToLower(CultureInfo.InvariantCulture);
						string[] userRoleFields = user.RolesAsArray.Select(s => s.ToLower()).ToArray();
						// This overwrites any result from the text search above, so when the role
						// is set the role match alone decides visibility here.
						filter = userRoleFields.Contains(request);
					}
				}

				//Visibility

				if (filter == null)
				{
					row.Visible = true;
				}
				else
				{
					row.Visible = (bool)filter;
				}
			}

			//Clear the current cell selection
			if (dgvMain.Rows.Count > 0)
			{
				// Clearing the current cell raises SelectionChanged, which empties the property
				// grid and disables Save and Delete until a row is picked.
				dgvMain.CurrentCell = null;
			}
			else
			{
				pgMain.SelectedObject = null;
			}

			gridFilterFlag = false;
		}

		/// <summary>
		/// Populate the selected record
		/// </summary>
		/// <param name="user"></param>
		private void PopulateObject(User user)
		{
			pgMain.SelectedObject = GetUserUiObject(user, _jsonSchemaStoreData);
		}

		private DynamicTypeDescriptor GetUserUiObject(User user = null, JsonSchemaStoreData jsonSchemaStoreData = null)
		{
			var newTypeDesc = new DynamicTypeDescriptor(typeof(UserUI));

			// With directory sign-in on, the Password property is hidden from the editor.
			if (Program.MainTCForm.UseAD)
			{
				newTypeDesc.RemoveProperty("Password");
			}

			return newTypeDesc.FromComponent(
			user == null ? new UserUI() : new UserUI(user, jsonSchemaStoreData, CreateUserAuthenticationStatusDictionary(user.ID)));
		}

		private Dictionary<AuthenticationProviders, UserAuthenticationStatus> CreateUserAuthenticationStatusDictionary(int userId)
		{
			var result = new Dictionary<AuthenticationProviders, UserAuthenticationStatus>();

			// A user with two statuses for the same provider would make Add throw.
			foreach (var status in _allUserAuthenticationStatuses.Where(x => x.UserId == userId))
			{
				result.Add(status.AuthenticationProvider, status);
			}

			return result;
		}

		#endregion

		#region Events

		/// <summary>
		/// Add new record to the grid
		/// </summary>
		private void btnAddNew_Click(object sender, EventArgs e)
		{
			try
			{
				pgMain.SelectedObject = GetUserUiObject();
				btnSave.Enabled = true;
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Save the record
		/// </summary>
		private void btnSave_Click(object sender, EventArgs e)
		{
			try
			{
				//if succesfully saved refresh
				if (SaveChanges() == true)
				{
					DoRefresh();
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Remove a record from the grid
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			try
			{
				var confirmation = XtraMessageBox.Show("Delete selected record?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (confirmation == DialogResult.Yes)
				{
					var row = dgvMain.CurrentRow.Tag as Row;
					if (row != null)
					{
						User db = null;
						if (row.LocalData.ContainsKey("User"))
						{
							db = row.LocalData["User"] as User;
						}

						if (db != null && db.IsPopulated)
						{
							// Matches on user name, so the signed-in account cannot be deleted
							// from this screen.
							if (Program.CurrentUser.UserName == db.UserName)
							{
								XtraMessageBox.Show("You cannot delete yourself.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							else
							{
								LockInfo linfo = Utils.CreateLockInfo(Guid.Empty, "User", db.ID, "UsrMan", true);

								Utils.ServerPostCall<string>("Manager/DeleteUser", new Dictionary<string, object>
								{
									{"UserID", db.ID},
									{"LockInfo", linfo}
								});
								DoRefresh();
								pgMain.SelectedObject = null;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Search for a user
		/// </summary>
		private void btnSearch_Click(object sender, EventArgs e)
		{
			try
			{
				PopulateGrid();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Selection of a different row in the grid
		/// </summary>
		private void dgvMain_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				if (dgvMain.Redrawing == false)
				{
					// Save and Delete are re-enabled below only when a row with a Row tag is
					// selected. Delete also needs the row's AddDelete entry to allow it.
					btnSave.Enabled = false;
					btnDelete.Enabled = false;

					if (dgvMain.SelectedRows.Count == 0)
					{
						pgMain.SelectedObject = null;
						return;
					}

					var row = dgvMain.SelectedRows[0].Tag as Row;
					if (row != null)
					{
						AddDelete ad = null;

						if (row.LocalData.ContainsKey("AddDelete"))
						{
							ad = row.LocalData["AddDelete"] as AddDelete;
						}

						if (ad != null && ad.IsPopulated && ad.Delete)
						{
							btnDelete.Enabled = true;
						}

						User user = new User();

						if (row.LocalData.ContainsKey("User"))
						{
							user = row.LocalData["User"] as User;
						}

						PopulateObject(user);

						btnSave.Enabled = true;
					}
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// A Property in the property grid has changed
		/// </summary>
		private void pgMain_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			try
			{
				var propName = e.ChangedItem.PropertyDescriptor.Name;
				//A user can log in in wither RenveFen, an Alternative Login or both.
				//When changing an Alternative Key we need to verify this change is what the User wants
				if (UserUI.AlternativeKeyPropertyNames.Contains(propName) == false)
				{
					Changes = true;
					return;
				}

				var messageTitle = "";
				var messageContent = "";
				var alreadyLinked = false;
				var buttons = MessageBoxButtons.OKCancel;
				var messageIcon = MessageBoxIcon.Warning;

				// By default the change is rolled back only when the user picks Cancel.
				Func<DialogResult, bool> dialogCancellationResult = result => result == DialogResult.Cancel;

				var selectedUserUi = (UserUI)(pgMain.SelectedObject as DynamicTypeDescriptor).Component;

				// An empty value means the key is being cleared, so the user is asked to confirm
				// the unlink.
				if (string.IsNullOrWhiteSpace(e.ChangedItem.Value.ToString()))
				{
					messageTitle = "Removing External Authentication";
					messageContent =
						"Clearing this value will unlink the user's external authentication";
				}
				//If there's an Alternative Key and something tries to modify it we can stop this action before it even starts
				else if ((propName == nameof(UserUI.ActiveDirectoryAlternativeKey) && selectedUserUi.ActiveDirectoryLinked) ||
						 (propName == nameof(UserUI.EntraIdAlternativeKey) && selectedUserUi.EntraIdLinked))
				{
					messageContent =
						"Unable to change an alternative key for an account that already has an external authentication linked";

					messageTitle = "External Authentication Already Linked";
					alreadyLinked = true;
					buttons = MessageBoxButtons.OK;
					// A key that is already linked cannot be edited. Pressing OK counts as
					// cancelling, so the old value is always restored.
					dialogCancellationResult = result => result == DialogResult.OK && alreadyLinked == true;
				}

				//Display a message if the message Content is not Empty
				var messageDisplayed = DisplayMessage(messageContent, messageTitle, buttons, messageIcon, dialogCancellationResult);

				//If we need to change something, display a message and whether they are happy to continue with that change
				if (messageDisplayed == false)
				{
					//Things are looking ok
					Changes = true;
					return;
				}

				// Restores the previous key when the dialog cancelled the edit, and clears Changes
				// so no save prompt follows.
				switch (propName)
				{
					case nameof(UserUI.ActiveDirectoryAlternativeKey):
						selectedUserUi.ActiveDirectoryAlternativeKey = e.OldValue.ToString();
						break;
					case nameof(UserUI.EntraIdAlternativeKey):
						selectedUserUi.EntraIdAlternativeKey = e.OldValue.ToString();
						break;
				}
				Changes = false;
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Display a message to the user and if they chose to cancel, return true (the calling function will handle the escape)
		/// </summary>
		private bool DisplayMessage(string message, string title, MessageBoxButtons buttons, MessageBoxIcon messageIcon, Func<DialogResult, bool> dialogCancellationResult)
		{
			// When there is no message, no dialog is shown and false tells the caller to accept
			// the change.
			if (string.IsNullOrWhiteSpace(message))
			{
				return false;
			}

			var result = XtraMessageBox.Show(message, title, buttons, messageIcon);
			var anyAction = false;
			if (dialogCancellationResult(result))
			{
				anyAction = true;
			}

			return anyAction;
		}

		/// <summary>
		/// User has selected to move to a different object so ask about saving if something has changed
		/// </summary>
		private void pgMain_Validating(object sender, CancelEventArgs e)
		{
			try
			{
				if (Changes == true)
				{
					// Leaving the editor goes ahead unless Cancel is picked. Choosing No discards
					// the edits without saving.
					e.Cancel = false;

					DialogResult save
						= XtraMessageBox.Show("Would you like to save your changes?", Text,
							MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

					if (save == DialogResult.Cancel)
					{
						e.Cancel = true;
					}
					else if (save == DialogResult.Yes)
					{
						// When the save fails the editor keeps the object so the user can correct
						// it.
						if (SaveChanges() == true)
						{
							pgMain.SelectedObject = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Row or cell Clicked event
		/// </summary>
		private void dgvMain_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
		}

		/// <summary>
		/// Cell content clicked event
		/// </summary>
		private void dgvMain_CellContentClick_1(object sender, DataGridViewCellEventArgs e)
		{
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			// The button is hidden in the designer, so this editor cannot be opened from the
			// screen as laid out.
			var result = JsonSchemaEditor.ShowEditorDialog(_jsonSchemaStoreData, null);

			if (!result.Cancelled)
			{
				var serializedResult = Newtonsoft.Json.JsonConvert.SerializeObject(result.Result);

				// The schema is stored on the server before the local copy is replaced. If the
				// call fails, the local copy stays as it was.
				Utils.ServerPostCall<string>(
				"Manager/AddOrUpdateHiddenReferenceCodeValue",
				new Dictionary<string, object>
				{
							{"ReferenceCode", "UserJsonSchemaData" },
							{"NewValue", serializedResult}
				});

				_jsonSchemaStoreData = result.Result;
			}
		}

		private void CopyToClipboard_Click(object sender, EventArgs e)
		{
			string output = "";

			// iterate through headers
			for (var i = 0; i < dgvMain.ColumnCount; i++)
			{
				// Columns are separated by tabs and rows by new lines, so the text pastes into
				// spreadsheet cells.
				if (output.Length > 0) output += '\t'; // tab separate
				output += dgvMain.Columns[i].HeaderText;
			}
			output += Environment.NewLine;

			// iterate through rows
			for (var row = 0; row < dgvMain.RowCount; row++)
			{
				// Iterate the visible rows only
				if (dgvMain.Rows[row].Visible)
				{
					var rowOutput = "";
					// iterate each cell, tab delimiting
					for (var col = 0; col < dgvMain.ColumnCount; col++)
					{
						if (rowOutput.Length > 0) rowOutput += "\t"; // tab delimit
						var cell = dgvMain.Rows[row].Cells[col];

						// Cells without a Tag add nothing, not even a tab, so such rows can end up
						// with fewer fields than the header.
						if (cell.Tag != null)
						{
							// Empty string is unformatted cell
							if (cell is DataGridViewSpanningImageCell)
							{
								var tagString = "";

								// Image cells are written as text: blank gives a space, tick gives
								// ✓, and tick_yellow gives ✓✓.
								if ((cell.FormattedValue as Bitmap).Tag != null) // else no image
								{
									tagString = (cell.FormattedValue as Bitmap).Tag.ToString();
								}

								if (tagString == "blank" || tagString.Length == 0)
								{
									rowOutput += " ";
								}

								if (tagString == "tick")
								{
									rowOutput += "✓";
								}

								if (tagString == "tick_yellow")
								{
									rowOutput += "✓✓"; // not colorable
								}
							}
							else // just output this cell's value
							{
								rowOutput += cell.Value?.ToString();
							}
						}
					}

					output += rowOutput + Environment.NewLine;
				}
			}

			Clipboard.Clear();
			Clipboard.SetText(output);
			XtraMessageBox.Show("Successfully copied the information to the clipboard.", "Copy to clipboard", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void SetAuthProviders()
		{
			// This call sits outside the try, so a failed request reaches the OnLoad handler and
			// skips the event subscription that follows.
			var allAvailableAuthProviders = AsyncExtensions.RunSynchronously(() => _restClient.GetAsync<List<AuthenticationProviderActiveStatus>>("AuthenticationProviders/AllAuthenticationProvidersAndActiveStatus", _restClient.NewRenveFenRequestHeaders(), null));

			try
			{
				ccbAuthenticationProviders.Properties.Items.Clear();

				foreach (AuthenticationProviderActiveStatus availableAuthProvider in allAvailableAuthProviders)
				{
					ccbAuthenticationProviders.Properties.Items.Add(availableAuthProvider.AuthenticationProvider.ToString(), availableAuthProvider.Active);
				}

				// Set only after every provider is loaded, which turns on the change handler.
				_authenticationProvidersInitialized = true;
			}
			catch (Exception)
			{
				XtraMessageBox.Show("Something went wrong with loading the Authentication Providers", "Error Loading Authentication Providers", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ccbAuthenticationProviders_EditValueChanging(object sender, ChangingEventArgs e)
		{
			// Items.Add with a checked state in SetAuthProviders can raise EditValueChanging. This
			// guard stops that load from posting the same state back to the server.
			if (!_authenticationProvidersInitialized)
			{
				// not yet initialised with value from the database
				return;
			}

			var checkedAuthProviders = new List<AuthenticationProviders>();

			// parse out the auth providers by splitting them.
			foreach (string s in e.NewValue.ToString().Split(','))
			{
				if (Enum.TryParse(s, out AuthenticationProviders parsedItem))
				{
					checkedAuthProviders.Add(parsedItem);
				}
			}

			try
			{
				AsyncExtensions.RunSynchronously(() => _restClient.PostAsync("AuthenticationProviders/UpdateAuthenticationProviderStatus", checkedAuthProviders, _restClient.NewRenveFenRequestHeaders()));

				RenveFenEventManager.Publish(new ActiveAuthenticationProvidersChangedEvent
				{
					ActivatedAuthenticationProviders = checkedAuthProviders
				});
			}
			catch (Exception exception)
			{
				XtraMessageBox.Show(exception.Message, "Unable to change Authentication Providers", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// If the server rejects the update, the checkbox change is cancelled so the
				// control keeps matching the server.
				e.Cancel = true;
			}
		}

		#endregion
		public override void OnClose()
		{
			// Removes the handler added in OnLoad so a closed screen stops reloading on link
			// events.
			RenveFenEventManager.Unsubscribe<AuthenticationProviderLinkedEvent>(UserAuthenticationLinked);

			base.OnClose();
		}
	}
}
