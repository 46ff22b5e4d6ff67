/*
 * Builds and updates the deferred tax journal entries for one calculation item in a tax year. Each
 * update method first resolves a CompanyJournal header. It reuses the journal whose ID is stored
 * on the CalculationItem (DTStandingJournalID, DTCAccumulated, DTCCurrentYear or DTCPriorYear), or
 * it creates one with a code from CalculationLogic.CreateDTCJournalCode. GetTRJournalItem then
 * finds the TRJournalItem line keyed by journal, calculation item and year, or hands back a new
 * one that the caller adds to the context. Changes to existing journals and to journal lines go
 * through LogLogic.LogChange, with the context's transaction ID and the user from LockInfo. Where
 * a method takes the caller-owned firstItem dictionary, its flag for a key decides whether the
 * amount replaces the line's values or is added to them, so that state carries across calls.
 */
using System.Linq;
using RenveFen.Framework.Model.Entities;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System;
using RenveFen.Framework.Model;
using RenveFen.Data;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        #region Temporary Difference
        #region Entries

        #region CTD
        /// <summary>
        /// Writes the CTD line against the standing journal found through DTStandingJournalID,
        /// creating a journal coded from "JN_02" when none is found. The line is first set from
        /// trDTItem.DR. Then, only when ctdAmount is nonzero, it is set or added to with ctdAmount,
        /// depending on firstItem["CTD"].
        /// </summary>
        private static void UpdateJournalCTD(TRYear trYear, LockInfo lockInfo, IRenveFenDbContext db, int decimalPlaces, int trYearID,
            TRDTCItem trDTItem, CalculationItem calcItem, Dictionary<string, bool> firstItem, decimal ctdAmount)
        {
            // Get Calcuation Group
            var calcGroup = LogLogic.GetBaseObject<CalculationGroup>(db, calcItem.CalculationGroupID);


            // DR and year-to-date both start from the same DR figure; no history is added here,
            // unlike the CTA path.
            var newDRValue = trDTItem.DR;
            var newYTDDRValue = trDTItem.DR;

            // Tracks whether an existing journal was reused, so the fallback lookup and creation
            // below are skipped.
            var journalFound = false;

            // Entry in CompanyJournal
            CompanyJournal JN_Group = null;
            // A null standing journal ID skips Find and goes straight to the fallback branch.
            if (calcItem.DTStandingJournalID != null)
            {
                JN_Group = db.CompanyJournal.Find(calcItem.DTStandingJournalID);

                if (JN_Group != null)
                {
                    // Only the credit display text and the modified stamp are refreshed on a
                    // reused journal; its code and description stay as stored.
                    LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, (pr) =>
                    {
                        // trDTItem.DefaultJournal may be empty here; unlike the creation branch,
                        // no default text is substituted.
                        pr.CRDisplayText = trDTItem.DefaultJournal;
                        pr.DateModified = DateTime.Now;
                        pr.ModifiedByUserID = lockInfo.UserID;
                    });

                    journalFound = true;
                }
            }

            // Reached when the stored ID is null or Find returned nothing; a new journal is built
            // only when the query below also finds none.
            if (!journalFound)
            {
                // SingleOrDefault throws if more than one journal matches, while the CTA and CTS
                // paths use FirstOrDefault for the same kind of lookup.
                JN_Group = db.CompanyJournal.SingleOrDefault(c => c.CompanyJournalID == calcItem.DTStandingJournalID);

                if (JN_Group == null)
                {
                    // The new journal is only added to the context here; it is not saved in this
                    // method, unlike the history methods, which call SaveChanges right after
                    // adding.
                    JN_Group = new CompanyJournal
                    {
                        CompanyID = trYear.CompanyID,
                        DateCreated = DateTime.Now,
                        CreatedByUserID = lockInfo.UserID,

                        ModifiedByUserID = lockInfo.UserID,

                        Description = "Deferred tax - standing journal",
                        DRDisplayText = "Deferred tax balance sheet",
                        CRDisplayText = trDTItem.DefaultJournal,
                        Code = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, calcItem.CalculationItemID)
                    };
                    // Copies the creation time so a new journal starts with equal created and
                    // modified stamps.
                    JN_Group.DateModified = JN_Group.DateCreated;

                    // Falls back to a fixed income statement caption when the item has no default
                    // journal text, for example when DefaultJournal is null or "".
                    if (string.IsNullOrEmpty(JN_Group.CRDisplayText))
                    {
                        JN_Group.CRDisplayText = "Deferred tax income statement";
                    }

                    db.CompanyJournal.Add(JN_Group);
                }
            }

            // Called with the journal's ID before the line lookup; its return value is not used
            // here, whereas the history methods reassign the journal from it.
            DatabaseSelector.TrackCompanyJournal(db, JN_Group.CompanyJournalID);

            // The line is looked up with trYear.TRYearID, so each journal, calculation item and
            // year has its own line.
            var journalItem = GetTRJournalItem(db, JN_Group.CompanyJournalID, trDTItem.CalculationItemID, trYear.TRYearID, out var newItem);

            // First pass: sets the line from the DR base, so a rerun overwrites rather than
            // accumulates these values.
            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = JN_Group.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                // Debit and credit receive the same rounded figure, so both sides of the line
                // always carry the same amount. For example, DR 100.456 with two decimal places
                // gives 100.46 on each.
                x.DRValue = Math.Round(newDRValue, decimalPlaces);
                x.CRValue = Math.Round(newDRValue, decimalPlaces);
                x.YearToDateDRValue = Math.Round(newYTDDRValue, decimalPlaces);
                x.YearToDateCRValue = Math.Round(newYTDDRValue, decimalPlaces);
                x.TRYearID = trYear.TRYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                // A line from GetTRJournalItem that was not found in the database gets creation
                // stamps and is added to TRJournalItem.
                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });

            // A zero CTD amount leaves the line as set from the DR base above.
            if (ctdAmount != 0)
            {
                // Second pass on the same line: it replaces or extends the values the first pass
                // wrote.
                LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
                {
                    x.CompanyJournalID = JN_Group.CompanyJournalID;
                    x.CalculationItemID = trDTItem.CalculationItemID;
                    // The dictionary indexer throws KeyNotFoundException if the caller has not put
                    // a "CTD" key in firstItem.
                    if (firstItem["CTD"])
                    {
                        x.DRValue = Math.Round(ctdAmount, decimalPlaces);
                        x.CRValue = Math.Round(ctdAmount, decimalPlaces);
                    }
                    else
                    {
                        // Later items accumulate onto the line. For example, with DR base 100 and
                        // ctdAmount 25.456 at two places, a first item gives 25.46 and a later
                        // item gives 100 + 25.46 = 125.46.
                        x.DRValue += Math.Round(ctdAmount, decimalPlaces);
                        x.CRValue += Math.Round(ctdAmount, decimalPlaces);
                    }
                    // Year-to-date mirrors the running DR and CR on this line rather than adding
                    // to a previous year-to-date figure.
                    x.YearToDateDRValue = Math.Round(x.DRValue, decimalPlaces);
                    x.YearToDateCRValue = Math.Round(x.CRValue, decimalPlaces);
                    // This pass stamps trDTItem.TRYearID, whereas the lookup and the first pass
                    // use trYear.TRYearID.
                    x.TRYearID = trDTItem.TRYearID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;

                    if (newItem)
                    {
                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                        db.TRJournalItem.Add(x);
                    }
                });
            }
        }
        #endregion

        #region CTA Journal
        /// <summary>
        /// Writes the CTA line against the journal stored in DTCAccumulated, creating a journal
        /// coded from "JN_02" when none is found. The base is trDTItem.DR plus every history
        /// DRValue whose operation is not "NLC". The line is then set or added to with ctaAmount,
        /// depending on firstItem["CTA"].
        /// </summary>
        private static void UpdateJournalCTA(TRYear trYear, LockInfo lockInfo, IRenveFenDbContext db, int decimalPlaces, int trYearID,
            TRDTCItem trDTItem, CalculationItem calcItem, Dictionary<string, bool> firstItem, decimal ctaAmount)
        {
            // Get Calcuation Group
            var calcGroup = LogLogic.GetBaseObject<CalculationGroup>(db, calcItem.CalculationGroupID);

            // Both totals are overwritten just below; the zero start has no effect on the result.
            var newDRValue = 0.0m;
            var newYTDDRValue = 0.0m;

            newDRValue = trDTItem.DR;
            newYTDDRValue = trDTItem.DR;

            // Walks calcItem.DTCHistory as loaded; an empty history leaves the base at
            // trDTItem.DR.
            foreach (var item in calcItem.DTCHistory)
            {
                // "NLC" rows are left out of the base. For example, DR 100 with history rows PYA
                // 20, NLC 5 and REV -10 gives 100 + 20 - 10 = 110.
                if (item.Operation == "NLC") continue;

                newDRValue += item.DRValue;
                newYTDDRValue += item.DRValue;
            }

            // Same reuse-or-create flow as the CTD path, but keyed on DTCAccumulated instead of
            // the standing journal ID.
            var journalFound = false;

            // Entry in CompanyJournal
            CompanyJournal JN_Group = null;
            // A null accumulated journal ID skips Find and goes to the fallback branch.
            if (calcItem.DTCAccumulated != null)
            {
                // Only the credit display text and the modified stamp change on a reused journal.
                JN_Group = db.CompanyJournal.Find(calcItem.DTCAccumulated);

                if (JN_Group != null)
                {
                    LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, (pr) =>
                    {
                        pr.CRDisplayText = trDTItem.DefaultJournal;
                        pr.DateModified = DateTime.Now;
                        pr.ModifiedByUserID = lockInfo.UserID;
                    });

                    journalFound = true;
                }
            }

            if (!journalFound)
            {
                // Fallback query by the same ID; a new journal is created only when it returns
                // null.
                JN_Group = db.CompanyJournal.FirstOrDefault(c => c.CompanyJournalID == calcItem.DTCAccumulated);

                if (JN_Group == null)
                {
                    // The new journal gets the same "JN_02"-based code and captions as the CTD
                    // path, and it is added to the context without an immediate save.
                    JN_Group = new CompanyJournal
                    {
                        CompanyID = trYear.CompanyID,
                        DateCreated = DateTime.Now,
                        CreatedByUserID = lockInfo.UserID,

                        ModifiedByUserID = lockInfo.UserID,

                        Description = "Deferred tax - standing journal",
                        DRDisplayText = "Deferred tax balance sheet",
                        CRDisplayText = trDTItem.DefaultJournal,
                        Code = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, calcItem.CalculationItemID)
                    };
                    JN_Group.DateModified = JN_Group.DateCreated;

                    if (string.IsNullOrEmpty(JN_Group.CRDisplayText))
                    {
                        JN_Group.CRDisplayText = "Deferred tax income statement";
                    }

                    db.CompanyJournal.Add(JN_Group);
                }
            }

            // Called with the journal's ID before the line lookup; the returned value is not kept
            // here.
            DatabaseSelector.TrackCompanyJournal(db, JN_Group.CompanyJournalID);

            // The line key is the journal, the calculation item and trYear.TRYearID.
            var journalItem = GetTRJournalItem(db, JN_Group.CompanyJournalID, trDTItem.CalculationItemID, trYear.TRYearID, out var newItem);

            // First pass: sets the line from the history-adjusted base computed above.
            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = JN_Group.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                x.DRValue = Math.Round(newDRValue, decimalPlaces);
                x.CRValue = Math.Round(newDRValue, decimalPlaces);
                x.YearToDateDRValue = Math.Round(newYTDDRValue, decimalPlaces);
                x.YearToDateCRValue = Math.Round(newYTDDRValue, decimalPlaces);
                x.TRYearID = trYear.TRYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });
            
            // Unlike the CTD path, this second pass runs even when ctaAmount is zero. With
            // firstItem["CTA"] true, a zero amount replaces the base total with 0.
            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = JN_Group.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                // Requires a "CTA" key in firstItem; a missing key throws KeyNotFoundException.
                if (firstItem["CTA"])
                {
                    x.DRValue = Math.Round(ctaAmount, decimalPlaces);
                    x.CRValue = Math.Round(ctaAmount, decimalPlaces);
                }
                else
                {
                    x.DRValue += Math.Round(ctaAmount, decimalPlaces);
                    x.CRValue += Math.Round(ctaAmount, decimalPlaces);
                }
                // Year-to-date is set equal to the running DR and CR after the replace or add.
                x.YearToDateDRValue = Math.Round(x.DRValue, decimalPlaces);
                x.YearToDateCRValue = Math.Round(x.CRValue, decimalPlaces);
                // The year is stamped from trDTItem rather than from trYear.
                x.TRYearID = trDTItem.TRYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });
        }
        #endregion

        #region CTS Journal
        /// <summary>
        /// Writes the CTS line from trDTItem.CR against the journal stored in DTCAccumulated,
        /// creating a journal coded from "JN_02" when none is found. The line is then set or added
        /// to with ctsAmount, depending on firstItem["CTS"].
        /// </summary>
        private static void UpdateJournalCTS(TRYear trYear, LockInfo lockInfo, IRenveFenDbContext db, int decimalPlaces, int trYearID,
            TRDTCItem trDTItem, CalculationItem calcItem, Dictionary<string, bool> firstItem, decimal ctsAmount)
        {
            // Get Calcuation Group
            var calcGroup = LogLogic.GetBaseObject<CalculationGroup>(db, calcItem.CalculationGroupID);


            // The CR figure is used as the debit base; both sides of the line get it below.
            var newDRValue = trDTItem.CR;
            var newYTDDRValue = trDTItem.CR;

            var journalFound = false;

            // Entry in CompanyJournal
            CompanyJournal JN_Group = null;
            // Same accumulated-journal lookup as the CTA path.
            if (calcItem.DTCAccumulated != null)
            {
                JN_Group = db.CompanyJournal.Find(calcItem.DTCAccumulated);

                if (JN_Group != null)
                {
                    LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, (pr) =>
                    {
                        pr.CRDisplayText = trDTItem.DefaultJournal;
                        pr.DateModified = DateTime.Now;
                        pr.ModifiedByUserID = lockInfo.UserID;
                    });

                    journalFound = true;
                }
            }

            // Reached when no journal was reused; a journal is created only if this lookup also
            // comes back empty.
            if (!journalFound)
            {
                JN_Group = db.CompanyJournal.FirstOrDefault(c => c.CompanyJournalID == calcItem.DTCAccumulated);

                if (JN_Group == null)
                {
                    JN_Group = new CompanyJournal
                    {
                        CompanyID = trYear.CompanyID,
                        DateCreated = DateTime.Now,
                        CreatedByUserID = lockInfo.UserID,

                        ModifiedByUserID = lockInfo.UserID,

                        Description = "Deferred tax - standing journal",
                        DRDisplayText = "Deferred tax balance sheet",
                        CRDisplayText = trDTItem.DefaultJournal,
                        Code = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, calcItem.CalculationItemID)
                    };
                    JN_Group.DateModified = JN_Group.DateCreated;

                    if (string.IsNullOrEmpty(JN_Group.CRDisplayText))
                    {
                        JN_Group.CRDisplayText = "Deferred tax income statement";
                    }

                    db.CompanyJournal.Add(JN_Group);
                }
            }

            // Called with the journal's ID before the line lookup, as in the other
            // temporary-difference paths.
            DatabaseSelector.TrackCompanyJournal(db, JN_Group.CompanyJournalID);

            var journalItem = GetTRJournalItem(db, JN_Group.CompanyJournalID, trDTItem.CalculationItemID, trYear.TRYearID, out var newItem);

            // First pass: sets both sides and the year-to-date from the CR base.
            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = JN_Group.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                x.DRValue = Math.Round(newDRValue, decimalPlaces);
                x.CRValue = Math.Round(newDRValue, decimalPlaces);
                x.YearToDateDRValue = Math.Round(newYTDDRValue, decimalPlaces);
                x.YearToDateCRValue = Math.Round(newYTDDRValue, decimalPlaces);
                x.TRYearID = trYear.TRYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });

            // The second pass always runs, as in CTA: firstItem["CTS"] true replaces the base with
            // ctsAmount, false adds ctsAmount to it.
            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = JN_Group.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                // Requires a "CTS" key in firstItem.
                if (firstItem["CTS"])
                {
                    x.DRValue = Math.Round(ctsAmount, decimalPlaces);
                    x.CRValue = Math.Round(ctsAmount, decimalPlaces);
                }
                else
                {
                    x.DRValue += Math.Round(ctsAmount, decimalPlaces);
                    x.CRValue += Math.Round(ctsAmount, decimalPlaces);
                }
                x.YearToDateDRValue = Math.Round(x.DRValue, decimalPlaces);
                x.YearToDateCRValue = Math.Round(x.CRValue, decimalPlaces);
                x.TRYearID = trDTItem.TRYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });
        }
        #endregion
        #endregion
        #endregion

        #region History    
        /// <summary>
        /// Posts a history row to two journals: the current-year journal from DTCCurrentYear and
        /// the accumulated journal from DTCAccumulated, each coded from "JN_04". Each journal's
        /// line is set to the row's amount, and that amount is added to the line's stored
        /// year-to-date.
        /// </summary>
        private static void UpdateJournal_JN_04(TRYear trYear, LockInfo lockInfo, IRenveFenDbContext db, int decimalPlaces, int trYearID,
            TRDTCItem trDTItem, CalculationItem calcItem, TRDTCHistory historyItem)
        {
            // Get Calcuation Group
            var calcGroup = LogLogic.GetBaseObject<CalculationGroup>(db, calcItem.CalculationGroupID);

            // Entry in CompanyJournal


            // Common Entry in the Deferred Tax Balance Sheet Account - NO DC Checks are done
            CompanyJournal currentYearJournal = null;
            // A stored ID reuses that journal; otherwise a new "During current year" journal is
            // created and saved at once.
            if (calcItem.DTCCurrentYear != null)
            {
                // The result of Find is used directly in the next call; this branch expects the
                // stored ID to resolve to a journal.
                currentYearJournal = db.CompanyJournal.Find(calcItem.DTCCurrentYear);

                LogLogic.LogChange(db.TransactionID, currentYearJournal.CompanyJournalID, lockInfo.UserID, currentYearJournal, (pr) =>
                {
                    pr.CRDisplayText = historyItem.Journal;
                    pr.DateModified = DateTime.Now;
                    pr.ModifiedByUserID = lockInfo.UserID;
                });

                // The tracked journal returned here replaces the one Find returned.
                currentYearJournal = DatabaseSelector.TrackCompanyJournal(db, currentYearJournal.CompanyJournalID);
            }
            else
            {
                // In this branch the journal is not passed through TrackCompanyJournal; the saved
                // entity is used as it is.
                currentYearJournal = new CompanyJournal
                {
                    CompanyID = trYear.CompanyID,
                    DateCreated = DateTime.Now,
                    CreatedByUserID = lockInfo.UserID,
                    ModifiedByUserID = lockInfo.UserID,

                    Description = "Change in tax rate - During current year",
                    DRDisplayText = "Deferred tax balance sheet",
                    CRDisplayText = historyItem.Journal,

                    Code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode, calcItem.CalculationItemID)
                };
                currentYearJournal.DateModified = currentYearJournal.DateCreated;

                // An empty journal text on the history row falls back to the income statement
                // caption.
                if (string.IsNullOrEmpty(currentYearJournal.CRDisplayText))
                {
                    currentYearJournal.CRDisplayText = "Deferred tax income statement";
                }

                db.CompanyJournal.Add(currentYearJournal);
                // Saving here writes the new journal before its CompanyJournalID is used to look
                // up its line below.
                db.SaveChanges();
            }

            // Common Entry in the Deferred Tax Income Statement Account - NO DC Checks are done
            CompanyJournal accumulatedYearJournal = null;
            // Same reuse-or-create choice for the accumulated journal, which is keyed on
            // DTCAccumulated.
            if (calcItem.DTCAccumulated != null)
            {
                accumulatedYearJournal = db.CompanyJournal.Find(calcItem.DTCAccumulated);

                LogLogic.LogChange(db.TransactionID, accumulatedYearJournal.CompanyJournalID, lockInfo.UserID, accumulatedYearJournal, (pr) =>
                {
                    pr.CRDisplayText = historyItem.Journal;
                    pr.DateModified = DateTime.Now;
                    pr.ModifiedByUserID = lockInfo.UserID;
                });

                accumulatedYearJournal = DatabaseSelector.TrackCompanyJournal(db, accumulatedYearJournal.CompanyJournalID);
            }
            else
            {
                // Built with the same CreateDTCJournalCode arguments as the current-year journal,
                // so the suffix added below is what makes its code differ.
                accumulatedYearJournal = new CompanyJournal
                {
                    CompanyID = trYear.CompanyID,
                    DateCreated = DateTime.Now,
                    CreatedByUserID = lockInfo.UserID,
                    ModifiedByUserID = lockInfo.UserID,

                    Description = "Change in tax rate - After current year",
                    DRDisplayText = "Deferred tax balance sheet",
                    CRDisplayText = historyItem.Journal,

                    Code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode, calcItem.CalculationItemID)
                };
                accumulatedYearJournal.DateModified = accumulatedYearJournal.DateCreated;

                if (string.IsNullOrEmpty(accumulatedYearJournal.CRDisplayText))
                {
                    accumulatedYearJournal.CRDisplayText = "Deferred tax income statement";
                }

                // Appends "-ACY". For example, a generated code C becomes "C-ACY".
                accumulatedYearJournal.Code = $"{accumulatedYearJournal.Code}-ACY";
                db.CompanyJournal.Add(accumulatedYearJournal);
                // Saved at once for the same reason as the current-year journal: its ID is needed
                // for the line lookup.
                db.SaveChanges();
            }

            // The amount is the row's DRValue when nonzero, else its CRValue, rounded. For
            // example, DR 0 and CR -12.347 at two places give -12.35.
            if (currentYearJournal != null)
            {
                // By default create and update Deferred Tax Balance Sheet account
                var currentYearAmount = Math.Round(((historyItem.DRValue != 0) ? historyItem.DRValue : historyItem.CRValue), decimalPlaces);
                // A line returned fresh here is added to TRJournalItem below.
                var currentYearItem = GetTRJournalItem(db, currentYearJournal.CompanyJournalID, trDTItem.CalculationItemID, trYear.TRYearID, out var currentYearNew);
                // DR and CR are overwritten with the amount, while year-to-date adds it. For
                // example, a stored year-to-date of 100 plus 40 gives 140, and each further call
                // for the same line raises it again.
                LogLogic.LogChange(db.TransactionID, currentYearItem.TRJournalItemID, lockInfo.UserID, currentYearItem, (x) =>
                {
                    x.CompanyJournalID = currentYearJournal.CompanyJournalID;
                    x.CalculationItemID = trDTItem.CalculationItemID;
                    x.DRValue = currentYearAmount;
                    x.CRValue = currentYearAmount;
                    x.TRYearID = trYear.TRYearID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    // The addition uses the DRValue just assigned, so year-to-date grows by this
                    // call's amount.
                    x.YearToDateDRValue = Math.Round((x.YearToDateDRValue + x.DRValue), decimalPlaces);
                    x.YearToDateCRValue = Math.Round((x.YearToDateCRValue + x.CRValue), decimalPlaces);

                    if (currentYearNew)
                    {
                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                        db.TRJournalItem.Add(x);
                    }
                });
            }


            // The accumulated amount negates the row's value and the line negates it back. For
            // example, DRValue 40 gives -40 here and 40 on the line, so both journals' lines get
            // the same sign.
            if (accumulatedYearJournal != null)
            {
                // By default create and update Deferred Tax Income Statement account
                var accumulatedYearAmount = Math.Round(((-historyItem.DRValue != 0) ? -historyItem.DRValue : -historyItem.CRValue), decimalPlaces);
                // Looked up on the accumulated journal's ID; a missing line is created and added
                // inside the change below.
                var accumulatedYearItem = GetTRJournalItem(db, accumulatedYearJournal.CompanyJournalID, trDTItem.CalculationItemID, trYear.TRYearID, out var accumulatedYearNew);
                LogLogic.LogChange(db.TransactionID, accumulatedYearItem.TRJournalItemID, lockInfo.UserID, accumulatedYearItem, (x) =>
                {
                    x.CompanyJournalID = accumulatedYearJournal.CompanyJournalID;
                    x.CalculationItemID = trDTItem.CalculationItemID;
                    // Negating the already negated amount restores the row's original sign and
                    // value.
                    x.DRValue = -accumulatedYearAmount;
                    x.CRValue = -accumulatedYearAmount;
                    x.TRYearID = trYear.TRYearID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    // As for the current-year line, year-to-date keeps growing on each call.
                    x.YearToDateDRValue = Math.Round((x.YearToDateDRValue + x.DRValue), decimalPlaces);
                    x.YearToDateCRValue = Math.Round((x.YearToDateCRValue + x.CRValue), decimalPlaces);

                    if (accumulatedYearNew)
                    {
                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                        db.TRJournalItem.Add(x);
                    }
                });
            }

        }

        /// <summary>
        /// Posts a "JN_11" history row to the journal stored in DTCCurrentYear, or to a new "Change
        /// in tax status" journal that is saved at once. The line's DR and CR are set to the row's
        /// amount, and the amount is added to its year-to-date.
        /// </summary>
        private static void UpdateJournal_JN_11(TRYear trYear, LockInfo lockInfo, IRenveFenDbContext db, int decimalPlaces, int trYearID,
            TRDTCItem trDTItem, CalculationItem calcItem, TRDTCHistory historyItem)
        {
            // Get Calcuation Group
            var calcGroup = LogLogic.GetBaseObject<CalculationGroup>(db, calcItem.CalculationGroupID);


            // Entry in CompanyJournal
            CompanyJournal companyJN = null;
            // A stored ID is reused without checking the Find result before its ID is read.
            if (calcItem.DTCCurrentYear != null)
            {
                companyJN = db.CompanyJournal.Find(calcItem.DTCCurrentYear);

                LogLogic.LogChange(db.TransactionID, companyJN.CompanyJournalID, lockInfo.UserID, companyJN, (pr) =>
                {
                    pr.CRDisplayText = historyItem.Journal;
                    pr.DateModified = DateTime.Now;
                    pr.ModifiedByUserID = lockInfo.UserID;
                });

                companyJN = DatabaseSelector.TrackCompanyJournal(db, companyJN.CompanyJournalID);
            }
            else
            {
                // Fresh journal coded from "JN_11"; it is saved below so its ID exists before the
                // line lookup.
                companyJN = new CompanyJournal
                {
                    CompanyID = trYear.CompanyID,
                    DateCreated = DateTime.Now,
                    CreatedByUserID = lockInfo.UserID,
                    ModifiedByUserID = lockInfo.UserID,

                    Description = "Change in tax status",
                    DRDisplayText = "Deferred tax balance sheet",
                    CRDisplayText = historyItem.Journal,

                    Code = CalculationLogic.CreateDTCJournalCode("JN_11", calcGroup.GroupCode, calcItem.CalculationItemID)
                };
                companyJN.DateModified = companyJN.DateCreated;

                if (string.IsNullOrEmpty(companyJN.CRDisplayText))
                {
                    companyJN.CRDisplayText = "Deferred tax income statement";
                }

                db.CompanyJournal.Add(companyJN);
                // Persists the journal immediately, ahead of the caller's own save.
                db.SaveChanges();
            }

            // By default create and update Deferred Tax Balance Sheet account
            var amount = Math.Round(((historyItem.DRValue != 0) ? historyItem.DRValue : historyItem.CRValue), decimalPlaces);
            // The amount is the row's DR if nonzero, otherwise its CR, rounded to decimalPlaces.
            var journalItem = GetTRJournalItem(db, companyJN.CompanyJournalID, trDTItem.CalculationItemID, trYear.TRYearID, out var newItem);
            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = companyJN.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                x.DRValue = amount;
                x.CRValue = amount;
                x.TRYearID = trYear.TRYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                // Adds to the stored year-to-date rather than resetting it, as in the "JN_04"
                // path.
                x.YearToDateDRValue = Math.Round((x.YearToDateDRValue + x.DRValue), decimalPlaces);
                x.YearToDateCRValue = Math.Round((x.YearToDateCRValue + x.CRValue), decimalPlaces);

                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });
        }


        /// <summary>
        /// Posts a PYA, REV or ICO history row using its previous DR, or its previous CR when the
        /// DR is zero. The journal is taken from DTCAccumulated if that exists, otherwise from the
        /// standing journal, otherwise it is created from journalOp. Except for "JN_16", the
        /// journal's code is then written back onto the history row and the calculation item.
        /// </summary>
        private static void UpdateJournal_PYAOrRevOrICO(TRYear trYear, LockInfo lockInfo, IRenveFenDbContext db, int decimalPlaces, int trYearID,
            TRDTCItem trDTItem, CalculationItem calcItem, Dictionary<string, bool> firstItem, TRDTCHistory historyItem, string journalOp)
        {
            /*
            Journal Entry:

             PYA / REV
                Deferred Tax Balance Sheet Dr
                    To Deferred Tax Income Statement
            */

            var prAmount = historyItem.PrevDRValue != 0 ? historyItem.PrevDRValue : historyItem.PrevCRValue;

            // Get Calcuation Group
            var calcGroup = LogLogic.GetBaseObject<CalculationGroup>(db, calcItem.CalculationGroupID);


            // Entry in CompanyJournal
            CompanyJournal cj_JN_16 = db.CompanyJournal.Find(calcItem.DTCAccumulated);

            // The accumulated journal takes priority; the standing journal is used only when it is
            // missing.
            CompanyJournal JN_Group = null;
            // A null result here may come from a null DTCAccumulated or from an ID that matches no
            // journal.
            if (cj_JN_16 == null)
            {
                // Falls back to the standing journal by ID; a new journal is created only if this
                // also returns null.
                JN_Group = db.CompanyJournal.FirstOrDefault(c => c.CompanyJournalID == calcItem.DTStandingJournalID);

                if (JN_Group == null)
                {
                    // The code comes from journalOp rather than a fixed prefix, so the caller
                    // chooses the journal kind.
                    JN_Group = new CompanyJournal
                    {
                        CompanyID = trYear.CompanyID,
                        DateCreated = DateTime.Now,
                        CreatedByUserID = lockInfo.UserID,

                        ModifiedByUserID = lockInfo.UserID,

                        DRDisplayText = "Deferred tax balance sheet",
                        CRDisplayText = historyItem.Journal,
                        Code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode, calcItem.CalculationItemID)
                    };
                    JN_Group.DateModified = JN_Group.DateCreated;

                    // Description is set only for PYA, REV and ICO; any other operation leaves it
                    // unset.
                    if (historyItem.Operation == "PYA")
                    {
                        JN_Group.Description = "Prior year adjustment";
                    }
                    else if (historyItem.Operation == "REV")
                    {
                        JN_Group.Description = "Revaluation";
                    }
                    else if (historyItem.Operation == "ICO")
                    {
                        JN_Group.Description = "Intercompany transfer of deferred tax";
                    }

                    // Empty journal text defaults to "Intercompany" for ICO and to the income
                    // statement caption otherwise.
                    if (string.IsNullOrEmpty(JN_Group.CRDisplayText))
                    {
                        JN_Group.CRDisplayText = historyItem.Operation == "ICO" ? "Intercompany" : "Deferred tax income statement";
                    }

                    db.CompanyJournal.Add(JN_Group);
                    // Saved at once so the new journal's ID exists for the tracking and line
                    // lookup below.
                    db.SaveChanges();
                }
            }
            else
            {
                // A reused accumulated journal only has its credit text and modified stamp
                // refreshed.
                JN_Group = cj_JN_16;

                LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, (pr) =>
                {
                    pr.CRDisplayText = historyItem.Journal;
                    pr.DateModified = DateTime.Now;
                    pr.ModifiedByUserID = lockInfo.UserID;
                });
            }

            // Get and Track
            JN_Group = DatabaseSelector.TrackCompanyJournal(db, JN_Group.CompanyJournalID);

            // For "JN_16" the history row and the calculation item keep their codes; every other
            // op copies the journal's code onto both.
            if (journalOp != "JN_16")
            {
                // Save default Journal Code
                if (historyItem.Code != JN_Group.Code)
                {
                    // Direct assignments keep the in-memory entities in step; the logged changes
                    // below record the same code.
                    historyItem.Code = JN_Group.Code;

                    // The standing code on the item is updated only together with a changed
                    // history code.
                    if (calcItem.DTStandingJournalCode != JN_Group.Code)
                    {
                        calcItem.DTStandingJournalCode = JN_Group.Code;
                    }
                }


                // Logged whether or not the code changed, so each non-"JN_16" call also refreshes
                // DateModified on the history row.
                LogLogic.LogChange(db.TransactionID, historyItem.TRDTCHistoryID, lockInfo.UserID, historyItem, (x) =>
                {
                    x.Code = JN_Group.Code;
                    x.DateModified = DateTime.Now;
                });

                // Also logged on every non-"JN_16" call, stamping the item's standing code and
                // modified date.
                LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (x) =>
                {
                    x.DTStandingJournalCode = JN_Group.Code;
                    x.DateModified = DateTime.Now;
                });
            }

            // This lookup and the stamp below use the trYearID parameter, not trYear.TRYearID.
            var journalItem = GetTRJournalItem(db, JN_Group.CompanyJournalID, trDTItem.CalculationItemID, trYearID, out var newItem);

            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = JN_Group.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                // The firstItem key is the row's Operation string, so the caller must supply an
                // entry for each operation it passes in, such as "PYA".
                if (firstItem[historyItem.Operation])
                {
                    x.DRValue = Math.Round(prAmount, decimalPlaces);
                    x.CRValue = Math.Round(prAmount, decimalPlaces);
                }
                else
                {
                    x.DRValue += Math.Round(prAmount, decimalPlaces);
                    x.CRValue += Math.Round(prAmount, decimalPlaces);
                }
                // Year-to-date equals the running DR and CR here instead of adding to a previous
                // year-to-date.
                x.YearToDateDRValue = Math.Round(x.DRValue, decimalPlaces);
                x.YearToDateCRValue = Math.Round(x.CRValue, decimalPlaces);
                x.TRYearID = trYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });

        }

        /// <summary>
        /// Posts a previous-year foreign currency amount to the foreign currency fields of a line.
        /// The journal is the one in DTCPriorYear, else the standing journal, else a new one copied
        /// from the accumulated journal. Replace or add is decided by firstItem["FPYA"] for every
        /// operation.
        /// </summary>
        private static void UpdateJournal_PYAOrRevForForeignCurrency(TRYear trYear, LockInfo lockInfo, IRenveFenDbContext db, int decimalPlaces, int trYearID,
            TRDTCItem trDTItem, CalculationItem calcItem, Dictionary<string, bool> firstItem, TRDTCHistory historyItem, string journalOp)
        {
            // Previous DR when nonzero, else previous CR; it is rounded later at each use.
            var prAmount = historyItem.PrevDRValue != 0 ? historyItem.PrevDRValue : historyItem.PrevCRValue;
            
            // Get Calcuation Group
            var calcGroup = LogLogic.GetBaseObject<CalculationGroup>(db, calcItem.CalculationGroupID);

            
            // Entry in CompanyJournal
            CompanyJournal cj_JN_16 = db.CompanyJournal.Find(calcItem.DTCAccumulated);
            // Both journals are fetched up front; the accumulated one serves only as a template
            // for a new journal.
            CompanyJournal cj_FPYA = db.CompanyJournal.Find(calcItem.DTCPriorYear);

            CompanyJournal JN_Group = null;
            // A prior-year journal found by ID is used as is, with no display text refresh.
            if (cj_FPYA != null)
            {
                JN_Group = cj_FPYA;
            }
            else
            {
                // Fallback to the standing journal by ID before creating anything.
                JN_Group = db.CompanyJournal.FirstOrDefault(c => c.CompanyJournalID == calcItem.DTStandingJournalID);

                if (JN_Group == null)
                {
                    // Description and display texts are copied from the accumulated journal, so
                    // that journal must exist whenever this branch runs.
                    JN_Group = new CompanyJournal
                    {
                        CompanyID = trYear.CompanyID,
                        DateCreated = DateTime.Now,
                        CreatedByUserID = lockInfo.UserID,

                        ModifiedByUserID = lockInfo.UserID,

                        Description = cj_JN_16.Description,
                        DRDisplayText = cj_JN_16.DRDisplayText,
                        CRDisplayText = cj_JN_16.CRDisplayText,
                        Code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode, calcItem.CalculationItemID)
                    };
                    JN_Group.DateModified = JN_Group.DateCreated;

                    db.CompanyJournal.Add(JN_Group);
                    // Saved at once so the journal's ID is available to the lookup below.
                    db.SaveChanges();
                }
            }

            // Get and Track
            JN_Group = DatabaseSelector.TrackCompanyJournal(db, JN_Group.CompanyJournalID);

            // The line is keyed with trDTItem.TRYearID.
            var journalItem = GetTRJournalItem(db, JN_Group.CompanyJournalID, trDTItem.CalculationItemID, trDTItem.TRYearID, out var newItem);

            LogLogic.LogChange(db.TransactionID, journalItem.TRJournalItemID, lockInfo.UserID, journalItem, (x) =>
            {
                x.CompanyJournalID = JN_Group.CompanyJournalID;
                x.CalculationItemID = trDTItem.CalculationItemID;
                // Marks the line as foreign currency; only the FC fields are written, and the base
                // DR and CR are left untouched.
                x.IsForeignCurrency = true;
                // The fixed "FPYA" key must be present in firstItem whatever the row's operation.
                if (firstItem["FPYA"])
                {
                    x.FCDRValue = Math.Round(prAmount, decimalPlaces);
                    x.FCCRValue = Math.Round(prAmount, decimalPlaces);
                }
                else
                {
                    x.FCDRValue += Math.Round(prAmount, decimalPlaces);
                    x.FCCRValue += Math.Round(prAmount, decimalPlaces);
                }
                // FC year-to-date mirrors the running FC debit and credit.
                x.FCYearToDateDRValue = Math.Round(x.FCDRValue, decimalPlaces);
                x.FCYearToDateCRValue = Math.Round(x.FCCRValue, decimalPlaces);
                x.TRYearID = trDTItem.TRYearID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newItem)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    db.TRJournalItem.Add(x);
                }
            });
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Finds the line for a journal, calculation item and year, or returns a new unsaved
        /// TRJournalItem. The out flag tells the caller to stamp and add it.
        /// </summary>
        private static TRJournalItem GetTRJournalItem(IRenveFenDbContext db, int companyJournalID, int? calculationItemID, int? trYearID, out bool newItem)
        {
            // FirstOrDefault takes one line when several match the key, and null when none do.
            var journalItem = db.TRJournalItem.FirstOrDefault(j => j.CompanyJournalID == companyJournalID
                && j.CalculationItemID == calculationItemID
                && j.TRYearID == trYearID);

            // True means the returned item is not in the context yet; callers add it to
            // TRJournalItem.
            newItem = (journalItem == null);

            // A fresh item has default field values until the caller's change sets them.
            return journalItem ?? new TRJournalItem();
        }
        #endregion
    }
}
