using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using AutoMapper;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using Newtonsoft.Json;
using Serilog;
using RenveFen.Client.Credentials;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.WaitOperations;
using Environment = System.Environment;
using Exception = System.Exception;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes

namespace RenveFen.Client;

internal static class Program
{


    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.SetCompatibleTextRenderingDefault(false);

        // The logger is created before the try block, so any startup failure inside it is still
        // written to the Logs folder next to the executable.
        Log.Logger = SerilogUtilities.SetupLogger(new SerilogSinkConfiguration
        (
            SerilogSink.File,
            true,
            null,
            null,
            new Dictionary<string, object?>{
            {
                "Path",
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "",
                    $"Logs\\log-.txt")}
        }));
        Log.Information("Application startup");
        try
        {



            // The InstanceToken is filled before any form exists. SessionID and CurrentUserID stay
            // empty and zero until a login.
            InstanceToken.InstanceID = Guid.NewGuid();
            InstanceToken.SessionID = string.Empty;
            InstanceToken.CurrentUserID = 0;
            InstanceToken.MachineName = Environment.MachineName;
            InstanceToken.DBVersion = MainForm.DatabaseVersion;

            // Run the static constructors of the wait operation types up front
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.WaitOperationTaskWrapper).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.BlockingWaitOperationController).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.WaitOperationController).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WaitOperationManager.WaitOperationDialogBridge).TypeHandle);

            WindowsFormsSettings.ForceDirectXPaint();
            WindowsFormsSettings.UseAdvancedTextEdit = DefaultBoolean.True;

            WindowsFormsSettings.AllowDpiScale = true;
            SkinManager.EnableFormSkins();
            // Load the user settings early, before the main form is created
            RenveFenUserSettingsManager.Instance.LoadSettings(false);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ApplicationExit += Application_ApplicationExit;
            // The list must exist before the main form is created, because its refresh handlers go
            // through DoRefresh.
            RefreshList = [];

            var proxyInfo = Global.GetProxyInfo();
            Proxy = proxyInfo;

            // The wait form and taskbar manager are set after MainTCForm is created, because the
            // taskbar manager needs the form's TaskbarAssistant.
            MainTCForm = new();

            // Configure WaitOperationManager to use RenveFenWaitForm with DevExpress TaskBarAssistant

            // 1. Configure to use RenveFenWaitForm
            WaitOperationManager.SetWaitFormType(typeof(RenveFenWaitForm));

            // 2. Configure to use DevExpress TaskBarAssistant for taskbar progress

            WaitOperationManager.SetTaskBarStatusManager(new DevExpressTaskBarStatusManager(MainTCForm.TaskbarAssistant));
            Application.Run(MainTCForm);
            // Clears the reference once the message loop ends, after the form has closed.
            MainTCForm = null!;

        }
        catch (Exception ex)
        {
            // Errors that escape startup or the message loop are reported as High severity.
            // Shutdown is still logged afterwards.
            HandleError(ex, Severity.High);
        }
        Log.Information("Application shutdown");
    }

    /// <summary>
    /// Builds the mapping configuration from the CarbonX profile only.
    /// </summary>
    private static MapperConfiguration ConfigureAutoMapper()
    {
        var result = new MapperConfiguration(cfg =>
        {
            cfg.AddProfile<RenveFen.Logic.CarbonX.CarbonXMappingProfile>();
        });
        return result;
    }


    /// <summary>
    /// Unsubscribes first so the handler runs once, even if ApplicationExit is raised again.
    /// Failures are only logged, because the process is shutting down.
    /// </summary>
    private static void Application_ApplicationExit(object? sender, EventArgs e)
    {
        Application.ApplicationExit -= Application_ApplicationExit;

        try
        {
            CredentialCache.SaveCredentialCacheToSettings();
            Helpers.Utils.LogoutUser();
        }
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);
        }
    }

    internal static InstanceToken InstanceToken;
    internal static MainForm MainTCForm = null!;
    internal static User CurrentUser = null!;
    internal static string[] Roles = Array.Empty<string>();
    internal static bool IsLoggedIn;
    internal static string[] CurrencyList = Array.Empty<string>();
    internal static WebProxy Proxy = null!;
    public static string Shortcut_Show_Control = "";

    /// <summary>
    /// List used to keep track of the refreshes in progress so DoRefresh isn't called over and over again
    /// </summary>
    internal static List<RefreshData> RefreshList
    {
        get => _RefreshList;
        set => _RefreshList = value;
    }

    private static List<RefreshData> _RefreshList = null!;

    /// <summary>
    /// The tax year the user is working in (a calendar year); it names the custom XML part that keeps the original file
    /// of a datasheet import. Starts as the current year.
    /// </summary>
    public static int CurrentTaxYear { get; set; } = DateTime.Today.Year;

    private static SystemInfo _SystemInfo = null!;

    public static SystemInfo SystemInfo
    {
        get => _SystemInfo;
        set => _SystemInfo = value;
    }

    public static event EventHandler<RefreshWindowEventArgs>? RefreshWindow;

    /// <summary>
    /// The testing build uses a separate icon so its windows can be told apart from production.
    /// </summary>
    public static Icon ApplicationIcon => Utilities.Properties.RuntimeConstants.IsTestingBuild()
    ? Resources.RenveFen_Testing_Icon
    : Resources.RenveFen_Icon;

    public static void DoRefresh(RefreshData objects)
    {

        // REFRESH is coalesced: while any REFRESH is already in RefreshList, a new one is dropped,
        // so a handler that triggers another full refresh cannot recurse without end. Other kinds
        // of refresh are always raised.
        if (objects.ContainsKey("REFRESH"))
        { //If this is REFRESH, don't add it to the queue if it already exists
            if (RefreshList.Any(o => o.ContainsKey("REFRESH")))
            {
                return;
            }
        }
        // A non-empty list here means this refresh was raised from inside another refresh handler,
        // so it is logged at Debug level.
        if (RefreshList.Count > 0)
        {
            Log.Debug($"DoRefresh: {objects}");
        }
        // The newest refresh sits at index 0 and is removed from index 0 in finally. This pairing
        // only holds because nested DoRefresh calls complete before the outer one returns, so each
        // call removes its own entry.
        RefreshList.Insert(0, objects);
        try
        {
            DoRefresh(objects, false);
        }
        finally
        {
            RefreshList.RemoveAt(0); //Important: must remove the refresh when done
        }
    }

    /// <summary>
    /// Raises RefreshWindow directly without touching RefreshList. Callers that use this overload
    /// bypass the REFRESH coalescing rule.
    /// </summary>
    private static void DoRefresh(RefreshData objects, bool invalidateLock)
    {
        if (RefreshWindow is { } handler)
        {
            handler.Invoke(null, new(objects, invalidateLock));
        }
    }


    public static void DoCalculationRefresh(string calculationType, int calculationID)
    {
        Program.DoRefresh(new RefreshData("Program-CalculationRefresh")
        {
            "CALC-REFRESH",
            { "CalculationType", calculationType },
            { "CalculationID", calculationID.ToString() }
        });
    }

    public static void RedrawAllCalcWindows()
    {
        Program.DoRefresh(new RefreshData("SkinChange"){"REPAINT-CALCULATION"}, invalidateLock: true);
    }
    public static void CursorNormal()
    {
        Cursor.Current = Cursors.Default;
    }

    public static void CursorWait()
    {
        Cursor.Current = Cursors.WaitCursor;
    }

    /// <summary>
    /// The values are not contiguous (High is 3), so do not rely on numeric order arithmetic.
    /// HandleError maps Low to Information, Medium to Warning and High to Error icons.
    /// </summary>
    public enum Severity
    {
        Low = 0,
        Medium = 1,
        High = 3
    }

    /// <summary>
    /// Most callers pass only the exception; they get Medium, the severity the client uses for ordinary errors.
    /// </summary>
    public static void HandleError(Exception exception, Severity severity = Severity.Medium, Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>? showMessageBoxFunc = null)
    {
        HandleError(exception, severity, exception.Message, showMessageBoxFunc);
    }

    /// <summary>
    /// showMessageBoxFunc defaults to XtraMessageBox.Show. It can be replaced so that error
    /// handling runs without a real dialog.
    /// </summary>
    public static void HandleError(Exception exception, Severity severity, string displayMessage, Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>? showMessageBoxFunc = null)
    {
        if (showMessageBoxFunc is null)
        {
            showMessageBoxFunc = XtraMessageBox.Show;
        }

        Log.Error(exception, MethodBase.GetCurrentMethod()?.Name ?? "");
        // Detects an error raised while a form was already refreshing. The default branch uses
        // this to avoid starting another refresh that could fail the same way and loop.
        var RefreshFormAlreadyCalled = exception.Message.Contains("RefreshForm") || exception.StackTrace?.Contains("RefreshForm") == true;
        switch (exception)
        {
            // The raw server response is shown in its own modal window before the normal message
            // box, so the user sees both.
            case UnknownRequestException UnknownRequestException:
                {
                    var frmServerResponsePreview = new frmServerResponsePreview();
                    frmServerResponsePreview.ShowContent(UnknownRequestException.ResponseContents);
                    frmServerResponsePreview.ShowDialog();
                }

                break;
        }

        // Only the innermost exception decides the message and the branch below. A LogoutException
        // wrapped in another exception still logs the user out, and its message replaces any
        // displayMessage passed in.
        while (exception.InnerException is not null)
        {
            exception = exception.InnerException;
            displayMessage = exception.Message;
        }

        var icon = MessageBoxIcon.Information;
        if (severity == Severity.Medium)
        {
            icon = MessageBoxIcon.Warning;
        }
        else if (severity == Severity.High)
        {
            icon = MessageBoxIcon.Error;
        }

        // These prefixes are matched against the innermost message with ordinal comparison, so the
        // wording and casing must match exactly. A match shows a fixed message and returns before
        // any logout or refresh.
        if (exception.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal) ||
            exception.Message.StartsWith("The DELETE statement conflicted with the SAME TABLE REFERENCE constraint ", StringComparison.Ordinal))
        {
            showMessageBoxFunc("The selected record cannot be deleted because references to it still exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        switch (exception)
        {
            case LogoutException:
                if (!string.IsNullOrEmpty(displayMessage))
                {
                    showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, icon);
                }

                // ForceClose is set before Logout is called.
                MainTCForm.ForceClose = true;
                MainTCForm.Logout();
                break;

            case ValidationException:
                if (!string.IsNullOrEmpty(displayMessage))
                {
                    showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, icon);
                }
                break;

            default:
                // A LockOverrideException always refreshes, even when raised during RefreshForm.
                // It first raises the event with invalidateLock true, then queues a normal
                // REFRESH.
                if (!RefreshFormAlreadyCalled || exception is LockOverrideException)
                {
                    if (!string.IsNullOrEmpty(displayMessage))
                    {
                        showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, icon);
                    }
                    // Skipping the refresh while the server is unavailable avoids a refresh that
                    // would fail again and re-enter this handler. Before the main form exists
                    // (an error during startup) there is nothing to refresh.
                    if (MainTCForm is not null && !MainTCForm.ServerUnavailable)
                    {
                        var refreshData = new RefreshData("HandleError"){"REFRESH"};
                        if (exception is LockOverrideException)
                        {
                            DoRefresh(refreshData, true);
                        }
                        DoRefresh(refreshData);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(displayMessage))
                    {
                        showMessageBoxFunc(displayMessage, "Error", MessageBoxButtons.OK, icon);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Provides access to the credential service for the program.
    /// </summary>
    public static CredentialService CredentialCache
    {
        get
        {
            // Loaded on first use, after Main has loaded the settings (a field initialiser would run in the type
            // initialiser, before LoadSettings, and the saved cache would be lost at exit).
            return _credentialService ??= CredentialService.LoadCredentialCacheFromSettings();
        }
    }

    /// <summary>
    /// Credential service used to store user credentials entered on the login form
    /// </summary>
    private static CredentialService _credentialService;

    private static LoggerAdapter _traceLogger;

    static Program()
    {
        _traceLogger = LogManagerAdapter.GetLogger(typeof(Program));
    }
}
