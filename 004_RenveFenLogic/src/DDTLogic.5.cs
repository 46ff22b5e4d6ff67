using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using Entities = RenveFen.Framework.Model.Entities;
using Grid = RenveFen.Data.Grid;
using Lock = RenveFen.Data.Lock;
using TaxPeriod = RenveFen.Data.TaxPeriod;
using TaxYear = RenveFen.Data.TaxYear;
using Company = RenveFen.Data.Company;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        public async static Task<GridResult> CreateDDTMappingXML(
            IRenveFenDbContext db,
            int viewId,
            bool mapFromPreviousDTC,
            LockInfo lockInfo,
            params string[] roles)
        {
            GridResult gridResult;

            DDTView view = db
                .DDTView
                .Include(x => x.DDTMapping)
                .Include(x => x.DDTHeader.Company)
                .Include(x => x.DDTHeader.TaxPeriod.TaxYear)
                .Single(x => x.DDTViewID == viewId);

            DDTHeader header = view.DDTHeader;

            // Get the previous year's DT calculation.
            if (mapFromPreviousDTC)
            {
                Entities.TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, view.DDTHeader.TaxPeriod.TaxYearID);
                Entities.TaxPeriod previousTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID);

                // A CreatedByUserID of zero is treated as meaning there is no usable previous
                // period, and the request fails with an ArgumentException.
                if (previousTaxPeriod.CreatedByUserID != 0)
                    header = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, view.DDTHeader.CompanyID, previousTaxPeriod.TaxPeriodID);
                else
                    throw new ArgumentException("No previous year for DTC mapping items.");
            }

            // When mapFromPreviousDTC is set, header points at the previous period, so the
            // calculation, its state and the DTC items all come from that period, while the lock,
            // editability and the returned period, year, company and DDT still use the current
            // view.
            CalcHeader currentCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, header.TaxPeriodID);
            CalculationState calculationState = DatabaseSelector.SelectCalculationState(db, currentCalculation.CalculationStateId);
            List<DTCItem> dtcItems = FetchHelper.FetchDTDDTItemsToMap(db, header.TaxPeriodID);
            // Every DDT item is always listed, even with no mappings, so the screen shows an empty
            // "mil" child for it.
            List<DDTItem> ddtItem = FetchHelper.FetchDDTItemsToMap(db, view.DDTViewID);
            bool editable = false;

            (bool hasLock, Entities.Lock l) = await AccessLogic.TryGetLock(db, lockInfo);
            // The lock owner is read in both cases, so the name shows the user holding the lock,
            // whether that is the caller or someone else.
            Entities.User lockInitiator = await DatabaseSelector.SelectUser(db, l.CreatedByUserID);

            if (hasLock)
                editable = CTCLogic.IsCalculationEditable(db, currentCalculation.Id, roles);

            // The preparer (capture only) is not authorized to make changes here.
            if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
                editable = false;

            CalcType calcType = new()
            {
                Value = "Disclosure_DT_Mapping",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            Lock _lock = new()
            {
                UserName = $"{lockInitiator.FirstName} {lockInitiator.LastName}",
                LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, l),
                LockExpiry = LockLogic.GetLockExpiry(l)
            };
            // CopyFrom runs after the initializer, so fields it copies from the entity may replace
            // the values set above.
            _lock = _lock.CopyFrom(l);

            CurrentCalculation currentCalc = new CurrentCalculation
            {
                StateName = calculationState.StateName,
                Editable = editable
            }.CopyFrom(currentCalculation);
            TaxPeriod taxPeriod = new TaxPeriod().CopyFrom(view.DDTHeader.TaxPeriod);
            TaxYear taxYear = new TaxYear().CopyFrom(view.DDTHeader.TaxPeriod.TaxYear);
            Company company = new Company().CopyFrom(view.DDTHeader.Company);
            DDT ddt = new DDT().CopyFrom(view.DDTHeader);

            // The default match uses the current DTCItemID; when mapping from the previous
            // calculation the mappings are matched on PreviousDTCItemID instead, so the same
            // view's mappings line up with last year's items.
            Func<DTCItem, DDTMapping, bool> MappingMatch = (DTCItem dtcItem, DDTMapping ddtMapping) =>
                dtcItem.DTCItemID == ddtMapping.DTCItemID;

            if (mapFromPreviousDTC)
            {
                MappingMatch = (DTCItem dtcItem, DDTMapping ddtMapping) =>
                    dtcItem.DTCItemID == ddtMapping.PreviousDTCItemID;
            }

            // Copy the list so that mapped items can be removed from it.
            List<DTCItem> remainingDTCItems = new List<DTCItem>(dtcItems);

            XmlList mappedItems = new XmlList("ddtil");
            foreach (DDTItem item in ddtItem)
            {
                MapInfo mapInfo = new()
                {
                    ID = item.DDTItemID,
                    Name = DatabaseSelector.SelectCalculationItem(db, item.CalculationItemID).DisplayText
                };

                XmlList mappedDTCItems = new XmlList("mil");

                List<DDTMapping> maps = EnumerableFilter.FilterByDDTItem(view.DDTMapping, item.DDTItemID);
                if (maps.Count > 0)
                {
                    foreach (DDTMapping map in maps)
                    {
                        foreach (DTCItem dtc in remainingDTCItems)
                        {
                            if (MappingMatch(dtc, map))
                            {
                                // The removal is safe inside the foreach only because the break on
                                // 147 leaves the loop at once; a DTC item can match only one
                                // mapping, so it never appears twice in the output.
                                remainingDTCItems.Remove(dtc);

                                string name = string.Empty;
                                // A DTC item points either at a calculation item or, when
                                // CalculationItemID is null, at a calculation group; the display
                                // name comes from whichever is set.
                                if (dtc.CalculationItemID != null)
                                    name = DatabaseSelector.SelectCalculationItem(db, (long)dtc.CalculationItemID).DisplayText;
                                else
                                    name = DatabaseSelector.SelectCalculationGroup(db, dtc.CalculationGroupID).DisplayText;

                                MapInfo dtcMapInfo = new()
                                {
                                    ID = map.DDTMappingID,
                                    Name = name
                                };
                                mappedDTCItems.Add(dtcMapInfo);
                                break;
                            }
                        }
                    }
                }

                mapInfo.Children.Add(mappedDTCItems);
                mappedItems.Add(mapInfo);
            }

            // Only DTC items left unmatched after the loop above end up here, as the unmapped
            // list.
            XmlList dtcItemsList = new XmlList("dtil");
            foreach (DTCItem dtcItem in remainingDTCItems)
            {
                string dtcName = dtcItem.CalculationItemID == null ?
                    DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID).DisplayText :
                    DatabaseSelector.SelectCalculationItem(db, (long)dtcItem.CalculationItemID).DisplayText;

                DTCInfo dtci = new()
                {
                    ID = dtcItem.DTCItemID,
                    Name = dtcName
                };

                dtcItemsList.Add(dtci);
            }

            Grid.ColumnList columns = new Grid.ColumnList();
            Grid.RowList rows = new Grid.RowList();
            Grid.PrintData printData = new Grid.PrintData();
            Grid.RenveFenStyleList styles = new Grid.RenveFenStyleList();
            // The element order here defines the layout of the returned document; the grid parts
            // stay empty because this screen shows lists only.
            XmlList dtego = new XmlList("d");
            dtego.Add(calcType);
            dtego.Add(_lock);
            dtego.Add(currentCalc);
            dtego.Add(taxPeriod);
            dtego.Add(taxYear);
            dtego.Add(company);
            dtego.Add(ddt);
            dtego.Add(dtcItemsList);
            dtego.Add(mappedItems);
            Grid.Grid grid = new Grid.Grid() { PrintData = printData, Styles = styles, Columns = columns, Rows = rows };

            gridResult = new GridResult(dtego, grid);

            return gridResult;
        }
    }
}
