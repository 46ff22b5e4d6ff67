/*
 * Builds the group deferred tax disclosure grid for one date range, giving each company returned
 * for the group and user its own column, converted into the group's reporting currency and scaled
 * by that company's inclusion percentage. Company data is loaded first into lists that share the
 * company's position as index. Attributable items (DDT_B, DDT_C) and valuation allowances are then
 * pooled into in-memory tables keyed by display text. Next come the movement rows from the DDT_A
 * template items, which keep a running balance per company. That balance is checked against the
 * attributable-item totals within a tolerance, and the grid is returned with its header elements.
 */
#pragma warning disable 1591

namespace RenveFen.Logic {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using RenveFen.Data;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Data.Grid;
    using RenveFen.Data.Helpers;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Logic.Calculations.Global;
    using RenveFen.Utilities;
    using RenveFen.Utilities.WaitOperations;
    using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
    using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;

    public static partial class GroupLogic {
        /// <summary>
        /// Returns the header element list (calc type, options, dates, group, reporting currency,
        /// companies, current calculations, DDT headers) together with the grid. ddtType chooses
        /// the valuation allowance layout: MoveBalance gives Opening/Change/Closing rows pooled
        /// over all companies, and Movement gives closing amounts per company. Each company name
        /// becomes both a DataTable column name and a grid column key, so names must be distinct; a
        /// repeated name makes DataColumnCollection.Add throw.
        /// </summary>
        public static async Task<GridResult> CreateStandardGroupDDTXML(
            IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, DDTType ddtType,
            int currentUserID, params string[] pages) {
            // Only the reconciliation check near the end uses this, to round both sides before
            // they are compared.
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            var grp = DatabaseSelector.SelectGroup(db, groupID);
            var reportingCurrency = DatabaseSelector.SelectCurrency(db, grp.ReportingCurrencyID);
            // The order of this list fixes the column order, and position i indexes every parallel
            // list built below (list, acquired, disposed, disposalAmounts, calcHeaders,
            // ddtHeaders, currencyDiff, recs, fxAdjustments and the per-company totals).
            var coys = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);

            // Get templates
            var template = DatabaseSelector.SelectTemplateByName(db, "Disclosure on Deferred Tax");
            // The DDT_A, DDT_B and DDT_C template groups found here give the section labels, and
            // DDT_A also supplies the item rows of the movement section.
            var templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, template.TemplateID);

            // Tolerance for the reconciliation check, in functional-currency units; each company
            // converts it to reporting currency later and never lets it fall below this value.
            var tolerance = 0.07M;

            // These lists receive exactly one entry per company on every path through the loop
            // below, skipped companies included, so index i always refers to coys[i].
            var list = new List<CompanyGroupDDTData>();
            var acquired = new List<bool>();
            var disposed = new List<bool>();
            var disposalAmounts = new List<decimal>();
            var anyAcquisitions = false;
            var anyDisposals = false;
            // Keyed by CompanyID rather than by position; each later loop looks it up through
            // coys[i].CompanyID.
            var skipCoy = new Dictionary<int, bool>();
            var calcHeaders = new List<CalcHeader>();
            var ddtHeaders = new List<DDTHeader>();
            var anyMismatch = false;
            var anyCBC = false;

            var waitChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // The measured task counts up to coys.Count and is advanced once per company before
            // that company's data is fetched.
            var waitTask = WaitOperationUpdateChannel.CreateMeasuredTask("Combined DDT Progress:", coys.Count);
            await waitChannel.SendUpdateAsync(waitTask);

