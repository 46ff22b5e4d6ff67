/*
 * Builds the ITL grid for one engagement as a JSON row list, stores it in the shared dictionary
 * under ITLState and returns it. GetITLLists opens one TaxPergamum context and loads the
 * engagement, its company, periods, calculation steps and the CGI_001 calculation groups. It
 * resolves the caller's roles and secured actions, then derives a reference date from which six
 * tax years are calculated. It sets Period_All.ITL to false, saves and returns an empty string
 * when no date is found, when too few tax years come back, when some tax year lacks ITL data, or
 * when the tax year list cannot be brought to seven entries. Otherwise it writes a currency row,
 * then a header row for each group and one row per calculation item, each carrying cross totals,
 * per-year totals and LocalData for annotations, validation and add/delete rights. Every return
 * path inside the context clears Period_All.ITL and calls SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using App = System.Windows.Forms.Application;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Logic;
using RenveFen.Data.Helpers;
using Serilog;
using Serilog.Configuration;
using MoreLinq;
using User = RenveFen.Framework.Model.Entities.User;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using System.Data.Entity;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// Reads its inputs from dictionary by fixed keys: every indexer read throws if its key is
        /// absent, and the (int) and (bool) casts throw when the value is null or of another type,
        /// while Engagement.DebtDate may hold null. When roles is null, roles and securedActions
        /// are both recomputed from the LoggedInUserID user, replacing any securedActions passed
        /// in. When roles is given, securedActions is used as passed. The method also writes
        /// ITLState and Period_All.ITL back into the dictionary.
        /// </summary>
        public static string GetITLLists(
            Dictionary<string, object> dictionary,
            int engId,
            List<string>? roles = null,
            HashSet<string>? securedActions = null)
        {
            // ch supplies the ITL extraction and tax year helpers used below. rl accumulates every
            // grid row and is serialized at the end. cl is used only to turn column names such as
            // Totals, Item or a tax year description into column indexes.
            CheckHelper ch = new CheckHelper(new TraceLogic());
            RowList rl = new RowList();
            CellList cl = new CellList();
            string output;
            TaxPergamum tp;
            // The context stays open for the whole method, so all queries and SaveChanges calls
            // share it, and it is disposed on every return inside the block.
            using (tp = new TaxPergamum())
            {
                Engagement engagement = 
                    EnumerableFilter.FilterItem(tp.Engagements, engId).Flattener();
                // True once any Client approval exists for the engagement. It becomes
                // nextCalcLocked below, which feeds the flag passed to name cells and turns off
                // add and delete on ITL_H rows.
                bool finalApproved = 
                    EnumerableFilter.FilterByApprovalType(tp.EngagementApprovals, 
                    "Client", null, null, engId).Count > 0;
                Company company =
                    EnumerableFilter.FilterItem(tp.Companies, engagement.CompanyID).Flattener();
                List<Period> periods = EnumerableFilter.FilterByObject(tp.Periods, "FEngagement", engId).ToList();
                // Steps are taken from the whole table, not only this engagement. Only those that
                // are neither final nor excluded and have a null or empty ExclusionID are kept.
                // They serve solely as a fallback source of the reference date.
                List<CalculationStep> calcSteps = tp.CalculationSteps.Where(cs => 
                    cs.CalculationStatusID != "CalcFinal"
                    && cs.CalculationStatusID != "CalcExcluded"
                    && (cs.ExclusionID == null || cs.ExclusionID == "")).ToList();
                List<CompanyJournal> companyJournals = 
                    EnumerableFilter.FilterByObject(tp.CompanyJournals, "FCompany", company.CompanyID).ToList();
                // Only groups of workflow CGI_001 are listed. The loop below emits rows in the
                // order this list holds them, after any ITL_L removal.
                List<CalculationGroup> calcGroups = 
                    tp.CalculationGroups.Where(r => r.ListWorkflowID == "CGI_001").ToList();
                List<TaxYear> taxYearList = new List<TaxYear>();
                // DebtDate is the preferred reference date. The two period IDs are also read here,
                // and their casts throw unless both keys hold ints.
                DateTime? dt = (DateTime?) dictionary["Engagement.DebtDate"];
                int majorClientPeriodID = (int) dictionary["Engagement.MajorClientPeriodID"];
                int defaultPeriodID = (int) dictionary["Engagement.DefaultPeriodID"];
                List<ComponentViewFrag> componentViews =
                        EnumerableFilter.FilterByObject(tp.ComponentViews, "FEngagement", engagement.EngagementID).Flattener();
                // Without supplied roles, the user named by LoggedInUserID is looked up. Their
                // group assignments give group IDs, the groups' Code values become the role list,
                // and KeyCenter derives the secured actions from those roles.
                if (roles == null)
                {
                    User currentUser =
                        EnumerableFilter.FilterItem(tp.Users, dictionary["LoggedInUserID"]).Flattener();
                    List<int> userGroupIDs = EnumerableFilter
                        .FilterIntByObject(tp.UserGroupAssignments, 
                            "FUser", currentUser.UserID).ToList();
                    roles = EnumerableFilter.FilterByObject(tp.UserGroups, 
                        userGroupIDs).Select(ug => ug.Code).ToList();
                    securedActions = KeyCenter.GetSecuredActions(roles);
                }
                // Rows count as editable only when the engagement flag is set and
                // KeyCenter.InternalUser also returns true for these secured actions and the
                // User_All.Names value. A false engagement flag skips that check.
                bool editable = (bool) dictionary["Engagement.Editable"];
                if (editable)
                {
                    editable = KeyCenter.InternalUser(
                        securedActions,
                        (string?) dictionary["User_All.Names"],
                        dictionary);
                }
                // With this secured action, the journal list is narrowed to JN_14 group entries
                // whose ID matches the unadjusted income journal CheckHelper reports for the
                // company. ITL_K rows later look up JN_14 in this list.
                if (securedActions.Contains("Checklist.View.CompanyJournal"))
                {
                    companyJournals = companyJournals.Where(r => 
                        r.CompanyJournalGroupID == "JN_14" 
                        && r.CompanyJournalID 
                        == ch.GetTaxYearUnadjIncomeCompanyJournal(company.CompanyID, roles, tp)
                        ).ToList();
                }
                // With no periods for the engagement, the DebtDate is discarded, so the date is
                // taken from the calculation steps instead.
                if (periods.Count == 0)
                {
                    dt = null;
                }
                CalculationStep? firstCalcStep = null;
                if (dt == null)
                {
                    // The fallback date is the earliest PeriodEndDate among the filtered steps. If
                    // there are no steps, dt stays null and the method leaves through the else
                    // branch below with an empty result.
                    firstCalcStep = calcSteps.Where(r => 
                    r.CalculationStatusID != "CalcExcluded").OrderBy(
                       r => r.PeriodEndDate).FirstOrDefault();
                    if (firstCalcStep != null)
                    {
                        dt = firstCalcStep.PeriodEndDate;
                    }
                }
                // The OR clause drops a component only when UDF1 is SP and UDF2 is POWER together;
                // for example, UDF1 SP with UDF2 OTHER is kept. Components tagged D, with an empty
                // IntegrationID or IntegrationIndicatorID, or belonging to another company are
                // also dropped.
                List<CompanyComp> companyComps = tp.CompanyComps.Where(r =>
                        r.IntegrationID != ""
                        && r.IntegrationIndicatorID != ""
                        && (r.UDF1 != "SP" || r.UDF2 != "POWER") && r.AuditTag != "D" && r.FCompany == company.CompanyID).ToList();
                List<TaxYear> taxYearClosedList = new List<TaxYear>();
                if (dt != null)
                {
                    // Six tax years are derived from the reference date. Each one is added to the
                    // closed list when KeyCenter.HasClosed reports its end date as closed for this
                    // company.
                    taxYearList = Calculate.GetTaxYears((DateTime) dt, 6);
                    foreach (TaxYear taxYear in taxYearList)
                    {
                        DateTime passedDate = (DateTime)taxYear.EndDate;
                        if (KeyCenter.HasClosed(dictionary, securedActions, passedDate, company, tp))
                        {
                            taxYearClosedList.Add(taxYear);
                        }
                    }
                }
                else
                {
                    // No reference date means no tax years to show: the ITL flag is cleared,
                    // pending changes are saved and an empty string is returned without writing
                    // ITLState.
                    dictionary["Period_All.ITL"] = false;
                    tp.SaveChanges();
                    return "";
                }
                // Fewer than six tax years also yields an empty result. A list of exactly six
                // passes here, but once ITL items exist, the seven-entry check further down sends
                // it to the empty result too.
                if (taxYearList.Count < 6)
                {
                    dictionary["Period_All.ITL"] = false;
                    tp.SaveChanges();
                    return "";
                }
                // Assumes calcGroups contains a group coded ITL_L; if FirstOrDefault finds none,
                // reading CalculationGroupID throws.
                var itlLGroupID = calcGroups.Flats().FirstOrDefault(q => q.GroupCode == "ITL_L").CalculationGroupID;
                List<CalculationGroup> calcGroupsToRemove = new List<CalculationGroup>();
                // When the first tax year is not a stub, every ITL_L group is taken out of the
                // list, so no ITL_L header or item rows are written. The removal happens in a
                // second loop because removing inside the foreach over calcGroups would invalidate
                // its enumerator.
                if (taxYearList[0].Description != "Stub")
                {
                    foreach (CalculationGroup cg in calcGroups)
                    {
                        if (cg.GroupCode == "ITL_L")
                        {
                            calcGroupsToRemove.Add(cg);
                        }
                    }
                }
                foreach (CalculationGroup cg in calcGroupsToRemove)
                {
                    calcGroups.Remove(cg);
                }
                // Items are taken by ID range from ITL_A to ITL_L. The ITL_L group ID is read
                // before that group may be removed from the list.
                List<CalculationItem> calcItemList = tp.CalculationItems.Where(r => 
                    r.CalculationGroupID >= calcGroups.Flats().FirstOrDefault(q => q.GroupCode == "ITL_A").CalculationGroupID
                    && r.CalculationGroupID <= itlLGroupID).ToList();
                decimal bta;
                TaxCalculation? tc;
                bool permEditOnly;
                // ExtractITL returns the current ITL items for the tax years. A true permEditOnly
                // later turns off add and delete on ITL_H rows through addDeleteAllowed.
                List<ITLItem> thisITLItems = ch.ExtractITL(tp, taxYearList, company, securedActions, out bta, out tc, out permEditOnly);
                // With no ITL items the group loop is skipped entirely, and an empty RowList is
                // serialized and returned.
                if (thisITLItems != null && thisITLItems.Count > 0)
                {
                    // taxYearListOriginal refers to the same List as taxYearList. The trimming
                    // below therefore also shortens taxYearList, which later supplies the currency
                    // and per-year columns.
                    List<TaxYear> taxYearListOriginal = taxYearList;
                    // Every tax year must carry ITL data; if GetTaxYearsWithITL drops any, the
                    // result is empty. Its ppTotals output, keyed by tax year ID, later fills the
                    // ITL_H header row.
                    List<TaxYear> filteredTaxYearList = ch.GetTaxYearsWithITL(securedActions,
                        taxYearList, dictionary, thisITLItems, out Dictionary<int, decimal> ppTotals);
                    if (filteredTaxYearList.Count != taxYearList.Count)
                    {
                        dictionary["Period_All.ITL"] = false;
                        tp.SaveChanges();
                        return "";
                    }
                    List<ITLItem> historyITLItems = new List<ITLItem>();
                    // Keeps the first year and the last six. With nine years, i runs 2 then 1,
                    // removing the original entries at indexes 2 and 1 and leaving indexes 0 and 3
                    // to 8, seven in all. Removing from the higher index first keeps the lower
                    // index pointing at the intended entry.
                    if (taxYearListOriginal.Count > 7)
                    {
                        for (int i = taxYearListOriginal.Count - 7; i > 0; i--)
                        {
                            taxYearListOriginal.RemoveAt(i);
                        }
                    }
                    // History is built only for exactly seven years; shorter lists end with the
                    // empty result in the else branch.
                    if (taxYearListOriginal.Count == 7)
                    {
                        // defaultID stays 0 unless two things hold. Either a TaxYearRollForward
                        // view with Copy is configured or the SprinkleAndPower lookup succeeds,
                        // and an unfrozen CC_IncomeStatement entry exists for the engagement. In
                        // that case its EngagementCollectionID1 is passed to the history
                        // extraction.
                        int defaultID = 0;
                        ComponentView? componentView = EnumerableFilter.FilterByComponent(componentViews, 
                            "TaxYearRollForward", new List<string>() { "Copy" });
                        if (componentView != null 
                            || (securedActions != null && securedActions.TrySgetValue("Checklist.View.SprinkleAndPower", out string? _)))
                        {
                            ThidList? thid = tp.Thids.FirstOrDefault(r => 
                                r.FEngagement == engId 
                                && r.EngagementCollectionID == "CC_IncomeStatement" 
                                && r.FreezeDate == null);
                            if (thid != null)
                            {
                                defaultID = thid.EngagementCollectionID1;
                            }
                        }
                        // The history extraction receives the groups after any ITL_L removal. It
                        // reports how many tax year ends it found, and EqualizeTaxYearHistory uses
                        // that count to rebuild taxYearListOriginal.
                        historyITLItems = ch.ExtractITLHistory(tp, taxYearListOriginal, 
                            company, engagement, defaultID, 
                            securedActions, calcGroups, out TaxYearCount trueTaxYearEndCount, permEditOnly);
                        taxYearListOriginal = ch.EqualizeTaxYearHistory(taxYearListOriginal, trueTaxYearEndCount);
                    }
                    else
                    {
                        dictionary["Period_All.ITL"] = false;
                        tp.SaveChanges();
                        return "";
                    }
                    List<ITLItem> allITLItems = EnumerableFilter.FilterByTaxYearList(thisITLItems, taxYearList).Concat(historyITLItems).ToList();
                    IQueryable<CalcReviewComment> crc;
                    // Review comments come from the Milestone_019 comment head by default. When
                    // the dictionary already holds CalcReviewComment_All.FilterCompCalcGroup, they
                    // come instead from comments whose FCompCalcGroup is in that list. The value
                    // is expected to be a List<int>, since the as cast yields null for any other
                    // type.
                    if (!dictionary.TrySgetValue("CalcReviewComment_All.FilterCompCalcGroup", out object? crco))
                    {
                        CalcReviewCommentHead crch = 
                            KeyCenter.GetCalcReviewComments(tp, dictionary, milestoneID: "Milestone_019");
                        crc = tp.CalcReviewComments.Where(q =>
                            q.FCalcReviewCommentHead == crch.CalcReviewCommentHeadID);
                    }
                    else
                    {
                        List<int>? crclo = crco as List<int>;
                        crc = tp.CalcReviewComments.Where(q =>
                            crclo.Contains((int)q.FCompCalcGroup!));
                    }
                    // Only comments for the PaperAdjustments defect are kept; each group and item
                    // row looks up its own comment in this list.
                    List<CalcReviewComment> reviewComments = 
                        EnumerableFilter.FilterByDefect(crc, "PaperAdjustments").ToList();
                    // The engagement's journal items decide whether ITL_K gets a zoom icon for
                    // viewing journal entries.
                    List<TaxJournalItem> journalItems =
                        EnumerableFilter.FilterByObject(tp.TaxJournalItems, "FEngagement", engId).ToList();
                    // captureOnly and nextCalcLocked, together with editable, decide the flag
                    // passed to each name cell. addDeleteAllowed is the inverse of permEditOnly.
                    bool captureOnly = roles.Contains("Preparer (Capture Only)");
                    bool nextCalcLocked = finalApproved;
                    bool addDeleteAllowed = !permEditOnly;
                    Company lc = company;
                    bool wroteCurrencies = false;
                    int currentRow = 0;
                    CellList cellList = new CellList();
                    // Rows are numbered by currentRow in the order they are emitted. The first
                    // group is preceded by the currency row and each later group by a blank spacer
                    // row. For groups A, B and C, that gives currency, A rows, blank, B rows,
                    // blank, C rows.
                    foreach (CalculationGroup calcGroup in calcGroups)
                    {
                        if (wroteCurrencies)
                        {
                            CreateHelper.AddRow(rl, currentRow++, null, true, null, null, null,
                                null, null, null, null, null, null);
                        }
                        else
                        {
                            cellList = new CellList();
                            CreateHelper.AddCell<string>(cellList, cl.ColumnIndex("Totals"), lc.CurrencyCode,
                                StyleName.Currency, null, null, null, null, true, null, null, null, null);
                            // Adds one currency cell per tax year, in the column named after the
                            // year's Description, alongside the one in Totals.
                            taxYearList.ForEach(taxYear => CreateHelper.AddCell<string>(cellList,
                                cl.ColumnIndex(taxYear.Description), lc.CurrencyCode,
                                StyleName.Currency, null, null, null, null, true, null, null, null, null));
                            CreateHelper.AddRow(rl, currentRow++, null, true, true, true, null,
                                null, null, null, null, cellList, null);
                            wroteCurrencies = true;
                        }
                        bool addGroupHeaders = false;
                        int addGroupHeaderRow = 0;
                        bool addTaxYears = false;
                        // Every group except ITL_H starts a fresh header cell list with its
                        // display text; ITL_H builds its header after its items instead.
                        if (calcGroup.GroupCode != "ITL_H")
                        {
                            cellList = new CellList();
                            CreateHelper.AddCell(cellList, cl.ColumnIndex("Item"), calcGroup.DisplayText,
                                StyleName.Heading, null, null, CellType.Text, calcGroup.CalculationGroupID,
                                !editable || nextCalcLocked || captureOnly, null, null, null, null, null);
                        }
                        IOrderedEnumerable<CalculationItem> calcItems = 
                                EnumerableFilter.FilterByGroup(calcItemList, calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);
                        // For ITL_H with items, currentRow is advanced here to reserve a row index
                        // for its header. If currentRow is 12, the header is later written at 12
                        // and the first item at 13. ITL_C is flagged to show tax years even
                        // without items.
                        if (calcItems.Any())
                        {
                            addTaxYears = true;
                            if (calcGroup.GroupCode == "ITL_H")
                            {
                                addGroupHeaderRow = currentRow++;
                            }
                        }
                        else if (calcGroup.GroupCode == "ITL_C")
                        {
                            addTaxYears = true;
                        }
                        else
                        {
                            // Groups without items carry their figures on the header row itself.
                            // These are an optional journal zoom icon for ITL_K, a review comment
                            // icon, the cross total and one total per tax year.
                            if (calcGroup.GroupCode == "ITL_K" &&
                                EnumerableFilter.FilterByCalculationGroup(
                                    journalItems, calcGroup.CalculationGroupID).Count > 0)
                            {
                                CreateHelper.AddCell(cellList, cl.ColumnIndex("SpacerJournalDetails"), "zoom",
                                    null, null, null, CellType.Spacer, calcGroup.CalculationGroupID, true,
                                    "Click icon to view journal entries", null, null, null, null);
                            }
                            addGroupHeaders = false;
                            CalcReviewComment reviewComment = EnumerableFilter.FilterByGroup(reviewComments, calcGroup.CalculationGroupID);
                            // A returned comment with CreatedByUserID 0 counts as no comment.
                            // Otherwise the icon is comments or comments_closed depending on
                            // IsClosed, and addGroupHeaders marks the row as commented.
                            if (reviewComment.CreatedByUserID != 0)
                            {
                                addGroupHeaders = true;
                                string image = "comments";
                                if (reviewComment.IsClosed) { image = "comments_closed"; }
                                CreateHelper.AddCell(cellList, cl.ColumnIndex("SpacerReviewComment"), image,
                                    null, null, null, CellType.Comments, calcGroup.CalculationGroupID, true,
                                    null, null, null, null, null);
                            }
                            decimal crossTotal = EnumerableFilter.FilterITLItemTotal(
                                thisITLItems, calcGroup.CalculationGroupID, null);
                            CreateHelper.AddCell(cellList, cl.ColumnIndex("Totals"), crossTotal, StyleName.Total,
                                null, null, CellType.Total, null, true, null, null, null, null, "CrossTotal");
                            // index runs 0, -1, -2 and so on, so only the first value takes the D2
                            // branch. The columns are ZZZCol00, ZZZCol-1, ZZZCol-2, in the order
                            // FilterHistoryByGroup yields the totals.
                            int index = 0;
                            EnumerableFilter.FilterHistoryByGroup(thisITLItems,
                                taxYearList, calcGroup.CalculationGroupID).ForEach(mik =>
                            {
                                string columnName = index < 0 ? $"ZZZCol{index}" : $"ZZZCol{index.ToString("D2")}";
                                CreateHelper.AddCell(cellList, cl.ColumnIndex(columnName), mik.Total, StyleName.Total,
                                    null, null, CellType.Total, null, true, null, null, null, null, null);
                                index--;
                            });
                        }
                        // Reviewer, Approver and External Reviewer roles may always add review
                        // comments. Preparer and Preparer (Capture Only) may do so only where a
                        // comment already exists. For groups with items, addGroupHeaders stays
                        // false at this point.
                        if (calcGroup.GroupCode != "ITL_H")
                        {
                            bool addReviewComments = false;
                            if (roles.Contains("Reviewer") ||
                                roles.Contains("Approver") ||
                                roles.Contains("Approver") ||
                                roles.Contains("External Reviewer"))
                            {
                                addReviewComments = true;
                            }
                            else if (roles.Contains("Preparer (Capture Only)") ||
                                roles.Contains("Preparer"))
                            {
                                if (addGroupHeaders)
                                {
                                    addReviewComments = true;
                                }
                            }
                            Annotation annotation = new Annotation()
                            {
                                ReviewComments = addGroupHeaders,
                                AddReviewComments = addReviewComments,
                            };
                            // The row's LocalData carries a copy of the group made by
                            // InitHelper.CopyFrom. ITL_K rows also carry a copy of the JN_14
                            // journal from the narrowed journal list.
                            RenveFen.Data.CalculationGroup groupRowLocal = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
                            RenveFen.Data.CompanyJournal? companyJournal = null;
                            if(groupRowLocal.Code == "ITL_K")
                            {
                                CompanyJournal jn_14 = EnumerableFilter.FilterItem(companyJournals, "JN_14");
                                companyJournal = InitHelper.CopyFrom(new RenveFen.Data.CompanyJournal(), jn_14);
                            }
                            // Validation is skipped for ITL_A, ITL_B, ITL_C and ITL_I; other
                            // groups are checked against their EnforceSign and NegativeNumbers
                            // settings.
                            Validate validate = new Validate()
                            {
                                Skip = calcGroup.GroupCode == "ITL_A" ||
                                       calcGroup.GroupCode == "ITL_B" ||
                                       calcGroup.GroupCode == "ITL_C" ||
                                       calcGroup.GroupCode == "ITL_I",
                                EnforceSign = calcGroup.EnforceSign,
                                NegativeNumbers = calcGroup.NegativeNumbers,
                            };
                            LocalData ld = new LocalData(annotation, groupRowLocal, companyJournal, validate);
                            // Header rows pass addTaxYears, which is true when the group has items
                            // or is ITL_C.
                            CreateHelper.AddRow(rl, currentRow++, null, addTaxYears, null, true,
                                calcGroup.CalculationGroupID, calcGroup.GroupCode, null, null, null, cellList, null, ld);
                        }
                        if (calcItems.Any())
                        {
                            LocalData ld = new LocalData();
                            // aId numbers the items 1, 2, 3 and so on in Sequence order; the ITL_H
                            // delete rule below depends on it.
                            int aId = 0;
                            foreach (CalculationItem calcItem in calcItems)
                            {
                                aId += 1;
                                cellList = new CellList();
                                // ITL_C item names always get true for that flag, while other
                                // groups use the editable, locked and capture-only rule.
                                if (calcGroup.GroupCode == "ITL_C")
                                {
                                    CreateHelper.AddCell(cellList, cl.ColumnIndex("Item"), calcItem.DisplayText,
                                        null, null, null, CellType.Sort, calcItem.CalculationItemID, true,
                                        null, null, null, null, null);
                                }
                                else
                                {
                                    CreateHelper.AddCell(cellList, cl.ColumnIndex("Item"), calcItem.DisplayText,
                                        null, null, null, CellType.Sort, calcItem.CalculationItemID,
                                        !editable || nextCalcLocked || captureOnly, null, null, null, null, null);
                                }
                                bool addReviewComments = false;
                                // Each item row looks up its own comment by group and item. The
                                // role rules match the header row, with the item-level comment
                                // deciding access for preparers.
                                var reviewComment = EnumerableFilter.FilterByItem(reviewComments, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                if (reviewComment.CreatedByUserID != 0)
                                {
                                    addReviewComments = true;
                                    string image = "comments";
                                    if (reviewComment.IsClosed) { image = "comments_closed"; }
                                    CreateHelper.AddCell(cellList, cl.ColumnIndex("SpacerReviewComment"), image,
                                        null, null, null, CellType.Comments, calcItem.CalculationItemID, true,
                                        null, null, null, null, null);
                                }
                                decimal crossTotal = EnumerableFilter.FilterITLItemTotal(
                                    thisITLItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                CreateHelper.AddCell(cellList, cl.ColumnIndex("Totals"), crossTotal, StyleName.Total,
                                    null, null, CellType.Total, null, true, null, null, null, null, "CrossTotal");
                                int index = 0;
                                EnumerableFilter.FilterHistoryByGroupAndItem(thisITLItems,
                                    taxYearList, calcGroup.CalculationGroupID, calcItem.CalculationItemID).ForEach(mik =>
                                {
                                    string columnName = index < 0 ? $"ZZZCol{index}" : $"ZZZCol{index.ToString("D2")}";
                                    CreateHelper.AddCell(cellList, cl.ColumnIndex(columnName), mik.Total, StyleName.Total,
                                        null, null, CellType.Total, null, true, null, null, null, null, null);
                                    index--;
                                });
                                bool addRow = false;
                                if (roles.Contains("Reviewer") ||
                                    roles.Contains("Approver") ||
                                    roles.Contains("Approver") ||
                                    roles.Contains("External Reviewer"))
                                {
                                    addRow = true;
                                }
                                else if (roles.Contains("Preparer (Capture Only)") ||
                                    roles.Contains("Preparer"))
                                {
                                    if (addReviewComments)
                                    {
                                        addRow = true;
                                    }
                                }
                                Annotation annotation = new Annotation()
                                {
                                    ReviewComments = addReviewComments,
                                    AddReviewComments = addRow,
                                };
                                RenveFen.Data.CalculationGroup groupRow = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
                                RenveFen.Data.CalculationItem itemRow = InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem);
                                RenveFen.Data.CompanyJournal? companyJournal = null;
                                if(groupRow.Code == "ITL_K")
                                {
                                    CompanyJournal jn_14 = EnumerableFilter.FilterItem(companyJournals, "JN_14");
                                    companyJournal = InitHelper.CopyFrom(new RenveFen.Data.CompanyJournal(), jn_14);
                                }
                                Validate validate = new Validate()
                                {
                                    Skip = calcGroup.GroupCode == "ITL_A" ||
                                           calcGroup.GroupCode == "ITL_B" ||
                                           calcGroup.GroupCode == "ITL_C" ||
                                           calcGroup.GroupCode == "ITL_I",
                                    EnforceSign = calcGroup.EnforceSign,
                                    NegativeNumbers = calcGroup.NegativeNumbers,
                                };
                                AddDelete? addDelete = null;
                                // Only ITL_H items get add/delete rights. Adding needs an
                                // editable, unlocked engagement with add/delete allowed. Deleting
                                // also needs aId above 4, so with six items only the fifth and
                                // sixth can be deleted.
                                if (calcGroup.GroupCode == "ITL_H")
                                {
                                    bool delete = aId > 4 && editable && !nextCalcLocked;
                                    addDelete = new AddDelete()
                                    {
                                        Add = editable && !nextCalcLocked && addDeleteAllowed,
                                        Delete = delete && addDeleteAllowed
                                    };
                                }
                                ld = new LocalData(annotation, groupRow, itemRow, companyJournal, validate, addDelete);
                                CreateHelper.AddRow(rl, currentRow++, null, true, null, true,
                                    calcGroup.CalculationGroupID, calcGroup.GroupCode, calcItem.CalculationItemID,
                                    calcItem.Sequence, null, cellList, null, ld);
                            }
                        }
                        // The ITL_H header is written after its items, at the row index reserved
                        // above. Its Totals cell sums ppTotals, and each tax year gets a cell
                        // tagged PPTotal| plus the year ID. For example, totals {12: 100, 13: 50}
                        // give 150 in Totals and cells tagged PPTotal|12 and PPTotal|13.
                        if (calcGroup.GroupCode == "ITL_H")
                        {
                            cellList = new CellList();
                            CreateHelper.AddCell(cellList, cl.ColumnIndex("Item"), calcGroup.DisplayText,
                                StyleName.Heading, null, null, CellType.Text, calcGroup.CalculationGroupID,
                                !editable || nextCalcLocked || captureOnly, null, null, null, null, null);
                            decimal heading = ppTotals.Sum(kvp => kvp.Value);
                            CreateHelper.AddCell(cellList, cl.ColumnIndex("Totals"), heading, StyleName.Total,
                                null, null, CellType.Total, null, true, null, null, null, null, "CrossTotal");
                            foreach (var nv in ppTotals)
                            {
                                string columnName = EnumerableFilter.FilterItem(taxYearList, nv.Key).Description;
                                CreateHelper.AddCell(cellList, cl.ColumnIndex(columnName), nv.Value, StyleName.Total,
                                    null, null, CellType.Total, null, true, null, null, null, null, "PPTotal|" + nv.Key);
                            }
                            RenveFen.Data.CalculationGroup groupRowLocal = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
                            // The ITL_H header is never validated and offers only Add, under the
                            // same conditions as its item rows.
                            Validate validate = new Validate()
                            {
                                Skip = true
                            };
                            AddDelete addDelete = new AddDelete()
                            {
                                Add = editable && !nextCalcLocked && addDeleteAllowed,
                            };
                            LocalData ld = new LocalData(groupRowLocal, validate, addDelete);
                            CreateHelper.AddRow(rl, addGroupHeaderRow, null, true, null, true,
                                calcGroup.CalculationGroupID, calcGroup.GroupCode, null, null, null, cellList, null, ld);
                        }
                    }
                }
                // The accumulated rows are serialized under RowList and stored in ITLState. The
                // ITL flag is then cleared and changes are saved, as on every early exit.
                output = XmlContainer.AddJsonChild(rl, "RowList");
                dictionary["ITLState"] = output;
                dictionary["Period_All.ITL"] = false;
                tp.SaveChanges();
            }
            // Returns the serialized rows, which hold no rows when no ITL items were found.
            return output;
        }
    }
}
