/*
 * Builds the journal entries for one TRDTC item of a TR year. It loads the item with its year,
 * calculation group, calculation item, the year's TR journal items and the company's journals,
 * then writes company journals and TR journal items through the db context. The first part posts
 * the movement between opening and closing CA/TB, both valued at the opening rate, to a JN_02
 * journal, and writes only when the values differ. The second part walks the item's history rows
 * and posts one rounded amount per row to a journal chosen by the row's operation. Journals are
 * matched by a code from CalculationLogic.CreateDTCJournalCode, and a CreatedByUserID of 0 is read
 * as not stored yet, which leads to creation instead of update. SaveChangesAsync runs after a
 * journal is created so that its generated ID can be stored on the journal item that follows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Data;
using EnumerableFilter = RenveFen.Framework.Model.EnumerableFilter;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    /// <summary>
    /// Transfer Revaluation and other journals affecting this accounts
    /// </summary>
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// lockInfo is used only for its UserID, which is passed to each LogLogic.LogChange call.
        /// The method returns nothing; its result is the set of journals and journal items saved
        /// through db.
        /// </summary>
        public static async Task CalculateTRDTJournal(IRenveFenDbContext db, long trDTItemID, LockInfo lockInfo)
        {
            TRDTCItem trDTItem = DatabaseSelector.SelectTRDTCItem(db, trDTItemID);
            // An item without a calculation item gets no journals at all: the whole body is
            // skipped and nothing is saved.
            if (trDTItem.CalculationItemID != null)
            {
                // The year supplies the CompanyID used to load journals and the TRYearID written
                // on every journal item.
                TRYear trYear = DatabaseSelector.SelectTRYear(db, trDTItem.TRYearID);
                // The rounding precision comes from the global settings and is applied to every
                // amount below, so all journals for this item share one scale.
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                // The group provides the code part, account schemas, display text and tree node
                // path; the calculation item adds its ID and display text, and together they name
                // each journal.
                CalculationGroup calcGroup = DatabaseSelector.SelectCalculationGroup(db, trDTItem.CalculationGroupID);
                CalculationItem calcItem = DatabaseSelector.SelectCalculationItem(db, trDTItem.CalculationItemID);
                // Loaded once here for the JN_02 lookup; the history loop reloads this list on
                // each pass so that items saved in earlier passes are found.
                IEnumerable<TRJournalItem> trJournalItems = DatabaseSelector.SelectTRJournalItems(db, trDTItem.TRYearID);
                // Journals of the whole company, matched later by code; the list is reloaded only
                // after a new journal is saved, which keeps newly created journals visible to
                // later history rows with the same code.
                IEnumerable<CompanyJournal> companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);

                // Both GetDT calls use OpeningRate, so the difference reflects only the change in
                // CA and TB between opening and closing; rate effects are posted separately by the
                // CTD, CTA and CTS history rows. For example, if the closing call yields 150.456
                // and the opening call 100.123, the movement is 50.333.
                decimal newDRValue = DTCLogic.GetDT(trDTItem.ClosingCA, trDTItem.ClosingTB, trDTItem.OpeningRate) -
                                     DTCLogic.GetDT(trDTItem.OpeningCA, trDTItem.OpeningTB, trDTItem.OpeningRate);
                // Math.Round on a decimal rounds midpoints to the even digit: with 2 places,
                // 50.333 becomes 50.33 and 20.005 becomes 20.00, not 20.01.
                newDRValue = Math.Round(newDRValue, decimalPlaces);


                // The JN_02 code ties the journal to this calculation group and item, so later
                // runs for the same group and item find and reuse the same journal.
                string code = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, calcItem.CalculationItemID);
                CompanyJournal JN_Group = companyJournals.FilterItem(code);
                TRJournalItem trJournalItem = new TRJournalItem();

                bool newItem = true;
                // A CreatedByUserID of 0 on the looked-up journal marks one that is not stored; in
                // that case the item stays a blank, untracked TRJournalItem and is replaced by a
                // freshly created one at the save step.
                if (JN_Group.CreatedByUserID != 0)
                {
                    // FirstOrDefault takes the first TR journal item of this year already posted
                    // to the journal, falling back to a blank item whose ID is 0.
                    trJournalItem = trJournalItems.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ?? new TRJournalItem();
                    newItem = trJournalItem.CreatedByUserID == 0;
                    // Re-fetches the item by ID so the instance written later is one the context
                    // tracks; the CreatedByUserID test at the save step then decides between
                    // updating this row and creating a new one.
                    trJournalItem = DatabaseSelector.TrackTRJournalItem(db, trJournalItem.TRJournalItemID);
                }

                // The year-to-date value is set equal to the period value, so both DR columns of
                // the JN_02 item carry the same amount.
                decimal newYTDDRValue = newDRValue;
                bool changed = true;
                // A zero movement against an item whose values are already zero is not written,
                // which avoids creating a JN_02 journal and item that would only hold zeros.
                if (newDRValue == 0m && newYTDDRValue == 0m && trJournalItem.IsZero())
                {
                    changed = false;
                }

                // Because of short-circuit evaluation, TRJournalItemChange runs only when changed
                // is true, and the journal and item are written only when it returns true; the
                // same amount is passed for both the DR and the YTD DR arguments.
                if (changed && TRJournalItemChange(trJournalItem, newDRValue, newDRValue, newYTDDRValue,
                        newYTDDRValue, null, null, null, null))
                {
                    // Creation path: the new journal gets its group, item, account schemas, names
                    // and the JN_02 group tag, all passed to LogLogic.LogChange with the
                    // transaction and the user from lockInfo.
                    if (JN_Group.CreatedByUserID == 0)
                    {
                        JN_Group = db.CompanyJournal.Create();
                        db.CompanyJournal.Add(JN_Group);
                        LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group,
                            jn =>
                            {
                                jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                jn.CalculationItemID = calcItem.CalculationItemID;
                                jn.SchemaDT = calcGroup.AccountSchemaDT;
                                jn.SchemaCT = calcGroup.AccountSchemaCT;
                                jn.Description = calcGroup.DisplayText;
                                jn.Code = code;
                                jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                jn.TXB41JournalGroup = "JN_02";
                            });
                    }
                    else
                    {
                        // Update path: the existing journal is re-stamped through
                        // InitHelper.ProxyWithCopyBack with the current group and item data, so
                        // changed display texts or account schemas reach the stored journal;
                        // TXB41JournalGroup is not assigned here and keeps its stored value.
                        InitHelper.ProxyWithCopyBack<CompanyJournal>(JN_Group, 
                            (jn) =>
                            {
                                return jn;
                            }, (jn) =>
                            {
                                jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                jn.CalculationItemID = calcItem.CalculationItemID;
                                jn.SchemaDT = calcGroup.AccountSchemaDT;
                                jn.SchemaCT = calcGroup.AccountSchemaCT;
                                jn.Description = calcGroup.DisplayText;
                                jn.Code = code;
                                jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                            });
                    }

                    // Saving here gives a newly created journal its CompanyJournalID before the
                    // journal item below stores it as its link.
                    await db.SaveChangesAsync();


                    // The item is created only when no stored one was found; otherwise the tracked
                    // instance from DatabaseSelector.TrackTRJournalItem is updated in place.
                    if (trJournalItem.CreatedByUserID == 0)
                    {
                        trJournalItem = db.TRJournalItem.Create();
                        db.TRJournalItem.Add(trJournalItem);
                    }

                    // Assigns the year, journal, tree node path and both DR amounts; CR amounts of
                    // an existing item are left unchanged.
                    LogLogic.LogChange(db.TransactionID, trJournalItem.TRJournalItemID, lockInfo.UserID, trJournalItem,
                        jt =>
                        {
                            jt.TRYearID = trYear.TRYearID;
                            jt.CompanyJournalID = JN_Group.CompanyJournalID;
                            jt.TRTreeNodePath = calcGroup.TreeNodePath;

                            jt.DRAdjustmentValue = newDRValue;
                            jt.YTDDRAdjustmentValue = newYTDDRValue;
                        });

                    // Persists the JN_02 journal item before the history loop, which reloads
                    // journal items from the database.
                    await db.SaveChangesAsync();
                }

                // One flag per operation the loop handles; each starts true and is cleared the
                // first time its operation is seen. A history row whose Operation is not one of
                // these seven keys passes through the branches untouched and then makes the
                // dictionary indexer at the end of the loop throw KeyNotFoundException.
                Dictionary<string, bool> firstItem = new Dictionary<string, bool>()
                {
                    {"PYA", true},
                    {"REV", true},
                    {"ICO", true},
                    {"FPYA", true},
                    {"CTD", true},
                    {"CTA", true},
                    {"CTS", true},
                };

                // History rows of this TRDTC item, processed in the order DatabaseSelector returns
                // them. Several rows with the same operation map to the same journal and the same
                // TR journal item, so a later row overwrites the amount of an earlier one rather
                // than adding to it.
                List<TRDTCHistory> history = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, trDTItem.TRDTCItemID);
                foreach (TRDTCHistory historyItem in history)
                {
                    // Reloaded on every pass so that a journal item created and saved by an
                    // earlier row is found instead of being created a second time.
                    trJournalItems = DatabaseSelector.SelectTRJournalItems(db, trDTItem.TRYearID);
                    // PYA, REV and ICO share one amount formula and differ only in the operation
                    // code used to build the journal code.
                    if (historyItem.Operation == "PYA" ||
                        historyItem.Operation == "REV" ||
                        historyItem.Operation == "ICO")
                    {
                        // The difference between ToTD and FromTD is valued at ToRate through the
                        // two-argument GetDT overload; ToTD, FromTD and ToRate are nullable, and
                        // .Value throws InvalidOperationException when any of them is null. For
                        // example, ToTD 1,200 and FromTD 1,000 give GetDT(200, ToRate).
                        decimal prAmount = DTCLogic.GetDT(historyItem.ToTD.Value - historyItem.FromTD.Value,
                            historyItem.ToRate.Value);
                        prAmount = Math.Round(prAmount, decimalPlaces);

                        // Maps PYA to Adj, REV to Reval and ICO to JN_28; the starting value None
                        // is always replaced, because the enclosing if admits only these three
                        // operations.
                        string journalOp = "None";
                        if (historyItem.Operation == "PYA")
                        {
                            journalOp = "Adj";
                        }
                        else if (historyItem.Operation == "REV")
                        {
                            journalOp = "Reval";
                        }
                        else if (historyItem.Operation == "ICO")
                        {
                            journalOp = "JN_28";
                        }

                        // Built from the mapped operation rather than the raw one; a REV row, for
                        // example, looks up the Reval journal for this group and item.
                        code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode,
                            calcItem.CalculationItemID);
                        JN_Group = companyJournals.FilterItem(code);
                        // Unlike the JN_02 step, journals here take the account schemas of the
                        // history row rather than of the calculation group, and their group tag is
                        // the mapped operation.
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group,
                                jn =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = journalOp;
                                });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below

                            // Reloading the company's journals makes the journal just saved
                            // visible to any later history row that builds the same code, so that
                            // row updates it instead of creating another.
                            companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            
                            // Existing journal: its schemas and group tag are overwritten with the
                            // current history row's values, so when several rows share this
                            // journal the last row's schemas remain.
                            InitHelper.ProxyWithCopyBack<CompanyJournal>(JN_Group, 
                                (jn) =>
                                {
                                    return jn;
                                }, (jn) =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = journalOp;
                                });

                            // The journal update is persisted here on its own; the CTD, CTA and
                            // CTS branches instead leave it to the save after their journal item.
                            await db.SaveChangesAsync();
                        }

                        // Looks the item up in the list reloaded at the top of the pass; a journal
                        // created on this pass has no item yet, so the blank fallback is used.
                        trJournalItem = trJournalItems.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault();
                        if (trJournalItem == null)
                        {
                            trJournalItem = new TRJournalItem();
                        }

                        newItem = trJournalItem.CreatedByUserID == 0;
                        // As in the JN_02 step, the item is re-fetched by ID so that the instance
                        // changed below is tracked by the context.
                        trJournalItem = DatabaseSelector.TrackTRJournalItem(db, trJournalItem.TRJournalItemID);
                        // A blank fallback or an unstored item has CreatedByUserID 0 and is
                        // replaced by a new row added to the context.
                        if (trJournalItem.CreatedByUserID == 0)
                        {
                            trJournalItem = db.TRJournalItem.Create();
                            db.TRJournalItem.Add(trJournalItem);
                        }

                        // History rows are written every time: there is no zero check and no
                        // TRJournalItemChange comparison here, so a zero amount is stored too.
                        LogLogic.LogChange(db.TransactionID, trJournalItem.TRJournalItemID, lockInfo.UserID, trJournalItem,
                            jt =>
                            {
                                jt.TRYearID = trYear.TRYearID;
                                jt.CompanyJournalID = JN_Group.CompanyJournalID;
                                jt.TRTreeNodePath = calcGroup.TreeNodePath;

                                // PYA, REV and ICO post to the DR side; DR and YTD DR receive the
                                // same rounded amount.
                                jt.DRAdjustmentValue = prAmount;
                                jt.YTDDRAdjustmentValue = prAmount;
                            });

                        // Saved at the end of each pass so that the reload of journal items on the
                        // next pass sees this item.
                        await db.SaveChangesAsync();
                    }
                    else if (historyItem.Operation == "FPYA")
                    {
                        // FPYA uses the same formula as PYA, REV and ICO: the TD movement valued
                        // at ToRate.
                        decimal prAmount = DTCLogic.GetDT(historyItem.ToTD.Value - historyItem.FromTD.Value,
                            historyItem.ToRate.Value);
                        prAmount = Math.Round(prAmount, decimalPlaces);

                        CompanyJournal cj_JN_16 = companyJournals.FilterItem("JN_16");
                        // The operation code JN_16 is used both inside the journal code and as the
                        // journal's group tag.
                        string journalOp = "JN_16";
                        code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode,
                            calcItem.CalculationItemID);
                        JN_Group = companyJournals.FilterItem(code);
                        // This branch has no update path: an existing JN_16 journal keeps the
                        // schemas and names it was created with, and only a missing one is created
                        // from the current history row.
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group,
                                jn =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = journalOp;
                                });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below

                            companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }

                        trJournalItem = trJournalItems.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ??
                                        new TRJournalItem();
                        newItem = trJournalItem.CreatedByUserID == 0;
                        trJournalItem = DatabaseSelector.TrackTRJournalItem(db, trJournalItem.TRJournalItemID);
                        if (trJournalItem.CreatedByUserID == 0)
                        {
                            trJournalItem = db.TRJournalItem.Create();
                            db.TRJournalItem.Add(trJournalItem);
                        }

                        LogLogic.LogChange(db.TransactionID, trJournalItem.TRJournalItemID, lockInfo.UserID, trJournalItem,
                            jt =>
                            {
                                jt.TRYearID = trYear.TRYearID;
                                jt.CompanyJournalID = JN_Group.CompanyJournalID;
                                jt.TRTreeNodePath = calcGroup.TreeNodePath;

                                // FPYA also posts to the DR side, with the same amount in the YTD
                                // column.
                                jt.DRAdjustmentValue = prAmount;
                                jt.YTDDRAdjustmentValue = prAmount;
                            });

                        await db.SaveChangesAsync();
                    }
                    else if (historyItem.Operation == "CTD")
                    {
                        // CTD holds ToTD fixed and takes the difference between valuing it at
                        // ToRate and at FromRate, isolating the rate change on the closing TD. If
                        // those two calls gave 120.005 and 100.000, the amount is 20.005, which
                        // the rounding below turns into 20.00 at two places.
                        decimal ctdAmount = DTCLogic.GetDT(historyItem.ToTD.Value, historyItem.ToRate.Value) -
                                            DTCLogic.GetDT(historyItem.ToTD.Value, historyItem.FromRate.Value);
                        ctdAmount = Math.Round(ctdAmount, decimalPlaces);

                        // CTD posts to the JN_04 journal of this group and item; CTA below uses
                        // the same base code with an -ACY suffix, so the two operations never
                        // share a journal.
                        code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode,
                            calcItem.CalculationItemID);
                        JN_Group = companyJournals.FilterItem(code);
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group,
                                jn =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = "JN_04";
                                });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below

                            companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            // The update is not saved here; the save after the journal item is
                            // written persists it together with the item.
                            InitHelper.ProxyWithCopyBack<CompanyJournal>(JN_Group, 
                                (jn) =>
                                {
                                    return jn;
                                }, (jn) =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = "JN_04";
                                });
                        }


                        // If the journal was just created on this pass, no item matches its new ID
                        // and a blank one is used.
                        trJournalItem = trJournalItems.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ??
                                        new TRJournalItem();

                        newItem = trJournalItem.CreatedByUserID == 0;
                        trJournalItem = DatabaseSelector.TrackTRJournalItem(db, trJournalItem.TRJournalItemID);
                        if (trJournalItem.CreatedByUserID == 0)
                        {
                            trJournalItem = db.TRJournalItem.Create();
                            db.TRJournalItem.Add(trJournalItem);
                        }

                        LogLogic.LogChange(db.TransactionID, trJournalItem.TRJournalItemID, lockInfo.UserID, trJournalItem,
                            jt =>
                            {
                                jt.TRYearID = trYear.TRYearID;
                                jt.CompanyJournalID = JN_Group.CompanyJournalID;
                                jt.TRTreeNodePath = calcGroup.TreeNodePath;

                                // CTD posts to the CR side, leaving the DR amounts of an existing
                                // item as they were.
                                jt.CRAdjustmentValue = ctdAmount;
                                jt.YTDCRAdjustmentValue = ctdAmount;
                            });

                        await db.SaveChangesAsync();
                    }
                    else if (historyItem.Operation == "CTA")
                    {
                        // CTA values the item's closing CA and TB, not the history row's TD, at
                        // the row's ToRate and FromRate; the difference is the rate effect on the
                        // closing balances.
                        decimal ctaAmount = DTCLogic.GetDT(trDTItem.ClosingCA, trDTItem.ClosingTB, historyItem.ToRate.Value) -
                                            DTCLogic.GetDT(trDTItem.ClosingCA, trDTItem.ClosingTB, historyItem.FromRate.Value);
                        ctaAmount = Math.Round(ctaAmount, decimalPlaces);

                        code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode,
                            calcItem.CalculationItemID);
                        // The -ACY suffix separates this journal from the plain JN_04 journal used
                        // by CTD.
                        code = $"{code}-ACY";
                        JN_Group = companyJournals.FilterItem(code);
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group,
                                jn =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    // The group tag here is CTA, even though the code is built on
                                    // the JN_04 base.
                                    jn.TXB41JournalGroup = "CTA";
                                });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below

                            companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            InitHelper.ProxyWithCopyBack<CompanyJournal>(JN_Group, 
                                (jn) =>
                                {
                                    return jn;
                                }, (jn) =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = "CTA";
                                });
                        }

                        trJournalItem = trJournalItems.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ??
                                        new TRJournalItem();

                        newItem = trJournalItem.CreatedByUserID == 0;
                        trJournalItem = DatabaseSelector.TrackTRJournalItem(db, trJournalItem.TRJournalItemID);
                        if (trJournalItem.CreatedByUserID == 0)
                        {
                            trJournalItem = db.TRJournalItem.Create();
                            db.TRJournalItem.Add(trJournalItem);
                        }

                        LogLogic.LogChange(db.TransactionID, trJournalItem.TRJournalItemID, lockInfo.UserID, trJournalItem,
                            jt =>
                            {
                                jt.TRYearID = trYear.TRYearID;
                                jt.CompanyJournalID = JN_Group.CompanyJournalID;
                                jt.TRTreeNodePath = calcGroup.TreeNodePath;

                                // CTA posts to the CR side, with the same amount in the YTD
                                // column.
                                jt.CRAdjustmentValue = ctaAmount;
                                jt.YTDCRAdjustmentValue = ctaAmount;
                            });

                        await db.SaveChangesAsync();
                    }
                    else if (historyItem.Operation == "CTS")
                    {
                        // CTS changes both TD and rate at once: ToTD valued at ToRate minus FromTD
                        // valued at FromRate. With GetDT results of 300 and 250 the amount is 50.
                        decimal ctsAmount = DTCLogic.GetDT(historyItem.ToTD.Value, historyItem.ToRate.Value) -
                                            DTCLogic.GetDT(historyItem.FromTD.Value, historyItem.FromRate.Value);
                        ctsAmount = Math.Round(ctsAmount, decimalPlaces);

                        // CTS rows post to the JN_11 journal of this group and item.
                        code = CalculationLogic.CreateDTCJournalCode("JN_11", calcGroup.GroupCode,
                            calcItem.CalculationItemID);
                        JN_Group = companyJournals.FilterItem(code);
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group,
                                jn =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = "JN_11";
                                });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below

                            companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            InitHelper.ProxyWithCopyBack<CompanyJournal>(JN_Group, 
                                (jn) =>
                                {
                                    return jn;
                                }, (jn) =>
                                {
                                    jn.CalculationGroupID = calcGroup.CalculationGroupID;
                                    jn.CalculationItemID = calcItem.CalculationItemID;
                                    jn.SchemaDT = historyItem.SchemaDT;
                                    jn.SchemaCT = historyItem.SchemaCT;
                                    jn.Description = calcGroup.DisplayText;
                                    jn.Code = code;
                                    jn.JournalName = calcGroup.DisplayText + " - " + calcItem.DisplayText;
                                    jn.TXB41JournalGroup = "JN_11";
                                });
                        }

                        trJournalItem = trJournalItems.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ??
                                        new TRJournalItem();

                        newItem = trJournalItem.CreatedByUserID == 0;
                        trJournalItem = DatabaseSelector.TrackTRJournalItem(db, trJournalItem.TRJournalItemID);
                        if (trJournalItem.CreatedByUserID == 0)
                        {
                            trJournalItem = db.TRJournalItem.Create();
                            db.TRJournalItem.Add(trJournalItem);
                        }

                        LogLogic.LogChange(db.TransactionID, trJournalItem.TRJournalItemID, lockInfo.UserID, trJournalItem,
                            jt =>
                            {
                                jt.TRYearID = trYear.TRYearID;
                                jt.CompanyJournalID = JN_Group.CompanyJournalID;
                                jt.TRTreeNodePath = calcGroup.TreeNodePath;

                                // CTS posts to the CR side like CTD and CTA.
                                jt.CRAdjustmentValue = ctsAmount;
                                jt.YTDCRAdjustmentValue = ctsAmount;
                            });

                        await db.SaveChangesAsync();
                    }

                    // Clears the flag on the first row of each operation; later rows of the same
                    // operation find it already false and leave it.
                    if (firstItem[historyItem.Operation])
                    {
                        firstItem[historyItem.Operation] = false;
                    }
                }

                // A final save after the loop; each branch has already saved its item, so this
                // persists anything still pending and has nothing to write otherwise.
                await db.SaveChangesAsync();
            }
        }
    }
}
