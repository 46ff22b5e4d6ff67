// Stand-in for the Serilog.Sinks.Observable package: only the members RenveFen calls.
using System;
using System.Reactive.Subjects;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    /// <summary>
    /// Adds WriteTo.Observers: every event written to the logger is pushed to observers of an
    /// IObservable&lt;LogEvent&gt; handed once to the configure callback.
    /// </summary>
    public static class ObservableSinkExtensions
    {
        public static LoggerConfiguration Observers(
            this LoggerSinkConfiguration sinkConfiguration,
            Action<IObservable<LogEvent>> configureObservers,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            LoggingLevelSwitch levelSwitch = null)
        {
            if (sinkConfiguration == null) throw new ArgumentNullException(nameof(sinkConfiguration));
            if (configureObservers == null) throw new ArgumentNullException(nameof(configureObservers));
            var sink = new ObservableSink();
            configureObservers(sink.Events);
            return sinkConfiguration.Sink(sink, restrictedToMinimumLevel, levelSwitch);
        }
    }

    /// <summary>
    /// Sink that forwards each event to a subject; disposing the sink completes the sequence.
    /// </summary>
    internal sealed class ObservableSink : ILogEventSink, IDisposable
    {
        private readonly Subject<LogEvent> _subject = new Subject<LogEvent>();
        private readonly object _sync = new object();

        public IObservable<LogEvent> Events => _subject;

        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null) throw new ArgumentNullException(nameof(logEvent));
            // Observers are called one at a time, as Rx requires.
            lock (_sync)
            {
                _subject.OnNext(logEvent);
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _subject.OnCompleted();
                _subject.Dispose();
            }
        }
    }
}
