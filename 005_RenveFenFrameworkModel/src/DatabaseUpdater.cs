using System;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Core.Aspects;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Stores an entity edited outside the context's tracking (e.g. read with AsNoTracking and edited
    /// through InitHelper.ProxyWithCopyBack): the modified pair is stamped with the user, and the entity is
    /// attached as modified, or its values are copied onto the instance the context already tracks under
    /// the same key. Nothing is saved here; the caller saves.
    /// </summary>
    public static class DatabaseUpdater
    {
        [Trace]
        public static void UpdateDTCItem(IRenveFenDbContext db, DTCItem item, string transactionID, int userID)
        {
            Update(db, db.DTCItem, item, x => x.DTCItemID, userID);
        }

        [Trace]
        public static void UpdateCalculationItem(IRenveFenDbContext db, CalculationItem item, string transactionID, int userID)
        {
            Update(db, db.CalculationItem, item, x => x.CalculationItemID, userID);
        }

        private static void Update<T>(IRenveFenDbContext db, DbSet<T> set, T item, Func<T, long> key, int userID)
            where T : ModifiedFieldsBaseObject
        {
            item.ModifiedByUserID = userID;
            item.DateModified = DateTime.Now;
            if (set.Local.Contains(item))
                return;
            long id = key(item);
            T tracked = set.Local.FirstOrDefault(x => key(x) == id);
            if (tracked != null)
            {
                db.Entry(tracked).CurrentValues.SetValues(item);
            }
            else
            {
                set.Attach(item);
                db.Entry(item).State = EntityState.Modified;
            }
        }
    }
}
