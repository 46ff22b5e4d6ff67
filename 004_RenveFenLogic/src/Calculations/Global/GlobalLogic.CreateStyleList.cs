/*
 * Builds the complete set of named cell styles used for grid display and returns them as one new
 * RenveFenStyleList from an async call. Two display formats are made locally, and six more come
 * from async helpers that are each handed the database context. These eight values are then
 * attached to whichever style entries need a number or date format. Each style is keyed by a
 * StyleName member, so its Name and FullName strings follow that enum. Entries are grouped by
 * comments into generic hierarchy, financial statement and tax return styles, and the method keeps
 * no state between calls.
 */
using DevExpress.Spreadsheet;
using System;
using System.Data.Entity;
using System.Data.SqlTypes;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using EnumsNET;
using NJsonSchema;
using NJsonSchema.Validation;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using Z.EntityFramework.Extensions;
using Z.BulkOperations;
using RenveFen.Tracer.Common;
using System.Diagnostics.Tracing;
using RenveFen.Tracer.Serilog;
using RenveFen.Framework.Model;
using static System.FormattableString;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// Callers must await the task to get the list. db is passed unchanged to the six awaited
        /// format helpers and is used for nothing else in this method. The method does no null
        /// check of its own, so how a null or unusable context behaves is decided inside those
        /// helpers. If any helper throws, the exception leaves this method before the style list is
        /// constructed, so the returned task faults and no partial list is produced. On success,
        /// the result holds every entry written in the initializer below, each carrying only the
        /// properties set on it.
        /// </summary>
        public static async Task<RenveFenStyleList> CreateStyleList(IRenveFenDbContext db)
        {            
            // The date and integer formats are the only two built synchronously and without db, so
            // they exist before any awaited work begins. Each helper here is called exactly once
            // and its result is reused. The single dateFormat value goes to SummaryHeaderDate,
            // SummaryMember and DetailHeaderDate, so those three entries always carry the same
            // format. Changing CreateDateFormat therefore changes all three at once. Giving only
            // one of them a different date format means building a separate value here and
            // assigning it to that entry alone.
            var dateFormat = CreateDateFormat();
            // intFormat goes to eight entries: DetailHeaderInt and seven financial statement
            // header styles (Number, NumberItalic, NumberHighlighted, NumberCentered,
            // NumberItalicHighlighted, NumberMismatch and HeaderRight). All eight are aligned
            // MiddleRight except NumberCentered, which is MiddleCenter, so alignment is set per
            // entry and not by the format. Like dateFormat, this format takes no database context,
            // which is why it can be created before the awaited calls.
            var intFormat = CreateIntFormat();
            // From here on, each format comes from an async helper given db. Each is awaited
            // before the next is started, so the six calls run one after another in the written
            // order and never overlap on the same context. That order matters if the context, like
            // an Entity Framework context, does not accept a second operation while one is still
            // running. numberFormat is assigned to more entries than any other format, across all
            // three groups. A change to what CreateNumberFormat returns therefore reaches a large
            // share of the summary, financial statement and tax return styles.
            var numberFormat = await CreateNumberFormat(db);
            // Started only after numberFormat has completed. percentageFormat goes to seven
            // entries: SummaryHeaderPercentage, FinancialStatementHeaderMonetary,
            // FinancialStatementLabelMonetary, TaxReturnSummaryMismatchPercentage,
            // TaxReturnSummaryMonetaryNumber, TaxReturnSummaryWarningNumeric and
            // TaxReturnSummaryErrorItalicNumeric. If this call throws, the already computed date,
            // integer and number formats are simply dropped, since nothing is returned.
            var percentageFormat = await CreatePercentageFormat(db);
            // taxReturnPercentageFormat goes to eight entries in all three groups:
            // DetailHeaderFormattedNumber, FinancialStatementHeaderNumeric,
            // FinancialStatementLabelNumericItalic, TaxReturnSummaryHeader,
            // TaxReturnSummaryMonetaryItemNumber, TaxReturnSummaryCappingMonetaryNumber,
            // TaxReturnSummaryCappingMonetaryItemNumber and TaxReturnSummaryErrorNumeric. The
            // format a style shows is fixed by its own entry below, so finding which format a
            // style uses means reading that entry rather than inferring it from the style's name.
            var taxReturnPercentageFormat = await CreateTaxReturnPercentageFormat(db);
            // royaltyPercentageFormat is assigned to exactly one entry,
            // TaxReturnSummaryOountryHeader. The helper is still awaited on every call, so its
            // cost and any failure it raises apply to building the whole list, not just that one
            // style.
            var royaltyPercentageFormat = await CreateRoyaltyPercentageFormat(db);
            // exchangeRateFormat goes to two entries, both aligned MiddleRight.
            // TaxReturnSummaryMismatchItemBoldRedNumber also gets a Yellow background, while
            // TaxReturnSummaryBoldCentered sets no background and keeps the RenveFenStyle default.
            var exchangeRateFormat = await CreateExchangeRateFormat(db);
            // formattedPercentageFormat goes to DetailHeaderTime and
            // FinancialStatementLabelNumber. This is the last await in the method. Once it
            // completes, all eight format values are in hand, and the initializer below runs with
            // no further awaits, so building the list itself cannot be interleaved with other work
            // on db.
            var formattedPercentageFormat = await CreateFormattedPercentageFormat(db);

            // The collection initializer calls the list's Add once per entry, in written order, so
            // styles sit in the list in exactly this sequence. In every entry, Name is the
            // StyleName member's ToString() and FullName is the same member formatted with
            // EnumFormat.FullyQualifiedName. When an entry is copied, both references to the
            // member must be changed together, or the two strings will name different members.
            // Properties an entry leaves out keep RenveFenStyle's defaults. FontStyle values are
            // flags: Bold | Italic combines 1 and 2 into 3, giving both. TaxReturnSummarySymbol
            // uses the Wingdings font at size 13, so its text displays as that font's symbols.
            var styleList = new RenveFenStyleList
            {
                // Generic Heirarchy
                new RenveFenStyle() { Name = StyleName.Hierarchy0PlaceholderHeader.ToString(), FullName = StyleName.Hierarchy0PlaceholderHeader.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter },
                new RenveFenStyle() { Name = StyleName.Hierarchy1PlaceholderHeader.ToString(), FullName = StyleName.Hierarchy1PlaceholderHeader.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.Lavender },
                new RenveFenStyle() { Name = StyleName.SummaryHeader.ToString(), FullName = StyleName.SummaryHeader.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Gold, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.SummaryHeaderItalic.ToString(), FullName = StyleName.SummaryHeaderItalic.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Gold, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.SummaryHeaderPercentage.ToString(), FullName = StyleName.SummaryHeaderPercentage.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Gold, Format = percentageFormat },
                new RenveFenStyle() { Name = StyleName.SummaryHeaderDate.ToString(), FullName = StyleName.SummaryHeaderDate.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.Yellow, Format = dateFormat },
                new RenveFenStyle() { Name = StyleName.SummaryMember.ToString(), FullName = StyleName.SummaryMember.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.LightGray, Format = dateFormat },
                new RenveFenStyle() { Name = StyleName.HierarchyItem.ToString(), FullName = StyleName.HierarchyItem.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold },
                new RenveFenStyle() { Name = StyleName.HierarchyRecord.ToString(), FullName = StyleName.HierarchyRecord.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleCenter },
                new RenveFenStyle() { Name = StyleName.HierarchyElement.ToString(), FullName = StyleName.HierarchyElement.AsString(EnumFormat.FullyQualifiedName), PadLeft = 16, Alignment = DataGridViewContentAlignment.MiddleLeft },
                
                new RenveFenStyle() { Name = StyleName.HierarchyDimension.ToString(), FullName = StyleName.HierarchyDimension.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Underline, PadLeft = 8, Alignment = DataGridViewContentAlignment.MiddleLeft },
                new RenveFenStyle() { Name = StyleName.DetailHeader.ToString(), FullName = StyleName.DetailHeader.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, BackgroundColour = Color.LightGreen },
                new RenveFenStyle() { Name = StyleName.DetailHeaderNumeric.ToString(), FullName = StyleName.DetailHeaderNumeric.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightGreen, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.DetailHeaderPercentage.ToString(), FullName = StyleName.DetailHeaderPercentage.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleLeft, BackgroundColour = Color.LightGreen, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.DetailHeaderInt.ToString(), FullName = StyleName.DetailHeaderInt.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightGreen, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.DetailHeaderDate.ToString(), FullName = StyleName.DetailHeaderDate.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightGreen, Format = dateFormat },
                new RenveFenStyle() { Name = StyleName.DetailHeaderTime.ToString(), FullName = StyleName.DetailHeaderTime.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightGreen, Format = formattedPercentageFormat },
                new RenveFenStyle() { Name = StyleName.DetailHeaderFormattedNumber.ToString(), FullName = StyleName.DetailHeaderFormattedNumber.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightGreen, Format = taxReturnPercentageFormat },

                // Financial Statement Heirarchy
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeader.ToString(), FullName = StyleName.FinancialStatementHeader.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Orange, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderMonetary.ToString(), FullName = StyleName.FinancialStatementHeaderMonetary.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Orange, Format = percentageFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderNumeric.ToString(), FullName = StyleName.FinancialStatementHeaderNumeric.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Orange, Format = taxReturnPercentageFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderPercentage.ToString(), FullName = StyleName.FinancialStatementHeaderPercentage.AsString(EnumFormat.FullyQualifiedName), FontSize = 10, FontStyle = FontStyle.Bold },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderDate.ToString(), FullName = StyleName.FinancialStatementHeaderDate.AsString(EnumFormat.FullyQualifiedName), FontSize = 10, FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleCenter },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderNumber.ToString(), FullName = StyleName.FinancialStatementHeaderNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightGray, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderNumberItalic.ToString(), FullName = StyleName.FinancialStatementHeaderNumberItalic.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Italic,  BackgroundColour = Color.LightGray, Alignment = DataGridViewContentAlignment.MiddleRight, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderNumberHighlighted.ToString(), FullName = StyleName.FinancialStatementHeaderNumberHighlighted.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Yellow, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderNumberCentered.ToString(), FullName = StyleName.FinancialStatementHeaderNumberCentered.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderNumberItalicHighlighted.ToString(), FullName = StyleName.FinancialStatementHeaderNumberItalicHighlighted.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Yellow, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderNumberMismatch.ToString(), FullName = StyleName.FinancialStatementHeaderNumberMismatch.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold | FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightPink, FontColour = Color.Red, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderRight.ToString(), FullName = StyleName.FinancialStatementHeaderRight.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, Format = intFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementHeaderValid.ToString(), FullName = StyleName.FinancialStatementHeaderValid.AsString(EnumFormat.FullyQualifiedName), BackgroundColour = Color.LightGray },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabel.ToString(), FullName = StyleName.FinancialStatementLabel.AsString(EnumFormat.FullyQualifiedName), BackgroundColour = Color.LightGray, Alignment = DataGridViewContentAlignment.MiddleLeft },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelCentered.ToString(), FullName = StyleName.FinancialStatementLabelCentered.AsString(EnumFormat.FullyQualifiedName), BackgroundColour = Color.LightGray, Alignment = DataGridViewContentAlignment.MiddleRight, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelDate.ToString(), FullName = StyleName.FinancialStatementLabelDate.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Italic,  BackgroundColour = Color.LightGray, Alignment = DataGridViewContentAlignment.MiddleRight, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelMonetary.ToString(), FullName = StyleName.FinancialStatementLabelMonetary.AsString(EnumFormat.FullyQualifiedName), BackgroundColour = Color.LightGray, Alignment = DataGridViewContentAlignment.MiddleRight, Format = percentageFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelNumber.ToString(), FullName = StyleName.FinancialStatementLabelNumber.AsString(EnumFormat.FullyQualifiedName), BackgroundColour = Color.LightGray, Alignment = DataGridViewContentAlignment.MiddleRight, Format = formattedPercentageFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelNumericItalic.ToString(), FullName = StyleName.FinancialStatementLabelNumericItalic.AsString(EnumFormat.FullyQualifiedName), BackgroundColour = Color.LightGray, Alignment = DataGridViewContentAlignment.MiddleRight, Format = taxReturnPercentageFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelNumericPercentage.ToString(), FullName = StyleName.FinancialStatementLabelNumericPercentage.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.Yellow },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelPositive.ToString(), FullName = StyleName.FinancialStatementLabelPositive.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleLeft, BackgroundColour = Color.Yellow },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelHighlighted.ToString(), FullName = StyleName.FinancialStatementLabelHighlighted.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleLeft },
                new RenveFenStyle() { Name = StyleName.FinancialStatementLabelNumericHighlighted.ToString(), FullName = StyleName.FinancialStatementLabelNumericHighlighted.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Yellow, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementNumeric.ToString(), FullName = StyleName.FinancialStatementNumeric.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementNumberItalic.ToString(), FullName = StyleName.FinancialStatementNumberItalic.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold | FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.FinancialStatementNumericValid.ToString(), FullName = StyleName.FinancialStatementNumericValid.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold | FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightPink, FontColour = Color.Red, Format = numberFormat },

                // Tax Return
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryMismatchHeader.ToString(), FullName = StyleName.TaxReturnSummaryMismatchHeader.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Orange, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryOountryHeader.ToString(), FullName = StyleName.TaxReturnSummaryOountryHeader.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, Format = royaltyPercentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryHeader.ToString(), FullName = StyleName.TaxReturnSummaryHeader.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, Format = taxReturnPercentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryHeaderNumeric.ToString(), FullName = StyleName.TaxReturnSummaryHeaderNumeric.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryHeaderPercentage.ToString(), FullName = StyleName.TaxReturnSummaryHeaderPercentage.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.WhiteSmoke },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryItemHeader.ToString(), FullName = StyleName.TaxReturnSummaryItemHeader.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Orange, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummarySubSectionHeader.ToString(), FullName = StyleName.TaxReturnSummarySubSectionHeader.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Yellow, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryItemSubSectionHeader.ToString(), FullName = StyleName.TaxReturnSummaryItemSubSectionHeader.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold | FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightPink, FontColour = Color.Red, Format = numberFormat },

                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryMismatchNumber.ToString(), FullName = StyleName.TaxReturnSummaryMismatchNumber.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Orange, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryMismatchItemNumber.ToString(), FullName = StyleName.TaxReturnSummaryMismatchItemNumber.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold | FontStyle.Italic, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightPink, FontColour = Color.Red, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryMismatchItemBoldRedNumber.ToString(), FullName = StyleName.TaxReturnSummaryMismatchItemBoldRedNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Yellow, Format = exchangeRateFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryMismatchPercentage.ToString(), FullName = StyleName.TaxReturnSummaryMismatchPercentage.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Yellow, Format = percentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryElectionsMismatchNumber.ToString(), FullName = StyleName.TaxReturnSummaryElectionsMismatchNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryElectionsItemMismatchNumber.ToString(), FullName = StyleName.TaxReturnSummaryElectionsItemMismatchNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightSalmon, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryThinCappedNumber.ToString(), FullName = StyleName.TaxReturnSummaryThinCappedNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightSteelBlue, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryThinCappedItemNumber.ToString(), FullName = StyleName.TaxReturnSummaryThinCappedItemNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.WhiteSmoke, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryThinNumber.ToString(), FullName = StyleName.TaxReturnSummaryThinNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Lavender, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryThinItemNumber.ToString(), FullName = StyleName.TaxReturnSummaryThinItemNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.PaleGoldenrod, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryMonetaryNumber.ToString(), FullName = StyleName.TaxReturnSummaryMonetaryNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, Format = percentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryMonetaryItemNumber.ToString(), FullName = StyleName.TaxReturnSummaryMonetaryItemNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, Format = taxReturnPercentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryCappingMonetaryNumber.ToString(), FullName = StyleName.TaxReturnSummaryCappingMonetaryNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.Orange, Format = taxReturnPercentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryCappingMonetaryItemNumber.ToString(), FullName = StyleName.TaxReturnSummaryCappingMonetaryItemNumber.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.PaleGoldenrod, Format = taxReturnPercentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummarySymbol.ToString(), FullName = StyleName.TaxReturnSummarySymbol.AsString(EnumFormat.FullyQualifiedName), FontName = "Wingdings", FontSize = 13, Alignment = DataGridViewContentAlignment.MiddleCenter },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryBoldRate.ToString(), FullName = StyleName.TaxReturnSummaryBoldRate.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.DarkCyan, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryBoldCentered.ToString(), FullName = StyleName.TaxReturnSummaryBoldCentered.AsString(EnumFormat.FullyQualifiedName), Alignment = DataGridViewContentAlignment.MiddleRight, Format = exchangeRateFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryBoldSmall.ToString(), FullName = StyleName.TaxReturnSummaryBoldSmall.AsString(EnumFormat.FullyQualifiedName), FontSize = 9, FontStyle = FontStyle.Bold, BackgroundColour = Color.LightGray },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryBoldNumeric.ToString(), FullName = StyleName.TaxReturnSummaryBoldNumeric.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.LightBlue },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryBoldNumericBlue.ToString(), FullName = StyleName.TaxReturnSummaryBoldNumericBlue.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, BackgroundColour = Color.DeepSkyBlue, Alignment = DataGridViewContentAlignment.MiddleCenter },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryBoldLabel.ToString(), FullName = StyleName.TaxReturnSummaryBoldLabel.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleLeft, BackgroundColour = Color.LightBlue },                
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryItalicLabel.ToString(), FullName = StyleName.TaxReturnSummaryItalicLabel.AsString(EnumFormat.FullyQualifiedName), FontSize = 9, Alignment = DataGridViewContentAlignment.MiddleCenter },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryLabel.ToString(), FullName = StyleName.TaxReturnSummaryLabel.AsString(EnumFormat.FullyQualifiedName), FontSize = 9, Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.WhiteSmoke },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryHighlightedLabel.ToString(), FullName = StyleName.TaxReturnSummaryHighlightedLabel.AsString(EnumFormat.FullyQualifiedName), FontSize = 9, Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.Yellow },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryWarningLabel.ToString(), FullName = StyleName.TaxReturnSummaryWarningLabel.AsString(EnumFormat.FullyQualifiedName), FontSize = 9, Alignment = DataGridViewContentAlignment.MiddleCenter, BackgroundColour = Color.Orange },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryWarningNumeric.ToString(), FullName = StyleName.TaxReturnSummaryWarningNumeric.AsString(EnumFormat.FullyQualifiedName), FontSize = 9, Alignment = DataGridViewContentAlignment.MiddleCenter, Format = percentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryErrorLabel.ToString(), FullName = StyleName.TaxReturnSummaryErrorLabel.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightSeaGreen, Format = numberFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryErrorItalicNumeric.ToString(), FullName = StyleName.TaxReturnSummaryErrorItalicNumeric.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightSeaGreen, Format = percentageFormat },
                new RenveFenStyle() { Name = StyleName.TaxReturnSummaryErrorNumeric.ToString(), FullName = StyleName.TaxReturnSummaryErrorNumeric.AsString(EnumFormat.FullyQualifiedName), FontStyle = FontStyle.Bold, Alignment = DataGridViewContentAlignment.MiddleRight, BackgroundColour = Color.LightSeaGreen, Format = taxReturnPercentageFormat }
            };

            // The list is returned as built, and this method keeps no reference to it. Every call
            // creates new RenveFenStyle objects, so changes a caller makes to one returned list do
            // not appear in a list from another call. Padding is set per entry in the same way:
            // HierarchyElement uses PadLeft 16 and HierarchyDimension uses PadLeft 8, so element
            // text starts twice as far in as dimension text, in whatever unit RenveFenStyle
            // applies.
            return styleList;
        }
    }
}
