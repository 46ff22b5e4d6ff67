/*
 * Recomputes foreign-currency (FC) and local-currency figures for deferred tax and tax-calculation
 * items, and writes them onto entities loaded through IRenveFenDbContext. The Recalculate* methods
 * sum journal-item movements filtered by a pair of group-of-accounts codes and store each total in
 * one calculation item's FCCurrentYearValue. The *FromJournal methods push an edited DDT item
 * movement into linked tax journal lines and, for one variant, into a CTL item. The Save* methods
 * update an existing row or create one, recording each update through LogLogic.LogChange with the
 * context's transaction ID. Several recalculation methods only set values on tracked entities and
 * leave saving to the caller, while CalculateCongregateInfo and
 * PopulateCurrentPreviousYearListValues call SaveChangesAsync themselves. The static
 * detectedChanges dictionary is shared state that guards PopulateCurrentPreviousYearListValues per
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Saves the new calculation item, then copies its current- and previous-year values, in
        /// local and foreign currency, onto every DDTItem linked to the existing item. Only the
        /// CalculationItem of each pair is read. The DDT rows are found by the existing item's
        /// CalculationItemID, so if the two items carry different IDs, the rows tied to the old ID
        /// are the ones that get updated.
        /// </summary>
        public static async Task SavePRTransactionItemsToDatabase(IRenveFenDbContext db, LockInfo lockInfo, TaxYearGroupAndItem existingTaxYearGroupAndItem, TaxYearGroupAndItem newTaxYearGroupAndItem)
        {
            // The four values are read into locals before SaveEntityAsync runs, so the DDT rows
            // receive the figures as they stood on entry, whatever the save does to the entity.
            var newFCCYValue = newTaxYearGroupAndItem.CalculationItem.FCCurrentYearValue;
            var newFCPYValue = newTaxYearGroupAndItem.CalculationItem.FCPreviousYearValue;
            var fcNewCurrentValue = newFCCYValue;
            var fcNewPrevValue = newFCPYValue;


            var newCurrentValue = newTaxYearGroupAndItem.CalculationItem.CurrentYearValue;
            decimal? newPrevValue = newTaxYearGroupAndItem.CalculationItem.PreviousYearValue;

            await calculationItemBLL.SaveEntityAsync(lockInfo.UserID, newTaxYearGroupAndItem.CalculationItem);

            // ToArrayAsync loads the linked rows first, so the loop walks a fixed list while
            // LogChange edits each row.
            var linkedEntities = await db.DDTItem.Where(x => x.CalculationItemID == existingTaxYearGroupAndItem.CalculationItem.CalculationItemID).ToArrayAsync();

            foreach (var pr in linkedEntities)
            {
                // Each row is edited through LogChange under the current transaction and the row's
                // own ID. The callback applies the new values and stamps the modifying user and
                // the time.
                await LogLogic.LogChange(db.TransactionID, pr.DDTItemID, lockInfo.UserID, pr, x =>
                {
                    x.CurrentYearValue = newCurrentValue;
                    x.PreviousYearValue = newPrevValue;
                    x.FCCurrentYearValue = fcNewCurrentValue;
                    x.FCPreviousYearValue = fcNewPrevValue;

                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;

                });
            }
        }

        /// <summary>
        /// Sets the FC current-year value of the single "Deferred tax" item in the context for
        /// codes "C" and "A" to the sum of matching journal FC movements. It returns without change
        /// when no context exists. It throws when there is more than one context, or when the tax
        /// year has more than one tax period.
        /// </summary>
        public static void RecalculateDeferredTaxFC(IRenveFenDbContext db, LockInfo lockInfo)
        {
            var DC_DT = "C";
            var N_DTI_OIorIE_BS = "A";
            // The tax period comes from the first DeferredTax row. First throws
            // InvalidOperationException when the set is empty, and nothing in this method catches
            // it.
            var thisTaxPeriod = DatabaseSelector.TrackTaxPeriod(db, db.DeferredTax.First().TaxPeriodID);
            var thisTaxYear = thisTaxPeriod.TaxYear;
            var context = thisTaxYear.GetCalculationItemContextQuery(db, DC_DT, N_DTI_OIorIE_BS);
            if (context.Count() == 0)
            {
                return;
            }
            if (context.Count() > 1)
            {
                throw new Exception("RecalculateDeferredTaxFC: Only one context allowed");
            }
            // More than one tax period in the year throws, so this recalculation only runs for a
            // single-period tax year.
            if (thisTaxYear.TaxPeriods.Count() > 1)
            {
                throw new Exception("RecalculateDeferredTaxFC: Shouldn't be > 12 months ?");
            }

            // Single throws unless the context holds exactly one item with this display text.
            var xCIDDT = context.Single().CalculationItems.Where(x => x.DisplayText == "Deferred tax").Single();

            // A null stored FC value is compared as 0.
            var localCY = xCIDDT.FCCurrentYearValue ?? 0;

            // Sums FCMovement over the period's journal items whose DDT movement belongs to a
            // group with the same two codes used to pick the context. Transition movements are
            // included here, unlike in the four APL methods. Example: FC movements 120 and -20
            // give 100.
            var sum = xCIDDT.TaxPeriod.JournalItems.Where(x => x.DDTItem is not null && x.DDTItem.DeferredTaxMovement.GroupOfAccounts.CalculateDC == DC_DT && x.DDTItem.DeferredTaxMovement.GroupOfAccounts.NOIorIE == N_DTI_OIorIE_BS).Sum(x => x.FCMovement);

            // The item is written only when the total differs. A null stored value with a total of
            // 0 stays null, because null counts as 0 in the comparison.
            if (localCY != sum)
            {
                xCIDDT.FCCurrentYearValue = sum;
            }
        }

        /// <summary>
        /// Sets the FC current-year value of the "Perm Hist - tax deductible expenses" item in the
        /// "C"/"A" context to the summed FCMovement of non-transition journal items in that group.
        /// InvalidOperationException, for example from Single finding zero or several items, ends
        /// the method with no change. The "Only one context allowed" exception is a plain
        /// Exception, so it escapes to the caller.
        /// </summary>
        private static void RecalculateMismatchableTaxDeductibleExpenses(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod taxPeriod, string PL_TD_N)
        {
            try
            {
                var DC_MN = "C";
                var N_MNI_ND = "A";


                // The context comes from the given period's tax year. Unlike
                // RecalculateDeferredTaxFC, this method does not check how many periods the year
                // has.
                var thisTaxYear = taxPeriod.TaxYear;

                var context = thisTaxYear.GetCalculationItemContextQuery(db, DC_MN, N_MNI_ND);
                if (context.Count() == 0)
                {
                    return;
                }
                if (context.Count() > 1)
                {
                    throw new Exception("RecalculateMismatchableTaxDeductibleExpenses: Only one context allowed");
                }

                var xCIPHTDE = context.Single().CalculationItems.Where(x => x.DisplayText == "Perm Hist - tax deductible expenses").Single();

                var localCY = xCIPHTDE.FCCurrentYearValue ?? 0;

                // Uses the same code pair as the context lookup, applied to the DDT movement's
                // group of accounts.
                var xAPL = taxPeriod.JournalItems.Where(x => x.DDTItem is not null).Where(x => x.DDTItem.DeferredTaxMovement.GroupOfAccounts.NOIorIE == N_MNI_ND && x.DDTItem.DeferredTaxMovement.GroupOfAccounts.CalculateDC == DC_MN);
                // With no matching journal items the method returns and leaves the stored value as
                // it is, rather than resetting it to 0.
                if (!xAPL.Any())
                {
                    return;
                }

                // ToArray loads the matches into memory before transition movements are dropped.
                // Example: non-transition movements 100 and -40 plus a transition movement of 25
                // sum to 60.
                var yAPL = xAPL.ToArray().Where(x => !x.DDTItem.DeferredTaxMovement.IsTransition);


                var sum = yAPL.Sum(x => x.FCMovement);

                // The item is assigned only when the total differs from the stored value, with
                // null read as 0.
                if (localCY != sum)
                {
                    xCIPHTDE.FCCurrentYearValue = sum;
                }
            }
            catch (InvalidOperationException e)
            {


            }
        }

        /// <summary>
        /// Same flow as the deductible-expenses method, but for codes "C"/"D" and the "Perm Hist -
        /// non-deductible expenses" item. It sums FCNonRecBaseMovement instead of FCMovement.
        /// </summary>
        private static void RecalculateNonMismatchableTaxDeductibleExpenses(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod taxPeriod, string PL_TD_N)
        {
            try
            {
                var DC_MN = "C";
                var N_MNI_ND = "D";

                var thisTaxYear = taxPeriod.TaxYear;

                var context = thisTaxYear.GetCalculationItemContextQuery(db, DC_MN, N_MNI_ND);
                if (context.Count() == 0)
                {
                    return;
                }
                if (context.Count() > 1)
                {
                    throw new Exception("RecalculateNonMismatchableTaxDeductibleExpenses: Only one context allowed");
                }

                var xCIPHTDE = context.Single().CalculationItems.Where(x => x.DisplayText == "Perm Hist - non-deductible expenses").Single();

                var localCY = xCIPHTDE.FCCurrentYearValue ?? 0;

                var xAPL = taxPeriod.JournalItems.Where(x => x.DDTItem is not null).Where(x => x.DDTItem.DeferredTaxMovement.GroupOfAccounts.NOIorIE == N_MNI_ND && x.DDTItem.DeferredTaxMovement.GroupOfAccounts.CalculateDC == DC_MN);
                if (!xAPL.Any())
                {
                    return;
                }

                var yAPL = xAPL.ToArray().Where(x => !x.DDTItem.DeferredTaxMovement.IsTransition);

                // This variant totals FCNonRecBaseMovement. That choice of field, together with
                // the "D" code, is what separates it from the "C"/"A" method above.
                var sum = yAPL.Sum(x => x.FCNonRecBaseMovement);

                if (localCY != sum)
                {
                    xCIPHTDE.FCCurrentYearValue = sum;
                }
            }
            catch (InvalidOperationException e)
            {


            }
        }

        /// <summary>
        /// Same flow as above for codes "D"/"D". It sums FCNonRecBaseMovement of non-transition
        /// items into the "Perm Hist - tax exempt revenue" item of that context.
        /// </summary>
        private static void RecalculateNonMismatchableTaxExemptRevenue(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod taxPeriod, string PL_TD_N)
        {
            try
            {
                var DC_MN = "D";
                var N_MNI_ND = "D";
                var thisTaxYear = taxPeriod.TaxYear;

                var context = thisTaxYear.GetCalculationItemContextQuery(db, DC_MN, N_MNI_ND);
                if (context.Count() == 0)
                {
                    return;
                }
                if (context.Count() > 1)
                {
                    throw new Exception("RecalculateNonMismatchableTaxExemptRevenue: Only one context allowed");
                }

                var xCIPHTER = context.Single().CalculationItems.Where(x => x.DisplayText == "Perm Hist - tax exempt revenue").Single();

                var localCY = xCIPHTER.FCCurrentYearValue ?? 0;

                var xAPL = taxPeriod.JournalItems.Where(x => x.DDTItem is not null).Where(x => x.DDTItem.DeferredTaxMovement.GroupOfAccounts.NOIorIE == N_MNI_ND && x.DDTItem.DeferredTaxMovement.GroupOfAccounts.CalculateDC == DC_MN);
                if (!xAPL.Any())
                {
                    return;
                }

                var yAPL = xAPL.ToArray().Where(x => !x.DDTItem.DeferredTaxMovement.IsTransition);

                var sum = yAPL.Sum(x => x.FCNonRecBaseMovement);

                if (localCY != sum)
                {
                    xCIPHTER.FCCurrentYearValue = sum;
                }
            }
            catch (InvalidOperationException e)
            {


            }
        }

        /// <summary>
        /// Same flow for codes "D"/"A", summing FCMovement. It targets an item with the same "Perm
        /// Hist - tax exempt revenue" text as the "D"/"D" method, but looks it up in its own
        /// context.
        /// </summary>
        private static void RecalculateMismatchableTaxExemptRevenue(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod taxPeriod, string PL_TD_N)
        {
            try
            {
                var DC_MN = "D";
                var N_MNI_ND = "A";

                var thisTaxYear = taxPeriod.TaxYear;

                var context = thisTaxYear.GetCalculationItemContextQuery(db, DC_MN, N_MNI_ND);
                if (context.Count() == 0)
                {
                    return;
                }
                if (context.Count() > 1)
                {
                    throw new Exception("RecalculateMismatchableTaxExemptRevenue: Only one context allowed");
                }

                var xCIPHTER = context.Single().CalculationItems.Where(x => x.DisplayText == "Perm Hist - tax exempt revenue").Single();

                var localCY = xCIPHTER.FCCurrentYearValue ?? 0;

                var xAPL = taxPeriod.JournalItems.Where(x => x.DDTItem is not null).Where(x => x.DDTItem.DeferredTaxMovement.GroupOfAccounts.NOIorIE == N_MNI_ND && x.DDTItem.DeferredTaxMovement.GroupOfAccounts.CalculateDC == DC_MN);
                if (!xAPL.Any())
                {
                    return;
                }

                var yAPL = xAPL.ToArray().Where(x => !x.DDTItem.DeferredTaxMovement.IsTransition);

                var sum = yAPL.Sum(x => x.FCMovement);

                if (localCY != sum)
                {
                    xCIPHTER.FCCurrentYearValue = sum;
                }
            }
            catch (InvalidOperationException e)
            {
            }
        }

        /// <summary>
        /// Runs the four permanent-difference recalculations in a fixed order: C/A FCMovement, C/D
        /// FCNonRecBaseMovement, D/D FCNonRecBaseMovement, D/A FCMovement. Any exception one of
        /// them lets through, such as "Only one context allowed", is swallowed here and skips the
        /// steps after it. The values are only set on loaded items and nothing is saved here.
        /// </summary>
        public static void RecalculateTaxAPL(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod taxPeriod, string PL_TD_N)
        {
            try
            {
                RecalculateMismatchableTaxDeductibleExpenses(db, lockInfo, taxPeriod, PL_TD_N);
                RecalculateNonMismatchableTaxDeductibleExpenses(db, lockInfo, taxPeriod, PL_TD_N);
                RecalculateNonMismatchableTaxExemptRevenue(db, lockInfo, taxPeriod, PL_TD_N);
                RecalculateMismatchableTaxExemptRevenue(db, lockInfo, taxPeriod, PL_TD_N);
            }
            catch
            {

            }
        }

        /// <summary>
        /// For a movement whose group code is "A", this visits each tax journal item of the
        /// movement. It finds the matching foreign-currency line under the associated item and sets
        /// that line's DDT movement from the new movement converted at the item's exchange rate. It
        /// then adjusts the CTL item of the first ITL OB. Any exception ends the loop silently, so
        /// items already processed keep their changes.
        /// </summary>
        public static async Task RecalculateMismatchableTaxAPLFromJournal(string tiItemDescription, IRenveFenDbContext db, LockInfo lockInfo, DDTItem pr, DDTItemMovement prMovement, decimal? newMovement, bool condition)
        {
            if (pr.CalculationItemID is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE != "A")
            {
                return;
            }

            try
            {
                foreach (var mn in prMovement.TaxJournalItems)
                {
                    // Looks among the associated item's TaxJournalItems for the foreign-currency,
                    // non-group-sum line with the given text under the same header.
                    // SingleOrDefault gives null for none and throws for several, and a throw
                    // stops the whole loop through the catch below.
                    var permDTATIItem = mn.AssociatedTaxJournalItem.TaxJournalItems.Where(x => x.IsForeignCurrency &&
                                    x.DisplayText == tiItemDescription && !x.IsGroupSum && x.TaxJournalHeaderID == mn.AssociatedTaxJournalItem.TaxJournalHeaderID).SingleOrDefault();

                    // The ITL OB list is read before setFCMovementValue runs and is used only for
                    // the CTL adjustment that follows.
                    var itlItems = mn.AssociatedTaxJournalItem.GetITLOBs();

                    if (permDTATIItem != null)
                    {
                        var linkedPermTITItemMovement = permDTATIItem.DDTItemMovement;

                        // newMovement is multiplied by the item's exchange rate, so 200 at a rate
                        // of 1.5 passes 300, and a null newMovement passes null. The variant
                        // passes false in the sixth argument, where the "D" variants pass true.
                        await DDTItemLogic.setFCMovementValue(prMovement, linkedPermTITItemMovement, mn.ForeignCurrencyExchangeAmount, newMovement * mn.ExchangeRate, mn.DRCR, false, false);
                        // The CTL adjustment needs at least one ITL OB and a non-null newMovement.
                        // Only the first OB's CTLItem is changed.
                        if (itlItems.Any() && newMovement != null)
                        {
                            var itlItem = itlItems.First().CTLItem;
                            // When the CTL item has CTLOBItems, the new values are computed before
                            // LogChange. Otherwise they are computed inside the callback.
                            if (itlItem.CTLOBItems.Any())
                            {
                                // prMovement.FCMovement is read after the await above, so it
                                // includes whatever setFCMovementValue set. Example: Value 1000,
                                // movement FC 50, linked FC 20 and rate 2 give 1000 + 100 - 40 =
                                // 1060. A null prMovement.FCMovement makes the lifted result null.
                                var lcValue = (itlItem.Value ?? 0) + prMovement.FCMovement * mn.ExchangeRate - (linkedPermTITItemMovement.FCMovement ?? 0) * mn.ExchangeRate;
                                var fcValue = (itlItem.FCValue ?? 0) + prMovement.FCMovement * mn.ExchangeRate - (linkedPermTITItemMovement.FCMovement ?? 0) * mn.ExchangeRate;
                                await LogLogic.LogChange(db.TransactionID, itlItem.CTLItemID, lockInfo.UserID, itlItem, x =>
                                {
                                    x.Value = lcValue;
                                    x.FCValue = fcValue;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = DateTime.Now;
                                });
                            }
                            else
                            {
                                await LogLogic.LogChange(db.TransactionID, itlItem.CTLItemID, lockInfo.UserID, itlItem, x =>
                                {
                                    x.Value = (itlItem.Value ?? 0) + prMovement.FCMovement * mn.ExchangeRate - (linkedPermTITItemMovement.FCMovement ?? 0) * mn.ExchangeRate;
                                    x.FCValue = (itlItem.FCValue ?? 0) + prMovement.FCMovement - (linkedPermTITItemMovement.FCMovement ?? 0) * mn.ExchangeRate;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = DateTime.Now;
                                });
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// For a movement whose group code is "D", this updates each matching foreign-currency
        /// line's linked DDT movement from the new movement times the item's exchange rate, passing
        /// true as the sixth flag. It makes no CTL adjustment. A throw, including from
        /// SingleOrDefault finding several lines, silently stops the loop.
        /// </summary>
        public static async Task RecalculateNonMismatchableTaxAPLFromJournal(string tiItemDescription, IRenveFenDbContext db, LockInfo lockInfo, DDTItem pr, DDTItemMovement prMovement, decimal? newMovement, bool condition)
        {
            if (pr.CalculationItemID is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE != "D")
            {
                return;
            }
            try
            {
                foreach (var mn in prMovement.TaxJournalItems)
                {
                    var permDTATIItem = mn.AssociatedTaxJournalItem.TaxJournalItems.Where(x => x.IsForeignCurrency &&
                                    x.DisplayText == tiItemDescription && !x.IsGroupSum && x.TaxJournalHeaderID == mn.AssociatedTaxJournalItem.TaxJournalHeaderID).SingleOrDefault();

                    if (permDTATIItem != null)
                    {
                        var linkedPermTITItemMovement = permDTATIItem.DDTItemMovement;

                        await DDTItemLogic.setFCMovementValue(prMovement, linkedPermTITItemMovement, mn.ForeignCurrencyExchangeAmount, newMovement * mn.ExchangeRate, mn.DRCR, true, false);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Has the same body and "D" guard as the non-mismatchable APL method.
        /// RecalculateTaxAPLFromJournal reaches it for transition movements whose group code is
        /// "E".
        /// </summary>
        public static async Task RecalculateNonMismatchableTaxExemptRevenueFromJournal(string tiItemDescription, IRenveFenDbContext db, LockInfo lockInfo, DDTItem pr, DDTItemMovement prMovement, decimal? newMovement, bool condition)
        {
            if (pr.CalculationItemID is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE != "D")
            {
                return;
            }
            try
            {
                foreach (var mn in prMovement.TaxJournalItems)
                {
                    var permDTATIItem = mn.AssociatedTaxJournalItem.TaxJournalItems.Where(x => x.IsForeignCurrency &&
                                    x.DisplayText == tiItemDescription && !x.IsGroupSum && x.TaxJournalHeaderID == mn.AssociatedTaxJournalItem.TaxJournalHeaderID).SingleOrDefault();

                    if (permDTATIItem != null)
                    {
                        var linkedPermTITItemMovement = permDTATIItem.DDTItemMovement;

                        await DDTItemLogic.setFCMovementValue(prMovement, linkedPermTITItemMovement, mn.ForeignCurrencyExchangeAmount, newMovement * mn.ExchangeRate, mn.DRCR, true, false);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Has the same line-matching loop as the "A" APL method and passes false as the sixth
        /// flag, but it leaves ITL and CTL items alone.
        /// </summary>
        public static async Task RecalculateMismatchableTaxExemptRevenueFromJournal(string tiItemDescription, IRenveFenDbContext db, LockInfo lockInfo, DDTItem pr, DDTItemMovement prMovement, decimal? newMovement, bool condition)
        {
            if (pr.CalculationItemID is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE != "A")
            {
                return;
            }
            try
            {
                foreach (var mn in prMovement.TaxJournalItems)
                {
                    var permDTATIItem = mn.AssociatedTaxJournalItem.TaxJournalItems.Where(x => x.IsForeignCurrency &&
                                    x.DisplayText == tiItemDescription && !x.IsGroupSum && x.TaxJournalHeaderID == mn.AssociatedTaxJournalItem.TaxJournalHeaderID).SingleOrDefault();

                    if (permDTATIItem != null)
                    {
                        var linkedPermTITItemMovement = permDTATIItem.DDTItemMovement;

                        await DDTItemLogic.setFCMovementValue(prMovement, linkedPermTITItemMovement, mn.ForeignCurrencyExchangeAmount, newMovement * mn.ExchangeRate, mn.DRCR, false, false);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves a foreign-currency tax journal item through the BLL callback. A CreatedByUserID of
        /// 0 marks a new entity, which is added to the set and tied to the journal, header and
        /// period. Any exception is swallowed, so the caller cannot tell whether the save happened.
        /// </summary>
        public static async Task SaveTaxExpensePayableReceivableFC(IRenveFenDbContext db, LockInfo lockInfo, CompanyJournal cjJN17, TaxJournalHeader journal, TaxPeriod thisTaxPeriod, TaxJournalItem itiItem, decimal fcGLMovement, decimal fcGLJournal)
        {
            try
            {
                await taxJournalItemBLL.SaveEntityAsync(db, lockInfo.UserID, itiItem, x =>
                {
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;

                    // A new entity receives its foreign keys and creation stamp here. An existing
                    // one keeps them and only has its amounts and modification stamp refreshed.
                    if (x.CreatedByUserID == 0)
                    {
                        db.TaxJournalItem.Add(x);

                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;

                        x.CompanyJournalID = cjJN17.CompanyJournalID;
                        x.TaxJournalHeaderID = journal.TaxJournalHeaderID;
                        x.TaxPeriodID = thisTaxPeriod.TaxPeriodID;
                        x.IsForeignCurrency = true;
                    }

                    // DR and CR are both set to the same figure, as are the year-to-date pair.
                    // Example: a movement of 250 and a journal total of 900 give FCDRValue and
                    // FCCRValue of 250 and both year-to-date values of 900.
                    x.FCDRValue = fcGLMovement;
                    x.FCCRValue = fcGLMovement;

                    x.FCYearToDateDRValue = fcGLJournal;
                    x.FCYearToDateCRValue = fcGLJournal;
                });

                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Writes the local and FC amounts into the ALIU CTL rows of the period, or creates one row
        /// when none exist. Nothing happens when lockInfo's TaxPeriodIDAssessableLossIfUsed is
        /// non-null and equals taxPeriodID.
        /// </summary>
        public static async Task SaveAllAssessableLossIfUsedAmount(IRenveFenDbContext db, LockInfo lockInfo, long? taxPeriodID, decimal lcValue, decimal fcValue)
        {
            if (lockInfo.TaxPeriodIDAssessableLossIfUsed != taxPeriodID || lockInfo.TaxPeriodIDAssessableLossIfUsed is null)
            {
                var itlItems = db.CTLItem.Where(x => x.CalculationGroup.CalculationGroupCode == CGC_ALIU && x.CalculationItem.IsStatic == false && x.TaxPeriodID == taxPeriodID);
                // A null taxPeriodID is looked up as 0. The tracked period is needed only by the
                // create callback, to find its tax year.
                var taxPeriod = DatabaseSelector.TrackTaxPeriod(db, taxPeriodID ?? 0);

                // All existing non-static rows for the period get the same two values, each
                // through its own LogChange entry.
                if (itlItems.Any())
                {
                    foreach (var itlItem in itlItems)
                    {
                        await LogLogic.LogChange(db.TransactionID, itlItem.CTLItemID, lockInfo.UserID, itlItem, x =>
                        {
                            x.Value = lcValue;
                            x.FCValue = fcValue;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }
                }
                else
                {
                    // On the create path, the callback looks for the single non-static ALIU
                    // calculation item of the period's tax year. When there is none, it returns
                    // before touching the entity, so nothing is added. Several such items make
                    // SingleOrDefault throw.
                    await ctlItemBLL.SaveEntityAsync(db, lockInfo.UserID, taxPeriodID ?? 0, x =>
                    {
                        var xCI = db.CalculationItem.Where(y => y.CalculationGroup.CalculationGroupCode == CGC_ALIU && y.IsStatic == false && y.TaxYearID == taxPeriod.TaxYear.TaxYearID).SingleOrDefault();

                        if (xCI is null)
                        {
                            return;
                        }
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;

                        // A CreatedByUserID of 0 marks an entity the BLL has just created. Only
                        // then is it added to the set and linked to the group and item.
                        if (x.CreatedByUserID == 0)
                        {
                            db.CTLItem.Add(x);

                            x.CalculationGroupID = xCI.CalculationGroupID;
                            x.CalculationItemID = xCI.CalculationItemID;
                            x.CreatedByUserID = lockInfo.UserID;
                            x.DateCreated = x.DateModified;
                        }
                        x.Value = lcValue;
                        x.FCValue = fcValue;
                    });
                }

            }
        }

        /// <summary>
        /// Mirrors SaveAllAssessableLossIfUsedAmount for the AAOff_aIn group, gated by lockInfo's
        /// TaxPeriodIDAASetOff instead.
        /// </summary>
        public static async Task SaveAAOffAmount(IRenveFenDbContext db, LockInfo lockInfo, long? taxPeriodID, decimal lcValue, decimal fcValue)
        {
            if (lockInfo.TaxPeriodIDAASetOff != taxPeriodID || lockInfo.TaxPeriodIDAASetOff is null)
            {
                var itlItems = db.CTLItem.Where(x => x.CalculationGroup.CalculationGroupCode == CGC_AAOff_aIn && x.CalculationItem.IsStatic == false && x.TaxPeriodID == taxPeriodID);
                var taxPeriod = DatabaseSelector.TrackTaxPeriod(db, taxPeriodID ?? 0);

                if (itlItems.Any())
                {
                    foreach (var itlItem in itlItems)
                    {
                        await LogLogic.LogChange(db.TransactionID, itlItem.CTLItemID, lockInfo.UserID, itlItem, x =>
                        {
                            x.Value = lcValue;
                            x.FCValue = fcValue;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }
                }
                else
                {
                    await ctlItemBLL.SaveEntityAsync(db, lockInfo.UserID, taxPeriodID ?? 0, x =>
                    {
                        var xCI = db.CalculationItem.Where(y => y.CalculationGroup.CalculationGroupCode == CGC_AAOff_aIn && y.IsStatic == false && y.TaxYearID == taxPeriod.TaxYear.TaxYearID).SingleOrDefault();

                        if (xCI is null)
                        {
                            return;
                        }
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;

                        if (x.CreatedByUserID == 0)
                        {
                            db.CTLItem.Add(x);

                            x.CalculationGroupID = xCI.CalculationGroupID;
                            x.CalculationItemID = xCI.CalculationItemID;
                            x.CreatedByUserID = lockInfo.UserID;
                            x.DateCreated = x.DateModified;
                        }
                        x.Value = lcValue;
                        x.FCValue = fcValue;
                    });
                }

            }
        }

        /// <summary>
        /// Combines the previous period's first AFIU value with this period's AFIU and AFIU_A
        /// values and saves the result through SaveAllAssessableLossIfUsedAmount. It does nothing
        /// for the "00/15" period or when there is no previous period.
        /// </summary>
        private static void RecalculateAssessableIfUsedInYear(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod thisTaxPeriod)
        {
            var isBF = thisTaxPeriod.MaskedPeriod == "00/15";
            var lastTaxPeriod = thisTaxPeriod.TaskJournalLastPeriod;

            // The non-short-circuit | evaluates both sides, which are plain reads, so the outcome
            // is the same as with ||.
            if (isBF | lastTaxPeriod is null)
            {
                return;
            }

            // Example: a previous AFIU value of 100, and this period's AFIU 30 and AFIU_A 20, give
            // 150. A missing previous row counts as 0, and null values are skipped by Sum.
            var lcValue = (lastTaxPeriod.CTLItems.Where(x => x.CalculationGroup.CalculationGroupCode == "AFIU").FirstOrDefault()?.Value ?? 0)+
                (thisTaxPeriod.CTLItems.Where(x => (x.CalculationGroup.CalculationGroupCode == "AFIU" || x.CalculationGroup.CalculationGroupCode == "AFIU_A")).Sum(x=>x.Value) ?? 0);
            var fcValue = (lastTaxPeriod.CTLItems.Where(x => x.CalculationGroup.CalculationGroupCode == "AFIU").FirstOrDefault()?.FCValue ?? 0)+
                (thisTaxPeriod.CTLItems.Where(x => (x.CalculationGroup.CalculationGroupCode == "AFIU" || x.CalculationGroup.CalculationGroupCode == "AFIU_A")).Sum(x => x.FCValue) ?? 0);

            // Wait blocks until the save finishes, and a failure surfaces wrapped in an
            // AggregateException.
            SaveAllAssessableLossIfUsedAmount(db, lockInfo, thisTaxPeriod.TaxPeriodID, lcValue, fcValue).Wait();
        }

        /// <summary>
        /// Same pattern as RecalculateAssessableIfUsedInYear, using the previous period's first
        /// ATCU value plus this period's ATC_TD_OMR and ATCU_A values, saved through
        /// SaveAAOffAmount.
        /// </summary>
        private static void RecalculateAAOffInYear(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod thisTaxPeriod)
        {
            var isBF = thisTaxPeriod.MaskedPeriod == "00/15";
            var lastTaxPeriod = thisTaxPeriod.TaskJournalLastPeriod;

            if (isBF | lastTaxPeriod is null)
            {
                return;
            }

            var lcValue = (lastTaxPeriod.CTLItems.Where(x => x.CalculationGroup.CalculationGroupCode == "ATCU").FirstOrDefault()?.Value ?? 0)+
                (thisTaxPeriod.CTLItems.Where(x => (x.CalculationGroup.CalculationGroupCode == "ATC_TD_OMR" || x.CalculationGroup.CalculationGroupCode == "ATCU_A")).Sum(x => x.Value) ?? 0);
            var fcValue = (lastTaxPeriod.CTLItems.Where(x => x.CalculationGroup.CalculationGroupCode == "ATCU").FirstOrDefault()?.FCValue ?? 0)+
                (thisTaxPeriod.CTLItems.Where(x => (x.CalculationGroup.CalculationGroupCode == "ATC_TD_OMR" || x.CalculationGroup.CalculationGroupCode == "ATCU_A")).Sum(x => x.FCValue) ?? 0);

            SaveAAOffAmount(db, lockInfo, thisTaxPeriod.TaxPeriodID, lcValue, fcValue).Wait();
        }

        /// <summary>
        /// Routes an edited DDT movement to one of the *FromJournal methods, based on whether its
        /// movement is a transition and on its group's NOIorIE code. Items without a calculation
        /// item or a movement are ignored.
        /// </summary>
        public static async Task RecalculateTaxAPLFromJournal(string tiItemDescription, IRenveFenDbContext db, LockInfo lockInfo, DDTItem pr, DDTItemMovement prMovement, decimal? newMovement, bool condition)
        {
            if (pr.CalculationItemID is null)
            {
                return;
            }
            if (pr.DeferredTaxMovement is null)
            {
                return;
            }
            // For non-transition movements, "I" and "E" go to the mismatchable method and every
            // other code goes to the non-mismatchable one.
            if (!pr.DeferredTaxMovement.IsTransition)
            {
                if (pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE == "I" || pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE == "E")
                {
                    await RecalculateMismatchableTaxAPLFromJournal(tiItemDescription, db, lockInfo, pr, prMovement, newMovement, condition);
                }
                else
                {
                    await RecalculateNonMismatchableTaxAPLFromJournal(tiItemDescription, db, lockInfo, pr, prMovement, newMovement, condition);
                }
            }
            else
            {
                // For transition movements only "I" and "E" are routed, each by its own check; any
                // other code does nothing.
                if (pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE == "I")
                {
                    await RecalculateMismatchableTaxAPLFromJournal(tiItemDescription, db, lockInfo, pr, prMovement, newMovement, condition);
                }
                if (pr.DeferredTaxMovement.GroupOfAccounts.NOIorIE == "E")
                {
                    await RecalculateNonMismatchableTaxExemptRevenueFromJournal(tiItemDescription, db, lockInfo, pr, prMovement, newMovement, condition);
                }
            }
        }

        /// <summary>
        /// The first choice is the item reached from a keyed entry in the group that has a calculation
        /// item. Otherwise, this finds the tax year of the first carried-down capital allowance
        /// item and returns the matching item from the year before it. It returns null if neither
        /// is found.
        /// </summary>
        private static async Task<CalculationItem?> GetCalculationItemForKeying(IRenveFenDbContext db, CalculationGroup CTC_I_Group)
        {
            var xCI = await db.CTCItem.Where(x => x.CalculationGroupID == CTC_I_Group.CalculationGroupID && x.CalculationItemID is not null).Select(x => x.CalculationItem).FirstOrDefaultAsync();

            if (xCI is not null)
            {
                return xCI;
            }

            var xA = await db.CalculationItem.Where(x => x.CalculationGroup.CalculationGroupCode == CGC_CTC_CDC_I && x.DisplayText == "Capital allowances: unabsorbed capital allowances brought forward from previous years c/d").Select(x => x.TaxYear).FirstOrDefaultAsync();
            if (xA is not null)
            {
                // Subtracting 1 from TaxYear1 picks the prior year's item with the same text, so a
                // match in 2020 looks up 2019. The result is null when that year has no such item.
                return await db.CalculationItem.Where(x => x.CalculationGroup.CalculationGroupCode == CGC_CTC_CDC_I &&
                    x.DisplayText == "Capital allowances: unabsorbed capital allowances brought forward from previous years c/d" && x.TaxYear.TaxYear1 == xA.TaxYear1 - 1).FirstOrDefaultAsync();
            }

            return null;
        }

        /// <summary>
        /// Returns the net total of the loss-breakdown group, plus that of the second group, but
        /// only when the first group contains a "Company assessable loss limitation" item.
        /// Otherwise it returns 0.
        /// </summary>
        private static decimal GetCDC(IRenveFenDbContext db, CalculationGroup _old_Assessable_Loss_Breakdown, CalculationGroup _Gold_Mining_Tax_Rates_Breakdown)
        {
            var availableCalculationItems = db.CalculationItem.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID || x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID);

            if (availableCalculationItems.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID && x.DisplayText == "Company assessable loss limitation").Any())
            {
                // Each item contributes CY - (PY - Deletions - Adjustments), with null CY or PY
                // read as 0. Example: CY 500, PY 300, Deletions 20 and Adjustments 10 give 500 -
                // 270 = 230.
                var CDC = availableCalculationItems.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID).Sum(x => (x.CurrentYearValue ?? 0) - ((x.PreviousYearValue ?? 0) - x.Deletions - x.Adjustments));

                var CDC_MIN = availableCalculationItems.Where(x => x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID);

                // The second group's net total is added only inside this branch, so it never
                // counts when the limitation item is absent.
                if (CDC_MIN != null && CDC_MIN.Any())
                {
                    return CDC + CDC_MIN.Sum(x => (x.CurrentYearValue ?? 0) - ((x.PreviousYearValue ?? 0) - x.Deletions - x.Adjustments));
                }

                return CDC;
            }
            return 0m;
        }

        /// <summary>
        /// Computes a combined loss figure from the loss-breakdown and gold-mining groups and
        /// stores it as the current-year value of the keyed CTC item. It fills that item's
        /// previous-year value from the following tax year's items, then saves the context. It
        /// returns early when the group or the keyed item is missing.
        /// </summary>
        public static async Task CalculateCongregateInfo(IRenveFenDbContext db, LockInfo lockInfo, int taxYearID, int companyID)
        {
            // SingleOrDefaultAsync returns null when the group is missing, which ends the method.
            // Several groups with the code make it throw.
            var CTC_I_Group = await db.CalculationGroup.Where(x => x.CalculationGroupCode == CGC_CTC_CDC_I).SingleOrDefaultAsync();

            if (CTC_I_Group is null)
            {
                return;
            }

            var CTC_I = await GetCalculationItemForKeying(db, CTC_I_Group);

            if (CTC_I is null)
            {
                return;
            }

            var _old_Assessable_Loss_Breakdown = await db.CalculationGroup.Where(x => x.CalculationGroupCode == CGC_Assessable_Loss_Breakdown).SingleOrDefaultAsync();

            var _Gold_Mining_Tax_Rates_Breakdown = await db.CalculationGroup.Where(x => x.CalculationGroupCode == CGC_Gold_Mining_Tax_Rates_Breakdown).SingleOrDefaultAsync();

            // GetCDC gives a starting total, and the branch below either recomputes it or tops it
            // up.
            var CDC = GetCDC(db, _old_Assessable_Loss_Breakdown, _Gold_Mining_Tax_Rates_Breakdown);

            #region old select part

            var availableCalculationItems = db.CalculationItem.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID || x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID);
            var availableFCCalculationItems = db.CalculationItem.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID || x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID);

            // The result of TrySelectCachedCalculationGroupAndItems decides between recomputing
            // the total from scratch and topping up GetCDC's value.
            var arithmeticTaxCal = new ArithmeticTaxCalculation(db, lockInfo, taxYearID, companyID);

            if (arithmeticTaxCal.TrySelectCachedCalculationGroupAndItems(availableCalculationItems, false))
            {
                // With the limitation item present, CDC is reset to the first group's total and
                // the second group's total is added, matching GetCDC. Example: 230 and 70 give
                // 300. Without it, CDC stays at GetCDC's 0 and becomes 70.
                if (availableCalculationItems.Any(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID && x.DisplayText == "Company assessable loss limitation"))
                    CDC = availableCalculationItems.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID).Sum(x => ((x.CurrentYearValue ?? 0) - ((x.PreviousYearValue ?? 0) - x.Deletions - x.Adjustments)));

                var CDC_MIN = availableCalculationItems.Where(x => x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID);

                if (CDC_MIN != null && CDC_MIN.Any())
                {
                    CDC += CDC_MIN.Sum(x => (x.CurrentYearValue ?? 0) - ((x.PreviousYearValue ?? 0) - x.Deletions - x.Adjustments));
                }
            }
            else
            {
                // Otherwise, the second group's total is added on top of the value from
                // GetCDC only when GetCDC has not already included it.
                var CDC_MIN = availableCalculationItems.Where(x => x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID);

                if (CDC_MIN != null && CDC_MIN.Any() && !availableCalculationItems.Any(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID && x.DisplayText == "Company assessable loss limitation"))
                {
                    CDC += CDC_MIN.Sum(x => (x.CurrentYearValue ?? 0) - ((x.PreviousYearValue ?? 0) - x.Deletions - x.Adjustments));
                }
            }
            #endregion

            // The current-year value always takes CDC. A zero total also zeroes the previous-year
            // value and skips the next-year lookup.
            CTC_I.CurrentYearValue = CDC;

            if (CDC == 0)
            {
                CTC_I.PreviousYearValue = 0;
            }
            else
            {
                // Keeps only items whose tax year is the one after taxYearID's year, for example
                // 2021 when the year is 2020.
                var availableCalculationItemsNY = availableCalculationItems.Where(x => x.TaxYear.TaxYear1 == DatabaseSelector.TrackTaxYear(db, taxYearID).TaxYear1 + 1);

                // The next year's first-group previous-year total replaces the value only when
                // that year has the limitation item. Otherwise the stored value stays, and the +=
                // below onto a null leaves it null.
                if (availableCalculationItemsNY.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID && x.DisplayText == "Company assessable loss limitation").Count() != 0)
                    CTC_I.PreviousYearValue = availableCalculationItemsNY.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID).Sum(x => x.PreviousYearValue ?? 0);

                var o_a_L_B_NY = availableCalculationItemsNY.Where(x => x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID && x.DisplayText == "Gold mine assessable loss limitation");
                if (o_a_L_B_NY.Any())
                    CTC_I.PreviousYearValue += o_a_L_B_NY.Sum(x => x.PreviousYearValue ?? 0);

                // This repeats the same assignments from the same query when
                // ResearchDevelopmentVersion is set and the cached selection succeeds.
                if (_fwTaxCalculationHelper.ResearchDevelopmentVersion is not null)
                {
                    if (arithmeticTaxCal.TrySelectCachedCalculationGroupAndItems(availableCalculationItemsNY, false))
                    {
                        if (availableCalculationItemsNY.Any(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID && x.DisplayText == "Company assessable loss limitation"))
                            CTC_I.PreviousYearValue = availableCalculationItemsNY.Where(x => x.CalculationGroupID == _old_Assessable_Loss_Breakdown.CalculationGroupID).Sum(x => x.PreviousYearValue ?? 0);

                        o_a_L_B_NY = availableCalculationItemsNY.Where(x => x.CalculationGroupID == _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID && x.DisplayText == "Gold mine assessable loss limitation");
                        if (o_a_L_B_NY.Any())
                            CTC_I.PreviousYearValue += o_a_L_B_NY.Sum(x => x.PreviousYearValue ?? 0);
                    }
                }
            }

            // Saves with a fresh LockInfo that copies the user, transaction, company and creditor;
            // every other field keeps its default.
            await db.SaveChangesAsync(new LockInfo()
            {
                UserID = lockInfo.UserID,
                TransactionID = db.TransactionID,
                CompanyID = lockInfo.CompanyID,
                CreditorID = lockInfo.CreditorID,
            });
        }

        /// <summary>
        /// Static, so it is shared by every caller and thread. Access is guarded by locking the
        /// dictionary itself, and it holds the transactions for which
        /// PopulateCurrentPreviousYearListValues is running.
        /// </summary>
        private static Dictionary<keyString, int> detectedChanges = new Dictionary<keyString, int>();
        /// <summary>
        /// Fills current- and previous-year helper values on items whose group shows CY/PY, saves,
        /// then calls PopulateCurrent1PreviousYearListValues. A nested or concurrent call for the
        /// same transaction only bumps a counter and returns without doing the work.
        /// </summary>
        public static async Task PopulateCurrentPreviousYearListValues(IRenveFenDbContext db, LockInfo lockInfo, int taxYearID, int companyID)
        {
            var thisPass = new keyString { value = db.TransactionID.ToString() };

            // The first call for a transaction adds it with a count of 1. Later calls increment
            // the count and return at once. The entry is removed at the end, so a later call in
            // the same transaction runs again.
            lock (detectedChanges)
            {
                if (detectedChanges.TryGetValue(thisPass, out var thisThreadCount))
                {
                    detectedChanges[thisPass] = ++thisThreadCount;
                    return;
                }

                detectedChanges.Add(thisPass, 1);
            }

            var availableItems = db.CalculationItem.Where(x => x.CalculationGroup.ShowCYPY == "Y");

            var workingSheet = db.WorkpaperWorksheet.Where(x => x.WorksheetCode == "CTC" && x.WorkpaperTitle == "CTC");
            // Loads the calculation items under the CTC worksheet's "CTC I Deductions" groups.
            // They are used only for the group-membership test in the CGC_CTC_I case.
            var xx = await workingSheet.SelectMany(x => x.WorkpaperSectionAllocations)
                     .SelectMany(x => x.WorkpaperSection.WorkpaperGroups)
                     .Where(x => x.Title1 == "CTC I Deductions")
                     .SelectMany(x => x.WorkpaperGroupAllocations)
                     .SelectMany(x => x.WorkpaperItemAllocations)
                     .SelectMany(x => x.WorkpaperItem.CalculationGroup.CalculationItems).ToListAsync();

            var arithmeticTaxCal = new ArithmeticTaxCalculation(db, lockInfo, taxYearID, companyID);
            if (arithmeticTaxCal.TrySelectCachedCalculationGroupAndItems(availableItems, false))
            {
                // All changes in the loop are made in memory and written by the SaveChangesAsync
                // below.
                foreach (var yAC in availableItems)
                {
                    switch (yAC.CalculationGroup.CalculationGroupCode)
                    {
                        case CGC_CTC_CDC_I:
                            // When both conditions hold, the second assignment overwrites the
                            // first, so the previous-year lookup wins over the current-year one.
                            if (yAC.CurrentYearValue == null)
                                yAC.DummyCalVariable = yAC.CalculationGroup.CalculationItems.Where(x => x.CalculationItemID == yAC.CalculationItemID).Select(x => x.CurrentYearValue).SingleOrDefault();

                            if (yAC.PreviousYearValue == null || yAC.IsDescription == "Y")
                                yAC.DummyCalVariable = yAC.CalculationGroup.CalculationItems.Where(x => x.CalculationItemID == yAC.CalculationItemID).Select(x => x.PreviousYearValue).SingleOrDefault();
                            break;
                        case CGC_CTC_I:
                            // GroupBy with First reduces the list to distinct group IDs, so this
                            // sets the flag to 1 when the item's group is one of the deduction
                            // groups and otherwise leaves it unchanged.
                            if (xx.GroupBy(x => x.CalculationGroupID).Select(x => x.First().CalculationGroupID).Contains(yAC.CalculationGroupID))
                                yAC.DummyCalVariable2 = 1;
                            break;
                        case CGC_IAAB_RSS:
                            if (yAC.CalculationItemID != null)
                            {
                                switch (yAC.CalculationItemID)
                                {
                                    case 103360:
                                        // SingleOrDefault throws when the company has several
                                        // matching info rows with the value "1".
                                        var _old_attr_tis_act_states_txd_nat_rs = db.CompanyAdditionalInfo.Where(x => x.CompanyID == lockInfo.CompanyID && x.AdditionalInfoItemID == 56).Where(x => x.InfoValue == "1").SingleOrDefault();
                                        var _old_sum_ict_1 = db.ChildCompanyAllocation.Where(x => x.ParentCompanyID == lockInfo.CompanyID);

                                        if (_old_attr_tis_act_states_txd_nat_rs != null && _old_sum_ict_1.Any())
                                        {
                                            // Sets the current-year value to the sum of the parent
                                            // company's child allocation percentages. Example: 60
                                            // and 40 give 100.
                                            yAC.CurrentYearValue = _old_sum_ict_1.Sum(x => x.Percentage);
                                        }
                                        break;
                                    case 103361:
                                        // Gated by the presence of any info row with this item ID
                                        // and the value "1".
                                        if (db.CompanyAdditionalInfo.Any(x => x.AdditionalInfoItemID == 55 && x.InfoValue == "1"))
                                        {
                                            yAC.CurrentYearValue = db.ChildCompanyAllocation.Where(x => x.ParentCompanyID == lockInfo.CompanyID).Sum(x => x.Percentage);
                                        }
                                        break;
                                }
                            }

                            // The same previous-year fallback applies to every item of this group,
                            // including the two fixed IDs above.
                            if (yAC.PreviousYearValue == null || yAC.IsDescription == "Y")
                                yAC.DummyCalVariable = yAC.CalculationGroup.CalculationItems.Where(x => x.CalculationItemID == yAC.CalculationItemID).Select(x => x.PreviousYearValue).SingleOrDefault();
                            break;
                        default:
                            // For the two listed ITI items in this tax year, the current-year
                            // value becomes the sum of the previous-year values of every item in
                            // the group, with nulls as 0. Example: 10, null and 5 give 15.
                            if (yAC.CalculationGroup.CalculationGroupCode == CGC_IAAB_ITI &&
                               (yAC.CalculationItemID == 103340 || yAC.CalculationItemID == 103341) && yAC.TaxYearID == taxYearID)
                                yAC.CurrentYearValue = yAC.CalculationGroup.CalculationItems.Sum(x => x.PreviousYearValue ?? 0);

                            if (yAC.PreviousYearValue == null || yAC.IsDescription == "Y")
                                yAC.DummyCalVariable = yAC.CalculationGroup.CalculationItems.Where(x => x.CalculationItemID == yAC.CalculationItemID).Select(x => x.PreviousYearValue).SingleOrDefault();
                            break;
                    }
                }
            }

            await db.SaveChangesAsync(new LockInfo()
            {
                UserID = lockInfo.UserID,
                TransactionID = db.TransactionID,
                CompanyID = lockInfo.CompanyID,
                CreditorID = lockInfo.CreditorID,
            });

            // Runs after the save while the guard entry is still present, so any call back into
            // this method for the same transaction during it returns immediately.
            await PopulateCurrent1PreviousYearListValues(db, lockInfo, taxYearID, companyID);
            lock (detectedChanges)
            {
                detectedChanges.Remove(thisPass);
            }
        }

        /// <summary>
        /// Recalculates DDT items for the year when deferred tax data exists and the year
        /// qualifies, and for the NBTYID year also sets and saves valuation changes taken from
        /// named DDT and calculation items. Changes made here are not saved by this method, apart
        /// from whatever valuechange.Save does.
        /// </summary>
        public static void RecalculateFinalTaxPayableReceivable(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod thisTaxPeriod, long taxYearID)
        {
            // Each Single throws unless exactly one CTL item of that group exists across all of
            // the year's periods.
            var fCtlItems = thisTaxPeriod.TaxYear.TaxPeriods.Select(x => x.CTLItems).SelectMany(x => x).ToArray();
            var fCtlItem = fCtlItems.Single(x => x.CalculationGroup.CalculationGroupCode == CGC_ffTP);
            var iCtlItem = fCtlItems.Single(x => x.CalculationGroup.CalculationGroupCode == CGC_iffTP);

            var adJCOJN17 = db.CompanyJournal.Where(x => x.CompanyID == lockInfo.CompanyID).Select(x => x.JournalCode).Distinct().ToList();
            // Drops any journal code whose form without its last character is also in the list.
            // Example: with "AB" and "ABC", "ABC" is dropped because "AB" exists, and "AB" is
            // kept.
            adJCOJN17 = adJCOJN17.Where(x => !adJCOJN17.Contains(x.Remove(x.Length - 1))).ToList();

            var xDDT = db.DeferredTax.Where(x => x.TaxPeriodID == thisTaxPeriod.TaxPeriodID && x.DDTItems.Any());
            // With this info flag set, recalculation needs only a deferred tax row with DDT items.
            // Otherwise it also needs a journal item somewhere in the year flagged as group sum,
            // tax-expense group sum or mismatch.
            if (thisTaxPeriod.TaxYear.CompanyAdditionalInfoes.Any(x => x.AdditionalInfoItemID == 15989 && x.InfoValue == "1"))
            {
                if (xDDT.Any())
                {
                    _taxCalculationHelper.RecalcAllDDTItemsInCategory(db, null, orderedTaxYears, taxYearID, thisTaxPeriod.TaxYear, adJCOJN17, DatabaseSelector.GetCompanyFunctionalCurrencyID(db, lockInfo), null);
                }
            }
            else
            {
                var compQ17 = thisTaxPeriod.TaxYear.TaxPeriods.SelectMany(x => x.JournalItems).Where(x => (x.IsGroupSum == true || x.IsTaxExpenseGroupSum == true || x.IsMismatch == true)).Any();

                if (xDDT.Any() && compQ17)
                {
                    _taxCalculationHelper.RecalcAllDDTItemsInCategory(db, null, orderedTaxYears, taxYearID, thisTaxPeriod.TaxYear, adJCOJN17, DatabaseSelector.GetCompanyFunctionalCurrencyID(db, lockInfo), null);
                }
            }

            if (taxYearID == NBTYID)
            {
                var taxYearAssessment = thisTaxPeriod.TaxYear;

                // The DDT items are loaded once. First throws if no DDT item points at a named
                // closing-balance item, and each inner Single throws unless the name occurs
                // exactly once.
                var xDDTFT = xDDT.SelectMany(x => x.DDTItems).ToArray();
                var VCG10101_1 = xCGs.Single(x => x.CalculationGroupCode == CGC_VCG10101_1);
                var VR108_D = xDDTFT.Where(x => x.CalculationItemID.GetValueOrDefault() == VCG10101_1.CalculationItems.Single(x => x.Calculationname == "Valuation (Foreign) - Closing Balance - ITA 1967").CalculationItemID).First();
                var tvAct2 = xDDTFT.Where(x => x.CalculationItemID.GetValueOrDefault() == VCG10101_1.CalculationItems.Single(x => x.Calculationname == "Valuation (Actual) - Closing Balance - ITA 1967").CalculationItemID).First();

                // Optional. Its presence alone decides whether SetValue runs.
                var latestInto = xDDTFT.Where(x => x.CalculationItemID.GetValueOrDefault() == VCG10101_1.CalculationItems.Single(x => x.Calculationname is "Lucky adjustment for the year").CalculationItemID).FirstOrDefault();

                // Each xCIs lookup must match exactly one item by name, or Single throws.
                var VCG10101_ADD_CYINC = xCIs.Single(x => x.Calculationname == "Valuation (Foreign) - income accrued ITA 1967");
                var VCG10101_ADD_CYDEC = xCIs.Single(x => x.Calculationname == "Valuation (Foreign) - income received (deduction) ITA 1967");
                var vCYADD = new[] { VCG10101_ADD_CYDEC, VCG10101_ADD_CYINC };
                var VCG10101_ADD_PYINC = xCIs.Single(x => x.Calculationname == "Valuation (Actual) - income accrued ITA 1967");
                var VCG10101_ADD_PYDEC = xCIs.Single(x => x.Calculationname == "Valuation (Actual) - income received (deduction) ITA 1967");
                var aCYADD = new[] { VCG10101_ADD_PYDEC, VCG10101_ADD_PYINC };

                var VCG10181_CYINC = xCIs.Single(x => x.Calculationname == "Income deemed accrued for the financial year: ITA 1967");
                var VCG10182_CYDEC = xCIs.Single(x => x.Calculationname == "Income actually receive (deduction) for the financial year: ITA 1967");
                var vCYDED = new[] { VCG10182_CYDEC, VCG10181_CYINC };
                var VCG10181_PYINC = xCIs.Single(x => x.Calculationname == "Income deemed accrued for the financial year: ACTUAL");
                var VCG10182_PYDEC = xCIs.Single(x => x.Calculationname == "Income actually receive (deduction) for the financial year: ACTUAL");
                var aCYDED = new[] { VCG10182_PYDEC, VCG10181_PYINC };

                var valuechange = new ValuationChange();

                if (latestInto != null)
                {
                    // Passes the actual closing balance before the foreign one, each taking its
                    // original LC value, or 0 when null.
                    valuechange.SetValue(db, VCG10101_1, tvAct2.OriginalLCValue ?? 0, VR108_D.OriginalLCValue ?? 0, vCYADD, aCYADD, vCYDED, aCYDED);
                }

                // Save runs even when SetValue was skipped.
                valuechange.Save(db, lockInfo, taxYearAssessment, 0);
            }
        }

        /// <summary>
        /// Writes lcValue into the assessed year's static ITA identifier items, as their
        /// current-year value and as slot 1 of the RuntimeOriginalLCValue array. This happens only
        /// when the company's financial-year tax year comes before the assessed year and the
        /// condition below holds.
        /// </summary>
        public static async Task SaveTaxAuthIdentifierAmount(IRenveFenDbContext db, LockInfo lockInfo, TaxYear assessTaxYear, decimal lcValue)
        {
            // Reads the tax year from the company's info row with item ID 1. FirstOrDefault yields
            // the type's default when no row matches.
            var taxYear = db.CompanyAdditionalInfo.Where(x => x.CompanyID == lockInfo.CompanyID && x.AdditionalInfoItemID == 1).Select(x => x.FinancialYearTaxYear.TaxYear1).FirstOrDefault();
            if (taxYear < assessTaxYear.TaxYear1)
            {
                // && binds tighter than ||, so taxYear == 0 alone satisfies the test. Example: a
                // financial year of 2010 and an assessed year of 2015 pass, unless 2015 is NBTYID.
                if (taxYear < assessTaxYear.TaxYear1 && !(assessTaxYear.TaxYear1 == NBTYID || assessTaxYear.TaxYear1 == 2012 && lockInfo.CompanyID == 49565) && assessTaxYear.TaxYear1 >= 2009 || taxYear == 0)
                {
                    // The callback casts the stored property to decimal?[] and writes slot 1, so
                    // that array must have at least two elements.
                    var row_1sent = db.CalculationItem.Where(x => x.CalculationGroup.CalculationGroupCode == CGC_ITAIdentifierCA && x.IsStatic == true && x.TaxYearID == assessTaxYear.TaxYearID);
                    foreach (var row in row_1sent)
                    {
                        await LogLogic.LogChange(db.TransactionID, row.CalculationItemID, lockInfo.UserID, row, x =>
                        {
                            ((decimal?[])x.AdditionalProperties[AditionalPropertyNames.RuntimeOriginalLCValue])[1] = lcValue;

                            x.CurrentYearValue = lcValue;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Writes the two amounts onto the period's TI_A_LT CTL row, or creates one linked to the
        /// static TI_A_LT item of the tax year that contains the period.
        /// </summary>
        public static async Task SaveTaxBase(IRenveFenDbContext db, LockInfo lockInfo, long taxPeriodID, decimal lcValue, decimal fcValue)
        {
            // SingleOrDefault throws when the period has more than one such row.
            var thisItlItem = db.CTLItem.Where(x => x.TaxPeriodID == taxPeriodID && x.CalculationGroup.CalculationGroupCode == CGC_TI_A_LT).SingleOrDefault();

            if (thisItlItem is not null)
            {
                await LogLogic.LogChange(db.TransactionID, thisItlItem.CTLItemID, lockInfo.UserID, thisItlItem, x =>
                {
                    x.Value = lcValue;
                    x.FCValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
            else
            {
                await ctlItemBLL.SaveEntityAsync(db, lockInfo.UserID, taxPeriodID, x =>
                {
                    // When no static item matches, the callback returns before touching the
                    // entity, so no row is added.
                    var xCI = db.CalculationItem.Where(y => y.CalculationGroup.CalculationGroupCode == CGC_TI_A_LT && y.IsStatic == true && y.TaxYear.TaxPeriods.Where(z => z.TaxPeriodID == taxPeriodID).Any()).SingleOrDefault();

                    if (xCI is null)
                    {
                        return;
                    }
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;

                    if (x.CreatedByUserID == 0)
                    {
                        db.CTLItem.Add(x);

                        x.CalculationGroupID = xCI.CalculationGroupID;
                        x.CalculationItemID = xCI.CalculationItemID;
                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                    }
                    x.Value = lcValue;
                    x.FCValue = fcValue;
                });
            }
        }

        /// <summary>
        /// Writes lcValue into slot 0 of the RuntimeOriginalLCValue array of the static ITA
        /// identifier items and sets their current-year value to 1 or 2, depending on the year, the
        /// company and the branch taken.
        /// </summary>
        public static async Task SaveLatestTaxPayerRatingsAmount(IRenveFenDbContext db, LockInfo lockInfo, TaxYear assessTaxYear, decimal lcValue)
        {
            var taxYear = db.CompanyAdditionalInfo.Where(x => x.CompanyID == lockInfo.CompanyID && x.AdditionalInfoItemID == 1).Select(x => x.FinancialYearTaxYear.TaxYear1).FirstOrDefault();
            if (taxYear > assessTaxYear.TaxYear1)
            {
                if (taxYear < assessTaxYear.TaxYear1 && !(assessTaxYear.TaxYear1 == NBTYID || assessTaxYear.TaxYear1 == 2012 && lockInfo.CompanyID == 49565) && assessTaxYear.TaxYear1 >= 2009 || taxYear == 0)
                {
                    // Selects static ITA identifier items that carry the RuntimeOriginalLCValue
                    // property and whose tax year has an info row with item ID 2 and a non-null
                    // value.
                    var row_1sent = db.CalculationItem.Where(x => x.CalculationGroup.CalculationGroupCode == CGC_ITAIdentifierCA).Where(x => x.AdditionalProperties.ContainsKey(AditionalPropertyNames.RuntimeOriginalLCValue)).Where(x => x.TaxYear.CompanyAdditionalInfoes.Where(y => y.AdditionalInfoItemID == 2 && y.InfoValue != null).Any()).Where(x => x.IsStatic == true);
                    foreach (var row in row_1sent)
                    {
                        await LogLogic.LogChange(db.TransactionID, row.CalculationItemID, lockInfo.UserID, row, x =>
                        {
                            ((decimal?[])x.AdditionalProperties[AditionalPropertyNames.RuntimeOriginalLCValue])[0] = lcValue;
                            // Company-specific overrides: 2 for the 2008 year, and 1 for 2009
                            // onward outside the excluded years. For other companies the
                            // current-year value is not changed.
                            if (lockInfo.CompanyID == 49730 && assessTaxYear.TaxYear1 == 2008)
                            {
                                x.CurrentYearValue = 2;
                            }
                            if (lockInfo.CompanyID == 49730 && assessTaxYear.TaxYear1 >= 2009 && !(assessTaxYear.TaxYear1 == NBTYID || assessTaxYear.TaxYear1 == 2012 && lockInfo.CompanyID == 49565))
                            {
                                x.CurrentYearValue = 1;
                            }
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }
                }
                else if (taxYear < assessTaxYear.TaxYear1 && (assessTaxYear.TaxYear1 == NBTYID || assessTaxYear.TaxYear1 == 2012 && lockInfo.CompanyID == 49565) || assessTaxYear.TaxYear1 <= 2008 && lockInfo.CompanyID == 49730)
                {
                    var row_1sent = db.CalculationItem.Where(x => x.CalculationGroup.CalculationGroupCode == CGC_ITAIdentifierCA).Where(x => x.AdditionalProperties.ContainsKey(AditionalPropertyNames.RuntimeOriginalLCValue)).Where(x => x.TaxYear.CompanyAdditionalInfoes.Where(y => y.AdditionalInfoItemID == 2 && y.InfoValue != null).Any()).Where(x => x.IsStatic == true);
                    foreach (var row in row_1sent)
                    {
                        await LogLogic.LogChange(db.TransactionID, row.CalculationItemID, lockInfo.UserID, row, x =>
                        {
                            ((decimal?[])x.AdditionalProperties[AditionalPropertyNames.RuntimeOriginalLCValue])[0] = lcValue;
                            // This branch always sets the current-year value to 2, whatever the
                            // company.
                            x.CurrentYearValue = 2;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Immutable holder of a tax year, a calculation group and a calculation item. The three
        /// get-only properties are set once in the constructor, and
        /// SavePRTransactionItemsToDatabase reads only the item.
        /// </summary>
        public class TaxYearGroupAndItem
        {
            public TaxYearGroupAndItem(TaxYear taxYear, CalculationGroup calculationGroup, CalculationItem calculationItem)
            {
                TaxYear = taxYear;
                CalculationGroup = calculationGroup;
                CalculationItem = calculationItem;
            }

            public TaxYear TaxYear { get; }
            public CalculationGroup CalculationGroup { get; }
            public CalculationItem CalculationItem { get; }
        }
    }
}
