using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.XPath;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.DataIntegration;
using RenveFen.Utilities.Exceptions;
using Xunit;
using DataGroup = RenveFen.Data.Group;

namespace RenveFen.Tests.Logic
{
    public class JobLogicTests
    {
        // Job 1 (sign in, Access/AuthenticateUser): the client's database version must match; one live
        // login per user; another instance is refused until the old session has been idle 15 minutes
        // (or comes from the same machine) and is then taken over, dropping its locks.
        [Fact]
        public async Task SignInChecksTheVersionAndAllowsOneSessionPerUser()
        {
            var db = new FakeRenveFenDbContext();
            db.Version.Add(new RenveFen.Framework.Model.Entities.Version { VersionNumber = 183m });
            db.Lock.Add(new Lock { CreatedByUserID = 5, CalculationType = "CTC", ScreenReferences = "Edit" });
            RenveFen.Data.LockInfo Session(string machine) => new RenveFen.Data.LockInfo { UserID = 5, InstanceID = Guid.NewGuid(), SessionID = machine, MachineName = machine };
            var first = Session("pc1");
            var second = Session("pc2");

            await Assert.ThrowsAsync<ServerException>(() => AccessLogic.AssertLogin(db, first, 179m));
            Assert.Equal(LoginOverrideState.LoggedIn, await AccessLogic.AssertLogin(db, first, 183m));
            Assert.Equal(LoginOverrideState.LoggedIn, await AccessLogic.AssertLogin(db, first, 183m));
            Assert.Equal(LoginOverrideState.Logout, await AccessLogic.AssertLogin(db, second, 183m));

            db.LoginRef.Single().LastActiveTime = DateTime.Now.AddMinutes(-16);
            Assert.Equal(LoginOverrideState.Override, await AccessLogic.AssertLogin(db, second, 183m));
            Assert.Equal(second.InstanceID, db.LoginRef.Single().InstanceID);
            Assert.Empty(db.Lock);
        }

        // Job 9 (licence info / enter licence key): no stored licence, an unsigned one and an unreadable one are all refused with their reason.
        [Fact]
        public async Task MissingUnsignedOrUnreadableLicenceIsRefused()
        {
            var db = new FakeRenveFenDbContext();
            var none = await AccessLogic.GetLicence(db);
            Assert.Equal("No licence found.", none.LicenceErrorMessage);
            Assert.True(none.IsGraceExpired);
            Assert.NotEmpty(none.LicenceCounts);
            Assert.All(none.LicenceCounts, x => Assert.Equal(0, x.TotalLicenceCount));

            var unsigned = "<License><Customer><Company>Acme</Company></Customer><Expiration>2099-01-01</Expiration></License>";
            var stored = await AccessLogic.UpdateLicence(db, unsigned);
            Assert.StartsWith("The licence signature verification failed.", stored.LicenceErrorMessage);
            Assert.Equal(unsigned, db.License.Single().Data);

            Assert.Equal("There was an error reading the licence.", (await AccessLogic.UpdateLicence(db, "not a licence")).LicenceErrorMessage);
            Assert.Single(db.License);
        }

        // Job 2 (sign out): Access/LogoutUser drops the user's locks and the instance's login.
        [Fact]
        public async Task LogoutRemovesTheUsersLocksAndTheInstanceLogin()
        {
            var db = new FakeRenveFenDbContext();
            var instance = Guid.NewGuid();
            db.Lock.Add(new Lock { CreatedByUserID = 5, CalculationType = "CTC", ScreenReferences = "Edit" });
            db.Lock.Add(new Lock { CreatedByUserID = 6, CalculationType = "DTC", ScreenReferences = "Edit" });
            db.LoginRef.Add(new LoginRef { UserID = 5, InstanceID = instance });
            db.LoginRef.Add(new LoginRef { UserID = 5, InstanceID = Guid.NewGuid() });

            await LoginLogic.LogoutUser(db, instance, 5);

            Assert.Equal(6, db.Lock.Single().CreatedByUserID);
            Assert.NotEqual(instance, db.LoginRef.Single().InstanceID);
        }

