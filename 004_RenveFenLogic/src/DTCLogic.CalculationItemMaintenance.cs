using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
#if NOT_YET_COMPILING // written for another model: DTCItem.DTCOpeningBalanceID exists nowhere
        /// <summary>
        /// Opening CA and TB are rounded to ocrDP places and the rate to pctDP places on the item.
        /// </summary>
        public static void UpdateDTCOpeningBalances(IRenveFenDbContext db, LockInfo lockInfo, List<DTCController.OpeningValueModel> values, int ocrDP, int pctDP, bool isFC)
        {
            foreach (var item in values)
            {
                var pr = DatabaseSelector.TrackDTCItem(db, item.DTCItemID);
                LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, pr, x =>
                {
                    // Foreign-currency mode writes only the FC opening CA. TB and rate are always
                    // written to the base fields.
                    if (isFC)
                        x.FCOpeningCA = Math.Round(item.OpeningCA, ocrDP);
                    else
                        x.OpeningCA = Math.Round(item.OpeningCA, ocrDP);
                    x.OpeningTB = Math.Round(item.OpeningTB, ocrDP);
                    x.OpeningRate = Math.Round(item.OpeningRate, pctDP);
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

                // The stored opening balance gets the unrounded input values, including both FC
                // fields, whatever the value of isFC.
                var so = DatabaseSelector.TrackDTCOpeningBalance(db, pr.DTCOpeningBalanceID);
                // Items with no stored opening balance row update only the item.
                if (so == null) continue;
                LogLogic.LogChange(db.TransactionID, so.DTCOpeningBalanceID, lockInfo.UserID, so, x =>
                {
                    x.OpeningCA = item.OpeningCA;
                    x.OpeningTB = item.OpeningTB;
                    x.OpeningRate = item.OpeningRate;
                    x.FCOpeningCA = item.FCOpeningCA;
                    x.FCOpeningTB = item.FCOpeningTB;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }
#endif

#if NOT_YET_COMPILING // written for another model: DTCOpeningBalance.CompanyID/TaxCategoryID, CalcHeader.TaxCategoryID exist nowhere
        /// <summary>
        /// Only the opening rate is changed here, and it is stored unrounded on both the item and
        /// the shared opening balance.
        /// </summary>
        public static void UpdateMasterDTCOpeningBalances(IRenveFenDbContext db, LockInfo lockInfo, List<DTCController.OpeningValueModel> values, int ocrDP, int pctDP)
        {
            foreach (var item in values)
            {
                var pr = DatabaseSelector.TrackDTCItem(db, item.DTCItemID);
                LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, pr, x =>
                {
                    x.OpeningRate = item.OpeningRate;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

                var linkedItem = pr;
                if (pr.LinkedDTCItemID != null) linkedItem = db.DTCItem.FirstOrDefault(d => d.DTCItemID == pr.LinkedDTCItemID.Value);
                
                // The opening balance row is found through the linked item's calculation item when
                // a link exists, so both linked items share one stored balance. The key is
                // company, tax category, tax year, group and calculation item.
                var so = db.DTCOpeningBalance.SingleOrDefault(b =>
                                b.CompanyID == pr.CalcHeader.CompanyId &&
                                b.TaxCategoryID == pr.CalcHeader.TaxCategoryID &&
                                b.TaxYearID == pr.CalcHeader.TaxPeriod.TaxYearID &&
                                b.CalculationGroupID == pr.CalculationGroupID &&
                                b.CalculationItemID == linkedItem.CalculationItemID);
                if (so == null) continue;

                LogLogic.LogChange(db.TransactionID, so.DTCOpeningBalanceID, lockInfo.UserID, so, x =>
                {
                    x.OpeningRate = item.OpeningRate;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }
#endif

#if NOT_YET_COMPILING // written for another model: DTCOpeningBalance.CompanyID/TaxCategoryID, CalcHeader.TaxCategoryID exist nowhere
        public static void ToggleDTCItemNonMonetary(IRenveFenDbContext db, LockInfo lockInfo, int dtcItemID)
        {
            var pr = DatabaseSelector.TrackDTCItem(db, dtcItemID);
            LogLogic.LogChange(db.TransactionID, dtcItemID, lockInfo.UserID, pr, x =>
            {
                x.IsNonMonetary = !x.IsNonMonetary;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            //update via linked to keep in sync with this process and
            //keep the linked items opening balance in sync with the changes made to the non-linked item
            //otherwise the two will get out of sync cause the two items to be intertwined.
            var linkedItem = pr;
            // The linked item's calculation item is used so the toggle lands on the shared opening
            // balance row.
            if (pr.LinkedDTCItemID != null) linkedItem = db.DTCItem.FirstOrDefault(d => d.DTCItemID == pr.LinkedDTCItemID.Value);

            var so = db.DTCOpeningBalance.SingleOrDefault(b => b.CompanyID == pr.CalcHeader.CompanyId &&
                                                               b.TaxCategoryID == pr.CalcHeader.TaxCategoryID &&
                                                               b.TaxYearID == pr.CalcHeader.TaxPeriod.TaxYearID &&
                                                               b.CalculationGroupID == pr.CalculationGroupID &&
                                                               b.CalculationItemID == linkedItem.CalculationItemID);
            // An item with no stored opening balance only toggles the item itself.
            if (so == null) return;
            LogLogic.LogChange(db.TransactionID, so.DTCOpeningBalanceID, lockInfo.UserID, so, x =>
            {
                // This flips the stored flag rather than copying the item's flag, so the two stay
                // equal only if they were equal before.
                x.IsNonMonetary = !x.IsNonMonetary;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
        }
#endif

        public static bool RenameCalculationItemDescription(IRenveFenDbContext db, LockInfo lockInfo, int calculationItemId, string displayText)
        {
            var calcItem =
                DatabaseSelector.TrackCalculationItem(db, calculationItemId);
            LogLogic.LogChange(db.TransactionID, calculationItemId, lockInfo.UserID, calcItem, x =>
            {
                x.DisplayText = displayText;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            return true;
        }

        public static bool RenameLinkedDescription(IRenveFenDbContext db, LockInfo lockInfo, int calculationItemId,
            int linkedCalculationGroupID, string displayText)
        {
            var calcItem =
                DatabaseSelector.TrackCalculationItem(db, calculationItemId);
            var linkedCalculationGroup = db.CalculationGroup.First(c => c.CalculationGroupID == linkedCalculationGroupID);
            LogLogic.LogChange(db.TransactionID, calculationItemId, lockInfo.UserID, calcItem, x =>
            {
                // The linked group's name is appended to the current text. For example, "Plant"
                // with group "Leases" becomes "Plant - Leases". Calling it again appends the group
                // name once more.
                x.DisplayText = string.Format("{0} - {1}", calcItem.DisplayText, linkedCalculationGroup.DisplayText);
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            return true;
        }

        public static void AddCalculationItem(IRenveFenDbContext db, LockInfo lockInfo, int calculationGroupID, int calcHeaderID, string newItemDescription,
            long? newLinkedCalcItemID, long? newLinkedItemID, decimal newItemClosingRate, int percentageDecimalPlaces, decimal newItemOpeningRate)
        {
            // This is evaluated before the new calculation item is saved. It is true only when no
            // calculation item in any group already had this description. Only then are the DTC
            // item and opening balance created.
            var blank = db.CalculationItem.Any(ci => ci.DisplayText == newItemDescription) == false;
            var thisTaxPeriod = db.TaxPeriod.First(t => t.TaxPeriodID == db.CalcHeader.First(hdr => hdr.Id == calcHeaderID).TaxPeriodId);

            var newCalcItem = new CalculationItem();
            newCalcItem.CalculationGroupID = calculationGroupID;
            newCalcItem.DisplayText = newItemDescription;
            newCalcItem.LinkedCalculationItemID = newLinkedCalcItemID;
            // This is a placeholder that sorts last until SaveCalculationItemTemplateSequence
            // renumbers it.
            newCalcItem.Sequence = 999999; //temporary then defined by calling SaveCalculationItemTemplateSequence
            newCalcItem.ForTemplate = true;
            newCalcItem.CreatedByUserID = lockInfo.UserID;
            newCalcItem.DateCreated = DateTime.Now;
            newCalcItem.ModifiedByUserID = lockInfo.UserID;
            newCalcItem.DateModified = newCalcItem.DateCreated;
            db.CalculationItem.Add(newCalcItem);
            // Saving here assigns CalculationItemID, which the DTC item below needs.
            db.SaveChanges();

            if (blank)
            {
                var newDTItem = new DTCItem();
                newDTItem.CalculationGroupID = calculationGroupID;
                newDTItem.CalculationItemID = newCalcItem.CalculationItemID;
                newDTItem.LinkedDTCItemID = newLinkedItemID;
                newDTItem.ClosingRate = Math.Round(newItemClosingRate, percentageDecimalPlaces);
                newDTItem.OpeningRate = Math.Round(newItemOpeningRate, percentageDecimalPlaces);
                newDTItem.ClosingCA = 0;
                newDTItem.ClosingTB = 0;
                newDTItem.OpeningCA = 0;
                newDTItem.OpeningTB = 0;
                newDTItem.CreatedByUserID = lockInfo.UserID;
                newDTItem.DateCreated = DateTime.Now;
                newDTItem.ModifiedByUserID = lockInfo.UserID;
                newDTItem.DateModified = newDTItem.DateCreated;
                newDTItem.CalcHeaderID = calcHeaderID;
                db.DTCItem.Add(newDTItem);
                // Saving assigns the DTC item before its values seed the opening balance.
                db.SaveChanges();

                // The opening balance starts from the new item's zero amounts and its rounded
                // opening rate.
                var newOpeningItem = new DTCOpeningBalance();
                newOpeningItem.TaxYearID = thisTaxPeriod.TaxYearID;
                newOpeningItem.CalculationGroupID = calculationGroupID;
                newOpeningItem.CalculationItemID = newDTItem.CalculationItemID;
                newOpeningItem.OpeningCA = newDTItem.OpeningCA;
                newOpeningItem.OpeningTB = newDTItem.OpeningTB;
                newOpeningItem.OpeningRate = newDTItem.OpeningRate;
                newOpeningItem.CreatedByUserID = lockInfo.UserID;
                newOpeningItem.DateCreated = DateTime.Now;
                newOpeningItem.ModifiedByUserID = lockInfo.UserID;
                newOpeningItem.DateModified = newOpeningItem.DateCreated;
                db.DTCOpeningBalance.Add(newOpeningItem);
                db.SaveChanges();
            }
        }

        public static void SaveCalculationItemTemplateSequence(IRenveFenDbContext db, LockInfo lockInfo, List<int> newTemplateSequence)
        {
            // Positions are stored 1-based in list order. For example, [42, 7] gives item 42
            // sequence 1 and item 7 sequence 2. Items not in the list keep their old sequence.
            for (var i = 0; i < newTemplateSequence.Count; i++)
            {
                var pr = DatabaseSelector.TrackCalculationItem(db, newTemplateSequence[i]);
                LogLogic.LogChange(db.TransactionID, newTemplateSequence[i], lockInfo.UserID, pr, x =>
                {
                    x.Sequence = i + 1;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }

        public static void SaveCalculationItemGroupingSequence(IRenveFenDbContext db, LockInfo lockInfo, List<int> newTemplateSequence)
        {
            // This uses the same 1-based numbering in list order as the template sequence.
            for (var i = 0; i < newTemplateSequence.Count; i++)
            {
                var pr = DatabaseSelector.TrackCalculationItem(db, newTemplateSequence[i]);
                LogLogic.LogChange(db.TransactionID, newTemplateSequence[i], lockInfo.UserID, pr, x =>
                {
                    x.Sequence = i + 1;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }

#if NOT_YET_COMPILING // written for another model: TaxPeriod.FinancialYear, CalcHeader.OpeningBalancesEntered/CalcHeaderID exist nowhere
        public static void SetOpeningBalancesEntered(IRenveFenDbContext db, LockInfo lockInfo, int companyID, DateTime calculationDate)
        {
            // Only headers of this company whose period's financial year equals the calendar year
            // of calculationDate, and which are not yet marked, are changed.
            var changeCalcHeaders = db.CalcHeader.Where(x => 
                                   x.CompanyId == companyID && 
                                   x.TaxPeriod.FinancialYear == calculationDate.Year &&
                                   x.OpeningBalancesEntered == false);
            foreach (var calcHeader in changeCalcHeaders)
            {
                LogLogic.LogChange(db.TransactionID, calcHeader.CalcHeaderID, lockInfo.UserID, calcHeader, x =>
                {
                    x.OpeningBalancesEntered = true;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }
#endif

        public static void CreateDTCItemFromOpeningBalance(IRenveFenDbContext db, LockInfo lockInfo, DTCOpeningBalance obItem)
        {
            var obCalcGroup = db.CalculationGroup.Single(d => d.CalculationGroupID == obItem.CalculationGroupID);
            var obCalcItem = db.CalculationItem.Single(d => d.CalculationItemID == obItem.CalculationItemID);

            // An existing DTC item for the same group and calculation item is reused, and only its
            // values are overwritten.
            var dtItem = db.DTCItem.FirstOrDefault(dt => dt.CalculationGroupID == obCalcGroup.CalculationGroupID &&
                             dt.CalculationItemID.HasValue &&
                             dt.CalculationItemID.Value == obCalcItem.CalculationItemID);

            if (dtItem == null)
            {
                dtItem = new DTCItem();
                // A calculation item is reused by matching display text in any group. A new one
                // copying the source is created only when no text matches.
                var newCalcItem = db.CalculationItem.FirstOrDefault(ci => ci.DisplayText == obCalcItem.DisplayText);
                if (newCalcItem == null)
                {
                    newCalcItem = new CalculationItem();
                    newCalcItem.CalculationGroupID = obCalcItem.CalculationGroupID;
                    newCalcItem.DisplayText = obCalcItem.DisplayText;
                    newCalcItem.LinkedCalculationItemID = obCalcItem.LinkedCalculationItemID;
                    newCalcItem.Sequence = obCalcItem.Sequence;
                    newCalcItem.ForTemplate = obCalcItem.ForTemplate;
                    newCalcItem.CreatedByUserID = lockInfo.UserID;
                    newCalcItem.DateCreated = DateTime.Now;
                    newCalcItem.ModifiedByUserID = lockInfo.UserID;
                    newCalcItem.DateModified = newCalcItem.DateCreated;
                    db.CalculationItem.Add(newCalcItem);
                    // Saving assigns the new calculation item's ID before the DTC item refers to
                    // it.
                    db.SaveChanges();
                }

                dtItem.CalculationGroupID = obCalcGroup.CalculationGroupID;
                dtItem.CalculationItemID = newCalcItem.CalculationItemID;
                dtItem.CreatedByUserID = lockInfo.UserID;
                dtItem.DateCreated = DateTime.Now;
                dtItem.ModifiedByUserID = lockInfo.UserID;
                dtItem.DateModified = dtItem.DateCreated;
                db.DTCItem.Add(dtItem);
                // Saving assigns DTCItemID so the item can be tracked and logged below.
                db.SaveChanges();
            }

            var pr = DatabaseSelector.TrackDTCItem(db, dtItem.DTCItemID);
            LogLogic.LogChange(db.TransactionID, pr.DTCItemID, lockInfo.UserID, pr, x =>
            {
                // Closing values start equal to the opening balance, so a fresh item shows no
                // movement.
                x.ClosingCA = obItem.OpeningCA;
                x.ClosingTB = obItem.OpeningTB;
                x.ClosingRate = obItem.OpeningRate;
                x.FCClosingCA = obItem.FCOpeningCA;
                x.FCClosingTB = obItem.FCOpeningTB;

                x.OpeningCA = obItem.OpeningCA;
                x.OpeningTB = obItem.OpeningTB;
                x.OpeningRate = obItem.OpeningRate;
                x.FCOpeningCA = obItem.FCOpeningCA;
                x.FCOpeningTB = obItem.FCOpeningTB;

                // The Original* fields snapshot the values just set, taken after the assignments
                // above.
                x.OriginalClosingCA = x.ClosingCA;
                x.OriginalClosingTB = x.ClosingTB;
                x.OriginalClosingRate = x.ClosingRate;
                x.OriginalOpeningCA = x.OpeningCA;
                x.OriginalOpeningTB = x.OpeningTB;
                x.OriginalOpeningRate = x.OpeningRate;
                x.OriginalFCOpeningCA = x.FCOpeningCA;
                x.OriginalFCOpeningTB = x.FCOpeningTB;
                x.OriginalFCClosingCA = x.FCClosingCA;
                x.OriginalFCClosingTB = x.FCClosingTB;

                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
        }

#if NOT_YET_COMPILING // written for another model: CalcHeader.TaxCategoryKey/CompanyKey, CompanyConfigModel, Constants, CompanyJournal.TaxJournalYear exist nowhere
        public static void PersistDeferredTaxNetting(IRenveFenDbContext db, LockInfo lockInfo,
            TaxJournalHeader journalHeader, DTCItem item, decimal openingCA, decimal openingTB, decimal fcOpeningCA)
        {
            // All amounts written here are rounded to 2 places, independent of any company decimal
            // setting.
            int decimalPlaces = 2;
            var header = db.CalcHeader.Include(CalcHeader.TaxCategoryKey).Include(CalcHeader.CompanyKey)
                .Single(c => c.CalcHeaderID == item.CalcHeaderID);
            CompanyConfigModel configModel = new CompanyConfigModel(header.CompanyId);
            var defaultJournals = configModel.GetDeferredTaxDefaultJournalsNames();

            // Each lookup yields null when the company config has no entry with that exact key
            // text.
            var dtCRJournal = defaultJournals.FirstOrDefault(d => d.Item1 == "Deferred Tax CR")?.Item2;
            var dtDRJournal = defaultJournals.FirstOrDefault(d => d.Item1 == "Deferred Tax DR")?.Item2;
            var adjJournalName = defaultJournals.FirstOrDefault(d => d.Item1 == "Deferred Tax Adjustment FCP")?.Item2;
            var adjCRJournal = defaultJournals.FirstOrDefault(d => d.Item1 == "Deferred Tax Adjustment FCP CP to PP CR")?.Item2;
            var adjDRJournal = defaultJournals.FirstOrDefault(d => d.Item1 == "Deferred Tax Adjustment FCP CP to PP DR")?.Item2;

            var dtJournalName = "";
            // A name is preset only when the item already posts to the configured FCP adjustment
            // journal. Otherwise it stays an empty string, which never equals a configured DR name
            // unless that name is also empty.
            if (adjJournalName == item.DefaultJournal) dtJournalName = adjCRJournal;
           
            var pr = DatabaseSelector.TrackDTCItem(db, item.DTCItemID);
            
            LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, pr, x =>
            {
                x.FCOpeningCA = Math.Round(fcOpeningCA, decimalPlaces);
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // The current-period adjustment item gets its FC opening CA written a second time
            // before its journal is chosen.
            if (item.CalculationItemID == Constants.CalculationItems.DT1_7_ADJUSTMENT_FOR_CURRENT_PERIOD)
            {
                pr = DatabaseSelector.TrackDTCItem(db, item.DTCItemID);
                LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, pr, x =>
                {
                    x.FCOpeningCA = Math.Round(fcOpeningCA, decimalPlaces);
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
                // For the current-period adjustment item, the sign of the rounded opening CA picks
                // the journal: positive gives the DR adjustment journal, and zero or negative
                // gives the CR one. A value of exactly 0 clears the name. A value of 0.004 rounds
                // to 0.00 and so picks CR.
                if (item.OpeningCA != 0)
                {
                dtJournalName = Math.Round(item.OpeningCA, decimalPlaces) > 0 ? adjDRJournal : adjCRJournal;
                }
                else
                    dtJournalName = null;
                    
            }

            var linkedItem = item;
            if (item.LinkedDTCItemID != null)
                linkedItem = db.DTCItem.FirstOrDefault(d => d.DTCItemID == item.LinkedDTCItemID.Value);
            // The tax year of the header's period scopes every journal lookup below.
            var calcYear = db.TaxPeriod.First(c => c.TaxPeriodID == header.TaxPeriodID).TaxYearID;
            

            // The opening CA and TB are written to the tracked item passed in, not to the linked
            // item. The linked lookup only decides whether this runs.
            if (linkedItem != null)
            {
                LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, x =>
                {
                    x.OpeningCA = Math.Round(openingCA, decimalPlaces);
                    x.OpeningTB = Math.Round(openingTB, decimalPlaces);
                    // An empty default journal falls back first to the configured CR journal, then
                    // to a fixed text.
                    if (string.IsNullOrEmpty(x.DefaultJournal))
                    {
                        x.DefaultJournal = dtCRJournal;
                        if (string.IsNullOrEmpty(x.DefaultJournal))
                        {
                            x.DefaultJournal = "Deferred tax income statement";
                        }
                    }

                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }

            // The grouping move runs only when the chosen journal name differs from the configured
            // "Deferred Tax DR" name. If both are null, string.Equals returns true and nothing is
            // moved.
            if (!string.Equals(dtDRJournal, dtJournalName))
            {
                var cj_JN_16 = db.CompanyJournal.Include(CompanyJournal.CompanyKey)
                    .Where(cj => cj.TaxJournalYear == calcYear)
                    .Where(cj => cj.JournalHeader.JournalTypeCode == 16)
                    .Where(cj => cj.TaxCategoryID == header.TaxCategoryID)
                    .FirstOrDefault(cj => cj.CompanyID == header.CompanyId);

                if (cj_JN_16 != null)
                {
                    var journalCode = string.Format("{0}-{1}-{2}-{3}", "JN-k1", 16, calcYear, header.TaxCategory.TaxCategoryCode);
                    // Journal codes are built from this prefix plus a yyMMddHHmmss timestamp, so
                    // any journal with the prefix counts as existing. For example,
                    // "JN-k1-16-<taxYear>-<categoryCode>" matches
                    // "JN-k1-16-<taxYear>-<categoryCode>-250131093000".
                    if (!db.CompanyJournal.Any(c => c.Code.StartsWith(journalCode)))
                    {
                        var journalType = configModel.GetDeferredTaxDefaultJournalsNames();
                        var journalDRName = journalType.FirstOrDefault(j => j.Item1 == "Deferred Tax DR");
                        if (journalDRName != null)
                        {
                            // The group journal is matched by its description equal to the
                            // configured DR journal name, within the same tax year, type 16,
                            // category and company.
                            var JN_Group = db.CompanyJournal.Include(CompanyJournal.CompanyKey)
                                .Where(cj => cj.TaxJournalYear == calcYear)
                                .Where(cj => cj.JournalHeader.JournalTypeCode == 16)
                                .Where(cj => cj.TaxCategoryID == header.TaxCategoryID)
                                .Where(cj => cj.Description == journalDRName.Item2)
                                .FirstOrDefault(cj => cj.CompanyID == header.CompanyId);
                            
                            decimal newFCDRValue;
                            decimal newFCCRValue;
                            decimal newFCYTDDRValue;
                            decimal newFCYTDCRValue;
                            if (JN_Group != null)
                            {                              
                                // The type-16 journal's amounts are added into the grouped DR
                                // journal. For example, a group FCDRValue of 100 plus a source of
                                // 40 gives 140. The source is then zeroed below, so the total is
                                // moved, not copied.
                                newFCDRValue = JN_Group.FCDRValue + @cj_JN_16.FCDRValue;
                                newFCCRValue = JN_Group.FCCRValue + @cj_JN_16.FCCRValue;
                                newFCYTDDRValue = JN_Group.FCYTDDRValue + @cj_JN_16.FCYTDDRValue;
                                newFCYTDCRValue = JN_Group.FCYTDCRValue + @cj_JN_16.FCYTDCRValue;

                                    LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, x =>
                                {
                                    x.FCDRValue = newFCDRValue;
                                    x.FCCRValue = newFCCRValue;
                                    x.FCYTDDRValue = newFCYTDDRValue;
                                    x.FCYTDCRValue = newFCYTDCRValue;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = DateTime.Now;
                                });
                            }
                            else
                            {
                                var CJ = new CompanyJournal();
                                CJ.TaxJournalYear = calcYear;
                                CJ.TaxCategoryID = header.TaxCategoryID;
                                CJ.JournalHeaderID = journalHeader.TaxJournalHeaderID;
                                LogLogic.LogChange(db.TransactionID, header.CalcHeaderID, lockInfo.UserID, CJ, x =>
                                {
                                    x.CompanyID = header.CompanyId;
                                    x.CreatedByUserID = lockInfo.UserID;
                                    x.DateCreated = DateTime.Now;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = x.DateCreated;
                                    x.Description = journalDRName.Item2;
                                    x.DRDisplayText = cj_JN_16.DRDisplayText;
                                    x.CRDisplayText = cj_JN_16.CRDisplayText;
                                    x.FCDRValue = cj_JN_16.FCDRValue;
                                    x.FCCRValue = cj_JN_16.FCCRValue;
                                    x.FCYTDDRValue = cj_JN_16.FCYTDDRValue;
                                    x.FCYTDCRValue = cj_JN_16.FCYTDCRValue;
                                    // The timestamp suffix makes each created code unique while
                                    // keeping the prefix the existence check looks for.
                                    x.Code = string.Format("{0}-{1}", journalCode, DateTime.Now.ToString("yyMMddHHmmss"));
                                    // The new journal is added and saved inside the logging
                                    // callback, so it gets its key during the logged change.
                                    db.CompanyJournal.Add(x);
                                    db.SaveChanges();
                                });
                            }
                            newFCDRValue = cj_JN_16.FCDRValue;
                            newFCCRValue = cj_JN_16.FCCRValue;
                            newFCYTDDRValue = cj_JN_16.FCYTDDRValue;
                            newFCYTDCRValue = cj_JN_16.FCYTDCRValue;

                            // The source journal is zeroed after its amounts have been folded into
                            // the group, so a second run adds nothing more.
                            LogLogic.LogChange(db.TransactionID, cj_JN_16.CompanyJournalID, lockInfo.UserID, cj_JN_16, x =>
                            {
                                x.FCDRValue = 0;
                                x.FCCRValue = 0;
                                x.FCYTDDRValue = 0;
                                x.FCYTDCRValue = 0;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }
                    }
                    else
                    {
                        var JN_Group = db.CompanyJournal.Include(CompanyJournal.CompanyKey)
                            .Where(cj => cj.TaxJournalYear == calcYear)
                            .Where(cj => cj.JournalHeader.JournalTypeCode == 16)
                            .Where(cj => cj.TaxCategoryID == header.TaxCategoryID)
                            .Where(cj => cj.Description == @dtDRJournal)
                            .FirstOrDefault(cj => cj.CompanyID == header.CompanyId);

                        decimal newFCDRValue;
                        decimal newFCCRValue;
                        decimal newFCYTDDRValue;
                        decimal newFCYTDCRValue;
                        if (JN_Group != null)
                        {
                            // This is the same accumulation as in the branch that first created
                            // the grouped code: grouped total plus the type-16 amounts.
                            newFCDRValue = JN_Group.FCDRValue + @cj_JN_16.FCDRValue;
                            newFCCRValue = JN_Group.FCCRValue + @cj_JN_16.FCCRValue;
                            newFCYTDDRValue = JN_Group.FCYTDDRValue + @cj_JN_16.FCYTDDRValue;
                            newFCYTDCRValue = JN_Group.FCYTDCRValue + @cj_JN_16.FCYTDCRValue;
                            
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, x =>
                            {
                                x.FCDRValue = newFCDRValue;
                                x.FCCRValue = newFCCRValue;
                                x.FCYTDDRValue = newFCYTDDRValue;
                                x.FCYTDCRValue = newFCYTDCRValue;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }
                        else
                        {
                            var CJ = new CompanyJournal();
                            CJ.TaxJournalYear = calcYear;
                            CJ.TaxCategoryID = header.TaxCategoryID;
                            CJ.JournalHeaderID = journalHeader.TaxJournalHeaderID;
                            LogLogic.LogChange(db.TransactionID, header.CalcHeaderID, lockInfo.UserID, CJ, x =>
                            {
                                x.CompanyID = header.CompanyId;
                                x.CreatedByUserID = lockInfo.UserID;
                                x.DateCreated = DateTime.Now;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = x.DateCreated;
                                x.Description = dtDRJournal;
                                x.DRDisplayText = cj_JN_16.DRDisplayText;
                                x.CRDisplayText = cj_JN_16.CRDisplayText;
                                x.FCDRValue = cj_JN_16.FCDRValue;
                                x.FCCRValue = cj_JN_16.FCCRValue;
                                x.FCYTDDRValue = cj_JN_16.FCYTDDRValue;
                                x.FCYTDCRValue = cj_JN_16.FCYTDCRValue;
                                x.Code = string.Format("{0}-{1}", journalCode, DateTime.Now.ToString("yyMMddHHmmss"));
                                db.CompanyJournal.Add(x);
                                db.SaveChanges();
                            });
                        }
                        
                        newFCDRValue = cj_JN_16.FCDRValue;
                        newFCCRValue = cj_JN_16.FCCRValue;
                        newFCYTDDRValue = cj_JN_16.FCYTDDRValue;
                        newFCYTDCRValue = cj_JN_16.FCYTDCRValue;

                        // This zeroes the source after the move, mirroring the branch above.
                        LogLogic.LogChange(db.TransactionID, cj_JN_16.CompanyJournalID, lockInfo.UserID, cj_JN_16, x =>
                        {
                            x.FCDRValue = 0;
                            x.FCCRValue = 0;
                            x.FCYTDDRValue = 0;
                            x.FCYTDCRValue = 0;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                        
                    }
                }
            }
        }
#endif
    }
}
