/*
 * Carries a notification's topic, type and a string-to-string map of objects as event data; the
 * constructor sets all three, and only this class can reassign them.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Events {
    public class NotificationEventArgs : System.EventArgs {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(NotificationEventArgs));

        public NotificationEventArgs(string topic, string type, Dictionary<string, string> objects) {
            Topic = topic;
            Type = type;
            Objects = objects;
        }

        public string Topic { get; private set; }
        public string Type { get; private set; }
        /// <summary>
        /// Holds the caller's dictionary reference itself, so later changes the caller makes to it
        /// show here.
        /// </summary>
        public Dictionary<string, string> Objects { get; private set; }
    }
}
