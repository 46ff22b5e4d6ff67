// Stand-in for Audit.NET (namespace Audit.Core): only the members RenveFen calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Audit.Core
{
    /// <summary>When a custom action runs.</summary>
    public enum ActionType
    {
        OnScopeCreated,
        OnEventSaving,
        OnEventSaved
    }

    /// <summary>An audit event: type, time and free custom fields, stored as JSON.</summary>
    public class AuditEvent
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public string EventType { get; set; }

        public DateTime StartDate { get; set; } = DateTime.Now;

        public DateTime? EndDate { get; set; }

        public Dictionary<string, object> CustomFields { get; set; } = new Dictionary<string, object>();

        public string ToJson() => JsonConvert.SerializeObject(this, GetType(), JsonSettings);

        public static T FromJson<T>(string json) where T : AuditEvent => JsonConvert.DeserializeObject<T>(json, JsonSettings);

        public static AuditEvent FromJson(string json) => FromJson<AuditEvent>(json);
    }

    /// <summary>Where audit events are stored.</summary>
    public abstract class AuditDataProvider
    {
        public abstract object InsertEvent(AuditEvent auditEvent);

        public virtual Task<object> InsertEventAsync(AuditEvent auditEvent) => Task.FromResult(InsertEvent(auditEvent));
    }

    /// <summary>Process-wide audit settings.</summary>
    public static class Configuration
    {
        private static readonly List<KeyValuePair<ActionType, Action<AuditScope>>> CustomActions = new List<KeyValuePair<ActionType, Action<AuditScope>>>();

        public static bool AuditDisabled { get; set; }

        /// <summary>
        /// Left unset, this stays null, so Save hands nothing to a provider in this stub; Audit.NET
        /// instead starts with a file data provider that writes each event as JSON.
        /// </summary>
        public static AuditDataProvider DataProvider { get; set; }

        public static AuditConfigurator Setup() => new AuditConfigurator();

        public static void AddCustomAction(ActionType when, Action<AuditScope> action)
        {
            lock (CustomActions)
            {
                CustomActions.Add(new KeyValuePair<ActionType, Action<AuditScope>>(when, action));
            }
        }

        internal static void InvokeCustomActions(ActionType when, AuditScope scope)
        {
            List<KeyValuePair<ActionType, Action<AuditScope>>> actions;
            lock (CustomActions)
            {
                actions = new List<KeyValuePair<ActionType, Action<AuditScope>>>(CustomActions);
            }
            foreach (var action in actions)
            {
                if (action.Key == when)
                {
                    action.Value(scope);
                }
            }
        }
    }

    /// <summary>Fluent set-up returned by <see cref="Configuration.Setup"/>.</summary>
    public class AuditConfigurator
    {
        public AuditConfigurator UseCustomProvider(AuditDataProvider provider)
        {
            Configuration.DataProvider = provider;
            return this;
        }
    }

    /// <summary>One audit event on its way to the data provider.</summary>
    public class AuditScope : IDisposable
    {
        private bool _discarded;
        private bool _saved;

        public AuditScope(AuditEvent auditEvent)
        {
            Event = auditEvent;
            Configuration.InvokeCustomActions(ActionType.OnScopeCreated, this);
        }

        public AuditEvent Event { get; }

        public object EventId { get; private set; }

        /// <summary>Drops the event: nothing is stored.</summary>
        public void Discard() => _discarded = true;

        /// <summary>Runs the OnEventSaving actions and hands the event to the data provider, once.</summary>
        public void Save()
        {
            if (_saved || Configuration.AuditDisabled)
            {
                return;
            }
            _saved = true;
            Event.EndDate = DateTime.Now;
            Configuration.InvokeCustomActions(ActionType.OnEventSaving, this);
            if (_discarded || Configuration.DataProvider == null)
            {
                return;
            }
            EventId = Configuration.DataProvider.InsertEvent(Event);
            Configuration.InvokeCustomActions(ActionType.OnEventSaved, this);
        }

        public void Dispose() => Save();

        /// <summary>Stores a one-off event whose custom fields are the public properties of extraFields.</summary>
        public static void Log(string eventType, object extraFields)
        {
            var auditEvent = new AuditEvent { EventType = eventType };
            if (extraFields != null)
            {
                foreach (var property in JObject.FromObject(extraFields, JsonSerializer.Create(new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore })).Properties())
                {
                    auditEvent.CustomFields[property.Name] = property.Value;
                }
            }
            using (var scope = new AuditScope(auditEvent))
            {
                scope.Save();
            }
        }
    }
}
