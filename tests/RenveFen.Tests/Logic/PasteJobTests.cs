using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Tests.Logic
{
    public class PasteJobTests
    {
        // CTC/UpdateListOfCellValues: a DTC closing CA/TB cell posted as the client posts it (CellType.Formula) is
        // routed by its control type to the DTC item update (closing CA/TB land on the item the cell names), nothing
        // is reported back, and the once-off lock is released.
        [Fact]
        public async Task PostedDtcFormulaCellIsRoutedToTheDtcItem()
        {
            var db = new FakeRenveFenDbContext();
            db.DTCItem.Add(new DTCItem { DTCItemID = 6 });
            db.DTCItem.Add(new DTCItem { DTCItemID = 7 });

            var cell = new XmlDataGridMultiplePaste { CellType = CellType.Formula, ControlType = "DTC", CalculationItemID = 6, CCA = 150m, CTB = 100m };
            var messages = await CTCLogic.UpdateListOfCellValues(db, new List<XmlDataGridMultiplePaste> { cell }, RouteJobTests.Editor("DTC"));

            Assert.Empty(messages);
            Assert.Equal((150m, 100m), (db.DTCItem.Find(6L).ClosingCA, db.DTCItem.Find(6L).ClosingTB));
            Assert.Equal(0m, db.DTCItem.Find(7L).ClosingCA);
            Assert.Empty(db.Lock);
        }

        // CTC/UpdateListOfCellValues: a GLR account cell posted as the client posts it (CellType.DiamondControl) reaches
        // the GLR account-number update: a number another item of the header holds is reported back and not stored,
        // a free one is stored on the item the cell names.
        [Fact]
        public async Task PostedGlrDiamondControlCellsSetTheAccountNumber()
        {
            var db = new FakeRenveFenDbContext();
            db.GLRItem.Add(new GLRItem { GLRItemID = 3, GLRHeaderID = 1, AccountNumber = "4000" });
            db.GLRItem.Add(new GLRItem { GLRItemID = 4, GLRHeaderID = 1, AccountNumber = "4100" });

            var cells = new List<XmlDataGridMultiplePaste>
            {
                new XmlDataGridMultiplePaste { CellType = CellType.DiamondControl, ControlType = "GLR", CalculationItemID = 3, accountNumber = "4100" },
                new XmlDataGridMultiplePaste { CellType = CellType.DiamondControl, ControlType = "GLR", CalculationItemID = 4, accountNumber = "4200" }
            };
            var messages = await CTCLogic.UpdateListOfCellValues(db, cells, RouteJobTests.Editor("GLR"));

            Assert.Equal(new[] { "4100" }, messages);
            Assert.Equal(("4000", "4200"), (db.GLRItem.Find(3L).AccountNumber, db.GLRItem.Find(4L).AccountNumber));
        }

        // CTC/UpdateListOfCellValues: a GLR description cell (CellType.CalculationItem) renames the item it names and
        // leaves its captured amount as it was.
        [Fact]
        public async Task PostedGlrDescriptionKeepsTheCapturedAmount()
        {
            var db = new FakeRenveFenDbContext();
            db.GLRItem.Add(new GLRItem { GLRItemID = 3, GLRHeaderID = 1, Description = "Debtors", CapturedAmount = 250m });

            var cell = new XmlDataGridMultiplePaste { CellType = CellType.CalculationItem, ControlType = "GLR", CalculationItemID = 3, CellDisplaytext = "Trade debtors" };
            var messages = await CTCLogic.UpdateListOfCellValues(db, new List<XmlDataGridMultiplePaste> { cell }, RouteJobTests.Editor("GLR"));

            Assert.Empty(messages);
            Assert.Equal(("Trade debtors", 250m), (db.GLRItem.Find(3L).Description, db.GLRItem.Find(3L).CapturedAmount));
        }

        // CTL/UpdateCellValue with accepted opening balances (CTLLogic.UpdateCellValuePassthrough): a CTL_K value
        // changed from 100 to 80 is stored and posted as a new JN_14 journal line holding the -20 delta in DR, CR and
        // both year-to-date figures.
        [Fact]
        public void CtlKPasteBooksTheDeltaOnItsNewJournalLine()
        {
            var db = new FakeRenveFenDbContext();
            var ctlItem = new CTLItem { CTLItemID = 5, Value = 100m };
            db.CTLItem.Add(ctlItem);
            var year = new TaxYear { TaxYearID = 2, StartDate = new System.DateTime(2024, 1, 1), EndDate = new System.DateTime(2024, 12, 31) };

            CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, 10, 80m, "Provision", "D1", "C1",
                new CTLOBHeader { IsAccepted = true }, new CTLItem(), new CalculationGroup { GroupCode = "CTL_K" }, new CalculationItem(),
                year, year, year, new TaxJournalHeader { TaxJournalHeaderID = 7 }, new List<TaxJournalItem>(), new List<CompanyJournal>(), 2, RouteJobTests.Editor("CTL"));

            Assert.Equal(80m, ctlItem.Value);
            var line = Assert.Single(db.TaxJournalItem);
            Assert.Equal((-20m, -20m, -20m, -20m), (line.DRValue, line.CRValue, line.YearToDateDRValue, line.YearToDateCRValue));
            Assert.StartsWith("JN_14-", Assert.Single(db.CompanyJournal).Code);
        }

        // CTL/UpdateCellValue with accepted opening balances: a CTL_C value changed from 100 to 150 when the header
        // has no JN_05 line yet is posted as a new JN_05 line of that header holding the 50 delta.
        [Fact]
        public void CtlCPasteWithoutJournalLineAddsTheJn05Line()
        {
            var db = new FakeRenveFenDbContext();
            var ctlItem = new CTLItem { CTLItemID = 5, Value = 100m };
            db.CTLItem.Add(ctlItem);
            var year = new TaxYear { TaxYearID = 2, StartDate = new System.DateTime(2024, 1, 1), EndDate = new System.DateTime(2024, 12, 31) };

            CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, 10, 150m, "Provision", "D1", "C1",
                new CTLOBHeader { IsAccepted = true }, new CTLItem(), new CalculationGroup { GroupCode = "CTL_C" }, new CalculationItem(),
                year, year, year, new TaxJournalHeader { TaxJournalHeaderID = 7 }, new List<TaxJournalItem>(),
                new List<CompanyJournal> { new CompanyJournal { CompanyJournalID = 31, Code = "JN_05" } }, 2, RouteJobTests.Editor("CTL"));

            var line = Assert.Single(db.TaxJournalItem);
            Assert.Equal((7, 31L), (line.TaxJournalHeaderID, line.CompanyJournalID));
            Assert.Equal((50m, 50m, 50m, 50m), (line.DRValue, line.CRValue, line.YearToDateDRValue, line.YearToDateCRValue));
        }
    }
}
