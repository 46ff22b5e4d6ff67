/*
 * Writes calculated amounts into journal items and CTC line items on a shared IRenveFenDbContext;
 * these methods make no SaveChanges call of their own. Four small methods find or build a
 * TRJournalItem for a calculation item (GB and PY GB, CTD, CTA, CTS). Each overwrites or adds to
 * its debit and credit, mirrors them into year-to-date fields, and adds the item to the context
 * when the caller marks it new. Their firstItem flags, keyed GB, PYGB, CTD, CTA and CTS, are only
 * read, so the caller decides when accumulation restarts. ProcessFXAndTotals derives
 * foreign-currency balances and upserts two FX journal items. ProcessTotals computes the CTC line
 * totals in dependency order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Utilities;
using System.Windows.Forms;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using DevExpress.Data;
using System.Data.SqlClient;
using RenveFen.Tracer;
using EnumsNET;
using RenveFen.Framework;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic 
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Processes CTD data and updates GB/PY GB journal entries for the specified calculation item
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calculationItemId">Calculation Item ID</param>
        /// <param name="ctdTotal">Current GB Total</param>
        /// <param name="ptdTotal">Past GB Total</param>
        /// <param name="lockInfo"></param>
        private static void ProcessGBPYGBAndTotals(
            IRenveFenDbContext db, 
            int calculationItemId, 
            decimal ctdTotal, 
            decimal ptdTotal, 
            LockInfo lockInfo, 
            int decimalPlaces,
            Dictionary<string, bool> firstItem, 
            bool newItem, 
            CompanyJournal cj_JN_32, 
            CompanyJournal cj_JN_42, 
            int trYearID, 
            TRDTCItem trDTItem)
        {
            // Handles the GB and PY GB rows in one pass: GB receives ctdTotal on cj_JN_32 and PY
            // GB receives ptdTotal on cj_JN_42. One query loads every GB32 and PYGB42 journal row
            // for the calculation item, and the two FirstOrDefault calls below split it in memory.
            // If a journal has duplicate rows, only the first one is touched.
            List<TRJournalItem> journalItems = db.TRJournalItem
                .Where(w => w.CompanyJournal.JournalID == (int)Journals.GB32 || w.CompanyJournal.JournalID == (int)Journals.PYGB42)
                .Where(w => w.CalculationItemID == calculationItemId)
                .ToList();

            // Each lookup yields null when its journal has no row for the calculation item, which
            // sends control into the matching create branch below.
            TRJournalItem gbItem = journalItems.FirstOrDefault(w => w.CompanyJournal.JournalID == (int)Journals.GB32);
            TRJournalItem pyGbItem = journalItems.FirstOrDefault(w => w.CompanyJournal.JournalID == (int)Journals.PYGB42);

            //Create GB item if we didnt find any to update
            if (gbItem == null)
            {
                // A fresh item starts in local currency: CurrencyID 0, both exchange rates 1 and
                // IsForeignCurrency false. It is not added to the context here; that happens only
                // in the newItem branch further down.
                gbItem = new TRJournalItem
                {
                    CalculationItemID = calculationItemId,
                    CompanyJournalID = cj_JN_32.CompanyJournalID,
                    CurrencyID = 0,
                    ExRate = 1,
                    ExRateYearEnd = 1,
                    IsForeignCurrency = false,
                    TRYearID = trYearID
                };
            }

            // These two assignments run for found and new items alike. The stored row therefore
            // always ends up on cj_JN_32's journal and on trDTItem's CalculationItemID, even when
            // that differs from the calculationItemId used in the lookup.
            gbItem.CompanyJournalID = cj_JN_32.CompanyJournalID;
            gbItem.CalculationItemID = trDTItem.CalculationItemID;

            // firstItem["GB"] chooses between replace and accumulate, and a missing key throws
            // KeyNotFoundException. Math.Round with a decimals count uses banker's rounding. With
            // decimalPlaces 2, a first call with 10.125 sets DR and CR to 10.12, and a later call
            // with 5.005 adds 5.00, giving 15.12.
            if (firstItem["GB"])
            {
                gbItem.DRValue = Math.Round(ctdTotal, decimalPlaces);
                gbItem.CRValue = Math.Round(ctdTotal, decimalPlaces);
            }
            else
            {
                gbItem.DRValue += Math.Round(ctdTotal, decimalPlaces);
                gbItem.CRValue += Math.Round(ctdTotal, decimalPlaces);
            }
            

            // Year-to-date always equals the running DR and CR after this call. Re-rounding an
            // already rounded sum leaves it unchanged, so 15.12 stays 15.12.
            gbItem.YearToDateDRValue = Math.Round(gbItem.DRValue, decimalPlaces);
            gbItem.YearToDateCRValue = Math.Round(gbItem.CRValue, decimalPlaces);

            // The lookup does not filter by year, so a found row from another year is moved onto
            // trYearID here.
            gbItem.TRYearID = trYearID;

            // The modified stamp uses local DateTime.Now. A new item reuses that same value for
            // DateCreated, so both stamps match exactly.
            gbItem.ModifiedByUserID = lockInfo.UserID;
            gbItem.DateModified = DateTime.Now;

            // Adding is driven by newItem alone, not by whether the lookup above found a row.
            if (newItem)
            {
                gbItem.CreatedByUserID = lockInfo.UserID;
                gbItem.DateCreated = gbItem.DateModified;
                db.TRJournalItem.Add(gbItem);
            }

            //Create PY GB item if we didnt find any to update
            if (pyGbItem == null)
            {
                // The PY GB item follows the GB steps one for one, but it is tied to cj_JN_42, its
                // flag is firstItem["PYGB"] and its amount is ptdTotal.
                pyGbItem = new TRJournalItem
                {
                    CalculationItemID = calculationItemId,
                    CompanyJournalID = cj_JN_42.CompanyJournalID,
                    CurrencyID = 0,
                    ExRate = 1,
                    ExRateYearEnd = 1,
                    IsForeignCurrency = false,
                    TRYearID = trYearID
                };
            }

            pyGbItem.CompanyJournalID = cj_JN_42.CompanyJournalID;
            pyGbItem.CalculationItemID = trDTItem.CalculationItemID;

            // Same replace-or-accumulate rule as GB. With firstItem["PYGB"] false and a stored DR
            // of 200.00, a ptdTotal of 49.995 at two places rounds to 50.00 and gives 250.00.
            if (firstItem["PYGB"])
            {
                pyGbItem.DRValue = Math.Round(ptdTotal, decimalPlaces);
                pyGbItem.CRValue = Math.Round(ptdTotal, decimalPlaces);
            }
            else
            {
                pyGbItem.DRValue += Math.Round(ptdTotal, decimalPlaces);
                pyGbItem.CRValue += Math.Round(ptdTotal, decimalPlaces);
            }
            

            // The PY GB year-to-date fields track its running totals exactly as the GB fields do.
            pyGbItem.YearToDateDRValue = Math.Round(pyGbItem.DRValue, decimalPlaces);
            pyGbItem.YearToDateCRValue = Math.Round(pyGbItem.CRValue, decimalPlaces);

            pyGbItem.TRYearID = trYearID;

            pyGbItem.ModifiedByUserID = lockInfo.UserID;
            pyGbItem.DateModified = DateTime.Now;

            // Like the GB item, the PY GB item is added only on newItem, so for a new calculation
            // item both rows join the context in the same call.
            if (newItem)
            {
                pyGbItem.CreatedByUserID = lockInfo.UserID;
                pyGbItem.DateCreated = pyGbItem.DateModified;
                db.TRJournalItem.Add(pyGbItem);
            }
        }

        /// <summary>
        /// Processes CTD data and updates CTD journal entries for the specified calculation item
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calculationItemId">Calculation Item ID</param>
        /// <param name="ctdAmount">Amount to save to CTD journals</param>
        /// <param name="lockInfo"></param>
        private static void ProcessCTDAndTotals(
            IRenveFenDbContext db, 
            int calculationItemId, 
            decimal ctdAmount, 
            LockInfo lockInfo, 
            int decimalPlaces, 
            Dictionary<string, bool> firstItem, 
            bool newItem, 
            CompanyJournal cj_JN_32, 
            int trYearID, 
            TRDTCItem trDTItem)
        {
            // Collects rows from all nine CTD journals for this calculation item in one database
            // query. FirstOrDefault below repeats the same journal test in memory, so the first
            // CTD row of any of those journals is the one updated.
            List<TRJournalItem> journalItems = db.TRJournalItem
                .Where(w => w.CalculationItemID == calculationItemId)
                .Where(w => w.CompanyJournal.JournalID == (int)Journals.CTD1
                    || w.CompanyJournal.JournalID == (int)Journals.CTD2
                    || w.CompanyJournal.JournalID == (int)Journals.CTD3
                    || w.CompanyJournal.JournalID == (int)Journals.CTD4
                    || w.CompanyJournal.JournalID == (int)Journals.CTD31
                    || w.CompanyJournal.JournalID == (int)Journals.CTD32
                    || w.CompanyJournal.JournalID == (int)Journals.CTD33
                    || w.CompanyJournal.JournalID == (int)Journals.CTD34
                    || w.CompanyJournal.JournalID == (int)Journals.CTD5)
                .ToList();

            TRJournalItem ctd = journalItems.FirstOrDefault(w => w.CompanyJournal.JournalID == (int)Journals.CTD1
                || w.CompanyJournal.JournalID == (int)Journals.CTD2
                || w.CompanyJournal.JournalID == (int)Journals.CTD3
                || w.CompanyJournal.JournalID == (int)Journals.CTD4
                || w.CompanyJournal.JournalID == (int)Journals.CTD31
                || w.CompanyJournal.JournalID == (int)Journals.CTD32
                || w.CompanyJournal.JournalID == (int)Journals.CTD33
                || w.CompanyJournal.JournalID == (int)Journals.CTD34
                || w.CompanyJournal.JournalID == (int)Journals.CTD5);

            //Create CTD item if we didnt find any to update
            if (ctd == null)
            {
                // A missing CTD row is built on cj_JN_32's journal in local currency, the same
                // defaults the GB path uses.
                ctd = new TRJournalItem
                {
                    CalculationItemID = calculationItemId,
                    CompanyJournalID = cj_JN_32.CompanyJournalID,
                    CurrencyID = 0,
                    ExRate = 1,
                    ExRateYearEnd = 1,
                    IsForeignCurrency = false,
                    TRYearID = trYearID
                };
            }

            // Whichever CTD journal the found row sat in, it is reassigned to cj_JN_32 here, and
            // its CalculationItemID is taken from trDTItem.
            ctd.CompanyJournalID = cj_JN_32.CompanyJournalID;
            ctd.CalculationItemID = trDTItem.CalculationItemID;

            // firstItem["CTD"] true overwrites and false adds. Two calls with 100.004 and
            // decimalPlaces 2, the first true and the second false, leave DR and CR at 200.00.
            if (firstItem["CTD"])
            {
                ctd.DRValue = Math.Round(ctdAmount, decimalPlaces);
                ctd.CRValue = Math.Round(ctdAmount, decimalPlaces);
            }
            else
            {
                ctd.DRValue += Math.Round(ctdAmount, decimalPlaces);
                ctd.CRValue += Math.Round(ctdAmount, decimalPlaces);
            }

            // Year-to-date copies the running DR and CR, so it holds the total of all calls since
            // the caller last set the CTD flag.
            ctd.YearToDateDRValue = Math.Round(ctd.DRValue, decimalPlaces);
            ctd.YearToDateCRValue = Math.Round(ctd.CRValue, decimalPlaces);

            ctd.TRYearID = trYearID;

            ctd.ModifiedByUserID = lockInfo.UserID;
            ctd.DateModified = DateTime.Now;

            // The CTD row joins the context only when newItem is true.
            if (newItem)
            {
                ctd.CreatedByUserID = lockInfo.UserID;
                ctd.DateCreated = ctd.DateModified;
                db.TRJournalItem.Add(ctd);
            }
        }

        /// <summary>
        /// Processes CTA data and updates CTA journal entries for the specified calculation item
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calculationItemId">Calculation Item ID</param>
        /// <param name="ctaAmount">Amount to save to CTA journals</param>
        /// <param name="lockInfo"></param>
        private static void ProcessCTAAndTotals(
            IRenveFenDbContext db, 
            int calculationItemId, 
            decimal ctaAmount, 
            LockInfo lockInfo, 
            int decimalPlaces, 
            Dictionary<string, bool> firstItem, 
            bool newItem, 
            CompanyJournal cj_JN_32, 
           int trYearID, 
            TRDTCItem trDTItem)
        {
            // CTA uses the single journal CTA7, so the list holds only that journal's rows for the
            // calculation item, and FirstOrDefault takes the first.
            List<TRJournalItem> journalItems = db.TRJournalItem
                .Where(w => w.CalculationItemID == calculationItemId)
                .Where(w => w.CompanyJournal.JournalID == (int)Journals.CTA7)
                .ToList();

            TRJournalItem cta = journalItems.FirstOrDefault(w => w.CompanyJournal.JournalID == (int)Journals.CTA7);

            //Create CTA item if we didnt find any to update
            if (cta == null)
            {
                // A new CTA row is placed on cj_JN_32's journal in local currency, the same
                // journal the GB and CTD paths use.
                cta = new TRJournalItem
                {
                    CalculationItemID = calculationItemId,
                    CompanyJournalID = cj_JN_32.CompanyJournalID,
                    CurrencyID = 0,
                    ExRate = 1,
                    ExRateYearEnd = 1,
                    IsForeignCurrency = false,
                    TRYearID = trYearID
                };
            }

            // Found or new, the row is moved to cj_JN_32 and to trDTItem's CalculationItemID.
            cta.CompanyJournalID = cj_JN_32.CompanyJournalID;
            cta.CalculationItemID = trDTItem.CalculationItemID;

            // firstItem["CTA"] selects overwrite or add. With decimalPlaces 0, a first amount of
            // 2.5 rounds to 2 and a following 3.5 adds 4, giving 6.
            if (firstItem["CTA"])
            {
                cta.DRValue = Math.Round(ctaAmount, decimalPlaces);
                cta.CRValue = Math.Round(ctaAmount, decimalPlaces);
            }
            else
            {
                cta.DRValue += Math.Round(ctaAmount, decimalPlaces);
                cta.CRValue += Math.Round(ctaAmount, decimalPlaces);
            }

            cta.YearToDateDRValue = Math.Round(cta.DRValue, decimalPlaces);
            cta.YearToDateCRValue = Math.Round(cta.CRValue, decimalPlaces);

            cta.TRYearID = trYearID;

            cta.ModifiedByUserID = lockInfo.UserID;
            cta.DateModified = DateTime.Now;

            // The CTA row is added to the context on newItem only.
            if (newItem)
            {
                cta.CreatedByUserID = lockInfo.UserID;
                cta.DateCreated = cta.DateModified;
                db.TRJournalItem.Add(cta);
            }
        }

        /// <summary>
        /// Processes CTS data and updates CTS journal entries for the specified calculation item
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calculationItemId">Calculation Item ID</param>
        /// <param name="ctsAmount">Amount to save to CTS journals</param>
        /// <param name="lockInfo"></param>
        private static void ProcessCTSAndTotals(
            IRenveFenDbContext db, 
            int calculationItemId, 
            decimal ctsAmount, 
            LockInfo lockInfo, 
            int decimalPlaces, 
            Dictionary<string, bool> firstItem, 
            bool newItem, 
            CompanyJournal cj_JN_32, 
            int trYearID, 
            TRDTCItem trDTItem)
        {
            // CTS reads only CTS6 rows for the calculation item and, like CTA, updates the first
            // one found.
            List<TRJournalItem> journalItems = db.TRJournalItem
                .Where(w => w.CalculationItemID == calculationItemId)
                .Where(w => w.CompanyJournal.JournalID == (int)Journals.CTS6)
                .ToList();

            TRJournalItem cts = journalItems.FirstOrDefault(w => w.CompanyJournal.JournalID == (int)Journals.CTS6);

            //Create CTS item if we didnt find any to update
            if (cts == null)
            {
                // New CTS rows take cj_JN_32's journal and the local-currency defaults, like the
                // other journal paths.
                cts = new TRJournalItem
                {
                    CalculationItemID = calculationItemId,
                    CompanyJournalID = cj_JN_32.CompanyJournalID,
                    CurrencyID = 0,
                    ExRate = 1,
                    ExRateYearEnd = 1,
                    IsForeignCurrency = false,
                    TRYearID = trYearID
                };
            }

            // The row is reassigned to cj_JN_32 and to trDTItem's CalculationItemID whether it was
            // found or new.
            cts.CompanyJournalID = cj_JN_32.CompanyJournalID;
            cts.CalculationItemID = trDTItem.CalculationItemID;

            // firstItem["CTS"] true replaces DR and CR with the rounded ctsAmount; false adds it,
            // so 12.30 already stored plus 0.70 gives 13.00.
            if (firstItem["CTS"])
            {
                cts.DRValue = Math.Round(ctsAmount, decimalPlaces);
                cts.CRValue = Math.Round(ctsAmount, decimalPlaces);
            }
            else
            {
                cts.DRValue += Math.Round(ctsAmount, decimalPlaces);
                cts.CRValue += Math.Round(ctsAmount, decimalPlaces);
            }

            // Year-to-date values follow DR and CR after rounding to decimalPlaces.
            cts.YearToDateDRValue = Math.Round(cts.DRValue, decimalPlaces);
            cts.YearToDateCRValue = Math.Round(cts.CRValue, decimalPlaces);

            cts.TRYearID = trYearID;

            cts.ModifiedByUserID = lockInfo.UserID;
            cts.DateModified = DateTime.Now;

            // The CTS row is added to the context only for a new item. Otherwise the loaded row is
            // changed in place.
            if (newItem)
            {
                cts.CreatedByUserID = lockInfo.UserID;
                cts.DateCreated = cts.DateModified;
                db.TRJournalItem.Add(cts);
            }
        }

        /// <summary>
        /// Processes Forex data and updates CTE/CTF/GTF/RDTE journal entries for the specified calculation item.
        /// Also updates the opening and closing balances for the TB/CWA DT column.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trDTItem">TRDTCItem to be updated</param>
        /// <param name="effectER">Movement * ER</param>
        /// <param name="movementEffectER">Balance * ER</param>
        /// <param name="effectHR">Movement * HR</param>
        /// <param name="movementEffectHR">Balance * HR</param>
        /// <param name="lockInfo"></param>
        private static void ProcessFXAndTotals(
            IRenveFenDbContext db, 
            TRDTCItem trDTItem, 
            decimal movementEffectHR, 
            decimal effectHR, 
            decimal movementEffectER, 
            decimal effectER, 
            LockInfo lockInfo, 
            int decimalPlaces,
            int trYearID, 
            CompanyJournal cj_JN_18, 
            CompanyJournal cj_JN_19, CompanyCurrency currLC)
        {
            // Works in three stages: foreign-currency balances from tax-period rates, the logged
            // DT item update with a totals check, and then the two FX journal rows. The four
            // accumulators start at zero, so with no matching tax period all FC balances are
            // written as 0.
            decimal fcCCAValue =0, fcOCAValue=0, fcCTBValue=0, fcOTBValue=0;
            // Period type and year are filtered in the database. AsEnumerable then moves the date
            // test into memory, keeping adjusted periods whose range covers currLC's start date.
            // StartDate.Value throws InvalidOperationException if that date is null and any period
            // reaches the test.
            List<TaxPeriod> currentTaxPeriods = db.TaxPeriod
                .Where(w => w.TaxPeriodTypeID == (int)TaxPeriodTypes.Adjusted && w.TRYearID == trYearID)
                .AsEnumerable()
                .Where(ctp => ctp.StartDate <= currLC.StartDate.Value && ctp.EndDate >= currLC.StartDate.Value)
                .ToList();
            // Each covering period divides the local balances by its own ExRate and adds the
            // rounded result, so overlapping periods add up. With ClosingCA 1000, ExRate 1.25 and
            // two places, one period gives FCClosingCA 800.00. A zero ExRate throws
            // DivideByZeroException.
            foreach (var tp in currentTaxPeriods)
            {
                fcCCAValue += Math.Round(trDTItem.ClosingCA / tp.ExRate, decimalPlaces);
                fcOCAValue += Math.Round(trDTItem.OpeningCA / tp.ExRate, decimalPlaces);
                fcCTBValue += Math.Round(trDTItem.ClosingTB / tp.ExRate, decimalPlaces);
                fcOTBValue += Math.Round(trDTItem.OpeningTB / tp.ExRate, decimalPlaces);
            }
         
            // The balances above come from the trDTItem argument. The update below is applied to
            // dtItem, which is fetched by the same TRDTCItemID through
            // DatabaseSelector.TrackTRDTCItem.
            TRDTCItem dtItem = DatabaseSelector.TrackTRDTCItem(db, trDTItem.TRDTCItemID);

            // The updates are passed to LogLogic.LogChange as an action, together with the
            // transaction ID, item ID and user. The local balances are only re-rounded from
            // dtItem's own values, while the FC balances take the sums computed above.
            LogLogic.LogChange(db.TransactionID, dtItem.TRDTCItemID, lockInfo.UserID, dtItem, x =>
            {
                x.ClosingCA = Math.Round(dtItem.ClosingCA, decimalPlaces);
                x.ClosingTB = Math.Round(dtItem.ClosingTB, decimalPlaces);
                x.OpeningCA = Math.Round(dtItem.OpeningCA, decimalPlaces);
                x.OpeningTB = Math.Round(dtItem.OpeningTB, decimalPlaces);
                x.FCClosingCA = Math.Round(fcCCAValue, decimalPlaces);          //this is for fc moving  
                x.FCClosingTB = Math.Round(fcCTBValue, decimalPlaces);     //this is for fc moving  
                x.FCOpeningCA = Math.Round(fcOCAValue, decimalPlaces);    //this is for fc moving  
                x.FCOpeningTB = Math.Round(fcOTBValue, decimalPlaces);      //this is for fc moving  
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

                // Runs after the DT item update has been handed to LogChange, passing the item's
                // calculation header, the lock info and true.
                ModifyChangedLogic.CheckForTotalChanges(db, dtItem.TRDTCalculationHeaderID, lockInfo, true);


            // FX journal rows hang off the DT item through ParentTRDTCItemID, not through
            // CalculationItemID as the other journals do. ER19 and FCA10 rows are then picked from
            // them in memory.
            List<TRJournalItem> journalItems = db.TRJournalItem
                .Where(w => dtItem.TRDTCItemID == w.ParentTRDTCItemID)
                .ToList();

            TRJournalItem ctaItem = journalItems.FirstOrDefault(w => w.CompanyJournal.JournalID == (int)Journals.ER19);
            TRJournalItem fctaItem = journalItems.FirstOrDefault(w => w.CompanyJournal.JournalID == (int)Journals.FCA10);

            //CTA FX Journal
            if (ctaItem == null)
            {
                // A new ER19 row carries only its parent, the cj_JN_19 journal, the year and the
                // foreign-currency flag. An existing row keeps its journal and year.
                ctaItem = new TRJournalItem
                {
                    ParentTRDTCItemID = dtItem.TRDTCItemID,
                    CompanyJournalID = cj_JN_19.CompanyJournalID,
                    TRYearID = trYearID,
                    IsForeignCurrency = true
                };
            }

            // The ER19 row takes movementEffectHR as FC debit and credit and effectHR as FC
            // year-to-date, each rounded to decimalPlaces. Its local DR and CR are not set here.
            ctaItem.FCDRValue = Math.Round(movementEffectHR, decimalPlaces);
            ctaItem.FCCRValue = Math.Round(movementEffectHR, decimalPlaces);
            ctaItem.FCYearToDateDRValue = Math.Round(effectHR, decimalPlaces);
            ctaItem.FCYearToDateCRValue = Math.Round(effectHR, decimalPlaces);

            ctaItem.ModifiedByUserID = lockInfo.UserID;
            ctaItem.DateModified = DateTime.Now;

            // Rows whose CreatedByUserID is still zero are added to the context and stamped with
            // the creator and creation time. Their journal, year and FC flag are then set again to
            // the same values the initializer used.
            if (ctaItem.CreatedByUserID == 0)
            {
                db.TRJournalItem.Add(ctaItem);
                ctaItem.CreatedByUserID = lockInfo.UserID;
                ctaItem.DateCreated = ctaItem.DateModified;
                ctaItem.CompanyJournalID = cj_JN_19.CompanyJournalID;
                ctaItem.TRYearID = trYearID;
                ctaItem.IsForeignCurrency = true;
            }

            //FCA FX Journal
            if (fctaItem == null)
            {
                // A new FCA10 row is set up like the ER19 one, but on cj_JN_18's journal.
                fctaItem = new TRJournalItem
                {
                    ParentTRDTCItemID = dtItem.TRDTCItemID,
                    CompanyJournalID = cj_JN_18.CompanyJournalID,
                    TRYearID = trYearID,
                    IsForeignCurrency = true
                };
            }

            // The FCA10 row takes the ER-based pair: movementEffectER for FC debit and credit, and
            // effectER for FC year-to-date.
            fctaItem.FCDRValue = Math.Round(movementEffectER, decimalPlaces);
            fctaItem.FCCRValue = Math.Round(movementEffectER, decimalPlaces);
            fctaItem.FCYearToDateDRValue = Math.Round(effectER, decimalPlaces);
            fctaItem.FCYearToDateCRValue = Math.Round(effectER, decimalPlaces);

            fctaItem.ModifiedByUserID = lockInfo.UserID;
            fctaItem.DateModified = DateTime.Now;

            // The same zero-creator test as for the ER19 row decides whether the FCA10 row is
            // added and stamped.
            if (fctaItem.CreatedByUserID == 0)
            {
                db.TRJournalItem.Add(fctaItem);
                fctaItem.CreatedByUserID = lockInfo.UserID;
                fctaItem.DateCreated = fctaItem.DateModified;
                fctaItem.CompanyJournalID = cj_JN_18.CompanyJournalID;
                fctaItem.TRYearID = trYearID;
                fctaItem.IsForeignCurrency = true;
            }
           
        }

        /// <summary>
        /// Calculates totals for E.CTC block and updates totals for CTC columns (A,G,H,I,W,J,K,S,R,M,N).
        /// </summary>
        /// <param name="db"></param>
        /// <param name="lockInfo"></param>
        private static void ProcessTotals(IRenveFenDbContext db, Company thisCompany, decimal value, decimal fcValue, LockInfo lockInfo)
        {
            // Works in stages: fetch the BO lines, gather computation rows, FC tax sums and DCTC
            // values, then compute and write A, G, H, I, W, J, K, S, R, M and N in that order.
            // Each later total reads earlier ones, and every write goes through valueUpdate with
            // the user and local time.
            TRCTCHeader trctcHeader = DatabaseSelector.TrackTRCTCHeader(db, x => x.ClusterElementID == ((int)ClusterElements.BO_CTC));  

            //If these dont exist we cannot continue anyway
            //These are hardcoded from pdf report
            //Generic -> each TRM or other element added would have more trctcitem here
            TRCTCItem trctcItem_O = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "O");
            // Each line is fetched by the "BO" block and its column letter under the header above.
            // S and R are fetched further down, just before they are written.
            TRCTCItem trctcItem_W = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "W");
            TRCTCItem trctcItem_J = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "J");
            TRCTCItem trctcItem_V = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "V");
            TRCTCItem trctcItem_F = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "F");
            TRCTCItem trctcItem_A = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "A");
            TRCTCItem trctcItem_T = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "T");
            TRCTCItem trctcItem_U = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "U");
            TRCTCItem trctcItem_B = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "B");
            TRCTCItem trctcItem_D = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "D");
            TRCTCItem trctcItem_E = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "E");
            TRCTCItem trctcItem_C = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "C");
            TRCTCItem trctcItem_G = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "G");
            TRCTCItem trctcItem_H = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "H");
            TRCTCItem trctcItem_I = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "I");
            TRCTCItem trctcItem_M = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "M");
            TRCTCItem trctcItem_N = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "N");
            TRCTCItem trctcItem_K = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "K");

            // The computation rows used throughout come from column position 10 of
            // Computation-type headers. fctrdtcItems narrows them to foreign-currency rows, and
            // most totals below pick rows from these two lists by RowPosition.
            List<TRDTCItem> trdtcItems = db.TRDTCItem
               .Where(w => w.TRDTARow.ColPosition == 10 && w.TRDTARow.TRDTCalculationHeader.TRDTCalculationTypeID == (int)TRDTCalculationTypes.Computation)
               .ToList();
            List<TRDTCItem> fctrdtcItems = trdtcItems.Where(w => w.TRDTARow.IsForeignCurrency == true).ToList();
            // Only the first row 15 item is kept for O, while CTC_A_Total below sums every row 15
            // item; DefaultIfEmpty makes an empty set sum to 0.
            TRDTCItem trdtcItem_O = trdtcItems.FirstOrDefault(w => w.TRDTARow.RowPosition == 15);
            //Sum of Row 15 from VN Reconciliation
            decimal CTC_A_Total = trdtcItems
                .Where(w => w.TRDTARow.RowPosition == 15)
                .Select(s => s.CurrentAmount)
                .DefaultIfEmpty()
                .Sum();

            // The same row 15 sum is taken over foreign-currency rows only. The tax return header
            // chained onto this line is the earliest interim one for the company's year, ordered
            // by period start and then end.
            decimal FC_CTC_A_Total = fctrdtcItems
                .Where(w => w.TRDTARow.RowPosition == 15)
                .Select(s => s.CurrentAmount)
                .DefaultIfEmpty()
                .Sum(); TaxYearReturnHeader taxReturnYear = db.TaxYearReturnHeader.Where(w => w.TaxPeriodTypeID == (int)TaxPeriodTypes.Interim).OrderBy(o => o.TaxPeriod.StartDate).ThenBy(t => t.TaxPeriod.EndDate).FirstOrDefault(w => w.TRYearID == thisCompany.TRYear.TRYearID);

            // Line A takes both row 15 sums as its new local and FC values.
            valueUpdate(trctcItem_A, x =>
            {
                x.NewCalculationValue = CTC_A_Total;
                x.NewFCCalculationValue = FC_CTC_A_Total;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // With no interim tax period for the year the FC tax lookup uses header id 0. When
            // periods exist but no return header matches, the lookup also uses header id 0.
            int taxReturnYearId = !db.TaxPeriod.Any(r => r.TaxPeriodTypeID == (int)TaxPeriodTypes.Interim && r.TRYearID == thisCompany.TRYearID) || taxReturnYear == null ? 0 : taxReturnYear.TaxYearReturnHeaderID;

            // The query groups by a single header id, so it yields one row or none; with none,
            // fTax takes zero totals.
            var fTax = db.FCTax
                 .Where(w => w.TaxYearReturnHeaderID == taxReturnYearId)
                 .GroupBy(g => g.TaxYearReturnHeaderID)
                 .Select(s => new
                 {
                     CorporateTax = s.Sum(i1 => (decimal?)i1.CorporateTax) ?? 0,
                     RefundableTax = s.Sum(i1 => (decimal?)i1.RefundableTax) ?? 0,
                     DividendTax = s.Sum(i1 => (decimal?)i1.DividendTax) ?? 0,
                     WithholdingTax = s.Sum(i1 => (decimal?)i1.WithholdingTax) ?? 0,
                     GeneralizedTaxOnEnterprises = s.Sum(i1 => (decimal?)i1.GeneralizedTaxOnEnterprises) ?? 0
                 })
                 .FirstOrDefault() ?? new { CorporateTax = 0m, RefundableTax = 0m, DividendTax = 0m, WithholdingTax = 0m, GeneralizedTaxOnEnterprises = 0m };
            // These lookups take the first computation item at row positions 10, 125, 127, 131 and
            // 134. Any missing one counts as 0 in the totals below.
            TRDTCItem trdtcItem_CTC101_281 = trdtcItems.FirstOrDefault(w => w.TRDTARow.RowPosition == 10);
            TRDTCItem trdtcItem_CTC125_291 = trdtcItems.FirstOrDefault(w => w.TRDTARow.RowPosition == 125);
            TRDTCItem trdtcItem_CTC127_292 = trdtcItems.FirstOrDefault(w => w.TRDTARow.RowPosition == 127);
            TRDTCItem trdtcItem_CTC131_293 = trdtcItems.FirstOrDefault(w => w.TRDTARow.RowPosition == 131);
            TRDTCItem trdtcItem_CTC279_294 = trdtcItems.FirstOrDefault(w => w.TRDTARow.RowPosition == 134);

            //Column T, Row 14 (from O total) CorporateTax
            decimal? value_T = trdtcItem_O == null ? 0 : (trdtcItem_O.CurrentAmount / 100) * fTax.CorporateTax;
            // Local T above divides the O row amount by 100 and multiplies by CorporateTax, so
            // 50000 and 20 give 10000, and a missing O row gives 0. Its FC counterpart is the
            // summed CorporateTax itself.
            decimal? fc_CTC_T_Total = fTax.CorporateTax;

            //Sum of (Column U, Row = SP.25_Total) + (Column U, Row = SP.27_Total) + (Column U, Row = SP.31_Total) + (Column U, Row = SP.31_Total) from VN Reconciliation
            decimal CTC_U_Total = (trdtcItem_CTC125_291 == null ? 0 : trdtcItem_CTC125_291.CurrentAmount) +
                (trdtcItem_CTC127_292 == null ? 0 : trdtcItem_CTC127_292.CurrentAmount) +
                (trdtcItem_CTC131_293 == null ? 0 : trdtcItem_CTC131_293.CurrentAmount) +
                (trdtcItem_CTC279_294 == null ? 0 : trdtcItem_CTC279_294.CurrentAmount);

            // FC totals follow their local total to zero. If the four U rows sum to 0, the FC U
            // total is 0 even when RefundableTax is 300; otherwise it is RefundableTax plus
            // WithholdingTax.
            decimal FC_CTC_U_Total = CTC_U_Total == 0 ? 0 : fTax.RefundableTax + fTax.WithholdingTax;

            //Sum of Row 10 from VN Reconciliation
            decimal CTC_B_Total = trdtcItems
                .Where(w => w.TRDTARow.RowPosition == 10)
                .Select(s => s.CurrentAmount)
                .DefaultIfEmpty()
                .Sum();

            // Row 10 is summed again over foreign-currency rows to give the FC B total.
            decimal FC_CTC_B_Total = fctrdtcItems
                .Where(w => w.TRDTARow.RowPosition == 10)
                .Select(s => s.CurrentAmount)
                .DefaultIfEmpty()
                .Sum();

            // Each DCTC value is read from the company year's DCTC header: find the first DCTC
            // item at the row position, then the first TRDTCTItem pointing to it. A missing DCTC
            // item gives 0. A DCTC item with no TRDTCTItem makes FirstOrDefault return null, and
            // reading CurrentAmount then throws NullReferenceException.
            TRDCTCItem dctcItem_CTC168 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 168).FirstOrDefault();
            decimal CTC_BD168;
            if (dctcItem_CTC168 != null)
            {
                CTC_BD168 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC168.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD168 = 0;
            }

            // Row 181 feeds the E total, together with rows 195 and 209 below.
            TRDCTCItem dctcItem_CTC181 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 181).FirstOrDefault();
            decimal CTC_BD181;
            if (dctcItem_CTC181 != null)
            {
                CTC_BD181 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC181.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD181 = 0;
            }

            TRDCTCItem dctcItem_CTC195 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 195).FirstOrDefault();
            decimal CTC_BD195;
            if (dctcItem_CTC195 != null)
            {
                CTC_BD195 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC195.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD195 = 0;
            }

            TRDCTCItem dctcItem_CTC209 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 209).FirstOrDefault();
            decimal CTC_BD209;
            if (dctcItem_CTC209 != null)
            {
                CTC_BD209 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC209.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD209 = 0;
            }

            // Rows 223, 250 and 264 feed the C total.
            TRDCTCItem dctcItem_CTC223 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 223).FirstOrDefault();
            decimal CTC_BD223;
            if (dctcItem_CTC223 != null)
            {
                CTC_BD223 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC223.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD223 = 0;
            }

            TRDCTCItem dctcItem_CTC250 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 250).FirstOrDefault();
            decimal CTC_BD250;
            if (dctcItem_CTC250 != null)
            {
                CTC_BD250 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC250.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD250 = 0;
            }

            TRDCTCItem dctcItem_CTC264 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 264).FirstOrDefault();
            decimal CTC_BD264;
            if (dctcItem_CTC264 != null)
            {
                CTC_BD264 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC264.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD264 = 0;
            }

            // Row 278 becomes F in both currencies.
            TRDCTCItem dctcItem_CTC278 = thisCompany.TRYear.DCTCHeader.DCTCItem.Where(w => w.RowPosition == 278).FirstOrDefault();
            decimal CTC_BD278;
            if (dctcItem_CTC278 != null)
            {
                CTC_BD278 = thisCompany.TRYear.TRDTCTItem.Where(w => w.DCTCItemID == dctcItem_CTC278.DCTCItemID).FirstOrDefault().CurrentAmount;
            }
            else
            {
                CTC_BD278 = 0;
            }

            //Difference between Column B Total row (from Table Calculation Column) and Column D Total row (from DCTC) row 168
            decimal CTC_D_Total = (trdtcItem_CTC101_281 == null ? 0 : trdtcItem_CTC101_281.CurrentAmount) + (CTC_BD168);
            // D uses only the first row 10 item plus DCTC row 168, not the row 10 sum. The FC D
            // total adds the same local row 168 value to the foreign-currency row 10 sum. For
            // example, a row 10 item of 400 and BD168 of -50 give D 350.
            decimal FC_CTC_D_Total = fctrdtcItems
               .Where(w => w.TRDTARow.RowPosition == 10)
               .Select(s => s.CurrentAmount)
               .DefaultIfEmpty()
               .Sum() + (CTC_BD168);

            //Difference between Column B Total row (from Table Calculation Column) and Column D Total row (from DCTC) row 181, row 195 and row 209
            TRDTCItem trdtcItem_CTC292 = trdtcItems.FirstOrDefault(w => w.TRDTARow.RowPosition == 292);
            // E adds DCTC rows 181, 195 and 209 to the first row 10 item and subtracts the first
            // row 292 item, so 400 + 10 + 20 + 30 - 60 = 400. The FC version subtracts the same
            // row 292 item, taken from all computation rows rather than the FC subset.
            decimal CTC_E_Total = (trdtcItem_CTC101_281 == null ? 0 : trdtcItem_CTC101_281.CurrentAmount) + (CTC_BD181) + (CTC_BD195) + (CTC_BD209) - (trdtcItem_CTC292 == null ? 0 : trdtcItem_CTC292.CurrentAmount);

            decimal FC_CTC_E_Total = fctrdtcItems
               .Where(w => w.TRDTARow.RowPosition == 10)
               .Select(s => s.CurrentAmount)
               .DefaultIfEmpty()
               .Sum() + (CTC_BD181) + (CTC_BD195) + (CTC_BD209) - (trdtcItem_CTC292 == null ? 0 : trdtcItem_CTC292.CurrentAmount);

            //Difference between Column B Total row (from Table Calculation Column) and Column D Total row (from DCTC) row 223, 250, and 264
            decimal CTC_C_Total = (trdtcItem_CTC101_281 == null ? 0 : trdtcItem_CTC101_281.CurrentAmount) +
                (CTC_BD223) +
                (CTC_BD250) +
                (CTC_BD264);

            // The FC C total adds the local DCTC rows 223, 250 and 264 to the foreign-currency row
            // 10 sum.
            decimal FC_CTC_C_Total = fctrdtcItems
               .Where(w => w.TRDTARow.RowPosition == 10)
               .Select(s => s.CurrentAmount)
               .DefaultIfEmpty()
               .Sum() +
               (CTC_BD223) +
               (CTC_BD250) +
               (CTC_BD264);

            // F is the DCTC row 278 value in both currencies, held as nullable and read through
            // GetValueOrDefault below.
            decimal? value_F = (CTC_BD278);
            decimal? fc_CTC_F_Total = (CTC_BD278);

            //Sum of (Column T, Row = 14) + (Column U, Row = Total) + (Column V, Row = Rate) + (Column B, Row = Total) + (Column D, Row = Total) + (Column E, Row = Total) + (Column C, Row = Total) + (Column F, Row, 278) from VN Reconciliation
            decimal CTC_G_Total = Math.Round(value_T.GetValueOrDefault(0), 2, MidpointRounding.AwayFromZero) +
                Math.Round(value_F.GetValueOrDefault(0), 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_U_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_B_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_D_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_E_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_C_Total, 2, MidpointRounding.AwayFromZero);


            // Local G above rounds each term to two places away from zero before adding, so a term
            // of 0.125 counts as 0.13, where the journal methods' rounding would give 0.12. The FC
            // G total is 0 whenever G is 0; the conditional spans the whole sum. Otherwise it adds
            // the unrounded FC parts, using CorporateTax for T and RefundableTax plus
            // WithholdingTax for U.
            decimal FC_CTC_G_Total = CTC_G_Total == 0 ? 0 : fTax.CorporateTax +
                fc_CTC_F_Total.GetValueOrDefault(0) +
                fTax.RefundableTax +
                fTax.WithholdingTax +
                FC_CTC_B_Total +
                FC_CTC_D_Total +
                FC_CTC_E_Total +
                FC_CTC_C_Total;
            valueUpdate(trctcItem_G, x =>
            {
                x.NewCalculationValue = CTC_G_Total;
                x.NewFCCalculationValue = FC_CTC_G_Total;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
            //Sum of  (Column U, Row = DT68_Total) from VN Reconciliation
            decimal CTC_H_Total = (trdtcItem_CTC279_294 == null ? 0 : trdtcItem_CTC279_294.CurrentAmount);
            // H is the first row 134 item. Its FC total is DividendTax plus WithholdingTax unless
            // H is 0.
            decimal FC_CTC_H_Total = CTC_H_Total == 0 ? 0 : fTax.DividendTax + fTax.WithholdingTax;
            // H is fetched again by its own ID through TrackTRCTCItem before updating, as are I,
            // W, J, K and S.
            trctcItem_H = DatabaseSelector.TrackTRCTCItem(db, trctcItem_H.TRCTCItemID);
            valueUpdate(trctcItem_H, x =>
            {
                x.NewCalculationValue = CTC_H_Total;
                x.NewFCCalculationValue = FC_CTC_H_Total;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            //Sum of  (Column I, Row 04) from IG Transactions Total
            decimal CTC_I_Total = trctcItem_I == null ? 0 : (trctcItem_I.NewCalculationValue.HasValue ? trctcItem_I.NewCalculationValue.Value : trctcItem_I.InitialCalculationValue.Value);

            decimal FC_CTC_I_Total = trctcItem_I == null ? 0 : (trctcItem_I.NewFCCalculationValue.HasValue ? trctcItem_I.NewFCCalculationValue.Value : trctcItem_I.InitialFCCalculationValue.Value);
            // The re-fetch happens after I's values were read from the earlier instance, so the
            // values written are the ones read above.
            trctcItem_I = DatabaseSelector.TrackTRCTCItem(db, trctcItem_I.TRCTCItemID);
            valueUpdate(trctcItem_I, x =>
            {
                x.NewCalculationValue = CTC_I_Total;
                x.NewFCCalculationValue = FC_CTC_I_Total;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });


            //Sum of  (Column T, Row 11) + (Column U from CTC Total) + (Column V, Row 00a) + (DCTC.158_Total)                
            decimal CTC_W_Total = Math.Round(CTC_G_Total, 2, MidpointRounding.AwayFromZero) + Math.Round(CTC_H_Total, 2, MidpointRounding.AwayFromZero) + Math.Round(CTC_I_Total, 2, MidpointRounding.AwayFromZero);
            decimal FC_CTC_W_Total = CTC_W_Total == 0 ? 0 : FC_CTC_G_Total + FC_CTC_H_Total + FC_CTC_I_Total;
            trctcItem_W = DatabaseSelector.TrackTRCTCItem(db, trctcItem_W.TRCTCItemID);
            valueUpdate(trctcItem_W, x =>
            {
                x.NewCalculationValue = CTC_W_Total;
                x.NewFCCalculationValue = FC_CTC_W_Total;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });


            //Sum of  (Column T Total) + (Column U Total) + (Column V Total) + (Column B Total) + (Column D Total) + (Column E Total) + (Column C Total)
            decimal CTC_J_Total = Math.Round(value_T.GetValueOrDefault(0), 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_U_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(value_F.GetValueOrDefault(0), 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_B_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_D_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_E_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_C_Total, 2, MidpointRounding.AwayFromZero);

            // J adds the same seven rounded terms as G in a different order, so the two local
            // totals are equal. Its FC total differs from G's only by using FC_CTC_U_Total, which
            // leaves out RefundableTax and WithholdingTax when U is 0.
            decimal FC_CTC_J_Total = CTC_J_Total == 0 ? 0 : fTax.CorporateTax +
                FC_CTC_U_Total +
                fc_CTC_F_Total.GetValueOrDefault(0) +
                FC_CTC_B_Total +
                FC_CTC_D_Total +
                FC_CTC_E_Total +
                FC_CTC_C_Total;

            // J is fetched again by ID and then given its two totals.
            trctcItem_J = DatabaseSelector.TrackTRCTCItem(db, trctcItem_J.TRCTCItemID);
            valueUpdate(trctcItem_J, x =>
            {
                x.NewCalculationValue = CTC_J_Total;
                x.NewFCCalculationValue = FC_CTC_J_Total;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });


            //15 Row total for Column A taken in CTC * value from DCTC (Row 128 Total)  Do for each item that is mapped from DCTC to CTC   
            decimal CTC_E_R278 = 0;
            // With CTC_E_R278 and CTC_V_Rate fixed at zero, K's local value (A times 0) and its FC
            // value are both 0 whatever A is. The V term of S adds nothing either.
            decimal CTC_V_Rate = 0;
            decimal FC_CTC_V_Rate = CTC_W_Total == 0 ? 0 : (CTC_A_Total * CTC_E_R278) / 100;

            trctcItem_K = DatabaseSelector.TrackTRCTCItem(db, trctcItem_K.TRCTCItemID);
            valueUpdate(trctcItem_K, x =>
            {
                x.NewCalculationValue = CTC_A_Total * CTC_E_R278;
                x.NewFCCalculationValue = FC_CTC_V_Rate;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // K's totals carry those same zero values into S and R.
            decimal CTC_K_Total = CTC_A_Total * CTC_E_R278;
            decimal FC_CTC_K_Total = FC_CTC_V_Rate;
            decimal Total_Ratio = 0;
            decimal Revenue_Total = 0;
            decimal FC_Revenue_Total = 0;

            decimal FC_Total_Ratio = 0;

            // M and N start at zero. S is computed before M is recalculated, so its M term is 0.
            decimal M = 0, N = 0;
            decimal CTC_M_Total = M, FC_CTC_M_Total = 0;
            decimal CTC_N_Total = N, FC_CTC_N_Total = 0;

            //Sum of  (Column O Total) + (Column W Total) + (Column J Total) + (Column V Total) + (Column F Total) + (Column A Total) + (Column T Total) + (Column U Total) + (Column B Total) + (Column D Total) + (Column E Total) + (Column C Total) + (Column G Total) + (Column H Total) + (Column I Total) + (Column M Total) + (CTC.A Total) + (CO.A Total)
            TRCTCItem trctcItem_S = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "S");
            // S adds the first row 15 amount and the block totals, each rounded to two places away
            // from zero; G and J both appear, and W already contains G. Only the local value is
            // written to S.
            decimal S = (trdtcItem_O == null ? 0 : Math.Round(trdtcItem_O.CurrentAmount, 2, MidpointRounding.AwayFromZero)) +
                Math.Round(CTC_W_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_J_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_V_Rate, 2, MidpointRounding.AwayFromZero) +
                Math.Round(value_F.GetValueOrDefault(0), 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_A_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(value_T.GetValueOrDefault(0), 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_U_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_B_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_D_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_E_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_C_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_G_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_H_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_I_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_K_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(CTC_M_Total, 2, MidpointRounding.AwayFromZero) +
                Math.Round(0m, 2, MidpointRounding.AwayFromZero);
            trctcItem_S = DatabaseSelector.TrackTRCTCItem(db, trctcItem_S.TRCTCItemID);
            valueUpdate(trctcItem_S, x =>
            {
                x.NewCalculationValue = S;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            //Sum of  (Column K Total) / (Column S Total)
            TRCTCItem trctcItem_R = DatabaseSelector.TrackTRCTCItemByLine(db, trctcHeader.TRCTCHeaderID, "BO", "R");

            // R is K divided by S, rounded to two places away from zero, and stays 0 when S is 0.
            // K 250 and S 1000 would give 0.25; with K at 0 it is 0.
            if (S != 0)
            {
                Total_Ratio = Math.Round(CTC_K_Total / S, 2, MidpointRounding.AwayFromZero);
            }

            if (CTC_J_Total != 0)
            {
                // The FC ratio is computed only when J is non-zero, and it divides the FC K total
                // by the local S. It feeds the FC M and N values but is not stored on R.
                FC_Total_Ratio = Math.Round(FC_CTC_K_Total / S, 2, MidpointRounding.AwayFromZero);
            }
            valueUpdate(trctcItem_R, x =>
            {
                x.NewCalculationValue = Total_Ratio;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            //Column W Total * T Total  formula taken from Column R
            decimal CTC_R_Total = Total_Ratio;
            decimal FC_CTC_R_Total = FC_Total_Ratio;

            // M is W times R, so W 5000 and R 0.25 give 1250; with R at 0, both M values are 0.
            M = CTC_W_Total * CTC_R_Total;
            CTC_M_Total = M;
            FC_CTC_M_Total = FC_CTC_W_Total * FC_CTC_R_Total;

            // M is written through the instance from the first lookup, without a fresh fetch, and
            // gets values in both currencies.
            valueUpdate(trctcItem_M, x =>
            {
                x.NewCalculationValue = M;
                x.NewFCCalculationValue = FC_CTC_M_Total;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            //Column U Total * T Total  formula taken from Column R  
            N = CTC_U_Total * CTC_R_Total;
            CTC_N_Total = N;
            FC_CTC_N_Total = FC_CTC_U_Total * FC_CTC_R_Total;

            // Line N takes the value and fcValue arguments passed to ProcessTotals.
            valueUpdate(trctcItem_N, x =>
            {
                x.NewCalculationValue = value;
                x.NewFCCalculationValue = fcValue;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

        }
    }
}
