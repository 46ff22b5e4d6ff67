/*
 * Builds the ITL grid sheet: it walks the calculation groups filtered for the given tax year and
 * group, and writes grid rows for each group into one shared RowList. The rows of a group are a
 * separator, its group row, and one row per calculation item. A single currentRow counter and an
 * erIndex cursor into erTable are shared by every iteration, so rows and exchange-rate cells come
 * out in group order. The first iteration writes a currency header row in place of a separator.
 * The ITL_H group reserves its row index early and fills it last with totals. The rows are then
 * wrapped in a Sheet together with sheet-level LocalData for history, validation, functional
 * currency and pre-adjust mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Utilities;


namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// Returns the ITL sheet. taxYearID and groupID filter the groups, roles decide who may add
        /// review comments, accessibleCompanies supplies the functional currency and preAdjust
        /// becomes PreAdjustMode; an exception in either phase is rethrown to the caller.
        /// </summary>
        public static Sheet GetItlSheet(int groupID, int taxYearID, List<string> roles, bool allAcc, List<string> accessibleCompanies, bool preAdjust)
        {
            // Every row is added with an explicit row number, so a row index can be claimed now
            // and filled later, as ITL_H does.
            var rl = new RowList();

            var validTaxYear = InitHelper.InitList(new ValidTaxYear());

            var taxYearOperations = new dboTaxYearOperations();

            var taxYears = taxYearOperations.GetTaxYearCalcYears();

            var accessibleCompanyOperations = new dboCompanyAccessOperations();

            // The order of this list fixes the order of the groups in the sheet.
            var calcGroups = EnumerableFilter.FilterCompanyGroups(GetIndividualCalcGroups(), taxYearID, groupID).ToList();

            var companyJournals = GetCompanyJournals();

            var topPadding = false;

            // Cursor into erTable; each row that takes an exchange-rate entry advances it by one,
            // so no entry is used twice.
            var erIndex = 0;

            // Makes the currency header row appear exactly once, before the first group's rows.
            var wroteCurrencies = false;

            var validAccountingGroups =
                EnumerableFilter.FilterByAccountingPeriodEnd((IEnumerable<RenveFen.Framework.Model.CalculationGroup>)calcGroups);

            var validMaskAccessGroups = new List<RenveFen.Framework.Model.CalculationGroup>();

            var maskOperations = new dboMaskOperations();

            var itlCountries = GetITLCountryList();

            // Next free row index; each currentRow++ claims one row, and every step in the loop
            // shares this counter.
            var currentRow = 0;

            try
            {
                calcGroups.ForEach(calcGroup =>
                {
                    // Groups after the first are preceded by a separator row. Trace with three
                    // erTable entries: group one gets the header row and its group row takes entry
                    // 0; group two's separator takes entry 1 and its group row takes entry 2;
                    // later separators are empty.
                    if (wroteCurrencies)
                    {
                        if (erIndex < erTable.Count)
                        {
                            cellList = new CellList();
                            cellList.AddRange(erTable[erIndex++]);
                            CreateHelper.AddRow(rl, currentRow++, null, true, null, true, null, null, null, null, null, cellList);
                        }
                        else
                        {
                            CreateHelper.AddRow(rl, currentRow++, null, true);
                        }
                    }
                    else
                    {
                        // First group only: a header row showing the functional currency code
                        // under Totals and under each tax-year column.
                        cellList = new CellList();
                        CreateHelper.AddCell<string>(cellList, cl.ColumnIndex("Totals"), fc.CurrencyCode, StyleName.Content_ColumnCurrency);
                        taxYearList.ForEach(taxYear =>
                        {
                            CreateHelper.AddCell<string>(cellList, cl.ColumnIndex(taxYear.Description), fc.CurrencyCode, StyleName.Content_ColumnCurrency);
                        });
                        CreateHelper.AddRow(rl, currentRow++, null, true, true, true, null, null, null, null, null, cellList);
                        wroteCurrencies = true;
                    }

                    // Passed to AddRow for the group row; it is true when the group has items or
                    // is ITL_C.
                    var hasCalcItems = false;
                    cellList = new CellList();
                    // ITL_H gets its label in the summary row built at the end of the iteration,
                    // so it has no label cell here.
                    if (calcGroup.GroupCode != "ITL_H")
                    {
                        CreateHelper.AddCell(cellList, cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.Content_DisplayText, null, null, CellType.Domain, calcGroup.CalculationGroupID);
                    }

                    var groupRowNumber = 0;
                    // The ITL_H group row's index is reserved here, with or without items, before
                    // any items are written, so the summary row sits above its items. The row
                    // itself is added at the end of this iteration, once the per-year totals are
                    // known.
                    if (calcGroup.GroupCode == "ITL_H")
                    {
                        groupRowNumber = currentRow++;
                    }
                    var hasReviewComment = false;

                    // OrderBy is deferred, so this query runs again at each Any() and in the
                    // foreach below.
                    var filteredCalcItems = EnumerableFilter.FilterByGroup(calcItemList, calcGroup.CalculationGroupID)
                        .OrderBy(ci => ci.Sequence);
                    // A group with items, or ITL_C, gets no amount, icon or comment cells on its
                    // group row. A group without items carries its own total and yearly amounts on
                    // the group row.
                    if (filteredCalcItems.Any())
                    {
                        hasCalcItems = true;
                    }
                    else
                    {
                        if (calcGroup.GroupCode == "ITL_C")
                        {
                            hasCalcItems = true;
                        }
                        else
                        {
                            // The journal zoom icon appears only for ITL_K when at least one
                            // journal item belongs to the group.
                            if (calcGroup.GroupCode == "ITL_K" &&
                                EnumerableFilter.FilterByCalculationGroup(journalItems, calcGroup.CalculationGroupID)
                                    .Count > 0)
                            {
                                CreateHelper.AddCell(cellList, cl.ColumnIndex("SpacerJournalDetails"), "zoom", null, null, null, CellType.Image,
                                    calcGroup.CalculationGroupID, true, "Click icon to view journal entries");
                            }

                            hasReviewComment = false;
                            var calcReviewComment =
                                EnumerableFilter.FilterByGroup(reviewComments, calcGroup.CalculationGroupID);
                            // A review comment counts as present only when CreatedByUserID is
                            // nonzero; a closed comment shows a different image.
                            if (calcReviewComment.CreatedByUserID != 0)
                            {
                                hasReviewComment = true;

                                var image = "comments";
                                if (calcReviewComment.IsClosed)
                                {
                                    image = "comments_closed";
                                }

                                CreateHelper.AddCell(cellList, cl.ColumnIndex("SpacerReviewComment"), image, null, null, null,
                                    CellType.ReviewCommentImage, calcGroup.CalculationGroupID);
                            }

                            // Cross total of the group over all years, placed in the Totals
                            // column.
                            var calcTotal = EnumerableFilter.FilterFCITLItemTotal(thisITLItems, calcGroup.CalculationGroupID);
                            CreateHelper.AddCell(cellList, cl.ColumnIndex("Totals"), calcTotal, StyleName.Content_Currency, null, null,
                                CellType.CurrencyTotal, null, true, null, null, null, null, "CrossTotal");

                            // Numbers the history cells 0, 1, 2… in the order the filter returns
                            // them.
                            var index = 0;
                            EnumerableFilter.FilterHistoryByGroup(thisITLItems, taxYearList,
                                    calcGroup.CalculationGroupID)
                                .ForEach(hist => { cellList.Add(cl.ColumnIndex(hist.Description), CellType.AmountLabel, hist.Total, StyleName.Default, group: hist.CalculationGroupID, item: hist.CalculationItemID, hasDetails: hist.HasDetails, index: index++); });
                        }
                    }

                    // Every group except ITL_H gets its group row now: the next exchange-rate
                    // entry, if any remains, is appended, then annotation, journal and validation
                    // data are attached.
                    if (calcGroup.GroupCode != "ITL_H")
                    {
                        if (erIndex < erTable.Count)
                        {
                            cellList.AddRange(erTable[erIndex++]);
                        }

                        var canEdit = false;

                        // Reviewer, Approver and External Reviewer can always add review comments.
                        // Preparer roles can do so only where a comment already exists, and any
                        // other role never can.
                        if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") ||
                            roles.Contains("External Reviewer"))
                        {
                            canEdit = true;
                        }
                        else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                        {
                            if (hasReviewComment)
                            {
                                canEdit = true;
                            }
                        }

                        var annotation = new Annotation
                        {
                            ReviewComments = hasReviewComment,
                            AddReviewComments = canEdit
                        };

                        // The framework model is copied into the data-layer type because LocalData
                        // takes the RenveFen.Data types.
                        var calcGrp = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);
                        RenveFen.Data.CompanyJournal companyJournal = null;

                        // ITL_K rows carry the company journal coded "JN_14"; for any other group
                        // companyJournal stays null.
                        if (calcGrp.Code == "ITL_K")
                        {
                            var calcJournal = EnumerableFilter.FilterItem(companyJournals, "JN_14");
                            companyJournal = InitHelper.CopyFrom(new RenveFen.Data.CompanyJournal(), calcJournal);
                        }

                        var skip = false;

                        // Validation is switched off for ITL_A, ITL_B, ITL_C and ITL_I; for other
                        // groups the sign rules come from the group itself.
                        if (calcGroup.GroupCode == "ITL_A" || calcGroup.GroupCode == "ITL_B" || calcGroup.GroupCode == "ITL_C" || calcGroup.GroupCode == "ITL_I")
                        {
                            skip = true;
                        }

                        var validate = new Validate
                        {
                            Skip = skip,
                            EnforceSign = calcGroup.EnforceSign,
                            NegativeNumbers = calcGroup.NegativeNumbers
                        };

                        RenveFen.Data.Grid.LocalData ld = new RenveFen.Data.Grid.LocalData(annotation,
                            calcGrp,
                            companyJournal,
                            validate);

                        // Group row. hasCalcItems fills the same argument slot that item rows set
                        // to true.
                        CreateHelper.AddRow(rl, currentRow++, null,
                            hasCalcItems,
                            null,
                            true,
                            calcGroup.CalculationGroupID,
                            calcGroup.GroupCode,
                            null,
                            null,
                            null,
                            cellList,
                            null,
                            ld);
                    }

                    // One row per item, in Sequence order, each placed directly after the group
                    // row.
                    if (filteredCalcItems.Any())
                    {
                        var localData = new RenveFen.Data.Grid.LocalData();
                        foreach (var calcItem in filteredCalcItems)
                        {
                            cellList = new CellList();
                            CreateHelper.AddCell(cellList, cl.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Label, calcItem.CalculationItemID);


                            var calcTotal = EnumerableFilter.FilterFCITLItemTotal(thisITLItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                            CreateHelper.AddCell(cellList, cl.ColumnIndex("Totals"), calcTotal, StyleName.Content_Currency, null, null,
                                CellType.CurrencyTotal, null, true, null, null, null, null, "CrossTotal");

                            // Reset for each item, so that one item's review comment cannot grant
                            // edit rights on the next item.
                            hasReviewComment = false;
                            var calcReviewComment =
                                EnumerableFilter.FilterByItem(reviewComments, calcGroup.CalculationGroupID,
                                    calcItem.CalculationItemID);
                            if (calcReviewComment.CreatedByUserID != 0)
                            {
                                hasReviewComment = true;
                                var image = "comments";
                                if (calcReviewComment.IsClosed)
                                {
                                    image = "comments_closed";
                                }

                                CreateHelper.AddCell(cellList, cl.ColumnIndex("SpacerReviewComment"), image, null, null, null,
                                    CellType.ReviewCommentImage, calcItem.CalculationItemID);
                            }

                            // History cells are numbered from 0 again for each item.
                            var index = 0;
                            EnumerableFilter.FilterHistoryByGroupAndItem(thisITLItems, taxYearList,
                                    calcGroup.CalculationGroupID, calcItem.CalculationItemID)
                                .ForEach(hist =>
                                {
                                    cellList.Add(cl.ColumnIndex(hist.Description), CellType.AmountLabel, hist.Total, StyleName.Default, group: hist.CalculationGroupID, item: hist.CalculationItemID, hasDetails: hist.HasDetails, index: index++); });
                            
                            // Same role rules as for the group row, judged on this item's own
                            // review comment.
                            var canEdit = false;

                            if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") ||
                                roles.Contains("External Reviewer"))
                            {
                                canEdit = true;
                            }
                            else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                            {
                                if (hasReviewComment)
                                {
                                    canEdit = true;
                                }
                            }

                            var annotation = new Annotation
                            {
                                ReviewComments = hasReviewComment,
                                AddReviewComments = canEdit
                            };

                            var calcGrp = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);

                            var calcItm = InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem);

                            RenveFen.Data.CompanyJournal companyJournal = null;

                            if (calcGrp.Code == "ITL_K")
                            {
                                var calcJournal = EnumerableFilter.FilterItem(companyJournals, "JN_14");
                                companyJournal = InitHelper.CopyFrom(new RenveFen.Data.CompanyJournal(), calcJournal);
                            }

                            var skip = false;

                            if (calcGroup.GroupCode == "ITL_A" ||
                                calcGroup.GroupCode == "ITL_B" ||
                                calcGroup.GroupCode == "ITL_C" ||
                                calcGroup.GroupCode == "ITL_I")
                            {
                                skip = true;
                            }

                            var validate = new Validate
                            {
                                Skip = skip,
                                EnforceSign = calcGroup.EnforceSign,
                                NegativeNumbers = calcGroup.NegativeNumbers
                            };

                            // Item rows also carry the copied item, which the group row's
                            // LocalData lacks.
                            localData = new RenveFen.Data.Grid.LocalData(annotation,
                                calcGrp,
                                calcItm,
                                companyJournal,
                                validate);



                            CreateHelper.AddRow(rl, currentRow++, null,
                                true,
                                null,
                                true,
                                calcGroup.CalculationGroupID,
                                calcGroup.GroupCode,
                                calcItem.CalculationItemID,
                                null,
                                null,
                                cellList,
                                null,
                                localData);
                        }
                    }

                    if (calcGroup.GroupCode == "ITL_H")
                    {
                        cellList = new CellList();
                        CreateHelper.AddCell(cellList, cl.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.Content_DisplayText, null, null, CellType.Domain, calcGroup.CalculationGroupID);

                        // Grand total over all ppTotals entries; for example, entries of 100 and
                        // -40 give 60 in the Totals column.
                        var total = ppTotals.Sum(kvp => kvp.Value);
                        CreateHelper.AddCell(cellList, cl.ColumnIndex("Totals"), total, StyleName.Content_Currency, null, null,
                            CellType.CurrencyTotal, null, true, null, null, null, null, "CrossTotal");

                        foreach (var item in ppTotals)
                        {
                            // Each ppTotals key is looked up in taxYearList, and that year's
                            // Description gives the column the amount goes in.
                            var description = EnumerableFilter.FilterItem(taxYearList, item.Key).Description;
                            var taxYearColumn = cl.ColumnIndex(description);
                            CreateHelper.AddCell(cellList, taxYearColumn, item.Value, StyleName.Content_Currency, null, null, CellType.CurrencyTotal);
                        }

                        var calcGrp = InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup);

                        // The summary row is never validated.
                        var validate = new Validate { Skip = true };

                        var localData = new RenveFen.Data.Grid.LocalData(calcGrp, validate);

                        // The ITL_H group row is written at the row number reserved earlier. Its
                        // totals come from ppTotals, which is only complete once the item rows have
                        // been produced.
                        CreateHelper.AddRow(rl, groupRowNumber, null,
                            true,
                            null,
                            true,
                            calcGroup.CalculationGroupID,
                            calcGroup.GroupCode,
                            null,
                            null,
                            null,
                            cellList,
                            null,
                            localData);
                    }
                });
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so the caller still sees the failure and
                // gets no partial sheet.
                Log.Error("calcGroups.ForEach(calcGroup" + e.Message, e);
                throw;
            }

            Sheet itl;

            try
            {
                var data = new Data.Grid.LocalData();

                // Tax year 0 turns history off; any other ID turns it on.
                data.IncludeHistory = taxYearID != 0;

                var dataAttributes = new List<IXmlGenerator>();

                // Sheet-level validation attribute that carries the Missing message.
                dataAttributes.Add(new Validate {Message = RenveFen.Data.Message.Missing});

                data.DataAttributes = dataAttributes;

                data.AccessibleGroupIDs = new List<int>();

                // AccessibleGroupIDs holds exactly the IDs in validMaskAccessGroups, in list
                // order.
                validMaskAccessGroups.ForEach(calcGroup => data.AccessibleGroupIDs.Add(calcGroup.CalculationGroupID));

                itl = new Sheet();

                // The functional currency comes from a company flagged DefaultCompany. If several
                // are flagged, the last one wins; if none is, FunctionalCurrency is not set here.
                EnumerableFilter.GetCompaniesList(accessibleCompanies).ForEach(accessibleCompany =>
                {
                    if (accessibleCompany.DefaultCompany)
                    {
                        data.FunctionalCurrency = accessibleCompany.CurrencyUnit;
                    }
                });

                var localAttributes = new List<IXmlGenerator>();

                data.PreAdjustMode = preAdjust;

                // The sheet carries this single LocalData as its only data attribute.
                localAttributes.Add(data as IXmlGenerator);

                itl.DataAttributes = localAttributes;
                itl.CompanyStyle = StyleConstants.Content_Custom_A;
                itl.CompanyNonEntityStyle = StyleConstants.Content_Custom_G;

                // The rows are attached last, after every group iteration has finished filling rl.
                itl.Rows = rl;
            }

            catch (Exception err)
            {
                throw;
            }

            return itl;
        }
    }
}
