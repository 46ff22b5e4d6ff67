/*
 * Holds one user's details for editing in a property grid or a similar designer. The constructor
 * that takes a User copies each value into a private field, and most of those copies go through
 * the public property setters. Each property reads or writes exactly one field, and every accessor
 * follows the same pattern: trace on entry, do the work inside a try, trace and rethrow on
 * failure, then trace on exit. The component-model attributes on each property set how a designer
 * groups, labels, hides, protects or edits it. A single static tracer serves all instances.
 */
using System;
using System.ComponentModel;


using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using RenveFen.Properties;
using RenveFen.Data.JsonSchemas;
using RenveFen.UserControls.JsonSchemaEditors.JsonSchemaEditor;

namespace RenveFen.Helpers.PropertyEditor
{
	public class UserUI
	{
		#region Class Trace Definition
		/// <summary>
		/// One static tracer is created for the type when the class is first used, and all
		/// instances share it. Every trace call in the class first checks ShouldTrace, so the trace
		/// payloads are only built when tracing is enabled.
		/// </summary>
		[ClassTraceAttribute(AssemblyTraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		private static LoggerAdapter UserUITracer = LogManagerAdapter.GetLogger(typeof(UserUI));
		#endregion

		#region Class Constructors
		/// <summary>
		/// We should never call this.
		/// </summary>
		public UserUI()
		{
			if (UserUITracer.ShouldTrace())
			{
				UserUITracer.TraceEnter();
			}
			// Only these five string fields are set to empty here. The role list, creator,
			// modifier, additional data and schema are left null, DateModified stays at
			// DateTime.MinValue, and the integer IDs stay at zero.
			m_userName = string.Empty;
			m_emailAddress = string.Empty;
			m_password = string.Empty;
			m_firstName = string.Empty;
			m_lastName = string.Empty;

			try
			{
			}
			catch (Exception ex)
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave(ex);
				}
				throw;
			}
			if (UserUITracer.ShouldTrace())
			{
				UserUITracer.TraceLeave();
			}
		}

		/// <summary>
		/// The class needs the user passed into it in order to work.
		/// </summary>
		/// <param name="user">The user that this class will be a UI for.</param>
		/// <param name="schemaData">The schema describing the user's additional data.</param>
		public UserUI(User user, JsonSchemaStoreData schemaData)
		{
			// The whole user object is passed to the tracer as the entry argument, so what gets
			// logged depends on how the tracer renders a User. The schema argument is not traced.
			if (UserUITracer.ShouldTrace())
			{
				UserUITracer.TraceEnterWith("user", user);
			}
			// These defaults are overwritten below by whatever the user holds, including null. If
			// the user is null, reading user.ID throws a NullReferenceException, which is traced
			// and rethrown, so the caller never gets an instance back.
			m_userName = string.Empty;
			m_emailAddress = string.Empty;
			m_password = string.Empty;
			m_firstName = string.Empty;
			m_lastName = string.Empty;

			try
			{
				// These assignments go through the property setters, so each value produces its
				// own enter and leave trace pair when tracing is on. The values are stored exactly
				// as the user holds them, with no validation or trimming.
				UserID = user.ID;
				UserName = user.UserName;
				Password = user.Password;
				EmailAddress = user.Email;
				FirstName = user.FirstName;
				LastName = user.LastName;
				// Roles arrive as one string and are kept as one string. Any splitting or joining
				// of individual roles happens in the RoleEditor or the User type, not here.
				RoleList = user.Roles;
				CreatedBy = user.CreatedBy;
				CreatedByUserID = user.CreatedByUserID;
				DateCreated = user.DateCreated;
				ModifiedBy = user.ModifiedBy;
				ModifiedByUserID = user.ModifiedByUserID;
				// DateModified has a getter but no setter, and its backing field is readonly. The
				// value can therefore only be set by writing the field directly inside a
				// constructor, and it cannot change after construction.
				m_dateModified = user.DateModified;
				AdditionalData = user.AdditionalData;
				// The schema is stored next to the data it describes. Its property is hidden from
				// the grid, so it is only reachable from code.
				AdditionalDataSchema = schemaData;
			}
			catch (Exception ex)
			{
				// Any failure in the copies above is traced as the reason for leaving the
				// constructor. The bare throw then rethrows the same exception with its original
				// stack trace.
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave(ex);
				}
				throw;
			}