        // Job 19 (company groups): Group/AddGroup stores the group for the user and it reads back as the
        // same group (sort mode kept as a byte in the table); only one CbC group may exist.
        [Fact]
        public async Task AddGroupStoresTheGroupAndAllowsOneCbcGroup()
        {
            var db = new FakeRenveFenDbContext();
            var lockInfo = new RenveFen.Data.LockInfo { UserID = 3 };

            await GroupLogic.AddGroup(db, new DataGroup { Name = "Mining", IsCBCGroup = true, IsTaxPayer = true, SortMode = RenveFen.Data.GroupSortMode.ByMineNumber }, lockInfo);

            var group = db.Group.Single();
            Assert.Equal("Mining", group.GroupName);
            Assert.Equal(3, group.CreatedByUserID);
            Assert.True(group.IsCBCGroup && group.IsTaxPayer);
            Assert.Equal(1, db.SaveChangesCount);
            var read = new DataGroup().CopyFrom(group);
            Assert.Equal(Tuple.Create("Mining", RenveFen.Data.GroupSortMode.ByMineNumber, true), Tuple.Create(read.Name, read.SortMode, read.IsCBCGroup));
            await Assert.ThrowsAsync<ValidationException>(() => GroupLogic.AddGroup(db, new DataGroup { Name = "Other", IsCBCGroup = true }, lockInfo));
        }

        // Jobs 16/18 (company lists): Company/GetCompanyListXML lists, once each, the companies of the user's user groups.
        [Fact]
        public async Task CompanyListHoldsOnlyTheUsersCompaniesOnce()
        {
            var db = new FakeRenveFenDbContext();
            foreach (var (id, name) in new[] { (1, "Alpha Mining"), (2, "Beta Retail") })
            {
                var company = new Company { CompanyID = id, CompanyName = name };
                // The real context records the division check when a company is loaded.
                typeof(Company).GetProperty(nameof(Company.IsDivisionLastCheck)).SetValue(company, false);
                db.Company.Add(company);
            }
            db.User.Add(new User { UserID = 5 });
            foreach (var groupID in new[] { 10, 11, 12 }) db.UserGroup.Add(new UserGroup { UserGroupID = groupID });
            db.UserUserGroup.Add(new UserUserGroup { UserID = 5, UserGroupID = 10 });
            db.UserUserGroup.Add(new UserUserGroup { UserID = 5, UserGroupID = 12 });
            db.CompanyUserGroup.Add(new CompanyUserGroup { CompanyID = 1, UserGroupID = 10 });
            db.CompanyUserGroup.Add(new CompanyUserGroup { CompanyID = 1, UserGroupID = 12 });
            db.CompanyUserGroup.Add(new CompanyUserGroup { CompanyID = 2, UserGroupID = 11 });

            var xml = await CompanyLogic.GetCompanyListXML(db, 0, 5);

            var companies = new RenveFen.Utilities.XmlList<RenveFen.Data.Company>("cl");
            companies.AssignFromXML(new XPathDocument(new StringReader(xml)).CreateNavigator().Select("/cl/*"));
            Assert.Equal("Alpha Mining", Assert.Single(companies).Name);
        }

        // Job 20 (tax years): Manager/DeleteTaxYear refuses a year that still has tax periods.
        [Fact]
        public async Task TaxYearWithPeriodsIsNotDeleted()
        {
            var db = new FakeRenveFenDbContext();
            db.TaxYear.Add(new TaxYear { TaxYearID = 3 });
            db.TaxPeriod.Add(new TaxPeriod { TaxPeriodID = 8, TaxYearID = 3 });

            Assert.False(await CalculationLogic.DeleteTaxYear(db, 3));
            Assert.Single(db.TaxYear);
        }

