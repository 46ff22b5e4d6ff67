// Stand-in for Z.EntityFramework.Plus / Z.EntityFramework.Extensions: shared helper that finds the EF6 context
// behind a LINQ query and does batch work through it.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Z.EntityFramework
{
    internal static class QueryContext
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The DbContext that owns an EF6 query (a DbSet or a query composed on one). Other
        /// queries (in-memory ones) have none.
        /// </summary>
        public static DbContext GetContext(IQueryable query)
        {
            var internalQuery = query.GetType().GetProperty("InternalQuery", AnyInstance)?.GetValue(query)
                ?? query.Provider.GetType().GetField("_internalQuery", AnyInstance)?.GetValue(query.Provider);
            var internalContext = internalQuery?.GetType().GetProperty("InternalContext", AnyInstance)?.GetValue(internalQuery)
                ?? query.Provider.GetType().GetField("_internalContext", AnyInstance)?.GetValue(query.Provider);
            var context = internalContext?.GetType().GetProperty("Owner", AnyInstance)?.GetValue(internalContext) as DbContext;
            if (context == null)
            {
                throw new NotSupportedException("Batch operations need an Entity Framework query; " + query.GetType().Name + " has no DbContext.");
            }
            return context;
        }

        /// <summary>Attaches entities read without tracking, so the context can change or delete them.</summary>
        public static void Track<T>(DbContext context, IEnumerable<T> entities) where T : class
        {
            foreach (var entity in entities)
            {
                if (context.Entry(entity).State == EntityState.Detached)
                {
                    context.Set<T>().Attach(entity);
                }
            }
        }

        /// <summary>Applies the member assignments of a "x => new T { A = ..., B = ... }" expression to an entity.</summary>
        public static Action<T> CompileAssignments<T>(Expression<Func<T, T>> updateFactory)
        {
            if (!(updateFactory.Body is MemberInitExpression memberInit))
            {
                throw new ArgumentException("The update expression must be a member initialisation, such as x => new T { Property = value }.", nameof(updateFactory));
            }
            var target = updateFactory.Parameters[0];
            var assignments = memberInit.Bindings.Cast<MemberAssignment>()
                .Select(binding => Expression.Assign(Expression.MakeMemberAccess(target, binding.Member), binding.Expression))
                .Cast<Expression>()
                .ToList();
            assignments.Add(Expression.Empty());
            return Expression.Lambda<Action<T>>(Expression.Block(assignments), target).Compile();
        }

        /// <summary>
        /// Loads every selected row, attaches it and removes it through SaveChanges. That call also
        /// saves any other change pending on the context. Z.EntityFramework instead sends one
        /// DELETE statement to the database, without loading the rows or touching the change
        /// tracker.
        /// </summary>
        public static int Delete<T>(IQueryable<T> query) where T : class
        {
            var context = GetContext(query);
            var entities = query.ToList();
            Track(context, entities);
            context.Set<T>().RemoveRange(entities);
            context.SaveChanges();
            return entities.Count;
        }

        public static async Task<int> DeleteAsync<T>(IQueryable<T> query, CancellationToken cancellationToken) where T : class
        {
            var context = GetContext(query);
            var entities = await query.ToListAsync(cancellationToken);
            Track(context, entities);
            context.Set<T>().RemoveRange(entities);
            await context.SaveChangesAsync(cancellationToken);
            return entities.Count;
        }

        /// <summary>
        /// Loads the rows, sets the new values on the tracked entities and saves them with
        /// SaveChanges, so tracked copies show the change and other pending changes are saved too.
        /// Z.EntityFramework instead sends one UPDATE statement and leaves entities already in the
        /// context as they were.
        /// </summary>
        public static int Update<T>(IQueryable<T> query, Expression<Func<T, T>> updateFactory) where T : class
        {
            var context = GetContext(query);
            var assign = CompileAssignments(updateFactory);
            var entities = query.ToList();
            Track(context, entities);
            entities.ForEach(assign);
            context.SaveChanges();
            return entities.Count;
        }

        public static async Task<int> UpdateAsync<T>(IQueryable<T> query, Expression<Func<T, T>> updateFactory, CancellationToken cancellationToken) where T : class
        {
            var context = GetContext(query);
            var assign = CompileAssignments(updateFactory);
            var entities = await query.ToListAsync(cancellationToken);
            Track(context, entities);
            entities.ForEach(assign);
            await context.SaveChangesAsync(cancellationToken);
            return entities.Count;
        }
    }
}
