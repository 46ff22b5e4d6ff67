using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Data.Entity.SqlServer;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using LogManager = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using LoggerAdapter = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        /// <summary>
        /// This is a one time call.  It changes the currency of a Controlled Foreign Company calculation
        /// and resets the unremitted earnings (CFC_U) item of its detail calculation.
        /// </summary>
        public static async Task ChangeCfcCalculationCurrency(IRenveFenDbContext db, int cfcID, int newCurrencyID)
        {
            // SingleAsync throws when no calculation has this id, so nothing is changed or saved
            // for an unknown cfcID.
            var controlledForeignCompanyCalculation = await db.ControlledForeignCompanyCalculation
                .SingleAsync(x => x.Id == cfcID);
            controlledForeignCompanyCalculation.CurrencyId = newCurrencyID;

            //Detail Calculation
            var item57551 = db.CTCItem
                .Join(db.CalculationGroup, ctcItem => ctcItem.CalculationGroupID, group => group.CalculationGroupID,
                    (item, group) => new {item, group})
                .Where(x => x.group.GroupCode == "CFC_U" &&
                            x.item.CalcHeaderID == controlledForeignCompanyCalculation.CalculationCalcHeaderId).Select(x => x.item)
                .Include(x => x.CalculationGroup).ToList().Single(x => x.CalculationGroup.GroupCode == "CFC_U");
            // Both the reporting-currency and foreign-currency amounts are zeroed, so the item
            // stays consistent under the new currency.
            item57551.CalculationValue = 0;
            item57551.FCCalculationValue = 0;
            // The currency change and the zeroed item are saved in one call, so neither is
            // persisted without the other.
            await db.SaveChangesAsync();
        }
        
#if NOT_YET_COMPILING // CreateCfc and its two helpers: ApplyCreateRequest, CreateDtoForExistingChanges, CalcLogic, RunContext exist nowhere; CreateOrRollForwardCfcCalculation(ForCtc) stand only in CfcOperations.RollForwardOtherVersion/CfcOperations.CreateOrRollForwardCfcCalculation/CfcOperations.CreateOrRollForwardCfcCalculationForCtc.cs (another model)
        public static async Task CreateCfc(IRenveFenDbContext db, ControlledForeignCompanyCreateRequest request, LockInfo lockInfo)
        {
            var cfc = db.ControlledForeignCompany.Create();
            // The new company is filled in by ApplyCreateRequest inside LogChange, so the change
            // log records the values the request set.
            LogLogic.LogChange(db.TransactionID, cfc.Id, lockInfo.UserID, cfc,
                x => ApplyCreateRequest(db, request, lockInfo, x));
            // The ownership history entry is added before any accrual calculation is created, so
            // the calculation is set up after the company has its first ownership event.
            await CfcOperations.AddOrUpdateCfcHistoryEntry(db, cfc.Id, request.ActionDate,
                (ControlledForeignCompanyHistory.EventEntry)request.Action,
                request.OwnershipPercentage, request.CfcQualification, lockInfo);

            //Create CTC-level Accrual Calculation
            if (request.ParentType == CfcParent.Ctc)
            {
                // For a CTC parent, ParentEntityId is a calc header id, and its tax period start
                // date dates the calculation.
                var calcHeader = db.CalcHeader.Include(x => x.TaxPeriod).Single(x => x.Id == request.ParentEntityId);
                await CreateOrRollForwardCfcCalculationForCtc(db, cfc.Id, request.ParentEntityId,
                    calcHeader.TaxPeriod.StartDate,
                    request.CurrencyId, lockInfo, CalculationAction.CreateIfNeededAndRollForwardIfExists);
            }
            // Create standalone Tax-return-level Accrual Calculation
            else
            {
                // For any other parent, ParentEntityId is passed on as the tax return year.
                await CreateCfcCalculationForTaxReturn(db, cfc.Id, request.ParentEntityId, request.CurrencyId,
                    lockInfo);
            }
        }

        private static async Task CreateCfcCalculationForTaxReturn(IRenveFenDbContext db,
            int controlledForeignCompanyId, int parentTaxReturnYear, int? newCurrencyId, LockInfo lockInfo)
        {
            // Tax-return calculations have no parent calc header, hence the null, and they use the
            // same create-or-roll-forward action as the CTC path.
            await CreateOrRollForwardCfcCalculation(db, controlledForeignCompanyId, parentTaxReturnYear,
                CfcParent.TaxReturn, null, newCurrencyId, lockInfo, CalculationAction.CreateIfNeededAndRollForwardIfExists);
        }

        private static async Task MarkUncalculatedOpenCtcCalculation(IRenveFenDbContext db, int parentCalcHeaderId,
            LockInfo lockInfo)
        {
            var cfcs = new List<ControlledForeignCompanyHistory>();
            // CreateDtoForExistingChanges fills the cfcs list, which is then handed to the CTC
            // accrual run for this calc header.
            await CreateDtoForExistingChanges(db, parentCalcHeaderId, false, true, cfcs, newControlledForeignCompanies: null, separatelyCapitalizedCtcItems: null);
            await CalcLogic.RunCtcAccrualCalculations(db, cfcs, null, null, null, parentCalcHeaderId,null, RunContext.CalculateCtcAccrualCalculations, lockInfo);
        }
#endif
    }
}