			if (UserUITracer.ShouldTrace())
			{
				UserUITracer.TraceLeave();
			}
		}
		#endregion


		#region Private Class Variables

		/// <summary>
		/// Each private field backs exactly one public property of the same name. There is no other
		/// state and no change notification.
		/// </summary>
		private int m_userID;
		private string m_userName;
		private string m_emailAddress;
		private string m_password;
		private string m_firstName;
		private string m_lastName;
		private string m_roleList;
		private int m_createdByUserID;
		private int m_modifiedByUserID;
		private string m_createdBy;
		private string m_modifiedBy;
		private DateTime m_dateCreated;
		/// <summary>
		/// This field is readonly, so only a constructor can assign it. The parameterless
		/// constructor never does, which leaves it at DateTime.MinValue.
		/// </summary>
		private readonly DateTime m_dateModified;
		private string m_additionalData;
		/// <summary>
		/// This is a reference to the schema object the caller passed in. The class does not copy
		/// or inspect it.
		/// </summary>
		private JsonSchemaStoreData m_additionalDataSchema;
		#endregion

		#region Public Class Properties
		/// <summary>
		/// Browsable(false) hides this property from the grid, and ReadOnly(true) only affects grid
		/// editing. The public setter still accepts any int, and the constructor uses it.
		/// </summary>
		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("User ID")]
		[Browsable(false)]
		[ReadOnly(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public int UserID
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					// Getters take no arguments, so the entry trace records the tracer's current
					// level instead.
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				int returnValue;
				try
				{
					returnValue = m_userID;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						// A failure is logged under the "$exception" key before the bare throw
						// rethrows it unchanged. Every other accessor in the class uses the same
						// key and the same rethrow.
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					// The exit trace records the value being returned. Password is the one
					// property that logs a mask instead.
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					// Setters log the incoming value on entry and log a plain leave with no value
					// on success.
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_userID = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		/// <summary>
		/// Unlike UserID, this property is visible and editable in the grid. The "required" wording
		/// exists only in the Description text, because the setter accepts null and empty strings.
		/// </summary>
		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("User Name")]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string UserName
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_userName;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_userName = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		
		/// <summary>
		/// The address is stored as given. Nothing here checks its format or whether it is empty.
		/// </summary>
		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("E-mail Address")]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string EmailAddress
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_emailAddress;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_emailAddress = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}
		
		/// <summary>
		/// PasswordPropertyText(true) makes the grid mask the text while it is shown or typed.
		/// </summary>
		[Description("This is a required field.")]
		[Category("Details")]
		[PasswordPropertyText(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string Password
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_password;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					// The fixed mask is logged in place of the real password on exit, while the
					// real value is still returned to the caller.
					UserUITracer.TraceLeaveWith("********");
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					// On entry, the setter logs the same mask in place of the incoming value. The
					// real value is stored in the field unchanged.
					UserUITracer.TraceEnterWith("value", "********");
				}
				try
				{
					m_password = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}
		
		/// <summary>
		/// This property is shown and editable in the grid, under the "Details" category alongside
		/// the other identity fields.
		/// </summary>
		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("First Name")]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string FirstName
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_firstName;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_firstName = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}
		
		/// <summary>
		/// This property behaves the same way as FirstName: it is stored as given and traced in
		/// full.
		/// </summary>
		[Description("This is a required field.")]
		[Category("Details")]
		[DisplayName("Last Name")]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string LastName
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_lastName;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_lastName = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		/// <summary>
		/// The Editor attribute makes the grid open RoleEditor to change this value, instead of
		/// plain text entry. Whatever that editor returns is stored through the setter below.
		/// </summary>
		[Editor(typeof(RoleEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Details")]
		[DisplayName("Roles")]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string RoleList
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_roleList;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_roleList = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}
		
		/// <summary>
		/// This property is hidden from the grid and marked read-only there, but it stays settable
		/// from code. The constructor fills it from the user's CreatedByUserID.
		/// </summary>
		[Description("The user who created this user.")]
		[Category("Misc")]
		[Browsable(false)]
		[DisplayName("Created by User ID")]
		[ReadOnly(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public int CreatedByUserID
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				int returnValue;
				try
				{
					returnValue = m_createdByUserID;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_createdByUserID = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}
		
		/// <summary>
		/// Like CreatedByUserID, this property is hidden and read-only in the grid but still has a
		/// public setter. It is filled from the user's ModifiedByUserID.
		/// </summary>
		[Description("The user who modified this user.")]
		[Category("Misc")]
		[Browsable(false)]
		[DisplayName("Modified by User ID")]
		[ReadOnly(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public int ModifiedByUserID
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				int returnValue;
				try
				{
					returnValue = m_modifiedByUserID;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_modifiedByUserID = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		/// <summary>
		/// This name is visible in the grid but cannot be edited there. It sits in the "Misc"
		/// category, apart from the "Details" fields.
		/// </summary>
		[Description("The user who created this user.")]
		[Category("Misc")]
		[DisplayName("Created by User")]
		[ReadOnly(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string CreatedBy
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_createdBy;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_createdBy = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		/// <summary>
		/// Like CreatedBy, this name is shown read-only in the grid and is set only by code.
		/// </summary>
		[Description("The user who modified this user.")]
		[Category("Misc")]
		[DisplayName("Modified by User")]
		[ReadOnly(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string ModifiedBy
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_modifiedBy;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_modifiedBy = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		/// <summary>
		/// ReadOnly(true) stops grid edits, but the setter still lets code replace the date. This
		/// differs from DateModified, which has no setter.
		/// </summary>
		[Description("The Date this user was created.")]
		[Category("Misc")]
		[DisplayName("Date Created")]
		[ReadOnly(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public DateTime DateCreated
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				DateTime returnValue;
				try
				{
					returnValue = m_dateCreated;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_dateCreated = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		/// <summary>
		/// There is no setter, so the grid cannot change this value and neither can code outside a
		/// constructor.
		/// </summary>
		[Description("The Date this user was modified.")]
		[Category("Misc")]
		[DisplayName("Date Modified")]
		[ReadOnly(true)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public DateTime DateModified
		{
			// The getter follows the same trace pattern as the others and returns whatever the
			// constructor stored.
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				DateTime returnValue;
				try
				{
					returnValue = m_dateModified;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
		}

		/// <summary>
		/// The grid shows this string through JsonDataTypeConverter and edits it with
		/// JsonSchemaBasedDataEditor. The class itself does not parse the JSON or check it against
		/// the schema.
		/// </summary>
		[Editor(typeof(JsonSchemaBasedDataEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Misc")]
		[DisplayName("Additional Data")]
		[TypeConverter(typeof(JsonDataTypeConverter))]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public string AdditionalData
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				string returnValue;
				try
				{
					returnValue = m_additionalData;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_additionalData = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}

		/// <summary>
		/// This property is hidden from the grid so that the schema is not shown as a field of its
		/// own. It is traced like the other properties, and the whole schema object is logged on
		/// both get and set.
		/// </summary>
		[Browsable(false)]
		[TraceMethodAttribute(TraceLevel = ConstantsAdapter.AssemblyTraceLevelVerbose)]
		public JsonSchemaStoreData AdditionalDataSchema
		{
			get
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("traceLevel", UserUITracer.TraceLevel.ToString());
				}
				JsonSchemaStoreData returnValue;
				try
				{
					returnValue = m_additionalDataSchema;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeaveWith(returnValue);
				}
				return returnValue;
			}
			set
			{
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceEnterWith("value", value);
				}
				try
				{
					m_additionalDataSchema = value;
				}
				catch (Exception ex)
				{
					if (UserUITracer.ShouldTrace())
					{
						UserUITracer.TraceLeaveWith("$exception", ex);
					}
					throw;
				}
				if (UserUITracer.ShouldTrace())
				{
					UserUITracer.TraceLeave();
				}
			}
		}
		#endregion
	}
}
