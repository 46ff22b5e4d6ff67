// Stand-in for the Serilog.Sinks.SignalR package: only the members RenveFen calls.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNet.SignalR;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    /// <summary>
    /// Adds WriteTo.SignalR: every event is sent to all clients of the given hub context through
    /// the client method "sendLogEvent".
    /// </summary>
    public static class SignalRSinkExtensions
    {
        public static LoggerConfiguration SignalR(
            this LoggerSinkConfiguration loggerConfiguration,
            IHubContext context,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            IFormatProvider formatProvider = null)
        {
            if (loggerConfiguration == null) throw new ArgumentNullException(nameof(loggerConfiguration));
            if (context == null) throw new ArgumentNullException(nameof(context));
            return loggerConfiguration.Sink(new SignalRSink(context, formatProvider), restrictedToMinimumLevel);
        }
    }

    /// <summary>
    /// Sends a flattened copy of each event (timestamp, level, rendered message, exception and
    /// properties as text) to the hub's clients.
    /// </summary>
    public class SignalRSink : ILogEventSink
    {
        private readonly IHubContext _context;
        private readonly IFormatProvider _formatProvider;

        public SignalRSink(IHubContext context, IFormatProvider formatProvider = null)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null) throw new ArgumentNullException(nameof(logEvent));
            var properties = new Dictionary<string, string>();
            foreach (var property in logEvent.Properties)
            {
                var writer = new StringWriter();
                property.Value.Render(writer, null, _formatProvider);
                properties[property.Key] = writer.ToString();
            }
            var data = new Serilog.Sinks.SignalR.Data.LogEvent
            {
                Timestamp = logEvent.Timestamp,
                Level = logEvent.Level.ToString(),
                MessageTemplate = logEvent.MessageTemplate.Text,
                RenderedMessage = logEvent.RenderMessage(_formatProvider),
                Exception = logEvent.Exception?.ToString(),
                Properties = properties
            };
            dynamic all = _context.Clients.All;
            all.sendLogEvent(data);
        }
    }

}

namespace Serilog.Sinks.SignalR.Data
{
    /// <summary>The payload sent to clients for one log event (read by the client's server log view).</summary>
    public class LogEvent
    {
        public DateTimeOffset Timestamp { get; set; }
        public string Level { get; set; }
        public string MessageTemplate { get; set; }
        public string RenderedMessage { get; set; }
        public string Exception { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
