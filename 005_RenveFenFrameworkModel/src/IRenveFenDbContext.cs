using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

using RenveFen.Framework.Cache;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Implements <see cref="DbContext" /> and adds additional methods.
    /// </summary>
    public interface IRenveFenDbContext : IDisposable
    {
        /// <summary>
        /// Gets or sets the address book.
        /// </summary>
        /// <value>
        /// The address book.
        /// </value>
        DbSet<AddressBook> AddressBook { get; set; }

        /// <summary>
        /// Gets or sets the ASPNET memberships.
        /// </summary>
        /// <value>
        /// The ASPNET memberships.
        /// </value>
        DbSet<aspnet_Membership> aspnet_Membership { get; set; }

        /// <summary>
        /// Gets or sets the ASPNET profiles.
        /// </summary>
        /// <value>
        /// The ASPNET profiles.
        /// </value>
        DbSet<aspnet_Profile> aspnet_Profile { get; set; }

        /// <summary>
        /// Gets or sets the ASPNET roles.
        /// </summary>
        /// <value>
        /// The ASPNET roles.
        /// </value>
        DbSet<aspnet_Roles> aspnet_Roles { get; set; }

        /// <summary>
        /// Gets or sets the ASPNET users.
        /// </summary>
        /// <value>
        /// The ASPNET users.
        /// </value>
        DbSet<aspnet_Users> aspnet_Users { get; set; }

        /// <summary>
        /// Gets or sets the audit log.
        /// </summary>
        /// <value>
        /// The audit log.
        /// </value>
        DbSet<AuditLog> AuditLog { get; set; }

        /// <summary>
        /// Gets or sets the business activity.
        /// </summary>
        /// <value>
        /// The business activity.
        /// </value>
        DbSet<BusinessActivity> BusinessActivity { get; set; }

        /// <summary>
        /// Gets or sets the calc comment.
        /// </summary>
        /// <value>
        /// The calc comment.
        /// </value>
        DbSet<CalcComment> CalcComment { get; set; }

        /// <summary>
        /// Gets or sets the calc document.
        /// </summary>
        /// <value>
        /// The calc document.
        /// </value>
        DbSet<CalcDocument> CalcDocument { get; set; }

        /// <summary>
        /// Gets or sets the calc document item.
        /// </summary>
        /// <value>
        /// The calc document item.
        /// </value>
        DbSet<CalcDocumentItem> CalcDocumentItem { get; set; }

        /// <summary>
        /// Gets or sets the calc header.
        /// </summary>
        /// <value>
        /// The calc header.
        /// </value>
        DbSet<CalcHeader> CalcHeader { get; set; }

        /// <summary>
        /// Gets or sets the calc review comment.
        /// </summary>
        /// <value>
        /// The calc review comment.
        /// </value>
        DbSet<CalcReviewComment> CalcReviewComment { get; set; }

        /// <summary>
        /// Gets or sets the calc review comment items.
        /// </summary>
        /// <value>
        /// The calc review comment items.
        /// </value>
        DbSet<CalcReviewCommentItem> CalcReviewCommentItem { get; set; }

        /// <summary>
        /// Gets or sets the calculation group.
        /// </summary>
        /// <value>
        /// The calculation group.
        /// </value>
        DbSet<CalculationGroup> CalculationGroup { get; set; }

        /// <summary>
        /// Gets or sets the calculation item.
        /// </summary>
        /// <value>
        /// The calculation item.
        /// </value>
        DbSet<CalculationItem> CalculationItem { get; set; }

        /// <summary>
        /// Gets or sets the calculation state.
        /// </summary>
        /// <value>
        /// The calculation state.
        /// </value>
        DbSet<CalculationState> CalculationState { get; set; }

        /// <summary>
        /// Gets or sets the calculation state history.
        /// </summary>
        /// <value>
        /// The calculation state history.
        /// </value>
        DbSet<CalculationStateHistory> CalculationStateHistory { get; set; }

        /// <summary>
        /// Gets or sets the type of the calculation.
        /// </summary>
        /// <value>
        /// The type of the calculation.
        /// </value>
        DbSet<CalculationType> CalculationType { get; set; }

        /// <summary>
        /// Gets or sets the calculation template.
        /// </summary>
        /// <value>
        /// The calculation template.
        /// </value>
        DbSet<CalculationTemplate> CalculationTemplate { get; set; }

        /// <summary>
        /// Gets or sets the cbc.
        /// </summary>
        /// <value>
        /// The cbc.
        /// </value>
        DbSet<CBC> CBC { get; set; }

        /// <summary>
        /// Gets or sets the cbc note.
        /// </summary>
        /// <value>
        /// The cbc note.
        /// </value>
        DbSet<CBCNote> CBCNote { get; set; }

        /// <summary>
        /// Gets or sets the CIC rate.
        /// </summary>
        /// <value>
        /// The CIC rate.
        /// </value>
        DbSet<CICRate> CICRate { get; set; }

        /// <summary>
        /// Gets or sets the classifier.
        /// </summary>
        /// <value>
        /// The classifier.
        /// </value>
        DbSet<Classifier> Classifier { get; set; }

        /// <summary>
        /// Gets or sets the classifier template.
        /// </summary>
        /// <value>
        /// The classifier template.
        /// </value>
        DbSet<ClassifierTemplate> ClassifierTemplate { get; set; }

        /// <summary>
        /// Gets or sets the classifier tree.
        /// </summary>
        /// <value>
        /// The classifier tree.
        /// </value>
        DbSet<ClassifierTree> ClassifierTree { get; set; }

        /// <summary>
        /// Gets or sets the client.
        /// </summary>
        /// <value>
        /// The client.
        /// </value>
        DbSet<Client> Client { get; set; }

        /// <summary>
        /// Gets or sets the comment store items.
        /// </summary>
        /// <value>
        /// The comment store items.
        /// </value>
        DbSet<CommentStoreItems> CommentStoreItems { get; set; }

        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        /// <value>
        /// The company.
        /// </value>
        DbSet<Company> Company { get; set; }

        /// <summary>
        /// Gets or sets the company business activity.
        /// </summary>
        /// <value>
        /// The company business activity.
        /// </value>
        DbSet<CompanyBusinessActivity> CompanyBusinessActivity { get; set; }

        /// <summary>
        /// Gets or sets the company currency.
        /// </summary>
        /// <value>
        /// The company currency.
        /// </value>
        DbSet<CompanyCurrency> CompanyCurrency { get; set; }

        /// <summary>
        /// Gets or sets the company division effective info.
        /// </summary>
        /// <value>
        /// The company division effective info.
        /// </value>
        DbSet<CompanyDivisionEffectiveInfo> CompanyDivisionEffectiveInfo { get; set; }

        /// <summary>
        /// Gets or sets the company group.
        /// </summary>
        /// <value>
        /// The company group.
        /// </value>
        DbSet<CompanyGroup> CompanyGroup { get; set; }

        /// <summary>
        /// Gets or sets the company income category.
        /// </summary>
        /// <value>
        /// The company income category.
        /// </value>
        DbSet<CompanyIncomeCategory> CompanyIncomeCategory { get; set; }

        /// <summary>
        /// Gets or sets the company journal.
        /// </summary>
        /// <value>
        /// The company journal.
        /// </value>
        DbSet<CompanyJournal> CompanyJournal { get; set; }

        /// <summary>
        /// Gets or sets the company user group.
        /// </summary>
        /// <value>
        /// The company user group.
        /// </value>
        DbSet<CompanyUserGroup> CompanyUserGroup { get; set; }

        /// <summary>
        /// Gets or sets the contact.
        /// </summary>
        /// <value>
        /// The contact.
        /// </value>
        DbSet<Contact> Contact { get; set; }

        /// <summary>
        /// Gets or sets the controlled foreign company.
        /// </summary>
        /// <value>
        /// The controlled foreign company.
        /// </value>
        DbSet<ControlledForeignCompany> ControlledForeignCompany { get; set; }

        /// <summary>
        /// Gets or sets the controlled foreign company calculation.
        /// </summary>
        /// <value>
        /// The controlled foreign company calculation.
        /// </value>
        DbSet<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }

        /// <summary>
        /// Gets or sets the controlled foreign company historical calculation.
        /// </summary>
        /// <value>
        /// The controlled foreign company historical calculation.
        /// </value>
        DbSet<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory { get; set; }

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        /// <value>
        /// The country code.
        /// </value>
        DbSet<CountryCode> CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the ctc.
        /// </summary>
        /// <value>
        /// The ctc.
        /// </value>
        DbSet<CTCItem> CTCItem { get; set; }

        /// <summary>
        /// Gets or sets the currency.
        /// </summary>
        /// <value>
        /// The currency.
        /// </value>
        DbSet<Currency> Currency { get; set; }

        /// <summary>
        /// Gets or sets the data import map definition.
        /// </summary>
        /// <value>
        /// The data import map definition.
        /// </value>
        DbSet<DataImportMapDefinition> DataImportMapDefinition { get; set; }

        /// <summary>
        /// Gets or sets the data import mapped column.
        /// </summary>
        /// <value>
        /// The data import mapped column.
        /// </value>
        DbSet<DataImportMappedColumn> DataImportMappedColumn { get; set; }

        /// <summary>
        /// Gets or sets the ddt header.
        /// </summary>
        /// <value>
        /// The ddt header.
        /// </value>
        DbSet<DDTHeader> DDTHeader { get; set; }

        /// <summary>
        /// Gets or sets the ddt item.
        /// </summary>
        /// <value>
        /// The ddt item.
        /// </value>
        DbSet<DDTItem> DDTItem { get; set; }

        /// <summary>
        /// Gets or sets the ddt mapping.
        /// </summary>
        /// <value>
        /// The ddt mapping.
        /// </value>
        DbSet<DDTMapping> DDTMapping { get; set; }

        /// <summary>
        /// Gets or sets the DDT view.
        /// </summary>
        /// <value>
        /// The DDT view.
        /// </value>
        DbSet<DDTView> DDTView { get; set; }

        /// <summary>
        /// Gets or sets the DD enumerations.
        /// </summary>
        /// <value>
        /// The DD enumerations.
        /// </value>
        DbSet<DDEnumeration> DDEnumeration { get; set; }

        /// <summary>
        /// Gets or sets the DDT view group mapping.
        /// </summary>
        /// <value>
        /// The DDT view group mapping.
        /// </value>
        DbSet<DDTViewGroupMapping> DDTViewGroupMapping { get; set; }

        /// <summary>
        /// Gets or sets the disb header.
        /// </summary>
        /// <value>
        /// The disb header.
        /// </value>
        DbSet<DISBSHeader> DISBSHeader { get; set; }

        /// <summary>
        /// Gets or sets the disb item.
        /// </summary>
        /// <value>
        /// The disb item.
        /// </value>
        DbSet<DISBSItem> DISBSItem { get; set; }

        /// <summary>
        /// Gets or sets the disb mapping.
        /// </summary>
        /// <value>
        /// The disb mapping.
        /// </value>
        DbSet<DISBSMapping> DISBSMapping { get; set; }

        /// <summary>
        /// Gets or sets the disb split mapping.
        /// </summary>
        /// <value>
        /// The disb split mapping.
        /// </value>
        DbSet<DISBSSplitMapping> DISBSSplitMapping { get; set; }

        /// <summary>
        /// Gets or sets the disb split mapping item.
        /// </summary>
        /// <value>
        /// The disb split mapping item.
        /// </value>
        DbSet<DISBSSplitMappingItem> DISBSSplitMappingItem { get; set; }

        /// <summary>
        /// Gets or sets the DISBS view.
        /// </summary>
        /// <value>
        /// The DISBS view.
        /// </value>
        DbSet<DISBSView> DISBSView { get; set; }

        /// <summary>
        /// Gets or sets the DISBS view group mapping.
        /// </summary>
        /// <value>
        /// The DISBS view group mapping.
        /// </value>
        DbSet<DISBSViewGroupMapping> DISBSViewGroupMapping { get; set; }

        /// <summary>
        /// Gets or sets the dtc history.
        /// </summary>
        /// <value>
        /// The dtc history.
        /// </value>
        DbSet<DTCHistory> DTCHistory { get; set; }

        /// <summary>
        /// Gets or sets the dtc item.
        /// </summary>
        /// <value>
        /// The dtc item.
        /// </value>
        DbSet<DTCItem> DTCItem { get; set; }

        /// <summary>
        /// Gets or sets the dtc item totals.
        /// </summary>
        /// <value>
        /// The dtc item totals.
        /// </value>
        DbSet<DTCItemTotals> DTCItemTotals { get; set; }

        /// <summary>
        /// Gets or sets the dtc mapping.
        /// </summary>
        /// <value>
        /// The dtc mapping.
        /// </value>
        DbSet<DTCMapping> DTCMapping { get; set; }

        /// <summary>
        /// Gets or sets the dtc opening balance.
        /// </summary>
        /// <value>
        /// The dtc opening balance.
        /// </value>
        DbSet<DTCOpeningBalance> DTCOpeningBalance { get; set; }

        /// <summary>
        /// Gets or sets the dtfca.
        /// </summary>
        /// <value>
        /// The dtfca.
        /// </value>
        DbSet<DTFCA> DTFCA { get; set; }

        /// <summary>
        /// Gets or sets the er header.
        /// </summary>
        /// <value>
        /// The er header.
        /// </value>
        DbSet<ERHeader> ERHeader { get; set; }

        /// <summary>
        /// Gets or sets the er item.
        /// </summary>
        /// <value>
        /// The er item.
        /// </value>
        DbSet<ERItem> ERItem { get; set; }

        /// <summary>
        /// Gets or sets the excel meta.
        /// </summary>
        /// <value>
        /// The excel meta.
        /// </value>
        DbSet<ExcelMeta> ExcelMeta { get; set; }

        /// <summary>
        /// Gets or sets the fixed rebate.
        /// </summary>
        /// <value>
        /// The fixed rebate.
        /// </value>
        DbSet<FixedRebate> FixedRebate { get; set; }

        /// <summary>
        /// Gets or sets the glr header.
        /// </summary>
        /// <value>
        /// The glr header.
        /// </value>
        DbSet<GLRHeader> GLRHeader { get; set; }

        /// <summary>
        /// Gets or sets the glr item.
        /// </summary>
        /// <value>
        /// The glr item.
        /// </value>
        DbSet<GLRItem> GLRItem { get; set; }

        /// <summary>
        /// Gets or sets the glr journal.
        /// </summary>
        /// <value>
        /// The glr journal.
        /// </value>
        DbSet<GLRJournal> GLRJournal { get; set; }

        /// <summary>
        /// Gets or sets the glr mapping.
        /// </summary>
        /// <value>
        /// The glr mapping.
        /// </value>
        DbSet<GLRMapping> GLRMapping { get; set; }

        /// <summary>
        /// Gets or sets the grp.
        /// </summary>
        /// <value>
        /// The grp.
        /// </value>
        DbSet<Group> Group { get; set; }

        /// <summary>
        /// Gets or sets the group company order.
        /// </summary>
        /// <value>
        /// The group company order.
        /// </value>
        DbSet<GroupCompanyOrder> GroupCompanyOrder { get; set; }

        /// <summary>
        /// Gets or sets the income category.
        /// </summary>
        /// <value>
        /// The income category.
        /// </value>
        DbSet<IncomeCategory> IncomeCategory { get; set; }

        /// <summary>
        /// Gets or sets the integration column.
        /// </summary>
        /// <value>
        /// The integration column.
        /// </value>
        DbSet<IntegrationColumn> IntegrationColumn { get; set; }

        /// <summary>
        /// Gets or sets the integration definition.
        /// </summary>
        /// <value>
        /// The integration definition.
        /// </value>
        DbSet<IntegrationDefinition> IntegrationDefinition { get; set; }

        /// <summary>
        /// Gets or sets the ctl header.
        /// </summary>
        /// <value>
        /// The ctl header.
        /// </value>
        DbSet<CTLHeader> CTLHeader { get; set; }

        /// <summary>
        /// Gets or sets the ctl item.
        /// </summary>
        /// <value>
        /// The ctl item.
        /// </value>
        DbSet<CTLItem> CTLItem { get; set; }

        /// <summary>
        /// Gets or sets the ctl ob header.
        /// </summary>
        /// <value>
        /// The ctl ob header.
        /// </value>
        DbSet<CTLOBHeader> CTLOBHeader { get; set; }

        /// <summary>
        /// Gets or sets the ctl ob item.
        /// </summary>
        /// <value>
        /// The ctl ob item.
        /// </value>
        DbSet<CTLOBItem> CTLOBItem { get; set; }

        /// <summary>
        /// Gets or sets the journal pushing definition.
        /// </summary>
        /// <value>
        /// The journal pushing definition.
        /// </value>
        DbSet<JournalPushingDefinition> JournalPushingDefinition { get; set; }

        /// <summary>
        /// Gets or sets the journal pushing history.
        /// </summary>
        /// <value>
        /// The journal pushing history.
        /// </value>
        DbSet<JournalPushingHistory> JournalPushingHistory { get; set; }

        /// <summary>
        /// Gets or sets the journal template.
        /// </summary>
        /// <value>
        /// The journal template.
        /// </value>
        DbSet<JournalTemplate> JournalTemplate { get; set; }

        /// <summary>
        /// Gets or sets the supported authentication.
        /// </summary>
        /// <value>
        /// The supported authentication.
        /// </value>
        DbSet<SupportedAuthentication> SupportedAuthentication { get; set; }

        /// <summary>
        /// Gets or sets the license.
        /// </summary>
        /// <value>
        /// The license.
        /// </value>
        DbSet<License> License { get; set; }

        /// <summary>
        /// Gets or sets the lock.
        /// </summary>
        /// <value>
        /// The lock.
        /// </value>
        DbSet<Lock> Lock { get; set; }

        /// <summary>
        /// Gets or sets the login reference.
        /// </summary>
        /// <value>
        /// The login reference.
        /// </value>
        DbSet<LoginRef> LoginRef { get; set; }

        /// <summary>
        /// Gets or sets the merged report.
        /// </summary>
        /// <value>
        /// The merged report.
        /// </value>
        DbSet<MergedReport> MergedReport { get; set; }

        /// <summary>
        /// Gets or sets the merged report classifier.
        /// </summary>
        /// <value>
        /// The merged report classifier.
        /// </value>
        DbSet<MergedReportClassifier> MergedReportClassifier { get; set; }

        /// <summary>
        /// Gets or sets the mine type.
        /// </summary>
        /// <value>
        /// The mine type.
        /// </value>
        DbSet<MineType> MineType { get; set; }

        /// <summary>
        /// Gets or sets the organisation.
        /// </summary>
        /// <value>
        /// The organisation.
        /// </value>
        DbSet<Organisation> Organisation { get; set; }

        /// <summary>
        /// Gets or sets the pdf report data.
        /// </summary>
        /// <value>
        /// The pdf report data.
        /// </value>
        DbSet<PDFReportData> PDFReportData { get; set; }

        /// <summary>
        /// Gets or sets the prov ctc.
        /// </summary>
        /// <value>
        /// The prov ctc.
        /// </value>
        DbSet<ProvCTCItem> ProvCTCItem { get; set; }

        /// <summary>
        /// Gets or sets the prov ctc line mode.
        /// </summary>
        /// <value>
        /// The prov ctc line mode.
        /// </value>
        DbSet<ProvCTCLineMode> ProvCTCLineMode { get; set; }

        /// <summary>
        /// Gets or sets the provisional estimation type.
        /// </summary>
        /// <value>
        /// The provisional estimation type.
        /// </value>
        DbSet<ProvEstimationType> ProvEstimationType { get; set; }

        /// <summary>
        /// Gets or sets the prov header.
        /// </summary>
        /// <value>
        /// The prov header.
        /// </value>
        DbSet<ProvHeader> ProvHeader { get; set; }

        /// <summary>
        /// Gets or sets the prov header col.
        /// </summary>
        /// <value>
        /// The prov header col.
        /// </value>
        DbSet<ProvHeaderCol> ProvHeaderCol { get; set; }

        /// <summary>
        /// Gets or sets the prov header col value.
        /// </summary>
        /// <value>
        /// The prov header col value.
        /// </value>
        DbSet<ProvHeaderColValue> ProvHeaderColValue { get; set; }

        /// <summary>
        /// Gets or sets the prov header value.
        /// </summary>
        /// <value>
        /// The prov header value.
        /// </value>
        DbSet<ProvHeaderValue> ProvHeaderValue { get; set; }

        /// <summary>
        /// Gets or sets the prov rtc global value.
        /// </summary>
        /// <value>
        /// The prov rtc global value.
        /// </value>
        DbSet<ProvRTCGlobalValue> ProvRTCGlobalValue { get; set; }

        /// <summary>
        /// Gets or sets the prov rtc.
        /// </summary>
        /// <value>
        /// The prov rtc.
        /// </value>
        DbSet<ProvRTCItem> ProvRTCItem { get; set; }

        /// <summary>
        /// Gets or sets the prov rtc line mode.
        /// </summary>
        /// <value>
        /// The prov rtc line mode.
        /// </value>
        DbSet<ProvRTCLineMode> ProvRTCLineMode { get; set; }

        /// <summary>
        /// Gets or sets the prov tax period.
        /// </summary>
        /// <value>
        /// The prov tax period.
        /// </value>
        DbSet<ProvTaxPeriod> ProvTaxPeriod { get; set; }

        /// <summary>
        /// Gets or sets the prov tax year.
        /// </summary>
        /// <value>
        /// The prov tax year.
        /// </value>
        DbSet<ProvTaxYear> ProvTaxYear { get; set; }

        /// <summary>
        /// Gets or sets the reference code.
        /// </summary>
        /// <value>
        /// The reference code.
        /// </value>
        DbSet<ReferenceCode> ReferenceCode { get; set; }

        /// <summary>
        /// Gets or sets the reference type.
        /// </summary>
        /// <value>
        /// The reference type.
        /// </value>
        DbSet<ReferenceType> ReferenceType { get; set; }

        /// <summary>
        /// Gets or sets the rtc header.
        /// </summary>
        /// <value>
        /// The rtc header.
        /// </value>
        DbSet<RTCHeader> RTCHeader { get; set; }

        /// <summary>
        /// Gets or sets the rtc item.
        /// </summary>
        /// <value>
        /// The rtc item.
        /// </value>
        DbSet<RTCItem> RTCItem { get; set; }

        /// <summary>
        /// Gets or sets the RTL header.
        /// </summary>
        /// <value>
        /// The RTL header.
        /// </value>
        DbSet<RTLHeader> RTLHeader { get; set; }

        /// <summary>
        /// Gets or sets the RTL item.
        /// </summary>
        /// <value>
        /// The RTL item.
        /// </value>
        DbSet<RTLItem> RTLItem { get; set; }

        /// <summary>
        /// Gets or sets the RTL OB header.
        /// </summary>
        /// <value>
        /// The RTL OB header.
        /// </value>
        DbSet<RTLOBHeader> RTLOBHeader { get; set; }

        /// <summary>
        /// Gets or sets the RTL OB item.
        /// </summary>
        /// <value>
        /// The RTL OB item.
        /// </value>
        DbSet<RTLOBItem> RTLOBItem { get; set; }

        /// <summary>
        /// Gets or sets the system admin web service settings.
        /// </summary>
        /// <value>
        /// The system admin web service settings.
        /// </value>
        DbSet<SystemAdminWebServiceSettings> SystemAdminWebServiceSettings { get; set; }

        /// <summary>
        /// Gets or sets the task archive.
        /// </summary>
        /// <value>
        /// The task archive.
        /// </value>
        DbSet<TaskArchive> TaskArchive { get; set; }

        /// <summary>
        /// Gets or sets the task header.
        /// </summary>
        /// <value>
        /// The task header.
        /// </value>
        DbSet<TaskHeader> TaskHeader { get; set; }

        /// <summary>
        /// Gets or sets the task message.
        /// </summary>
        /// <value>
        /// The task message.
        /// </value>
        DbSet<TaskMessage> TaskMessage { get; set; }

        /// <summary>
        /// Gets or sets the task message attachment.
        /// </summary>
        /// <value>
        /// The task message attachment.
        /// </value>
        DbSet<TaskMessageAttachment> TaskMessageAttachment { get; set; }

        /// <summary>
        /// Gets or sets the tax journal header.
        /// </summary>
        /// <value>
        /// The tax journal header.
        /// </value>
        DbSet<TaxJournalHeader> TaxJournalHeader { get; set; }

        /// <summary>
        /// Gets or sets the tax journal item.
        /// </summary>
        /// <value>
        /// The tax journal item.
        /// </value>
        DbSet<TaxJournalItem> TaxJournalItem { get; set; }

        /// <summary>
        /// Gets or sets the tax period.
        /// </summary>
        /// <value>
        /// The tax period.
        /// </value>
        DbSet<TaxPeriod> TaxPeriod { get; set; }

        /// <summary>
        /// Gets or sets the tax period er.
        /// </summary>
        /// <value>
        /// The tax period er.
        /// </value>
        DbSet<TaxPeriodER> TaxPeriodER { get; set; }

        /// <summary>
        /// Gets or sets the tax year.
        /// </summary>
        /// <value>
        /// The tax year.
        /// </value>
        DbSet<TaxYear> TaxYear { get; set; }

        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>
        /// The template.
        /// </value>
        DbSet<Template> Template { get; set; }

        /// <summary>
        /// Gets or sets the template grp.
        /// </summary>
        /// <value>
        /// The template grp.
        /// </value>
        DbSet<TemplateGroup> TemplateGroup { get; set; }

        /// <summary>
        /// Gets or sets the template item.
        /// </summary>
        /// <value>
        /// The template item.
        /// </value>
        DbSet<TemplateItem> TemplateItem { get; set; }

        /// <summary>
        /// Gets or sets the template system commemt lookup.
        /// </summary>
        /// <value>
        /// The template system commemt lookup.
        /// </value>
        DbSet<TemplateSystemCommentLookup> TemplateSystemCommentLookup { get; set; }

        /// <summary>
        /// Gets or sets the template system info lookup.
        /// </summary>
        /// <value>
        /// The template system info lookup.
        /// </value>
        DbSet<TemplateSystemInfoLookup> TemplateSystemInfoLookup { get; set; }

        /// <summary>
        /// Gets or sets the template system info simple lookup.
        /// </summary>
        /// <value>
        /// The template system info simple lookup.
        /// </value>
        DbSet<TemplateSystemInfoSimpleLookup> TemplateSystemInfoSimpleLookup { get; set; }

        /// <summary>
        /// Gets or sets the tr comment.
        /// </summary>
        /// <value>
        /// The tr comment.
        /// </value>
        DbSet<TRComment> TRComment { get; set; }

        /// <summary>
        /// Gets or sets the tr ctc item.
        /// </summary>
        /// <value>
        /// The tr ctc item.
        /// </value>
        DbSet<TRCTCItem> TRCTCItem { get; set; }

        /// <summary>
        /// Gets or sets the tr document.
        /// </summary>
        /// <value>
        /// The tr document.
        /// </value>
        DbSet<TRDocument> TRDocument { get; set; }

        /// <summary>
        /// Gets or sets the tr document item.
        /// </summary>
        /// <value>
        /// The tr document item.
        /// </value>
        DbSet<TRDocumentItem> TRDocumentItem { get; set; }

        /// <summary>
        /// Gets or sets the tr dtc history.
        /// </summary>
        /// <value>
        /// The tr dtc history.
        /// </value>
        DbSet<TRDTCHistory> TRDTCHistory { get; set; }

        /// <summary>
        /// Gets or sets the tr dtc item.
        /// </summary>
        /// <value>
        /// The tr dtc item.
        /// </value>
        DbSet<TRDTCItem> TRDTCItem { get; set; }

        /// <summary>
        /// Gets or sets the tr dtc mapping.
        /// </summary>
        /// <value>
        /// The tr dtc mapping.
        /// </value>
        DbSet<TRDTCMapping> TRDTCMapping { get; set; }

        /// <summary>
        /// Gets or sets the tr fixed rebate.
        /// </summary>
        /// <value>
        /// The tr fixed rebate.
        /// </value>
        DbSet<TRFixedRebate> TRFixedRebate { get; set; }

        /// <summary>
        /// Gets or sets the tr journal item.
        /// </summary>
        /// <value>
        /// The tr journal item.
        /// </value>
        DbSet<TRJournalItem> TRJournalItem { get; set; }

        /// <summary>
        /// Gets or sets the tr review comment.
        /// </summary>
        /// <value>
        /// The tr review comment.
        /// </value>
        DbSet<TRReviewComment> TRReviewComment { get; set; }

        /// <summary>
        /// Gets or sets the tr review comment item.
        /// </summary>
        /// <value>
        /// The tr review comment item.
        /// </value>
        DbSet<TRReviewCommentItem> TRReviewCommentItem { get; set; }

        /// <summary>
        /// Gets or sets the tr rtc header.
        /// </summary>
        /// <value>
        /// The tr rtc header.
        /// </value>
        DbSet<TRRTCHeader> TRRTCHeader { get; set; }

        /// <summary>
        /// Gets or sets the tr rtc item.
        /// </summary>
        /// <value>
        /// The tr rtc item.
        /// </value>
        DbSet<TRRTCItem> TRRTCItem { get; set; }

        /// <summary>
        /// Gets or sets the tr year.
        /// </summary>
        /// <value>
        /// The tr year.
        /// </value>
        DbSet<TRYear> TRYear { get; set; }

        /// <summary>
        /// Gets or sets the upd.
        /// </summary>
        /// <value>
        /// The upd.
        /// </value>
        DbSet<Update> Update { get; set; }

        /// <summary>
        /// Gets or sets the usr.
        /// </summary>
        /// <value>
        /// The usr.
        /// </value>
        DbSet<User> User { get; set; }

        /// <summary>
        /// Gets or sets the user external authentication.
        /// </summary>
        /// <value>
        /// The user external authentication.
        /// </value>
        DbSet<UserExternalAuthentication> UserExternalAuthentication { get; set; }

        /// <summary>
        /// Gets or sets the usr grp.
        /// </summary>
        /// <value>
        /// The usr grp.
        /// </value>
        DbSet<UserGroup> UserGroup { get; set; }

        /// <summary>
        /// Gets or sets the user setting.
        /// </summary>
        /// <value>
        /// The user setting.
        /// </value>
        DbSet<UserSetting> UserSetting { get; set; }

        /// <summary>
        /// Gets or sets the user user grp.
        /// </summary>
        /// <value>
        /// The user user grp.
        /// </value>
        DbSet<UserUserGroup> UserUserGroup { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        DbSet<Entities.Version> Version { get; set; }

        /// <summary>
        /// Gets or sets the wkb.
        /// </summary>
        /// <value>
        /// The wkb.
        /// </value>
        DbSet<Workbook> Workbook { get; set; }

        /// <summary>
        /// Gets or sets the workbook action log.
        /// </summary>
        /// <value>
        /// The workbook action log.
        /// </value>
        DbSet<WorkbookActionLog> WorkbookActionLog { get; set; }

        /// <summary>
        /// Gets or sets the workbook attachment.
        /// </summary>
        /// <value>
        /// The workbook attachment.
        /// </value>
        DbSet<WorkbookAttachments> WorkbookAttachments { get; set; }

        /// <summary>
        /// Gets or sets the workbook attachment.
        /// </summary>
        /// <value>
        /// The workbook attachments new.
        /// </value>
        DbSet<WorkbookAttachments_New> WorkbookAttachments_New { get; set; }

        /// <summary>
        /// Gets or sets the Workbook attachments link.
        /// </summary>
        /// <value>
        /// The workbook attachments link.
        /// </value>
        DbSet<WorkbookAttachmentsLink> WorkbookAttachmentsLink { get; set; }

        /// <summary>
        /// Gets or sets the workbook attachment to wkb.
        /// </summary>
        /// <value>
        /// The workbook attachment to wkb.
        /// </value>
        DbSet<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get; set; }

        /// <summary>
        /// Gets or sets the worksheet attachment.
        /// </summary>
        /// <value>
        /// The worksheet attachment.
        /// </value>
        DbSet<WorksheetAttachment> WorksheetAttachment { get; set; }

        /// <summary>
        /// Gets or sets the worksheet mapping.
        /// </summary>
        /// <value>
        /// The worksheet mapping.
        /// </value>
        DbSet<WorksheetMapping> WorksheetMapping { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Activity data.
        /// </summary>
        DbSet<carbonx_Activity> carbonx_Activity { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Company Year data.
        /// </summary>
        DbSet<carbonx_CompanyYear> carbonx_CompanyYear { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Data Provider data.
        /// </summary>
        DbSet<carbonx_DataProvider> carbonx_DataProvider { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Device data.
        /// </summary>
        DbSet<carbonx_Device> carbonx_Device { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Device Year Values data.
        /// </summary>
        DbSet<carbonx_DeviceYearValues> carbonx_DeviceYearValues { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Year data.
        /// </summary>
        DbSet<carbonx_Year> carbonx_Year { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Facility data.
        /// </summary>
        DbSet<carbonx_Facility> carbonx_Facility { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Period data.
        /// </summary>
        DbSet<carbonx_Period> carbonx_Period { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX Period Input data.
        /// </summary>
        DbSet<carbonx_PeriodInput> carbonx_PeriodInput { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX ReferenceTable_B1 data.
        /// </summary>
        DbSet<carbonx_ReferenceTableB1> carbonx_ReferenceTableB1 { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX ReferenceTable_EF_CH4 data.
        /// </summary>
        DbSet<carbonx_ReferenceTableEFCH4> carbonx_ReferenceTableEFCH4 { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX ReferenceTable_EF_CO2 data.
        /// </summary>
        DbSet<carbonx_ReferenceTableEFCO2> carbonx_ReferenceTableEFCO2 { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX ReferenceTable_EF_N2O data.
        /// </summary>
        DbSet<carbonx_ReferenceTableEFN2O> carbonx_ReferenceTableEFN2O { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX ReferenceTable_IPCCCodes data.
        /// </summary>
        DbSet<carbonx_ReferenceTableIPCCCodes> carbonx_ReferenceTableIPCCCodes { get; set; }

        /// <summary>
        /// Gets or sets the CarbonX ReferenceTable_NCV data.
        /// </summary>
        DbSet<carbonx_ReferenceTableNCV> carbonx_ReferenceTableNCV { get; set; }

        /// <summary>
        /// Saves all changes made in this context to the underlying database.
        /// </summary>
        /// <returns>
        /// The number of objects written to the underlying database.
        /// </returns>
        /// <exception cref="System.Data.Entity.Infrastructure.DbUpdateException">An error occurred sending updates to the database.</exception>
        /// <exception cref="System.Data.Entity.Infrastructure.DbUpdateConcurrencyException">
        /// A database command did not affect the expected number of rows. This usually indicates an optimistic
        /// concurrency violation; that is, a row has been changed in the database since it was queried.
        /// </exception>
        /// <exception cref="System.Data.Entity.Validation.DbEntityValidationException">The save was aborted because validation of entity property values failed.</exception>
        /// <exception cref="System.NotSupportedException">An attempt was made to use unsupported behavior such as executing multiple asynchronous commands concurrently on the same context instance.</exception>
        /// <exception cref="System.ObjectDisposedException">The context or connection have been disposed.</exception>
        /// <exception cref="System.InvalidOperationException">
        /// Some error occurred attempting to process entities in the context either before or after sending commands
        /// to the database.
        /// </exception>
        int SaveChanges();

        /// <summary>
        /// Asynchronously saves all changes made in this context to the underlying database.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous save operation. The task result contains the
        /// number of objects written to the underlying database.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">Thrown if the context has been disposed.</exception>
        /// <exception cref="System.Data.Entity.Infrastructure.DbUpdateException">An error occurred sending updates to the database.</exception>
        /// <exception cref="System.Data.Entity.Infrastructure.DbUpdateConcurrencyException">
        /// A database command did not affect the expected number of rows. This usually indicates an optimistic
        /// concurrency violation; that is, a row has been changed in the database since it was queried.
        /// </exception>
        /// <exception cref="System.Data.Entity.Validation.DbEntityValidationException">The save was aborted because validation of entity property values failed.</exception>
        /// <exception cref="System.NotSupportedException">An attempt was made to use unsupported behavior such as executing multiple asynchronous commands concurrently on the same context instance.</exception>
        /// <exception cref="System.ObjectDisposedException">The context or connection have been disposed.</exception>
        System.Threading.Tasks.Task<int> SaveChangesAsync();

        /// <summary>
        /// Asynchronously saves all changes made in this context to the underlying database.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="T:System.Threading.CancellationToken" /> to observe while waiting for the task to complete.</param>
        /// <returns>
        /// A task that represents the asynchronous save operation. The task result contains the
        /// number of objects written to the underlying database.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">Thrown if the context has been disposed.</exception>
        /// <exception cref="System.Data.Entity.Infrastructure.DbUpdateException">An error occurred sending updates to the database.</exception>
        /// <exception cref="System.Data.Entity.Infrastructure.DbUpdateConcurrencyException">
        /// A database command did not affect the expected number of rows. This usually indicates an optimistic
        /// concurrency violation; that is, a row has been changed in the database since it was queried.
        /// </exception>
        /// <exception cref="System.Data.Entity.Validation.DbEntityValidationException">The save was aborted because validation of entity property values failed.</exception>
        /// <exception cref="System.NotSupportedException">An attempt was made to use unsupported behavior such as executing multiple asynchronous commands concurrently on the same context instance.</exception>
        /// <exception cref="System.ObjectDisposedException">The context or connection have been disposed.</exception>
        System.Threading.Tasks.Task<int> SaveChangesAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns an object that provides information about the context (and its
        /// underlying object context) at the level of the entire context or for a single entity.
        /// </summary>
        /// <value>
        /// The change tracker.
        /// </value>
        DbChangeTracker ChangeTracker { get; }

        /// <summary>
        /// Gets the <see cref="P:Configuration" />.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        DbContextConfiguration Configuration { get; }

        /// <summary>
        /// Returns a <see cref="P:System.Data.Entity.Database" /> object that was created by the <see cref="T:System.Data.Entity.DbContext" /> object.
        /// </summary>
        /// <value>
        /// The database.
        /// </value>
        Database Database { get; }

        /// <summary>
        /// Runs the database's named scripts (stored procedures) on this context's <see cref="Database"/>.
        /// </summary>
        DatabaseScriptHelper Helper { get; }

        /// <summary>
        /// Creates a <see cref="T:System.Data.Entity.Infrastructure.DbEntityEntry`1" />
        /// for the given entity. The entry provides access to change tracking information
        /// and operations for the entity.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="entity">The entity to get the entry for.</param>
        /// <returns>
        /// The entry for the entity.
        /// </returns>
        /// <exception cref="System.ObjectDisposedException">The context or connection have been disposed.</exception>
        DbEntityEntry<TEntity> Entry<TEntity>(TEntity entity)
          where TEntity : class;

        /// <summary>
        /// Creates a <see cref="T:System.Data.Entity.Infrastructure.DbEntityEntry" />
        /// for the given entity. The entry provides access to change tracking information
        /// and operations for the entity.
        /// </summary>
        /// <param name="entity">The entity to get the entry for.</param>
        /// <returns>
        /// The entry for the entity.
        /// </returns>
        DbEntityEntry Entry(object entity);

        /// <summary>
        /// Gets the validation errors.
        /// </summary>
        /// <returns></returns>
        IEnumerable<DbEntityValidationResult> GetValidationErrors();

        /// <summary>
        /// Returns a non-generic <see cref="P:System.Data.Entity.DbSet" /> for the given type in the model.
        /// </summary>
        /// <param name="entityType">The type of entity for which a set should be returned.</param>
        /// <returns>The set for the given entity type.</returns>
        /// <exception cref="System.ObjectDisposedException">The context or connection have been disposed.</exception>
        DbSet Set(Type entityType);

        /// <summary>
        /// Gets a <see cref="T:System.Data.Entity.DbSet`1" /> for the given entity type.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <returns>The set for the given entity type.</returns>
        /// <exception cref="System.ObjectDisposedException">The context or connection have been disposed.</exception>
        DbSet<TEntity> Set<TEntity>()
          where TEntity : class;

        /// <summary>
        /// Gets or sets a value indicating whether [automatic is division update].
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic is division update]; otherwise, <c>false</c>.
        /// </value>
        bool AutomaticIsDivisionUpdate { get; set; }

        /// <summary>
        /// Adds the action to the post save actions to be triggered upon save changes.
        /// </summary>
        /// <param name="action">The action.</param>
        void AddPostSaveAction(Action action);

        /// <summary>
        /// Gets the transaction ID, for when we detect an existing transaction and want to check whether we are part of it.
        /// </summary>
        /// <value>
        /// The transaction ID or null if there is there isn't an active transaction.
        /// </value>
        string TransactionID { get; }

        /// <summary>
        /// Gets the workbook cache used by this context.
        /// </summary>
        /// <value>
        /// The workbook cache.
        /// </value>
        IWorkbookCache WorkbookCache { get; }

        /// <summary>
        /// A service cache that allows speeding up the import process by avoiding repeated database calls to perform identical
        /// lookups on calc items.
        /// </summary>
        ICalcItemCache<TCalcItemType> GetCacheForItem<TCalcItemType>(int? provEstimationType = null)
            where TCalcItemType : ICalcItemWithIncomeCategory;

        /// <summary>
        /// Gets the SQL connection that is being used by this DbContext. Opens the connection if it is not already open.
        /// </summary>
        /// <param name="reuseExisting">Force the opening of a new connection rather than using the existing one. Defaults to true if not specified.</param>
        /// <returns></returns>
        SqlConnection GetSqlConnection(bool reuseExisting = true);

        /// <summary>
        /// Returns an enumerable collection of all history record rows for this data context.
        /// </summary>
        /// <returns></returns>
        IEnumerable<RenveFenHistoryRow> GetAllHistoryRows();

        /// <summary>
        /// Returns the history row for the provided migration ID.
        /// </summary>
        /// <param name="migrationId">The migration ID. Earlier Entity Framework versions used to include an extra date prefix catered for by a history pattern. Send in that prefix in the migrationId if it is considered essential.</param>
        /// <returns>An array of tax paccs history rows with the matching migration ID.</returns>
        IEnumerable<RenveFenHistoryRow> GetHistoryRowById(string migrationId);

        /// <summary>
        /// Gets a new temporary ID, for use in JavaScript caching of identifiers.
        /// </summary>
        /// <returns></returns>
        int GetNewTemporaryId();
    }
}
