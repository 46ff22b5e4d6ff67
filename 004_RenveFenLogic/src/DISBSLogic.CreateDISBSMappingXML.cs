/*
 * Builds the data payload for a disclosure mapping screen: it loads one view with its header,
 * mappings and items, picks the calculation header for the view's own tax period or for the last
 * period of the previous tax year, and works out the lock and edit state. Each filtered disclosure
 * item is then paired with the calculation items its mappings point to. Every matched calculation
 * item is removed from a working copy, so whatever is left is emitted as the unmapped list. The
 * result is an XmlList of header objects and both item lists, returned with an empty grid.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using User = RenveFen.Framework.Model.Entities.User;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using RenveFen.Logic.Calculations.Global;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        // CTD

        public static async Task<GridResult> CreateDISBSMappingXML(
            IRenveFenDbContext db,
            int viewId,
            bool forPreviousYear,
            LockInfo lockInfo,
            params string[] roles
            )
        {
            // Single throws unless exactly one view has this ID; the includes eager-load the
            // header, tax period, company, mappings and items that later lines navigate.
            DISBSView view = db.DISBSView
                .Include(x => x.DISBSHeader.TaxPeriod)
                .Include(x => x.DISBSHeader.Company)
                .Include(x => x.DISBSMapping)
                .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                .Single(x => x.DISBSViewID == viewId);
            CalcHeader ctc = await db.SelectCalcHeaderByTaxPeriod(view.DISBSHeader.TaxPeriodID);

            // In previous-year mode only ctc is replaced; taxPeriod, taxYear and the header copies
            // below still come from the view's own period.
            if (forPreviousYear)
            {
                TaxYear taxYearPrevious = db.SelectTaxYearPreviousByTaxYear(view.DISBSHeader.TaxPeriod.TaxYearID);
                TaxPeriod taxPeriodLastPrevious = db.SelectTaxPeriodLastForTaxYear(taxYearPrevious.TaxYearID);
                // A last period whose CreatedByUserID is 0 is taken to mean no previous year
                // exists, and the method stops with ArgumentException.
                if (taxPeriodLastPrevious.CreatedByUserID == 0)
                    throw new ArgumentException("No previous year for DTC mapping items.");
                ctc = await db.SelectCalcHeaderByTaxPeriod(taxPeriodLastPrevious.TaxPeriodID);
            }

            /* 2016-05-18: TFS 29151: the calculation must be selected from the taxperiod on the calculation view
                 * and not the latest calculation available
                 */
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, view.DISBSHeader.TaxPeriodID);
            TaxYear taxYear = db.SelectTaxYear(taxPeriod.TaxYearID);
            CalculationState calcState = db.SelectCalculationState(ctc.CalculationStateId);

            // The items come from ctc's period, so in previous-year mode they belong to the
            // previous year's last period.
            List<CTCItem> ctcItems = FetchHelper.FetchCTDISBSItemsToMap(db, ctc.TaxPeriodId);

            List<DISBSItem> disbsItems = FetchHelper.FilterDISBSItemsToMap(view);
            // Current-year mode keeps mappings with a CTCItemID; previous-year mode keeps those
            // with a PreviousCTCItemID, matching the predicate chosen at the isCTCMapped lines.
            List<DISBSMapping> mappedItems = !forPreviousYear ? view.DISBSMapping
                .Where(x => x.CTCItemID != null).ToList() : view.DISBSMapping
                .Where(x => x.PreviousCTCItemID != null).ToList();

            bool isEditable = false;
            var lockCheck = await AccessLogic.TryGetLock(db, lockInfo);
            bool isLocked = lockCheck.Item1;
            Lock lockObj = lockCheck.Item2;

            // The user is the lock's creator, and that name is shown in the lock data.
            User user = await db.SelectUser(lockObj.CreatedByUserID);
            // The screen is editable only when the lock was obtained and the calculation check
            // passes.
            if (isLocked)
                isEditable = DISBSLogic.IsCalculationEditable(db, taxPeriod.TaxPeriodID, roles);
            // A user whose only role is "Preparer (Capture Only)" is always read-only; with that
            // role plus any other, the earlier result stands.
            if ((roles.Length == 1) && roles.Contains("Preparer (Capture Only)"))
                isEditable = false;

            CalcType calcType = new CalcType
            {
                Value = "Disclosure_IS_Mapping",
                NumberFormat =            await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat =        await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat =      await GlobalLogic.CreateExchangeRateFormat(db),
            };

            RenveFen.Data.Lock lockData = new RenveFen.Data.Lock
            {
                UserName = String.Format("{0} {1}", user.FirstName, user.LastName)
            };
            // When the lock is held here, no info is needed; otherwise LockInfo describes the
            // existing lock.
            if (isLocked) lockData.LockInfo = string.Empty;
            else lockData.LockInfo = await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockObj);
            lockData.LockExpiry = LockLogic.GetLockExpiry(lockObj);

            RenveFen.Data.Lock dbLock = InitHelper.CopyFrom(lockData, lockObj);

            CurrentCalculation currentCalculation = InitHelper.CopyFrom(new CurrentCalculation { StateName = calcState.StateName, Editable = isEditable }, ctc);
            RenveFen.Data.TaxPeriod kendoTaxPeriod = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), view.DISBSHeader.TaxPeriod);
            RenveFen.Data.TaxYear kendoTaxYear = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
            RenveFen.Data.Company kendoCompany = InitHelper.CopyFrom(new RenveFen.Data.Company(), view.DISBSHeader.Company);
            RenveFen.Data.DISBS disbsData = InitHelper.CopyFrom(new RenveFen.Data.DISBS(), view.DISBSHeader);

            Func<CTCItem, DISBSMapping, bool> isCTCMapped = (ctcItem, disbsMapping) => ctcItem.CTCItemID == disbsMapping.CTCItemID;
            // The previous-year predicate compares against PreviousCTCItemID, so each mode matches
            // on the same column it filtered on.
            if (forPreviousYear)
                isCTCMapped = (ctcItem, disbsMapping) => ctcItem.CTCItemID == disbsMapping.PreviousCTCItemID;
            // Working copy: matches are removed from it, leaving ctcItems itself intact.
            List<CTCItem> unmappedCTCItems = new List<CTCItem>(ctcItems);


            // mapping item xml

            XmlList mapItemsXml = new XmlList("disbsil");
            foreach (DISBSItem disbsItem in disbsItems)
            {
                MapInfo mapInfo = new MapInfo
                {
                    ID = disbsItem.DISBSItemID,
                    Name = db.SelectCalculationItem(disbsItem.CalculationItemID).DisplayText
                };

                XmlList mappedToXml = new XmlList("mil");
                var mapped = EnumerableFilter.FilterByDISBSItem(mappedItems, disbsItem.DISBSItemID);
                if (mapped.Count > 0)
                {
                    foreach (var disbsMap in mapped)
                    {
                        // Removing from the list being enumerated is only possible because break
                        // follows at once; continuing the loop after Remove would throw
                        // InvalidOperationException.
                        foreach (var ctcItem in unmappedCTCItems)
                        {
                            // Each calculation item can be consumed by only one mapping; if two
                            // mappings point to item 7, only the first gets a child and the second
                            // adds nothing.
                            if (isCTCMapped(ctcItem, disbsMap))
                            {
                                unmappedCTCItems.Remove(ctcItem);
                                string itemName = string.Empty;
                                // Items with a CalculationItemID take that item's display text;
                                // otherwise the group's display text is used.
                                if (ctcItem.CalculationItemID != null)
                                    itemName = db.SelectCalculationItem((long)ctcItem.CalculationItemID).DisplayText;
                                else
                                    itemName = db.SelectCalculationGroup(ctcItem.CalculationGroupID).DisplayText;

                                // The child carries the mapping's ID, not the calculation item's,
                                // whereas unmapped entries below carry CTCItemID.
                                MapInfo mapToInfo = new MapInfo
                                {
                                    ID = disbsMap.DISBSMappingID,
                                    Name = itemName
                                };
                                mappedToXml.Add(mapToInfo);
                                break;
                            }
                        }
                    }
                }
                // The "mil" list is attached even when empty, so every disclosure item has a child
                // list.
                mapInfo.Children.Add(mappedToXml);

                mapItemsXml.Add(mapInfo);
            }


            // unmapped ctc items xml

            XmlList unmappedItemsXml = new XmlList("ctil");
            // What remains was matched by no mapping, in the original fetch order.
            foreach (var ctcItem in unmappedCTCItems)
            {
                string itemName = string.Empty;
                if (ctcItem.CalculationItemID != null)
                    itemName = db.SelectCalculationItem((long)ctcItem.CalculationItemID).DisplayText;
                else
                    itemName = db.SelectCalculationGroup(ctcItem.CalculationGroupID).DisplayText;

                MapInfo mapInfo = new MapInfo
                {
                    ID = ctcItem.CTCItemID,
                    Name = itemName
                };
                unmappedItemsXml.Add(mapInfo);
            }


            // grid
            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            PrintData printData = new PrintData();
            RenveFenStyleList styles = new RenveFenStyleList();

            // The payload holds the header objects first, then the unmapped list, then the mapping
            // list.
            XmlList data =
            new XmlList("d")
            {
                calcType,
                dbLock,
                currentCalculation,
                kendoTaxPeriod,
                kendoTaxYear,
                kendoCompany,
                disbsData,
                unmappedItemsXml,
                mapItemsXml
            };

            Grid grid = new Grid()
            {
                PrintData = printData,
                Styles = styles,
                Columns = columns,
                Rows = rows,
            };

            return new GridResult(data, grid);
        }
    }
}
