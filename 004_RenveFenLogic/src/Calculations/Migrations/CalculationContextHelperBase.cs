/*
 * Sorts calculation headers by state id into mutable or locked, and gives derived migration
 * helpers shared access to a migration helper and the database context taken from it. Subclasses
 * must supply a reload hook, which this base class itself does not call.
 */
using System.Collections.Generic;
using System.Linq;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Calculations.Migrations
{
    public abstract class CalculationContextHelperBase
    {
        #region Static methods

        /// <summary>
        /// New, Saved, WaitingApproval, Prepared and Sent count as mutable; a state in neither list
        /// is neither mutable nor locked.
        /// </summary>
        public static readonly IReadOnlyList<int> MutableCalculationStates = new List<int>
        {
            (int)CalculationStateEnum.New,
            (int)CalculationStateEnum.Saved,
            (int)CalculationStateEnum.WaitingApproval,
            (int)CalculationStateEnum.Prepared,
            (int)CalculationStateEnum.Sent
        };

        /// <summary>
        /// Only Archived counts as locked.
        /// </summary>
        public static readonly IReadOnlyList<int> LockedCalculationStates = new List<int>
        {
            (int)CalculationStateEnum.Archived
        };

        public static bool IsCalculationMutable(CalcHeader calculationHeader)
        {
            // Compares the header's int state id with the enum values cast to int, so an Archived
            // header returns false here.
            return MutableCalculationStates.Contains(calculationHeader.CalculationStateId);
        }

        public static bool IsCalculationLocked(CalcHeader calculationHeader)
        {
            return LockedCalculationStates.Contains(calculationHeader.CalculationStateId);
        }

        #endregion

        #region Private fields

        private readonly MigrationHelper migration;
        private readonly IRenveFenDbContext dbContext;
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalculationContextHelperBase));

        #endregion

        #region Protected properties

        protected MigrationHelper MigrationHelper
        {
            get
            {
                return this.migration;
            }
        }

        protected IRenveFenDbContext DbContext
        {
            get
            {
                return this.dbContext;
            }
        }

        #endregion

        #region Protected abstract methods

        protected abstract void ForceDataReload();

        #endregion

        #region Protected constructors

        /// <summary>
        /// The context is read once at construction, so any later change to the helper's DbContext
        /// is not seen through this base.
        /// </summary>
        protected CalculationContextHelperBase(MigrationHelper migrationHelper)
            : base()
        {
            this.migration = migrationHelper;
            this.dbContext = migrationHelper.DbContext;
        }

        #endregion
    }
}
