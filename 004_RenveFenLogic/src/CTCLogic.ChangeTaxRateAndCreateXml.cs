using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Data;
using System.Data.Entity.Infrastructure;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Services;
using System.Threading.Tasks;

namespace RenveFen.Logic
{
  public static partial class CTCLogic
  {
#if NOT_YET_COMPILING // written for another model: db.CalculationApprovals and CalculationApprovalDto.Id/FormattedValue exist nowhere (no caller)
    public static async Task<List<CalculationApprovalDto>> GetCalculationApprovalListAsync(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
    {
      return await db.CalculationApprovals.Where(m => m.TaxPeriodID == taxPeriodId).OrderByDescending(m => m.ApprovedDate).Removed().Select(m => new CalculationApprovalDto
      {
        Id = m.Id,
        FormattedValue = m.ApprovedDate.ToString() + " - " + m.ApprovedBy,
      }).ToListAsync();
    }
#endif

    /// <summary>
    /// The new rate is saved before recalculation so that the CTC calculation and the journal both
    /// read the updated period; reversing the order would recalculate with the old rate.
    /// </summary>
    public static async Task ChangeTaxRate(IRenveFenDbContext db, int taxPeriodId, decimal rate, LockInfo lockInfo)
    {
      // Fails before the try block, so a caller that never got the lock does not release someone
      // else's lock in the finally.
      await AccessLogic.GetLockOrFail(db, lockInfo);

      try
      {
        var taxPeriod = DatabaseSelector.TrackTaxPeriod(db, taxPeriodId);
        taxPeriod.TaxRate = rate;
        taxPeriod.ModifiedByUserID = lockInfo.UserID;
        taxPeriod.DateModified = DateTime.Now;
        await db.SaveChangesAsync();

        var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
        await CalculationLogic.CalculateCTC(db, calcHeader.Id, lockInfo);
        // Journals are built after the CTC calculation so they reflect the recalculated tax.
        await CalculationLogic.CalculateJournal(db, taxPeriodId, lockInfo);
      }
      finally
      {
        // A once-off lock is released whether the change succeeded or threw; other locks stay with
        // the caller.
        if (lockInfo.OnceOff)
          await Global.LockLogic.RemoveScreenLock(db, lockInfo);
      }
    }

    public static async Task ClearFixedRebate(IRenveFenDbContext db, int fixedRebateID, LockInfo lockInfo)
    {
      await AccessLogic.GetLockOrFail(db, lockInfo);

      try
      {
        var u = DatabaseSelector.TrackFixedRebate(db, fixedRebateID);
        db.FixedRebate.Remove(u);
        // The delete is logged against the current transaction before saving, so the log entry and
        // the removal are written by the same SaveChanges.
        LogLogic.LogDelete(db.TransactionID, u, lockInfo.UserID);
        await db.SaveChangesAsync();
      }
      finally
      {
        if (lockInfo.OnceOff)
          await Global.LockLogic.RemoveScreenLock(db, lockInfo);
      }
    }

    public static async Task<GridResult> CreateCTXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int calcHeaderID, bool showFC, LockInfo lockInfo, string[] roles, bool returnCapexBreakdown)
    {
      return await CreateSpecialXML(db, serverVersionInfoService, calcHeaderID, showFC, lockInfo, roles, returnCapexBreakdown);
    }

    /// <summary>
    /// Builds a "cics" list holding the company's categories ("cicl") and the rates for the
    /// calculation's tax period ("cicrl"), in that order.
    /// </summary>
    public static async Task<XmlList> CreateCompanyIncomeCategoryListXML(IRenveFenDbContext db, int companyID, int calcHeaderID)
    {
      var cics = DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(db, companyID);
      var ch = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
      var cicrs = DatabaseSelector.SelectCICRatesByTaxPeriod(db, ch.TaxPeriodId);

      XmlList cicl = new XmlList("cicl");
      foreach (var cic in cics)
      {
        // Each row is copied into a new entity instance before being added to the list.
        RenveFen.Data.CompanyIncomeCategory cict = InitHelper.CopyFrom(new RenveFen.Data.CompanyIncomeCategory(), cic);
        cicl.Add(cict);
      }

      XmlList cicrl = new XmlList("cicrl");
      foreach (var cicr in cicrs)
      {
        RenveFen.Data.CICRate cict = InitHelper.CopyFrom(new RenveFen.Data.CICRate(), cicr);
        cicrl.Add(cict);
      }

      XmlList result = new XmlList("cics");
      result.Add(cicl);
      result.Add(cicrl);
      return result;
    }
  }
}
