/*
 * Decides whether a record was created on or after the deployment of a given version by comparing
 * the record's creation date with the creation date of the matching Version row. The id-based
 * overloads load a calc header, tax return year or prov header, then pass it to an entity
 * overload. Every entity overload ends in WasItemCreatedDateAfterSpecifiedVersion. Version dates
 * come through a static cache, so once a version number has been looked up it is not queried
 * again. The current and specific version lookups read the Version table directly and skip the
 * cache.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Data.Entity;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Collections.Concurrent;
using MethodLogger = RenveFen.Tracer.Serilog.Attributes.MethodLoggerAttribute;
using TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel;
using Version = RenveFen.Framework.Model.Entities.Version;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Logic.Global
{
    public static class VersionHelper
    {
		#region [Fields]

		/// <summary>
		/// Keyed by version number and shared by every db context passed in. A null is cached too
		/// when no row exists, so a row added later is not seen by this process.
		/// </summary>
		private static readonly ConcurrentDictionary<int, DateTime?> VersionDateCache = new ConcurrentDictionary<int, DateTime?>();
		
		#endregion
		
		#region [Methods]
		
        [MethodLogger]
        public static int GetCurrentVersionNumber(IRenveFenDbContext db)
        {
            // Max runs in the query and the result is cast to int.
            return (int)db.Version.Max(x => x.VersionNumber);
        }

        [MethodLogger]
        public static Version GetCurrentVersion(IRenveFenDbContext db)
        {
            // The whole row with the highest VersionNumber, or null when the table is empty.
            return db.Version.OrderByDescending(version => version.VersionNumber).FirstOrDefault();
        }

        [MethodLogger]
        public static async Task<Version> GetSpecificVersion(IRenveFenDbContext db, int databaseVersionNumber)
        {
            // Null when no row has this number.
            return await db.Version.FirstOrDefaultAsync(version => version.VersionNumber == databaseVersionNumber);
        }

        [MethodLogger]
        public static bool WasCTCCalcCreatedAfterSpecifiedVersion(IRenveFenDbContext db, int calcHeaderId, int version)
        {
            // SingleOrDefault throws if several headers share the id. A missing header becomes an
            // ArgumentException that names the id.
            var calcHeader = db.CalcHeader.SingleOrDefault(x => x.Id == calcHeaderId);
            if (calcHeader == null)
            {
                throw new ArgumentException($"CalcHeader with id {calcHeaderId} does not exist");
            }

            return VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, calcHeader, version);
        }

        [MethodLogger]
        public static bool WasCTCCalcCreatedAfterSpecifiedVersion(IRenveFenDbContext db, CalcHeader calcHeader, int version)
        {
            // Same lower bound as WasItemCreatedDateAfterSpecifiedVersion, checked before
            // DateCreated is read.
            if (version < 142)
            {
                throw new ArgumentException("Check can only be performed with versions greater than or equal to 142");
            }

            // Use the calchead created date to determine whether the calc was created after the specified version
            return VersionHelper.WasItemCreatedDateAfterSpecifiedVersion(db, calcHeader.DateCreated, version);
        }

        [MethodLogger]
        public static bool WasTRYearCreatedAfterSpecifiedVersion(IRenveFenDbContext db, int trYearId, int version)
        {
            // A missing year is reported with its id rather than passed on as null.
            var trYear = db.TRYear.SingleOrDefault(x => x.TRYearID == trYearId);
            if (trYear == null)
            {
                throw new ArgumentException($"Tax Return year with id {trYearId} does not exist");
            }

            return VersionHelper.WasTRYearCreatedAfterSpecifiedVersion(db, trYear, version);
        }

        [MethodLogger]
        public static bool WasTRYearCreatedAfterSpecifiedVersion(IRenveFenDbContext db, TRYear trYear, int version)
        {
            if (version < 142)
            {
                throw new ArgumentException("Check can only be performed with versions greater than or equal to 142");
            }

            // Use the tax return year created date to determine whether it was created after the specified version
            return VersionHelper.WasItemCreatedDateAfterSpecifiedVersion(db, trYear.DateCreated, version);
        }

        [MethodLogger]
        public static bool WasProvCalcCreatedAfterSpecifiedVersion(IRenveFenDbContext db, int provCalcHeaderId, int version)
        {
            // Loaded from ProvHeader by ProvHeaderID, then sent to the ProvHeader overload further
            // down.
            var calcHeader = db.ProvHeader.SingleOrDefault(x => x.ProvHeaderID == provCalcHeaderId);
            if (calcHeader == null)
            {
                throw new ArgumentException($"ProvHeader with id {provCalcHeaderId} does not exist");
            }

            return VersionHelper.WasProvCalcCreatedAfterSpecifiedVersion(db, calcHeader, version);
        }

        [MethodLogger]
        public static bool WasItemCreatedDateAfterSpecifiedVersion(IRenveFenDbContext db, DateTime createdDate, int version)
        {
            if (version < 142)
            {
                throw new ArgumentException("Check can only be performed with versions greater than or equal to 142");
            }

            // Null when the version has no row. The value is cached either way.
            var versionDate = VersionHelper.GetVersionDate(db, version);

            // Special rule for version 142 where two versions were deployed on the same day and the version reference might not be accurate when this was added (21/09/2020)
            if (version == 142)
            {
                // Fallback date, used only when 142 itself has no row.
                var versionDate152 = VersionHelper.GetVersionDate(db, 152);

                // With neither date known, nothing can be placed after the version, so the answer
                // is false.
                if (!versionDate.HasValue && !versionDate152.HasValue)
                {
                    return false;
                }

                if (!versionDate.HasValue)
                {
                    // Example: 142 has no row and 152 is dated day D. An item created on D gives
                    // true, and one created the day before gives false.
                    return createdDate >= versionDate152;
                }

                return createdDate >= versionDate;
            }

            // If versionDate is null, the lifted >= comparison gives false. Items are then never
            // reported as created after a version that has no row.
            return createdDate >= versionDate;
        }

        [MethodLogger]
        public static bool WasProvCalcCreatedAfterSpecifiedVersion(IRenveFenDbContext db, ProvHeader calcHeader, int version)
        {
            // Same lower bound as the other entity overloads.
            if (version < 142)
            {
                throw new ArgumentException("Check can only be performed with versions greater than or equal to 142");
            }

            // Use the provcalc created date to determine whether the provcalc was created after the specified version
			return VersionHelper.WasItemCreatedDateAfterSpecifiedVersion(db, calcHeader.DateCreated, version);
        }

		#endregion

		#region [Private Methods]
		
		[MethodLogger(TraceLevel.Debug)]
		private static DateTime? GetVersionDate(IRenveFenDbContext db, int versionNumber)
		{
			// The factory uses the db of whichever call first fills this key. SingleOrDefault
			// throws if two rows share a version number.
			return VersionDateCache.GetOrAdd(versionNumber, i => db.Version.SingleOrDefault(x => x.VersionNumber == versionNumber)?.DateCreated);
		}
		
		#endregion
    }
}
