// Stand-in for Audit.EntityFramework: only the members RenveFen calls, written from its callers.
// Audit events are built from the EF6 change tracker around SaveChanges.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Audit.Core;
using Audit.EntityFramework.ConfigurationApi;
using Newtonsoft.Json;

namespace Audit.EntityFramework
{
    /// <summary>One changed column of an updated entity.</summary>
    public class EventEntryChange
    {
        public string ColumnName { get; set; }
        public object OriginalValue { get; set; }
        public object NewValue { get; set; }
    }

    /// <summary>One inserted, updated or deleted entity.</summary>
    public class EventEntry
    {
        [JsonIgnore]
        internal DbEntityEntry Entry { get; set; }

        public string Table { get; set; }
        public string Action { get; set; }
        public IDictionary<string, object> PrimaryKey { get; set; }
        public IDictionary<string, object> ColumnValues { get; set; }
        public List<EventEntryChange> Changes { get; set; }
        public Dictionary<string, object> CustomFields { get; set; } = new Dictionary<string, object>();

        [JsonIgnore]
        public object Entity => Entry?.Entity;

        public DbEntityEntry GetEntry() => Entry;

        public string ToJson() => JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
    }

    /// <summary>The entities of one SaveChanges call.</summary>
    public class EntityFrameworkEvent
    {
        public string Database { get; set; }
        public string TransactionId { get; set; }
        public List<EventEntry> Entries { get; set; } = new List<EventEntry>();
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class AuditEventEntityFramework : AuditEvent
    {
        public EntityFrameworkEvent EntityFrameworkEvent { get; set; }
    }

    public static class AuditScopeExtensions
    {
        public static EntityFrameworkEvent GetEntityFrameworkEvent(this AuditScope auditScope) =>
            (auditScope?.Event as AuditEventEntityFramework)?.EntityFrameworkEvent;
    }

    /// <summary>Per-context audit settings, set through <see cref="Configuration.Setup"/>.</summary>
    internal class ContextSettings
    {
        public bool OptIn;
        public readonly HashSet<Type> Included = new HashSet<Type>();
        public readonly List<Func<Type, bool>> IncludedWhen = new List<Func<Type, bool>>();
        public readonly Dictionary<Type, HashSet<string>> IgnoredProperties = new Dictionary<Type, HashSet<string>>();

        /// <summary>
        /// Only the fluent settings decide here, for types and properties alike.
        /// Audit.EntityFramework also honours the AuditInclude and AuditIgnore attributes on entity
        /// classes and AuditIgnore on properties, which this stub never reads.
        /// </summary>
        public bool IsAudited(Type entityType) =>
            !OptIn || Included.Contains(entityType) || IncludedWhen.Any(x => x(entityType));

        public bool IsIgnored(Type entityType, string propertyName) =>
            IgnoredProperties.TryGetValue(entityType, out var names) && names.Contains(propertyName);
    }

    public static class Configuration
    {
        internal static readonly Dictionary<Type, ContextSettings> Settings = new Dictionary<Type, ContextSettings>();

        public static IContextConfigurator Setup() => new ContextConfigurator();

        internal static ContextSettings For(Type contextType)
        {
            lock (Settings)
            {
                for (var type = contextType; type != null; type = type.BaseType)
                {
                    if (Settings.TryGetValue(type, out var settings))
                    {
                        return settings;
                    }
                }
                return null;
            }
        }

        internal static ContextSettings GetOrAdd(Type contextType)
        {
            lock (Settings)
            {
                if (!Settings.TryGetValue(contextType, out var settings))
                {
                    settings = new ContextSettings();
                    Settings[contextType] = settings;
                }
                return settings;
            }
        }
    }

    internal class ContextConfigurator : IContextConfigurator
    {
        public IModeConfigurator<T> ForContext<T>(Action<IContextSettingsConfigurator<T>> config = null) where T : DbContext
        {
            var configurator = new Configurator<T>(Configuration.GetOrAdd(typeof(T)));
            config?.Invoke(configurator);
            return configurator;
        }
    }

    internal class Configurator<T> : IContextSettingsConfigurator<T>, IModeConfigurator<T>, IExcludeConfigurator<T>, IIncludeConfigurator<T>
    {
        private readonly ContextSettings _settings;

        public Configurator(ContextSettings settings) => _settings = settings;

        public IContextSettingsConfigurator<T> ForEntity<TEntity>(Action<IContextEntitySetting<TEntity>> config)
        {
            config?.Invoke(new EntitySetting<TEntity>(_settings));
            return this;
        }

        public IIncludeConfigurator<T> UseOptIn()
        {
            _settings.OptIn = true;
            return this;
        }

