using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RenveFen.Framework.Model;
using System.Data.Entity;
using RenveFen.Framework.Model.Entities;
using UnitsNet;
using EnumsNET;
using RenveFen.Framework;
using RenveFen.Data;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using DTCHistory = RenveFen.Framework.Model.Entities.DTCHistory;

namespace RenveFen.Logic
{
    /// <summary>
    /// Contains calculation methods for deferred tax
    /// </summary>
    public static partial class DTCLogic
    {
        /// <summary>
        /// Add a new line to a 15F journal
        /// </summary>
        /// <param name="db"></param>
        /// <param name="total"></param>
        /// <param name="valueVA"></param>
        /// <param name="lockInfo"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="JN_15_F_Group"></param>
        /// <param name="journalHeader"></param>
        /// <param name="calcGroup"></param>
        /// <param name="header"></param>
        /// <param name="fcaTotal"></param>
        /// <param name="previousFCA"></param>
        public static void Update15FTaxJournalItem(IRenveFenDbContext db, decimal total, decimal valueVA,
            LockInfo lockInfo, int decimalPlaces,
            CompanyJournal JN_15_F_Group, TaxJournalHeader journalHeader, CalculationGroup calcGroup, CalcHeader header, 
            decimal fcaTotal, decimal previousFCA)
        {
            // Every row in DTFCA gets the same rounded total and VA value, because no filter is
            // applied. Rounding uses Math.Round on decimal, which rounds half to even by default.
            // For example, 10.125 at 2 places becomes 10.12.
            db.DTFCA.ToList().ForEach(x =>
            {
                x.Value = Math.Round(total, decimalPlaces);
                x.VAValue = Math.Round(valueVA, decimalPlaces);
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // One new TaxJournalItem row is created and filled in. Its CreatedByUserID of 0 marks it
            // as not stamped yet, so it is added and gets its creator, journal, header, group and
            // period set.
            new List<TaxJournalItem> { new TaxJournalItem() }.ForEach(
                x =>
                {
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    if (x.CreatedByUserID == 0)
                    {
                        // Add is called before the creation fields are filled in. The fields below
                        // are still assigned on the same instance before SaveChanges runs.
                        db.TaxJournalItem.Add(x);

                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                        x.CompanyJournalID = JN_15_F_Group.CompanyJournalID;
                        x.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                        x.CalculationGroupID = calcGroup.CalculationGroupID;
                        x.TaxPeriodID = header.TaxPeriodId;
                    }

                    // Debit and credit are posted equal, so the line balances. The period value is
                    // the movement since the previous FCA, and the year-to-date value is the full
                    // total. For example, with fcaTotal 1500, previousFCA 1200 and 2 places, DR
                    // and CR are 300.00 and year to date is 1500.00. If the total falls, the
                    // movement is negative.
                    x.DRValue = Math.Round(fcaTotal - previousFCA, decimalPlaces);
                    x.CRValue = Math.Round(fcaTotal - previousFCA, decimalPlaces);
                    x.YearToDateDRValue = Math.Round(fcaTotal, decimalPlaces);
                    x.YearToDateCRValue = Math.Round(fcaTotal, decimalPlaces);


                    // Changes are saved once per row inside the loop. If a later row throws, the
                    // rows saved before it are already written.
                    db.SaveChanges();
                }
                );   
        }

        /// <summary>
        /// Add a new line to a 15I journal
        /// </summary>
        /// <param name="db"></param>
        /// <param name="valueIS"></param>
        /// <param name="lockInfo"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="JN_15_I_Group"></param>
        /// <param name="journalHeader"></param>
        /// <param name="calcGroup"></param>
        /// <param name="header"></param>
        public static void Update15ITaxJournalItem(IRenveFenDbContext db, decimal valueIS,
            LockInfo lockInfo, int decimalPlaces,
            CompanyJournal JN_15_I_Group, TaxJournalHeader journalHeader, CalculationGroup calcGroup, CalcHeader header)
        {
            new List<TaxJournalItem> { new TaxJournalItem() }.ForEach(
                x =>
                {
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    if (x.CreatedByUserID == 0)
                    {
                        db.TaxJournalItem.Add(x);

                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                        x.CompanyJournalID = JN_15_I_Group.CompanyJournalID;
                        x.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                        x.CalculationGroupID = calcGroup.CalculationGroupID;
                        x.TaxPeriodID = header.TaxPeriodId;
                    }

                    // Debit, credit and both year-to-date values all take the same rounded
                    // valueIS. On the 15I line, the period and year-to-date amounts are always
                    // equal.
                    x.DRValue = Math.Round(valueIS, decimalPlaces);
                    x.CRValue = Math.Round(valueIS, decimalPlaces);
                    x.YearToDateDRValue = Math.Round(valueIS, decimalPlaces);
                    x.YearToDateCRValue = Math.Round(valueIS, decimalPlaces);


                    db.SaveChanges();
                }
                );
        }

        /// <summary>
        /// Add a new item to a 15E journal
        /// </summary>
        /// <param name="db"></param>
        /// <param name="valueEquity"></param>
        /// <param name="lockInfo"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="JN_15_E_Group"></param>
        /// <param name="journalHeader"></param>
        /// <param name="calcGroup"></param>
        /// <param name="header"></param>
        public static void Update15ETaxJournalItem(IRenveFenDbContext db, decimal valueEquity, LockInfo lockInfo, int decimalPlaces,
            CompanyJournal JN_15_E_Group, TaxJournalHeader journalHeader, CalculationGroup calcGroup, CalcHeader header)
        {
            new List<TaxJournalItem> { new TaxJournalItem() }.ForEach(
                x =>
                {
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    if (x.CreatedByUserID == 0)
                    {
                        db.TaxJournalItem.Add(x);

                        x.CreatedByUserID = lockInfo.UserID;
                        x.DateCreated = x.DateModified;
                        x.CompanyJournalID = JN_15_E_Group.CompanyJournalID;
                        x.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                        x.CalculationGroupID = calcGroup.CalculationGroupID;
                        x.TaxPeriodID = header.TaxPeriodId;
                    }

                    // Debit, credit and both year-to-date values take the same rounded
                    // valueEquity, as on the 15I line.
                    x.DRValue = Math.Round(valueEquity, decimalPlaces);
                    x.CRValue = Math.Round(valueEquity, decimalPlaces);
                    x.YearToDateDRValue = Math.Round(valueEquity, decimalPlaces);
                    x.YearToDateCRValue = Math.Round(valueEquity, decimalPlaces);


                    db.SaveChanges();
                }
                );
        }

        /// <summary>
        /// Add a new item to a 15G journal
        /// </summary>
        /// <param name="db"></param>
        /// <param name="valueGoodwill"></param>
        /// <param name="lockInfo"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="JN_15_G_Group"></param>
        /// <param name="journalHeader"></param>
        /// <param name="calcGroup"></param>
        /// <param name="header"></param>
        public static void Update15GTaxJournalItem(IRenveFenDbContext db, decimal valueGoodwill, LockInfo lockInfo, int decimalPlaces, 
            CompanyJournal JN_15_G_Group, TaxJournalHeader journalHeader, CalculationGroup calcGroup, CalcHeader header)
        {            
            new List<TaxJournalItem> { new TaxJournalItem() }.ForEach(x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
                if (x.CreatedByUserID == 0)
                {
                    db.TaxJournalItem.Add(x);

                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;
                    x.CompanyJournalID = JN_15_G_Group.CompanyJournalID;
                    x.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                    x.CalculationGroupID = calcGroup.CalculationGroupID;
                    x.TaxPeriodID = header.TaxPeriodId;
                }

                // Debit, credit and both year-to-date values take the same rounded valueGoodwill,
                // as on the 15I and 15E lines.
                x.DRValue = Math.Round(valueGoodwill, decimalPlaces);
                x.CRValue = Math.Round(valueGoodwill, decimalPlaces);
                x.YearToDateDRValue = Math.Round(valueGoodwill, decimalPlaces);
                x.YearToDateCRValue = Math.Round(valueGoodwill, decimalPlaces);


                db.SaveChanges();
            }
                );
        }

        /// <summary>
        /// Save an event into the  DT/CMapping table
        /// </summary>
        /// <param name="lockInfo"></param>
        /// <param name="dtCalculationItemID"></param>
        /// <param name="ctCalculationItemID"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="db"></param>
        public static void SaveDTCMapping(LockInfo lockInfo, long dtCalculationItemID, long ctCalculationItemID, int calcHeaderID,
            IRenveFenDbContext db)
        {
            // The one-element list wraps exactly one new mapping. Each call adds one row linking a
            // deferred item to a current item under a calc header. Nothing checks for an existing
            // pair, so calling twice stores the pair twice.
            new List<DTCMapping> { new DTCMapping() }.ForEach(x =>
            {
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;
                x.DTCItemID = dtCalculationItemID;
                x.CTCItemID = ctCalculationItemID;
                x.CalcHeaderID = calcHeaderID;

                db.DTCMapping.Add(x);
                db.SaveChanges();
            }
                );
        }

#if NOT_YET_COMPILING // another model: Data/Entities DTCHistory clash with DTCHistory.Source/Item..., DbSet<DTCItem>.Track, RenveFenConstants exist nowhere
        /// <summary>
        /// Save first a deferred tax item and then a second deferred tax item to ensure historical data can be accurately recorded
        /// </summary>
        /// <param name="lockInfo"></param>
        /// <param name="openingCA"></param>
        /// <param name="openingTB"></param>
        /// <param name="rate"></param>
        /// <param name="dtCRJournal"></param>
        /// <param name="db"></param>
        /// <param name="dtcPredicate"></param>
        /// <param name="scCRJournal"></param>
        /// <param name="scJournalName"></param>
        /// <param name="scDRJournal"></param>
        public static void CreateDTCHistory(
            LockInfo lockInfo, decimal openingCA, decimal openingTB, decimal rate, string dtCRJournal,
            IRenveFenDbContext db,
            Expression<Func<DTCItem, bool>> dtcPredicate,
            string scCRJournal, string scJournalName, string scDRJournal)
        {
            // ToList runs the predicate once, but Select stays lazy. Any() and the foreach below
            // each enumerate it, so TrackDTCItem runs again for each item on every pass.
            var old = db.DTCItem.Track().Where(dtcPredicate).ToList().Select(so => RenveFen.Framework.Model.DatabaseSelector.TrackDTCItem(db, so.DTCItemID));
            if (old.Any())
            {
                foreach (var item in old)
                {
                    // Opening balances are rounded to DigitsAfterComma. The rate is rounded to
                    // PercentageDigitsAfterComma, which is a separate precision.
                    item.OpeningCA = Math.Round(openingCA, RenveFenConstants.DigitsAfterComma);
                    item.OpeningTB = Math.Round(openingTB, RenveFenConstants.DigitsAfterComma);
                    item.OpeningRate = Math.Round(rate, RenveFenConstants.PercentageDigitsAfterComma);
                    // The closing rate starts equal to the opening rate. Until a later step
                    // changes it, the item shows no rate movement in the period.
                    item.ClosingRate = item.OpeningRate;
                    // The journal is chosen in order: keep the item's own journal, else use
                    // dtCRJournal, else use the fixed income-statement text. An existing journal
                    // is never overwritten.
                    if (string.IsNullOrEmpty(item.DefaultJournal))
                    {
                        item.DefaultJournal = dtCRJournal;
                        if (string.IsNullOrEmpty(item.DefaultJournal))
                        {
                            item.DefaultJournal = "Deferred tax income statement";
                        }
                    }
                    item.ModifiedByUserID = lockInfo.UserID;
                    item.DateModified = DateTime.Now;

                    // The delegate passed to LogChange repeats the rate, journal and audit changes
                    // made above. If the edits to the item change, this block has to change with
                    // them so the logged change matches.
                    LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item,  pr =>
                    {
                        pr.OpeningRate = Math.Round(rate, RenveFenConstants.PercentageDigitsAfterComma);
                        pr.ClosingRate = pr.OpeningRate;
                        if (string.IsNullOrEmpty(pr.DefaultJournal))
                        {
                            pr.DefaultJournal = dtCRJournal;
                            if (string.IsNullOrEmpty(pr.DefaultJournal))
                            {
                                pr.DefaultJournal = "Deferred tax income statement";
                            }
                        }
                        pr.ModifiedByUserID = lockInfo.UserID;
                        pr.DateModified = DateTime.Now;
                    });   
                }
            }

            // The same predicate is queried a second time after the first pass. The items read
            // here therefore already carry the opening values and rate set above.
            var newItem = db.DTCItem.Track().Where(dtcPredicate).ToList().Select(so => RenveFen.Framework.Model.DatabaseSelector.TrackDTCItem(db, so.DTCItemID));
            if (newItem.Any())
            {
                foreach (var item in newItem)
                {
                    // Sequence is always 1 here. The history row takes its closing balances from
                    // the item, but its rate comes from the rate argument. Its journal is always
                    // scCRJournal, whatever journal the item itself holds.
                    var history = new DTCHistory
                    {
                        Sequence = 1,
                        Item = item.Item,
                        Source = item.Source,
                        IdentifierDescription = item.IdentifierDescription,
                        ClosingRate = Math.Round(rate, RenveFenConstants.PercentageDigitsAfterComma),
                        ClosingTB = item.ClosingTB,
                        ClosingCA = item.ClosingCA,
                        ClosingPC = item.ClosingPC,
                        DefaultJournal = scCRJournal,
                        DTCCategoryID = item.DTCCategoryID,
                        DTCItemID = item.DTCItemID
                    };

                    // The closing rate is set again from the rate argument, so the item and its
                    // history row end with the same rounded rate.
                    item.ClosingRate = Math.Round(rate, RenveFenConstants.PercentageDigitsAfterComma);
                    // The fallback order is the same as in the first pass, except scCRJournal is
                    // used in place of dtCRJournal.
                    if (string.IsNullOrEmpty(item.DefaultJournal))
                    {
                        item.DefaultJournal = scCRJournal;
                        if (string.IsNullOrEmpty(item.DefaultJournal))
                        {
                            item.DefaultJournal = "Deferred tax income statement";
                        }
                    }
                    item.ModifiedByUserID = lockInfo.UserID;
                    item.DateModified = DateTime.Now;

                    history.ModifiedByUserID = lockInfo.UserID;
                    history.DateModified = DateTime.Now;

                    db.DTCHistory.Add(history);
                    // The history row is saved before the change is logged, so each item's history
                    // is written even if logging later fails.
                    db.SaveChanges();

                    LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, pr =>
                    {
                        pr.ClosingRate = Math.Round(item.ClosingRate, RenveFenConstants.PercentageDigitsAfterComma);
                        if (string.IsNullOrEmpty(pr.DefaultJournal))
                        {
                            pr.DefaultJournal = scCRJournal;
                            if (string.IsNullOrEmpty(pr.DefaultJournal))
                            {
                                pr.DefaultJournal = "Deferred tax income statement";
                            }
                        }
                        pr.ModifiedByUserID = lockInfo.UserID;
                        pr.DateModified = DateTime.Now;
                    });
                }
            }


        }
#endif

#if NOT_YET_COMPILING // another model: DbSet<DTCItem>.Track, RenveFenConstants, DTCHistory members of another model exist nowhere
        /// <summary>
        /// Create tracking history for new deferred tax items being created this year
        /// </summary>
        /// <param name="lockInfo"></param>
        /// <param name="db"></param>
        /// <param name="dtcPredicate"></param>
        /// <param name="scCRJournal"></param>
        /// <param name="scJournalName"></param>
        /// <param name="scDRJournal"></param>
        public static void CreateNewDTCHistory(LockInfo lockInfo, IRenveFenDbContext db,
            Expression<Func<DTCItem, bool>> dtcPredicate,
            string scCRJournal, string scJournalName, string scDRJournal)
        {
            // There is no ToList here, so the query runs for Any() and again for the foreach.
            // Sequence values follow the order of that enumeration.
            var items = db.DTCItem.Track().Where(dtcPredicate).Select(so => RenveFen.Framework.Model.DatabaseSelector.TrackDTCItem(db, so.DTCItemID));
            if (items.Any())
            {
                // History rows are numbered 1, 2, 3 and so on across the items of one call. The
                // numbering restarts at 1 on every call.
                var i = 0;
                foreach (var item in items)
                {
                    var history = new DTCHistory
                    {
                        Sequence = i + 1,
                        Item = item.Item,
                        Source = item.Source,
                        IdentifierDescription = item.IdentifierDescription,
                        ClosingRate = Math.Round(item.ClosingRate, RenveFenConstants.PercentageDigitsAfterComma),
                        ClosingTB = item.ClosingTB,
                        ClosingCA = item.ClosingCA,
                        ClosingPC = item.ClosingPC,
                        DefaultJournal = scCRJournal,
                        DTCCategoryID = item.DTCCategoryID,
                        DTCItemID = item.DTCItemID
                    };
                                    
                    // Only the item's existing closing rate is rounded here. No new rate is
                    // applied for items created this year.
                    item.ClosingRate = Math.Round(item.ClosingRate, RenveFenConstants.PercentageDigitsAfterComma);
                    if (string.IsNullOrEmpty(item.DefaultJournal))
                    {
                        item.DefaultJournal = scCRJournal;
                        if (string.IsNullOrEmpty(item.DefaultJournal))
                        {
                            item.DefaultJournal = "Deferred tax income statement";
                        }
                    }
                    item.ModifiedByUserID = lockInfo.UserID;
                    item.DateModified = DateTime.Now;

                    history.ModifiedByUserID = lockInfo.UserID;
                    history.DateModified = DateTime.Now;

                    db.DTCHistory.Add(history);
                    db.SaveChanges();

                    i++;
                }
                                
            }
        }
#endif

#if NOT_YET_COMPILING // another model: CalcHeader.Year/CompanyCode, DTCItem.Item exist nowhere
        /// <summary>
        /// Create a 50 item journal for temporary difference movement and back it out against the deferred tax line
        /// </summary>
        /// <param name="lockInfo"></param>
        /// <param name="item"></param>
        /// <param name="header"></param>
        /// <param name="journalValue"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="linkedJournalValue"></param>
        /// <param name="savedLinkedItem"></param>
        /// <param name="journalHeader"></param>
        /// <param name="db"></param>
        /// <param name="dtJournalName"></param>
        /// <param name="dtDRJournal"></param>
        /// <param name="dtCRJournal"></param>
        public static void CreateDT50Journal(
            LockInfo lockInfo,
            DTCItem item,
            CalcHeader header,
            decimal journalValue,
            int decimalPlaces,
            decimal linkedJournalValue,
            DTCItem savedLinkedItem,
            TaxJournalHeader journalHeader,
            IRenveFenDbContext db,            
            string dtJournalName,
            string dtDRJournal,
            string dtCRJournal)
        {
            // The journal code is unique per company and year. For example, CompanyCode "C1" gives
            // "TR-C1-" followed by the year. All items for that company and year share one TR
            // journal.
            var TRJournalCode = "TR-" + header.CompanyCode + "-" + header.Year;
            var TRJournalName = "Temporary differences movement for " + item.Item + " (tax)";
            string trCRJournal = "Deferred tax '50'";
            string trDRJournal = "Deferred tax income statement";

            // The journal is found by company and code, and created only if it is missing. The
            // description and display texts are set only at creation. A later item with a
            // different name reuses the journal without renaming it.
            var JN_Group = db.CompanyJournal.FirstOrDefault(
                tc => tc.CompanyID == header.CompanyId 
                && tc.Code == TRJournalCode);
            
            if (JN_Group == null)
            {
                JN_Group = new CompanyJournal();

                JN_Group.CompanyID = header.CompanyId;
                JN_Group.CreatedByUserID = lockInfo.UserID;
                JN_Group.DateCreated = DateTime.Now;
                JN_Group.ModifiedByUserID = lockInfo.UserID;
                JN_Group.DateModified = JN_Group.DateCreated;
                JN_Group.Description = TRJournalName;
                JN_Group.DRDisplayText = trDRJournal;
                JN_Group.CRDisplayText = trCRJournal;
                JN_Group.Code = TRJournalCode;
                
                db.CompanyJournal.Add(JN_Group);
                // Saving here makes the generated CompanyJournalID available before the item below
                // refers to it.
                db.SaveChanges();               
            }

            // A new item starts at zero, so each value is simply the rounded journalValue. For
            // example, 123.456 at 2 places gives 123.46 on all four fields.
            var TaxJournalItem = new TaxJournalItem();
            
            TaxJournalItem.CreatedByUserID = lockInfo.UserID;
            TaxJournalItem.DateCreated = DateTime.Now;
            TaxJournalItem.ModifiedByUserID = lockInfo.UserID;
            TaxJournalItem.DateModified = TaxJournalItem.DateCreated;
            TaxJournalItem.CompanyJournalID = JN_Group.CompanyJournalID;
            TaxJournalItem.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
            // The temporary-difference line is tied to the item's calculation item. The deferred
            // tax line below is tied to savedLinkedItem's calculation item instead.
            TaxJournalItem.CalculationItemID = item.CalculationItemID;
            TaxJournalItem.DRValue = Math.Round(TaxJournalItem.DRValue + journalValue, decimalPlaces);
            TaxJournalItem.CRValue = Math.Round(TaxJournalItem.CRValue + journalValue, decimalPlaces);
            TaxJournalItem.YearToDateDRValue = Math.Round(TaxJournalItem.YearToDateDRValue + journalValue, decimalPlaces);
            TaxJournalItem.YearToDateCRValue = Math.Round(TaxJournalItem.YearToDateCRValue + journalValue, decimalPlaces);
            TaxJournalItem.TaxPeriodID = header.TaxPeriodId;
            
            db.TaxJournalItem.Add(TaxJournalItem);
            db.SaveChanges();

            // The DT journal follows the same per-company, per-year code rule. Its name and
            // display texts come from the caller, not from fixed text.
            var journalCode = "DT-" + header.CompanyCode + "-" + header.Year;
            var JN_Group_DT = db.CompanyJournal.FirstOrDefault(
                tc => tc.CompanyID == header.CompanyId && tc.Code == journalCode);

            if (JN_Group_DT == null)
            {
                JN_Group_DT = new CompanyJournal();
                JN_Group_DT.CompanyID = header.CompanyId;
                JN_Group_DT.CreatedByUserID = lockInfo.UserID;
                JN_Group_DT.DateCreated = DateTime.Now;
                JN_Group_DT.ModifiedByUserID = lockInfo.UserID;
                JN_Group_DT.DateModified = JN_Group_DT.DateCreated;
                JN_Group_DT.Description = dtJournalName;
                JN_Group_DT.DRDisplayText = dtDRJournal;
                JN_Group_DT.CRDisplayText = dtCRJournal;
                JN_Group_DT.Code = journalCode;

                db.CompanyJournal.Add(JN_Group_DT);
                db.SaveChanges();
            }

            var TaxJournalItemDT = new TaxJournalItem();

            TaxJournalItemDT.CreatedByUserID = lockInfo.UserID;
            TaxJournalItemDT.DateCreated = DateTime.Now;
            TaxJournalItemDT.ModifiedByUserID = lockInfo.UserID;
            TaxJournalItemDT.DateModified = TaxJournalItemDT.DateCreated;
            TaxJournalItemDT.CompanyJournalID = JN_Group_DT.CompanyJournalID;
            TaxJournalItemDT.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
            TaxJournalItemDT.CalculationItemID = savedLinkedItem.CalculationItemID;
            // The deferred tax line carries linkedJournalValue, not journalValue. How the two
            // amounts relate is up to the caller.
            TaxJournalItemDT.DRValue = Math.Round(TaxJournalItemDT.DRValue + linkedJournalValue, decimalPlaces);
            TaxJournalItemDT.CRValue = Math.Round(TaxJournalItemDT.CRValue + linkedJournalValue, decimalPlaces);
            TaxJournalItemDT.YearToDateDRValue = Math.Round(TaxJournalItemDT.YearToDateDRValue + linkedJournalValue, decimalPlaces);
            TaxJournalItemDT.YearToDateCRValue = Math.Round(TaxJournalItemDT.YearToDateCRValue + linkedJournalValue, decimalPlaces);
            TaxJournalItemDT.TaxPeriodID = header.TaxPeriodId;

            db.TaxJournalItem.Add(TaxJournalItemDT);
            // Each call adds two new journal lines. Running it twice for the same item doubles the
            // postings, because nothing looks for existing lines.
            db.SaveChanges();
        }
#endif
    }
}
