/*
 * Declares the contract for the data context: one `DbSet` per mapped entity or view, a
 * `TransactionID`, and the EF6 `DbContext` operations for saving, tracking, validation and untyped
 * access. Callers that work through `IDB` can be given any implementation, not only one concrete
 * context. The set properties give typed LINQ access to each table. `SaveChanges` and its async
 * forms write out whatever the change tracker has recorded. Because the interface extends
 * `IDisposable`, each holder must dispose the context, usually with `using`.
 */
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure.Annotations;
using System.CodeDom.Compiler;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Principal;
using RenveFen.Framework.Model.Entities;
// The built entity set names the tbl_ITL* entities CTL*; IDB keeps its older ITL* names for them.
using ITLHeader = RenveFen.Framework.Model.Entities.CTLHeader;
using ITLItem = RenveFen.Framework.Model.Entities.CTLItem;
using ITLOBHeader = RenveFen.Framework.Model.Entities.CTLOBHeader;
using ITLOBItem = RenveFen.Framework.Model.Entities.CTLOBItem;
using Version = RenveFen.Framework.Model.Entities.Version;
using License = RenveFen.Framework.Model.Entities.License;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// The set properties come first, followed by members whose signatures match EF6 `DbContext`'s
    /// public API. A `DbContext` subclass can therefore satisfy those members through what it
    /// inherits.
    /// </summary>
    public interface IDB : IDisposable
    {
        /// <summary>
        /// Each set has a public setter. On an EF6 `DbContext`, such `DbSet` properties are
        /// discovered and filled in when the context is constructed, so implementers usually need
        /// no code for them.
        /// </summary>
        DbSet<aspnet_Membership> aspnet_Membership { get; set; }
        DbSet<aspnet_Users> aspnet_Users { get; set; }
        DbSet<AuditLog> AuditLog { get; set; }
        DbSet<BusinessActivity> BusinessActivity { get; set; }
        DbSet<CalcComment> CalcComment { get; set; }
        DbSet<CalcDocument> CalcDocument { get; set; }
        DbSet<CalcDocumentItem> CalcDocumentItem { get; set; }
        DbSet<CalcHeader> CalcHeader { get; set; }
        DbSet<CalcReviewComment> CalcReviewComment { get; set; }
        DbSet<CalcReviewCommentItem> CalcReviewCommentItem { get; set; }
        DbSet<CalculationGroup> CalculationGroup { get; set; }
        DbSet<CalculationItem> CalculationItem { get; set; }
        DbSet<CalculationState> CalculationState { get; set; }
        DbSet<CalculationStateHistory> CalculationStateHistory { get; set; }
        DbSet<CalculationTemplate> CalculationTemplate { get; set; }
        DbSet<CalculationType> CalculationType { get; set; }
        DbSet<CBC> CBC { get; set; }
        DbSet<CBCNote> CBCNote { get; set; }
        DbSet<CICRate> CICRate { get; set; }
        DbSet<Classifier> Classifier { get; set; }
        DbSet<ClassifierTemplate> ClassifierTemplate { get; set; }
        DbSet<ClassifierTree> ClassifierTree { get; set; }
        DbSet<Client> Client { get; set; }
        DbSet<Company> Company { get; set; }
        DbSet<CompanyBusinessActivity> CompanyBusinessActivity { get; set; }
        DbSet<CompanyCurrency> CompanyCurrency { get; set; }
        DbSet<CompanyGroup> CompanyGroup { get; set; }
        DbSet<CompanyIncomeCategory> CompanyIncomeCategory { get; set; }
        DbSet<CompanyJournal> CompanyJournal { get; set; }
        DbSet<CompanyUserGroup> CompanyUserGroup { get; set; }
        DbSet<ControlledForeignCompany> ControlledForeignCompany { get; set; }
        DbSet<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }
        DbSet<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory { get; set; }
        DbSet<CountryCode> CountryCode { get; set; }
        DbSet<CTCItem> CTCItem { get; set; }
        DbSet<Currency> Currency { get; set; }
        DbSet<DataImportMapDefinition> DataImportMapDefinition { get; set; }
        DbSet<DataImportMappedColumn> DataImportMappedColumn { get; set; }
        DbSet<DDTHeader> DDTHeader { get; set; }
        DbSet<DDTItem> DDTItem { get; set; }
        DbSet<DDTMapping> DDTMapping { get; set; }
        DbSet<DDTView> DDTView { get; set; }
        DbSet<DDTViewGroupMapping> DDTViewGroupMapping { get; set; }
        DbSet<DISBSHeader> DISBSHeader { get; set; }
        DbSet<DISBSItem> DISBSItem { get; set; }
        DbSet<DISBSMapping> DISBSMapping { get; set; }
        DbSet<DISBSSplitMapping> DISBSSplitMapping { get; set; }
        DbSet<DISBSSplitMappingItem> DISBSSplitMappingItem { get; set; }
        DbSet<DISBSView> DISBSView { get; set; }
        DbSet<DISBSViewGroupMapping> DISBSViewGroupMapping { get; set; }
        DbSet<DTCHistory> DTCHistory { get; set; }
        DbSet<DTCItem> DTCItem { get; set; }
        DbSet<DTCMapping> DTCMapping { get; set; }
        DbSet<DTCOpeningBalance> DTCOpeningBalance { get; set; }
        DbSet<DTFCA> DTFCA { get; set; }
        DbSet<ERHeader> ERHeader { get; set; }
        DbSet<ERItem> ERItem { get; set; }
        DbSet<ExcelMeta> ExcelMeta { get; set; }
        DbSet<FixedRebate> FixedRebate { get; set; }
        DbSet<GLRHeader> GLRHeader { get; set; }
        DbSet<GLRItem> GLRItem { get; set; }
        DbSet<GLRJournal> GLRJournal { get; set; }
        DbSet<GLRMapping> GLRMapping { get; set; }
        DbSet<Group> Group { get; set; }
        DbSet<GroupCompanyOrder> GroupCompanyOrder { get; set; }
        DbSet<IncomeCategory> IncomeCategory { get; set; }
        DbSet<IntegrationColumn> IntegrationColumn { get; set; }
        DbSet<IntegrationDefinition> IntegrationDefinition { get; set; }
        /// <summary>
        /// The property names keep the ITL prefix, but their element types are the CTL entity
        /// classes, resolved through the aliases above.
        /// </summary>
        DbSet<ITLHeader> ITLHeader { get; set; }
        DbSet<ITLItem> ITLItem { get; set; }
        DbSet<ITLOBHeader> ITLOBHeader { get; set; }
        DbSet<ITLOBItem> ITLOBItem { get; set; }
        DbSet<JournalPushingDefinition> JournalPushingDefinition { get; set; }
        DbSet<JournalPushingHistory> JournalPushingHistory { get; set; }
        DbSet<JournalTemplate> JournalTemplate { get; set; }
        DbSet<License> License { get; set; }
        DbSet<Lock> Lock { get; set; }
        DbSet<LoginRef> LoginRef { get; set; }
        DbSet<MergedReport> MergedReport { get; set; }
        DbSet<MergedReportClassifier> MergedReportClassifier { get; set; }
        DbSet<MineType> MineType { get; set; }
        DbSet<Organisation> Organisation { get; set; }
        /// <summary>
        /// According to `OverviewViewConfiguration`, this set maps to a view keyed on the `ROWID`
        /// Guid. Row identity in tracking therefore depends on `ROWID`, not on
        /// `CalculationHeaderId` or `UserID`.
        /// </summary>
        DbSet<OverviewView> OverviewView { get; set; } // vw_Overview
        DbSet<ProvCTCItem> ProvCTCItem { get; set; }
        DbSet<ProvCTCLineMode> ProvCTCLineMode { get; set; }
        DbSet<ProvEstimationType> ProvEstimationType { get; set; }
        DbSet<ProvHeader> ProvHeader { get; set; }
        DbSet<ProvHeaderCol> ProvHeaderCol { get; set; }
        DbSet<ProvHeaderColValue> ProvHeaderColValue { get; set; }
        DbSet<ProvHeaderValue> ProvHeaderValue { get; set; }
        DbSet<ProvRTCGlobalValue> ProvRTCGlobalValue { get; set; }
        DbSet<ProvRTCItem> ProvRTCItem { get; set; }
        DbSet<ProvRTCLineMode> ProvRTCLineMode { get; set; }
        DbSet<ProvTaxPeriod> ProvTaxPeriod { get; set; }
        DbSet<ProvTaxYear> ProvTaxYear { get; set; }
        DbSet<ReferenceCode> ReferenceCode { get; set; }
        DbSet<ReferenceType> ReferenceType { get; set; }
        DbSet<RTCHeader> RTCHeader { get; set; }
        DbSet<RTCItem> RTCItem { get; set; }
        DbSet<RTLHeader> RTLHeader { get; set; }
        DbSet<RTLItem> RTLItem { get; set; }
        DbSet<RTLOBHeader> RTLOBHeader { get; set; }
        DbSet<RTLOBItem> RTLOBItem { get; set; }
        DbSet<SchemaVersions> SchemaVersions { get; set; }
        DbSet<SystemAdminWebServiceSettings> SystemAdminWebServiceSettings { get; set; }
        DbSet<TaskArchive> TaskArchive { get; set; }
        DbSet<TaskHeader> TaskHeader { get; set; }
        DbSet<TaskMessage> TaskMessage { get; set; }
        DbSet<TaskMessageAttachment> TaskMessageAttachment { get; set; }
        DbSet<TaxJournalHeader> TaxJournalHeader { get; set; }
        DbSet<TaxJournalItem> TaxJournalItem { get; set; }
        DbSet<TaxPeriod> TaxPeriod { get; set; }
        DbSet<TaxPeriodER> TaxPeriodER { get; set; }
        DbSet<TaxYear> TaxYear { get; set; }
        DbSet<Template> Template { get; set; }
        DbSet<TemplateGroup> TemplateGroup { get; set; }
        DbSet<TemplateItem> TemplateItem { get; set; }
        DbSet<TRComment> TRComment { get; set; }
        DbSet<TRCTCItem> TRCTCItem { get; set; }
        DbSet<TRDocument> TRDocument { get; set; }
        DbSet<TRDocumentItem> TRDocumentItem { get; set; }
        DbSet<TRDTCHistory> TRDTCHistory { get; set; }
        DbSet<TRDTCItem> TRDTCItem { get; set; }
        DbSet<TRDTCMapping> TRDTCMapping { get; set; }
        DbSet<TRFixedRebate> TRFixedRebate { get; set; }
        DbSet<TRJournalItem> TRJournalItem { get; set; }
        DbSet<TRReviewComment> TRReviewComment { get; set; }
        DbSet<TRReviewCommentItem> TRReviewCommentItem { get; set; }
        DbSet<TRRTCHeader> TRRTCHeader { get; set; }
        DbSet<TRRTCItem> TRRTCItem { get; set; }
        DbSet<TRYear> TRYear { get; set; }
        DbSet<Update> Update { get; set; }
        DbSet<User> User { get; set; }
        DbSet<UserGroup> UserGroup { get; set; }
        DbSet<UserSetting> UserSetting { get; set; }
        DbSet<UserUserGroup> UserUserGroup { get; set; }
        DbSet<Version> Version { get; set; }
        DbSet<Workbook> Workbook { get; set; }
        DbSet<WorkbookAttachments_New> WorkbookAttachments_New { get; set; }
        DbSet<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get; set; }
        DbSet<WorksheetAttachment> WorksheetAttachment { get; set; }
        DbSet<WorksheetMapping> WorksheetMapping { get; set; }
        /// <summary>
        /// Get-only on the interface, so callers can read it but not assign it. Its value comes
        /// entirely from the implementing class.
        /// </summary>
        string TransactionID { get; }

        /// <summary>
        /// The returned count is the number of state entries that EF6 wrote to the database. A call
        /// with no pending changes returns zero.
        /// </summary>
        int SaveChanges();
        /// <summary>
        /// This overload and the next await the same save. The token variant lets a caller cancel a
        /// long write.
        /// </summary>
        Task<int> SaveChangesAsync();
        Task<int> SaveChangesAsync(CancellationToken cancellationToken);
        DbChangeTracker ChangeTracker { get; }
        DbContextConfiguration Configuration { get; }
        Database Database { get; }
        /// <summary>
        /// Returns the tracking entry for an entity, through which state and original or current
        /// values can be read or changed. The generic form avoids casts.
        /// </summary>
        DbEntityEntry<TEntity> Entry<TEntity>(TEntity entity) where TEntity : class;
        DbEntityEntry Entry(object entity);
        /// <summary>
        /// Runs EF6 validation over tracked entities without saving. A save that fails validation
        /// throws `DbEntityValidationException` instead, so calling this first lets a caller
        /// inspect errors ahead of time.
        /// </summary>
        System.Collections.Generic.IEnumerable<DbEntityValidationResult> GetValidationErrors();
        /// <summary>
        /// Untyped access for code that only knows the entity `Type` at runtime.
        /// </summary>
        DbSet Set(Type entityType);
        DbSet<TEntity> Set<TEntity>() where TEntity : class;
        /// <summary>
        /// Every object already has `ToString`, so this adds no requirement for implementers. It
        /// only lists the method on the interface.
        /// </summary>
        string ToString();
    }
}
