// Stand-in for Z.EntityFramework.Extensions (EF6) and Z.BulkOperations: query and bulk operations done through EF6 itself.
// The callers reach DeleteFromQuery, UpdateFromQuery and BulkSaveChanges with only System.Data.Entity imported, so they are
// declared there; BulkInsert is called from files importing Z.EntityFramework.Extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Z.BulkOperations;
using Z.EntityFramework;

namespace Z.BulkOperations
{
    /// <summary>Options of a bulk operation; the stand-in takes them and saves through EF6 as usual.</summary>
    public class BulkOperationOptions
    {
        public int BatchSize { get; set; }
        public int BatchTimeout { get; set; }
    }
}

namespace System.Data.Entity
{
    public static class DeleteFromQueryExtensions
    {
        public static int DeleteFromQuery<T>(this IQueryable<T> query) where T : class => QueryContext.Delete(query);

        public static Task<int> DeleteFromQueryAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default(CancellationToken)) where T : class =>
            QueryContext.DeleteAsync(query, cancellationToken);
    }

    public static class UpdateFromQueryExtensions
    {
        public static int UpdateFromQuery<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory) where T : class => QueryContext.Update(query, updateFactory);

        public static Task<int> UpdateFromQueryAsync<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory, CancellationToken cancellationToken = default(CancellationToken)) where T : class =>
            QueryContext.UpdateAsync(query, updateFactory, cancellationToken);
    }

    public static class BulkSaveChangesExtensions
    {
        public static int BulkSaveChanges(this DbContext context) => context.SaveChanges();

        public static Task<int> BulkSaveChangesAsync(this DbContext context, CancellationToken cancellationToken = default(CancellationToken)) =>
            context.SaveChangesAsync(cancellationToken);

        public static Task<int> BulkSaveChangesAsync(this DbContext context, BulkOperationOptions options, CancellationToken cancellationToken = default(CancellationToken)) =>
            context.SaveChangesAsync(cancellationToken);
    }
}

namespace Z.EntityFramework.Extensions
{
    using System.Data.Entity;

    public static class BulkInsertExtensions
    {
        /// <summary>Inserts the entities at once.</summary>
        public static void BulkInsert<T>(this DbContext context, IEnumerable<T> entities) where T : class
        {
            context.Set<T>().AddRange(entities);
            context.SaveChanges();
        }

        public static async Task BulkInsertAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken = default(CancellationToken)) where T : class
        {
            context.Set<T>().AddRange(entities);
            await context.SaveChangesAsync(cancellationToken);
        }
    }
}
