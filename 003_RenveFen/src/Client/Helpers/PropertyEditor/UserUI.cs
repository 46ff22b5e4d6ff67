/*
 * Wraps a user record as an object whose public properties a property grid displays and edits. The
 * attributes on each property set its category, label, help text, visibility, read-only state and,
 * for roles and additional data, a custom editor. The full constructor fills every field from a
 * User, the JSON schema for the additional data, and per-provider authentication status. Linked
 * flags and the modified date can only be set there, so later edits through the grid cannot change
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Enumerations;
using RenveFen.Data.JsonSchemas;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Client.UserControls.JsonSchemaEditors.JsonSchemaEditor;

namespace RenveFen.Client.Helpers.PropertyEditor
{
	public class UserUI
	{
		/// <summary>
		/// Leaves every field at its initial value: string fields empty or null, IDs zero, flags
		/// false, dates at DateTime.MinValue. Because the linked flags and the modified date are
		/// readonly and set only in the other constructor, they stay false and MinValue for an
		/// instance built this way.
		/// </summary>
		public UserUI()
		{
		}

		/// <summary>
		/// The user and the status dictionary are dereferenced directly, so passing null for either
		/// throws a NullReferenceException. The values copied from the user replace the
		/// String.Empty initial values of the fields, so a null name or email on the user shows up
		/// here as null.
		/// </summary>
		public UserUI(User user, JsonSchemaStoreData schemaData, Dictionary<AuthenticationProviders, UserAuthenticationStatus> userAuthenticationStatus)
		{
			UserID                         = user.ID;
			UserName                       = user.UserName;
			Password                       = user.Password;
			EmailAddress                   = user.Email;
			FirstName                      = user.FirstName;
			LastName                       = user.LastName;
			RoleList                       = user.Roles;
			CreatedBy                      = user.CreatedBy;
			CreatedByUserID                = user.CreatedByUserID;
			DateCreated                    = user.DateCreated;
			ModifiedBy                     = user.ModifiedBy;
			ModifiedByUserID               = user.ModifiedByUserID;
			dateModified                   = user.DateModified;
			AdditionalData                 = user.AdditionalData;
			AdditionalDataSchema           = schemaData;
			// TryGetValue sets its out value to null when a provider has no entry. The
			// null-conditional reads that follow then give a null alternative key, and the ??
			// false gives an unlinked flag, so a missing entry does not throw.
			userAuthenticationStatus.TryGetValue(AuthenticationProviders.RenveFen, out var renveFenAuthenticationStatus);
			userAuthenticationStatus.TryGetValue(AuthenticationProviders.ActiveDirectory, out var activeDirectoryAuthenticationStatus);
			EntraIdAlternativeKey          = renveFenAuthenticationStatus?.AlternativeAuthenticationKey;
			ActiveDirectoryAlternativeKey  = activeDirectoryAuthenticationStatus?.AlternativeAuthenticationKey;
			entraIdLinked                  = renveFenAuthenticationStatus?.AccountLinked ?? false;
			activeDirectoryLinked          = activeDirectoryAuthenticationStatus?.AccountLinked ?? false;
			// Each Allow flag is read separately from one flags value. For example, a value of
			// RenveFen | EntraId sets two of these to true and leaves Active Directory false.
			AllowRenveFenAuthentication     = user.AllowedAuthentication.HasFlag(AuthenticationProviderFlags.RenveFen);
			AllowActiveDirectoryAuthentication = user.AllowedAuthentication.HasFlag(AuthenticationProviderFlags.ActiveDirectory);
			AllowEntraIdAuthentication     = user.AllowedAuthentication.HasFlag(AuthenticationProviderFlags.EntraID);
		}

		/// <summary>
		/// Holds the names of the two alternative-key properties. Using nameof keeps the strings in
		/// step if those properties are renamed.
		/// </summary>
		[Browsable(false)]
		public static List<string> AlternativeKeyPropertyNames = new()
																 {
																	 nameof(ActiveDirectoryAlternativeKey),
																	 nameof(EntraIdAlternativeKey)
																 };

		static LoggerAdapter            Logger = LogManagerAdapter.GetLogger(typeof(UserUI));
		/// <summary>
		/// Browsable(false) keeps the ID out of the grid, so the user cannot edit it there. The
		/// setter still lets code assign it.
		/// </summary>
		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("User ID")]
		[Browsable(false)]
		[ReadOnly(true)]
		public int                      UserID
		{
			get => userID;
			set => userID = value;
		}

		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("User Name")]
		public string                   UserName
		{
			get => userName;
			set => userName = value;
		}

		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("E-mail Address")]
		public string                   EmailAddress
		{
			get => emailAddress;
			set => emailAddress = value;
		}

		/// <summary>
		/// The category and display name are built with nameof, so they read "RenveFen
		/// Authentication" and "RenveFen Password". PasswordPropertyText(true) makes the grid mask
		/// the value as it is typed.
		/// </summary>
		[Description("This is a required field.")]
		[Category($"{nameof(AuthenticationProviders.RenveFen)} Authentication")]
		[DisplayName($"{nameof(AuthenticationProviders.RenveFen)} Password")]
		[PasswordPropertyText(password: true)]
		public string                   Password
		{
			get => password;
			set => password = value;
		}

		[Description("This is a required field.")]
		[Category($"{nameof(AuthenticationProviders.RenveFen)} Authentication")]
		[DisplayName($"Allow {nameof(AuthenticationProviders.RenveFen)} Login")]
		[PasswordPropertyText(password: false)]
		public bool                     AllowRenveFenAuthentication
		{
			get => allowRenveFenLogin;
			set => allowRenveFenLogin = value;
		}

		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("First Name")]
		public string                   FirstName
		{
			get => firstName;
			set => firstName = value;
		}

		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("Last Name")]
		public string                   LastName
		{
			get => lastName;
			set => lastName = value;
		}

		/// <summary>
		/// The grid opens RoleEditor to change this value instead of taking free text. The
		/// constructor copies the value from user.Roles as a single string.
		/// </summary>
		[Editor(typeof(RoleEditor), typeof(UITypeEditor))]
		[Category("Details")]
		[DisplayName("Roles")]
		public string                   RoleList
		{
			get => roleList;
			set => roleList = value;
		}

		/// <summary>
		/// This property has a getter only, so the grid shows it read-only. It reflects the linked
		/// state captured when the object was built.
		/// </summary>
		[Category("Entra ID")]
		[DisplayName("Entra ID Authentication Linked")]
		public bool                     EntraIdLinked => entraIdLinked;

		[Description("This is a required field.")]
		[Category("Entra ID")]
		[DisplayName("Entra ID Alternative Key")]
		public string                   EntraIdAlternativeKey
		{
			get => entraIdAlternativeKey;
			set => entraIdAlternativeKey = value;
		}

		[Description("This is a required field.")]
		[Category("Entra ID")]
		[DisplayName("Allow Entra ID Login")]
		public bool                     AllowEntraIdAuthentication
		{
			get => allowEntraIdLogin;
			set => allowEntraIdLogin = value;
		}

		/// <summary>
		/// This property is also getter-only and readonly-backed, so it cannot change after the
		/// constructor runs.
		/// </summary>
		[Category("Active Directory")]
		[DisplayName("Active Directory Authentication Linked")]
		public bool                     ActiveDirectoryLinked => activeDirectoryLinked;

		[Description("This is a required field.")]
		[Category("Active Directory")]
		[DisplayName("Active Directory Alternative Key")]
		public string                   ActiveDirectoryAlternativeKey
		{
			get => activeDirectoryAlternativeKey;
			set => activeDirectoryAlternativeKey = value;
		}

		[Description("This is a required field.")]
		[Category("Active Directory")]
		[DisplayName("Allow Active Directory Login")]
		public bool                     AllowActiveDirectoryAuthentication
		{
			get => allowActiveDirectoryLogin;
			set => allowActiveDirectoryLogin = value;
		}

		/// <summary>
		/// Hidden and marked read-only like UserID. It keeps the creator's numeric ID next to the
		/// visible CreatedBy name.
		/// </summary>
		[Description("The user who created this user.")]
		[Category("Misc")]
		[Browsable(false)]
		[DisplayName("Created by User ID")]
		[ReadOnly(true)]
		public int                      CreatedByUserID
		{
			get => createdByUserID;
			set => createdByUserID = value;
		}

		[Description("The user who modified this user.")]
		[Category("Misc")]
		[Browsable(false)]
		[DisplayName("Modified by User ID")]
		[ReadOnly(true)]
		public int                      ModifiedByUserID
		{
			get => modifiedByUserID;
			set => modifiedByUserID = value;
		}

		[Description("The user who created this user.")]
		[Category("Misc")]
		[DisplayName("Created by User")]
		[ReadOnly(true)]
		public string                   CreatedBy
		{
			get => createdBy;
			set => createdBy = value;
		}

		[Description("The user who modified this user.")]
		[Category("Misc")]
		[DisplayName("Modified by User")]
		[ReadOnly(true)]
		public string                   ModifiedBy
		{
			get => modifiedBy;
			set => modifiedBy = value;
		}

		/// <summary>
		/// Unlike DateModified below, this date has a setter, so code may assign it even though the
		/// grid shows it read-only.
		/// </summary>
		[Description("The Date this user was created.")]
		[Category("Misc")]
		[DisplayName("Date Created")]
		[ReadOnly(true)]
		public DateTime                 DateCreated
		{
			get => dateCreated;
			set => dateCreated = value;
		}

		/// <summary>
		/// This property is backed by a readonly field. The only way to give it a value is the
		/// constructor that takes a User.
		/// </summary>
		[Description("The Date this user was modified.")]
		[Category("Misc")]
		[DisplayName("Date Modified")]
		[ReadOnly(true)]
		public DateTime                 DateModified => dateModified;

		/// <summary>
		/// Editing goes through JsonSchemaBasedDataEditor, and JsonDataTypeConverter controls how
		/// the string is shown and converted in the grid.
		/// </summary>
		[Editor(typeof(JsonSchemaBasedDataEditor), typeof(UITypeEditor))]
		[Category("Misc")]
		[DisplayName("Additional Data")]
		[TypeConverterAttribute(typeof(JsonDataTypeConverter))]
		public string AdditionalData
		{
			get => additionalData;
			set => additionalData = value;
		}

		/// <summary>
		/// Hidden from the grid. It carries the schema passed to the constructor alongside the
		/// AdditionalData string.
		/// </summary>
		[Browsable(false)]
		public JsonSchemaStoreData      AdditionalDataSchema
		{
			get => additionalDataSchema;
			set => additionalDataSchema = value;
		}

		/// <summary>
		/// The String.Empty initial values only hold for the parameterless constructor; the
		/// User-based constructor overwrites them. The three readonly fields can be assigned only
		/// in a constructor.
		/// </summary>
		private int              userID;
		private string           userName                = String.Empty;
		private string           emailAddress            = String.Empty;
		private string           password                = String.Empty;
		private bool             allowRenveFenLogin;
		private string           firstName               = String.Empty;
		private string           lastName                = String.Empty;
		private string           roleList;
		private readonly bool    entraIdLinked;
		private string           entraIdAlternativeKey   = String.Empty;
		private bool             allowEntraIdLogin;
		private readonly bool    activeDirectoryLinked;
		private string           activeDirectoryAlternativeKey   = String.Empty;
		private bool             allowActiveDirectoryLogin;
		private int              createdByUserID;
		private int              modifiedByUserID;
		private string           createdBy;
		private string           modifiedBy;
		private DateTime         dateCreated;
		private readonly DateTime dateModified;
		private string        additionalData;
		private JsonSchemaStoreData additionalDataSchema;
	}
}
