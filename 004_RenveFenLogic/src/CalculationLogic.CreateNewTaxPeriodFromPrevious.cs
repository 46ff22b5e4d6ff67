/*
 * Rolls the figures and setup of one tax period forward into the period that follows it.
 * CreateNewTaxPeriodFromPrevious opens a context and stores it, along with the next period, in the
 * shared data.state. Within the same tax year, and outside wizard mode, it then calls
 * CreateRollForwardJournalItems and CopyReviewComments, and it copies the source period's Sequence
 * 0 CBC rows (those copies run in wizard mode too); when the next period starts a new tax year it
 * adds one fresh CBC instead. Outside wizard mode and within the same year it then builds CTC,
 * RTC, DTC, CTL, RTL, DISBS and GLR items for the next period's tax year and re-creates the source
 * period's worksheet mappings against them. The helpers read data.state.db and
 * data.state.newTaxPeriod, so they must run after both are set, and a closing SaveChanges writes
 * whatever is still pending.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Data.Entity;
using System.Diagnostics;
using Serilog;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Adds one new TaxJournalItem to the new period for each journal item held in
        /// data.state.taxJournalItems, linked to data.state.newJournalHeader and stamped with the
        /// lock holder's user ID. It only adds the items to the context and does not save them;
        /// they are written by the next SaveChanges on the same context, which CopyReviewComments
        /// or the CBC copy issues right after this call.
        /// </summary>
        private static void CreateRollForwardJournalItems(JournalItemRollForwardData data)
        {
            // The CompanyJournal lookup below uses First, so an item whose CompanyJournalID has no
            // entry in data.state.companyJournals throws InvalidOperationException and ends the
            // roll forward.
            foreach (TaxJournalItem previousJournalItem in data.state.taxJournalItems)
            {
                // Create new TaxJournalItems in the new Tax Period to reflect the balances in the 
                // previous period for certain Journals (GL, PL, NEWJN JournalOrigins)
                CompanyJournal cj = data.state.companyJournals.First(x => x.CompanyJournalID == previousJournalItem.CompanyJournalID);
                // One timestamp is taken per item so that DateCreated and DateModified are
                // identical on the new row. The NEWJN test repeats the same two conditions for
                // each of the four period values, so all four are either swapped or all four are
                // zero.
                DateTime now = DateTime.Now;

                // For NEWJN journals with newJnlValid set, the period values are brought forward
                // with debit and credit swapped, so a previous DR of 100 becomes a CR of 100.
                // Foreign-currency values are swapped the same way. All other journals start the period
                // at zero and carry only the year-to-date figures.
                TaxJournalItem newJournalItem = new TaxJournalItem
                {
                    // for newJnlValid case where journal items are brought forward
                    CRValue = (data.newJnlValid && REGEX_NEWJN.IsMatch(cj.Code)) ? previousJournalItem.DRValue : decimal.Zero,
                    DRValue = (data.newJnlValid && REGEX_NEWJN.IsMatch(cj.Code)) ? previousJournalItem.CRValue : decimal.Zero,
                    FCCRValue = (data.newJnlValid && REGEX_NEWJN.IsMatch(cj.Code)) ? previousJournalItem.FCDRValue : decimal.Zero,
                    FCDRValue = (data.newJnlValid && REGEX_NEWJN.IsMatch(cj.Code)) ? previousJournalItem.FCCRValue : decimal.Zero,

                    // for both, values are brought forward
                    YearToDateCRValue = previousJournalItem.YearToDateCRValue,
                    YearToDateDRValue = previousJournalItem.YearToDateDRValue,
                    FCYearToDateCRValue = previousJournalItem.FCYearToDateCRValue,
                    FCYearToDateDRValue = previousJournalItem.FCYearToDateDRValue,

                    CalculationItemID = previousJournalItem.CalculationItemID,
                    TaxPeriodID = data.state.newTaxPeriod.TaxPeriodID,
                    CompanyJournalID = previousJournalItem.CompanyJournalID,
                    TaxJournalHeaderID = data.state.newJournalHeader.TaxJournalHeaderID,
                    CreatedByUserID = data.state.lockInfo.UserID,
                    DateCreated = now,
                    ModifiedByUserID = data.state.lockInfo.UserID,
                    DateModified = now
                };
                // Add only tracks the new item in the context; the database assigns its key when
                // SaveChanges runs later.
                data.state.db.TaxJournalItem.Add(newJournalItem);
            }
        }

        /*
         * Copy Review Comments from the source period to the destination Tax Period, 
         * mapping IDs for the destination period where necessary
         */
        private static void CopyReviewComments(JournalItemRollForwardData data)
        {
            // Copies each review comment of the source period, together with its comment lines,
            // into the new period. ToList loads all source comments before the loop starts, so the
            // inserts and SaveChanges calls inside the loop do not run while that query is still
            // being read.
            foreach (CalcReviewComment reviewComment in data.state.db.CalcReviewComment.Where(x => x.TaxPeriodId == data.state.taxPeriod.TaxPeriodID).ToList())
            {
                // The group ID is translated through data.state.calcGroupMapping and the item ID
                // through data.state.calcItemMapping, so the copy points at the new period's
                // groups and items. Indexing a dictionary throws KeyNotFoundException when an old
                // ID has no entry, while a null CalculationItemID stays null without any lookup.
                // The audit fields are copied from the original comment, not reset to the current
                // user.
                CalcReviewComment newReviewComment = new CalcReviewComment
                {
                    TaxPeriodId = data.state.newTaxPeriod.TaxPeriodID,
                    CalculationTypeId = reviewComment.CalculationTypeId,
                    CalculationGroupID = data.state.calcGroupMapping[reviewComment.CalculationGroupID],
                    CalculationItemID = reviewComment.CalculationItemID.HasValue ? data.state.calcItemMapping[reviewComment.CalculationItemID.Value] : (long?)null,
                    IsClosed = reviewComment.IsClosed,
                    CreatedByUserID = reviewComment.CreatedByUserID,
                    DateCreated = reviewComment.DateCreated,
                    ModifiedByUserID = reviewComment.ModifiedByUserID,
                    DateModified = reviewComment.DateModified,
                };
                // Saving straight after each Add lets the database assign newReviewComment.Id,
                // which the child items below need as their CalcReviewCommentId. This call also
                // writes the journal items that CreateRollForwardJournalItems added earlier.
                data.state.db.CalcReviewComment.Add(newReviewComment);
                data.state.db.SaveChanges();

                // Children are found by the old comment's Id and are re-parented under the new
                // comment; Sequence and Comment text keep their order and wording.
                foreach (CalcReviewCommentItem reviewCommentItem in data.state.db.CalcReviewCommentItem.Where(x => x.CalcReviewCommentId == reviewComment.Id))
                {
                    CalcReviewCommentItem newReviewCommentItem = new CalcReviewCommentItem
                    {
                        CalcReviewCommentId = newReviewComment.Id,
                        Sequence = reviewCommentItem.Sequence,
                        Comment = reviewCommentItem.Comment,
                        CreatedByUserID = reviewCommentItem.CreatedByUserID,
                        DateCreated = reviewCommentItem.DateCreated,
                        ModifiedByUserID = reviewCommentItem.ModifiedByUserID,
                        DateModified = reviewCommentItem.DateModified,
                    };
                    // The child items are only tracked here and are saved by the next comment's
                    // SaveChanges or by a later save in CreateNewTaxPeriodFromPrevious.
                    data.state.db.CalcReviewCommentItem.Add(newReviewCommentItem);
                }
            }
        }

        /// <summary>
        /// Entry point for building the next tax period from jrfb.Data. When wizard is true,
        /// journal items, review comments and all item and worksheet-mapping copies are skipped, so
        /// only the CBC step and the final save run.
        /// </summary>
        public static void CreateNewTaxPeriodFromPrevious(JournalRollForwardBuilder jrfb, bool wizard = false)  // <- build TP
        {
            // data and jrfb.Data refer to the same object, and the code below uses both names for
            // the shared state.
            JournalItemRollForwardData data = jrfb.Data;

            // The new context is stored in data.state.db before anything else, so the helper
            // methods and the state-based queries below all work on this one context. The using
            // block disposes it when the method leaves, including when an exception is thrown.
            using (RenveFenContext db = data.state.db = AppContext.GetJournalRollForwardDbContext())
            {
                // Kept as a local because the filler entry for the loss brought forward line looks
                // its group up in this list.
                List<CalculationGroup> prevCTCCalcGroups = jrfb.Data.state.prevCTCCalcGroups;
                // The period returned for the source period is stored both in the state, where the
                // helpers read it, and in a local. Every new row below takes its TaxPeriodID or
                // TaxYearID from it.
                TaxPeriod newTaxPeriod = data.state.newTaxPeriod = TaxPeriodExtensions.GetOrCreateNext(data.state.taxPeriod, db);

                // new tax period created.  Copy tax journal items and comments into the new tax period from the old - to roll forward the figures

                Log.Debug($"inNewTaxYear = {jrfb.Data.state.inNewTaxYear}");

                // inNewTaxYear selects between two paths. When it is false, the period values,
                // review comments and full CBC rows are copied. When it is true, only a single CBC
                // is created, carrying the line modes.
                if (!jrfb.Data.state.inNewTaxYear)
                {
                    // Logs how many journal items are about to be rolled forward.
                    Log.Debug($"taxJournalItem.Count = {data.state.taxJournalItems.Count}");

                    // Wizard mode skips the journal item and review comment copies but still
                    // copies the CBC rows below.
                    if (!wizard)
                    {
                        // Create new TaxJournalItems in the new Tax Period to reflect the balances in the 
                        // previous period for certain Journals (GL, PL, NEWJN JournalOrigins)
                        CreateRollForwardJournalItems(data);

                        // Copy Review Comments from the source period to the new period, mapping IDs
                        CopyReviewComments(data);
                    }

                    // Copy all CBCs from the source period into the new tax period
                    foreach (CBC previousCBC in data.state.db.CBC.Where(x => x.TaxPeriodID == data.state.taxPeriod.TaxPeriodID && x.Sequence == 0).ToList())
                    {
                        // The CBC query above is materialised with ToList because SaveChanges runs
                        // inside this loop, and only rows with Sequence 0 in the source period are
                        // copied. One timestamp per row keeps the created and modified stamps
                        // equal.
                        DateTime now = DateTime.Now;
                        // All figures and line modes are carried over unchanged, while the audit
                        // fields are reset to the lock holder and the current time. Sequence is
                        // not assigned here, unlike the new-year CBC further down.
                        CBC newCBC = new CBC
                        {
                            TaxPeriodID = newTaxPeriod.TaxPeriodID,
                            AllowEdit = previousCBC.AllowEdit,
                            IncomeTaxAccruedLineMode = previousCBC.IncomeTaxAccruedLineMode,
                            IncomeTaxPaidLineMode = previousCBC.IncomeTaxPaidLineMode,
                            ProfitBeforeTaxLineMode = previousCBC.ProfitBeforeTaxLineMode,
                            UnrelatedParty = previousCBC.UnrelatedParty,
                            RelatedParty = previousCBC.RelatedParty,
                            ProfitBeforeTax = previousCBC.ProfitBeforeTax,
                            IncomeTaxPaid = previousCBC.IncomeTaxPaid,
                            IncomeTaxAccrued = previousCBC.IncomeTaxAccrued,
                            StatedCapital = previousCBC.StatedCapital,
                            AccumulatedEarnings = previousCBC.AccumulatedEarnings,
                            NumberOfEmployees = previousCBC.NumberOfEmployees,
                            TangibleAssets = previousCBC.TangibleAssets,
                            CreatedByUserID = data.state.lockInfo.UserID,
                            DateCreated = now,
                            ModifiedByUserID = data.state.lockInfo.UserID,
                            DateModified = now
                        };
                        // Each copied CBC is saved on its own. When the earlier steps ran, the
                        // first of these saves also writes any journal or comment items still
                        // pending.
                        db.CBC.Add(newCBC);
                        // Saving inside the loop is one reason the source query was materialised
                        // first.
                        db.SaveChanges();
                    }
                }
                else
                {
                    // Create new Sequence = 0 CBC for new tax year

                    CBC previousCBC = data.state.db.CBC.FirstOrDefault(x => x.TaxPeriodID == data.state.taxPeriod.TaxPeriodID && x.Sequence == 0) ?? new CBC();
                    // previousCBC is the source period's Sequence 0 CBC, or a blank CBC when there
                    // is none. In the blank case the new row gets the line modes' default values.
                    DateTime now = DateTime.Now;

                    // For a new tax year only the three line modes are carried forward. Profit,
                    // tax, capital, earnings, employee and asset figures are left unset, so the
                    // new year starts without last year's values.
                    CBC newCBC = new CBC
                    {
                        TaxPeriodID = newTaxPeriod.TaxPeriodID,
                        Sequence = 0,
                        IncomeTaxAccruedLineMode = previousCBC.IncomeTaxAccruedLineMode,
                        IncomeTaxPaidLineMode = previousCBC.IncomeTaxPaidLineMode,
                        ProfitBeforeTaxLineMode = previousCBC.ProfitBeforeTaxLineMode,
                        CreatedByUserID = data.state.lockInfo.UserID,
                        DateCreated = now,
                        ModifiedByUserID = data.state.lockInfo.UserID,
                        DateModified = now
                    };
                    // Adds the single new-year CBC.
                    db.CBC.Add(newCBC);
                    // Saved at once. In this branch no journal items or comments were added
                    // beforehand.
                    db.SaveChanges();
                }

                // Everything from here down to the final save copies item setup and worksheet
                // mappings, so it is skipped entirely in wizard mode.
                if (!wizard)
                {
                    // Mappings are re-created only when the next period stays in the same tax
                    // year; a new tax year gets none of these copies.
                    if (!jrfb.Data.state.inNewTaxYear)
                    {
                        // The current CTC groups and lines are used both to describe each accepted
                        // item and, filtered by tax year, as the targets to match against.
                        List<CalculationGroup> currentCTCCalcGroups = data.state.currentCTCCalcGroups;
                        // The current CTC lines matching the groups above.
                        List<CalculationItem> currentCTCCalcItems = data.state.currentCTCCalcItems;
                        // Copy accepted CTC Items to Worksheet Mappings
                        var acceptedCTCItems = (from ctc in data.state.ctcItems
                                                select new
                                                {
                                                    // Each accepted CTC item is paired with its group
                                                    // and line, found by ID through
                                                    // EnumerableFilter.FilterItem, so that it can later
                                                    // be matched by GroupCode and DisplayText instead of
                                                    // by ID.
                                                    Item = ctc,
                                                    CalcGroup = EnumerableFilter.FilterItem(currentCTCCalcGroups, ctc.CalculationGroupID),
                                                    CalcItem = EnumerableFilter.FilterItem(currentCTCCalcItems, ctc.CalculationItemID),
                                                }).ToList();

                        // ToList never returns null, so this assertion documents an expectation
                        // rather than guarding a real case; it is checked only in debug builds.
                        Debug.Assert(acceptedCTCItems != null, nameof(acceptedCTCItems) + " != null");

                        // Maps an old CTCItemID to the CTCItemID of the matching item in the new
                        // tax year. The worksheet mapping copy below uses it to re-point ItemID.
                        var ctcItemMap = new Dictionary<long, long>();
                        // Builds ctcItemMap one accepted item at a time.
                        foreach (var ctc in acceptedCTCItems)
                        {
                            // Finds the previous-year group that has the same Sequence and
                            // DisplayText as the item's current group. First throws
                            // InvalidOperationException when no such group exists in
                            // prevCTCCalcGroups.
                            var ctcGroup = jrfb.Data.state.prevCTCCalcGroups.First(x => x.Sequence == ctc.CalcGroup.Sequence
                                                                                   && x.DisplayText == ctc.CalcGroup.DisplayText);
                            // The old item whose ID becomes the key in ctcItemMap.
                            CTCItem previousCTCItem = ctc.Item;
                            // Only this group's GroupCode is used in the match below.
                            CalculationGroup previousCTCCalculationGroup = ctcGroup;
                            // Only this line's DisplayText is used in the match below.
                            CalculationItem previousCTCCalculationItem = ctc.CalcItem;

                            // The new year's CTC items are queried again on every pass of the
                            // loop, so items added to the context earlier in this method are not
                            // included until they are saved.
                            List<CTCItem> newYearCTCItems = data.state.db.CTCItem.Where(x => x.TaxYearID == newTaxPeriod.TaxYearID).ToList();
                            // Candidate groups, limited to the new period's tax year by
                            // EnumerableFilter.FilterTable.
                            List<CalculationGroup> newCalcGroups = EnumerableFilter.FilterTable(jrfb.Data.state.currentCTCCalcGroups, newTaxPeriod.TaxYearID);
                            // Candidate lines for the new period's tax year.
                            List<CalculationItem> newCalcItems = EnumerableFilter.FilterTable(jrfb.Data.state.currentCTCCalcItems, newTaxPeriod.TaxYearID);

                            // An existing new-year item counts as the same item when its group has
                            // the same GroupCode, its line has the same DisplayText and it has the
                            // same CompanyIncomeCategoryID. For example, old item 101 under group
                            // code G, line "Tax losses", category 5 pairs with whichever new-year
                            // item has code G, that text and category 5, say 245, giving the map
                            // entry 101 to 245. FirstOrDefault takes the first such item when
                            // there are several.
                            var newCTCItem = (from x in newYearCTCItems
                                              join y in newCalcGroups on x.CalculationGroupID equals y.CalculationGroupID
                                              join z in newCalcItems on x.CalculationItemID equals z.CalculationItemID
                                              where y.GroupCode == previousCTCCalculationGroup.GroupCode
                                                 && z.DisplayText == previousCTCCalculationItem.DisplayText
                                                 && x.CompanyIncomeCategoryID == previousCTCItem.CompanyIncomeCategoryID
                                              select x).FirstOrDefault();
                            // Items with no counterpart in the new year are left out of the map.
                            // Any worksheet mapping that still needs them would then fail the
                            // dictionary lookup further down.
                            if (newCTCItem != null)
                            {
                                // Dictionary.Add throws ArgumentException if the same old
                                // CTCItemID appears twice among the accepted items.
                                ctcItemMap.Add(previousCTCItem.CTCItemID, newCTCItem.CTCItemID);
                            }
                        }

                        // New-year CTC groups and lines, used as the join targets when building
                        // new items.
                        List<CalculationGroup> newCTCCalcGroups = EnumerableFilter.FilterTable(currentCTCCalcGroups, newTaxPeriod.TaxYearID);
                        // The lines matching the groups above.
                        List<CalculationItem> newCTCCalcItems = EnumerableFilter.FilterTable(currentCTCCalcItems, newTaxPeriod.TaxYearID);

                        // Locates the previous year's "Assessable loss brought forward" line by
                        // joining the previous groups to their lines. First throws
                        // InvalidOperationException when that line is missing.
                        var ctcGroupCalcItem = jrfb.Data.state.prevCTCCalcGroups
                            .Join(jrfb.Data.state.prevCTCCalcItems, cg => cg.CalculationGroupID, ci => ci.CalculationGroupID, (cg, ci) => ci)
                            .First(ci => ci.DisplayText == "Assessable loss brought forward");

                        // The filler has the same property names, types and order as the entries
                        // of acceptedCTCItems, so the compiler gives it the same anonymous type
                        // and it can be added to that list. Its CTCItem carries only the line ID
                        // and a null income category, so its CTCItemID stays at its default.
                        var ctcGroupFiller = new { Item = new CTCItem { CalculationItemID = ctcGroupCalcItem.CalculationItemID, CompanyIncomeCategoryID = null },
                                                   CalcGroup = prevCTCCalcGroups.First(cg => cg.CalculationGroupID == ctcGroupCalcItem.CalculationGroupID),
                                                   CalcItem = ctcGroupCalcItem };
                        // Appending the filler makes the loss brought forward line take part in
                        // the new-item join below even when it was not among the accepted items.
                        acceptedCTCItems.Add(ctcGroupFiller);

                        // Each accepted item is joined to new-year groups by GroupCode and to
                        // new-year lines by DisplayText. The CTC5_arbitrary group and the listed
                        // lines are left out, so no new items are made for them. An accepted item
                        // produces one row for every new group and line pair that matches, so a
                        // GroupCode shared by two new groups yields two rows.
                        var mappings = (from ctc in acceptedCTCItems
                                        join x in newCTCCalcGroups on ctc.CalcGroup.GroupCode equals x.GroupCode
                                        join y in newCTCCalcItems on ctc.CalcItem.DisplayText equals y.DisplayText
                                        where ctc.CalcGroup.GroupCode != "CTC5_arbitrary" &&
                                            y.DisplayText != "Assessable profit prior to balance of assessable loss" &&
                                            y.DisplayText != "Assessable profit subject to normal rate of tax between 0% and 27%" &&
                                            y.DisplayText != "Add: Receipts (excluding group company) 80% incl 25% disallowed 50%" &&
                                            y.DisplayText != "Less: Allowable deductions" &&
                                            y.DisplayText != "Normal tax payable" &&
                                            y.DisplayText != "Enter actual year" 
                                        select new
                                        {
                                            // Each row keeps the old item's ID and income category
                                            // alongside the IDs of the new group and line it was
                                            // matched to.
                                            ctc.Item.CTCItemID,
                                            NewCTCCalculationGroupID = x.CalculationGroupID,
                                            NewCTCCalculationItemID = y.CalculationItemID, ctc.Item.CompanyIncomeCategoryID
                                        }).ToList();

                        // Builds an unsaved CTCItem for each mapping row in the new tax year.
                        // Select is deferred, so the objects and their DateTime.Now values are
                        // produced when the sequence is enumerated.
                        var newCTCItems = mappings.Select(m => new CTCItem
                        {
                            CalculationGroupID = m.NewCTCCalculationGroupID,
                            CalculationItemID = m.NewCTCCalculationItemID,
                            CompanyIncomeCategoryID = m.CompanyIncomeCategoryID,
                            CreatedByUserID = data.state.lockInfo.UserID,
                            DateCreated = DateTime.Now,
                            ModifiedByUserID = data.state.lockInfo.UserID,
                            DateModified = DateTime.Now,
                            TaxYearID = (long)newTaxPeriod.TaxYearID
                        });

                        // The candidate list is passed through the FilterItem extension together
                        // with the accepted items before anything is added.
                        newCTCItems = newCTCItems.FilterItem(acceptedCTCItems.Select(x => x.Item));

                        // Only candidates with a line ID are added to the context; they are
                        // written by the final SaveChanges.
                        db.CTCItem.AddRange(newCTCItems.Where(x => x.CalculationItemID != null));

                        // Pairs each worksheet mapping of the source period ("TP" with the old
                        // TaxPeriodID) that points at a CTC item, which is ItemType "1" here, with
                        // the new item that has the same group, line and income category.
                        var mappingsMappingCreations = from map in db.WorksheetMapping
                                                       where map.CalculationType == "TP" && (int)map.CalculationID == data.state.taxPeriod.TaxPeriodID
                                                       join item in data.state.db.CTCItem on new { map.ItemID, map.ItemType } equals new { ItemID = item.CTCItemID, ItemType = "1" }
                                                       join newItem in newCTCItems on new { item.CalculationGroupID, item.CalculationItemID, item.CompanyIncomeCategoryID }
                                                                                      equals new { newItem.CalculationGroupID, newItem.CalculationItemID, newItem.CompanyIncomeCategoryID } 
                                                       select new
                                                       {
                                                           // The old mapping supplies the row, sign and
                                                           // percentage for its copy.
                                                           PreviousMapping = map,
                                                           NewItem = newItem,
                                                           NewCTCItem = newItem.CTCItemID
                                                       };

                        // Keyed by the old mapping. ToDictionary throws ArgumentException when one
                        // old mapping matches more than one new item.
                        var mappingsMap = mappingsMappingCreations.ToDictionary(x => x.PreviousMapping, y => y.NewItem);

                        // Each old CTC mapping is re-created against the new period.
                        foreach (var previousMapping in mappingsMap.Keys)
                        {
                            // One timestamp per mapping keeps its created and modified stamps
                            // equal.
                            DateTime now = DateTime.Now;
                            // The copy keeps the old row, sign change and percentage but points at
                            // the new period. ItemID is translated through ctcItemMap, and the
                            // indexer throws KeyNotFoundException when the old item found no
                            // new-year counterpart.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = previousMapping.ItemType, // CTC
                                ItemID = ctcItemMap[previousMapping.ItemID],
                                WorksheetRow = previousMapping.WorksheetRow,
                                SignChange = previousMapping.SignChange,
                                Percentage = previousMapping.Percentage,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID // NEW TaxPeriodID
                            };
                            // Mappings are only tracked here; the final SaveChanges writes them.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }

                        // Copy accepted RTC Items to Worksheet Mappings
                        List<CalculationGroup> currentRTCCalcGroups = data.state.currentRTCCalcGroups;
                        // The RTC copy follows the same steps as CTC: pair accepted items with
                        // their group and line, map old to new item IDs, build new items, then
                        // copy the mappings.
                        List<CalculationItem> currentRTCCalcItems = data.state.currentRTCCalcItems;
                        // Each accepted RTC item is paired with its current group and line, found
                        // by ID.
                        var acceptedRTCItems = (from rtc in data.state.rtcItems
                                                select new
                                                {
                                                    // The RTC item itself, whose ID becomes the map key.
                                                    Item = rtc,
                                                    CalcGroup = EnumerableFilter.FilterItem(currentRTCCalcGroups, rtc.CalculationGroupID),
                                                    CalcItem = EnumerableFilter.FilterItem(currentRTCCalcItems, rtc.CalculationItemID),
                                                }).ToList();

                        // As with CTC, this assertion always holds because ToList never returns
                        // null.
                        Debug.Assert(acceptedRTCItems != null, nameof(acceptedRTCItems) + " != null");
                        // Old RTCItemID to the matching new-year RTCItemID, used when copying
                        // mappings of ItemType "6".
                        var rtcItemMap = new Dictionary<long, long>();

                        // Fills rtcItemMap one accepted item at a time.
                        foreach (var rtc in acceptedRTCItems)
                        {
                            // The old RTC item being matched.
                            RTCItem prevRTCItem = rtc.Item;
                            // Finds the previous-year group by Sequence and DisplayText; First
                            // throws InvalidOperationException when none matches.
                            CalculationGroup prevRTCCalcGroup = data.state.prevRTCCalcGroups.First(x => x.Sequence == rtc.CalcGroup.Sequence 
                                                                                                  && x.DisplayText == rtc.CalcGroup.DisplayText);
                            // Its DisplayText is what the new-year line must match.
                            CalculationItem prevRTCCalcItem = rtc.CalcItem;
                            // Reloaded from the database on every pass, so it contains only saved
                            // new-year RTC items.
                            List<RTCItem> newYearRTCItems = data.state.db.RTCItem.Where(x => x.TaxYearID == newTaxPeriod.TaxYearID).ToList();

                            // Candidate new-year groups.
                            List<CalculationGroup> newCalcGroups = EnumerableFilter.FilterTable(jrfb.Data.state.currentRTCCalcGroups, newTaxPeriod.TaxYearID);
                            // Candidate new-year lines.
                            List<CalculationItem> newCalcItems = EnumerableFilter.FilterTable(jrfb.Data.state.currentRTCCalcItems, newTaxPeriod.TaxYearID);

                            // A new-year RTC item matches when its group's GroupCode, its line's
                            // DisplayText and its CompanyIncomeCategoryID all equal those of the
                            // old item; the first match is taken.
                            var newRTCItem = (from x in newYearRTCItems
                                              join y in newCalcGroups on x.CalculationGroupID equals y.CalculationGroupID
                                              join z in newCalcItems on x.CalculationItemID equals z.CalculationItemID
                                              where y.GroupCode == prevRTCCalcGroup.GroupCode
                                                 && z.DisplayText == prevRTCCalcItem.DisplayText
                                                 && x.CompanyIncomeCategoryID == prevRTCItem.CompanyIncomeCategoryID
                                              select x).FirstOrDefault();
                            // Unmatched items get no map entry.
                            if (newRTCItem != null)
                            {
                                // Add throws ArgumentException when an old RTCItemID repeats.
                                rtcItemMap.Add(prevRTCItem.RTCItemID, newRTCItem.RTCItemID);
                            }
                        }

                        // New-year RTC groups used as join targets below.
                        List<CalculationGroup> newRTCCalcGroups = EnumerableFilter.FilterTable(currentRTCCalcGroups, newTaxPeriod.TaxYearID);
                        // New-year RTC lines used as join targets below.
                        List<CalculationItem> newRTCCalcItems = EnumerableFilter.FilterTable(currentRTCCalcItems, newTaxPeriod.TaxYearID);

                        // The RTC5_loss group is left out here; its worksheet mappings point at
                        // RTC headers and are copied separately further down. The query is not
                        // materialised, so it runs each time newRTCItems is enumerated.
                        var mappings2 = from rtc in acceptedRTCItems
                                        join x in newRTCCalcGroups on rtc.CalcGroup.GroupCode equals x.GroupCode
                                        join y in newRTCCalcItems on rtc.CalcItem.DisplayText equals y.DisplayText
                                        where rtc.CalcGroup.GroupCode != "RTC5_loss"
                                        select new
                                        {
                                            // The new IDs are cast to int? so that they line up
                                            // with the nullable ID properties of RTCItem and with
                                            // the null check before AddRange.
                                            rtc.Item.RTCItemID,
                                            NewRTCCalculationGroupID = (int?)x.CalculationGroupID,
                                            NewRTCCalculationItemID = (int?)y.CalculationItemID,
                                            rtc.Item.CompanyIncomeCategoryID
                                        };


                        // Builds unsaved RTCItems for the new tax year from each mapping row.
                        var newRTCItems = (from m in mappings2
                                           select new RTCItem
                                           {
                                               // Group, line and income category come from the
                                               // match; the audit fields come from the lock holder.
                                               CalculationGroupID = m.NewRTCCalculationGroupID,
                                               CalculationItemID = m.NewRTCCalculationItemID,
                                               CompanyIncomeCategoryID = m.CompanyIncomeCategoryID,
                                               CreatedByUserID = data.state.lockInfo.UserID,
                                               DateCreated = DateTime.Now,
                                               ModifiedByUserID = data.state.lockInfo.UserID,
                                               DateModified = DateTime.Now,
                                               TaxYearID =newTaxPeriod.TaxYearID
                                           });

                        // Candidates are passed through the FilterItem extension with the accepted
                        // items before being added.
                        newRTCItems = newRTCItems.FilterItem(acceptedRTCItems.Select(x => x.Item));

                        // Only candidates with a group ID are added.
                        db.RTCItem.AddRange(newRTCItems.Where(x => x.CalculationGroupID != null));

                        // Pairs the source period's mappings of ItemType "6" with new RTC items
                        // that have the same group, line and income category.
                        var mappings2MappingCreations = from map in db.WorksheetMapping
                                                        where map.CalculationType == "TP" && map.CalculationID == data.state.taxPeriod.TaxPeriodID
                                                        join item in data.state.db.RTCItem on new { ItemID = map.ItemID, map.ItemType } equals new { ItemID = item.RTCItemID, ItemType = "6" }
                                                        join newItem in newRTCItems on new { item.CalculationGroupID, item.CalculationItemID, item.CompanyIncomeCategoryID }
                                                                                       equals new { newItem.CalculationGroupID, newItem.CalculationItemID, newItem.CompanyIncomeCategoryID }
                                                        select new
                                                        {
                                                            // The old mapping supplies the row, sign and
                                                            // percentage for its copy.
                                                            PreviousMapping = map,
                                                            NewItem = newItem,
                                                            NewRTCItem = newItem.RTCItemID
                                                        };

                        // ToDictionary throws ArgumentException when one old mapping matches
                        // several new items.
                        var mappings2Map = mappings2MappingCreations.ToDictionary(x => x.PreviousMapping, y => y.NewItem);

                        // Re-creates each matched RTC mapping against the new period.
                        foreach (var previousMapping in mappings2Map.Keys)
                        {
                            // One timestamp per mapping.
                            DateTime now = DateTime.Now;
                            // ItemID comes from rtcItemMap, which throws KeyNotFoundException for
                            // an old item with no new-year counterpart.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = previousMapping.ItemType,
                                ItemID = rtcItemMap[previousMapping.ItemID],
                                WorksheetRow = previousMapping.WorksheetRow,
                                SignChange = previousMapping.SignChange,
                                Percentage = previousMapping.Percentage,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID
                            };
                            // Tracked only until the final save.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }

                        // Copy accepted RTC5_loss worksheet mappings
                        var rtcHeaderMappings = (from map in db.WorksheetMapping
                                                 where (int)map.CalculationID == data.state.taxPeriod.TaxPeriodID &&
                                                     map.CalculationType == "TP" &&
                                                     map.ItemType == "7"
                                                 select map).ToList();

                        // Mappings of ItemType "7" point at RTC headers rather than items. Each
                        // one is re-created against the header of the new tax year that has the
                        // same Sequence and DisplayText.
                        foreach (var previousMapping in rtcHeaderMappings)
                        {
                            // Find looks up the old header by primary key, taking it from the
                            // context's cache when it is already tracked.
                            RTCHeader oldRTCHeader = data.state.db.RTCHeader.Find(previousMapping.ItemID);
                            // Single requires exactly one new-year header with that Sequence and
                            // DisplayText, and throws InvalidOperationException for none or for
                            // several.
                            RTCHeader newRTCHeader = data.state.db.RTCHeader.Single(x =>
                                x.TaxYearID == newTaxPeriod.TaxYearID &&
                                x.Sequence == oldRTCHeader.Sequence &&
                                x.DisplayText == oldRTCHeader.DisplayText);
                            // One timestamp per mapping.
                            DateTime now = DateTime.Now;

                            // The copy keeps row, sign and percentage and points at the new header
                            // and period.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = previousMapping.ItemType, // (7) RTC Header
                                ItemID = newRTCHeader.RTCHeaderID,
                                WorksheetRow = previousMapping.WorksheetRow,
                                SignChange = previousMapping.SignChange,
                                Percentage = previousMapping.Percentage,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID
                            };
                            // Tracked until the final save.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }

                        // Copy accepted DTC Items to Worksheet Mappings
                        List<CalculationGroup> currentDTCCalcGroups = data.state.currentDTCCalcGroups;
                        // DTC follows the same four steps. Its ID map, however, matches by raw
                        // group and line IDs instead of by code and text.
                        List<CalculationItem> currentDTCCalcItems = data.state.currentDTCCalcItems;
                        // Each accepted DTC item is paired with its current group and line.
                        var acceptedDTCItems = (from dtc in data.state.dtcItems
                                                select new
                                                {
                                                    // The DTC item whose ID becomes the map key.
                                                    Item = dtc,
                                                    CalcGroup = EnumerableFilter.FilterItem(currentDTCCalcGroups, dtc.CalculationGroupID),
                                                    CalcItem = EnumerableFilter.FilterItem(currentDTCCalcItems, dtc.CalculationItemID),
                                                }).ToList();
        
                        // Always holds, because ToList never returns null.
                        Debug.Assert(acceptedDTCItems != null, nameof(acceptedDTCItems) + " != null");

                        // Old DTCItemID to new-year DTCItemID, used for mappings of ItemType "5".
                        var dtcItemMap = new Dictionary<long, long>();
                        // Fills dtcItemMap one accepted item at a time.
                        foreach (var dtc in acceptedDTCItems)
                        {
                            // The old DTC item being matched.
                            DTCItem previousDTCItem = dtc.Item;

                            // Reloaded on every pass, so it holds only saved new-year DTC items.
                            List<DTCItem> newDTCItems = data.state.db.DTCItem.Where(x => x.TaxYearID == newTaxPeriod.TaxYearID).ToList();
                            // Filtered new-year groups for this pass.
                            List<CalculationGroup> newCalcGroups = EnumerableFilter.FilterTable(currentDTCCalcGroups, newTaxPeriod.TaxYearID);
                            // Filtered new-year lines for this pass.
                            List<CalculationItem> newCalcItems = EnumerableFilter.FilterTable(currentDTCCalcItems, newTaxPeriod.TaxYearID);

                            // A new-year DTC item matches only when it has the same
                            // CalculationGroupID and CalculationItemID as the old item, so this
                            // pairs items only where the new year shares those exact group and
                            // line IDs.
                            var newDTCItem = newDTCItems.Where(x => x.CalculationGroupID == previousDTCItem.CalculationGroupID
                                                                 && x.CalculationItemID == previousDTCItem.CalculationItemID)
                                                        .FirstOrDefault();
                            // Unmatched items get no map entry.
                            if (newDTCItem != null)
                            {
                                // Add throws ArgumentException on a repeated old DTCItemID.
                                dtcItemMap.Add(previousDTCItem.DTCItemID, newDTCItem.DTCItemID);
                            }
                        }

                        // New-year DTC groups used as join targets below.
                        List<CalculationGroup> newDTCCalcGroups = EnumerableFilter.FilterTable(currentDTCCalcGroups, newTaxPeriod.TaxYearID);
                        // New-year DTC lines used as join targets below.
                        List<CalculationItem> newDTCCalcItems = EnumerableFilter.FilterTable(currentDTCCalcItems, newTaxPeriod.TaxYearID);
                        // Saved new-year DTC items; the join below requires one of them to exist
                        // for the matched group and line.
                        List<DTCItem> newYearDTCItems = data.state.db.DTCItem.Where(x => x.TaxYearID == newTaxPeriod.TaxYearID).ToList();

                        // An accepted item yields a row only when a new-year group with the same
                        // GroupCode, a line with the same DisplayText and an existing new-year DTC
                        // item on that group and line all exist. DTC4_arbitrary is excluded.
                        var mappings3 = from dtc in acceptedDTCItems
                                        join x in newDTCCalcGroups on dtc.CalcGroup.GroupCode equals x.GroupCode
                                        join y in newDTCCalcItems on dtc.CalcItem.DisplayText equals y.DisplayText
                                        join z in newYearDTCItems on x.CalculationGroupID equals z.CalculationGroupID
                                        where x.GroupCode != "DTC4_arbitrary" &&
                                            y.DisplayText == dtc.CalcItem.DisplayText &&
                                            z.CalculationItemID == y.CalculationItemID
                                        select new
                                        {
                                            // The old item's ID travels with the new group and
                                            // line IDs.
                                            dtc.Item.DTCItemID,
                                            NewDTCCalculationGroupID = x.CalculationGroupID,
                                            NewDTCCalculationItemID = (int?)y.CalculationItemID
                                        };
                        
                        // Builds unsaved DTCItems for the new year; there is no income category
                        // field here.
                        var newDTCItems2 = from m in mappings3
                                           select new DTCItem
                                           {
                                               // Group and line IDs come from the match.
                                               CalculationGroupID = m.NewDTCCalculationGroupID,
                                               CalculationItemID = m.NewDTCCalculationItemID,
                                               CreatedByUserID = data.state.lockInfo.UserID,
                                               DateCreated = DateTime.Now,
                                               ModifiedByUserID = data.state.lockInfo.UserID,
                                               DateModified = DateTime.Now,
                                               TaxYearID = (long)newTaxPeriod.TaxYearID
                                           };

                        // Candidates pass through FilterItem with the accepted items before being
                        // added.
                        newDTCItems2 = newDTCItems2.FilterItem(acceptedDTCItems.Select(x => x.Item));

                        // Only candidates with a group ID are added.
                        db.DTCItem.AddRange(newDTCItems2.Where(x => x.CalculationGroupID != null));

                        // Pairs the source period's mappings of ItemType "5" with new DTC items
                        // that have the same group and line.
                        var mappings3MappingCreations = from map in db.WorksheetMapping
                                                        where map.CalculationType == "TP" && (int)map.CalculationID == data.state.taxPeriod.TaxPeriodID
                                                        join item in data.state.db.DTCItem on new { ItemID = map.ItemID, map.ItemType } equals new { ItemID = item.DTCItemID, ItemType = "5" }
                                                        join newItem in newDTCItems2 on new { item.CalculationGroupID, item.CalculationItemID }
                                                                                       equals new { newItem.CalculationGroupID, newItem.CalculationItemID }
                                                        select new
                                                        {
                                                            // The old mapping supplies row, sign and percentage.
                                                            PreviousMapping = map,
                                                            NewItem = newItem,
                                                            NewDTCItem = newItem.DTCItemID
                                                        };

                        // ToDictionary throws ArgumentException when one old mapping matches
                        // several new items.
                        var mappings3Map = mappings3MappingCreations.ToDictionary(x => x.PreviousMapping, y => y.NewItem);

                        // Re-creates each matched DTC mapping against the new period.
                        foreach (var previousMapping in mappings3Map.Keys)
                        {
                            // One timestamp per mapping.
                            DateTime now = DateTime.Now;
                            // ItemID is translated through dtcItemMap; a missing key throws
                            // KeyNotFoundException.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = previousMapping.ItemType, // DTC
                                ItemID = dtcItemMap[previousMapping.ItemID],
                                WorksheetRow = previousMapping.WorksheetRow,
                                SignChange = previousMapping.SignChange,
                                Percentage = previousMapping.Percentage,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID
                            };
                            // Tracked until the final save.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }

                        // Copy accepted CTL Items to Worksheet Mappings
                        var acceptedCTLItems = (from ctl in data.state.ctlItems
                                                select new
                                                {
                                                    // Each accepted CTL item is paired with its current
                                                    // group and line, taken from data.state directly
                                                    // instead of through local variables.
                                                    Item = ctl,
                                                    CalcGroup = EnumerableFilter.FilterItem(data.state.currentCTLCalcGroups, ctl.CalculationGroupID),
                                                    CalcItem = EnumerableFilter.FilterItem(data.state.currentCTLCalcItems, ctl.CalculationItemID),
                                                }).ToList();
                        
                        // Always holds, because ToList never returns null.
                        Debug.Assert(acceptedCTLItems != null, nameof(acceptedCTLItems) + " != null");

                        // Old CTLItemID to new-year CTLItemID, used for mappings of ItemType "3".
                        var ctlItemMap = new Dictionary<long, long>();
                        // Fills ctlItemMap one accepted item at a time.
                        foreach (var ctl in acceptedCTLItems)
                        {
                            // The old CTL item being matched.
                            CTLItem prevCTLItem = ctl.Item;

                            // Reloaded on every pass, holding only saved CTL items whose TaxYearID
                            // is the new period's year.
                            List<CTLItem> newCTLItems = data.state.db.CTLItem.Where(x => x.TaxYearID == newTaxPeriod.TaxYearID).ToList();
                            // Unlike CTC, RTC and DTC, the CTL groups are not filtered by tax year
                            // here.
                            List<CalculationGroup> newCalcGroups = data.state.currentCTLCalcGroups;
                            // The CTL lines are not filtered by tax year either.
                            List<CalculationItem> newCalcItems = data.state.currentCTLCalcItems;

                            // Matches on group ID, line ID and the old item's TaxYearID, within a
                            // list already limited to the new period's tax year.
                            var newCTLItem = newCTLItems.Where(x => x.CalculationGroupID == prevCTLItem.CalculationGroupID
                                                                 && x.CalculationItemID == prevCTLItem.CalculationItemID
                                                                 && x.TaxYearID == prevCTLItem.TaxYearID)
                                                        .FirstOrDefault();
                            // Unmatched items get no map entry.
                            if (newCTLItem != null)
                            {
                                // Add throws ArgumentException on a repeated old CTLItemID.
                                ctlItemMap.Add(prevCTLItem.CTLItemID, newCTLItem.CTLItemID);
                            }
                        }

                        // The let clause queries the database once per accepted item for the new
                        // period's TaxYearID. The join on data.state.ctlItems then keeps a row
                        // only when an entry in that list has the matched group, line and that tax
                        // year. CTL4_arbitrary is excluded.
                        var mappings4 = from ctl in acceptedCTLItems
                                        let TaxYearID = db.TaxPeriod
                                                          .Where(x => x.TaxPeriodID == newTaxPeriod.TaxPeriodID)
                                                          .Select(x => x.TaxYearID)
                                                          .FirstOrDefault()
                                        join x in data.state.currentCTLCalcGroups on ctl.CalcGroup.GroupCode equals x.GroupCode
                                        join y in data.state.currentCTLCalcItems on ctl.CalcItem.DisplayText equals y.DisplayText
                                        join z in data.state.ctlItems on new { ID1 = x.CalculationGroupID, ID2 = (long?)y.CalculationItemID, ID3 = TaxYearID }
                                                                   equals new { ID1 = z.CalculationGroupID, ID2 = z.CalculationItemID, ID3 = z.TaxYearID }
                                        where x.GroupCode != "CTL4_arbitrary"
                                        select new
                                        {
                                            // The old item's ID travels with the matched group and
                                            // line IDs.
                                            ctl.Item.CTLItemID,
                                            NewCTLCalculationGroupID = x.CalculationGroupID,
                                            NewCTLCalculationItemID = (int?)y.CalculationItemID
                                        };


                        // Builds unsaved CTLItems for the new tax year from each row.
                        var newCTLItems2 = from m in mappings4
                                           select new CTLItem
                                           {
                                               // Group and line IDs come from the match.
                                               CalculationGroupID = m.NewCTLCalculationGroupID,
                                               CalculationItemID = m.NewCTLCalculationItemID,
                                               CreatedByUserID = data.state.lockInfo.UserID,
                                               DateCreated = DateTime.Now,
                                               ModifiedByUserID = data.state.lockInfo.UserID,
                                               DateModified = DateTime.Now,
                                               TaxYearID = (long)newTaxPeriod.TaxYearID
                                           };

                        // Candidates pass through FilterItem with the accepted items.
                        newCTLItems2 = newCTLItems2.FilterItem(acceptedCTLItems.Select(x => x.Item));

                        // Only candidates with a group ID are added.
                        db.CTLItem.AddRange(newCTLItems2.Where(x => x.CalculationGroupID != null));

                        // Pairs the source period's mappings of ItemType "3" with new CTL items
                        // that have the same group and line.
                        var mappings4MappingCreations = from map in db.WorksheetMapping
                                                        where map.CalculationType == "TP" && (int)map.CalculationID == data.state.taxPeriod.TaxPeriodID
                                                        join item in data.state.db.CTLItem on new { ItemID = map.ItemID, map.ItemType } equals new { ItemID = item.CTLItemID, ItemType = "3" }
                                                        join newItem in newCTLItems2 on new { item.CalculationGroupID, item.CalculationItemID }
                                                                                       equals new { newItem.CalculationGroupID, newItem.CalculationItemID }
                                                        select new
                                                        {
                                                            // The old mapping supplies row, sign and percentage.
                                                            PreviousMapping = map,
                                                            NewItem = newItem,
                                                            NewCTLItem = newItem.CTLItemID
                                                        };

                        // ToDictionary throws ArgumentException when one old mapping matches
                        // several new items.
                        var mappings4Map = mappings4MappingCreations.ToDictionary(x => x.PreviousMapping, y => y.NewItem);

                        // Re-creates each matched CTL mapping against the new period.
                        foreach (var previousMapping in mappings4Map.Keys)
                        {
                            // One timestamp per mapping.
                            DateTime now = DateTime.Now;
                            // ItemID is translated through ctlItemMap; a missing key throws
                            // KeyNotFoundException.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = previousMapping.ItemType, // CTL
                                ItemID = ctlItemMap[previousMapping.ItemID],
                                WorksheetRow = previousMapping.WorksheetRow,
                                SignChange = previousMapping.SignChange,
                                Percentage = previousMapping.Percentage,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID
                            };
                            // Tracked until the final save.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }

                        // Copy accepted RTL Items to Worksheet Mappings
                        var acceptedRTLItems = (from rtl in data.state.rtlItems
                                                select new
                                                {
                                                    // Each accepted RTL item is paired with its current
                                                    // group and line.
                                                    Item = rtl,
                                                    CalcGroup = EnumerableFilter.FilterItem(data.state.currentRTLCalcGroups, rtl.CalculationGroupID),
                                                    CalcItem = EnumerableFilter.FilterItem(data.state.currentRTLCalcItems, rtl.CalculationItemID),
                                                }).ToList();

                        // Always holds, because ToList never returns null.
                        Debug.Assert(acceptedRTLItems != null, nameof(acceptedRTLItems) + " != null");

                        // Old RTLItemID to new-year RTLItemID, used for mappings of ItemType "4".
                        var rtlItemMap = new Dictionary<long, long>();
                        // Fills rtlItemMap one accepted item at a time.
                        foreach (var rtl in acceptedRTLItems)
                        {
                            // The old RTL item being matched.
                            RTLItem prevRTLItem = rtl.Item;

                            // Reloaded on every pass; it holds saved RTL items of the new period's
                            // year.
                            List<RTLItem> newRTLItems = data.state.db.RTLItem.Where(x => x.TaxYearID == newTaxPeriod.TaxYearID).ToList();
                            // The RTL groups are used without a tax-year filter.
                            List<CalculationGroup> newCalcGroups = data.state.currentRTLCalcGroups;
                            // The RTL lines are used without a tax-year filter.
                            List<CalculationItem> newCalcItems = data.state.currentRTLCalcItems;

                            // Matches on group ID, line ID and the old item's TaxYearID.
                            var newRTLItem = newRTLItems.Where(x => x.CalculationGroupID == prevRTLItem.CalculationGroupID
                                                                 && x.CalculationItemID == prevRTLItem.CalculationItemID
                                                                 && x.TaxYearID == prevRTLItem.TaxYearID)
                                                        .FirstOrDefault();
                            // Unmatched items get no map entry.
                            if (newRTLItem != null)
                            {
                                // Add throws ArgumentException on a repeated old RTLItemID.
                                rtlItemMap.Add(prevRTLItem.RTLItemID, newRTLItem.RTLItemID);
                            }
                        }

                        // Same shape as the CTL query, but the tax year comes straight from
                        // newTaxPeriod instead of a database lookup. A row is kept only when
                        // data.state.rtlItems already has an item with the matched group, line and
                        // new year. RTL2_arbitrary is excluded.
                        var mappings5 = from rtl in acceptedRTLItems
                                        join x in data.state.currentRTLCalcGroups on rtl.CalcGroup.GroupCode equals x.GroupCode
                                        join y in data.state.currentRTLCalcItems on rtl.CalcItem.DisplayText equals y.DisplayText
                                        join z in data.state.rtlItems on new { ID1 = x.CalculationGroupID, ID2 = (long?)y.CalculationItemID, ID3 = newTaxPeriod.TaxYearID }
                                                                   equals new { ID1 = z.CalculationGroupID, ID2 = z.CalculationItemID, ID3 = z.TaxYearID }
                                        where x.GroupCode != "RTL2_arbitrary"
                                        select new
                                        {
                                            // The old item's ID travels with the matched group and
                                            // line IDs.
                                            rtl.Item.RTLItemID,
                                            NewRTLCalculationGroupID = x.CalculationGroupID,
                                            NewRTLCalculationItemID = y.CalculationItemID
                                        };


                        // Builds unsaved RTLItems for the new tax year from each row.
                        var newRTLItems2 = from m in mappings5
                                           select new RTLItem
                                           {
                                               // Group and line IDs come from the match.
                                               CalculationGroupID = m.NewRTLCalculationGroupID,
                                               CalculationItemID = m.NewRTLCalculationItemID,
                                               CreatedByUserID = data.state.lockInfo.UserID,
                                               DateCreated = DateTime.Now,
                                               ModifiedByUserID = data.state.lockInfo.UserID,
                                               DateModified = DateTime.Now,
                                               TaxYearID = (long)newTaxPeriod.TaxYearID
                                           };

                        // Candidates pass through FilterItem with the accepted items.
                        newRTLItems2 = newRTLItems2.FilterItem(acceptedRTLItems.Select(x => x.Item));

                        // Only candidates with a group ID are added.
                        db.RTLItem.AddRange(newRTLItems2.Where(x => x.CalculationGroupID != null));

                        // Pairs the source period's mappings of ItemType "4" with new RTL items
                        // that have the same group and line.
                        var mappings5MappingCreations = from map in db.WorksheetMapping
                                                        where map.CalculationType == "TP" && map.CalculationID == data.state.taxPeriod.TaxPeriodID
                                                        join item in data.state.db.RTLItem on new { ItemID = map.ItemID, map.ItemType } equals new { ItemID = item.RTLItemID, ItemType = "4" }
                                                        join newItem in newRTLItems2 on new { item.CalculationGroupID, item.CalculationItemID }
                                                                                       equals new { newItem.CalculationGroupID, newItem.CalculationItemID }
                                                        select new
                                                        {
                                                            // The old mapping supplies row, sign and percentage.
                                                            PreviousMapping = map,
                                                            NewItem = newItem,
                                                            NewRTLItem = newItem.RTLItemID
                                                        };

                        // ToDictionary throws ArgumentException when one old mapping matches
                        // several new items.
                        var mappings5Map = mappings5MappingCreations.ToDictionary(x => x.PreviousMapping, y => y.NewItem);

                        // Re-creates each matched RTL mapping against the new period.
                        foreach (var previousMapping in mappings5Map.Keys)
                        {
                            // One timestamp per mapping.
                            DateTime now = DateTime.Now;
                            // ItemID is translated through rtlItemMap; a missing key throws
                            // KeyNotFoundException.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = previousMapping.ItemType, // RTL
                                ItemID = rtlItemMap[previousMapping.ItemID],
                                WorksheetRow = previousMapping.WorksheetRow,
                                SignChange = previousMapping.SignChange,
                                Percentage = previousMapping.Percentage,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID
                            };
                            // Tracked until the final save.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }

                        // Copy accepted DISBS Items to Worksheet Mappings
                        DISBSHeader currentDISBS = data.state.disbsHeaders.Where(x => x.TaxYearID == newTaxPeriod.TaxYearID && x.IsActive).First();
                        // currentDISBS, picked just above, is the first active DISBS header of the
                        // new tax year; First throws InvalidOperationException when there is none.
                        // This map links an old DISBSID to the matching DISBSID under that header.
                        var disbsItemMap = new Dictionary<long, long>();

                        // Builds disbsItemMap one DISBS view at a time.
                        foreach (DISBSView disbsView in data.state.disbsItems)
                        {
                            // The filter restricts the bound query to the new year's active
                            // header.
                            Filter filter = new Filter("DISBSHeaderID", currentDISBS.DISBSHeaderID);
                            // The grouped views under the current header are fetched again on
                            // every pass of the loop.
                            var disbsGroupedViews = data.state.db.ProcessBind("GetDISBSViewWithoutAMT", filter).PageContent<DISBSView>();
                            // A view matches when FilterItem finds one with the same DISBSID among
                            // the current header's views.
                            DISBSView matchingView = EnumerableFilter.FilterItem(disbsGroupedViews, disbsView.DISBSID);

                            // Views with no counterpart get no map entry.
                            if (matchingView != null)
                            {
                                // Add throws ArgumentException when the same DISBSID appears twice
                                // in data.state.disbsItems.
                                disbsItemMap.Add(disbsView.DISBSID, matchingView.DISBSID);
                            }
                        }

                        // A view takes part only when its header belongs to the new period's tax
                        // year. It is then joined back to entries of data.state.disbsItems under
                        // that header that have the same group and line, with null groups dropped.
                        var mappings9 = from disbsView in data.state.disbsItems
                                        let TaxYearID = db.TaxPeriod
                                                          .Where(x => x.TaxPeriodID == newTaxPeriod.TaxPeriodID)
                                                          .Select(x => x.TaxYearID)
                                                          .FirstOrDefault()
                                        join thisDISBSHeader in data.state.disbsHeaders on new { HeaderID = disbsView.DISBSHeaderID, YearID = TaxYearID }
                                                                                 equals new { HeaderID = thisDISBSHeader.DISBSHeaderID, YearID = thisDISBSHeader.TaxYearID }
                                        join x in data.state.disbsItems on new { ID1 = thisDISBSHeader.DISBSHeaderID, ID2 = disbsView.CalculationGroupID, ID3 = disbsView.CalculationItemID }
                                                                    equals new { ID1 = x.DISBSHeaderID, ID2 = x.CalculationGroupID, ID3 = x.CalculationItemID }
                                        where x.CalculationGroupID != null && disbsView.CalculationGroupID == x.CalculationGroupID && disbsView.CalculationItemID == x.CalculationItemID
                                        select new
                                        {
                                            // Pairs the view's DISBSID with the DISBSID of the
                                            // matched entry.
                                            DISBSID = disbsView.DISBSID,
                                            NewDISBSID = x.DISBSID
                                        };


                        // Builds unsaved DISBSItems under the new year's active header, with
                        // AlignToParentSign set to false.
                        var newDISBSItems = from m in mappings9
                                            select new DISBSItem
                                            {
                                                // Every new item hangs off currentDISBS, whatever
                                                // header the source view had.
                                                DISBSHeaderID = currentDISBS.DISBSHeaderID,
                                                DISBSID = m.NewDISBSID,
                                                AlignToParentSign = false,
                                                CreatedByUserID = data.state.lockInfo.UserID,
                                                DateCreated = DateTime.Now,
                                                ModifiedByUserID = data.state.lockInfo.UserID,
                                                DateModified = DateTime.Now
                                            };

                        // Candidates pass through FilterItem with the DISBS views.
                        newDISBSItems = newDISBSItems.FilterItem(data.state.disbsItems);

                        // Each candidate is added individually; unlike the other item kinds, there
                        // is no null filter.
                        foreach (DISBSItem disbsItem in newDISBSItems)
                        {
                            // Tracked until the final save.
                            data.state.db.DISBSItem.Add(disbsItem);
                        }

                        // Pairs the source period's mappings of ItemType "8" with new DISBS items
                        // that have the same DISBSID and header.
                        var mappings14MappingCreations = from map in db.WorksheetMapping
                                                         where map.CalculationType == "TP" && map.CalculationID == data.state.taxPeriod.TaxPeriodID
                                                         join item in data.state.db.DISBSItem on new { ItemID = map.ItemID, map.ItemType } equals new { ItemID = item.DISBSItemID, ItemType = "8" }
                                                         join newItem in newDISBSItems on new { item.DISBSID, item.DISBSHeaderID }
                                                                                       equals new { newItem.DISBSID, newItem.DISBSHeaderID }
                                                         select new
                                                         {
                                                             // The old mapping supplies row, sign and percentage.
                                                             PreviousMapping = map,
                                                             NewItem = newItem,
                                                             NewDISBSItem = newItem.DISBSItemID
                                                         };

                        // ToDictionary throws ArgumentException when one old mapping matches
                        // several new items.
                        var mappings6Map = mappings14MappingCreations.ToDictionary(x => x.PreviousMapping, y => y.NewItem);

                        // Re-creates each matched DISBS mapping against the new period.
                        foreach (var previousMapping in mappings6Map.Keys)
                        {
                            // One timestamp per mapping.
                            DateTime now = DateTime.Now;
                            // ItemID is translated through disbsItemMap; a missing key throws
                            // KeyNotFoundException.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = previousMapping.ItemType,
                                ItemID = disbsItemMap[previousMapping.ItemID],
                                WorksheetRow = previousMapping.WorksheetRow,
                                SignChange = previousMapping.SignChange,
                                Percentage = previousMapping.Percentage,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID
                            };
                            // Tracked until the final save.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }

                        // Copy accepted GLR Items to Worksheet Mappings
                        var acceptedGLRItems = (from glr in data.state.glrItems
                                                select new
                                                {
                                                    // GLR items are wrapped without any group or line
                                                    // lookup, because they are matched by account number
                                                    // and description.
                                                    Item = glr
                                                }).ToList();

                        // A GLR item pairs with an entry in data.state.glrItems that has the same
                        // AccountNumber and Description and whose TaxYearID is the new period's,
                        // looked up from the database per item. Entries with a null description or
                        // account are dropped, and so are items whose CalcType is "NT".
                        var mappings10 = from glr in acceptedGLRItems
                                         let TaxYearID = db.TaxPeriod
                                                           .Where(x => x.TaxPeriodID == newTaxPeriod.TaxPeriodID)
                                                           .Select(x => x.TaxYearID)
                                                           .FirstOrDefault()
                                         join x in data.state.glrItems on new { ID1 = glr.Item.AccountNumber, ID2 = glr.Item.Description, ID3 = TaxYearID }
                                                                     equals new { ID1 = x.AccountNumber, ID2 = x.Description, ID3 = x.TaxYearID }
                                         where x.Description != null && x.AccountNumber != null && glr.Item.CalcType != "NT"
                                         select new
                                         {
                                             // Pairs the old GLRItemID with the matched new one.
                                             glr.Item.GLRItemID,
                                             NewGLR = x.GLRItemID
                                         };

                        // Keyed by the old GLRItemID; ToDictionary throws ArgumentException when
                        // one old item matches several entries.
                        var glrItemMap = mappings10.ToDictionary(x => x.GLRItemID, y => y.NewGLR);

                        // Unlike the other item kinds, GLR mappings are not copied from the source
                        // period's worksheet mappings. One new mapping is created for each matched
                        // pair.
                        foreach (var previousMapping in mappings10)
                        {
                            // Each GLR mapping is created with ItemType "1", WorksheetRow 0, no
                            // sign change and a 0 percentage instead of values copied from the
                            // source period. ItemID is the matched new GLRItemID.
                            WorksheetMapping worksheetMapping = new WorksheetMapping
                            {
                                ItemType = "1",
                                ItemID = glrItemMap[previousMapping.GLRItemID],
                                WorksheetRow = 0,
                                SignChange = false,
                                Percentage = 0m,
                                CreatedByUserID = data.state.lockInfo.UserID,
                                DateCreated = DateTime.Now,
                                ModifiedByUserID = data.state.lockInfo.UserID,
                                DateModified = DateTime.Now,
                                CalculationType = "TP",
                                CalculationID = newTaxPeriod.TaxPeriodID
                            };
                            // Tracked until the final save.
                            db.WorksheetMapping.Add(worksheetMapping);
                        }
                    }
                }

                // Writes everything still tracked: the new items and worksheet mappings of every
                // section, plus any DISBS items, in one SaveChanges call before the context is
                // disposed.
                db.SaveChanges();
            }
        }
    }
}
