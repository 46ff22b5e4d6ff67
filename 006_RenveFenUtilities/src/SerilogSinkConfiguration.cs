using System.Collections.Generic;
using Serilog.Events;

namespace RenveFen.Utilities
{
    /// <summary>
    /// SerilogSinkConfiguration class.
    /// </summary>
    public class SerilogSinkConfiguration
    {
        /// <summary>
        /// The message template.
        /// </summary>
        private readonly string? _messageTemplate;

        /// <summary>
        /// The minimum level.
        /// </summary>
        private readonly LogEventLevel? _minimumLevel;

        /// <summary>
        /// The serilog sink.
        /// </summary>
        private readonly SerilogSink _serilogSink;

        /// <summary>
        /// A value indicating whether the sink is enabled.
        /// </summary>
        private readonly bool _enabled;

        /// <summary>
        /// The additional properties.
        /// </summary>
        private readonly IReadOnlyDictionary<string, object> _additionalProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerilogSinkConfiguration"/> class.
        /// </summary>
        /// <param name="sink">The serilog sink.</param>
        /// <param name="enabled">A value indicating whether the sink is enabled.</param>
        /// <param name="minimumLevel">The minimum log event level.</param>
        /// <param name="messageTemplate">The message template.</param>
        /// <param name="additionalProperties">The additional properties.</param>
        public SerilogSinkConfiguration(
            SerilogSink sink,
            bool enabled = true,
            LogEventLevel? minimumLevel = null,
            string? messageTemplate = null,
            IDictionary<string, object>? additionalProperties = null)
        {
            // Null is stored rather than replaced, so MessageTemplate applies its default layout
            // on every read.
            this._messageTemplate = messageTemplate;
            // Null is stored rather than replaced, so MinimumLevel falls back to Information when
            // read.
            this._minimumLevel = minimumLevel;
            this._serilogSink = sink;
            // Defaults to true, so a sink built from only its SerilogSink is enabled.
            this._enabled = enabled;

            // A dictionary that also implements IReadOnlyDictionary, such as Dictionary, is kept
            // by reference, so later changes by the caller show through; one that does not is
            // dropped silently, as is null, in favour of an empty dictionary.
            this._additionalProperties =
                additionalProperties as IReadOnlyDictionary<string, object> ??
                new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets the serilog sink.
        /// </summary>
        public SerilogSink Sink => this._serilogSink;

        /// <summary>
        /// Gets a value indicating whether the sink is enabled.
        /// </summary>
        public bool Enabled => this._enabled;

        /// <summary>
        /// Gets the additional properties.
        /// </summary>
        public IReadOnlyDictionary<string, object> AdditionalProperties => this._additionalProperties;

        /// <summary>
        /// Gets the message template.
        /// </summary>
        public string MessageTemplate => this._messageTemplate ??
            "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} {Level} {SourceContext}] {Message}{NewLine}{Exception}";

        /// <summary>
        /// Gets the minimum log event level.
        /// </summary>
        public LogEventLevel MinimumLevel => this._minimumLevel ?? LogEventLevel.Information;
    }
}
