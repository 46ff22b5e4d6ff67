/*
 * Manages record locks keyed by calculation type and item, stored in the lock table of the db
 * context. LockRecord renews the caller's own lock, takes over another user's lock once 15 minutes
 * pass without renewal, or creates a new lock. For a non-dummy lock it raises
 * LockOverrideException when a known lock ID has vanished. Screens sharing a lock are kept as a
 * pipe-separated list in ScreenReferences, and RemoveScreenLock strips a screen and deletes the
 * lock when no screens remain. For OnceOff callers, a counter on LockInfo rises with each
 * successful LockRecord and falls with each RemoveScreenLock, and the screen is released only when
 * it reaches zero. FetchLock, GetLockInfo and GetLockExpiry read a lock and derive its 15-minute
 * expiry.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Data;
using Lock = RenveFen.Framework.Model.Entities.Lock;

namespace RenveFen.Logic.Global
{
	public static class LockLogic
	{
		public static async Task<Tuple<bool, Lock>> LockRecord(IRenveFenDbContext db, LockInfo lockInfo)
		{
			try
			{
				Lock lck;

				// A caller holding a lock ID for a real item is checked against that exact row
				// first. If the row is gone, the row found for the same type and item decides the
				// error: no row means the lock was removed, and any other row names its creator.
				if (lockInfo.LockID != Guid.Empty && lockInfo.ItemID != -1)
				{
					lck = db.TrackLock(lockInfo.LockID);

					if (lck == null)
					{
						lck = db.TrackLockByCalculationTypeAndItem(lockInfo.CalculationType, lockInfo.ItemID);

						// Dummy locks skip the error and carry on with whatever row was found for
						// the type and item, or none.
						if (lockInfo.isDummyLock == false)
						{
							if (lck == null)
							{
								Log.Information($"Override - LockID: {lockInfo.LockID:D} - Lock removed");

								throw new LockOverrideException("Your lock was removed. All data has been re-loaded.");
							}

							var user = await DatabaseSelector.SelectUser(db, lck.CreatedByUserID);
							var userName = user.FirstAndLastName();

							Log.Information($"Override - LockID: {lockInfo.LockID:D} - {userName}");

							throw new LockOverrideException(userName + " has changed data for the company that you have been working on. All data has been re-loaded.");
						}
					}
				}
				else
				{
					lck = db.TrackLockByCalculationTypeAndItem(lockInfo.CalculationType, lockInfo.ItemID);
				}

				if (lck != null)
				{
					// When the holder calls again, the screen is appended if it is missing and
					// LockTime is refreshed, which pushes the 15-minute expiry forward.
					if (lck.CreatedByUserID == lockInfo.UserID)
					{
						if (!lck.ScreenReferences.Split('|').ToList().Contains(lockInfo.Screen))
						{
							lck.ScreenReferences = string.IsNullOrEmpty(lck.ScreenReferences)
								? lockInfo.Screen
								: lck.ScreenReferences + '|' + lockInfo.Screen;
						}
						lck.LockTime = DateTime.Now;

						await db.SaveChangesAsync();

						if (lockInfo.OnceOff)
						{
							lockInfo.OnceOffCallCount++;
						}

						var l = await DatabaseSelector.SelectLock(db, lck.LockID);

						return Tuple.Create(true, l);
					}

					else
					{
						var elapsed = DateTime.Now.Subtract(lck.LockTime);

						// Another user's lock counts as stale after 15 minutes without renewal.
						// For example, a lock stamped 10:00 can be taken over from 10:15, and its
						// row is replaced by one owned by the caller. Before that, false is
						// returned with the holder's lock.
						if (elapsed.TotalMinutes >= 15)
						{
							db.Lock.Remove(lck);

							lck = db.Lock.Create();
							lck.CalculationType = lockInfo.CalculationType;
							lck.ItemID = lockInfo.ItemID;
							lck.InstanceID = lockInfo.InstanceID;
							lck.ScreenReferences = lockInfo.Screen;
							lck.LockTime = DateTime.Now;
							lck.CreatedByUserID = lockInfo.UserID;
							lck.ModifiedByUserID = lockInfo.UserID;

							db.Lock.Add(lck);

							await db.SaveChangesAsync();

							if (lockInfo.OnceOff)
							{
								lockInfo.OnceOffCallCount++;
							}

							var l = await DatabaseSelector.SelectLock(db, lck.LockID);

							return Tuple.Create(true, l);
						}
						else
						{
							return Tuple.Create(false, lck);
						}
					}
				}

				// This point is reached only when no row exists for the type and item, so a fresh
				// lock is created for the caller.
				lck = db.Lock.Create();
				lck.CalculationType = lockInfo.CalculationType;
				lck.ItemID = lockInfo.ItemID;
				lck.InstanceID = lockInfo.InstanceID;
				lck.ScreenReferences = lockInfo.Screen;
				lck.LockTime = DateTime.Now;
				lck.CreatedByUserID = lockInfo.UserID;
				lck.ModifiedByUserID = lockInfo.UserID;

				db.Lock.Add(lck);

				await db.SaveChangesAsync();

				if (lockInfo.OnceOff)
				{
					lockInfo.OnceOffCallCount++;
				}

				var lo = await DatabaseSelector.SelectLock(db, lck.LockID);
				
				return Tuple.Create(true, lo);
			}

			catch (Exception)
			{
				throw;
			}
		}

		public static async Task<Lock> FetchLock(IRenveFenDbContext db, LockInfo lockInfo)
		{
			try
			{
				var l = await DatabaseSelector.SelectLock(db, lockInfo.LockID);

				// A CreatedByUserID of 0 is treated as not found by ID, so the lookup falls back
				// to type and item, and a null result becomes an empty Lock.
				if (l.CreatedByUserID == 0)
				{
					l = DatabaseSelector.SelectLockByCalculationTypeAndItem(db, lockInfo.CalculationType, lockInfo.ItemID);
				}

				return l ?? new Lock();
			}

			catch (Exception)
			{
				throw;
			}
		}

		public static async Task<string> GetLockInfo(IRenveFenDbContext db, Lock lockInfo)
		{
			string message = string.Empty;

			if (lockInfo == null)
			{
				return message;
			}

			var user = await DatabaseSelector.SelectUser(db, lockInfo.CreatedByUserID);

			// The expiry shown is local LockTime plus 15 minutes, so a lock taken at 10:00 shows
			// 10:15, matching the takeover window in LockRecord.
			message = string.Format("Locked by {0} {1} ({2})  (Expires: {3:d-MMM-yyyy HH:mm})",
				user.FirstName,
				user.LastName,
				lockInfo.InstanceID.ToString().ToUpperInvariant(),
				lockInfo.LockTime.AddMinutes(15));

			return message;
		}

		public static DateTime GetLockExpiry(Lock lockInfo)
		{
			try
			{
				var t = lockInfo.LockTime;
				// The time is converted to UTC before the 15 minutes are added, unlike the local
				// time shown by GetLockInfo.
				t = t.ToUniversalTime();

				DateTime lockTime = t.AddMinutes(15.0);

				return lockTime;
			}

			catch (Exception)
			{
				throw;
			}
		}

		public static async Task RemoveScreenLock(IRenveFenDbContext db, LockInfo lockInfo)
		{
			try
			{
				var lck = db.TrackLockByCalculationTypeAndItem(lockInfo.CalculationType, lockInfo.ItemID);

				if (lck != null && lck.CreatedByUserID != 0)
				{
					var screens = lck.ScreenReferences.Split('|').ToList();

					// Only the instance that registered the screen can release it. Other instances
					// leave the lock untouched.
					if (lck.InstanceID == lockInfo.InstanceID && screens.Contains(lockInfo.Screen))
					{
						if (lockInfo.OnceOff) //If onceoff counter is 0, then it is always removed on close of the screen.
						{
							lockInfo.OnceOffCallCount--;
						}

						//If it was not a onceoff, or if the counter is zero, then remove the lock.
						if (!lockInfo.OnceOff || lockInfo.OnceOffCallCount <= 0)
						{
							var screenName = lockInfo.Screen;
							screens.RemoveAll(s => s == screenName);

							if (screens.Count > 0)
							{
								// The list is rebuilt by prefixing each remaining screen with a
								// pipe and then dropping the first pipe, so ["A","B"] becomes
								// "|A|B" and then "A|B".
								lck.ScreenReferences = new StringBuilder()
									.AppendSequence(screens, (sb2, screen) => sb2.AppendFormat("|{0}", screen))
									.Remove(0, 1)
									.ToString();
							}
							else
							{
								// When the last screen is removed, the whole lock row is deleted,
								// which frees the item for other users at once.
								db.Lock.Remove(lck);
							}
						}

						await db.SaveChangesAsync();
					}
				}
			}

			catch (Exception)
			{
				throw;
			}
		}
	}
}
