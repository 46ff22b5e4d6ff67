/*
 * Writes one user-entered cell value for a tax period and then recalculates that period. After the
 * lock is taken, the company's ITLOB header decides the path. When it is accepted, the edit goes
 * to an ITL item through UpdateCellValuePassthrough, together with its group, dependency, tax-year
 * and tax journal context. Otherwise the ITLOB item's value is changed through LogLogic.LogChange.
 * Both paths round first and return early if the rounded value equals the stored one; otherwise
 * ITL and journal recalculation follows, and a once-off screen lock is released in every case.
 */
using System;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;

namespace RenveFen.Logic
{
  public static partial class ITLLogic
  {
    public static void UpdateCellValue(IRenveFenDbContext db, long itemID, int taxPeriodID, decimal value, string journalName, string drJournal, string crJournal, LockInfo lockInfo)
    {
      // This call sits outside the try, so if it throws, the finally block does not run and no
      // screen lock is removed.
      AccessLogic.GetLockOrFail(db, lockInfo);
      try
      {
        var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
        if (DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID).IsAccepted)
        {
          var decimalPlaces = GlobalLogic.GetDecimalPlaces(db);
          // Rounding happens before the comparison, so inputs that differ only beyond the allowed
          // places count as unchanged. Math.Round defaults to banker's rounding, so with 2 places
          // 12.345 becomes 12.34.
          value = Math.Round(value, decimalPlaces);
          var itlItem = DatabaseSelector.TrackITLItem(db, itemID);
          // Returning here still runs the finally block but skips the ITL and journal
          // recalculation below.
          if (value == itlItem.Value) return;

          var excelMeta = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodID)
            .FilterByItemTypeSubtypeAndID("ITL", string.Empty, itemID);

          var itlHeader = DatabaseSelector.SelectITLHeader(db, itlItem.ITLHeaderID);
          var itlobHeader = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);

          var itlItems = DatabaseSelector.SelectITLItems(db, itlHeader.ITLHeaderID);
          var calcITLGroups = FetchHelper.SelectCalculationGroupsITLByHeader(db, itlHeader.ITLHeaderID);
          var itlItemDependency = FetchHelper.SelectCalculationItemsITLByITLHeader(db, itlHeader.ITLHeaderID);

          var calcITLGroup = calcITLGroups.FilterItem(itlItem.CalculationGroupID);
          var calcITLItemDependency = itlItemDependency.FilterItem(itlItem.CalculationItemID);

          var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.CalcHeaderID);
          var taxJournalItems = DatabaseSelector.TrackTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID);
          var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, itlHeader.CompanyID);

          var taxYears = FetchHelper.SelectTaxYearsForITLHistoryByITLHeader(db, itlHeader.ITLHeaderID);
          var latestTaxYear = taxYears.LastOrDefault();
          var calcITLGroup_A = calcITLGroups.FilterByCode("ITL_A");
          var itlItem_A = itlItems.FilterByGroupAndTaxYear(calcITLGroup_A.CalculationGroupID, latestTaxYear.TaxYearID);

          var itlItemTaxYear = DatabaseSelector.SelectTaxYear(db, itlItem.TaxYearID);

          var taxYear = new TaxYear();
          if (itlobHeader.IsAccepted)
            taxYear = DatabaseSelector.SelectTaxYear(db, itlobHeader.LastAcceptedTaxYearID.Value);

          var priorTaxYear = taxYears.FirstOrDefault();
          UpdateCellValuePassthrough(db, itlItem, excelMeta, taxPeriodID, value, journalName,
            drJournal, crJournal, itlobHeader, itlItem_A, calcITLGroup, calcITLItemDependency,
            priorTaxYear, itlItemTaxYear, taxYear, taxJournalHeader, taxJournalItems, companyJournals,
            decimalPlaces, lockInfo);
          db.SaveChanges();
        }
        else
        {
          var decimalPlaces = GlobalLogic.GetDecimalPlaces(db);
          value = Math.Round(value, decimalPlaces);
          var itlobItem = DatabaseSelector.TrackITLOBItem(db, itemID);
          if (value == itlobItem.Value) return;
          LogLogic.LogChange(db.TransactionID, itlobItem.ITLOBItemID, lockInfo.UserID, itlobItem,
            original => original.Value = value);
          db.SaveChanges();
        }
        // Both branches reach this point only after saving a changed value. ITL is calculated
        // first and journals second.
        CalculationLogic.CalculateITL(db, taxPeriodID, lockInfo);
        CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
      }
      finally
      {
        // Only once-off locks are released. Other locks stay held after the call returns, even
        // when an exception propagates.
        if (lockInfo.OnceOff)
          LockLogic.RemoveScreenLock(db, lockInfo);
      }
    }
  }
}
