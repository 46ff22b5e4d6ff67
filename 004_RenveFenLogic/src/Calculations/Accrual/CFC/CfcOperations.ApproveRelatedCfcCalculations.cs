// RenveFen.Logic/Calculations/Accrual/CFC/CfcOperations.cs
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer;
using TraceAttribute = RenveFen.Tracer.Serilog.Attributes.TraceAttribute;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        /// <summary>
        /// Approves every CFC calculation whose CtcCalcHeaderId matches the given header, and for
        /// each one that has a calculation header for the same CFC in the following tax period,
        /// rolls it forward and sets that header to "Needs Adjustments".
        /// </summary>
        [Trace(TraceLevel = 1)]
        public static async Task ApproveRelatedCfcCalculations(IRenveFenDbContext db, int parentCtcCalcHeaderId, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if this call throws, the finally block
            // never runs and no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Includes the company and the header with its tax period, because the loop reads
                // CalculationCalcHeader.TaxPeriod.
                List<ControlledForeignCompanyCalculation> cfcCalculations = db.ControlledForeignCompanyCalculation.Include(x => x.ControlledForeignCompany).Include(x => x.CalculationCalcHeader.TaxPeriod).Where(x => x.CtcCalcHeaderId == parentCtcCalcHeaderId).ToList();

                foreach (ControlledForeignCompanyCalculation cfcCalculation in cfcCalculations)
                {
                    // Single throws if no state, or more than one, is named "Approved".
                    var approvedState = db.CalculationState.Single(x => x.StateName == "Approved");
                    TaxPeriod nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, cfcCalculation.CalculationCalcHeader.TaxPeriod);
                    // Looks for the header of a calculation for the same CFC in the next tax
                    // period; it is null when none exists, and SingleOrDefault throws if there are
                    // several.
                    var parentCtcCalcHeader = (from header in db.CalcHeader
                                               join calculation in db.ControlledForeignCompanyCalculation
                                                   on header.Id equals calculation.CalculationCalcHeaderId
                                               where header.TaxPeriodId == nextTaxPeriod.TaxPeriodID
                                                  && calculation.ControlledForeignCompanyId == cfcCalculation.ControlledForeignCompanyId
                                               select header).SingleOrDefault();

                    // The approved-state assignment is handed to LogChange as a lambda, together
                    // with the transaction, header and user ids.
                    LogLogic.LogChange(db.TransactionID, cfcCalculation.CalculationCalcHeader.Id, lockInfo.UserID, cfcCalculation.CalculationCalcHeader, x => x.CalculationStateId = approvedState.CalculationStateID);
                    if (parentCtcCalcHeader != null)
                    {
                        //If already exists, update for new period
                        await CfcOperations.CreateOrRollForwardCfcCalculationForCtc(db, cfcCalculation.ControlledForeignCompanyId, parentCtcCalcHeader.Id, cfcCalculation.CalculationCalcHeader.TaxPeriod.StartDate, cfcCalculation.CurrencyId, lockInfo, CalculationAction.RollForwardIfExists);

                        var state = db.CalculationState.Single(x => x.StateName == "Needs Adjustments");
                        db.CalculationStateHistory.Add(new CalculationStateHistory()
                        {
                            CalcHeaderID = parentCtcCalcHeader.Id,
                            PreviousStateID = parentCtcCalcHeader.CalculationStateId != 0 ? parentCtcCalcHeader.CalculationStateId : (int?)null,
                            NewStateID = state.CalculationStateID,
                            ChangedUserID = lockInfo.UserID
                        });
                        // This is set after the history row is built, so PreviousStateID holds the
                        // old state.
                        parentCtcCalcHeader.CalculationStateId = state.CalculationStateID;
                    }
                }

                // Tracked changes from all iterations are saved in a single call.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Only once-off locks are released, even when the work above throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