        public IExcludeConfigurator<T> UseOptOut()
        {
            _settings.OptIn = false;
            return this;
        }

        public IIncludeConfigurator<T> Include<TEntity>()
        {
            _settings.Included.Add(typeof(TEntity));
            return this;
        }

        public IIncludeConfigurator<T> IncludeAny(Func<Type, bool> predicate)
        {
            _settings.IncludedWhen.Add(predicate);
            return this;
        }
    }

    internal class EntitySetting<TEntity> : IContextEntitySetting<TEntity>
    {
        private readonly ContextSettings _settings;

        public EntitySetting(ContextSettings settings) => _settings = settings;

        public IContextEntitySetting<TEntity> Ignore(Expression<Func<TEntity, object>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            var name = ((MemberExpression)body).Member.Name;
            if (!_settings.IgnoredProperties.TryGetValue(typeof(TEntity), out var names))
            {
                names = new HashSet<string>();
                _settings.IgnoredProperties[typeof(TEntity)] = names;
            }
            names.Add(name);
            return this;
        }
    }

    /// <summary>
    /// EF6 DbContext that writes an <see cref="AuditEventEntityFramework"/> for each SaveChanges,
    /// covering the entities that the context's settings audit.
    /// </summary>
    public abstract class AuditDbContext : DbContext
    {
        protected AuditDbContext() : base()
        {
        }

        protected AuditDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        protected AuditDbContext(DbConnection existingConnection, bool contextOwnsConnection) : base(existingConnection, contextOwnsConnection)
        {
        }

        public override int SaveChanges()
        {
            var auditEvent = CreateAuditEvent();
            if (auditEvent == null)
            {
                return base.SaveChanges();
            }
            try
            {
                var result = base.SaveChanges();
                CompleteAuditEvent(auditEvent, null);
                return result;
            }
            catch (Exception ex)
            {
                CompleteAuditEvent(auditEvent, ex);
                throw;
            }
        }

        public override Task<int> SaveChangesAsync() => SaveChangesAsync(CancellationToken.None);

        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            var auditEvent = CreateAuditEvent();
            if (auditEvent == null)
            {
                return await base.SaveChangesAsync(cancellationToken);
            }
            try
            {
                var result = await base.SaveChangesAsync(cancellationToken);
                CompleteAuditEvent(auditEvent, null);
                return result;
            }
            catch (Exception ex)
            {
                CompleteAuditEvent(auditEvent, ex);
                throw;
            }
        }

        private AuditEventEntityFramework CreateAuditEvent()
        {
            if (Audit.Core.Configuration.AuditDisabled || Audit.Core.Configuration.DataProvider == null)
            {
                return null;
            }
            var settings = Audit.EntityFramework.Configuration.For(GetType()) ?? new ContextSettings();
            ChangeTracker.DetectChanges();
            var entries = new List<EventEntry>();
            foreach (var entry in ChangeTracker.Entries().Where(x => x.State == EntityState.Added || x.State == EntityState.Modified || x.State == EntityState.Deleted))
            {
                var entityType = System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entry.Entity.GetType());
                if (!settings.IsAudited(entityType))
                {
                    continue;
                }
                var eventEntry = new EventEntry
                {
                    Entry = entry,
                    Table = GetTableName(entityType),
                    Action = entry.State == EntityState.Added ? "Insert" : entry.State == EntityState.Modified ? "Update" : "Delete"
                };
                var columns = GetColumnNames(entityType);
                var values = entry.State == EntityState.Deleted ? entry.OriginalValues : entry.CurrentValues;
                eventEntry.ColumnValues = values.PropertyNames.Where(x => !settings.IsIgnored(entityType, x)).ToDictionary(x => Column(columns, x), x => values[x]);
                if (entry.State == EntityState.Modified)
                {
                    eventEntry.Changes = entry.OriginalValues.PropertyNames
                        .Where(x => !settings.IsIgnored(entityType, x) && !Equals(entry.OriginalValues[x], entry.CurrentValues[x]))
                        .Select(x => new EventEntryChange { ColumnName = Column(columns, x), OriginalValue = entry.OriginalValues[x], NewValue = entry.CurrentValues[x] })
                        .ToList();
                }
                if (entry.State != EntityState.Added)
                {
                    // A deleted row has no state entry after the save, so its key is read now.
                    eventEntry.PrimaryKey = GetPrimaryKey(entry.Entity, columns);
                }
                entries.Add(eventEntry);
            }
            if (entries.Count == 0)
            {
                return null;
            }
            return new AuditEventEntityFramework
            {
                EventType = GetType().Name,
                EntityFrameworkEvent = new EntityFrameworkEvent
                {
                    Database = Database.Connection.Database,
                    TransactionId = Guid.NewGuid().ToString(),
                    Entries = entries
                }
            };
        }

