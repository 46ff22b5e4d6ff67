using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using Company = RenveFen.Framework.Model.Entities.Company;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;

namespace RenveFen.Tests.Logic
{
    public class RouteJobTests
    {
        internal static LockInfo Editor(string calculationType) =>
            new LockInfo { CalculationType = calculationType, ItemID = 3, UserID = 4, InstanceID = Guid.NewGuid(), Screen = "Edit", OnceOff = true };

        // Serves the given workbook from a mocked workbook cache as the rendered workbook of (type, id), rendered
        // for company 2 by user 4.
        internal static void CacheWorkbook(FakeRenveFenDbContext db, string type, int id, int workbookID, DevExpress.Spreadsheet.Workbook workbook)
        {
            var cache = new Mock<IWorkbookCache>();
            cache.Setup(c => c.GetOrAddWorkbook(type, id)).ReturnsAsync(new RenderedWorkbookContainer(workbookID, 0, new WorkbookCacheKey(type, id), 2, 4, workbook));
            db.WorkbookCache = cache.Object;
        }

        // CBC/UpdateAllowEdit: the edit flag is stored, the line mode goes to the line the cell type names (T40
        // profit before tax, T79 tax accrued, T80 tax paid) and no other, and the once-off lock is released.
        [Fact]
        public async Task CbcAllowEditSetsTheLineModeOfTheChangedCellOnly()
        {
            var db = new FakeRenveFenDbContext();
            db.CBC.Add(new CBC { CBCID = 1, TaxPeriodID = 8 });

            await CBCLogic.UpdateAllowEdit(db, 8, true, "T79", "M", Editor("CBC"));
            var cbc = db.CBC.Single();
            Assert.True(cbc.AllowEdit);
            Assert.Equal(("M", (string)null, (string)null), (cbc.IncomeTaxAccruedLineMode, cbc.ProfitBeforeTaxLineMode, cbc.IncomeTaxPaidLineMode));
            Assert.Equal(4, cbc.ModifiedByUserID);

            await CBCLogic.UpdateAllowEdit(db, 8, false, "T99", "A", Editor("CBC"));
            Assert.Equal((false, "M", (string)null), (cbc.AllowEdit, cbc.IncomeTaxAccruedLineMode, cbc.ProfitBeforeTaxLineMode));
            Assert.Empty(db.Lock);
        }

        // DTC/UpdateItem then DTC/RollbackItem: pasted closing CA/TB land on the DTC item named by the paste, and a
        // rollback carries them into the opening balances and switches carry-over mode on.
        [Fact]
        public async Task DtcPastedClosingBalancesRollIntoTheOpeningBalances()
        {
            var db = new FakeRenveFenDbContext();
            db.DTCItem.Add(new DTCItem { DTCItemID = 6, OpeningCA = 1m, OpeningTB = 2m });
            db.DTCItem.Add(new DTCItem { DTCItemID = 7 });

            await DTCLogic.UpdateItem(db, new List<XmlDataGridMultiplePaste> { new XmlDataGridMultiplePaste { CalculationItemID = 6, CCA = 150m, CTB = 100m } }, Editor("DTC"));
            var item = db.DTCItem.Find(6L);
            Assert.Equal((150m, 100m, 4), (item.ClosingCA, item.ClosingTB, item.ModifiedByUserID));
            Assert.Equal(0m, db.DTCItem.Find(7L).ClosingCA);

            await DTCLogic.RollbackItem(db, 6, Editor("DTC"));
            Assert.Equal((150m, 100m, true), (item.OpeningCA, item.OpeningTB, item.CarryOverMode));
        }

        // CFC/ChangeCFCCalculationCurrency: the calculation takes the new currency and the CFC_U line of its own
        // calculation is zeroed in both currencies; other lines and other calculations keep their values.
        [Fact]
        public async Task CfcCurrencyChangeZeroesTheCalculationsCfcULine()
        {
            var db = new FakeRenveFenDbContext();
            var cfcU = new CalculationGroup { CalculationGroupID = 1, GroupCode = "CFC_U" };
            var other = new CalculationGroup { CalculationGroupID = 2, GroupCode = "CFC_A" };
            db.CalculationGroup.Add(cfcU);
            db.CalculationGroup.Add(other);
            db.ControlledForeignCompanyCalculation.Add(new ControlledForeignCompanyCalculation { Id = 5, CalculationCalcHeaderId = 30, CurrencyId = 1 });
            CTCItem Item(long id, int header, CalculationGroup group) =>
                new CTCItem { CTCItemID = id, CalcHeaderID = header, CalculationGroupID = group.CalculationGroupID, CalculationGroup = group, CalculationValue = 9m, FCCalculationValue = 9m };
            db.CTCItem.Add(Item(1, 30, cfcU));
            db.CTCItem.Add(Item(2, 30, other));
            db.CTCItem.Add(Item(3, 31, cfcU));

            await RenveFen.Logic.Calculations.Accrual.CFC.CfcOperations.ChangeCfcCalculationCurrency(db, 5, 7);

            Assert.Equal(7, db.ControlledForeignCompanyCalculation.Single().CurrencyId);
            Assert.Equal(new[] { 0m, 0m, 9m, 9m, 9m, 9m }, db.CTCItem.OrderBy(x => x.CTCItemID).ToList().SelectMany(x => new[] { x.CalculationValue, x.FCCalculationValue }));
        }

        // Company/CompanyExists (new-company dialog): a company is found by its exact name only.
        [Fact]
        public async Task CompanyIsFoundByItsExactName()
        {
            var db = new FakeRenveFenDbContext();
            db.Company.Add(new Company { CompanyID = 1, CompanyName = "Acme" });

            Assert.True(await CompanyLogic.CompanyExists(db, "Acme"));
            Assert.False(await CompanyLogic.CompanyExists(db, "Acme Ltd"));
        }
    }
}
