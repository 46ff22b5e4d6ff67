/*
 * Reads, inserts, updates and deletes rows of one entity set chosen by a subclass through
 * GetTargetSet, mapping between entities and DTOs with AutoMapper. Reads chain optional includes
 * and a filter before loading and mapping the list. Upserts can first remove rows left out of the
 * incoming batch, then update matched entities, create entities for DTOs with Id 0, and save once,
 * with overridable hooks around creation. Each operation runs inside a trace block that logs its
 * arguments.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;

namespace RenveFen.Logic.CarbonX
{
    public abstract class InternalGenericEditorService<TDto, TEntity> : BaseEntityService where TDto : DtoBase where TEntity : class, IIdItem
    {
        private static readonly LoggerAdapter __logger = LogManagerAdapter.GetLogger(typeof(InternalGenericEditorService<TDto, TEntity>));

        /// <summary>
        /// Every operation reads from and writes to the set returned here.
        /// </summary>
        protected abstract DbSet<TEntity> GetTargetSet();

        protected InternalGenericEditorService(IRenveFenDbContext db, IMapper mapper) : base(db, mapper)
        {
            using (__logger.TraceBlock(new { db, mapper }))
            {

            }
        }

       
        public virtual async Task<IEnumerable<TDto>> GetContentsAsync(Expression<Func<TEntity, bool>> predicate = null, params Expression<Func<TEntity, object>>[] includes)
        {
            using (__logger.TraceBlock(new { predicate, includes }))
            {
                IQueryable<TEntity> data = GetTargetSet();

                // Includes are chained in order; with none, Aggregate returns the set unchanged.
                data = includes.Aggregate(data, (current, include) => current.Include(include));

                // A null predicate loads the whole set.
                if (predicate != null) { data = data.Where(predicate); }

                var mapper = Mapper;

                var entityItems = await data.ToListAsync();

                return mapper.Map<IEnumerable<TDto>>(entityItems);
            }
        }

        /// <summary>
        /// Updates the specified entities with DTO instances sent from the client and returns
        /// fresh DTOs afterwards to update entities on the client.
        /// </summary>
        public virtual async Task<IEnumerable<TDto>> AddOrUpdateItemsAsync(IEnumerable<TDto> items, bool removeMissingItems)
        {
            using (__logger.TraceBlock(new { items, removeMissingItems }))
            {
                var targetSet = GetTargetSet();

                // Parent resource operations
                {
                    var mapper = Mapper;

                    var entityItems = new List<TEntity>(items.Count());

                    if (removeMissingItems)
                    {
                        // Only positive incoming Ids are kept. Example: incoming Ids 5, 0 and -1
                        // keep just row 5, and every other row is marked for removal until the
                        // save below.
                        var removedParents = targetSet.Where(x => !items.Select(y => y.Id).Where(y => y > 0).ToList().Contains(x.Id)).ToList();

                        foreach (var removedItem in removedParents)
                        {
                            targetSet.Remove(removedItem);
                        }
                    }

                    // Materializing here lets the two filters below enumerate one fixed list.
                    items = items.ToList();

                    // Any nonzero Id, negative included, is treated as an existing row.
                    var itemsWithID = items.Where(x => x.Id != 0);
                    foreach (DtoBase dtoItem in itemsWithID)
                    {
                        // Single throws unless exactly one row has the DTO's Id.
                        var entityItem = targetSet.Single(x => x.Id == dtoItem.Id);
                        // Mapping onto the entity loaded from the set lets the save below persist
                        // the changed values.
                        mapper.Map(dtoItem, entityItem);
                        entityItems.Add(entityItem);
                    }

                    // Id 0 marks a new item, and each one is mapped to a fresh entity.
                    var itemsWithoutId = items.Where(x => x.Id == 0).Select(x => Mapper.Map<TEntity>(x)).ToList();

                    foreach (var item in itemsWithoutId)
                    {
                        // Hooks are awaited one at a time before the entities are added, so a
                        // subclass can fill fields first.
                        await OnNewItemCreating(item);
                    }

                    targetSet.AddRange(itemsWithoutId);
                    entityItems.AddRange(itemsWithoutId);

                    // One save commits removals, updates and inserts together, and the created
                    // hooks run only after it.
                    await DbContext.SaveChangesAsync();

                    foreach (var item in itemsWithoutId)
                    {
                        await OnNewItemCreated(item);
                    }

                    // Results list updated items first, then new ones, not in input order: input
                    // [new, 7] returns [7, new].
                    return mapper.Map<IEnumerable<TDto>>(entityItems);
                }
            }
        }

       
        public virtual async Task<TDto> AddOrUpdateItemAsync(TDto item)
        {
            using (__logger.TraceBlock(new { item }))
            {
                // Passing false leaves all other rows untouched, and the single result is
                // returned.
                return (await AddOrUpdateItemsAsync(new List<TDto>() { item }, false)).First();
            }
        }

        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        public virtual async Task<DeleteObjectResult> DeleteItemAsync(TDto item)
        {
            using (__logger.TraceBlock(new { item }))
            {
                var targetSet = GetTargetSet();

                // Only the DTO's Id is used to find the row.
                var existingItem = await targetSet.FirstOrDefaultAsync(x => x.Id == item.Id);

                if (existingItem == null)
                {
                    // Nothing is saved when no row matches.
                    return DeleteObjectResult.NotExist;
                }

                targetSet.Remove(existingItem);

                await DbContext.SaveChangesAsync();


                return DeleteObjectResult.Success;
            }
        }

        /// <summary>
        /// Does nothing by default; an override can adjust a new entity before it is added and
        /// saved.
        /// </summary>
        protected virtual Task OnNewItemCreating(TEntity item) 
        {
            using (__logger.TraceBlock(new { item }))
            {
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Does nothing by default; runs for each new entity after the save.
        /// </summary>
        protected virtual Task OnNewItemCreated(TEntity item)
        {
            using (__logger.TraceBlock(new { item }))
            {
                return Task.CompletedTask;
            }
        }
    }
}