            // Process companies
            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];
                // The position i is sent before the company is processed, so the progress counter
                // shows how many companies are already done.
                await waitChannel.SendUpdateAsync(waitTask.UpdateTask("Processing: " + coy.CompanyName, i));

                // All per-company figures used afterwards (tax years, periods, calculation items,
                // DTC and DDT items, previous-period data) come from this call, and every later
                // step reads them back from list[i].
                var result = await GetDDTGroupDataForCompany(db, groupID, coy, startDate, endDate);
                list.Add(result);

                // A company with no tax years in the range is marked as skipped. It still gets
                // false/zero placeholders in every list so that indexes stay aligned, and later
                // sections show N/A or blanks in its column.
                if (result.TaxYears.Count > 0) {
                    skipCoy[coy.CompanyID] = false;
                    // Acquisition counts when the date lies in [startDate, endDate): an
                    // acquisition on startDate counts, one on endDate does not. Only the date part
                    // of the acquisition is compared.
                    if (coy.AcquisitionDate != null && coy.AcquisitionDate.Value.Date >= startDate &&
                        coy.AcquisitionDate.Value.Date < endDate) {
                        if (!anyAcquisitions)
                            anyAcquisitions = true;
                        acquired.Add(true);
                    } else {
                        acquired.Add(false);
                    }

                    // Disposal uses the mirror window (startDate, endDate]: a disposal on endDate
                    // counts, one on startDate does not.
                    if (coy.DisposalDate != null
                        && coy.DisposalDate.Value.Date <= endDate
                        && coy.DisposalDate.Value.Date > startDate
                    ) {
                        if (!anyDisposals)
                            anyDisposals = true;
                        disposed.Add(true);
                        // Every company starts at 0. Only the "Change on disposal" row overwrites
                        // this, and the closing balance step adds the stored amount back into that
                        // company's foreign currency adjustment.
                        disposalAmounts.Add(0M);
                    } else {
                        disposed.Add(false);
                        disposalAmounts.Add(0M);
                    }
                } else {
                    skipCoy[coy.CompanyID] = true;
                    acquired.Add(false);
                    disposed.Add(false);
                    disposalAmounts.Add(0M);
                }

                // Set by any company with CBC entries, skipped companies included; it only sets
                // GroupCBCAvailable on the options.
                if (result.CBCs.Count > 0) anyCBC = true;

                // The null placeholders become empty CurrentCalculation and DDT objects when the
                // header lists are written, which keeps those lists the same length as the company
                // list.
                if (skipCoy[coy.CompanyID]) {
                    calcHeaders.Add(null);
                    ddtHeaders.Add(null);
                } else {
                    calcHeaders.Add(result.MostRecentCalculation);
                    ddtHeaders.Add(result.MostRecentDDT);
                    // Only companies that were not skipped can raise the group mismatch flag,
                    // which later colours the item 2 total and marks the closing and net totals as
                    // errors.
                    if (result.MostRecentDTCMismatch)
                        anyMismatch = true;
                }
            }

            // Invariant culture keeps the decimal columns independent of the user's locale.
            // tableNet serves only as a source of scratch rows for the asset/liability split, and
            // its rows are never added to it.
            var tableB = new DataTable { Locale = CultureInfo.InvariantCulture };
            var tableC = new DataTable { Locale = CultureInfo.InvariantCulture };
            var tableCE = new DataTable { Locale = CultureInfo.InvariantCulture };
            var tableNet = new DataTable { Locale = CultureInfo.InvariantCulture };

            tableB.Columns.Add("Item", typeof(string));
            tableB.Columns.Add("Total", typeof(decimal));
            tableC.Columns.Add("Item", typeof(string));
            tableC.Columns.Add("Total", typeof(decimal));
            tableNet.Columns.Add("Item", typeof(string));
            tableNet.Columns.Add("Total", typeof(decimal));

            // Under MoveBalance the valuation allowance table has fixed Opening/Change/Closing
            // columns and no per-company columns. Under Movement it has a Total column plus one
            // column per company. Any other value leaves tableCE without columns, and the switch
            // further down fills no rows for it.
            switch (ddtType) {
                case DDTType.MoveBalance:
                    tableCE.Columns.Add("Item", typeof(string));
                    tableCE.Columns.Add("Opening", typeof(decimal));
                    tableCE.Columns.Add("Change", typeof(decimal));
                    tableCE.Columns.Add("Closing", typeof(decimal));
                    break;
                case DDTType.Movement:
                    tableCE.Columns.Add("Item", typeof(string));
                    tableCE.Columns.Add("Total", typeof(decimal));
                    break;
            }

            // Adds one decimal column per company, named by company name, to the B, C and net
            // tables, and to the CE table only in Movement mode.
            for (var i = 0; i < coys.Count; i++) {
                tableB.Columns.Add(coys[i].CompanyName, typeof(decimal));
                tableC.Columns.Add(coys[i].CompanyName, typeof(decimal));
                tableNet.Columns.Add(coys[i].CompanyName, typeof(decimal));
                if (ddtType == DDTType.Movement)
                    tableCE.Columns.Add(coys[i].CompanyName, typeof(decimal));
            }

            // Rows are gathered in sorted dictionaries keyed by display text. The same text from
            // different companies therefore merges into one row, and rows come out in key order
            // rather than in item sequence.
            var bItems = new SortedDictionary<string, DataRow>();
            var cItems = new SortedDictionary<string, DataRow>();
            var ceItems = new SortedDictionary<string, DataRow>();
            var anyCurrencyDiff = false;
            // Gets one entry per company, so the seq 3 style check can index it for skipped
            // companies too.
            var currencyDiff = new List<bool>();
            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];
                currencyDiff.Add(false);
                if (!skipCoy[coy.CompanyID]) {
                    var data = list[i];
                    // Attributable items come from the last tax period only; the per-period
                    // dictionaries are keyed by TaxPeriodID.
                    var calcGroups = data.CalculationGroups[data.LastTaxPeriod.TaxPeriodID];
                    var calcItems = data.CalculationItems[data.LastTaxPeriod.TaxPeriodID];
                    var dtcItems = data.MostRecentDTCItems;
                    var dtcOpeningBalances = data.MostRecentDTCOpeningBalances;
                    var ddtItems = data.MostRecentDDTItems;
                    var ddtMappings = data.MostRecentDDTMappings;

                    // Picks the tax year that contains startDate. The result is dereferenced
                    // without a check, so a company with tax years in which none spans startDate
                    // would throw on the next line.
                    var taxYear = data.TaxYears.FirstOrDefault(tfr => tfr.StartDate <= startDate && tfr.EndDate >= startDate);

                    var localCurrency = FetchHelper.SelectLC(db, data.Company.CompanyID, taxYear.StartDate);
                    var functionalCurrency = FetchHelper.SelectFC(db, data.Company.CompanyID, taxYear.StartDate);

                    // Any company whose local and functional currencies differ turns on the seq 3
                    // row of the movement section, and its own flag decides that row's cell style.
                    if (localCurrency.CurrencyID != functionalCurrency.CurrencyID) {
                        anyCurrencyDiff = true;
                        currencyDiff[i] = true;
                    }

                    var swapped = false;
                    // The FC-to-reporting-currency rate for the last tax period is used for every
                    // B, C and valuation allowance amount of this company. The out flag gives the
                    // direction of the stored rate, and SwapClosing flips it again: swapped true
                    // with SwapClosing true ends as false.
                    var currency = FetchHelper.FetchExchangeRate(db, data.LastTaxPeriod.TaxPeriodID,
                        functionalCurrency.CurrencyID, reportingCurrency.CurrencyID, out swapped);

                    if (currency.SwapClosing)
                        swapped = !swapped;

                    var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_B");

                    // Sequence ordering only sets the order of processing within one company; the
                    // sorted dictionary decides the order in which the rows are shown.
                    foreach (var calcItem in EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                 .OrderBy(ci => ci.Sequence)) {
                        DataRow table = null;
                        // Reuses the row already created for this display text by an earlier item
                        // or company. NewRow creates a row that stays detached until the rows are
                        // added after all companies are processed.
                        if (bItems.ContainsKey(calcItem.DisplayText))
                            table = bItems[calcItem.DisplayText];
                        else {
                            table = tableB.NewRow();
                            bItems[calcItem.DisplayText] = table;
                            table["Item"] = calcItem.DisplayText;
                        }

                        var item = EnumerableFilter.FilterByCalculationGroupAndItem(
                            ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);

                        // A stored DDT item is recognised by a non-zero CreatedByUserID; otherwise
                        // the amount is taken as 0.
                        var value = 0M;
                        if (item.CreatedByUserID != 0)
                            value = item.FCCurrentYearValue;

                        // Scales to the group's share, for example 1000 at 60% gives 600, before
                        // the currency conversion.
                        value = value * coy.InclusionPercentage / 100M;

                        // A disposed company contributes 0 here; its balance leaves through the
                        // "Change on disposal" row instead.
                        if (disposed[i])
                            value = 0M;

                        value = currency.AtClosingRate(value, swapped);

                        // Reads what this company already has in the row, so two items with the
                        // same display text in one company are added together.
                        var currentValue = MiscUtils.GetCellValueOrDefault<decimal>(table, coy.CompanyName);

                        // The company cell is written only for stored items. A missing item leaves
                        // the cell empty, and Part 2 later shows it as 0 in the InfoOther style.
                        if (item.CreatedByUserID != 0)
                            table[coy.CompanyName] = currentValue + value;

                        // The Total cell is updated on every pass, adding 0 for missing items, so
                        // it is always set and the later (decimal) cast on it cannot meet DBNull.
                        var total = MiscUtils.GetCellValueOrDefault<decimal>(table, "Total");
                        total += value;
                        table["Total"] = total;
                    }

                    // The DDT_C group repeats the DDT_B steps exactly, filling tableC through
                    // cItems.
                    calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_C");

                    foreach (var calcItem in EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                 .OrderBy(ci => ci.Sequence)) {
                        DataRow table = null;
                        if (cItems.ContainsKey(calcItem.DisplayText))
                            table = cItems[calcItem.DisplayText];
                        else {
                            table = tableC.NewRow();
                            cItems[calcItem.DisplayText] = table;
                            table["Item"] = calcItem.DisplayText;
                        }

                        var item = EnumerableFilter.FilterByCalculationGroupAndItem(
                            ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);

                        var value = 0M;
                        if (item.CreatedByUserID != 0)
                            value = item.FCCurrentYearValue;

                        value = value * coy.InclusionPercentage / 100M;

                        if (disposed[i])
                            value = 0M;

                        value = currency.AtClosingRate(value, swapped);

                        var currentValue = MiscUtils.GetCellValueOrDefault<decimal>(table, coy.CompanyName);

                        if (item.CreatedByUserID != 0)
                            table[coy.CompanyName] = currentValue + value;

                        var total = MiscUtils.GetCellValueOrDefault<decimal>(table, "Total");
                        total += value;
                        table["Total"] = total;
                    }

                    // Valuation allowance rows are built only from DTC items that link to another
                    // DTC item.
                    switch (ddtType) {
                        case DDTType.MoveBalance:
                            var balanceItems = new List<DDTItem>();
                            // For each linking DTC item, finds the first mapping whose DTC item is
                            // the link target and collects that mapping's DDT item; the break
                            // stops the search at the first match.
                            foreach (var dtcItem in dtcItems) {
                                if (dtcItem.LinkedDTCItemID != null)
                                    foreach (var ddtMapping in ddtMappings) {
                                        if (ddtMapping.DTCItemID == dtcItem.LinkedDTCItemID) {
                                            balanceItems.Add(EnumerableFilter.FilterItem(ddtItems, ddtMapping.DDTItemID));
                                            break;
                                        }
                                    }
                            }

                            // Several linking items can lead to the same DDT item, so repeats are
                            // removed (by the type's default equality) before amounts are summed.
                            balanceItems = new List<DDTItem>(balanceItems.Distinct());

                            if (balanceItems.Count > 0) {
                                var swappedLocal = false;
                                if (FetchHelper.FetchExchangeRate(db, data.LastTaxPeriod.TaxPeriodID,
                                        localCurrency.CurrencyID, functionalCurrency.CurrencyID, out swappedLocal).SwapClosing)
                                    swappedLocal = !swappedLocal;

                                // For each collected DDT item, the opening and closing amounts are
                                // summed over its mappings that have a DTC item.
                                foreach (var ddtItem in balanceItems) {
                                    var opening = 0M;
                                    var closing = 0M;
                                    foreach (var ddtMapping in EnumerableFilter.FilterByDDTItem(ddtMappings, ddtItem.DDTItemID)
                                                 .Where(x => x.DTCItemID.HasValue)) {
                                        var mappedDtcItem = EnumerableFilter.FilterItem(dtcItems, ddtMapping.DTCItemID.Value);
                                        // Uses the first DTC item that links to the mapped DTC
                                        // item; the break means later linking items are not
                                        // counted.
                                        foreach (var linkedDtcItem in dtcItems) {
                                            if (linkedDtcItem.LinkedDTCItemID == mappedDtcItem.DTCItemID) {
                                                var dtcOpeningBalance = EnumerableFilter.FilterByCalculationGroupAndItem(
                                                    dtcOpeningBalances, linkedDtcItem.CalculationGroupID,
                                                    linkedDtcItem.CalculationItemID);

                                                // The opening amount is included only when an
                                                // opening balance record is stored for that item,
                                                // and it is converted at the opening rate, not the
                                                // closing rate.
                                                if (dtcOpeningBalance.CreatedByUserID != 0) {
                                                    var openingRc = currency.AtOpeningRate(dtcOpeningBalance.FCOpeningDT, swapped);
                                                    opening += openingRc;
                                                }

                                                // The closing deferred tax comes from DTCLogic.GetDT
                                                // on the item's closing CA, TB and rate, and is then
                                                // converted at the closing rate.
                                                var closingOc = DTCLogic.GetDT(linkedDtcItem.FCClosingCA, linkedDtcItem.FCClosingTB,
                                                    linkedDtcItem.ClosingRate);
                                                var closingRc = currency.AtClosingRate(closingOc, swapped);

                                                closing += closingRc;
                                                break;
                                            }
                                        }
                                    }

                                    // Change is taken before scaling, and scaling is linear, so
                                    // scaled Change still equals scaled Closing minus scaled
                                    // Opening. For example, opening 200 and closing 260 give a
                                    // change of 60; at 50% these become 100, 30 and 130.
                                    var change = closing - opening;
                                    // The row is labelled by the calculation item behind the DDT
                                    // item, so allowances from different companies with the same
                                    // label share one row.
                                    var ceCalcItem = EnumerableFilter.FilterItem(calcItems, (long?)ddtItem.CalculationItemID);

                                    DataRow table2 = null;
                                    if (ceItems.ContainsKey(ceCalcItem.DisplayText))
                                        table2 = ceItems[ceCalcItem.DisplayText];
                                    else {
                                        table2 = tableCE.NewRow();
                                        ceItems[ceCalcItem.DisplayText] = table2;
                                        table2["Item"] = ceCalcItem.DisplayText;
                                    }

                                    // An unset DataRow cell holds DBNull, whose ToString is empty,
                                    // so a fresh Opening cell reads as 0.
                                    var currentValue = string.IsNullOrEmpty(table2["Opening"].ToString())
                                        ? 0M
                                        : (decimal)table2["Opening"];

                                    // For a disposed company the row is still created and written
                                    // back, but its amounts are not added.
                                    opening = opening * coy.InclusionPercentage / 100M;

                                    if (!disposed[i])
                                        currentValue += opening;

                                    table2["Opening"] = currentValue;

                                    currentValue = string.IsNullOrEmpty(table2["Change"].ToString())
                                        ? 0M
                                        : (decimal)table2["Change"];

                                    change = change * coy.InclusionPercentage / 100M;

                                    if (!disposed[i])
                                        currentValue += change;

                                    table2["Change"] = currentValue;

                                    currentValue = string.IsNullOrEmpty(table2["Closing"].ToString())
                                        ? 0M
                                        : (decimal)table2["Closing"];

                                    closing = closing * coy.InclusionPercentage / 100M;

                                    if (!disposed[i])
                                        currentValue += closing;

                                    table2["Closing"] = currentValue;
                                }
                            }

                            break;

                        // Movement mode uses the same selection of DDT items but keeps only the
                        // closing amount, and stores it in the company's own column instead of
                        // pooling it.
                        case DDTType.Movement:
                            var movementItems = new List<DDTItem>();
                            foreach (var dtcItem in dtcItems) {
                                if (dtcItem.LinkedDTCItemID != null)
                                    foreach (var ddtMapping in ddtMappings) {
                                        if (ddtMapping.DTCItemID == dtcItem.LinkedDTCItemID) {
                                            movementItems.Add(EnumerableFilter.FilterItem(ddtItems, ddtMapping.DDTItemID));
                                            break;
                                        }
                                    }
                            }

                            movementItems = new List<DDTItem>(movementItems.Distinct());

                            if (movementItems.Count > 0) {
                                var swappedLocal = false;
                                if (FetchHelper.FetchExchangeRate(db, data.LastTaxPeriod.TaxPeriodID,
                                        localCurrency.CurrencyID, functionalCurrency.CurrencyID, out swappedLocal).SwapClosing)
                                    swappedLocal = !swappedLocal;

                                foreach (var ddtItem in movementItems) {
                                    var closing = 0M;
                                    foreach (var ddtMapping in EnumerableFilter.FilterByDDTItem(ddtMappings, ddtItem.DDTItemID)
                                                 .Where(x => x.DTCItemID.HasValue)) {
                                        var mappedDtcItem = EnumerableFilter.FilterItem(dtcItems, ddtMapping.DTCItemID.Value);
                                        foreach (var linkedDtcItem in dtcItems) {
                                            if (linkedDtcItem.LinkedDTCItemID == mappedDtcItem.DTCItemID) {
                                                var closingOc = DTCLogic.GetDT(linkedDtcItem.FCClosingCA, linkedDtcItem.FCClosingTB,
                                                    linkedDtcItem.ClosingRate);
                                                var closingRc = currency.AtClosingRate(closingOc, swapped);

                                                closing += closingRc;
                                                break;
                                            }
                                        }
                                    }

                                    var ceCalcItem = EnumerableFilter.FilterItem(calcItems, (long?)ddtItem.CalculationItemID);

                                    DataRow table3 = null;
                                    if (ceItems.ContainsKey(ceCalcItem.DisplayText))
                                        table3 = ceItems[ceCalcItem.DisplayText];
                                    else {
                                        table3 = tableCE.NewRow();
                                        ceItems[ceCalcItem.DisplayText] = table3;
                                        table3["Item"] = ceCalcItem.DisplayText;
                                    }

                                    // Adds to this company's value in the row, so several DDT
                                    // items with the same label are summed.
                                    var currentValue = MiscUtils.GetCellValueOrDefault<decimal>(table3, coy.CompanyName);

                                    // Ownership scaling is applied to the closing amount before it
                                    // is added to the accumulated cell value.
                                    closing = closing * coy.InclusionPercentage / 100M;

                                    if (!disposed[i])
                                        currentValue += closing;

                                    // The cell is written even for a disposed company, which
                                    // leaves an explicit 0 rather than an empty cell.
                                    table3[coy.CompanyName] = currentValue;
                                }
                            }

                            break;
                    }
                }
            }

            // The rows are attached only now, in the dictionary's sorted key order, which is the
            // order the grid sections read them in.
            if (bItems.Count > 0)
                foreach (var pair in bItems)
                    tableB.Rows.Add(pair.Value);
            if (cItems.Count > 0)
                foreach (var pair in cItems)
                    tableC.Rows.Add(pair.Value);
            if (ceItems.Count > 0)
                foreach (var pair in ceItems)
                    tableCE.Rows.Add(pair.Value);

            // Number, percentage and exchange rate formats come from the global settings and
            // travel with the calc type element.
            var type = new CalcType { Value = "Group_Disclosure_DT" };
            type.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
            type.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            type.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

            var calcType = type;
            // The title and the CBC flag become the options element; the dates use the "d MMM
            // yyyy" pattern, for example 1 Jan 2024.
            var calcOptions = new GeneralCalcOptions {
                Title = string.Format("Group Discl. D/T(1) - [{0} - {1} to {2}]",
                    grp.GroupName, startDate.ToString("d MMM yyyy"), endDate.ToString("d MMM yyyy")),
                GroupCBCAvailable = anyCBC,
            };

            var datesList = new XmlList("dl");
            datesList.Add(new StartDate { Value = startDate });
            datesList.Add(new EndDate { Value = endDate });

            // Group, reporting currency and companies are copied into the RenveFen.Data types that
            // are written into the element list.
            var group2 = InitHelper.CopyFrom(new RenveFen.Data.Group(), grp);
            var reportingCurrency2 = InitHelper.CopyFrom(new RenveFen.Data.ReportingCurrency(), reportingCurrency);

            var companyList = new XmlList("col");
            for (var i = 0; i < coys.Count; i++)
                companyList.Add(InitHelper.CopyFrom(new RenveFen.Data.Company(), coys[i]));

            // One entry per company: a skipped company gets a blank CurrentCalculation, so entry i
            // still matches company i.
            var ccList = new XmlList("ccl");
            for (var i = 0; i < calcHeaders.Count; i++) {
                var calcHeader = calcHeaders[i];
                if (calcHeader == null)
                    ccList.Add(new RenveFen.Data.CurrentCalculation());
                else
                    ccList.Add(InitHelper.CopyFrom(new RenveFen.Data.CurrentCalculation(), calcHeader));
            }

            // DDT headers follow the same one-per-company rule, with a blank DDT for each skipped
            // company.
            var ddtList = new XmlList("ddtl");
            for (var i = 0; i < ddtHeaders.Count; i++) {
                var ddtHeader = ddtHeaders[i];
                if (ddtHeader == null)
                    ddtList.Add(new RenveFen.Data.DDT());
                else
                    ddtList.Add(InitHelper.CopyFrom(new RenveFen.Data.DDT(), ddtHeader));
            }

            // closingTotal adds up both the disposal amounts and each company's closing value;
            // totalB, totalC and netTotal hold the Part 2 group totals.
            decimal
                closingTotal = 0M,
                totalB = 0M,
                totalC = 0M,
                netTotal = 0M;

            // recs holds each company's running movement balance: opening, acquisition, disposal,
            // the current-year lines and finally the foreign currency adjustment. It ends up equal
            // to that company's closing value.
            var recs = new List<decimal>(coys.Count);
            var totalsB = new List<decimal>(coys.Count);
            var totalsC = new List<decimal>(coys.Count);
            var netTotals = new List<decimal>(coys.Count);

            // Group-wide sums of the MoveBalance valuation allowance Opening, Change and Closing
            // columns.
            decimal
                openingBalance = 0M,
                changeInAllowance = 0M,
                closingBalance = 0M;

            // Columns are numbered in the order they are added: Item is 0, Total is 1, and the
            // companies follow from 2. The valuation allowance section relies on these fixed
            // numbers.
            var columns = new ColumnList();
            var index = 0;

            RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, index++, "Item", 300, default, 50, 10, null, null, null, null, true, true,
                System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, index++, "Total", 130, default, 50, 10, null, null, null, null, true, null,
                System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

            // The per-company zero entries are added here, in the same loop as the company
            // columns, so every per-company list has coys.Count entries.
            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];
                RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, index++, coy.CompanyName, 130, default, 50, 10, null, null, null, null, true, null,
                    System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
                recs.Add(0M);
                totalsB.Add(0M);
                totalsC.Add(0M);
                netTotals.Add(0M);
            }

            // With a single company there are only columns 0 to 2. This extra column is index 3,
            // where the MoveBalance "Closing Balance" values are written. With two or more
            // companies index 3 already exists.
            if (ddtType == DDTType.MoveBalance && tableCE.Rows.Count > 0 && coys.Count == 1)
                RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, index++, "VA_CLOSING", 130, default, 50, 10, null, null, null, null, true, null,
                    System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

            //
            // Rows
            //
            var rows = new RowList();
            var cells = new CellList();
            var rowIndex = 0;

            cells = new CellList();
            // Title row naming the reporting currency, group and period; columns.Count is passed
            // in the same argument slot that the other calls leave out.
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"),
                string.Format("Group Disclosure 1 on Deferred Tax in {0} - [{1} - {2} to {3}]", reportingCurrency.CurrencyCode,
                    grp.GroupName, startDate.ToString("d MMM yyyy"), endDate.ToString("d MMM yyyy")),
                StyleName.TotalLabelStyle, columns.Count);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells);

            // Heading row; the Item cell is left empty.
            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Total"), "Total", StyleName.HeadingStyle);

            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];
                var colName = string.Empty;
                // Each company heading gets a "Dr / (Cr)" line, plus its inclusion percentage when
                // it is not 100. The format drops trailing zeros, so 62.5000 prints as "62.5%".
                if (coy.InclusionPercentage == 100M)
                    colName = string.Format("{0}\nDr / (Cr)", coy.CompanyName);
                else {
                    var percentage = coy.InclusionPercentage;
                    var percentageS = percentage.ToString("0.##########");
                    colName = string.Format("{0}\nDr / (Cr)\n{1}%", coy.CompanyName, percentageS);
                }
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), colName, StyleName.HeadingStyle);
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells);

            //
            // Start dates
            //
            cells = new CellList();
            // Start date row: the first tax period's start. It is highlighted when it equals the
            // acquisition date, and it gets a warning style when it differs from startDate without
            // being an acquisition.
            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];
                if (skipCoy[coy.CompanyID]) {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A", StyleName.NotApplicableStyle);
                } else {
                    var firstPeriod = list[i].FirstTaxPeriod;
                    var date = firstPeriod.StartDate;
                    var style = StyleName.InfoCellStyle;
                    // Exact DateTime equality, so an acquisition date carrying a time part does
                    // not match.
                    if (coy.AcquisitionDate.HasValue && coy.AcquisitionDate.Value == date) {
                        date = coy.AcquisitionDate.Value;
                        style = StyleName.InfoHighlightCellStyle;
                    } else if (firstPeriod.StartDate != startDate) {
                        style = StyleName.InfoWarningCellStyle;
                    }

                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), date.ToString("d-MMM-yyyy"), style);
                }
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells);

            //
            // End dates
            //
            cells = new CellList();
            // End date row, mirroring the start dates: the last tax period's end, highlighted on
            // an exact match with the disposal date and given a warning style when it differs from
            // endDate.
            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];
                if (skipCoy[coy.CompanyID]) {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A", StyleName.NotApplicableStyle);
                } else {
                    var lastPeriod = list[i].LastTaxPeriod;
                    var date = lastPeriod.EndDate;
                    var style = StyleName.InfoCellStyle;
                    if (coy.DisposalDate.HasValue && coy.DisposalDate.Value == date) {
                        date = coy.DisposalDate.Value;
                        style = StyleName.InfoHighlightCellStyle;
                    } else if (lastPeriod.EndDate != endDate) {
                        style = StyleName.InfoWarningCellStyle;
                    }

                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), date.ToString("d-MMM-yyyy"), style);
                }
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells);

            //
            // Currencies
            //
            cells = new CellList();
            // Shows each company's functional currency next to the group's reporting currency.
            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];
                if (skipCoy[coy.CompanyID]) {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A", StyleName.NotApplicableStyle);
                } else {
                    var data = list[i];
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName),
                        string.Format("FC: {0} // RC: {1}", data.FunctionalCurrency.CurrencyCode, reportingCurrency.CurrencyCode),
                        StyleName.InfoCellStyle);
                }
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells);

            var groupA = EnumerableFilter.FilterByCode(templateGroups, "DDT_A");

            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), groupA.DisplayText, StyleName.SubHeadingStyle, null, null,
                CellType.STRING);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            // Sequence 12 is the DDT_A item treated as the closing balance. Its row is not written
            // in the loop below but afterwards at a reserved index, once the reconciliation result
            // is known.
            var totalItem = 12;
            TemplateItem totalTemplateItem = null;
            int totalItemRow = 0, fxRow = 0;
            // Each company's difference between its closing value and its running balance; it
            // fills the foreign currency adjustment row.
            var fxAdjustments = new decimal[coys.Count];
            var anyWarning = false;
            // Before item 2 a "Current year change:" label row is added. Item 10 first reserves an
            // index for the foreign currency row, which is written after the loop. Before item 11,
            // acquisition and disposal rows are added when any company had one.
            foreach (var templateItem in DatabaseSelector.SelectTemplateItemsByGroup(db, groupA.TemplateGroupID)) {
                if (templateItem.Sequence == 2) {
                    cells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Current year change:");
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                }
                else if (templateItem.Sequence == 10)
                    fxRow = rowIndex++;
                else if (templateItem.Sequence == 11 && (anyAcquisitions || anyDisposals)) {
                    // Adds the opening balance of each acquired company; companies not acquired
                    // show 0 in the InfoOther style.
                    if (anyAcquisitions) {
                        cells = new CellList();
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Change on acquisition");

                        var acquisitionTotal = 0M;

                        for (var i = 0; i < coys.Count; i++) {
                            var coy = coys[i];

                            if (skipCoy[coy.CompanyID]) {
                                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A",
                                    StyleName.InputCellSpecialStyle, null, null, CellType.DOUBLE);
                                continue;
                            }

                            var data = list[i];
                            var value = 0M;

                            if (acquired[i]) {
                                // When the range begins at a tax year start, the first period's
                                // item 1 (opening) is used at the opening rate. Otherwise the
                                // previous period's item 12 (closing) is used at the closing rate.
                                if (data.StartMatchesTaxYear) {
                                    var calcGroups = data.CalculationGroups[data.FirstTaxPeriod.TaxPeriodID];
                                    var calcItems = data.CalculationItems[data.FirstTaxPeriod.TaxPeriodID];
                                    var ddtItems = data.DDTItems[data.FirstTaxPeriod.TaxPeriodID];

                                    var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                                    var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                        .Where(ci => ci.Sequence == 1).FirstOrDefault() ?? new CalculationItem();

                                    var item = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                    var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, data.FirstTaxPeriod.StartDate);

                                    var swapped = false;
                                    value = FetchHelper.FetchExchangeRate(db, data.FirstTaxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped)
                                        .AtOpeningRate(item.FCCurrentYearValue, swapped);
                                }
                                else {
                                    var calcGroups = data.PreviousCalculationGroups;
                                    var calcItems = data.PreviousCalculationItems;
                                    var ddtItems = data.PreviousDDTItems;

                                    var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                                    var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                        .Where(ci => ci.Sequence == totalItem).FirstOrDefault() ?? new CalculationItem();

                                    var item = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                    var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, data.PreviousTaxPeriod.StartDate);

                                    var swapped = false;
                                    value = FetchHelper.FetchExchangeRate(db, data.PreviousTaxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped)
                                        .AtClosingRate(item.FCCurrentYearValue, swapped);
                                }
                            }

                            // Scaling comes after conversion, and the amount enters recs, so an
                            // acquired company's running balance starts from this value instead of
                            // from item 1.
                            value = value * coy.InclusionPercentage / 100M;

                            recs[i] = recs[i] + value;
                            var style = acquired[i] ? StyleName.InputCellStyle : StyleName.InfoOtherCellStyle;
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName), value, style, null, null, CellType.DOUBLE);
                            acquisitionTotal += value;
                        }

                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"), acquisitionTotal, StyleName.InputCellStyle, null, null, CellType.DOUBLE);
                        RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                    }

                    if (anyDisposals) {
                        cells = new CellList();
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Change on disposal");

                        var disposalTotal = 0M;

                        for (var i = 0; i < coys.Count; i++) {
                            var coy = coys[i];
                            if (skipCoy[coy.CompanyID]) {
                                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A",
                                    StyleName.InputCellSpecialStyle, null, null, CellType.DOUBLE);
                                continue;
                            }

                            var data = list[i];
                            var value = 0M;

                            // The disposal amount is the sum of the DTC closing deferred tax of
                            // all the company's latest DTC items, converted at the last period's
                            // closing rate and negated, because the balance leaves the group.
                            if (disposed[i]) {
                                var closingOc = 0M;

                                foreach (var dtcItem in data.MostRecentDTCItems) {
                                    closingOc = closingOc + DTCLogic.GetDT(dtcItem.FCClosingCA, dtcItem.FCClosingTB, dtcItem.ClosingRate);
                                }

                                var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, data.LastTaxPeriod.StartDate);
                                var swapped = false;
                                value = FetchHelper.FetchExchangeRate(db, data.LastTaxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped)
                                    .AtClosingRate(closingOc, swapped) * -1;
                            }

                            value = value * coy.InclusionPercentage / 100M;
                            // Kept per company so that the closing balance step can add it back
                            // into that company's foreign currency adjustment.
                            disposalAmounts[i] = value;
                            recs[i] = recs[i] + value;
                            // The disposal also goes into the group closing total, next to the
                            // closing values added at item 12.
                            closingTotal = closingTotal + value;
                            var style = disposed[i] ? StyleName.InputCellStyle : StyleName.InfoOtherCellStyle;
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName), value, style, null, null, CellType.DOUBLE);
                            disposalTotal = disposalTotal + value;
                        }

                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"), disposalTotal, StyleName.InputCellStyle, null, null, CellType.DOUBLE);
                        RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                    }
                }

                // The closing balance item only records its row index and template item; rowIndex
                // is not advanced, and the row is written after reconciliation.
                if (templateItem.Sequence == totalItem) {
                    totalItemRow = rowIndex;
                    totalTemplateItem = templateItem;
                }
                else {
                    cells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), templateItem.DisplayText, null, null, null, CellType.LEFT_ALIGNED);
                }

                var rowTotal = 0M;

                for (var j = 0; j < coys.Count; j++) {
                    var coy = coys[j];
                    // Skipped companies get N/A on every line except item 12, whose cells are
                    // written later from recs.
                    if (skipCoy[coy.CompanyID]) {
                        if (templateItem.Sequence == totalItem)
                            continue;

                        RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A",
                            StyleName.InputCellSpecialStyle, null, null, CellType.DOUBLE);
                        continue;
                    }

                    var data = list[j];
                    var value = 0M;

                    if (templateItem.Sequence == 1) {
                        // Acquired companies show 0 on the opening line, because their opening
                        // amount is on the acquisition row.
                        if (!acquired[j]) {
                            // The functional currency is taken at the start of the first tax year
                            // in the list, not at the first period's start.
                            var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, data.TaxYears[0].StartDate);

                            if (data.StartMatchesTaxYear) {
                                var calcGroups = data.CalculationGroups[data.FirstTaxPeriod.TaxPeriodID];
                                var calcItems = data.CalculationItems[data.FirstTaxPeriod.TaxPeriodID];
                                var ddtItems = data.DDTItems[data.FirstTaxPeriod.TaxPeriodID];

                                var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                                var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                    .Where(ci => ci.Sequence == 1).FirstOrDefault() ?? new CalculationItem();

                                var item = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                var swapped = false;
                                value = FetchHelper.FetchExchangeRate(db, data.FirstTaxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped)
                                    .AtOpeningRate(item.FCCurrentYearValue, swapped);
                            }
                            else {
                                var calcGroups = data.PreviousCalculationGroups;
                                var calcItems = data.PreviousCalculationItems;
                                var ddtItems = data.PreviousDDTItems;

                                var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                                var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                    .Where(ci => ci.Sequence == totalItem).FirstOrDefault() ?? new CalculationItem();

                                var item = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                var swapped = false;
                                value = FetchHelper.FetchExchangeRate(db, data.PreviousTaxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped)
                                    .AtClosingRate(item.FCCurrentYearValue, swapped);
                            }

                            value = value * coy.InclusionPercentage / 100M;

                            recs[j] = recs[j] + value;
                        }
                    }
                    else if (templateItem.Sequence == totalItem) {
                        // Item 12 takes the last period's closing value, converted at the closing
                        // rate with the functional currency of the tax year that spans startDate.
                        var calcGroups = data.CalculationGroups[data.LastTaxPeriod.TaxPeriodID];
                        var calcItems = data.CalculationItems[data.LastTaxPeriod.TaxPeriodID];
                        var ddtItems = data.DDTItems[data.LastTaxPeriod.TaxPeriodID];

                        var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                        var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                            .Where(ci => ci.Sequence == templateItem.Sequence).FirstOrDefault() ?? new CalculationItem();

                        var item = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                        var taxYear = data.TaxYears.Where(tfr => tfr.StartDate <= startDate && tfr.EndDate >= startDate).FirstOrDefault();
                        var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, taxYear.StartDate);

                        var swapped = false;
                        value = FetchHelper.FetchExchangeRate(db, data.LastTaxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped)
                            .AtClosingRate(item.FCCurrentYearValue, swapped);

                        value = value * coy.InclusionPercentage / 100M;
                        // The foreign currency adjustment closes the gap between the closing value
                        // and the running balance. For example, closing 1000 with recs 950 gives
                        // 50, and recs becomes 1000.
                        fxAdjustments[j] = value - recs[j];

                        // For a disposed company the disposal amount is added back. With a closing
                        // value of 0 and a disposal of -300 already in recs, the adjustment is 300
                        // - recs + (-300), and recs ends at -300.
                        if (disposed[j])
                            fxAdjustments[j] = fxAdjustments[j] + disposalAmounts[j];

                        recs[j] = recs[j] + fxAdjustments[j];
                    }
                    else {
                        // When the range does not begin at a tax year start, the previous period's
                        // amount for the same item, converted at the average rate, is subtracted
                        // from the value and from recs.
                        if (!data.StartMatchesTaxYear) {
                            var calcGroups = data.PreviousCalculationGroups;
                            var calcItems = data.PreviousCalculationItems;
                            var ddtItems = data.PreviousDDTItems;

                            var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                            var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                .Where(ci => ci.Sequence == templateItem.Sequence).FirstOrDefault() ?? new CalculationItem();

                            var ddtItem = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                            var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, data.PreviousTaxPeriod.StartDate);

                            var swapped = false;
                            var currency = FetchHelper.FetchExchangeRate(db, data.PreviousTaxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped);

                            var earlyAdj = currency.AtAverageRate(ddtItem.FCCurrentYearValue, swapped, false);
                            earlyAdj = earlyAdj * coy.InclusionPercentage / 100M;

                            // Only items 2 to 11 are adjusted; any other sequence stays 0.
                            switch (templateItem.Sequence) {
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                case 9:
                                case 10:
                                case 11:
                                    value = value - earlyAdj;
                                    recs[j] = recs[j] - earlyAdj;
                                    break;
                            }
                        }

                        // Tax periods are grouped per tax year, split where the local currency
                        // changes. Each period's amount is converted at its own average rate and
                        // scaled.
                        if (data.TaxYears.Count == 1) {
                            var taxYear = data.TaxYears[0];
                            decimal? downStream = null;
                            foreach (var taxPeriod in data.LocalCurrencyChangeTaxPeriodGroups[taxYear.TaxYearID]) {
                                var calcGroups = data.CalculationGroups[taxPeriod.TaxPeriodID];
                                var calcItems = data.CalculationItems[taxPeriod.TaxPeriodID];
                                var ddtItems = data.DDTItems[taxPeriod.TaxPeriodID];

                                var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                                var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                    .Where(ci => ci.Sequence == templateItem.Sequence).FirstOrDefault() ?? new CalculationItem();

                                var ddtItem = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, taxPeriod.StartDate);

                                var swapped = false;
                                var currency = FetchHelper.FetchExchangeRate(db, taxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped);

                                var currentLine = currency.AtAverageRate(ddtItem.FCCurrentYearValue, swapped, false);
                                currentLine = currentLine * coy.InclusionPercentage / 100M;

                                // Within one tax year, each period's amount has the previous
                                // period's line subtracted, and the result becomes the next
                                // period's baseline. For example, 100 then 150 give lines of 100
                                // and 50, adding up to 150.
                                if (downStream != null)
                                    currentLine = currentLine - downStream.Value;

                                downStream = currentLine;

                                switch (templateItem.Sequence) {
                                    case 2:
                                    case 3:
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 7:
                                    case 8:
                                    case 9:
                                    case 10:
                                    case 11:
                                        value = value + currentLine;
                                        recs[j] = recs[j] + currentLine;
                                        break;
                                }
                            }
                        }
                        else {
                            // With several tax years they are processed from the last to the
                            // first, and the baseline is reset at the start of each year.
                            for (var k = data.TaxYears.Count - 1; k >= 0; k--) {
                                var taxYear = data.TaxYears[k];
                                decimal? downStream = null;
                                foreach (var taxPeriod in data.LocalCurrencyChangeTaxPeriodGroups[taxYear.TaxYearID]) {
                                    var calcGroups = data.CalculationGroups[taxPeriod.TaxPeriodID];
                                    var calcItems = data.CalculationItems[taxPeriod.TaxPeriodID];
                                    var ddtItems = data.DDTItems[taxPeriod.TaxPeriodID];

                                    var calcGroup = EnumerableFilter.FilterByCode(calcGroups, "DDT_A");
                                    var calcItem = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
                                        .Where(ci => ci.Sequence == templateItem.Sequence).FirstOrDefault() ?? new CalculationItem();

                                    var ddtItem = EnumerableFilter.FilterByCalculationGroupAndItem(ddtItems, calcGroup.CalculationGroupID, calcItem.CalculationItemID);
                                    var cyCompany = FetchHelper.SelectFC(db, data.Company.CompanyID, taxPeriod.StartDate);

                                    var swapped = false;
                                    var currency = FetchHelper.FetchExchangeRate(db, taxPeriod.TaxPeriodID, cyCompany.CurrencyID, reportingCurrency.CurrencyID, out swapped);

                                    var currentLine = currency.AtAverageRate(ddtItem.FCCurrentYearValue, swapped, false);
                                    currentLine = currentLine * coy.InclusionPercentage / 100M;

                                    if (downStream != null)
                                        currentLine = currentLine - downStream.Value;

                                    downStream = currentLine;

                                    switch (templateItem.Sequence) {
                                        case 2:
                                        case 3:
                                        case 4:
                                        case 5:
                                        case 6:
                                        case 7:
                                        case 8:
                                        case 9:
                                        case 10:
                                        case 11:
                                            value = value + currentLine;
                                            recs[j] = recs[j] + currentLine;
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // The item 12 values go only into closingTotal here; their cells are written
                    // on the closing balance row.
                    if (templateItem.Sequence == totalItem) {
                        closingTotal = closingTotal + value;
                    }
                    else {
                        var style = StyleName.InputCellStyle;

                        // When some companies have differing currencies, the seq 3 cells of the
                        // companies without a difference use the InfoOther style.
                        if (templateItem.Sequence == 3 && anyCurrencyDiff && !currencyDiff[j]) {
                            style = StyleName.InfoOtherCellStyle;
                        }

                        // The current-year line of a company whose latest DTC does not match is
                        // marked in the mismatch style.
                        if (templateItem.Sequence == 2 && data.MostRecentDTCMismatch) {
                            style = StyleName.MismatchStyle;
                        }

                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName), value, style, null, null, CellType.DOUBLE);
                    }

                    rowTotal += value;
                }

                if (templateItem.Sequence != totalItem) {
                    var totalStyle = StyleName.InputCellStyle;

                    // Any non-zero group total on item 6 gives a warning and also marks the final
                    // totals as errors.
                    if (templateItem.Sequence == 6 && rowTotal != 0M) {
                        anyWarning = true;
                        totalStyle = StyleName.WarningCellStyle;
                    }

                    if (templateItem.Sequence == 2 && anyMismatch)
                        totalStyle = StyleName.WarningCellStyle;

                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"), rowTotal, totalStyle, null, null, CellType.DOUBLE);

                    // The item 3 row is shown only when some company has differing currencies.
                    // When it is hidden, its amounts still remain in recs and no index is used.
                    if (templateItem.Sequence != 3)
                        RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                    else if (anyCurrencyDiff)
                        RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                }
            }

            //
            // Foreign currency adjustment
            //
            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Foreign currency adjustment", null, null, null,
                CellType.LEFT_ALIGNED);

            // Skipped companies keep 0 in fxAdjustments, so the sum covers only active companies.
            var fxTotal = fxAdjustments.Sum();

            for (var i = 0; i < coys.Count; i++) {
                var coy = coys[i];

                if (skipCoy[coy.CompanyID]) {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A",
                        StyleName.InputCellSpecialStyle, null, null, CellType.DOUBLE);
                    continue;
                }

                var value = fxAdjustments[i];

                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName),
                    value, StyleName.InputCellStyle, null, null, CellType.DOUBLE);
            }

            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                fxTotal, StyleName.InputCellStyle, null, null, CellType.DOUBLE);
            // The row is written at the index reserved when item 10 was reached, not at the
            // current end of the grid.
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, fxRow, null, true, null, true, null, null, null, null, null, cells);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

            //
            // Part 2: Deferred tax assets and liabilities are attributable to the following items:
            //
            cells = new CellList();
            // Part 2 lists the attributable items per company from the B and C tables built
            // earlier.
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"),
                "Deferred tax assets and liabilities are attributable to the following items:",
                StyleName.SubHeadingStyle, columns.Count);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            var groupB = EnumerableFilter.FilterByCode(templateGroups, "DDT_B");

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), groupB.DisplayText, StyleName.SubHeadingStyle, null, null, CellType.STRING);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            for (var i = 0; i < tableB.Rows.Count; i++) {
                var dataRow = tableB.Rows[i];
                cells = new CellList();
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), dataRow["Item"], null, null, null, CellType.LEFT_ALIGNED);

                // The Total cell is set on every pass while the table is filled, so this cast
                // always has a decimal to read.
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                    (decimal)dataRow["Total"], StyleName.InputCellStyle, null, null, CellType.DOUBLE);

                totalB = totalB + (decimal)dataRow["Total"];

                for (var j = 0; j < coys.Count; j++) {
                    var coy = coys[j];
                    if (skipCoy[coy.CompanyID]) {
                        RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A",
                            StyleName.InputCellSpecialStyle, null, null, CellType.DOUBLE);
                        continue;
                    }

                    // An empty cell means the company had no stored item; it shows as 0 in the
                    // InfoOther style and adds nothing to its column total.
                    var value = MiscUtils.GetCellValue<decimal>(dataRow, coy.CompanyName);
                    totalsB[j] = totalsB[j] + value.GetValueOrDefault();

                    var style = StyleName.InputCellStyle;
                    if (!value.HasValue) {
                        style = StyleName.InfoOtherCellStyle;
                    }

                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName), value.GetValueOrDefault(), style, null, null, CellType.DOUBLE);
                }

                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);
            }

            // Total row for DDT_B; the per-company totals start each company's net figure that is
            // compared with recs.
            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                totalB, StyleName.TotalStyle, null, null, CellType.DOUBLE);
            netTotal = netTotal + totalB;

            for (var j = 0; j < coys.Count; j++) {
                var coy = coys[j];
                netTotals[j] = netTotals[j] + totalsB[j];
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName), totalsB[j], StyleName.TotalStyle, null, null, CellType.DOUBLE);
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            var groupC = EnumerableFilter.FilterByCode(templateGroups, "DDT_C");

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), groupC.DisplayText, StyleName.SubHeadingStyle, null, null, CellType.STRING);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            // The DDT_C section uses the same layout and styles as DDT_B.
            for (var i = 0; i < tableC.Rows.Count; i++) {
                var dataRow = tableC.Rows[i];

                cells = new CellList();
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), dataRow["Item"], null, null, null, CellType.LEFT_ALIGNED);

                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                    (decimal)dataRow["Total"], StyleName.InputCellStyle, null, null, CellType.DOUBLE);

                totalC = totalC + (decimal)dataRow["Total"];

                for (var j = 0; j < coys.Count; j++) {
                    var coy = coys[j];
                    if (skipCoy[coy.CompanyID]) {
                        RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), "N/A",
                            StyleName.InputCellSpecialStyle, null, null, CellType.DOUBLE);
                        continue;
                    }

                    var value = MiscUtils.GetCellValue<decimal>(dataRow, coy.CompanyName);
                    totalsC[j] = totalsC[j] + value.GetValueOrDefault();

                    var style = StyleName.InputCellStyle;
                    if (!value.HasValue)
                        style = StyleName.InfoOtherCellStyle;

                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName),
                        value.GetValueOrDefault(), style, null, null, CellType.DOUBLE);
                }

                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);
            }

            // The DDT_C totals are added to the same net figures, so netTotals[j] holds B plus C
            // for each company.
            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                totalC, StyleName.TotalStyle, null, null, CellType.DOUBLE);
            netTotal += totalC;

            for (var j = 0; j < coys.Count; j++) {
                var coy = coys[j];
                netTotals[j] = netTotals[j] + totalsC[j];
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName),
                    totalsC[j], StyleName.TotalStyle, null, null, CellType.DOUBLE);
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            // Each company's running balance is compared with its B plus C total, after both are
            // rounded to decimalPlaces (Math.Round on decimal rounds midpoints to even).
            var anyError = false;
            var errors = new List<bool>();
            for (var i = 0; i < coys.Count; i++) {
                var data = list[i];

                var net = Math.Round(recs[i], decimalPlaces);
                var combined = Math.Round(netTotals[i], decimalPlaces);
                var tolerance2 = tolerance;

                if (!skipCoy[data.Company.CompanyID]) {
                    var cyCompany = FetchHelper.SelectFC(
                        db,
                        data.Company.CompanyID,
                        data.LastTaxPeriod.StartDate);

                    var swapped = false;
                    // The tolerance is converted from the company's functional currency at the
                    // last period's closing rate. Skipped companies keep the plain value.
                    tolerance2 = FetchHelper.FetchExchangeRate(
                        db,
                        data.LastTaxPeriod.TaxPeriodID,
                        cyCompany.CurrencyID,
                        reportingCurrency.CurrencyID,
                        out swapped).AtClosingRate(tolerance, swapped);
                }

                // The converted tolerance is never below 0.07: 0.07 at a rate giving 0.05 is
                // raised to 0.07, while one giving 0.0875 stays at 0.0875.
                if (tolerance2 < tolerance)
                    tolerance2 = tolerance;

                // A gap over the tolerance marks the company as an error; otherwise its latest DTC
                // mismatch flag decides.
                if (Math.Abs(net - combined) > tolerance2) {
                    anyError = true;
                    errors.Add(true);
                }
                else errors.Add(data.MostRecentDTCMismatch);
            }

            // The warning on item 6 and any DTC mismatch also colour the group closing and net
            // totals as warnings.
            anyError = anyError | anyWarning;
            anyError = anyError | anyMismatch;

            //
            // Closing balance
            //
            cells = new CellList();
            // Needs a template item with sequence 12 in DDT_A; its label heads the row, and the
            // code dereferences it without a check.
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), totalTemplateItem.DisplayText, null, null, null, CellType.LEFT_ALIGNED);
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                closingTotal, anyError ? StyleName.WarningCellStyle : StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);

            var netAssets = tableNet.NewRow();
            netAssets["Item"] = "Companies with a net deferred tax asset";

            var netLiabilities = tableNet.NewRow();
            netLiabilities["Item"] = "Companies with a net deferred tax liability";

            for (var j = 0; j < coys.Count; j++) {
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coys[j].CompanyName),
                    recs[j], errors[j] ? StyleName.WarningCellStyle : StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);
                // Each company's final running balance decides the split: zero and positive
                // balances count as assets, negative ones as liabilities.
                if (recs[j] >= 0)
                    netAssets[coys[j].CompanyName] = recs[j];
                else
                    netLiabilities[coys[j].CompanyName] = recs[j];
            }

            // Written at the index recorded when item 12 was reached, so the closing balance sits
            // in the movement section.
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, totalItemRow, null, true, null, null, null, null, null, null, null, cells);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

            //
            // Net deferred tax asset / (liability)
            //
            cells = new CellList();
            // Net row showing the Part 2 totals (B plus C), in the warning style when the matching
            // running balance did not agree.
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Net deferred tax asset / (liability)", StyleName.SubHeadingStyle);
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                netTotal, anyError ? StyleName.WarningCellStyle : StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);

            for (var j = 0; j < coys.Count; j++) {
                var coy = coys[j];
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName),
                    netTotals[j], errors[j] ? StyleName.WarningCellStyle : StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

            var assetTotal = 0M;
            var liabilityTotal = 0M;

            // A company on one side leaves the other side's cell empty, which reads as 0 when the
            // totals are summed.
            for (var j = 0; j < coys.Count; j++) {
                var cellValue = netAssets[coys[j].CompanyName];
                var value = string.IsNullOrEmpty(cellValue.ToString()) ? 0M : (decimal)cellValue;
                assetTotal = assetTotal + value;

                cellValue = netLiabilities[coys[j].CompanyName];
                value = string.IsNullOrEmpty(cellValue.ToString()) ? 0M : (decimal)cellValue;
                liabilityTotal = liabilityTotal + value;
            }

            netAssets["Total"] = assetTotal;
            netLiabilities["Total"] = liabilityTotal;

            //
            // Companies with a net deferred tax asset
            //
            cells = new CellList();
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), netAssets["Item"], StyleName.SubHeadingStyle, null, null, CellType.LEFT_ALIGNED);
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                (decimal)netAssets["Total"], StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);

            for (var j = 0; j < coys.Count; j++) {
                var coy = coys[j];
                // Skipped companies and companies on the other side get a blank cell rather than
                // 0.
                if (skipCoy[coy.CompanyID]) {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName),
                        "", StyleName.TotalStyle, null, null, CellType.DOUBLE);
                    continue;
                }

                var cellValue = netAssets[coy.CompanyName];
                if (string.IsNullOrEmpty(cellValue.ToString()))
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName),
                        "", StyleName.TotalStyle, null, null, CellType.DOUBLE);
                else
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName),
                        (decimal)cellValue, StyleName.TotalStyle, null, null, CellType.DOUBLE);
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            //
            // Companies with a net deferred tax liability
            //
            cells = new CellList();
            // The liability row follows the same rules as the asset row.
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), netLiabilities["Item"], StyleName.SubHeadingStyle, null, null,
                CellType.LEFT_ALIGNED);
            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"),
                (decimal)netLiabilities["Total"], StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);

            for (var j = 0; j < coys.Count; j++) {
                var coy = coys[j];
                if (skipCoy[coy.CompanyID]) {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName),
                        "", StyleName.TotalStyle, null, null, CellType.DOUBLE);
                    continue;
                }

                var cellValue = netLiabilities[coy.CompanyName];
                if (string.IsNullOrEmpty(cellValue.ToString()))
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName),
                        "", StyleName.TotalStyle, null, null, CellType.DOUBLE);
                else
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName),
                        (decimal)cellValue, StyleName.TotalStyle, null, null, CellType.DOUBLE);
            }

            RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

            //
            // Valuation allowances
            //
            if (tableCE.Rows.Count > 0) {
                if (ddtType == DDTType.MoveBalance) {
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

                    cells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Valuation allowances", StyleName.SubHeadingStyle);
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

                    cells = new CellList();
                    // The explanatory text gets 4 in the argument slot where the title row passes
                    // columns.Count.
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"),
                        "A valuation allowance is included in the following deferred tax items:", null, 4);
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

                    cells = new CellList();
                    // Uses the fixed column numbers 1 to 3: Opening under Total, Change under the
                    // first company, and Closing under the second company or the VA_CLOSING
                    // column.
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, 1, "Opening Balance", StyleName.HeadingStyle);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, 2, "Change in allowance", StyleName.HeadingStyle);
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, 3, "Closing Balance", StyleName.HeadingStyle);
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

                    for (var i = 0; i < tableCE.Rows.Count; i++) {
                        var dataRow = tableCE.Rows[i];

                        cells = new CellList();
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), dataRow["Item"]);

                        // Empty cells read as 0, as in the pooling step.
                        var opening = string.IsNullOrEmpty(dataRow["Opening"].ToString()) ? 0M : (decimal)dataRow["Opening"];
                        openingBalance = openingBalance + opening;
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, 1, opening, StyleName.InputCellStyle, null, null, CellType.DOUBLE);

                        var change = string.IsNullOrEmpty(dataRow["Change"].ToString()) ? 0M : (decimal)dataRow["Change"];
                        changeInAllowance = changeInAllowance + change;
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, 2, change, StyleName.InputCellStyle, null, null, CellType.DOUBLE);

                        var closing = string.IsNullOrEmpty(dataRow["Closing"].ToString()) ? 0M : (decimal)dataRow["Closing"];
                        closingBalance = closingBalance + closing;
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, 3, closing, StyleName.InputCellStyle, null, null, CellType.DOUBLE);

                        RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                    }

                    // The footer row has no label, only the three column sums.
                    cells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, 1, openingBalance, StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, 2, changeInAllowance, StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, 3, closingBalance, StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                }
                else if (ddtType == DDTType.Movement) {
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

                    cells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Valuation allowances", StyleName.SubHeadingStyle);
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

                    cells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"),
                        "A valuation allowance is included in the following deferred tax items:", null, 4);
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);

                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

                    // Per-company column sums for the Movement allowance footer.
                    var totals = new List<decimal>(coys.Count);

                    cells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Total"), "Total\nClosing Balance", StyleName.HeadingStyle);

                    for (var i = 0; i < coys.Count; i++) {
                        var coy = coys[i];

                        var colName = string.Empty;
                        if (coy.InclusionPercentage == 100M)
                            colName = string.Format("{0}\nDr / (Cr)", coy.CompanyName);
                        else {
                            var percentage = coy.InclusionPercentage;
                            var percentageS = percentage.ToString("0.##########");
                            colName = string.Format("{0}\nDr / (Cr)\n{1}%", coy.CompanyName, percentageS);
                        }

                        RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(coy.CompanyName), colName, StyleName.HeadingStyle);
                        totals.Add(0M);
                    }

                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells);
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true);

                    for (var i = 0; i < tableCE.Rows.Count; i++) {
                        var dataRow = tableCE.Rows[i];

                        cells = new CellList();
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), dataRow["Item"]);

                        // Movement mode never writes the Total column, so this starts at 0 and the
                        // row total is built from the company cells.
                        var total = string.IsNullOrEmpty(dataRow["Total"].ToString()) ? 0M : (decimal)dataRow["Total"];

                        // Skipped companies are not shown as N/A here; their empty cells show 0 in
                        // the InfoOther style.
                        for (var j = 0; j < coys.Count; j++) {
                            var coy = coys[j];
                            var value = MiscUtils.GetCellValue<decimal>(dataRow, coy.CompanyName);

                            var style = StyleName.InputCellStyle;
                            if (!value.HasValue)
                                style = StyleName.InfoOtherCellStyle;

                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName), value.GetValueOrDefault(), style, null, null, CellType.DOUBLE);

                            totals[j] = totals[j] + value.GetValueOrDefault();

                            total = total + value.GetValueOrDefault();
                        }

                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"), total, StyleName.TotalStyle, null, null, CellType.DOUBLE);

                        RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                    }

                    cells = new CellList();
                    // The grand total is the sum of the per-company column sums.
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Total"), totals.Sum(), StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);

                    for (var j = 0; j < coys.Count; j++) {
                        var coy = coys[j];

                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(coy.CompanyName), totals[j], StyleName.FinalTotalStyle, null, null, CellType.DOUBLE);
                    }

                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, cells);
                }
            }

            // Columns and rows are sorted once all of them are added, which lets rows such as the
            // foreign currency and closing balance rows be written out of order at reserved
            // indexes.
            columns.Sort();
            rows.Sort();

            // The title and heading rows, plus the Item column, are given as heading rows and
            // column for printing, in landscape.
            var printData = new PrintData {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 2,
            };

            var grid2 = new RenveFen.Data.Grid.Grid {
                PrintData = printData,

                Styles = await GlobalLogic.GetGlobalStyleList(db),
                Columns = columns,
                Rows = rows
            };

            // The element order here is the order in which the header data appears in the result.
            var elements = new XmlList("d");
            elements.Add(calcType);
            elements.Add(calcOptions);
            elements.Add(datesList);
            elements.Add(group2);
            elements.Add(reportingCurrency2);
            elements.Add(companyList);
            elements.Add(ccList);
            elements.Add(ddtList);

            return new GridResult(elements, grid2);
        }
    }
}

#pragma warning restore 1591
