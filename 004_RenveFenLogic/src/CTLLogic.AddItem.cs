using System;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    /// <summary>
    /// CTL-specific business logic (item-add/remove lock and journal coordination).
    /// </summary>
    [SuppressMessage("ReSharper", "ExceptionNotRethrown", Justification = "Javascript support")]
    public static partial class CTLLogic
    {
        public static async Task AddItem(IRenveFenDbContext db, int taxPeriodID, string name, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;
            var err = 0;

            try
            {
                var header = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var company = header;
                var ctlob = DatabaseSelector.SelectCTLOBHeaderByCompany(db, company.CompanyId);

                if (ctlob.IsAccepted)
                {
                    var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);
                    var ctlTaxYears = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, ctlHeader.CTLHeaderID);
                    var ctlGroup = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ctlHeader.CTLHeaderID).FilterByCode("CTL_H");

                    // Names must be unique within the CTL_H group; the comparison is exact and
                    // case-sensitive, and the check runs before anything is created so a duplicate
                    // leaves the database untouched.
                    foreach (var item in FetchHelper.SelectCalculationItemsCTLByCTLHeaderAndGroup(db, ctlHeader.CTLHeaderID, ctlGroup.CalculationGroupID))
                    {
                        if (item.DisplayText == name)
                        {
                            throw new ValidationException("There is already an existing item in this group with the same description.");
                        }
                    }

                    // With no tax years there is nothing to attach the item to, so err is set and
                    // the recalculation below is skipped; the call then returns without any error
                    // being raised.
                    if (ctlTaxYears.LastOrDefault() != null)
                    {
                        // The sequence value 999999 places the new item after every existing one;
                        // the resequencing call that follows renumbers the group so the item lands
                        // last.
                        var calculationItem = CreateHelper.CreateCalculationItem(db, ctlGroup.CalculationGroupID,
                                                                                 null, name,
                                                                                 999999, true, null,
                                                                                 lockInfo, true);

                        ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, ctlGroup.CalculationGroupID);

                        // Each tax year gets its own CTL item starting at zero amounts, so the new
                        // line shows in every year column of the schedule.
                        foreach (var taxYear in ctlTaxYears)
                        {
                            CreateHelper.CreateCTLItem(db, ctlHeader.CTLHeaderID, ctlGroup.CalculationGroupID, calculationItem.CalculationItemID,
                                                       taxYear.TaxYearID, 0,
                                                       0, lockInfo, false);
                        }
                        // Items are saved in one call, so the calculation item and its per-year
                        // rows are persisted together.
                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        err = 1;
                    }
                }
                else
                {
                    var tphd = await DatabaseSelector.SelectCalcHeaderFirstByCompany(db, header.CompanyId);
                    var ctlh = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);

                    // This branch applies only to the company's first tax period and only when the
                    // CTL header has a CreatedByUserID of zero; otherwise err is set and nothing
                    // changes.
                    if (tphd.TaxPeriodId == taxPeriodID && ctlh.CreatedByUserID == 0)
                    {
                        var ctlTaxYears = FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(db, ctlob.CTLOBHeaderID);
                        var ctlTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, company.CompanyId, "Income Tax Liability");
                        var ctlGroup = DatabaseSelector.SelectCalculationGroupsByTemplate(db, ctlTemplate.CalculationTemplateID).FilterByCode("CTL_H");

                        foreach (var item in FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeaderAndGroup(db, ctlob.CTLOBHeaderID, ctlGroup.CalculationGroupID))
                        {
                            if (item.DisplayText == name)
                            {
                                throw new ValidationException("There is already an existing item in this group with the same description.");
                            }
                        }

                        if (ctlTaxYears.LastOrDefault() != null)
                        {
                            var calculationItem = CreateHelper.CreateCalculationItem(db, ctlGroup.CalculationGroupID,
                                                                                     null, name,
                                                                                     999999, true, null,
                                                                                     lockInfo, true);
                            ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, ctlGroup.CalculationGroupID);

                            foreach (var taxYear in ctlTaxYears)
                            {
                                CreateHelper.CreateCTLOBItem(db, ctlob.CTLOBHeaderID, ctlGroup.CalculationGroupID, calculationItem.CalculationItemID,
                                                             taxYear.TaxYearID, 0,
                                                             0, lockInfo, false);
                            }
                            await db.SaveChangesAsync();
                        }
                        else
                        {
                            err = 1;
                        }
                    }
                    else
                    {
                        err = 1;
                    }
                }
                // CTL is recalculated before the journal so the journal reads the updated
                // liability figures.
                if (err != 1)
                {
                    await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);
                    await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

