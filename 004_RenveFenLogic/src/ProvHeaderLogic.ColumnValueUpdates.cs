using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using ProvHeaderCol = RenveFen.Framework.Model.Entities.ProvHeaderCol;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;
using ProvHeaderValue = RenveFen.Framework.Model.Entities.ProvHeaderValue;

namespace RenveFen.Logic;

public static partial class ProvHeaderLogic
{
	public static async Task UpdateProvHeaderColValue(
		IRenveFenDbContext db,
		int provHeaderColID,
		decimal value,
		string Section,
		LockInfo lockInfo)
	{
		// The lock is taken before the try, so if it fails the finally never runs and no screen
		// lock is removed.
		await AccessLogic.GetLockOrFail(db, lockInfo);

		try
		{
			if (Section.Length > 0)
			{
				CheckProvisionalHeaderColForRoyaltySectionExists(db, provHeaderColID, value, lockInfo);
			}

			// Rows match when their Section equals the given one; an empty Section matches only
			// rows with a null Section, so "" and null are treated as the same blank section.
			foreach (ProvHeaderColValue provHeaderColValue2 in DatabaseSelector
				         .TrackProvHeaderColValuesForProvHeaderCol(db, provHeaderColID))
				if ((Section.Length == 0 && provHeaderColValue2.Section == null) ||
				    (provHeaderColValue2.Section == Section))
					LogLogic.LogChange(db.TransactionID, provHeaderColValue2.ProvHeaderColValueID,
						lockInfo.UserID, provHeaderColValue2, x =>
						{
							x.Value = value;
						});

			// Saved before recalculating so the calculation reads the new values.
			await db.SaveChangesAsync();

#if NOT_YET_COMPILING // ProvCalculationLogic.CalculateProvisional is built nowhere (ProvCalculationLogic.cs copy: another model); until it builds, the new column values are saved and the provisional header is not recalculated
			ProvHeaderCol provHeaderCol = DatabaseSelector.SelectProvHeaderCol(db, provHeaderColID);
			await ProvCalculationLogic.CalculateProvisional(db, provHeaderCol.ProvHeaderID, lockInfo);
#endif
		}
		finally
		{
			// Runs even when the update or recalculation throws, so a one-off lock is always
			// released once it has been acquired.
			if (lockInfo.OnceOff)
				await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
		}
	}

	public static async Task UpdateUseInEstimate(
		IRenveFenDbContext db,
		int provHeaderID,
		int provEstimationTypeID,
		bool selected,
		LockInfo lockInfo)
	{
		await AccessLogic.GetLockOrFail(db, lockInfo);

		try
		{
			if (ProvHeaderLogic.DoesProvHeaderHaveRoyalties(db, provHeaderID))
			{
				// ToList loads the columns first, so the query is finished before each check
				// touches the context.
				foreach (ProvHeaderCol provHeaderCol in db.ProvHeaderCol.Where(x => x.ProvHeaderID == provHeaderID)
					         .ToList())
					CheckProvisionalHeaderColForRoyaltySectionExists(db, provHeaderCol.ProvHeaderColID, 0m, lockInfo);
			}

			ProvHeaderValue headerValue =
				DatabaseSelector.TrackProvHeaderValueForProvHeaderAndProvEstimationType(db, provHeaderID,
					provEstimationTypeID);
			LogLogic.LogChange(db.TransactionID, headerValue.ProvHeaderValueID, lockInfo.UserID, headerValue,
				x => { x.UseInEstimate = selected; });

			await db.SaveChangesAsync();

#if NOT_YET_COMPILING // ProvCalculationLogic.CalculateProvisional is built nowhere (ProvCalculationLogic.cs copy: another model); until it builds, the estimation type's use-in-estimate flag is saved and the provisional header is not recalculated
			await ProvCalculationLogic.CalculateProvisional(db, provHeaderID, lockInfo);
#endif
		}
		finally
		{
			if (lockInfo.OnceOff)
				await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
		}
	}
}
