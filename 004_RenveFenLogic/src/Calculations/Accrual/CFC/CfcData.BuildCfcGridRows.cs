/*
 * Builds the row list for one controlled foreign company's calculation grid: a fixed heading
 * block, then a group row and its sorted detail rows for every visible calculation group in the
 * chosen template. BuildCfcGridRows walks calcGroupList in order and keeps only groups whose code
 * is in either the high tax exemption or the standard template set of the calculation. For each
 * group it takes the group-level CTCItem and the detail CTCItems, then the comment, document and
 * review-comment lists and the role strings. Together these decide each cell's text, style,
 * read-only state and attached annotation, add/delete, move and validation settings. A single
 * running rowCount gives every emitted row its index, so the order of AddRow calls is the grid's
 * row order.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Company = RenveFen.Framework.Model.Entities.Company;
using ControlledForeignCompany = RenveFen.Framework.Model.Entities.ControlledForeignCompany;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using Cell = RenveFen.Data.Grid.Cell;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    using CreateHelper = RenveFen.Data.Helpers.CreateHelper;
    public static partial class CfcData
    {
        /// <summary>
        /// Returns rows whose indices run from 0 upward without gaps, one index per AddRow call.
        /// rightSide switches the group filter from the standard template groups to the high tax
        /// exemption ones. The prev* lists and prevTaxPeriod feed only the styling that marks
        /// values changed since the previous period. ctMetaList, wmList and mappingRows feed only
        /// the worksheet-mapping display of Total cells.
        /// </summary>
        private static RowList BuildCfcGridRows(Company thisCompany, TaxPeriod thisTaxPeriod, TaxYear thisTaxYear, ControlledForeignCompany controlledForeignCompany, ColumnList columnList, ControlledForeignCompanyCalculation controlledForeignCompanyCalculation, List<CalculationGroup> calcGroupList, List<CalculationItem> calcItemList, List<CTCItem> ctcItemList, Currency lc, Currency fc, int percentageDecimalPlaces, string percentageFormat, bool editable, string[] roles, int columnCount, bool nextCalcLocked, bool captureOnly, List<CalcComment> commentList, List<CalcDocumentItem> documentItemList, List<CalcReviewComment> reviewComments, TaxPeriod prevTaxPeriod, List<CTCItem> prevCTCItemList, List<CalculationItem> prevCalcItemList, List<CalculationGroup> prevCalcGroupList, List<ExcelMeta> ctMetaList, List<WorksheetMapping> wmList, List<CellRange> mappingRows, bool rightSide = false)
        {
            RowList rowList = new RowList();
            // rowCount is the index of the row most recently added, not the next free one, which
            // is why each later block increments it before calling AddRow.
            int rowCount = 0;

            // The heading combines the foreign company's name with the reporting company and
            // period. Example: names X and Y with period P give "Controlled Foreign Corporation
            // [X] - [Y - P]".
            string header = "Controlled Foreign Corporation [" + controlledForeignCompany.GetName() + "] - [" + thisCompany.CompanyName + " - " + thisTaxPeriod.Description + "]";

            // Build header rows
            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true, grandTotal: true, total: true, cells: new CellList
            {
                Cell.Create(columnList.ColumnIndex("Item"), header, style: StyleName.R1C1_A, spanColumns: columnCount)
            });
            // Heading block: row 0 is the title spanning columnCount columns, row 1 labels Total
            // with the tax year, row 2 is blank and row 3 shows lc's currency code in the Total
            // column.
            rowCount++;
            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true, grandTotal: true, total: true, cells: new CellList
            {
                Cell.Create(columnList.ColumnIndex("Total"), "Total - " + thisTaxYear.Description, style: StyleName.R2C4)
            });
            rowCount++;
            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true);
            rowCount++;
            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true, grandTotal: true, total: true, cells: new CellList
            {
                Cell.Create(columnList.ColumnIndex("Total"), lc.CurrencyCode, style: StyleName.R9C5)
            });

            // These flags make sure the separator before the first group, the currency row before
            // CFC_T and the high tax exemption heading are each inserted at most once per call.
            bool calcGroupAdded = false;
            bool tsiaGroupAdded = false;
            bool cfcHtetaxHeaderAdded = false;
            foreach (CalculationGroup cg in calcGroupList.Where(cg => !cg.Hidden))
            {
                // Only groups in the selected template set are rendered. A visible group whose
                // code is missing from that set produces no rows at all, detail rows included.
                if ((rightSide ? controlledForeignCompanyCalculation.GetHteTemplateGroups() : controlledForeignCompanyCalculation.GetStandardTemplateGroups()).Contains(cg.GroupCode))
                {

                    // The group row's tag values and its detail-item lookup both come from this
                    // group-level item, so every rendered group is expected to have one.
                    CTCItem ctcItem = ctcItemList.FilterGroupLevelTotalItem(cg.CalculationGroupID);

                    // For every group after the first, extra heading rows and a blank spacer may
                    // go before it. The first rendered group instead gets one grand-total blank
                    // row. Because of this, the CFC_T and CFC_HTE_A heading blocks are never
                    // inserted when one of those groups is the first rendered.
                    if (calcGroupAdded)
                    {
                        // Before the first CFC_T group the code adds a blank row and then a row
                        // showing fc's currency code under Total, so the amounts from here on sit
                        // under that second currency label.
                        if (cg.GroupCode == "CFC_T" && !tsiaGroupAdded)
                        {
                            tsiaGroupAdded = true;
                            rowCount++;
                            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true);
                            rowCount++;
                            var noTaxableIncomeCells = new CellList();
                            noTaxableIncomeCells.AddCell(columnList.ColumnIndex("Total"), fc.CurrencyCode, StyleName.R9C5);
                            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true, grandTotal: true, cells: noTaxableIncomeCells);
                        }
                        // Before the first CFC_HTE_A group the code adds a blank row, a "High Tax
                        // Exemption Calculation" title row and another blank row. CFC_HTE_A is
                        // nine characters long, so the spacer test below skips it and the group
                        // row follows the title block directly.
                        if (cg.GroupCode == "CFC_HTE_A" && !cfcHtetaxHeaderAdded)
                        {
                            cfcHtetaxHeaderAdded = true;
                            rowCount++;
                            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true);
                            rowCount++;
                            var htecalcHeaderCells = new CellList();
                            htecalcHeaderCells.AddCell(columnList.ColumnIndex("Item"), "High Tax Exemption Calculation", StyleName.R9C5);
                            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true, grandTotal: true, cells: htecalcHeaderCells);
                            rowCount++;
                            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true);
                        }

                        // Groups listed here follow the previous group with no blank row between
                        // them. The length test catches any nine-character code starting with
                        // CFC_HTE, such as CFC_HTE_B, but not longer ones such as
                        // CFC_HTE_OTHERTAXES, which are named explicitly.
                        if (cg.GroupCode == "CFC_Q" || cg.GroupCode == "CFC_R" || cg.GroupCode == "CFC_U" || cg.GroupCode == "CFC_HTE_OTHERTAXES" || cg.GroupCode == "CFC_HTE_TOTALTAXES" || (cg.GroupCode.StartsWith("CFC_HTE") && cg.GroupCode.Length == 9))
                        {
                            //no spacer
                        }
                        else
                        {
                            rowCount++;
                            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true);
                        }
                    }
                    else
                    {
                        // First rendered group: with the four heading rows at 0 to 3, this blank
                        // row lands at index 4 and the group row at index 5.
                        rowCount++;
                        CreateHelper.AddRow(rowList, rowCount, showAsGroup: true, grandTotal: true, total: false);
                        calcGroupAdded = true;


                    }

                    // The group row takes this index unless the CFC_U branch below inserts a blank
                    // row here first and moves it down one.
                    rowCount++;
                    var cells = new CellList();
                    decimal taxRate = thisTaxPeriod.TaxRate;
                    // Example: a tax rate of 27 and a percentageFormat of "0.00" turn "[Tax Rate]"
                    // in the group text into "27.00%".
                    string displayText = cg.DisplayText.Replace("[Tax Rate]", taxRate.ToString(percentageFormat) + "%");

                    // Under full FBE exemption, CFC_A and CFC_U get the "(optional for IT10B)"
                    // suffix. CFC_U also gets a blank row at the index just reserved, which places
                    // its group row one index later.
                    if (controlledForeignCompanyCalculation.IsFullFBEExemption)
                    {
                        if (cg.GroupCode == "CFC_A" || cg.GroupCode == "CFC_U")
                        {
                            displayText = displayText + " (optional for IT10B)";
                        }

                        if (cg.GroupCode == "CFC_U")
                        {
                            CreateHelper.AddRow(rowList, rowCount, showAsGroup: true);
                            rowCount++;
                        }
                    }

                    //item
                    cells.AddCell(
                           columnList.ColumnIndex("Item"),
                           displayText,
                           style: StyleName.R1C8,
                           tagType: CellType.Group,
                           tagValue: ctcItem.CTCItemID,
                           readOnly: !editable | nextCalcLocked | captureOnly
                       );

                    //general comments
                    bool hasComments = false;
                    // The code treats a result with CreatedByUserID of 0 as "no comment". In that
                    // case the comment column still gets an empty cell, so every row keeps the
                    // same column layout.
                    if (commentList.FilterByCalculationGroup(cg.CalculationGroupID).CreatedByUserID != 0)
                    {
                        hasComments = true;
                        cells.AddCell(columnList.ColumnIndex("SpacerGeneralComment"), "comment", style: null, tagType: CellType.AddComment, tagValue: ctcItem.CTCItemID);
                    }
                    else
                    {
                        cells.AddCell(columnList.ColumnIndex("SpacerGeneralComment"));
                    }

                    //documents
                    bool hasDocuments = false;
                    // Documents are matched by group ID only. Any match puts the attachment marker
                    // in the documents column.
                    if (documentItemList.FilterByCalculationGroup(cg.CalculationGroupID).Any())
                    {
                        hasDocuments = true;
                        cells.AddCell(columnList.ColumnIndex("SpacerDocuments"), "attachment", style: null, tagType: CellType.AddDocument, tagValue: ctcItem.CTCItemID);
                    }
                    else
                    {
                        cells.AddCell(columnList.ColumnIndex("SpacerDocuments"));
                    }

                    //review comments
                    bool hasReviewComments = false;
                    // Review comments are looked up by the group-level item's group ID. A closed
                    // comment shows "comments_closed" instead of "comments".
                    CalcReviewComment itemReviewComments = reviewComments.FilterByGroup(ctcItem.CalculationGroupID);
                    if (itemReviewComments.CreatedByUserID != 0)
                    {
                        hasReviewComments = true;

                        string reviewCommentContent = "comments";
                        if (itemReviewComments.IsClosed)
                        {
                            reviewCommentContent = "comments_closed";
                        }

                        cells.AddCell(columnList.ColumnIndex("SpacerReviewComment"), reviewCommentContent, style: null, tagType: CellType.ReviewComment, tagValue: ctcItem.CTCItemID);
                    }
                    else
                    {
                        cells.AddCell(columnList.ColumnIndex("SpacerReviewComment"));
                    }

                    // When linked-company values are in use, the Total cell for these group codes
                    // is read-only. It carries the "FC" indicator and a tooltip naming the linked
                    // foreign company. The switch fills the tooltip only for CFC_A, CFC_HTE_A,
                    // CFC_HTE_C and CFC_HTE_D; the other listed codes keep an empty note.
                    if (new string[] { "CFC_HTE_A", "CFC_HTE_B", "CFC_HTE_OTHERTAXES", "CFC_HTE_TOTALTAXES", "CFC_HTE_C", "CFC_HTE_D", "CFC_A", "CFC_HTE_H" }.Contains(cg.GroupCode) && controlledForeignCompanyCalculation.UseLinkedCompanyValues)
                    {
                        string note = string.Empty;
                        switch (cg.GroupCode)
                        {
                            case "CFC_A":
                                note = "Profit before Tax from " + controlledForeignCompany.LinkedForeignCompany.CompanyName;
                                break;

                            case "CFC_HTE_A":
                                note = "Taxable income / Assessable Loss from " + controlledForeignCompany.LinkedForeignCompany.CompanyName;
                                break;

                            case "CFC_HTE_C":
                                note = "Taxable income / Assessable Loss - Assessable loss brought forward from " + controlledForeignCompany.LinkedForeignCompany.CompanyName;
                                break;

                            case "CFC_HTE_D":
                                note = "Income tax rate" + " from " + controlledForeignCompany.LinkedForeignCompany.CompanyName;
                                break;
                        }

                        cells.AddCell(columnList.ColumnIndex("Total"), ctcItem.CalculationValue, style: StyleName.R9C2, tagType: CellType.ReadOnly, tagValue: ctcItem.CTCItemID,
                            toolTip: note, indicatorText: "FC");
                    }
                    else if (cg.AllowEdit)
                    {
                        // Editable groups start with R9C1, read-only ones with R1C2. The checks
                        // below can swap in R1C1_DT, which marks a value that is new or changed
                        // against the previous period.
                        StyleName styleName = editable ? StyleName.R9C1 : StyleName.R1C2;

                        if (editable)
                        {
                            // If the previous period belongs to another tax year, or there are no
                            // previous items at all, there is nothing to compare against. In that
                            // case any nonzero value is flagged. Example: 0 keeps R9C1, 150
                            // becomes R1C1_DT.
                            if (prevTaxPeriod.TaxYearID != thisTaxPeriod.TaxYearID)
                            {
                                if (ctcItem.CalculationValue != 0)
                                {
                                    styleName = StyleName.R1C1_DT;
                                }
                            }
                            else if (!(prevCTCItemList.Any()))
                            {
                                if (ctcItem.CalculationValue != 0)
                                {
                                    styleName = StyleName.R1C1_DT;
                                }
                            }
                            else
                            {
                                // The previous item is looked up first under the current group ID.
                                // If nothing is found, it is looked up under the previous period's
                                // group with the same code, which covers groups whose IDs differ
                                // between periods.
                                CTCItem prevCtcItem = prevCTCItemList.FilterDetailItem(ctcItem.CalculationGroupID, ctcItem.CalculationItemID, null);

                                if (prevCtcItem.CreatedByUserID == 0)
                                {
                                    CalculationGroup prevGc = prevCalcGroupList.FilterByCode(cg.GroupCode);

                                    prevCtcItem = prevCTCItemList.FilterDetailItem(prevGc.CalculationGroupID, ctcItem.CalculationItemID, null);
                                }
                                // The value is flagged when no previous item was found or its
                                // value differs. Example: previous 100 and current 120 give
                                // R1C1_DT, while 100 and 100 keep R9C1.
                                if (prevCtcItem.CreatedByUserID == 0 || prevCtcItem.CalculationValue != ctcItem.CalculationValue)
                                {
                                    styleName = StyleName.R1C1_DT;
                                }
                            }

                            // For CFC_U this override replaces whatever the comparison chose:
                            // R1C10_DT for a nonzero value, R1C3 for zero.
                            if (cg.GroupCode == "CFC_U")
                            {
                                styleName = StyleName.R1C10_DT;

                                if (ctcItem.CalculationValue == 0)
                                {
                                    styleName = StyleName.R1C3;
                                }
                            }
                        }

                        // Mapping metadata and worksheet mappings are matched by item type "CFC"
                        // and the group item's ID.
                        var itemmapping = ctMetaList.FilterByItemTypeSubtypeAndID("CFC", string.Empty, ctcItem.CTCItemID);

                        WorksheetMapping detailmapping = wmList.FilterDetail("CFC", string.Empty, ctcItem.CTCItemID);

                        // The returned tuple is read as follows. Item1 decides whether the mapped
                        // display is used. Item2 gives read-only, Item3 the style, Item4 the
                        // indicator text and Item5 the tooltip.
                        var mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(editable, styleName, itemmapping, detailmapping, mappingRows, percentageFormat);

                        if (mappingDisplayInfo.Item1)
                        {
                            cells.AddCell(columnList.ColumnIndex("Total"), ctcItem.CalculationValue, style: mappingDisplayInfo.Item3, tagType: CellType.UserInputted, tagValue: ctcItem.CTCItemID,
                                readOnly: mappingDisplayInfo.Item2, toolTip: mappingDisplayInfo.Item5, indicatorText: mappingDisplayInfo.Item4);
                        }
                        else
                        {
                            // Without a mapping, the cell uses the style chosen above and is
                            // read-only exactly when the grid is not editable.
                            cells.AddCell(columnList.ColumnIndex("Total"), ctcItem.CalculationValue, style: styleName, tagType: CellType.UserInputted, tagValue: ctcItem.CTCItemID,
                                readOnly: !editable);
                        }
                    }
                    else if (cg.DisplayText == "Participation rights")
                    {
                        // Non-editable groups show their value as text. The value 999999999999999
                        // is replaced by "∞", so the cell may hold a string instead of a number.
                        object value = ctcItem.CalculationValue;

                        if (ctcItem.CalculationValue == 999999999999999)
                        {
                            value = "∞";
                        }

                        var cell = Cell.Create(columnList.ColumnIndex("Total"), value, style: StyleName.Oz_High, tagType: CellType.Text, tagValue: ctcItem.CTCItemID);
                        // ValueType follows the boxed value's runtime type. It becomes string when
                        // "∞" was substituted and otherwise stays the numeric type of
                        // CalculationValue.
                        cell.ValueType = value.GetType();
                        cells.Add(cell);
                    }
                    else
                    {
                        // Same display as the participation rights branch, with the R1C2_DS style
                        // in place of Oz_High.
                        object value = ctcItem.CalculationValue;
                        if (ctcItem.CalculationValue == 999999999999999)
                        {
                            value = "∞";
                        }

                        var cell = Cell.Create(columnList.ColumnIndex("Total"), value, style: StyleName.R1C2_DS, tagType: CellType.Text, tagValue: ctcItem.CTCItemID);
                        cell.ValueType = value.GetType();
                        cells.Add(cell);
                    }

                    //general comments
                    bool commentsEditable = (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"));
                    // Users can view review comments if they are Reviewer, Approver or External
                    // Reviewer. Preparers can also view them, but only on rows that already have a
                    // review comment. Adding general comments and documents is open to both
                    // preparer roles, Reviewer and Approver.
                    bool commentsViewable = (roles.Contains("Reviewer") || roles.Contains("Approver") ||
                                            roles.Contains("Approver") || roles.Contains("External Reviewer"));

                    if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer")) //Preparers should only see the General Comments Column when there already are/were Review Related comments
                    {
                        if (hasReviewComments)
                        {
                            commentsViewable = true;
                        }
                    }

                    // The annotation combines what exists on this row (comments, documents, review
                    // comments) with what the current roles may add. It is emitted as part of the
                    // row's "d" XML children.
                    var annotation = new Annotation
                    {
                        Comments = hasComments
                        , AddComments = commentsEditable

                        , Documents = hasDocuments
                        , AddDocuments = commentsEditable

                        , ReviewComments = hasReviewComments
                        , AddReviewComments = commentsViewable
                    };

                    // Group rows of groups that allow children offer only Add, and only when the
                    // next calculation is not locked and the user is a Preparer, Reviewer or
                    // Approver. addDelete stays null when children are not allowed.
                    AddDelete addDelete = null;
                    if (cg.AllowChildren)
                    {
                        var bb = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");
                        addDelete = new AddDelete
                        {
                            Add = !nextCalcLocked && bb
                        };
                    }

                    // Validation is skipped only for the codes CTC_A, CTC_B and CTC_M. The sign
                    // and negative-number rules come from the group.
                    var skip = (cg.GroupCode == "CTC_A"
                                || cg.GroupCode == "CTC_B"
                                || cg.GroupCode == "CTC_M");

                    var validate = new Validate
                    {
                        Skip = skip,
                        EnforceSign = cg.EnforceSign,
                        NegativeNumbers = cg.NegativeNumbers
                    };

                    XmlList ctcXmlList = new XmlList("d") {

                            annotation,
                            addDelete,
                            validate
                        };

                    // The group row carries the group ID and code so its edits and annotations can
                    // be tied back to that group.
                    CreateHelper.AddRow(
                        rowList, rowCount,
                        showAsGroup: true,
                        grandTotal: true,
                        calculationGroupID: ctcItem.CalculationGroupID,
                        calculationGroupCode: cg.GroupCode,
                        cells: cells,
                        children: new IXmlGenerator[] { ctcXmlList });

                    // Detail items are keyed by their calculation item's Sequence so they come out
                    // in sequence order. Sequences within a group must be distinct, because
                    // SortedList.Add throws on a duplicate key.
                    SortedList<int, CTCItem> sortedCtcItemDetails = new SortedList<int, CTCItem>();
                    foreach (CTCItem detailItem in ctcItemList.FilterTotalColumnItems(ctcItem.CalculationGroupID))
                    {
                        CalculationItem dcalcItem = calcItemList.FilterItem(detailItem.CalculationItemID);
                        sortedCtcItemDetails.Add(dcalcItem.Sequence, detailItem);
                    }
                    // Each detail row repeats the group row's cell layout, but tags the item cell
                    // as RowKey and matches comments, documents and review comments by group and
                    // item ID together.
                    foreach (KeyValuePair<int, CTCItem> ctcItemPair in sortedCtcItemDetails)
                    {
                        var detailCtcItem = ctcItemPair.Value;
                        var calcItem = calcItemList.FilterItem(detailCtcItem.CalculationItemID);
                        rowCount++;

                        // cells and the annotation, addDelete and validate locals are reassigned
                        // for each detail row. The group row already holds its own instances, so
                        // it is not affected.
                        cells = new CellList();
                        var detailDisplayText = calcItem.DisplayText;

                        //item
                        cells.AddCell(
                               columnList.ColumnIndex("Item"),
                               detailDisplayText,
                               tagType: CellType.RowKey,
                               tagValue: detailCtcItem.CTCItemID,
                               readOnly: !editable | nextCalcLocked | captureOnly
                           );

                        //general comments
                        hasComments = false;
                        // Same rule as for the group row: a result with CreatedByUserID of 0
                        // counts as no comment, and the column still gets an empty cell.
                        if (commentList.FilterByCalculationGroupAndItem(detailCtcItem.CalculationGroupID, detailCtcItem.CalculationItemID).CreatedByUserID != 0)
                        {
                            hasComments = true;
                            cells.AddCell(columnList.ColumnIndex("SpacerGeneralComment"), "comment", style: null, tagType: CellType.AddComment, tagValue: detailCtcItem.CTCItemID);
                        }
                        else
                        {
                            cells.AddCell(columnList.ColumnIndex("SpacerGeneralComment"));
                        }

                        //documents
                        hasDocuments = false;
                        if (documentItemList.FilterByCalculationItem(detailCtcItem.CalculationGroupID, detailCtcItem.CalculationItemID).Any())
                        {
                            hasDocuments = true;
                            cells.AddCell(columnList.ColumnIndex("SpacerDocuments"), "attachment", style: null, tagType: CellType.AddDocument, tagValue: detailCtcItem.CTCItemID);
                        }
                        else
                        {
                            cells.AddCell(columnList.ColumnIndex("SpacerDocuments"));
                        }

                        //review comments
                        hasReviewComments = false;
                        // A closed review comment on the detail item shows "comments_closed"; an
                        // open one shows "comments".
                        CalcReviewComment itemReviewComment = reviewComments.FilterByItem(detailCtcItem.CalculationGroupID, detailCtcItem.CalculationItemID);
                        if (itemReviewComment.CreatedByUserID != 0)
                        {
                            hasReviewComments = true;

                            string reviewCommentContent = "comments";
                            if (itemReviewComment.IsClosed)
                            {
                                reviewCommentContent = "comments_closed";
                            }

                            cells.AddCell(columnList.ColumnIndex("SpacerReviewComment"), reviewCommentContent, style: null, tagType: CellType.ReviewComment, tagValue: detailCtcItem.CTCItemID);
                        }
                        else
                        {
                            cells.AddCell(columnList.ColumnIndex("SpacerReviewComment"));
                        }

                        // Same starting style as the group row: R9C1 when editable, R1C2
                        // otherwise. R1C1_DT replaces it when the value is new or changed against
                        // the previous period.
                        StyleName detailStyle = editable ? StyleName.R9C1 : StyleName.R1C2;
                        if (editable)
                        {
                            // As with the group row, a different tax year or an empty previous
                            // list means any nonzero detail value is flagged.
                            if (prevTaxPeriod.TaxYearID != thisTaxPeriod.TaxYearID)
                            {
                                if (detailCtcItem.CalculationValue != 0)
                                {
                                    detailStyle = StyleName.R1C1_DT;
                                }
                            }
                            else if (!(prevCTCItemList.Any()))
                            {
                                if (detailCtcItem.CalculationValue != 0)
                                {
                                    detailStyle = StyleName.R1C1_DT;
                                }
                            }
                            else
                            {
                                //  we need to check if prev year "equivalent" exists. SO compare with prev values
                                CalculationItem equivalentCalcItem = prevCalcItemList.FirstOrDefault(pcalc => pcalc.LinkedCalculationItemID == calcItem.CalculationItemID) ?? new CalculationItem();

                                // The previous value is searched in four steps, stopping at the
                                // first hit. The steps are: current group with current item;
                                // current group with the previous item linked to this one;
                                // previous group with the same code and current item; then that
                                // previous group with the linked item. The linked item defaults to
                                // a new CalculationItem when none links here.
                                CTCItem prevCtcItem = prevCTCItemList.FilterDetailItem(detailCtcItem.CalculationGroupID, detailCtcItem.CalculationItemID, null);

                                if (prevCtcItem.CreatedByUserID == 0)
                                {
                                    prevCtcItem = prevCTCItemList.FilterDetailItem(detailCtcItem.CalculationGroupID, equivalentCalcItem.CalculationItemID, null);
                                }

                                if (prevCtcItem.CreatedByUserID == 0)
                                {
                                    CalculationGroup prevGc = prevCalcGroupList.FilterByCode(cg.GroupCode);

                                    prevCtcItem = prevCTCItemList.FilterDetailItem(prevGc.CalculationGroupID, detailCtcItem.CalculationItemID, null);
                                }

                                if (prevCtcItem.CreatedByUserID == 0)
                                {
                                    CalculationGroup prevGc = prevCalcGroupList.FilterByCode(cg.GroupCode);

                                    prevCtcItem = prevCTCItemList.FilterDetailItem(prevGc.CalculationGroupID, equivalentCalcItem.CalculationItemID, null);
                                }

                                // After all four lookups, a missing previous item or a differing
                                // value flags the row. Example: previous 50 and current 50 keeps
                                // R9C1, while 50 and 0 gives R1C1_DT.
                                if (prevCtcItem.CreatedByUserID == 0 || prevCtcItem.CalculationValue != detailCtcItem.CalculationValue)
                                {
                                    detailStyle = StyleName.R1C1_DT;
                                }
                            }
                        }


                        // Mapping lookups for the detail row use the detail item's ID, so each
                        // detail cell can have its own mapping independent of the group row.
                        var itemmapping = ctMetaList.FilterByItemTypeSubtypeAndID("CFC", string.Empty, detailCtcItem.CTCItemID);

                        WorksheetMapping detailmapping = wmList.FilterDetail("CFC", string.Empty, detailCtcItem.CTCItemID);

                        // The tuple is read the same way as for the group row. Item1 chooses
                        // between the mapped style, read-only state, tooltip and indicator and the
                        // plain detailStyle fallback.
                        var detailMappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(editable, detailStyle, itemmapping, detailmapping, mappingRows, percentageFormat);

                        if (detailMappingDisplayInfo.Item1)
                        {
                            cells.AddCell(columnList.ColumnIndex("Total"), detailCtcItem.CalculationValue, style: detailMappingDisplayInfo.Item3, tagType: CellType.UserInputted, tagValue: detailCtcItem.CTCItemID,
                                readOnly: detailMappingDisplayInfo.Item2, toolTip: detailMappingDisplayInfo.Item5, indicatorText: detailMappingDisplayInfo.Item4);
                        }
                        else
                        {
                            cells.AddCell(columnList.ColumnIndex("Total"), detailCtcItem.CalculationValue, style: detailStyle, tagType: CellType.UserInputted, tagValue: detailCtcItem.CTCItemID,
                                readOnly: !editable);
                        }

                        //general comments
                        commentsEditable = (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"));
                        // Viewing and editing rights are recomputed for each detail row. Only the
                        // preparer exception changes between rows, because it depends on
                        // hasReviewComments.
                        commentsViewable = (roles.Contains("Reviewer") || roles.Contains("Approver") ||
                                             roles.Contains("Approver") || roles.Contains("External Reviewer"));

                        if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer")) //Preparers should only see the General Comments Column when there already are/were Review Related comments
                        {
                            if (hasReviewComments)
                            {
                                commentsViewable = true;
                            }
                        }

                        annotation = new Annotation
                        {
                            Comments = hasComments
                            , AddComments = commentsEditable

                            , Documents = hasDocuments
                            , AddDocuments = commentsEditable

                            , ReviewComments = hasReviewComments
                            , AddReviewComments = commentsViewable
                        };

                        // Unlike group rows, detail rows offer Delete as well as Add, under the
                        // same lock and role condition. Both stay null when the group does not
                        // allow children.
                        addDelete = null;
                        if (cg.AllowChildren)
                        {
                            var bb = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");

                            addDelete = new AddDelete
                            {
                                Add = !nextCalcLocked && bb,
                                Delete = !nextCalcLocked && bb
                            };
                        }

                        // Move flags stay false for users who are not Preparer, Reviewer or
                        // Approver.
                        bool moveUp = false;
                        bool moveDown = false;

                        if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            // All calculation items of the group are ordered by Sequence. Up is
                            // allowed for every item except the first in that order.
                            List<CalculationItem> allCalcItems = calcItemList
                                .FilterByGroup(detailCtcItem.CalculationGroupID)
                                .OrderBy(ci => ci.Sequence)
                                .ToList();

                            if (allCalcItems.Any())
                            {
                                moveUp = !(calcItem.CalculationItemID == allCalcItems[0].CalculationItemID);
                            }

                            // Down needs a Sequence above 0 and below the item count. Example: for
                            // three items with sequences 1, 2 and 3, items 1 and 2 may move down
                            // and item 3 may not.
                            if (calcItem.Sequence > 0 && calcItem.Sequence < allCalcItems.Count)
                            {
                                moveDown = true;
                            }
                        }

                        var move = new Move
                        {
                            Up = moveUp,
                            Down = moveDown
                        };

                        // Same validation rules as the group row, so detail values follow their
                        // group's sign and negative-number settings.
                        skip = (cg.GroupCode == "CTC_A"
                                    || cg.GroupCode == "CTC_B"
                                    || cg.GroupCode == "CTC_M");

                        validate = new Validate
                        {
                            Skip = skip,
                            EnforceSign = cg.EnforceSign,
                            NegativeNumbers = cg.NegativeNumbers
                        };

                        // Detail rows carry a Move element in their "d" children in addition to
                        // the three the group row carries.
                        ctcXmlList = new XmlList("d") {

                            annotation,
                            addDelete,
                            move,
                            validate
                        };

                        // The item ID and sequence go on the row along with the group.
                        // CalculationItemID is nullable, and .Value throws if it is null, so every
                        // detail item must have an item ID.
                        CreateHelper.AddRow(
                            rowList, rowCount,
                            showAsGroup: true,
                            grandTotal: true,
                            calculationGroupID: detailCtcItem.CalculationGroupID,
                            calculationGroupCode: cg.GroupCode,
                            calculationItemID: detailCtcItem.CalculationItemID.Value,
                            calculationItemSequence: calcItem.Sequence,
                            cells: cells,
                            children: new IXmlGenerator[] { ctcXmlList });
                    }
                }
            }
            // The rows come back in the order they were added, and each row's index matches its
            // position in the list.
            return rowList;
        }
    }
}
