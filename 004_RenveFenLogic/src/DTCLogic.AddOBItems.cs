using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using AccessLock = RenveFen.Data.Lock;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;


namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region OB Adjustment Row
        /// <summary>
        /// Adds opening-balance adjustment rows under a screen lock. With linkedItemID set, one
        /// row is created that copies the linked item's rates. Otherwise itemCount rows are
        /// created, each with the given title and rate. Every row is a calculation item, a DTC
        /// item and an opening balance (keyed by the tax year, the group and the new calculation
        /// item, as UpdateOBItem and DeleteOBItems find it), in that order, each recorded through
        /// LogChange. This model keeps no row type (calculated/adjustment row) on the DTC item.
        /// </summary>
        public static async Task AddOBItems(IRenveFenDbContext db, int calculationGroupID, int calcHeaderID, long? linkedItemID, string itemTitle, decimal newRate, int itemCount, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if this call fails there is nothing to
            // release and the exception propagates directly.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Any failure is held here so the once-off lock below is still removed before the
            // error is rethrown.
            Exception exception = null;
            try
            {
                int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                TaxPeriod thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);

                long? newLinkedItemID = null;
                string newItemDescription = string.Empty;
                decimal newItemOpeningRate = 0m;
                decimal newItemClosingRate = 0m;

                // Creates one row: a calculation item (the group resequenced after it), its DTC item and
                // its opening balance, from the locals above as they stand at the call, then saves.
                async Task AddOBRow()
                {
                    //create calcItem with defaults
                    CalculationItem newCalcItem = db.CalculationItem.Create();
                    db.CalculationItem.Add(newCalcItem);
                    LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, (sRecord =>
                        {
                            sRecord.CalculationGroupID = calculationGroupID;
                            //----calcItem details----
                            sRecord.DisplayText = newItemDescription;
                        }));
                    
                    //resequence calcItems
                    ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calculationGroupID);

                    //create dtcItem for relevant group
                    DTCItem newDTItem = db.DTCItem.Create();
                    db.DTCItem.Add(newDTItem);
                    LogLogic.LogChange(db.TransactionID, newDTItem.DTCItemID, lockInfo.UserID, newDTItem, (sRecord =>
                        {
                            sRecord.CalcHeaderID = calcHeaderID;
                            sRecord.CalculationGroupID = calculationGroupID;
                            // The DTC item points at the calculation item created just above, so
                            // the calculation item must be created first.
                            sRecord.CalculationItemID = newCalcItem.CalculationItemID;
                            sRecord.OpeningCA = 0m;
                            sRecord.OpeningTB = 0m;
                            sRecord.OpeningRate = newItemOpeningRate;
                            sRecord.ClosingRate = newItemClosingRate;
                            sRecord.ClosingCA = 0m;
                            sRecord.ClosingTB = 0m;
                            // This is set only in the linked branch. In the else branch it stays
                            // null, so those rows carry no link.
                            sRecord.LinkedDTCItemID = newLinkedItemID;
                        }));

                    DTCOpeningBalance thisOpeningBalance = db.DTCOpeningBalance.Create();
                    db.DTCOpeningBalance.Add(thisOpeningBalance);
                    LogLogic.LogChange(db.TransactionID, thisOpeningBalance.DTCOpeningBalanceID, lockInfo.UserID, thisOpeningBalance, (sRecord =>
                    {

                        sRecord.TaxYearID = thisTaxPeriod.TaxYearID;
                        // As the model's own AddCalculationItem (DTCLogic.CalculationItemMaintenance.cs) writes this row: the item's opening rate and the
                        // creator, which the OB screens read to tell a stored opening balance from none.
                        sRecord.OpeningRate = newItemOpeningRate;
                        sRecord.CreatedByUserID = lockInfo.UserID;
                        sRecord.ModifiedByUserID = lockInfo.UserID;
                        // The opening balance belongs to the tax year of the calculation header
                        // and is found by the new DTC item's group and calculation item.
                        sRecord.CalculationGroupID = calculationGroupID;
                        sRecord.CalculationItemID = newCalcItem.CalculationItemID;
                    }));

                    await db.SaveChangesAsync();
                }

                if (linkedItemID != null)
                {
                    DTCItem linkedItem = DatabaseSelector.SelectDTCItem(db, (long)linkedItemID);
                    CalculationItem linkedCalcItem = DatabaseSelector.SelectCalculationItem(db, (long)linkedItem.CalculationItemID);
                    newLinkedItemID = linkedItem.DTCItemID;

                    CalculationGroup thisCalcGroup = DatabaseSelector.SelectCalculationGroup(db, calculationGroupID);

                    // The description combines the linked item's text with this group's text, for
                    // example "Land - Fixed assets".
                    newItemDescription = string.Format("{0} - {1}", linkedCalcItem.DisplayText, thisCalcGroup.DisplayText);
                    // The linked item's rates are rounded to the configured percentage places.
                    // They are not recalculated.
                    newItemOpeningRate = Math.Round(linkedItem.OpeningRate, percentageDecimalPlaces);
                    newItemClosingRate = Math.Round(linkedItem.ClosingRate, percentageDecimalPlaces);

                    await AddOBRow();
                }
                else
                {
                    newItemDescription = itemTitle;
                    // Opening and closing rates both come from the one rate supplied. Math.Round
                    // uses banker's rounding by default, so with 2 places 12.345 becomes 12.34 and
                    // 12.355 becomes 12.36.
                    newItemOpeningRate = Math.Round(newRate, percentageDecimalPlaces);
                    newItemClosingRate = Math.Round(newRate, percentageDecimalPlaces);

                    // Zero or a negative itemCount creates no rows, but the lock handling below
                    // still runs.
                    for (int i = 0; i < itemCount; i++)
                    {
                        // Numbered titles are used only when more than one row is requested. A
                        // single row keeps itemTitle exactly, even if a row with that text already
                        // exists.
                        if (itemCount > 1)
                        {
                            //workout unique name
                            List<CalculationItem> allCalcItemsInGroup = FetchHelper.SelectCalculationItemsDTCOBByTaxYear(db, thisTaxPeriod.TaxYearID).FilterByGroup(calculationGroupID);
                            // Numbering starts at 1 and takes the first free suffix. For example,
                            // title "Adj" with "Adj1" and "Adj2" already in the group gives
                            // "Adj3". The loop always ends because the fetched list is finite.
                            int newIteration = 1;
                            bool gotUniqueTitle = false;                                
                            while (!gotUniqueTitle)
                            {
                                newItemDescription = string.Format("{0}{1}", itemTitle, newIteration);
                                if (!allCalcItemsInGroup.Any(x => x.DisplayText == newItemDescription))
                                {
                                    gotUniqueTitle = true;
                                    break;
                                }
                                else
                                {                                        
                                    newIteration++;
                                }
                            }
                        }

                        // Saved on every pass: the unique-title check of the next pass reads
                        // the group's items through their stored opening balances.
                        await AddOBRow();
                    }
                    
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            // A once-off lock is released on both success and failure. A lock that is not once-off
            // stays with the caller.
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            // ExceptionDispatchInfo rethrows the caught exception with its original stack trace
            // rather than starting a new one here.
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();
        }

        /// <summary>
        /// Decides whether a DTC item may be edited. Editing is allowed only if the item's
        /// calculation row also exists in every later tax period of the same company.
        /// </summary>
        public static async Task<bool> CanEditItem(IRenveFenDbContext db, long currentItemID)
        {
            bool result;

            DTCItem dtcItem = DatabaseSelector.SelectDTCItem(db, currentItemID);
            // An item with no calculation item can never be edited.
            if (dtcItem.CalculationItemID == null)
                return false;
            else
            {
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, dtcItem.CalcHeaderID);
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
                // Later means a start date strictly after this period's start. A period that
                // starts on the same date is not counted.
                IEnumerable<TaxPeriod> taxPeriods = FetchHelper.SelectTaxPeriodsByCompany(db, calcHeader.CompanyId).Where(x => x.StartDate > taxPeriod.StartDate);
                // When no later period exists, nothing downstream depends on the row, so it is
                // editable.
                if (!taxPeriods.Any())
                    return true;

                CalculationItem calcItem = DatabaseSelector.SelectCalculationItem(db, dtcItem.CalculationItemID);
                CalculationGroup calcGroup = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);
                foreach (TaxPeriod period in taxPeriods)
                {
                    CalcHeader periodCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, period.TaxPeriodID);
                    List<CalculationItem> itemsInHeader = FetchHelper.SelectCalculationItemsDTCByHeader(db, periodCalcHeader.Id);
                    CalculationGroup groupInHeader = FetchHelper.SelectCalculationGroupsDTCByHeader(db, periodCalcHeader.Id).FilterByCode(calcGroup.GroupCode);
                    // In each later period, the row is matched by NodeCode within the group that
                    // has the same GroupCode. If any later period has no such row, editing is
                    // refused.
                    if (itemsInHeader.FilterByGroup(groupInHeader.CalculationGroupID).FirstOrDefault(x => x.TemplateItemCode == calcItem.TemplateItemCode) == null)
                        return false;
                }
                result = true;
            }

            return result;
        }
        #endregion
    }
}
