/*
 * Keeps a login record per user, tied to a client instance, together with that user's locks, in
 * the database context passed to each method. LoginUser claims the record or refreshes it.
 * OverrideLock takes the record over from another instance once it has gone idle, or at once when
 * the request comes from the same machine. LogoutUser drops the user's locks and the instance's
 * records. Each method traces its arguments through the shared logger and rethrows any failure
 * unchanged.
 */
#region

using System;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Logic
{
    public static class LoginLogic
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(LoginLogic));

        /// <summary>
        /// Returns false only when the user already has a login record owned by a different
        /// instance. A record for the same instance is kept and only its activity time is renewed,
        /// so calling again from the same instance keeps the record fresh.
        /// </summary>
        public static bool LoginUser(IRenveFenDbContext db, int userID, Guid instanceID, string sessionID,
            string machineName)
        {
            using (_logger.TraceMethod(db, userID, instanceID, sessionID, machineName))
            {
                try
                {
                    var loginRef = DatabaseSelector.TrackLoginRefByUser(db, userID);
                    if (loginRef != null)
                    {
                        // Another instance holds the login, so nothing is changed here;
                        // OverrideLock is the method that can take it over.
                        if (loginRef.InstanceID != instanceID) return false;
                        // refresh the time
                        loginRef.LastActiveTime = DateTime.Now;
                        db.SaveChanges();
                        return true;
                    }

                    // No record exists for this user, so records still bound to this instance,
                    // such as one left by another user, are removed; the instance then ends up
                    // holding only the new record.
                    var oldLoginRefs = DatabaseSelector.TrackLoginRefsByInstance(db, instanceID);
                    if (oldLoginRefs.Count > 0)
                        foreach (var oldLoginRef in oldLoginRefs)
                            db.LoginRef.Remove(oldLoginRef);

                    // The user is recorded as both creator and modifier, and the removals and the
                    // addition are written together in the single SaveChanges below.
                    var newLoginRef = db.LoginRef.Create();
                    newLoginRef.UserID = userID;
                    newLoginRef.InstanceID = instanceID;
                    newLoginRef.SessionID = sessionID;
                    newLoginRef.MachineName = machineName;
                    newLoginRef.LastActiveTime = DateTime.Now;
                    newLoginRef.CreatedByUserID = userID;
                    newLoginRef.ModifiedByUserID = userID;
                    db.LoginRef.Add(newLoginRef);
                    db.SaveChanges();

                    return true;
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns false when the user has no login record, or when a different machine was active
        /// on it within the last 15 minutes. Otherwise the record is replaced by one for this
        /// instance, and all of the user's locks are released.
        /// </summary>
        public static bool OverrideLock(IRenveFenDbContext db, int userID, Guid instanceID, string sessionID,
            string machineName)
        {
            using (_logger.TraceMethod(db, userID, instanceID, sessionID, machineName))
            {
                try
                {
                    var loginRef = DatabaseSelector.TrackLoginRefByUser(db, userID);


                    if (loginRef == null)
                        return false;
                    // The record is already owned by this instance, so nothing needs replacing.
                    if (loginRef.InstanceID == instanceID)
                        return true;

                    var currentDate = DateTime.Now;
                    var inactiveTime = currentDate.Subtract(loginRef.LastActiveTime);
                    // The cast truncates the minutes: 14.9 idle minutes become 14 and still block
                    // another machine, while 15.2 become 15 and let the takeover proceed. A
                    // matching machine name passes regardless of idle time.
                    if ((int) inactiveTime.TotalMinutes < 15)
                    {
                        if (loginRef.MachineName == machineName)
                        {
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // The old record's removal is logged through LogLogic and saved first; the
                    // user's locks are then removed and saved in a separate step.
                    db.LoginRef.Remove(loginRef);
                    LogLogic.LogDelete(db.TransactionID, loginRef, userID);
                    db.SaveChanges();

                    var locks = DatabaseSelector.TrackLocksByUser(db, userID);
                    if (locks.Count > 0)
                    {
                        foreach (var userLock in locks)
                            db.Lock.Remove(userLock);
                    }

                    db.SaveChanges();

                    // The new record's fields are set inside the LogLogic.LogChange callback,
                    // which also adds it to the set. Its key is read before those fields are
                    // filled in.
                    loginRef = db.LoginRef.Create();
                    LogLogic.LogChange(db.TransactionID, loginRef.LoginRefID.ToString().ToUpperInvariant(), userID,
                        loginRef, x =>
                        {
                            x.UserID = userID;
                            x.InstanceID = instanceID;
                            x.SessionID = sessionID;
                            x.MachineName = machineName;
                            x.LastActiveTime = DateTime.Now;
                            x.CreatedByUserID = userID;
                            x.ModifiedByUserID = userID;
                            db.LoginRef.Add(x);
                        });
                    db.SaveChanges();
                    return true;
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes every lock of the user, then every login record of the instance, and each
        /// SaveChangesAsync runs only when something was removed. Locks are chosen by user and
        /// records by instance, so the user's records under other instances stay in place.
        /// </summary>
        public static async Task LogoutUser(IRenveFenDbContext db, Guid instanceID, int userID)
        {
            using (_logger.TraceMethod(db, instanceID, userID))
            {
                try
                {
                    var locks = DatabaseSelector.TrackLocksByUser(db, userID);
                    if (locks.Count > 0)
                    {
                        foreach (var userLock in locks)
                            db.Lock.Remove(userLock);

                        await db.SaveChangesAsync();
                    }

                    var loginRefs = DatabaseSelector.TrackLoginRefsByInstance(db, instanceID);
                    if (loginRefs.Count > 0)
                    {
                        foreach (var loginRef in loginRefs)
                            db.LoginRef.Remove(loginRef);

                        await db.SaveChangesAsync();
                    }
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }
    }
}
