/*
 * Starts the WinForms application and holds the static state the forms share: current user, roles,
 * proxy, refresh stack and credential cache. Main sets up Serilog in a Logs folder beside the
 * executable, fills InstanceToken and applies DevExpress and WinForms settings, then runs MainForm
 * until it closes. Refresh requests go through DoRefresh, which keeps a stack in RefreshList so
 * that one page REFRESH is not re-entered while another is running, and raises RefreshWindow for
 * subscribers. HandleError logs the error and shows a message whose icon depends on severity;
 * depending on the exception it may also log out or request a refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AutoMapper;
using DevExpress.XtraEditors;
using MoreLinq;
using Serilog;
using RenveFen.Credentials;
using RenveFen.Data;
using RenveFen.Forms;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.Objects;
using RenveFen.Logic.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Properties;

namespace RenveFen;

internal static class Program
{
    private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(Program));
    /// <summary>
    /// Requests being dispatched right now, with the newest at index 0; this stays null until Main
    /// assigns it, so DoRefresh must not run earlier.
    /// </summary>
    private static List<RefreshData> _refreshList;
    internal static InstanceToken InstanceToken;
    internal static MainForm MainTCForm;
    internal static User CurrentUser;
    /// <summary>
    /// Starts as an empty array rather than null, so callers can enumerate it before anything
    /// assigns it.
    /// </summary>
    internal static string[] Roles = Array.Empty<string>();
    internal static bool IsLoggedIn;
    internal static string[] CurrencyList = Array.Empty<string>();
    internal static System.Net.WebProxy Proxy;

    public static event EventHandler<RefreshWindowEventArgs> RefreshWindow;

    internal static List<RefreshData> RefreshList
    {
        get
        {
            return _refreshList;
        }
        set
        {
            _refreshList = value;
        }
    }

    [STAThread]
    private static void Main()
    {
        Log.Logger = SerilogUtilities.SetupLogger(
            Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Logs\log-.txt"));
        const string StartupMessage = "Application startup";
        _logger.LogInformation("Main()", StartupMessage);

        try
        {
            // The session starts as an empty string and the user ID as zero; only the instance
            // GUID, machine name and database version get real values here.
            InstanceToken.InstanceID = Guid.NewGuid();
            InstanceToken.SessionID = string.Empty;
            InstanceToken.CurrentUserID = 0;
            InstanceToken.MachineName = Environment.MachineName;
            InstanceToken.DBVersion = MainForm.DatabaseVersion;

            // Forces the static constructors of these wait-operation types to run now, on the
            // startup thread, instead of at their first use.
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.WaitOperationTaskWrapper).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.BlockingWaitOperationController).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.WaitOperationController).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.WaitOperationDialogBridge).TypeHandle);

            WindowsFormsSettings.ForceDirectXPaint();
            WindowsFormsSettings.UseAdvancedTextEdit = DevExpress.Utils.DefaultBoolean.True;
            WindowsFormsSettings.AllowDpiScale = true;

            DevExpress.Skins.SkinManager.EnableFormSkins();
            RenveFenUserSettings.LoadSettings();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ApplicationExit += Application_ApplicationExit;

            // Must be set before the first DoRefresh, which reads Count and Any on this list.
            RefreshList = [];

            // Set up proxy information
            Proxy = Global.GetProxyInfo();

            // Create the main form
            MainTCForm = new MainForm();

            // Blocks until the main form closes; clearing the field afterwards makes HandleError
            // skip its refresh step.
            Application.Run(MainTCForm);
            MainTCForm = null;
        }
        catch (Exception e)
        {
            // Any exception that escapes startup or the message loop is reported at High severity,
            // so the message box shows the Hand icon, and the shutdown message is still logged.
            HandleError(e, Severity.High);
        }
        const string ShutdownMessage = "Application shutdown";
        _logger.LogInformation("Main()", ShutdownMessage);
    }

    /// <summary>
    /// Builds a mapper configuration that contains only the CarbonX mapping profile.
    /// </summary>
    private static MapperConfiguration ConfigureAutoMapper()
    {
        return new MapperConfiguration(cfg =>
        {
            cfg.AddProfile<CarbonXMappingProfile>();
        });
    }

    private static void Application_ApplicationExit(object sender, EventArgs e)
    {
        // Unsubscribes first so the handler runs at most once per subscription. Errors from saving
        // or logout are logged and swallowed so that exit goes on.
        Application.ApplicationExit -= Application_ApplicationExit;
        try
        {
            CredentialCache.SaveCredentialCacheToSettings();
            Helpers.Utils.LogoutUser();
        }
        catch (Exception ex)
        {
            _logger.LogError("Application_ApplicationExit(Object, EventArgs)", $"{ex.Message}", [ex]);
        }
    }

    public static Icon ApplicationIcon
    {
        get
        {
            return (RuntimeConstants.IsTestingBuild())
                ? Properties.Resources.RenveFen_Testing_Icon
                : Properties.Resources.RenveFen_Icon;
        }
    }

    public static SystemInfo SystemInfo
    {
        get
        {
            return _systemInfo;
        }
        set
        {
            _systemInfo = value;
        }
    }

    public static void DoRefresh(RefreshData objects)
    {
        // Handles Table/Page level Refresh if requested.
        // Handling of REFRESH requests here ensures that clicking Refresh only triggers a single operation across all 
        // instances of the page ("internal" refreshes will NOT clear refresh data lock),
        if (!objects.ContainsKey("REFRESH") || !RefreshList.Any(o => o.ContainsKey("REFRESH")))
        {
            if (RefreshList.Count > 0)
            {
                // Logged only for nested requests, when something is already being dispatched.
                string logMessageTemplate = $"DoRefresh: {objects}";
                _logger.LogDebug("DoRefresh(RefreshData)", logMessageTemplate);
            }

            // Pushes the request at index 0, and the finally block pops index 0. Nested calls run
            // synchronously and unwind first, so each pop removes the caller's own entry, even
            // when a handler throws.
            RefreshList.Insert(0, objects);
            try
            {
                DoRefresh(objects, false);
            }
            finally
            {
                RefreshList.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Helper function that ends up triggering the RefreshWindow manager to refresh open pages of the requested record set type
    /// </summary>
    private static void DoRefresh(RefreshData objects, bool invalidateLock)
    {
        // The sender is null because the source is static. The public overload always passes false
        // for invalidateLock.
        RefreshWindow?.Invoke(null, new RefreshWindowEventArgs(objects, invalidateLock));
    }

    public static void DoCalculationRefresh(string calculationType, int calculationID)
    {
        // Holds a bare CALC-REFRESH key plus two pairs. The ID is stored as text, so 42 becomes
        // "42".
        var objects = new RefreshData("Program-CalculationRefresh")
        {
            "CALC-REFRESH",
            { "CalculationType", calculationType },
            { "CalculationID", calculationID.ToString() }
        };
        DoRefresh(objects);
    }

    public static void RedrawAllCalcWindows()
    {
        //Used when skin has changed, and need to simply repaint existing windows
        DoRefresh(new RefreshData("SkinChange") { "REPAINT-CALCULATION" }, true);
    }

    public static void CursorNormal()
    {
        Cursor.Current = Cursors.Default;
    }

    public static void CursorWait()
    {
        Cursor.Current = Cursors.WaitCursor;
    }

    public static void HandleError(Exception exception, Severity severity,
        Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> showMessageBoxFunc = null)
    {
        // Uses the exception's own message as the display text.
        HandleError(exception, severity, exception.Message, showMessageBoxFunc);
    }

    public static void HandleError(Exception exception, Severity severity, string displayMessage,
        Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> showMessageBoxFunc = null)
    {
        // Ensure we have a valid showMessageBoxFunc, defaulting to DevExpress implementation
        showMessageBoxFunc ??= XtraMessageBox.Show;

        // Log the error
        string currentMethodName = MethodBase.GetCurrentMethod()?.Name ?? "";
        // The message is the reflected method name, which is "HandleError", and the exception
        // itself goes in as the log argument.
        _logger.LogError("HandleError(Exception, Severity, String, Func`5)", currentMethodName, new object[] { exception });

        // Check if the error message contains "RefreshForm"
        bool raisedDuringRefresh = exception.Message.Contains("RefreshForm") ||
                            (exception.StackTrace?.Contains("RefreshForm") ?? false);

        if (exception is UnknownRequestException unknownRequestException)
        {
            // Shows the raw server response modally before any message box appears.
            var preview = new frmServerResponsePreview();
            preview.ShowContent(unknownRequestException.ResponseContents);
            preview.ShowDialog();
        }

        // If an inner exception exists, iterate to capture deep ones
        while (exception.InnerException != null)
        {
            // Any caller-supplied displayMessage is overwritten as soon as an inner exception
            // exists. The type checks below then test the innermost exception, so a
            // ValidationException wrapped in another exception is still handled as a
            // ValidationException.
            exception = exception.InnerException;
            displayMessage = exception.Message;
        }

        //Message Box icon
        var messageboxicon = MessageBoxIcon.Asterisk;
        // Low maps to Asterisk, Medium to Exclamation and High to Hand; a Severity value of 2
        // matches none of these and keeps Asterisk.
        if (severity == Severity.Medium)
        {
            messageboxicon = MessageBoxIcon.Exclamation;
        }
        else if (severity == Severity.High)
        {
            messageboxicon = MessageBoxIcon.Hand;
        }

        // Display the error message box with the relevant icon and message
        if (exception.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal) ||
            exception.Message.StartsWith("The DELETE statement conflicted with the SAME TABLE REFERENCE constraint ", StringComparison.Ordinal))
        {
            // These delete-conflict messages get a fixed text and always the Asterisk icon,
            // whatever the severity; the prefix match is ordinal and case-sensitive.
            showMessageBoxFunc("The selected record cannot be deleted because references to it still exist.", "Error",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        else if (exception is LogoutException)
        {
            if (!string.IsNullOrEmpty(displayMessage))
                showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, messageboxicon);
            // ForceClose is set before Logout is called.
            MainTCForm.ForceClose = true;
            MainTCForm.Logout();
        }
        else if (exception is ValidationException)
        {
            if (!string.IsNullOrEmpty(displayMessage))
                showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, messageboxicon);
        }
        else if (!raisedDuringRefresh || exception is LockOverrideException)
        {
            if (!string.IsNullOrEmpty(displayMessage))
                showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, messageboxicon);

            // No refresh is requested once the main form is gone or the server is marked
            // unavailable.
            if (MainTCForm == null || MainTCForm.ServerUnavailable)
                return;

            var refreshData = new RefreshData("HandleError") { "REFRESH" };
            // A lock override first sends an unguarded refresh with invalidateLock set to true,
            // then the guarded REFRESH.
            if (exception is LockOverrideException)
                DoRefresh(refreshData, true);
            DoRefresh(refreshData);
        }
        else if (!string.IsNullOrEmpty(displayMessage))
        {
            // Errors raised during a refresh only show their message and request no further
            // refresh.
            showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, messageboxicon);
        }
    }

    public enum Severity
    {
        Low,
        Medium,
        /// <summary>
        /// High is set explicitly to 3, so no member has the value 2.
        /// </summary>
        High = 3
    }

    public static string Shortcut_Show_Control = "";

    #region CrossFormAccessVariables

    private static SystemInfo _systemInfo;


    #endregion CrossFormAccessVariables

    #region CredentialCache

    /// <summary>
    /// Loaded once when Program's static fields are initialised; Application_ApplicationExit saves
    /// it back to settings.
    /// </summary>
    private static readonly CredentialService _credentialService = CredentialService.LoadCredentialCacheFromSettings();

    /// <summary>
    /// Provides access to encrypted plain text UserName-Password pairs for login purposes
    /// </summary>
    public static CredentialService CredentialCache
    {
        get
        {
            return _credentialService;
        }
    }

    #endregion CredentialCache
}
