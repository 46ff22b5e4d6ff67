/*
 * Immutable event data that carries a topic string, a type string and a dictionary of related ids,
 * all set once in the constructor and exposed through get-only properties.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Client.Helpers.Events
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(string topic, string type, Dictionary<string, string> objects)
        {
            Topic = topic;
            Type = type;
            // The caller's dictionary is stored by reference, so later changes the caller makes to
            // it show through Objects.
            Objects = objects;
        }
        #region Properties
        /// <summary>
        /// The topic.
        /// Company.QnR.MovingToReview
        /// </summary>
        public string Topic { get; }

        /// <summary>
        /// The type.
        /// Review
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// Object containing relevant Ids.
        /// </summary>
        public Dictionary<string, string> Objects { get;}

        #endregion

        #region private props
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(NotificationEventArgs));
        #endregion //private props

    }
}