        private void CompleteAuditEvent(AuditEventEntityFramework auditEvent, Exception exception)
        {
            var ef = auditEvent.EntityFrameworkEvent;
            ef.Success = exception == null;
            ef.ErrorMessage = exception?.GetBaseException().Message;
            foreach (var eventEntry in ef.Entries.Where(x => x.PrimaryKey == null))
            {
                // Keys of inserted rows are read after the save, so identity values are known.
                var entity = eventEntry.Entry.Entity;
                eventEntry.PrimaryKey = eventEntry.Entry.State == EntityState.Detached
                    ? new Dictionary<string, object>()
                    : GetPrimaryKey(entity, GetColumnNames(System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entity.GetType())));
            }
            // In this stub the scope, and with it every OnScopeCreated action, comes into being
            // only after base.SaveChanges has finished. Audit.EntityFramework creates the scope
            // before the save and completes it afterwards.
            using (var scope = new AuditScope(auditEvent))
            {
                scope.Save();
            }
        }

        private IDictionary<string, object> GetPrimaryKey(object entity, IDictionary<string, string> columns)
        {
            var stateEntry = ((IObjectContextAdapter)this).ObjectContext.ObjectStateManager.GetObjectStateEntry(entity);
            var key = stateEntry.EntityKey?.EntityKeyValues;
            return key == null
                ? new Dictionary<string, object>()
                : key.ToDictionary(x => Column(columns, x.Key), x => x.Value);
        }

        private static string Column(IDictionary<string, string> columns, string propertyName) =>
            columns.TryGetValue(propertyName, out var column) ? column : propertyName;

        /// <summary>Property name to column name of the entity's table mapping.</summary>
        private IDictionary<string, string> GetColumnNames(Type entityType)
        {
            var mapping = GetMappingFragment(entityType);
            return mapping == null
                ? new Dictionary<string, string>()
                : mapping.PropertyMappings.OfType<ScalarPropertyMapping>().ToDictionary(x => x.Property.Name, x => x.Column.Name);
        }

        private MappingFragment GetMappingFragment(Type entityType)
        {
            var workspace = ((IObjectContextAdapter)this).ObjectContext.MetadataWorkspace;
            var objectItems = (ObjectItemCollection)workspace.GetItemCollection(DataSpace.OSpace);
            var objectType = workspace.GetItems<EntityType>(DataSpace.OSpace).FirstOrDefault(x => objectItems.GetClrType(x) == entityType);
            if (objectType == null)
            {
                return null;
            }
            var entitySet = workspace.GetItems<EntityContainer>(DataSpace.CSpace).Single().EntitySets
                .FirstOrDefault(x => x.ElementType.Name == objectType.Name || objectType.BaseType != null && x.ElementType.Name == objectType.BaseType.Name);
            var mapping = entitySet == null ? null : workspace.GetItems<EntityContainerMapping>(DataSpace.CSSpace).Single().EntitySetMappings
                .FirstOrDefault(x => x.EntitySet == entitySet);
            return mapping?.EntityTypeMappings.SelectMany(x => x.Fragments).FirstOrDefault();
        }

        private string GetTableName(Type entityType)
        {
            var table = GetMappingFragment(entityType)?.StoreEntitySet;
            return table == null ? entityType.Name : table.Table ?? table.Name;
        }
    }
}

namespace Audit.EntityFramework.ConfigurationApi
{
    public interface IContextConfigurator
    {
        IModeConfigurator<T> ForContext<T>(Action<IContextSettingsConfigurator<T>> config = null) where T : DbContext;
    }

    public interface IContextSettingsConfigurator<T>
    {
        IContextSettingsConfigurator<T> ForEntity<TEntity>(Action<IContextEntitySetting<TEntity>> config);
    }

    public interface IContextEntitySetting<TEntity>
    {
        IContextEntitySetting<TEntity> Ignore(Expression<Func<TEntity, object>> property);
    }

    public interface IModeConfigurator<T>
    {
        IIncludeConfigurator<T> UseOptIn();
        IExcludeConfigurator<T> UseOptOut();
    }

    public interface IIncludeConfigurator<T>
    {
        IIncludeConfigurator<T> Include<TEntity>();
        IIncludeConfigurator<T> IncludeAny(Func<Type, bool> predicate);
    }

    /// <summary>
    /// This interface is empty in the stub, so opt-out mode offers no way to leave entity types
    /// out. Audit.EntityFramework provides Ignore and IgnoreAny here for that.
    /// </summary>
    public interface IExcludeConfigurator<T>
    {
    }
}
