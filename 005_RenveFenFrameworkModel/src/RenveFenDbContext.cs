/*
 * Entity Framework 6 context for the RenveFen model, built on Audit.NET's AuditDbContext. Every
 * constructor ends up running Initialise, and the (IAppCache, IWorkbookCache) constructor also
 * sets up Audit.NET once for the whole process. While entities load, a materialization hook
 * records each Company and the first TaxPeriod, ProvTaxYear or TRYear seen, and uses that period
 * to work out each company's division status. SaveChangesAsync can save in two passes around
 * registered post-save actions, then pushes the added, modified and deleted workbooks to
 * WorkbookCache, preferring any rendered workbook registered for them. It also hands out negative
 * temporary ids and reads the migration history table.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Audit.Core;
using Audit.EntityFramework;
using LazyCache;
using Serilog;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model
{
    public partial class RenveFenDbContext : AuditDbContext, RenveFen.Framework.Model.IRenveFenWorkbookDbContext
    {
        /// <summary>
        /// Companies materialized by this context, keyed by Id, so UpdatePendingCompanies can set
        /// their division status again once a period arrives. A second load of the same Id replaces
        /// the earlier entry. Reads and writes take _gate.
        /// </summary>
        private readonly Dictionary<int, Company> _loadedCompanies = new Dictionary<int, Company>();

        /// <summary>
        /// Lock shared by _loadedCompanies and _latestPeriod. OnObjectMaterialized holds it while
        /// calling UpdatePendingCompanies, which takes it again; C# locks are re-entrant on the
        /// same thread, so this nesting does not deadlock.
        /// </summary>
        private readonly object _gate = new object();

        /// <summary>
        /// Holds the first TaxPeriod, ProvTaxYear or TRYear materialized by this context. Nothing
        /// here replaces it once it is set. While it is null, ApplyIsDivision falls back to a check
        /// against the current date.
        /// </summary>
        private object _latestPeriod = null;

        /// <summary>
        /// When false, OnObjectMaterialized does nothing, so companies keep whatever division state
        /// they loaded with and no period is captured. The setting only affects entities
        /// materialized while it is false.
        /// </summary>
        public bool AutomaticIsDivisionUpdate { get; set; } = true;


        /// <summary>
        /// Static, so it serialises audit setup across every instance of the context in the
        /// AppDomain.
        /// </summary>
        private static readonly object _initialiseAuditLock = new object();

        /// <summary>
        /// Per instance, because each context keeps its own _temporaryId counter.
        /// </summary>
        private readonly object _temporaryIdLock = new object();

        /// <summary>
        /// Static flag set at the end of InitialiseAudit on both branches. Audit configuration is
        /// therefore decided once per AppDomain by the first cache-aware context, and later
        /// contexts do not revisit it.
        /// </summary>
        private static bool _auditInitialised = false;

        /// <summary>
        /// Calc item caches created by GetCacheForItem, keyed by item type name plus estimation
        /// type. They live as long as this context does.
        /// </summary>
        private readonly Dictionary<string, ICalcItemCache<ICalcItemWithIncomeCategory>> _calcItemCaches = new Dictionary<string, ICalcItemCache<ICalcItemWithIncomeCategory>>();

        /// <summary>
        /// Actions queued by AddPostSaveAction. SaveChangesAsync runs them between its two saves,
        /// and its finally block empties the list whether or not the save succeeds.
        /// </summary>
        private readonly List<Action> _postSaveActions = new List<Action>();

        /// <summary>
        /// Rendered workbooks waiting to be written to WorkbookCache on the next save. The keys are
        /// Workbook instances compared by reference, and a ConditionalWeakTable does not keep those
        /// keys alive.
        /// </summary>
        private readonly ConditionalWeakTable<Workbook, RenderedWorkbookContainer> _pendingRenderedWorkbooks = new ConditionalWeakTable<Workbook, RenderedWorkbookContainer>();

        /// <summary>
        /// Starts at 0 and is decremented before each use, so temporary ids start at -1.
        /// </summary>
        private int _temporaryId;

        /// <summary>
        /// Local-time stamp taken when the context is built, formatted to 17 digits running from
        /// the year down to milliseconds. Two contexts created in the same millisecond get the same
        /// value.
        /// </summary>
        public string TransactionID { get; } = DateTime.Now.ToString("yyyyMMddHHmmssfff");

        /// <summary>
        /// Runs the database's named scripts (stored procedures) on this context's Database.
        /// </summary>
        public DatabaseScriptHelper Helper => new DatabaseScriptHelper(() => Database);

        /// <summary>
        /// Only the (IAppCache, IWorkbookCache) constructor assigns this. SaveChangesAsync calls it
        /// whenever workbooks were added, modified or deleted.
        /// </summary>
        public IWorkbookCache WorkbookCache { get; }

        /// <summary>
        /// Runs once per AppDomain, before the first instance is created.
        /// </summary>
        static RenveFenDbContext()
        {
            // A null initializer stops EF from creating, migrating or checking the database schema
            // when this context first connects, so the schema must already exist.
            System.Data.Entity.Database.SetInitializer<RenveFenDbContext>(null);
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any code calling it fails to compile. It
        /// binds to the "Default" connection-string entry in configuration.
        /// </summary>
        [ObsoleteAttribute("Do not use!", true)]
        public RenveFenDbContext() : base(nameOrConnectionString: "Name=Default")
        {
            // Same setup as the other constructors: lazy loading off, a 90 second timeout, audit
            // turned off and the materialization hook attached.
            this.Initialise();
        }

        /// <summary>
        /// The chained constructor runs Initialise first. Only after that are the workbook cache
        /// stored and the one-time audit setup attempted.
        /// </summary>
        public RenveFenDbContext(LazyCache.IAppCache appCache, IWorkbookCache workbookCache) : this("junk")
        {
            // Without this, WorkbookCache stays null for this instance.
            this.WorkbookCache = workbookCache;
            // A null appCache sends InitialiseAudit down its disabled branch and still marks audit
            // as initialised for the process.
            this.InitialiseAudit(appCache);
        }

        /// <summary>
        /// A context on the given connection string or "Name=..." entry; the constructor the others
        /// chain to. Audit is left as set up by the first (IAppCache, IWorkbookCache) context.
        /// </summary>
        public RenveFenDbContext(string nameOrConnectionString) : base(nameOrConnectionString: nameOrConnectionString)
        {
            // Every public constructor either runs this or chains to a constructor that does.
            this.Initialise();
        }

        /// <summary>
        /// With contextOwnsConnection set to true, EF disposes existingConnection when the context
        /// is disposed. With false, the caller keeps ownership. Initialise casts the connection to
        /// SqlConnection, so any other DbConnection type throws there.
        /// </summary>
        [ObsoleteAttribute("This constructor should not be used in the main RenveFen projects")]
        public RenveFenDbContext(System.Data.Common.DbConnection existingConnection, bool contextOwnsConnection) : base(existingConnection: existingConnection, contextOwnsConnection: contextOwnsConnection)
        {
            // Called after the base class has adopted existingConnection, so the timeout and the
            // cast apply to that connection.
            this.Initialise();
        }

        /// <summary>
        /// Configures Audit.NET for the whole process on the first call only. It either turns
        /// auditing off or sets up the opt-in entity list, the storage provider and the action that
        /// drops failed saves.
        /// </summary>
        private void InitialiseAudit(IAppCache appCache)
        {
            // Checking and setting _auditInitialised under the lock stops two contexts built at
            // the same moment from both running setup.
            lock (_initialiseAuditLock)
            {
                if (_auditInitialised)
                {
                    return;
                }

                // Read from appSettings. A missing or blank value is ignored, and any other value
                // must be "true" or "false" (case-insensitive), because Convert.ToBoolean throws
                // FormatException for anything else.
                var disableAudit = ConfigurationManager.AppSettings["DisableAudit"];
                // && binds tighter than ||, so this reads as (DisableAudit parses as true) or (no
                // appCache) or (audit already switched off). Any one of the three chooses the
                // disabled branch.
                if (!string.IsNullOrWhiteSpace(disableAudit) && Convert.ToBoolean(disableAudit) || appCache == null || Audit.Core.Configuration.AuditDisabled)
                {
                    // Stores the flag globally, so it also applies to every later context.
                    Audit.Core.Configuration.AuditDisabled = true;
                }
                else
                {
                    // UseOptIn means only the listed entities are audited: User, UserGroup,
                    // UserUserGroup and every entity type whose name starts with "aspnet_". On
                    // Workbook, the OriginalFile property is excluded from audit data.
                    Audit.EntityFramework.Configuration.Setup()
                                .ForContext<RenveFenDbContext>(cf => cf.ForEntity<Workbook>(x => x
                                    .Ignore(p => p.OriginalFile)))
                        .UseOptIn()
                        .Include<User>()
                        .Include<UserGroup>()
                        .Include<UserUserGroup>()
                        .IncludeAny(x => x.Name.StartsWith("aspnet_"));

                    // The provider gets the app cache and this context's connection string. That
                    // string is taken once, so every later audit event uses the connection of the
                    // context that ran setup.
                    Audit.Core.Configuration.Setup()
                        .UseCustomProvider(new AuditLogFasterStoreProvider(appCache, Database.Connection.ConnectionString));

                    // This custom action discards events when the Entity Framework save did not succeed (i.e. success == false)
                    Audit.Core.Configuration.AddCustomAction(ActionType.OnEventSaving, scope =>
                    {
                        // A null EF event leaves the comparison null rather than false, so scopes
                        // that are not Entity Framework saves are kept.
                        if (scope.GetEntityFrameworkEvent()?.Success == false)
                        {
                            scope.Discard();
                        }
                    });
                }

                // Set on both branches, so a context that disabled audit still stops later
                // contexts from enabling it.
                _auditInitialised = true;
            }
        }

        /// <summary>
        /// Per-instance setup shared by every constructor. It must run before any query, because
        /// the materialization hook is attached here.
        /// </summary>
        private void Initialise()
        {
            // With lazy loading off, navigation properties load only through Include or explicit
            // loading. Touching one that was not loaded gives null or an empty collection instead
            // of a database call.
            this.Configuration.LazyLoadingEnabled = false;
            // In seconds; applies to every command this context runs.
            this.Database.CommandTimeout = 90;

            if (this.Database?.Connection != null)
            {
                // A hard cast, so a connection that is not a SqlConnection throws
                // InvalidCastException here.
                AttachTokenIfRequired((System.Data.SqlClient.SqlConnection)this.Database.Connection);
            }

            // This needs to be disabled until we're done with setup and we want to start using Audit.NET
            Audit.Core.Configuration.AuditDisabled = true;

            ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.ObjectMaterialized += OnObjectMaterialized;
        }

        /// <summary>
        /// Called by EF once for each entity it materializes. Companies have their division status
        /// set straight away. The first period entity is stored, and every company already loaded
        /// is then updated with it.
        /// </summary>
        private void OnObjectMaterialized(object sender, System.Data.Entity.Core.Objects.ObjectMaterializedEventArgs e)
        {
            if (this.AutomaticIsDivisionUpdate)
            {
                // Companies go through ApplyIsDivision with whatever period is current. If no
                // period has loaded yet, that means the date-based fallback.
                var company = e.Entity as Company;
                if (company != null)
                {
                    // Read once into a local so the period passed to ApplyIsDivision cannot change
                    // partway through the call.
                    var helper = this._latestPeriod;
                    ApplyIsDivision(company, helper);
                    // The company is recorded even after it has been updated, so a period that
                    // loads later can still update it.
                    this._loadedCompanies[company.Id] = company;

                    // Done, we don't need to store the period because we've updated them
                    return;
                }

                // Following the logic in the main Update program
                if (e.Entity is TaxPeriod || e.Entity is ProvTaxYear || e.Entity is TRYear)
                {
                    // Only the first period entity counts. For example, a query returning two
                    // TaxPeriods stores the first one, and the second one is ignored.
                    if (this._latestPeriod == null)
                    {
                        lock(_gate)
                        {
                            this._latestPeriod = e.Entity;
                            // Companies that loaded before this period were set with the date
                            // fallback. This call sets them again using the period.
                            UpdatePendingCompanies();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If we've updated the "solver"/"helper" period and there are companies pending update, then we need to push
        /// an update to each company or they will continue using the default calculation...
        /// </summary>
        private void UpdatePendingCompanies() 
        {
            // Copied out under the lock, then worked on outside it, so the IsCompanyDivision calls
            // do not hold _gate.
            List<Company> companies;
            object helper;
            lock (_gate)
            {
                // Nothing to do
                if (this._latestPeriod == null || this._loadedCompanies.Count == 0)
                {
                    // Returns early when there is no period yet or no company has loaded.
                    return;
                }
                helper = this._latestPeriod;

                // Get snapshot of collection
                companies = this._loadedCompanies.Values.ToList();
            }
            // Goes through the snapshot, so companies added to _loadedCompanies after the copy are
            // not included. Those were already set by OnObjectMaterialized.
            foreach(var company in companies)
            {
                ApplyIsDivision(company, helper);
                lock(_gate)
                {
                    // Writes the same instance back under its Id.
                    this._loadedCompanies[company.Id] = company;
                }
            }
        }
        
        /// <summary>
        /// Picks the IsCompanyDivision overload from the runtime type of helper. A null company is
        /// ignored.
        /// </summary>
        private static void ApplyIsDivision(Company c, object helper)
        {
            if (c != null)
            {
                // A null helper matches none of the type patterns, so it goes to the default
                // branch.
                switch(helper)
                {
                    case TaxPeriod tp:
                        c.IsCompanyDivision(tp);
                        break;
                    case ProvTaxYear pty:
                        c.IsCompanyDivision(pty);
                        break;
                    case TRYear ty:
                        c.IsCompanyDivision(ty);
                        break;
                    default:
#pragma warning disable CS0618 // Type or member is obsolete
                        // Used when no period has loaded yet. The status is judged against the
                        // current local time, so the result depends on when the company loads.
                        c.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now);
#pragma warning restore CS0618 // Type or member is obsolete
                        break;
                }
            }
        }

        /// <summary>
        /// Only passes disposing on to the base class. The company, cache and pending workbook
        /// state is not cleared here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// This builds the same mapping data as normal but I don't want to test EF code et al. This should confirm that the data 
        /// layer was built with BizDataAccess v4.11.0 and everything looks fine. 
        /// 
        /// NB: This should not be used for anything "proper"... hence the scary name ;)
        /// </summary>
        /// <returns></returns>
        public static IRenveFenDbContext GetDangerousStandaloneDbContextWhenAbsolutelyReallyNeeded()
        {
            // Just pass any old random string, this needs to fail.
            return new RenveFenDbContext(nameOrConnectionString: "junk");
        }

        /// <summary>
        /// EF6 normally calls this once per context type per AppDomain and caches the model it
        /// builds, so changes here appear only in a new process. Entity types with no DbSet below,
        /// such as aspnet_Path or aspnet_WebEvent_Event, are still mapped through their
        /// configuration.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            #region Configuration

            // The base call comes first, so the configurations added after it determine how these
            // entities are mapped.
            base.OnModelCreating(modelBuilder);
            modelBuilder.Configurations.Add(new Configurations.AddressBookConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_ApplicationConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_MembershipConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_PathConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_PersonalizationAllUserConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_PersonalizationPerUserConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_ProfileConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_RolesConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_SchemaVersionConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_UsersConfiguration());
            modelBuilder.Configurations.Add(new Configurations.aspnet_WebEvent_EventConfiguration());
            modelBuilder.Configurations.Add(new Configurations.AuditLogConfiguration());
            modelBuilder.Configurations.Add(new Configurations.BusinessActivityConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalcCommentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalcDocumentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalcDocumentItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalcHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalcReviewCommentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalcReviewCommentItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalculationGroupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalculationItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalculationStateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalculationStateHistoryConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalculationTemplateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalculationTypeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_ActivityConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_CompanyYearConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_DataProviderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_DeviceConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_DeviceYearValuesConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_FacilityConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_PeriodConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_PeriodInputConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_ReferenceTableB1Configuration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_ReferenceTableEFCH4Configuration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_ReferenceTableEFCO2Configuration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_ReferenceTableEFN2OConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_ReferenceTableIPCCCodesConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_ReferenceTableNCVConfiguration());
            modelBuilder.Configurations.Add(new Configurations.carbonx_YearConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CBCConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CBCNoteConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CICRateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ClassifierConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ClassifierTemplateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ClassifierTreeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ClientConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CommentStoreItemsConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyBusinessActivityConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyCurrencyConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyDivisionEffectiveInfoConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyGroupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyIncomeCategoryConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyJournalConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CompanyUserGroupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.UserCompanyAccessConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ContactConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ControlledForeignCompanyConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ControlledForeignCompanyCalculationConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ControlledForeignCompanyHistoryConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CountryCodeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CurrencyConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DataImportMapDefinitionConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DataImportMappedColumnConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DDTHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DDTItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DDTMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DDTViewConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DDEnumerationConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CalculationItemTypeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DDTViewGroupMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DISBSHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DISBSItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DISBSMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DISBSSplitMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DISBSSplitMappingItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DISBSViewConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DISBSViewGroupMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DTCHistoryConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DTCItemTotalConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DTCMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DTCOpeningBalanceConfiguration());
            modelBuilder.Configurations.Add(new Configurations.DTFCAConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ERHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ERItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ExcelMetaConfiguration());
            modelBuilder.Configurations.Add(new Configurations.FixedRebateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.GLRHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.GLRItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.GLRJournalConfiguration());
            modelBuilder.Configurations.Add(new Configurations.GLRMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.GroupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.GroupCompanyOrderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.IncomeCategoryConfiguration());
            modelBuilder.Configurations.Add(new Configurations.IntegrationColumnConfiguration());
            modelBuilder.Configurations.Add(new Configurations.IntegrationDefinitionConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CTLHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CTLItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CTLOBHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.CTLOBItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.JournalPushingDefinitionConfiguration());
            modelBuilder.Configurations.Add(new Configurations.JournalPushingHistoryConfiguration());
            modelBuilder.Configurations.Add(new Configurations.JournalTemplateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.LicenseConfiguration());
            modelBuilder.Configurations.Add(new Configurations.LockConfiguration());
            modelBuilder.Configurations.Add(new Configurations.LoginRefConfiguration());
            modelBuilder.Configurations.Add(new Configurations.MergedReportConfiguration());
            modelBuilder.Configurations.Add(new Configurations.MergedReportClassifierConfiguration());
            modelBuilder.Configurations.Add(new Configurations.MineTypeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.OrganisationConfiguration());
            modelBuilder.Configurations.Add(new Configurations.PDFReportDataConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvCTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvCTCLineModeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvEstimationTypeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvHeaderColConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvHeaderColValueConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvHeaderValueConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvRTCGlobalValueConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvRTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvRTCLineModeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvTaxPeriodConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ProvTaxYearConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ReferenceCodeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.ReferenceTypeConfiguration());
            modelBuilder.Configurations.Add(new Configurations.RTCHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.RTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.RTLHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.RTLItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.RTLOBHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.RTLOBItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.SupportedAuthenticationConfiguration());
            modelBuilder.Configurations.Add(new Configurations.SystemAdminWebServiceSettingsConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaskArchiveConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaskHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaskMessageConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaskMessageAttachmentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaxJournalHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaxJournalItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaxPeriodConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaxPeriodERConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TaxYearConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TemplateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TemplateGroupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TemplateItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TemplateSystemCommentLookupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TemplateSystemInfoLookupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TemplateSystemInfoSimpleLookupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRCommentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRCTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRDocumentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRDocumentItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRDTCHistoryConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRDTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRDTCMappingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRFixedRebateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRJournalItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRReviewCommentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRReviewCommentItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRRTCHeaderConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRRTCItemConfiguration());
            modelBuilder.Configurations.Add(new Configurations.TRYearConfiguration());
            modelBuilder.Configurations.Add(new Configurations.UpdateConfiguration());
            modelBuilder.Configurations.Add(new Configurations.UserConfiguration());
            modelBuilder.Configurations.Add(new Configurations.UserExternalAuthenticationConfiguration());
            modelBuilder.Configurations.Add(new Configurations.UserGroupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.UserSettingConfiguration());
            modelBuilder.Configurations.Add(new Configurations.UserUserGroupConfiguration());
            modelBuilder.Configurations.Add(new Configurations.VersionConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorkbookConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorkbookActionLogConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorkbookAttachmentsConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorkbookAttachments_NewConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorkbookAttachmentsLinkConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorkbookAttachmentToWorkbookConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorksheetAttachmentConfiguration());
            modelBuilder.Configurations.Add(new Configurations.WorksheetMappingConfiguration());
            #endregion
        }

        #region DbSets
        /// <summary>
        /// EF6 fills in every DbSet property that has a public setter when the context is created.
        /// Each one queries the entity mapped by the matching configuration in OnModelCreating.
        /// </summary>
        public DbSet<AddressBook> AddressBook { get; set; }
        public DbSet<aspnet_Membership> aspnet_Membership { get; set; }
        public DbSet<aspnet_Profile> aspnet_Profile { get; set; }
        public DbSet<aspnet_Roles> aspnet_Roles { get; set; }
        public DbSet<aspnet_Users> aspnet_Users { get; set; }
        public DbSet<AuditLog> AuditLog { get; set; }
        public DbSet<BusinessActivity> BusinessActivity { get; set; }
        public DbSet<CalcComment> CalcComment { get; set; }
        public DbSet<CalcDocument> CalcDocument { get; set; }
        public DbSet<CalcDocumentItem> CalcDocumentItem { get; set; }
        public DbSet<CalcHeader> CalcHeader { get; set; }
        public DbSet<CalcReviewComment> CalcReviewComment { get; set; }
        public DbSet<CalcReviewCommentItem> CalcReviewCommentItem { get; set; }
        public DbSet<CalculationGroup> CalculationGroup { get; set; }
        public DbSet<CalculationItem> CalculationItem { get; set; }
        public DbSet<CalculationState> CalculationState { get; set; }
        public DbSet<CalculationStateHistory> CalculationStateHistory { get; set; }
        public DbSet<CalculationTemplate> CalculationTemplate { get; set; }
        public DbSet<CalculationType> CalculationType { get; set; }
        public DbSet<carbonx_Activity> carbonx_Activity { get; set; }
        public DbSet<carbonx_CompanyYear> carbonx_CompanyYear { get; set; }
        public DbSet<carbonx_DataProvider> carbonx_DataProvider { get; set; }
        public DbSet<carbonx_Device> carbonx_Device { get; set; }
        public DbSet<carbonx_DeviceYearValues> carbonx_DeviceYearValues { get; set; }
        public DbSet<carbonx_Facility> carbonx_Facility { get; set; }
        public DbSet<carbonx_Period> carbonx_Period { get; set; }
        public DbSet<carbonx_PeriodInput> carbonx_PeriodInput { get; set; }
        public DbSet<carbonx_ReferenceTableB1> carbonx_ReferenceTableB1 { get; set; }
        public DbSet<carbonx_ReferenceTableEFCH4> carbonx_ReferenceTableEFCH4 { get; set; }
        public DbSet<carbonx_ReferenceTableEFCO2> carbonx_ReferenceTableEFCO2 { get; set; }
        public DbSet<carbonx_ReferenceTableEFN2O> carbonx_ReferenceTableEFN2O { get; set; }
        public DbSet<carbonx_ReferenceTableIPCCCodes> carbonx_ReferenceTableIPCCCodes { get; set; }
        public DbSet<carbonx_ReferenceTableNCV> carbonx_ReferenceTableNCV { get; set; }
        public DbSet<carbonx_Year> carbonx_Year { get; set; }
        public DbSet<CBC> CBC { get; set; }
        public DbSet<CBCNote> CBCNote { get; set; }
        public DbSet<CICRate> CICRate { get; set; }
        public DbSet<Classifier> Classifier { get; set; }
        public DbSet<ClassifierTemplate> ClassifierTemplate { get; set; }
        public DbSet<ClassifierTree> ClassifierTree { get; set; }
        public DbSet<Client> Client { get; set; }
        public DbSet<CommentStoreItems> CommentStoreItems { get; set; }
        public DbSet<Company> Company { get; set; }
        public DbSet<CompanyBusinessActivity> CompanyBusinessActivity { get; set; }
        public DbSet<CompanyCurrency> CompanyCurrency { get; set; }
        public DbSet<CompanyDivisionEffectiveInfo> CompanyDivisionEffectiveInfo { get; set; }
        public DbSet<CompanyGroup> CompanyGroup { get; set; }
        public DbSet<CompanyIncomeCategory> CompanyIncomeCategory { get; set; }
        public DbSet<CompanyJournal> CompanyJournal { get; set; }
        public DbSet<CompanyUserGroup> CompanyUserGroup { get; set; }
        public DbSet<Contact> Contact { get; set; }
        public DbSet<ControlledForeignCompany> ControlledForeignCompany { get; set; }
        public DbSet<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }
        public DbSet<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory { get; set; }
        public DbSet<CountryCode> CountryCode { get; set; }
        public DbSet<CTCItem> CTCItem { get; set; }
        public DbSet<Currency> Currency { get; set; }
        public DbSet<DataImportMapDefinition> DataImportMapDefinition { get; set; }
        public DbSet<DataImportMappedColumn> DataImportMappedColumn { get; set; }
        public DbSet<DDTHeader> DDTHeader { get; set; }
        public DbSet<DDTItem> DDTItem { get; set; }
        public DbSet<DDTMapping> DDTMapping { get; set; }
        public DbSet<DDTView> DDTView { get; set; }
        public DbSet<DDEnumeration> DDEnumeration { get; set; }
        public DbSet<DDTViewGroupMapping> DDTViewGroupMapping { get; set; }
        public DbSet<DISBSHeader> DISBSHeader { get; set; }
        public DbSet<DISBSItem> DISBSItem { get; set; }
        public DbSet<DISBSMapping> DISBSMapping { get; set; }
        public DbSet<DISBSSplitMapping> DISBSSplitMapping { get; set; }
        public DbSet<DISBSSplitMappingItem> DISBSSplitMappingItem { get; set; }
        public DbSet<DISBSView> DISBSView { get; set; }
        public DbSet<DISBSViewGroupMapping> DISBSViewGroupMapping { get; set; }
        public DbSet<DTCHistory> DTCHistory { get; set; }
        public DbSet<DTCItem> DTCItem { get; set; }
        public DbSet<DTCItemTotals> DTCItemTotals { get; set; }
        public DbSet<DTCMapping> DTCMapping { get; set; }
        public DbSet<DTCOpeningBalance> DTCOpeningBalance { get; set; }
        public DbSet<DTFCA> DTFCA { get; set; }
        public DbSet<ERHeader> ERHeader { get; set; }
        public DbSet<ERItem> ERItem { get; set; }
        public DbSet<ExcelMeta> ExcelMeta { get; set; }
        public DbSet<FixedRebate> FixedRebate { get; set; }
        public DbSet<GLRHeader> GLRHeader { get; set; }
        public DbSet<GLRItem> GLRItem { get; set; }
        public DbSet<GLRJournal> GLRJournal { get; set; }
        public DbSet<GLRMapping> GLRMapping { get; set; }
        public DbSet<Group> Group { get; set; }
        public DbSet<GroupCompanyOrder> GroupCompanyOrder { get; set; }
        public DbSet<IncomeCategory> IncomeCategory { get; set; }
        public DbSet<IntegrationColumn> IntegrationColumn { get; set; }
        public DbSet<IntegrationDefinition> IntegrationDefinition { get; set; }
        public DbSet<CTLHeader> CTLHeader { get; set; }
        public DbSet<CTLItem> CTLItem { get; set; }
        public DbSet<CTLOBHeader> CTLOBHeader { get; set; }
        public DbSet<CTLOBItem> CTLOBItem { get; set; }
        public DbSet<JournalPushingDefinition> JournalPushingDefinition { get; set; }
        public DbSet<JournalPushingHistory> JournalPushingHistory { get; set; }
        public DbSet<JournalTemplate> JournalTemplate { get; set; }
        public DbSet<License> License { get; set; }
        public DbSet<Lock> Lock { get; set; }
        public DbSet<LoginRef> LoginRef { get; set; }
        public DbSet<MergedReport> MergedReport { get; set; }
        public DbSet<MergedReportClassifier> MergedReportClassifier { get; set; }
        public DbSet<MineType> MineType { get; set; }
        public DbSet<Organisation> Organisation { get; set; }
        public DbSet<PDFReportData> PDFReportData { get; set; }
        public DbSet<ProvCTCItem> ProvCTCItem { get; set; }
        public DbSet<ProvCTCLineMode> ProvCTCLineMode { get; set; }
        public DbSet<ProvEstimationType> ProvEstimationType { get; set; }
        public DbSet<ProvHeader> ProvHeader { get; set; }
        public DbSet<ProvHeaderCol> ProvHeaderCol { get; set; }
        public DbSet<ProvHeaderColValue> ProvHeaderColValue { get; set; }
        public DbSet<ProvHeaderValue> ProvHeaderValue { get; set; }
        public DbSet<ProvRTCGlobalValue> ProvRTCGlobalValue { get; set; }
        public DbSet<ProvRTCItem> ProvRTCItem { get; set; }
        public DbSet<ProvRTCLineMode> ProvRTCLineMode { get; set; }
        public DbSet<ProvTaxPeriod> ProvTaxPeriod { get; set; }
        public DbSet<ProvTaxYear> ProvTaxYear { get; set; }
        public DbSet<ReferenceCode> ReferenceCode { get; set; }
        public DbSet<ReferenceType> ReferenceType { get; set; }
        public DbSet<RTCHeader> RTCHeader { get; set; }
        public DbSet<RTCItem> RTCItem { get; set; }
        public DbSet<RTLHeader> RTLHeader { get; set; }
        public DbSet<RTLItem> RTLItem { get; set; }
        public DbSet<RTLOBHeader> RTLOBHeader { get; set; }
        public DbSet<RTLOBItem> RTLOBItem { get; set; }
        public DbSet<SupportedAuthentication> SupportedAuthentication { get; set; }
        public DbSet<SystemAdminWebServiceSettings> SystemAdminWebServiceSettings { get; set; }
        public DbSet<TaskArchive> TaskArchive { get; set; }
        public DbSet<TaskHeader> TaskHeader { get; set; }
        public DbSet<TaskMessage> TaskMessage { get; set; }
        public DbSet<TaskMessageAttachment> TaskMessageAttachment { get; set; }
        public DbSet<TaxJournalHeader> TaxJournalHeader { get; set; }
        public DbSet<TaxJournalItem> TaxJournalItem { get; set; }
        public DbSet<TaxPeriod> TaxPeriod { get; set; }
        public DbSet<TaxPeriodER> TaxPeriodER { get; set; }
        public DbSet<TaxYear> TaxYear { get; set; }
        public DbSet<Template> Template { get; set; }
        public DbSet<TemplateGroup> TemplateGroup { get; set; }
        public DbSet<TemplateItem> TemplateItem { get; set; }
        public DbSet<TemplateSystemCommentLookup> TemplateSystemCommentLookup { get; set; }
        public DbSet<TemplateSystemInfoLookup> TemplateSystemInfoLookup { get; set; }
        public DbSet<TemplateSystemInfoSimpleLookup> TemplateSystemInfoSimpleLookup { get; set; }
        public DbSet<TRComment> TRComment { get; set; }
        public DbSet<TRCTCItem> TRCTCItem { get; set; }
        public DbSet<TRDocument> TRDocument { get; set; }
        public DbSet<TRDocumentItem> TRDocumentItem { get; set; }
        public DbSet<TRDTCHistory> TRDTCHistory { get; set; }
        public DbSet<TRDTCItem> TRDTCItem { get; set; }
        public DbSet<TRDTCMapping> TRDTCMapping { get; set; }
        public DbSet<TRFixedRebate> TRFixedRebate { get; set; }
        public DbSet<TRJournalItem> TRJournalItem { get; set; }
        public DbSet<TRReviewComment> TRReviewComment { get; set; }
        public DbSet<TRReviewCommentItem> TRReviewCommentItem { get; set; }
        public DbSet<TRRTCHeader> TRRTCHeader { get; set; }
        public DbSet<TRRTCItem> TRRTCItem { get; set; }
        public DbSet<TRYear> TRYear { get; set; }
        public DbSet<Update> Update { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<UserExternalAuthentication> UserExternalAuthentication { get; set; }
        public DbSet<UserGroup> UserGroup { get; set; }
        public DbSet<UserSetting> UserSetting { get; set; }
        public DbSet<UserUserGroup> UserUserGroup { get; set; }
        public DbSet<Entities.Version> Version { get; set; }
        public DbSet<Workbook> Workbook { get; set; }
        public DbSet<WorkbookActionLog> WorkbookActionLog { get; set; }
        public DbSet<WorkbookAttachments> WorkbookAttachments { get; set; }
        public DbSet<WorkbookAttachments_New> WorkbookAttachments_New { get; set; }
        public DbSet<WorkbookAttachmentsLink> WorkbookAttachmentsLink { get; set; }
        public DbSet<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get; set; }
        public DbSet<WorksheetAttachment> WorksheetAttachment { get; set; }
        public DbSet<WorksheetMapping> WorksheetMapping { get; set; }
        #endregion

        /// <summary>
        /// Returns one cache per item type and estimation type, created the first time it is
        /// requested and reused after that. The cache is built with this context, so it belongs to
        /// this context's lifetime.
        /// </summary>
        public RenveFen.Framework.Model.Custom.ICalcItemCache<TCalcItemType> GetCacheForItem<TCalcItemType>(int? provEstimationType = null) where TCalcItemType : ICalcItemWithIncomeCategory
        {
            // Builds the key from the type's simple name plus the estimation number. For example,
            // ProvRTCItem with 2 gives "ProvRTCItem2", and with null gives "ProvRTCItem". Types
            // with the same simple name in different namespaces would share a key.
            var name = typeof(TCalcItemType).Name + (provEstimationType.HasValue ? provEstimationType.Value.ToString() : string.Empty);
            if (!_calcItemCaches.ContainsKey(name))
            {
                // Stored through the covariant interface so that caches for different item types
                // can live in one dictionary.
                _calcItemCaches[name] = new CalcItemCache<TCalcItemType>(this, provEstimationType) as ICalcItemCache<ICalcItemWithIncomeCategory>;
            }
            // Casts back to the requested item type on the way out.
            return _calcItemCaches[name] as RenveFen.Framework.Model.Custom.ICalcItemCache<TCalcItemType>;
        }

        /// <summary>
        /// Get a SqlConnection based on the conenctionString and request behaviour
        /// </summary>
        /// <param name="reuseExisting"></param>
        /// <returns></returns>
        public SqlConnection GetSqlConnection(bool reuseExisting = true)
        {
            // true returns the context's own connection object, and false builds a separate one.
            if (reuseExisting)
            {
                // The same SqlConnection instance EF uses for this context, in whatever open or
                // closed state it currently has.
                return (SqlConnection)this.Database.Connection;
            }
            else
            {
                // A new, unopened connection made from the "Default" configuration entry, which
                // the caller then owns. If that entry does not exist, ConnectionStrings returns
                // null and this line throws.
                var sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["Default"].ConnectionString);
                AttachTokenIfRequired(sqlConnection);
                return sqlConnection;
            }
        }

        private static void AttachTokenIfRequired(SqlConnection sqlConnection) 
        {
        }

        /// <summary>
        /// Workbooks are collected by state before saving, because a successful save turns Added
        /// and Modified entries into Unchanged and detaches Deleted ones. Once the save finishes,
        /// WorkbookCache is updated from those lists. If any save throws, the cache is left alone
        /// and the exception propagates.
        /// </summary>
        public override async Task<int> SaveChangesAsync()
        {
            try
            {
                var entries = this.ChangeTracker.Entries<Workbook>().Where(x => x.State == System.Data.Entity.EntityState.Added).Select(x => x.Entity).ToList();
                var entriesUpdated = this.ChangeTracker.Entries<Workbook>().Where(x => x.State == System.Data.Entity.EntityState.Modified).Select(x => x.Entity).ToList();
                var entriesRemoved = this.ChangeTracker.Entries<Workbook>().Where(x => x.State == System.Data.Entity.EntityState.Deleted).Select(x => x.Entity).ToList();

                // https://stackoverflow.com/a/16681010
                // We want to capture the number of changed records so we can add the SaveChanges count to the beforeIdentityRecordCount count
                var beforeIdentityRecordCount = 0;
                // With post-save actions queued, the first save writes the current changes so the
                // actions can see generated keys. For example, it writes 3 rows, an action changes
                // 1 more, the second save writes 1, and 4 is returned.
                if (_postSaveActions.Any())
                {
                    beforeIdentityRecordCount = await base.SaveChangesAsync();

                    foreach (var action in _postSaveActions)
                    {
                        // Actions run in the order they were registered, on the calling thread,
                        // after the first save. An exception from an action stops the save and
                        // goes to the caller.
                        action();
                    }
                }

                // With no actions queued this is the only save. Otherwise it stores whatever the
                // actions changed.
                var changeCount = beforeIdentityRecordCount + await base.SaveChangesAsync();

                Log.Debug("{addedWorkbookCount} added workbooks, {modifiedWorkbookCount} modified workbooks, & {deletedWorkbookCount} deleted workbooks found", entries.Count, entriesUpdated.Count, entriesRemoved.Count);

                // Add/update/remove them as needed from the cache
                foreach (var workbook in entriesUpdated.Concat(entries))
                {
                    // Get the cached RenderedWorkbook out of the container & then publish the new Workbook out to it before saving
                    if (this.TryGetPendingRenderedWorkbook(workbook, out var rw))
                    {
                        // The registered rendered workbook is given this workbook's metadata
                        // before it goes into the cache, so the cached entry carries the values
                        // just saved.
                        await this.WorkbookCache.AddOrUpdateWorkbookAsync(rw.WithWorkbookMetadata(workbook));

                        // Clear ready for the next request
                        this.RemovePendingRenderedWorkbook(workbook);
                    }
                    else
                        await this.WorkbookCache.AddOrUpdateWorkbook(workbook);
                }

                // Deleted workbooks are removed from the cache, and any rendered workbook still
                // pending for them is dropped.
                foreach (var workbook in entriesRemoved)
                {
                    this.WorkbookCache.RemoveWorkbookFromCache(workbook);
                    this.RemovePendingRenderedWorkbook(workbook);
                }

                // The sum of both save passes. With no post-save actions it is the count from the
                // single save.
                return changeCount;
            }
            catch (DbEntityValidationException dbex)
            {
                // Joins every validation message with "; ". For example, errors "Name is required"
                // and "Code too long" become "Name is required; Code too long".
                string error = string.Join("; ", dbex.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage));
                // The joined messages are appended directly after the original message with no
                // separator. The original EntityValidationErrors are passed on unchanged.
                throw new DbEntityValidationException(dbex.Message + "The validation errors are: " + error, dbex.EntityValidationErrors);
            }
            finally 
            {
                // Runs after success or failure, so queued actions never carry over to a later
                // save.
                this._postSaveActions.Clear();
            }
        }

        /// <summary>
        /// Links a rendered workbook to a Workbook instance so the next SaveChangesAsync caches the
        /// rendered version. A null for either argument makes this a no-op.
        /// </summary>
        public void RegisterPendingRenderedWorkbook(Workbook workbook, RenderedWorkbookContainer renderedWorkbook)
        {
            if (workbook != null && renderedWorkbook != null)
            {
                // ConditionalWeakTable.Add throws if the key already exists, so any earlier entry
                // is removed first. The latest registration replaces the earlier one.
                _pendingRenderedWorkbooks.Remove(workbook);
                _pendingRenderedWorkbooks.Add(workbook, renderedWorkbook);
            }
        }

        public bool TryGetPendingRenderedWorkbook(Workbook workbook, out RenderedWorkbookContainer renderedWorkbook)
        {
            // ConditionalWeakTable does not accept null keys, so null is answered here with false
            // and a null result.
            if (workbook == null)
            {
                renderedWorkbook = null;
                return false;
            }

            // Lookup is by reference, so a different Workbook object with the same Id is not
            // found.
            return _pendingRenderedWorkbooks.TryGetValue(workbook, out renderedWorkbook);
        }

        public void RemovePendingRenderedWorkbook(Workbook workbook)
        {
            if (workbook != null)
            {
                // Removing a workbook that has nothing registered is a no-op.
                _pendingRenderedWorkbooks.Remove(workbook);
            }
        }

        public IEnumerable<RenveFenHistoryRow> GetAllHistoryRows()
        {
            // Reads EF's migration history table with raw SQL. ToList runs the query immediately,
            // so no open reader is left behind.
            return this.Database.SqlQuery<RenveFenHistoryRow>("SELECT [MigrationId]\r\n      ,[ContextKey]\r\n      ,[ProductVersion]\r\n      ,[DateApplied]\r\n  FROM [dbo].[__MigrationHistory]").ToList();
        }

        /// <summary>
        /// Returns a list that is empty when no row has this MigrationId.
        /// </summary>
        public IEnumerable<RenveFenHistoryRow> GetHistoryRowById(string migrationId)
        {
            // The same migration history read as GetAllHistoryRows, limited to one migration id.
            return this.Database.SqlQuery<RenveFenHistoryRow>("SELECT [MigrationId], [ContextKey], [ProductVersion], [DateApplied] FROM [dbo].[__MigrationHistory] WHERE [MigrationId] = @p0", migrationId).ToList();
        }

        /// <summary>
        /// The action runs once, during the next SaveChangesAsync only. A null action throws when
        /// its turn comes, which aborts that save.
        /// </summary>
        public void AddPostSaveAction(Action action) 
        {
            _postSaveActions.Add(action);
        }

        #region IRenveFenDbContext Explicit/internal Implementations

        /// <summary>
        /// These explicit members let the IRenveFenDbContext interface reach the base DbContext
        /// members directly.
        /// </summary>
        DbChangeTracker IRenveFenDbContext.ChangeTracker => base.ChangeTracker;

        DbContextConfiguration IRenveFenDbContext.Configuration => base.Configuration;

        Database IRenveFenDbContext.Database => base.Database;

        DbEntityEntry<TEntity> IRenveFenDbContext.Entry<TEntity>(TEntity entity) => base.Entry<TEntity>(entity);

        DbEntityEntry IRenveFenDbContext.Entry(object entity) => base.Entry(entity);

        IEnumerable<DbEntityValidationResult> IRenveFenDbContext.GetValidationErrors() => base.GetValidationErrors();
        #endregion

        #region IRenveFenDbContext - Temporary ID for offline/testing

        /// <summary>
        /// Each call lowers the counter first, so a fresh context returns -1, then -2, and so on.
        /// The lock keeps values unique when several threads call at once.
        /// </summary>
        public int GetNewTemporaryId()
        {
            var result = 0;

            lock (_temporaryIdLock)
            {
                _temporaryId--;
                result = _temporaryId;
            }

            return result;
        }

        /// <summary>
        /// null resets the counter to 0. A negative base such as -10 makes the next id -11. Any
        /// positive value throws ArgumentException.
        /// </summary>
        public void ForceResetTemporaryId(int? newBaseValue = null) 
        {
            // Allow a negative value to be provided, so if the table has seeded negative IDs, we can reset back down to the correct number without colliding
            if (newBaseValue > 0)
            {
                // A null argument compares as false with > 0, so only positive values reach this
                // line.
                throw new ArgumentException();
            }

            lock (_temporaryIdLock)
            {
                // Uses the same lock as GetNewTemporaryId, so a reset cannot interleave with a
                // decrement.
                _temporaryId = newBaseValue.GetValueOrDefault();
            }
        }
        #endregion
    }
}
