using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// In-memory <see cref="DbSet{TEntity}"/> for <see cref="FakeRenveFenDbContext"/>. Rows live in a
    /// list; queries run as LINQ to Objects through <see cref="FakeDbAsyncQueryProvider{TEntity}"/>, so
    /// the async EF extensions (ToListAsync, FirstOrDefaultAsync...) work too. The key property names
    /// given to the constructor are what <see cref="Find"/> matches on, in the same order.
    /// </summary>
    public class FakeDbSet<TEntity> : DbSet<TEntity>, IQueryable<TEntity>, IDbAsyncEnumerable<TEntity> where TEntity : class
    {
        private readonly ObservableCollection<TEntity> _data = new ObservableCollection<TEntity>();
        private readonly IQueryable<TEntity> _query;
        private readonly PropertyInfo[] _keyProperties;

        public FakeDbSet(params string[] keyNames)
        {
            _query = _data.AsQueryable();
            // Key names are matched ignoring case (CompanyID finds CompanyId).
            _keyProperties = keyNames.Select(name => typeof(TEntity).GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase)
                ?? throw new ArgumentException($"{typeof(TEntity).Name} has no property {name}.", nameof(keyNames))).ToArray();
        }

        public override TEntity Add(TEntity entity)
        {
            _data.Add(entity);
            return entity;
        }

        public override IEnumerable<TEntity> AddRange(IEnumerable<TEntity> entities)
        {
            var added = entities.ToList();
            added.ForEach(x => _data.Add(x));
            return added;
        }

        public override TEntity Attach(TEntity entity)
        {
            if (!_data.Contains(entity))
            {
                _data.Add(entity);
            }
            return entity;
        }

        public override TEntity Remove(TEntity entity)
        {
            _data.Remove(entity);
            return entity;
        }

        public override IEnumerable<TEntity> RemoveRange(IEnumerable<TEntity> entities)
        {
            var removed = entities.ToList();
            removed.ForEach(x => _data.Remove(x));
            return removed;
        }

        public override TEntity Create() => Activator.CreateInstance<TEntity>();

        public override TDerivedEntity Create<TDerivedEntity>() => Activator.CreateInstance<TDerivedEntity>();

        /// <summary>The row whose key properties equal keyValues, in the order the key names were given; null when none.</summary>
        public override TEntity Find(params object[] keyValues)
        {
            if (keyValues == null || keyValues.Length != _keyProperties.Length)
            {
                throw new ArgumentException($"{typeof(TEntity).Name} has {_keyProperties.Length} key value(s).", nameof(keyValues));
            }
            return _data.SingleOrDefault(row => _keyProperties.Select((p, i) => Equals(p.GetValue(row), ChangeType(keyValues[i], p.PropertyType))).All(x => x));
        }

        public override Task<TEntity> FindAsync(params object[] keyValues) => Task.FromResult(Find(keyValues));

        public override Task<TEntity> FindAsync(CancellationToken cancellationToken, params object[] keyValues) => Task.FromResult(Find(keyValues));

        public override ObservableCollection<TEntity> Local => _data;

        /// <summary>Navigation loading does not apply in memory: the objects are already linked.</summary>
        public override DbQuery<TEntity> Include(string path) => this;

        public override DbQuery<TEntity> AsNoTracking() => this;

        private static object ChangeType(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return value == null || target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target);
        }

        Type IQueryable.ElementType => _query.ElementType;

        Expression IQueryable.Expression => _query.Expression;

        IQueryProvider IQueryable.Provider => new FakeDbAsyncQueryProvider<TEntity>(_query.Provider);

        IEnumerator IEnumerable.GetEnumerator() => _data.GetEnumerator();

        IEnumerator<TEntity> IEnumerable<TEntity>.GetEnumerator() => _data.GetEnumerator();

        IDbAsyncEnumerator<TEntity> IDbAsyncEnumerable<TEntity>.GetAsyncEnumerator() => new FakeDbAsyncEnumerator<TEntity>(_data.GetEnumerator());

        IDbAsyncEnumerator IDbAsyncEnumerable.GetAsyncEnumerator() => new FakeDbAsyncEnumerator<TEntity>(_data.GetEnumerator());
    }
}
