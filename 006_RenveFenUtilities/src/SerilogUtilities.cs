/*
 * Builds the global Serilog logger from a list of sink settings and fills in a default for any of
 * the four sink kinds that is missing. It also exposes the level switch, the settings passed in,
 * and a shared stream of log events. Each SetupLogger call replaces Log.Logger and then attaches
 * process-wide fatal-exception handlers once, guarded by a lock and a flag. Those handlers write
 * through the static Log class, so they report to whichever logger the latest call installed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.AspNet.SignalR;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities;

public static class SerilogUtilities
{
  /// <summary>
  /// Set only while WireLock is held; once true, later setup calls attach no more handlers.
  /// </summary>
  private static volatile bool _handlersWired;
  private static readonly object WireLock = new();

  private static IReadOnlyList<SerilogSinkConfiguration> _configuredSinks;
  public static IReadOnlyList<SerilogSinkConfiguration> ConfiguredSinks
  {
    get
    {
      return _configuredSinks;
    }

    private set
    {
      _configuredSinks = value;
    }
  }

  /// <summary>
  /// Shared by every logger built here, so changing MinimumLevel at runtime adjusts the current
  /// logger without rebuilding it; it starts at Information.
  /// </summary>
  private static readonly LoggingLevelSwitch _loggingLevelSwitch = new LoggingLevelSwitch( LogEventLevel.Information );
  public static LoggingLevelSwitch LoggingLevelSwitch
  {
    get
    {
      return _loggingLevelSwitch;
    }
  }

  /// <summary>
  /// Stays null until the observer sink's callback below has run.
  /// </summary>
  private static IObservable<LogEvent> _logEvents;
  public static IObservable<LogEvent> LogEvents
  {
    get
    {
      return _logEvents;
    }

    private set
    {
      _logEvents = value;
    }
  }

  public static ILogger SetupLogger( params SerilogSinkConfiguration[] sinkConfigurations )
  {
    // A null array becomes an empty list, so every sink falls back to its default below.
    var configuredSinks = new List<SerilogSinkConfiguration>( sinkConfigurations ?? [] );

    var loggerConfiguration = new LoggerConfiguration()
      .MinimumLevel.ControlledBy( LoggingLevelSwitch );

    // A tracing level above zero also requests Verbose as the minimum level, next to the switch
    // set just above.
    if ( LoggerAdapter.ConfiguredTracingLevel is > 0 )
      loggerConfiguration.MinimumLevel.Is( LogEventLevel.Verbose );

    // Only the first setting of each kind counts. Without one, file logging is on at Information,
    // writing one file per day from the Logs/log-.txt pattern. Any supplied file setting must
    // carry a Path entry, because it is read by key here and again when logged.
    var fileSinkConfiguration = configuredSinks.Find( x => x.Sink == SerilogSink.File ) ??
                                new SerilogSinkConfiguration( SerilogSink.File, true, LogEventLevel.Information,
                                  additionalProperties: new Dictionary<string, object> { { "Path", @"Logs/log-.txt" } } );
    // The async wrapper moves file writes off the logging thread; CloseAndFlush in the crash
    // handler drains that buffer.
    if ( fileSinkConfiguration.Enabled )
      loggerConfiguration
        .WriteTo.Async( x =>
          x.File( fileSinkConfiguration.AdditionalProperties["Path"].ToString(), fileSinkConfiguration.MinimumLevel,
            DEFAULT_SERILOG_OUTPUT_TEMPLATE_STRING, rollingInterval: RollingInterval.Day ) );

    // Console, SignalR and Debug default to disabled when no setting is given.
    var consoleSinkConfiguration = configuredSinks.Find( x => x.Sink == SerilogSink.Console ) ??
                                   new SerilogSinkConfiguration( SerilogSink.Console, false, LogEventLevel.Information );
    if ( consoleSinkConfiguration.Enabled )
      loggerConfiguration
        .WriteTo.Console( consoleSinkConfiguration.MinimumLevel, consoleSinkConfiguration.MessageTemplate,
          theme: AnsiConsoleTheme.Code );

    var signalrSinkConfiguration = configuredSinks.Find( x => x.Sink == SerilogSink.SignalR ) ??
                                   new SerilogSinkConfiguration( SerilogSink.SignalR, false, LogEventLevel.Information,
                                     additionalProperties: new Dictionary<string, object> { { "Hub", null } } );
    // A Hub value that is not an IHubContext is passed on as null.
    if ( signalrSinkConfiguration.Enabled )
      loggerConfiguration
        .WriteTo.SignalR( signalrSinkConfiguration.AdditionalProperties["Hub"] as IHubContext,
          signalrSinkConfiguration.MinimumLevel );

    var debugSinkConfiguration = configuredSinks.Find( x => x.Sink == SerilogSink.Debug ) ??
                                 new SerilogSinkConfiguration( SerilogSink.Debug, false, LogEventLevel.Debug );
    if ( debugSinkConfiguration.Enabled )
      loggerConfiguration.WriteTo.Debug( debugSinkConfiguration.MinimumLevel, debugSinkConfiguration.MessageTemplate );

    // Publish().RefCount() lets any number of LogEvents subscribers share one underlying
    // subscription.
    loggerConfiguration.WriteTo
      .Observers( events => LogEvents = events.Publish().RefCount() );

    // Assigned before the messages below, so they already reach the new sinks.
    Log.Logger = loggerConfiguration.CreateLogger();

    if ( LoggerAdapter.ConfiguredTracingLevel is > 0 )
      Log.Warning( "Tracing is enabled at level {ConfiguredTracingLevel} - Performance may be severely impacted.",
        LoggerAdapter.ConfiguredTracingLevel );

    Log.Information( "Logger setup complete" );
    Log.Information(
      "Sinks: Log to Console [{logToConsole}] - Log to Debug [{logToDebug}] - Log to File [{logToFile}] - Log to SignalR [{logToSignalR}]",
      consoleSinkConfiguration.Enabled, debugSinkConfiguration.Enabled, fileSinkConfiguration.Enabled,
      signalrSinkConfiguration.Enabled );

    if ( fileSinkConfiguration.Enabled )
      Log.Information( "Log path: {logPath}", fileSinkConfiguration.AdditionalProperties["Path"] );
    Log.Information( "Default Logging level: {loggingLevelSwitch}", LoggingLevelSwitch.MinimumLevel );

    // Stores a copy of the settings passed in, not the defaults filled in above, so a sink running
    // on its default is absent here.
    ConfiguredSinks = new List<SerilogSinkConfiguration>( configuredSinks );

    WireGlobalHandlersOnce();
    return Log.Logger;
  }

  private static void WireGlobalHandlersOnce()
  {
    lock ( WireLock )
    {
      if ( _handlersWired )
        return;

      AppDomain.CurrentDomain.UnhandledException += ( s, e ) =>
      {
        // ExceptionObject can be any object; a non-Exception is replaced by a placeholder so Fatal
        // still receives an exception.
        Log.Fatal( e.ExceptionObject as Exception ?? new Exception( "Non-Exception thrown via AppDomain.UnhandledException" ),
          "Unhandled AppDomain exception" );
        try
        {
          // Flushes buffered sinks before the process goes down; a failure here is swallowed so
          // the handler itself does not throw.
          Log.CloseAndFlush();
        }
        catch
        {
          // ignored
        }
      };

      TaskScheduler.UnobservedTaskException += ( s, e ) =>
      {
        try
        {
          // Flatten lifts nested AggregateExceptions to one level so each inner exception is
          // logged; SetObserved then marks the task exception as handled.
          Log.Fatal( e.Exception.Flatten(), "Unobserved Task exception" );
          e.SetObserved();
        }
        catch
        {
          // ignored
        }
      };

      // Runs inside the once-only block, so if the first setup happens before a message loop runs,
      // no later call attaches the UI handler.
      WireWinFormsUiHandler();

      _handlersWired = true;
    }
  }

  private static void WireWinFormsUiHandler()
  {
    try
    {
      // Application.MessageLoop reflects the calling thread only, so the handler attaches only
      // when setup runs on a UI thread whose loop is already running.
      if ( !Application.MessageLoop ) return;
      // The handler is attached before the mode is set: once a window exists, as it does while a
      // message loop runs, setting the mode throws, and the catch below ignores that.
      Application.ThreadException += ( s, e ) => { Log.Fatal( e.Exception, "WinForms UI thread exception" ); };
      Application.SetUnhandledExceptionMode( UnhandledExceptionMode.CatchException );
    }
    catch
    {
    }
  }

  /// <summary>
  /// Used as the file sink's output template; the console and debug sinks take their settings'
  /// MessageTemplate instead.
  /// </summary>
  public const string DEFAULT_SERILOG_OUTPUT_TEMPLATE_STRING = "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} {Level} {SourceContext}] {Message}{NewLine}{Exception}";

  public const string SERILOG_SIGNAL_R_HUB_NAME = "SignalRSerilogHub";

  public const string SERILOG_SIGNAL_R_CLIENT_LISTEN_METHOD_NAME = "sendLogEvent";
}