#if NOT_YET_COMPILING // another program version (DBEntity, DeleteHelper, DatabaseSelector.SelectTaxJournalHeaderByTaxPeriod/SelectCTLItemByCTLIDAndItemID/SelectCTLOBItemByCTLOBHeaderAndCalculationItemID, FetchHelper.SelectTaxJournalItemsByTaxJournal, CompanyJournal.BalanceItemID exist nowhere); only copy, called by nothing
        public static async Task RemoveItem(IRenveFenDbContext db, int taxPeriodID, long itemID, int row, string itemType, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;

            try
            {
                int taxJournalItemID = 0;
                var jt = DatabaseSelector.SelectTaxJournalHeaderByTaxPeriod(db, taxPeriodID);
                var ji = FetchHelper.SelectTaxJournalItemsByTaxJournal(db, jt.TaxJournalHeaderID);
                var cj = FetchHelper.SelectCompanyJournalsByCompany(db, jt.CompanyId);

                // If several tax journal items match, the last one found wins; any nonzero ID
                // means the item is in use.
                foreach (var taxJournalItem in ji)
                {
                    foreach (var companyJournal in cj.Where(companyJournal => companyJournal.CompanyJournalID == taxJournalItem.CompanyJournalID && companyJournal.BalanceItemID == itemID))
                    {
                        taxJournalItemID = taxJournalItem.TaxJournalItemID;
                    }
                }
                // JournalValidationMatrix is set to "R" plus the row before the throw so the
                // failing row can be flagged on screen.
                if (taxJournalItemID != 0)
                {
                    DBEntity.JournalValidationMatrix = "R" + row;
                    throw new ValidationException("This item cannot be removed because it is linked to the Tax Journal.");
                }
                // This only runs once the check above has passed, so taxJournalItemID is always
                // zero here.
                DeleteHelper.DeleteJournal(db, taxJournalItemID);

                // Item types other than "OB" and "OB1" delete nothing; the save and recalculations
                // below still run.
                if (itemType == "OB")
                {
                    var itemToDelete = DatabaseSelector.SelectCTLItemByCTLIDAndItemID(db, itemID);
                    DeleteHelper.DeleteCTLItem(db, itemToDelete.CTLItemID);
                    DeleteHelper.DeleteCalculationItem(db, itemToDelete.CalculationItemID);
                }

                if (itemType == "OB1")
                {
                    var itemToDelete = DatabaseSelector.SelectCTLItemByCTLIDAndItemID(db, itemID);
                    var ctlob = DatabaseSelector.SelectCTLOBHeaderByCompany(db, jt.CompanyId);
                    var ctlobItem = DatabaseSelector.SelectCTLOBItemByCTLOBHeaderAndCalculationItemID(db, ctlob.CTLOBHeaderID, itemToDelete.CalculationItemID);

                    // The matching opening-balance item is kept but its original amount is zeroed,
                    // so it no longer carries a value once the CTL item is gone.
                    ctlobItem.OriginalAmount = 0;

                    DeleteHelper.DeleteCTLItem(db, itemToDelete.CTLItemID);
                    DeleteHelper.DeleteCalculationItem(db, itemToDelete.CalculationItemID);
                }
                // Changes are saved before recalculating so the calculations read the item as
                // already removed; CTL is recalculated before the journal, as when adding, so the
                // journal reads the updated liability figures.
                await db.SaveChangesAsync();
                await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }
#endif
    }
}