        // Job 44 (DISBS split mapping): a renamed split item loses one leading "- " and its name must be unique within its view.
        [Fact]
        public async Task SplitItemRenameIsNormalisedAndUniqueInItsView()
        {
            var db = new FakeRenveFenDbContext();
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 1, DISBSViewID = 3, Description = "Fees" });
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 2, DISBSViewID = 3, Description = "Rent" });
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 3, DISBSViewID = 4, Description = "Legal" });
            RenveFen.Data.LockInfo Editor() => new RenveFen.Data.LockInfo { CalculationType = "DISBS", ItemID = 3, UserID = 1, InstanceID = Guid.NewGuid(), Screen = "Split", OnceOff = true };

            await DISBSLogic.UpdateSplitItem(db, 2, "- Legal", Editor());
            Assert.Equal("Legal", db.DISBSSplitMappingItem.Find(2).Description);
            await Assert.ThrowsAsync<ArgumentException>(() => DISBSLogic.UpdateSplitItem(db, 2, "Fees", Editor()));
            Assert.Empty(db.Lock);
        }

        // Job 44 (DISBS split mapping): renumbering a view's split items keeps their previous order.
        [Fact]
        public void SplitItemsAreRenumberedInTheirPreviousOrder()
        {
            var db = new FakeRenveFenDbContext();
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 1, DISBSViewID = 3, Sequence = 7 });
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 2, DISBSViewID = 3, Sequence = 3 });
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 3, DISBSViewID = 3, Sequence = 9 });

            db.SequenceDISBSSplitMappingItems(3);

            Assert.Equal(new[] { 2, 1, 3 }, db.DISBSSplitMappingItem.OrderBy(x => x.DISBSSplitMappingItemID).Select(x => x.Sequence));
        }

        // Job 44 (DISBS mapping, DISBS/TryMapPriorYearItems): a line is linked to the prior year's CTC_B item of its
        // own calculation item; a line that already has a prior-year link keeps it.
        [Fact]
        public async Task PriorYearMappingLinksEachLineToTheItemOfItsCalculationItem()
        {
            var db = new FakeRenveFenDbContext();
            db.TaxYear.Add(new TaxYear { TaxYearID = 1, CompanyID = 2, EndDate = new DateTime(2023, 12, 31) });
            db.TaxYear.Add(new TaxYear { TaxYearID = 2, CompanyID = 2, EndDate = new DateTime(2024, 12, 31) });
            db.TaxPeriod.Add(new TaxPeriod { TaxPeriodID = 10, TaxYearID = 1, EndDate = new DateTime(2023, 12, 31) });
            var period = new TaxPeriod { TaxPeriodID = 20, TaxYearID = 2, EndDate = new DateTime(2024, 12, 31) };
            db.TaxPeriod.Add(period);
            db.DISBSView.Add(new DISBSView { DISBSViewID = 5, DISBSHeaderID = 1, DISBSHeader = new DISBSHeader { DISBSHeaderID = 1, TaxPeriodID = 20, TaxPeriod = period } });
            var group = new CalculationGroup { CalculationGroupID = 3, GroupCode = "CTC_B" };
            CTCItem Ctc(long id, int taxPeriodID, long calculationItemID) => new CTCItem { CTCItemID = id, CalcHeaderID = taxPeriodID, CalcHeader = new CalcHeader { Id = taxPeriodID, TaxPeriodId = taxPeriodID },
                CalculationGroupID = 3, CalculationGroup = group, CalculationItemID = calculationItemID, CalculationItem = new CalculationItem { CalculationItemID = calculationItemID } };
            db.CTCItem.Add(Ctc(11, 10, 7));
            db.CTCItem.Add(Ctc(12, 10, 8));
            db.DISBSMapping.Add(new DISBSMapping { DISBSMappingID = 1, DISBSViewID = 5, DISBSItemID = 30, CTCItemID = 21, CTCItem_CTCItemID = Ctc(21, 20, 7) });
            db.DISBSMapping.Add(new DISBSMapping { DISBSMappingID = 2, DISBSViewID = 5, DISBSItemID = 31, CTCItemID = 22, CTCItem_CTCItemID = Ctc(22, 20, 8) });
            db.DISBSMapping.Add(new DISBSMapping { DISBSMappingID = 3, DISBSViewID = 5, DISBSItemID = 31, PreviousCTCItemID = 99 });

            await DISBSLogic.TryMapPriorYearItems(db, 5, false);

            var links = db.DISBSMapping.Where(x => x.CTCItemID == null).OrderBy(x => x.DISBSItemID).ToList().Select(x => (x.DISBSItemID, x.PreviousCTCItemID)).ToList();
            Assert.Equal(new[] { (30L, (long?)11), (31L, (long?)99) }, links);
        }

        // Job 47 (CFC IT10B): CFC/UpdateIT10BData writes the schedule values to the company; an unknown company stops the save.
        [Fact]
        public async Task It10BValuesAreWrittenToTheForeignCompany()
        {
            var db = new FakeRenveFenDbContext();
            db.ControlledForeignCompany.Add(new ControlledForeignCompany { Id = 2, RegisteredName = "Old" });

            await CfcData.UpdateIT10BData(db, new List<IT10BRecord> { new IT10BRecord(2) { RegisteredName = "Minco BV", NumberOfEmployees = 40 } });

            var cfc = db.ControlledForeignCompany.Single();
            Assert.Equal(Tuple.Create("Minco BV", (int?)40), Tuple.Create(cfc.RegisteredName, cfc.NumberOfEmployees));
            Assert.Equal(1, db.SaveChangesCount);
            await Assert.ThrowsAnyAsync<InvalidOperationException>(() => CfcData.UpdateIT10BData(db, new List<IT10BRecord> { new IT10BRecord(9) }));
            Assert.Equal(1, db.SaveChangesCount);
        }

        // Start-up / job 12: the server's database version is the highest one recorded; none recorded is an error.
        [Fact]
        public void DatabaseVersionIsTheHighestRecorded()
        {
            var db = new FakeRenveFenDbContext();
            Assert.Throws<InvalidOperationException>(() => DBLogic.GetDatabaseVersion(db));

            db.Version.Add(new RenveFen.Framework.Model.Entities.Version { VersionNumber = 183m });
            db.Version.Add(new RenveFen.Framework.Model.Entities.Version { VersionNumber = 182m });
            Assert.Equal(183m, DBLogic.GetDatabaseVersion(db));
        }

        // Job 47 (manage CFCs): CFC/DeleteCFC removes a company with at most one calculation, with that calculation; more calculations refuse the delete.
        [Fact]
        public async Task CfcWithOneCalculationIsDeletedButNotOneWithMore()
        {
            var db = new FakeRenveFenDbContext();
            db.ControlledForeignCompany.Add(new ControlledForeignCompany { Id = 1 });
            db.ControlledForeignCompany.Add(new ControlledForeignCompany { Id = 2 });
            db.ControlledForeignCompanyCalculation.Add(new ControlledForeignCompanyCalculation { Id = 10, ControlledForeignCompanyId = 1 });
            db.ControlledForeignCompanyCalculation.Add(new ControlledForeignCompanyCalculation { Id = 20, ControlledForeignCompanyId = 2 });
            db.ControlledForeignCompanyCalculation.Add(new ControlledForeignCompanyCalculation { Id = 21, ControlledForeignCompanyId = 2 });

            Assert.True(await CfcOperations.DeleteCFC(db, 1));
            Assert.False(await CfcOperations.DeleteCFC(db, 2));

            Assert.Equal(2, db.ControlledForeignCompany.Single().Id);
            Assert.Equal(new[] { 20, 21 }, db.ControlledForeignCompanyCalculation.Select(x => x.Id));
        }

        // Job 27 (income categories): Manager/DeleteIncomeCategory needs the screen lock; another user's lock blocks it,
        // and a once-off lock taken for the delete is released afterwards.
        [Fact]
        public async Task IncomeCategoryDeleteNeedsTheLockAndReleasesIt()
        {
            var db = new FakeRenveFenDbContext();
            db.IncomeCategory.Add(new IncomeCategory { IncomeCategoryID = 4 });
            RenveFen.Data.LockInfo Editor(int userID) => new RenveFen.Data.LockInfo { CalculationType = "IncomeCategory", ItemID = 4, UserID = userID, InstanceID = Guid.NewGuid(), Screen = "Delete", OnceOff = true };
            var other = Editor(2);
            await RenveFen.Logic.Global.LockLogic.LockRecord(db, other);

            await Assert.ThrowsAsync<LockFailException>(() => ManagerLogic.DeleteIncomeCategory(db, 4, Editor(1)));
            Assert.Single(db.IncomeCategory);

            await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, other);
            await ManagerLogic.DeleteIncomeCategory(db, 4, Editor(1));
            Assert.Empty(db.IncomeCategory);
            Assert.Empty(db.Lock);
        }

        // Job 51 (data import sheets): a sheet name may be used once per workbook; deleting a definition only deactivates it and its columns.
        [Fact]
        public async Task ImportDefinitionNamesAreUniqueAndDeleteDeactivates()
        {
            var db = new FakeRenveFenDbContext();
            var column = new IntegrationColumn { ID = 3, Active = true };
            db.IntegrationDefinition.Add(new IntegrationDefinition { ID = 1, WorkBookID = 7, SheetName = "TB", Active = true, IntegrationColumn_IntegrationDefinitionID = new List<IntegrationColumn> { column } });

            var duplicate = await Assert.ThrowsAsync<Exception>(() => DataIntegrationLogic.SaveIntegrationDefinition(db, new RenveFen.Data.DataIntegration.IntegrationDefinition { WorkBookID = 7, SheetName = "TB" }));
            Assert.StartsWith("There is already a sheet with the name: TB", duplicate.Message);

            Assert.True(await DataIntegrationLogic.SoftDeleteIntegrationDefinition(db, 1));
            Assert.False(db.IntegrationDefinition.Single().Active || column.Active);
            Assert.False(await DataIntegrationLogic.SoftDeleteIntegrationDefinition(db, 9));
        }

        // Job 43 (GLR journal posting): a journal-push definition saved for a tax period is found again for it, stamped with the editor.
        [Fact]
        public async Task JournalPushDefinitionIsSavedAndFoundForItsPeriod()
        {
            var db = new FakeRenveFenDbContext();
            db.User.Add(new User { UserID = 5, UserName = "anna" });

            Assert.True(await JournalPushingLogic.SaveJournalPushingDefinition(db, new RenveFen.Data.DataIntegration.JournalPushingDefinition { TaxPeriodID = 12, Settings = "{\"url\":\"x\"}" }, 5));

            var found = await JournalPushingLogic.GetJournalPushingDefinition(db, 12);
            Assert.Equal(Tuple.Create("{\"url\":\"x\"}", "anna"), Tuple.Create(found.Settings, found.LastEditBy));
            Assert.Null(await JournalPushingLogic.GetJournalPushingDefinition(db, 13));
        }

        // Job 43 (GLR journal posting, JournalPushing/SaveJournalPushingHistory): the pushed settings are stored and read back as sent.
        [Fact]
        public async Task JournalPushHistoryKeepsItsSettingsAsSent()
        {
            var db = new FakeRenveFenDbContext();
            db.User.Add(new User { UserID = 5, UserName = "anna" });

            Assert.True(await JournalPushingLogic.SaveJournalPushingHistory(db, new RenveFen.Data.DataIntegration.JournalPushingHistory { JournalPushingDefinitionID = 3, PushedData = "[]", ResponseData = "ok", PushedSettings = "{\"url\":\"x\"}" }, 5));

            var history = await JournalPushingLogic.RetrieveJournalPushingHistoryForJournalPushingDefinitionId(db, 3, 5);
            Assert.Equal("{\"url\":\"x\"}", history.Single().PushedSettings);
        }

        // Job 43 (GLR journals, GLR/AddGLRJournal): the new journal is stored under its header on the given item for
        // both sides, stamped with the user.
        [Fact]
        public async Task AddedGlrJournalIsStoredUnderItsHeader()
        {
            var db = new FakeRenveFenDbContext();

            await RenveFen.Logic.Calculations.Accrual.GLR.GeneralLedgerReconLogic.AddGLRJournal(db, 1, 3, RouteJobTests.Editor("GLR"));

            var journal = db.GLRJournal.Single();
            Assert.Equal((1, 3L, 3L, 4), (journal.GLRHeaderID, journal.DRItemID, journal.CRItemID, journal.CreatedByUserID));
        }

        // Job 33 (web-service settings): a new setting is added, a known one is updated in place.
        [Fact]
        public async Task WebServiceSettingsAreAddedThenUpdated()
        {
            var db = new FakeRenveFenDbContext();
            Assert.True(await SystemAdminWebServiceSettingsLogic.SaveSystemAdminWebServiceSettings(db, new SystemAdminWebServiceSettings { URL = "http://a", SettingsJson = "{}" }));
            db.SystemAdminWebServiceSettings.Single().ID = 4;

            await SystemAdminWebServiceSettingsLogic.SaveSystemAdminWebServiceSettings(db, new SystemAdminWebServiceSettings { ID = 4, URL = "http://b", SettingsJson = "{\"x\":1}" });

            var saved = Assert.Single(await SystemAdminWebServiceSettingsLogic.GetSystemAdminWebServiceSettings(db));
            Assert.Equal("http://b", saved.URL);
            Assert.Equal("{\"x\":1}", saved.SettingsJson);
        }
    }
}
