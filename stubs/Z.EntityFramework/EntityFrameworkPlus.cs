// Stand-in for Z.EntityFramework.Plus (EF6): batch Delete/Update and Future, done through EF6 itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Z.EntityFramework;

namespace Z.EntityFramework.Plus
{
    public static class BatchDeleteExtensions
    {
        /// <summary>Deletes the rows the query selects; returns how many.</summary>
        public static int Delete<T>(this IQueryable<T> query) where T : class => QueryContext.Delete(query);

        public static Task<int> DeleteAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default(CancellationToken)) where T : class =>
            QueryContext.DeleteAsync(query, cancellationToken);
    }

    public static class BatchUpdateExtensions
    {
        /// <summary>Sets the properties named in updateFactory on every row the query selects; returns how many.</summary>
        public static int Update<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory) where T : class => QueryContext.Update(query, updateFactory);

        public static Task<int> UpdateAsync<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory, CancellationToken cancellationToken = default(CancellationToken)) where T : class =>
            QueryContext.UpdateAsync(query, updateFactory, cancellationToken);
    }

    /// <summary>A deferred query: it runs the first time it is enumerated, then keeps its rows.</summary>
    public class QueryFutureEnumerable<T> : IEnumerable<T>
    {
        private readonly Lazy<List<T>> _rows;

        public QueryFutureEnumerable(IQueryable<T> query)
        {
            _rows = new Lazy<List<T>>(query.ToList);
        }

        public IEnumerator<T> GetEnumerator() => _rows.Value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class QueryFutureExtensions
    {
        public static QueryFutureEnumerable<T> Future<T>(this IQueryable<T> query) => new QueryFutureEnumerable<T>(query);
    }
}
