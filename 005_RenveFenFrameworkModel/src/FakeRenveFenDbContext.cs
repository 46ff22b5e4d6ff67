using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Custom;
using System.Linq;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using Version = RenveFen.Framework.Model.Entities.Version;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// In-memory implementation of <see cref="IRenveFenDbContext"/>.
    /// </summary>
    public class FakeRenveFenDbContext : IRenveFenDbContext, IDisposable
    {
        /// <summary>
        /// Builds a context whose sets all start empty, so nothing is shared between instances.
        /// Each test that creates its own context gets isolated data, and whatever a test adds
        /// lives only as long as that instance.
        /// </summary>
        public FakeRenveFenDbContext()
        {
            // These three fields are only ever assigned null, here and by their initial defaults.
            // As a result ChangeTracker, Configuration and Database all return null, and any code
            // that dereferences them fails with a NullReferenceException rather than a clearer
            // error.
            _changeTracker = null;
            _configuration = null;
            _database      = null;

            // Each FakeDbSet receives one or more strings that match property names of the entity,
            // such as Id, UserId or RoleId. The generic argument and the string have to agree with
            // the entity's actual members, so renaming an entity property means updating its
            // string here as well.
            AddressBook                    = new FakeDbSet<AddressBook>("Id");
            aspnet_Membership              = new FakeDbSet<aspnet_Membership>("UserId");
            aspnet_Profile                 = new FakeDbSet<aspnet_Profile>("UserId");
            aspnet_Roles                   = new FakeDbSet<aspnet_Roles>("RoleId");
            aspnet_Users                   = new FakeDbSet<aspnet_Users>("UserId");
            AuditLog                       = new FakeDbSet<AuditLog>("AuditId");
            BusinessActivity               = new FakeDbSet<BusinessActivity>("BusinessActivityID");
            CalcComment                    = new FakeDbSet<CalcComment>("Id");
            CalcDocument                   = new FakeDbSet<CalcDocument>("Id");
            CalcDocumentItem               = new FakeDbSet<CalcDocumentItem>("Id");
            CalcHeader                     = new FakeDbSet<CalcHeader>("Id");
            CalcReviewComment              = new FakeDbSet<CalcReviewComment>("Id");
            CalcReviewCommentItem          = new FakeDbSet<CalcReviewCommentItem>("Id");
            CalculationGroup               = new FakeDbSet<CalculationGroup>("CalculationGroupID");
            CalculationItem                = new FakeDbSet<CalculationItem>("CalculationItemID");
            CalculationState               = new FakeDbSet<CalculationState>("CalculationStateID");
            CalculationStateHistory        = new FakeDbSet<CalculationStateHistory>("CalculationStateHistoryID");
            CalculationTemplate            = new FakeDbSet<CalculationTemplate>("CalculationTemplateID");
            CalculationType                = new FakeDbSet<CalculationType>("CalculationTypeID");
            carbonx_Activity               = new FakeDbSet<carbonx_Activity>("Id");
            carbonx_CompanyYear            = new FakeDbSet<carbonx_CompanyYear>("Id");
            carbonx_DataProvider           = new FakeDbSet<carbonx_DataProvider>("Id");
            carbonx_Device                 = new FakeDbSet<carbonx_Device>("Id");
            carbonx_DeviceYearValues       = new FakeDbSet<carbonx_DeviceYearValues>("Id");
            carbonx_Facility               = new FakeDbSet<carbonx_Facility>("Id");
            carbonx_Period                 = new FakeDbSet<carbonx_Period>("Id");
            carbonx_PeriodInput            = new FakeDbSet<carbonx_PeriodInput>("Id");
            carbonx_ReferenceTableB1       = new FakeDbSet<carbonx_ReferenceTableB1>("Id");
            // The four carbonx fuel reference tables (EFCH4, EFCO2, EFN2O and NCV) pass the same
            // five property names. Entity Framework identifies such a row by the combination of
            // those properties rather than by a single Id.
            carbonx_ReferenceTableEFCH4    = new FakeDbSet<carbonx_ReferenceTableEFCH4>("Fuel", "EffectiveDate", "CalculationLabel", "Tier", "StationaryOrMobile");
            carbonx_ReferenceTableEFCO2    = new FakeDbSet<carbonx_ReferenceTableEFCO2>("Fuel", "EffectiveDate", "CalculationLabel", "Tier", "StationaryOrMobile");
            carbonx_ReferenceTableEFN2O    = new FakeDbSet<carbonx_ReferenceTableEFN2O>("Fuel", "EffectiveDate", "CalculationLabel", "Tier", "StationaryOrMobile");
            carbonx_ReferenceTableIPCCCodes = new FakeDbSet<carbonx_ReferenceTableIPCCCodes>("Id");
            carbonx_ReferenceTableNCV      = new FakeDbSet<carbonx_ReferenceTableNCV>("Fuel", "EffectiveDate", "CalculationLabel", "Tier", "StationaryOrMobile");
            carbonx_Year                   = new FakeDbSet<carbonx_Year>("Id");
            CBC                            = new FakeDbSet<CBC>("CBCID");
            CBCNote                        = new FakeDbSet<CBCNote>("CBCNoteID");
            CICRate                        = new FakeDbSet<CICRate>("CICRateID");
            Classifier                     = new FakeDbSet<Classifier>("ClassifierID");
            ClassifierTemplate             = new FakeDbSet<ClassifierTemplate>("ClassifierTemplateID");
            ClassifierTree                 = new FakeDbSet<ClassifierTree>("ClassifierTreeID");
            Client                         = new FakeDbSet<Client>("ClientID");
            CommentStoreItems              = new FakeDbSet<CommentStoreItems>("ID");
            Company                        = new FakeDbSet<Company>("CompanyID");
            CompanyBusinessActivity        = new FakeDbSet<CompanyBusinessActivity>("CompanyBusinessActivityID");
            CompanyCurrency                = new FakeDbSet<CompanyCurrency>("CompanyCurrencyID");
            CompanyGroup                   = new FakeDbSet<CompanyGroup>("CompanyGroupID");
            CompanyIncomeCategory          = new FakeDbSet<CompanyIncomeCategory>("CompanyIncomeCategoryID");
            CompanyJournal                 = new FakeDbSet<CompanyJournal>("CompanyJournalID");
            CompanyUserGroup               = new FakeDbSet<CompanyUserGroup>("CompanyUserGroupID");
            Contact                        = new FakeDbSet<Contact>("Id");
            ControlledForeignCompany       = new FakeDbSet<ControlledForeignCompany>("Id");
            ControlledForeignCompanyCalculation = new FakeDbSet<ControlledForeignCompanyCalculation>("Id");
            ControlledForeignCompanyHistory = new FakeDbSet<ControlledForeignCompanyHistory>("Id");
            CountryCode                    = new FakeDbSet<CountryCode>("CountryCodeID");
            CTCItem                        = new FakeDbSet<CTCItem>("CTCItemID");
            Currency                       = new FakeDbSet<Currency>("CurrencyID");
            DataImportMapDefinition        = new FakeDbSet<DataImportMapDefinition>("Id");
            DataImportMappedColumn         = new FakeDbSet<DataImportMappedColumn>("Id");
            DDTHeader                      = new FakeDbSet<DDTHeader>("DDTHeaderID");
            DDTItem                        = new FakeDbSet<DDTItem>("DDTItemID");
            DDTMapping                     = new FakeDbSet<DDTMapping>("DDTMappingID");
            DDTView                        = new FakeDbSet<DDTView>("DDTViewID");
            // DDEnumeration passes two names, CustomerName and Name, and has no numeric id column
            // of its own.
            DDEnumeration                  = new FakeDbSet<DDEnumeration>("CustomerName", "Name");
            DDTViewGroupMapping            = new FakeDbSet<DDTViewGroupMapping>("DDTViewGroupMappingId");
            DISBSHeader                    = new FakeDbSet<DISBSHeader>("DISBSHeaderID");
            DISBSItem                      = new FakeDbSet<DISBSItem>("DISBSItemID");
            DISBSMapping                   = new FakeDbSet<DISBSMapping>("DISBSMappingID");
            DISBSSplitMapping              = new FakeDbSet<DISBSSplitMapping>("DISBSSplitMappingID");
            DISBSSplitMappingItem          = new FakeDbSet<DISBSSplitMappingItem>("DISBSSplitMappingItemID");
            DISBSView                      = new FakeDbSet<DISBSView>("DISBSViewID");
            DISBSViewGroupMapping          = new FakeDbSet<DISBSViewGroupMapping>("DISBSViewGroupMappingId");
            DTCHistory                     = new FakeDbSet<DTCHistory>("DTCHistoryID");
            DTCItem                        = new FakeDbSet<DTCItem>("DTCItemID");
            // DTCItemTotals pairs its own id with CalcHeaderID. DTCItemTotals is one of the few
            // sets here that passes two names.
            DTCItemTotals                  = new FakeDbSet<DTCItemTotals>("DTCItemTotalID", "CalcHeaderID");
            DTCMapping                     = new FakeDbSet<DTCMapping>("DTCMappingID");
            DTCOpeningBalance              = new FakeDbSet<DTCOpeningBalance>("DTCOpeningBalanceID");
            DTFCA                          = new FakeDbSet<DTFCA>("DTFCAID");
            ERHeader                       = new FakeDbSet<ERHeader>("ERHeaderID");
            ERItem                         = new FakeDbSet<ERItem>("ERItemID");
            ExcelMeta                      = new FakeDbSet<ExcelMeta>("ExcelMetaID");
            FixedRebate                    = new FakeDbSet<FixedRebate>("FixedRebateID");
            GLRHeader                      = new FakeDbSet<GLRHeader>("GLRHeaderID");
            GLRItem                        = new FakeDbSet<GLRItem>("GLRItemID");
            GLRJournal                     = new FakeDbSet<GLRJournal>("GLRJournalID");
            GLRMapping                     = new FakeDbSet<GLRMapping>("GLRMappingID");
            Group                          = new FakeDbSet<Group>("GroupID");
            GroupCompanyOrder              = new FakeDbSet<GroupCompanyOrder>("GroupCompanyOrderID");
            IncomeCategory                 = new FakeDbSet<IncomeCategory>("IncomeCategoryID");
            IntegrationColumn              = new FakeDbSet<IntegrationColumn>("ID");
            IntegrationDefinition          = new FakeDbSet<IntegrationDefinition>("ID");
            CTLHeader                      = new FakeDbSet<CTLHeader>("CTLHeaderID");
            CTLItem                        = new FakeDbSet<CTLItem>("CTLItemID");
            CTLOBHeader                    = new FakeDbSet<CTLOBHeader>("CTLOBHeaderID");
            CTLOBItem                      = new FakeDbSet<CTLOBItem>("CTLOBItemID");
            CompanyDivisionEffectiveInfo   = new FakeDbSet<CompanyDivisionEffectiveInfo>("CompanyId");
            SupportedAuthentication        = new FakeDbSet<SupportedAuthentication>("Id");
            UserExternalAuthentication     = new FakeDbSet<UserExternalAuthentication>("Id");
            // WorkbookActionLog and WorkbookAttachmentsLink pass several names each, while
            // WorkbookAttachments between them passes only SystemID.
            WorkbookActionLog              = new FakeDbSet<WorkbookActionLog>("ID", "WorkbookID");
            WorkbookAttachments            = new FakeDbSet<WorkbookAttachments>("SystemID");
            WorkbookAttachmentsLink        = new FakeDbSet<WorkbookAttachmentsLink>("SystemID", "WorkbookID", "AttachmentID");
            JournalPushingDefinition       = new FakeDbSet<JournalPushingDefinition>("ID");
            JournalPushingHistory          = new FakeDbSet<JournalPushingHistory>("ID");
            JournalTemplate                = new FakeDbSet<JournalTemplate>("JournalTemplateID");
            License                        = new FakeDbSet<License>("LicenseID");
            Lock                           = new FakeDbSet<Lock>("LockID");
            LoginRef                       = new FakeDbSet<LoginRef>("LoginRefID");
            MergedReport                   = new FakeDbSet<MergedReport>("MergedReportID");
            MergedReportClassifier         = new FakeDbSet<MergedReportClassifier>("MergedReportClassifierID");
            MineType                       = new FakeDbSet<MineType>("MineTypeID");
            Organisation                   = new FakeDbSet<Organisation>("OrganisationID");
            PDFReportData                  = new FakeDbSet<PDFReportData>("ID");
            ProvCTCItem                    = new FakeDbSet<ProvCTCItem>("ProvCTCItemID");
            ProvCTCLineMode                = new FakeDbSet<ProvCTCLineMode>("ProvCTCLineModeID");
            ProvEstimationType             = new FakeDbSet<ProvEstimationType>("ProvEstimationTypeID");
            ProvHeader                     = new FakeDbSet<ProvHeader>("ProvHeaderID");
            ProvHeaderCol                  = new FakeDbSet<ProvHeaderCol>("ProvHeaderColID");
            ProvHeaderColValue             = new FakeDbSet<ProvHeaderColValue>("ProvHeaderColValueID");
            ProvHeaderValue                = new FakeDbSet<ProvHeaderValue>("ProvHeaderValueID");
            ProvRTCGlobalValue             = new FakeDbSet<ProvRTCGlobalValue>("ProvRTCGlobalValueID");
            ProvRTCItem                    = new FakeDbSet<ProvRTCItem>("ProvRTCItemID");
            ProvRTCLineMode                = new FakeDbSet<ProvRTCLineMode>("ProvRTCLineModeID");
            ProvTaxPeriod                  = new FakeDbSet<ProvTaxPeriod>("ProvTaxPeriodID");
            ProvTaxYear                    = new FakeDbSet<ProvTaxYear>("ProvTaxYearID");
            ReferenceCode                  = new FakeDbSet<ReferenceCode>("ReferenceCodeID");
            ReferenceType                  = new FakeDbSet<ReferenceType>("ReferenceTypeID");
            RTCHeader                      = new FakeDbSet<RTCHeader>("RTCHeaderID");
            RTCItem                        = new FakeDbSet<RTCItem>("RTCItemID");
            RTLHeader                      = new FakeDbSet<RTLHeader>("RTLHeaderID");
            RTLItem                        = new FakeDbSet<RTLItem>("RTLItemID");
            RTLOBHeader                    = new FakeDbSet<RTLOBHeader>("RTLOBHeaderID");
            RTLOBItem                      = new FakeDbSet<RTLOBItem>("RTLOBItemID");
            SchemaVersions                 = new FakeDbSet<SchemaVersions>("Id");
            SystemAdminWebServiceSettings  = new FakeDbSet<SystemAdminWebServiceSettings>("ID");
            TaskArchive                    = new FakeDbSet<TaskArchive>("TaskArchiveID");
            TaskHeader                     = new FakeDbSet<TaskHeader>("TaskHeaderID");
            TaskMessage                    = new FakeDbSet<TaskMessage>("TaskMessageID");
            TaskMessageAttachment          = new FakeDbSet<TaskMessageAttachment>("TaskMessageAttachmentID");
            TaxJournalHeader               = new FakeDbSet<TaxJournalHeader>("TaxJournalHeaderID");
            TaxJournalItem                 = new FakeDbSet<TaxJournalItem>("TaxJournalItemID");
            TaxPeriod                      = new FakeDbSet<TaxPeriod>("TaxPeriodID");
            TaxPeriodER                    = new FakeDbSet<TaxPeriodER>("TaxPeriodERID");
            TaxYear                        = new FakeDbSet<TaxYear>("TaxYearID");
            Template                       = new FakeDbSet<Template>("TemplateID");
            TemplateGroup                  = new FakeDbSet<TemplateGroup>("TemplateGroupID");
            TemplateItem                   = new FakeDbSet<TemplateItem>("TemplateItemID");
            TemplateSystemCommentLookup    = new FakeDbSet<TemplateSystemCommentLookup>("ID");
            TemplateSystemInfoLookup       = new FakeDbSet<TemplateSystemInfoLookup>("ID");
            TemplateSystemInfoSimpleLookup = new FakeDbSet<TemplateSystemInfoSimpleLookup>("ID");
            TRComment                      = new FakeDbSet<TRComment>("TRCommentID");
            TRCTCItem                      = new FakeDbSet<TRCTCItem>("TRCTCItemID");
            TRDocument                     = new FakeDbSet<TRDocument>("TRDocumentID");
            TRDocumentItem                 = new FakeDbSet<TRDocumentItem>("TRDocumentItemID");
            TRDTCHistory                   = new FakeDbSet<TRDTCHistory>("TRDTCHistoryID");
            TRDTCItem                      = new FakeDbSet<TRDTCItem>("TRDTCItemID");
            TRDTCMapping                   = new FakeDbSet<TRDTCMapping>("TRDTCMappingID");
            TRFixedRebate                  = new FakeDbSet<TRFixedRebate>("TRFixedRebateID");
            TRJournalItem                  = new FakeDbSet<TRJournalItem>("TRJournalItemID");
            TRReviewComment                = new FakeDbSet<TRReviewComment>("TRReviewCommentID");
            TRReviewCommentItem            = new FakeDbSet<TRReviewCommentItem>("TRReviewCommentItemID");
            TRRTCHeader                    = new FakeDbSet<TRRTCHeader>("TRRTCHeaderID");
            TRRTCItem                      = new FakeDbSet<TRRTCItem>("TRRTCItemID");
            TRYear                         = new FakeDbSet<TRYear>("TRYearID");
            Update                         = new FakeDbSet<Update>("UpdateID");
            User                           = new FakeDbSet<User>("UserID");
            UserGroup                      = new FakeDbSet<UserGroup>("UserGroupID");
            UserSetting                    = new FakeDbSet<UserSetting>("UserSettingID");
            UserUserGroup                  = new FakeDbSet<UserUserGroup>("UserUserGroupID");
            Version                        = new FakeDbSet<Version>("VersionID");
            // The view passes thirteen property names, every column listed for OverviewView. Note
            // that the property is named vw_OverviewView while its entity type is OverviewView,
            // and both must be kept as they are to satisfy the interface.
            vw_OverviewView                = new FakeDbSet<OverviewView>("GroupName", "CompanyName", "TaxYear", "TaxYearStartDate", "TaxYearEndDate", "TaxPeriod", "TaxPeriodStartDate", "TaxPeriodEndDate", "CalculationHeaderId", "CalculationTypeCode", "CalculationTypeDescription", "CalculationStateName", "UserID");
            Workbook                       = new FakeDbSet<Workbook>("WorkbookID");
            WorkbookAttachments_New        = new FakeDbSet<WorkbookAttachments_New>("Id");
            WorkbookAttachmentToWorkbook   = new FakeDbSet<WorkbookAttachmentToWorkbook>("Id");
            WorksheetAttachment            = new FakeDbSet<WorksheetAttachment>("WorksheetAttachmentID");
            WorksheetMapping               = new FakeDbSet<WorksheetMapping>("WorksheetMappingID");
        }

        #region ICalcItemCache

        /// <summary>
        /// Always throws, whatever the type argument or provEstimationType, so any code path that
        /// asks the context for a calculation item cache cannot be exercised against this fake. A
        /// test has to avoid that path or use a context that supplies a real cache.
        /// </summary>
        public ICalcItemCache<TCalcItemType> GetCacheForItem<TCalcItemType>(int? provEstimationType = null) where TCalcItemType : ICalcItemWithIncomeCategory
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDbConnection

        /// <summary>
        /// Always throws, ignoring reuseExisting, because there is no connection string or server
        /// behind this context. Code that drops down to raw SQL through the connection cannot run
        /// against the fake.
        /// </summary>
        public SqlConnection GetSqlConnection(bool reuseExisting = true)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region DbSet properties

        /// <summary>
        /// Every set has a public setter, so a test can replace the FakeDbSet created in the
        /// constructor with its own pre-populated or mocked DbSet after construction. The
        /// replacement is what later reads through this property see.
        /// </summary>
        public DbSet<AddressBook>                     AddressBook                     { get; set; }
        public DbSet<aspnet_Membership>               aspnet_Membership               { get; set; }
        public DbSet<aspnet_Profile>                  aspnet_Profile                  { get; set; }
        public DbSet<aspnet_Roles>                    aspnet_Roles                    { get; set; }
        public DbSet<aspnet_Users>                    aspnet_Users                    { get; set; }
        public DbSet<AuditLog>                        AuditLog                        { get; set; }
        public DbSet<BusinessActivity>                BusinessActivity                { get; set; }
        public DbSet<CalcComment>                     CalcComment                     { get; set; }
        public DbSet<CalcDocument>                    CalcDocument                    { get; set; }
        public DbSet<CalcDocumentItem>                CalcDocumentItem                { get; set; }
        public DbSet<CalcHeader>                      CalcHeader                      { get; set; }
        public DbSet<CalcReviewComment>               CalcReviewComment               { get; set; }
        public DbSet<CalcReviewCommentItem>           CalcReviewCommentItem           { get; set; }
        public DbSet<CalculationGroup>                CalculationGroup                { get; set; }
        public DbSet<CalculationItem>                 CalculationItem                 { get; set; }
        public DbSet<CalculationState>                CalculationState                { get; set; }
        public DbSet<CalculationStateHistory>         CalculationStateHistory         { get; set; }
        public DbSet<CalculationTemplate>             CalculationTemplate             { get; set; }
        public DbSet<CalculationType>                 CalculationType                 { get; set; }
        public DbSet<carbonx_Activity>                carbonx_Activity                { get; set; }
        public DbSet<carbonx_CompanyYear>             carbonx_CompanyYear             { get; set; }
        public DbSet<carbonx_DataProvider>            carbonx_DataProvider            { get; set; }
        public DbSet<carbonx_Device>                  carbonx_Device                  { get; set; }
        public DbSet<carbonx_DeviceYearValues>        carbonx_DeviceYearValues        { get; set; }
        public DbSet<carbonx_Facility>                carbonx_Facility                { get; set; }
        public DbSet<carbonx_Period>                  carbonx_Period                  { get; set; }
        public DbSet<carbonx_PeriodInput>             carbonx_PeriodInput             { get; set; }
        public DbSet<carbonx_ReferenceTableB1>        carbonx_ReferenceTableB1        { get; set; }
        public DbSet<carbonx_ReferenceTableEFCH4>     carbonx_ReferenceTableEFCH4     { get; set; }
        public DbSet<carbonx_ReferenceTableEFCO2>     carbonx_ReferenceTableEFCO2     { get; set; }
        public DbSet<carbonx_ReferenceTableEFN2O>     carbonx_ReferenceTableEFN2O     { get; set; }
        public DbSet<carbonx_ReferenceTableIPCCCodes> carbonx_ReferenceTableIPCCCodes { get; set; }
        public DbSet<carbonx_ReferenceTableNCV>       carbonx_ReferenceTableNCV       { get; set; }
        public DbSet<carbonx_Year>                    carbonx_Year                    { get; set; }
        public DbSet<CBC>                             CBC                             { get; set; }
        public DbSet<CBCNote>                         CBCNote                         { get; set; }
        public DbSet<CICRate>                         CICRate                         { get; set; }
        public DbSet<Classifier>                      Classifier                      { get; set; }
        public DbSet<ClassifierTemplate>              ClassifierTemplate              { get; set; }
        public DbSet<ClassifierTree>                  ClassifierTree                  { get; set; }
        public DbSet<Client>                          Client                          { get; set; }
        public DbSet<CommentStoreItems>               CommentStoreItems               { get; set; }
        public DbSet<Company>                         Company                         { get; set; }
        public DbSet<CompanyBusinessActivity>         CompanyBusinessActivity         { get; set; }
        public DbSet<CompanyCurrency>                 CompanyCurrency                 { get; set; }
        public DbSet<CompanyGroup>                    CompanyGroup                    { get; set; }
        public DbSet<CompanyIncomeCategory>           CompanyIncomeCategory           { get; set; }
        public DbSet<CompanyJournal>                  CompanyJournal                  { get; set; }
        public DbSet<CompanyUserGroup>                CompanyUserGroup                { get; set; }
        public DbSet<Contact>                         Contact                         { get; set; }
        public DbSet<ControlledForeignCompany>        ControlledForeignCompany        { get; set; }
        public DbSet<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }
        public DbSet<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory { get; set; }
        public DbSet<CountryCode>                     CountryCode                     { get; set; }
        public DbSet<CTCItem>                         CTCItem                         { get; set; }
        public DbSet<Currency>                        Currency                        { get; set; }
        public DbSet<DataImportMapDefinition>         DataImportMapDefinition         { get; set; }
        public DbSet<DataImportMappedColumn>          DataImportMappedColumn          { get; set; }
        public DbSet<DDTHeader>                       DDTHeader                       { get; set; }
        public DbSet<DDTItem>                         DDTItem                         { get; set; }
        public DbSet<DDTMapping>                      DDTMapping                      { get; set; }
        public DbSet<DDTView>                         DDTView                         { get; set; }
        public DbSet<DDEnumeration>                   DDEnumeration                   { get; set; }
        public DbSet<DDTViewGroupMapping>             DDTViewGroupMapping             { get; set; }
        public DbSet<DISBSHeader>                     DISBSHeader                     { get; set; }
        public DbSet<DISBSItem>                       DISBSItem                       { get; set; }
        public DbSet<DISBSMapping>                    DISBSMapping                    { get; set; }
        public DbSet<DISBSSplitMapping>               DISBSSplitMapping               { get; set; }
        public DbSet<DISBSSplitMappingItem>           DISBSSplitMappingItem           { get; set; }
        public DbSet<DISBSView>                       DISBSView                       { get; set; }
        public DbSet<DISBSViewGroupMapping>           DISBSViewGroupMapping           { get; set; }
        public DbSet<DTCHistory>                      DTCHistory                      { get; set; }
        public DbSet<DTCItem>                         DTCItem                         { get; set; }
        public DbSet<DTCItemTotals>                   DTCItemTotals                   { get; set; }
        public DbSet<DTCMapping>                      DTCMapping                      { get; set; }
        public DbSet<DTCOpeningBalance>               DTCOpeningBalance               { get; set; }
        public DbSet<DTFCA>                           DTFCA                           { get; set; }
        public DbSet<ERHeader>                        ERHeader                        { get; set; }
        public DbSet<ERItem>                          ERItem                          { get; set; }
        public DbSet<ExcelMeta>                       ExcelMeta                       { get; set; }
        public DbSet<FixedRebate>                     FixedRebate                     { get; set; }
        public DbSet<GLRHeader>                       GLRHeader                       { get; set; }
        public DbSet<GLRItem>                         GLRItem                         { get; set; }
        public DbSet<GLRJournal>                      GLRJournal                      { get; set; }
        public DbSet<GLRMapping>                      GLRMapping                      { get; set; }
        public DbSet<Group>                           Group                           { get; set; }
        public DbSet<GroupCompanyOrder>               GroupCompanyOrder               { get; set; }
        public DbSet<IncomeCategory>                  IncomeCategory                  { get; set; }
        public DbSet<IntegrationColumn>               IntegrationColumn               { get; set; }
        public DbSet<IntegrationDefinition>           IntegrationDefinition           { get; set; }
        public DbSet<CTLHeader>                       CTLHeader                       { get; set; }
        public DbSet<CTLItem>                         CTLItem                         { get; set; }
        public DbSet<CTLOBHeader>                     CTLOBHeader                     { get; set; }
        public DbSet<CTLOBItem>                       CTLOBItem                       { get; set; }
        public DbSet<CompanyDivisionEffectiveInfo>    CompanyDivisionEffectiveInfo    { get; set; }
        public DbSet<SupportedAuthentication>         SupportedAuthentication         { get; set; }
        public DbSet<UserExternalAuthentication>      UserExternalAuthentication      { get; set; }
        public DbSet<WorkbookActionLog>               WorkbookActionLog               { get; set; }
        public DbSet<WorkbookAttachments>             WorkbookAttachments             { get; set; }
        public DbSet<WorkbookAttachmentsLink>         WorkbookAttachmentsLink         { get; set; }
        public DbSet<JournalPushingDefinition>        JournalPushingDefinition        { get; set; }
        public DbSet<JournalPushingHistory>           JournalPushingHistory           { get; set; }
        public DbSet<JournalTemplate>                 JournalTemplate                 { get; set; }
        public DbSet<License>                         License                         { get; set; }
        public DbSet<Lock>                            Lock                            { get; set; }
        public DbSet<LoginRef>                        LoginRef                        { get; set; }
        public DbSet<MergedReport>                    MergedReport                    { get; set; }
        public DbSet<MergedReportClassifier>          MergedReportClassifier          { get; set; }
        public DbSet<MineType>                        MineType                        { get; set; }
        public DbSet<Organisation>                    Organisation                    { get; set; }
        public DbSet<PDFReportData>                   PDFReportData                   { get; set; }
        public DbSet<ProvCTCItem>                     ProvCTCItem                     { get; set; }
        public DbSet<ProvCTCLineMode>                 ProvCTCLineMode                 { get; set; }
        public DbSet<ProvEstimationType>              ProvEstimationType              { get; set; }
        public DbSet<ProvHeader>                      ProvHeader                      { get; set; }
        public DbSet<ProvHeaderCol>                   ProvHeaderCol                   { get; set; }
        public DbSet<ProvHeaderColValue>              ProvHeaderColValue              { get; set; }
        public DbSet<ProvHeaderValue>                 ProvHeaderValue                 { get; set; }
        public DbSet<ProvRTCGlobalValue>              ProvRTCGlobalValue              { get; set; }
        public DbSet<ProvRTCItem>                     ProvRTCItem                     { get; set; }
        public DbSet<ProvRTCLineMode>                 ProvRTCLineMode                 { get; set; }
        public DbSet<ProvTaxPeriod>                   ProvTaxPeriod                   { get; set; }
        public DbSet<ProvTaxYear>                     ProvTaxYear                     { get; set; }
        public DbSet<ReferenceCode>                   ReferenceCode                   { get; set; }
        public DbSet<ReferenceType>                   ReferenceType                   { get; set; }
        public DbSet<RTCHeader>                       RTCHeader                       { get; set; }
        public DbSet<RTCItem>                         RTCItem                         { get; set; }
        public DbSet<RTLHeader>                       RTLHeader                       { get; set; }
        public DbSet<RTLItem>                         RTLItem                         { get; set; }
        public DbSet<RTLOBHeader>                     RTLOBHeader                     { get; set; }
        public DbSet<RTLOBItem>                       RTLOBItem                       { get; set; }
        public DbSet<SchemaVersions>                  SchemaVersions                  { get; set; }
        public DbSet<SystemAdminWebServiceSettings>   SystemAdminWebServiceSettings   { get; set; }
        public DbSet<TaskArchive>                     TaskArchive                     { get; set; }
        public DbSet<TaskHeader>                      TaskHeader                      { get; set; }
        public DbSet<TaskMessage>                     TaskMessage                     { get; set; }
        public DbSet<TaskMessageAttachment>           TaskMessageAttachment           { get; set; }
        public DbSet<TaxJournalHeader>                TaxJournalHeader                { get; set; }
        public DbSet<TaxJournalItem>                  TaxJournalItem                  { get; set; }
        public DbSet<TaxPeriod>                       TaxPeriod                       { get; set; }
        public DbSet<TaxPeriodER>                     TaxPeriodER                     { get; set; }
        public DbSet<TaxYear>                         TaxYear                         { get; set; }
        public DbSet<Template>                        Template                        { get; set; }
        public DbSet<TemplateGroup>                   TemplateGroup                   { get; set; }
        public DbSet<TemplateItem>                    TemplateItem                    { get; set; }
        public DbSet<TemplateSystemCommentLookup>     TemplateSystemCommentLookup     { get; set; }
        public DbSet<TemplateSystemInfoLookup>        TemplateSystemInfoLookup        { get; set; }
        public DbSet<TemplateSystemInfoSimpleLookup>  TemplateSystemInfoSimpleLookup  { get; set; }
        public DbSet<TRComment>                       TRComment                       { get; set; }
        public DbSet<TRCTCItem>                       TRCTCItem                       { get; set; }
        public DbSet<TRDocument>                      TRDocument                      { get; set; }
        public DbSet<TRDocumentItem>                  TRDocumentItem                  { get; set; }
        public DbSet<TRDTCHistory>                    TRDTCHistory                    { get; set; }
        public DbSet<TRDTCItem>                       TRDTCItem                       { get; set; }
        public DbSet<TRDTCMapping>                    TRDTCMapping                    { get; set; }
        public DbSet<TRFixedRebate>                   TRFixedRebate                   { get; set; }
        public DbSet<TRJournalItem>                   TRJournalItem                   { get; set; }
        public DbSet<TRReviewComment>                 TRReviewComment                 { get; set; }
        public DbSet<TRReviewCommentItem>             TRReviewCommentItem             { get; set; }
        public DbSet<TRRTCHeader>                     TRRTCHeader                     { get; set; }
        public DbSet<TRRTCItem>                       TRRTCItem                       { get; set; }
        public DbSet<TRYear>                          TRYear                          { get; set; }
        public DbSet<Update>                          Update                          { get; set; }
        public DbSet<User>                            User                            { get; set; }
        public DbSet<UserGroup>                       UserGroup                       { get; set; }
        public DbSet<UserSetting>                     UserSetting                     { get; set; }
        public DbSet<UserUserGroup>                   UserUserGroup                   { get; set; }
        public DbSet<Version>                         Version                         { get; set; }
        public DbSet<OverviewView>                    vw_OverviewView                 { get; set; }
        public DbSet<Workbook>                        Workbook                        { get; set; }
        public DbSet<WorkbookAttachments_New>         WorkbookAttachments_New         { get; set; }
        public DbSet<WorkbookAttachmentToWorkbook>    WorkbookAttachmentToWorkbook    { get; set; }
        public DbSet<WorksheetAttachment>             WorksheetAttachment             { get; set; }
        public DbSet<WorksheetMapping>                WorksheetMapping                { get; set; }

        #endregion

        /// <summary>Number of times <see cref="SaveChanges"/> was called; useful in tests.</summary>
        public int SaveChangesCount { get; private set; }

        /// <summary>
        /// Increments SaveChangesCount first, then runs the queued post-save actions synchronously,
        /// and finally reports 1 regardless of how many entities were added or removed. If an
        /// action throws, the count has already been incremented and the exception propagates out
        /// of SaveChanges.
        /// </summary>
        public int SaveChanges() { SaveChangesCount++; RunPostSaveActions(); return 1; }
        /// <summary>
        /// The count and the post-save actions complete on the calling thread before the task is
        /// even created. The task only produces the constant 1, so by the time the caller awaits it
        /// every queued action has already run.
        /// </summary>
        public Task<int> SaveChangesAsync() { SaveChangesCount++; RunPostSaveActions(); return Task.Factory.StartNew(() => 1); }
        /// <summary>
        /// The token is handed to StartNew only. If it is already cancelled, the returned task is
        /// cancelled without producing 1, but the count has been incremented and the actions have
        /// run by then.
        /// </summary>
        public Task<int> SaveChangesAsync(CancellationToken cancellationToken) { SaveChangesCount++; RunPostSaveActions(); return Task.Factory.StartNew(() => 1, cancellationToken); }

        /// <summary>
        /// Set once, when the instance is constructed, from the local clock formatted to
        /// millisecond precision, giving a 17-character digit string. It never changes for the life
        /// of the context, and two contexts created within the same millisecond get the same value.
        /// </summary>
        public string TransactionID { get; } = DateTime.Now.ToString("yyyyMMddHHmmssfff");

        /// <summary>
        /// Has no resources to release, so both overloads do nothing. It stays virtual so a
        /// subclass can add its own cleanup while Dispose() still routes through it.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
        /// <summary>
        /// Calling Dispose does not stop the context from being used afterwards, since nothing is
        /// torn down.
        /// </summary>
        public void Dispose() => Dispose(true);

        #region Post-save actions, cache, history and temporary ids

        /// <summary>
        /// Shared by AddPostSaveAction, which appends to it, and RunPostSaveActions, which drains
        /// it at each save. Order of insertion is the order of execution.
        /// </summary>
        private readonly List<Action> _postSaveActions = new List<Action>();
        /// <summary>
        /// Guards only _temporaryId, not the post-save list or the sets.
        /// </summary>
        private readonly object _temporaryIdLock = new object();
        /// <summary>
        /// Starts at 0, so the first GetNewTemporaryId call returns -1 and no temporary id ever
        /// equals 0.
        /// </summary>
        private int _temporaryId;

        /// <summary>
        /// Defaults to true and can be switched by a test; nothing in this class reads it.
        /// </summary>
        public bool AutomaticIsDivisionUpdate { get; set; } = true;

        /// <summary>Actions queued here run, in order, at the next save, and only once.</summary>
        public void AddPostSaveAction(Action action) => _postSaveActions.Add(action);

        /// <summary>
        /// Runs every action queued since the previous save, in queue order, then leaves the queue
        /// empty. Example: with A and B queued, where A itself queues C, this save runs A then B,
        /// and C waits for the next save.
        /// </summary>
        private void RunPostSaveActions()
        {
            // Takes a snapshot first, so actions that call AddPostSaveAction while running append
            // to the live list instead of altering the collection being iterated.
            var actions = _postSaveActions.ToList();
            // Cleared before any action runs, so each action runs at most once even if a later one
            // throws. If one does throw, the actions after it in the snapshot are dropped, because
            // the queue has already been emptied.
            _postSaveActions.Clear();
            // Actions run synchronously on the thread that called SaveChanges or SaveChangesAsync.
            actions.ForEach(x => x());
        }

        /// <summary>None unless a test supplies one.</summary>
        public IWorkbookCache WorkbookCache { get; set; }

        /// <summary>The in-memory migration history; empty unless a test adds rows.</summary>
        public List<RenveFenHistoryRow> HistoryRows { get; } = new List<RenveFenHistoryRow>();

        /// <summary>
        /// Returns a copy, so rows a test adds to HistoryRows afterwards do not appear in a
        /// sequence that was already obtained.
        /// </summary>
        public IEnumerable<RenveFenHistoryRow> GetAllHistoryRows() => HistoryRows.ToList();

        /// <summary>
        /// Matches with string equality, which is ordinal and case-sensitive, so "Init" does not
        /// match "init". A null argument matches rows whose MigrationId is null, and no match
        /// yields an empty list rather than null.
        /// </summary>
        public IEnumerable<RenveFenHistoryRow> GetHistoryRowById(string migrationId) => HistoryRows.Where(x => x.MigrationId == migrationId).ToList();

        /// <summary>Counts down from 0 like the real context: -1, -2, ...</summary>
        public int GetNewTemporaryId()
        {
            // The lock makes the decrement and the read one atomic step, so parallel callers each
            // get a distinct value. Example: two threads calling at once receive -1 and -2 in some
            // order, never the same number twice.
            lock (_temporaryIdLock)
            {
                // Pre-decrement returns the new value, which is why the sequence begins at -1
                // rather than 0.
                return --_temporaryId;
            }
        }

        #endregion

        #region DbContext stubs

        /// <summary>
        /// These backing fields stay null for the life of the object.
        /// </summary>
        private DbChangeTracker      _changeTracker;
        private DbContextConfiguration _configuration;
        private Database             _database;

        /// <summary>
        /// These three properties simply expose the null fields. Tests that touch change tracking,
        /// configuration or the underlying database need a different context.
        /// </summary>
        public DbChangeTracker       ChangeTracker => _changeTracker;
        public DbContextConfiguration Configuration => _configuration;
        public Database              Database      => _database;
        /// <summary>
        /// Builds a new DatabaseScriptHelper on every read and passes it a lambda rather than the
        /// value. _database is therefore fetched whenever the helper invokes the lambda, which here
        /// still yields null.
        /// </summary>
        public DatabaseScriptHelper  Helper        => new DatabaseScriptHelper(() => _database);

        /// <summary>
        /// Entry, GetValidationErrors and both Set overloads throw, so code must reach entities
        /// through the named DbSet properties instead of asking for a set by type.
        /// </summary>
        public DbEntityEntry<TEntity> Entry<TEntity>(TEntity entity) where TEntity : class => throw new NotImplementedException();
        public DbEntityEntry Entry(object entity) => throw new NotImplementedException();
        public IEnumerable<System.Data.Entity.Validation.DbEntityValidationResult> GetValidationErrors() => throw new NotImplementedException();
        public DbSet Set(Type entityType) => throw new NotImplementedException();
        public DbSet<TEntity> Set<TEntity>() where TEntity : class => throw new NotImplementedException();
        /// <summary>
        /// ToString throws as well, so string interpolation, concatenation or logging of the
        /// context object itself raises NotImplementedException.
        /// </summary>
        public override string ToString() => throw new NotImplementedException();

        #endregion

        #region Stored procedure stubs

        /// <summary>
        /// Ignores every argument and returns 0. Nothing is added to the TemplateItem set, so a
        /// test that expects the inserted row to be readable afterwards must add it itself.
        /// </summary>
        public int InsertTemplateItem(int? templateGroupID, int? linkedTemplateItemID, string displayText,
            int? sequence, int? createdByUserID, int? modifiedByUserID, bool? currentCalcOnly) => 0;

        /// <summary>
        /// Delegates to the out overload and discards the procedure result code.
        /// </summary>
        public List<maint_BackupDatabaseReturnModel> maint_BackupDatabase()                    => maint_BackupDatabase(out _);
        /// <summary>
        /// Reports a result code of 0 and returns a fresh empty list on each call, so callers may
        /// modify the list without affecting later calls.
        /// </summary>
        public List<maint_BackupDatabaseReturnModel> maint_BackupDatabase(out int procResult)  { procResult = 0; return new List<maint_BackupDatabaseReturnModel>(); }
        /// <summary>
        /// Returns an already-completed task through Task.FromResult, so awaiting it never yields
        /// control. This differs from SaveChangesAsync, which schedules its result with StartNew.
        /// </summary>
        public Task<List<maint_BackupDatabaseReturnModel>> maint_BackupDatabaseAsync()         => Task.FromResult(maint_BackupDatabase(out _));

        #endregion
    }
}
