/*
 * Builds the grid for a group sheet: it loads the group, its companies and their calc, CTL and
 * CTLOB column headers, then works out the states, the rights and the tenant options that go with
 * them. The group's stored XML is turned into column, row and style lists, and everything is
 * packed into one GridResult. Progress is reported through a single MeasuredWaitOperationTask
 * after each stage. The private list builders at the end read the stored XML first and then append
 * fixed entries taken from enums, so stored entries always come before the built-in ones.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Core;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic
{
     public static partial class GroupLogic
    {
        /// <summary>
        /// One logger shared by every part of the partial GroupLogic class, keyed by its type.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(GroupLogic));

        #region Get Grid

        /// <summary>
        /// Mixes synchronous and awaited queries on the same db context in sequence. Nothing here
        /// runs in parallel, so the order of the queries is the order of the code.
        /// </summary>
        public static async Task<GridResult> GetGroupGridAsync(IRenveFenDbContext db, int groupID, int currentUserID,
            int taxPeriodID, WaitOperationUpdateChannel updateChannel)
        {
            // The same task object is passed to the company loader and advanced after each stage
            // below, so all progress goes through one channel.
            MeasuredWaitOperationTask measuredWaitOperationTask =
                new MeasuredWaitOperationTask(updateChannel: updateChannel, totalSteps: 3, weight: 1);
            // Rights are compared as integers, so any level at or above Allow counts as having the
            // right.
            const SecurityRights RequiredSecurityRights = SecurityRights.Allow;

            var group = db.UserDbContext.Groups.Find(groupID);
            // A non-positive groupID is replaced by the loaded group's own ID, so every later
            // filter compares against a stored ID.
            groupID = (groupID <= 0) ? group.GroupId : groupID;
            var company = CompanyLogic.GetCompany(db, group.CompanyId);
            // Keeps sub-structure companies that belong to this group or to no group at all
            // (GroupID of 0 or null).
            var companies = await EntityFrameworkHelper.ToListAsyncSafe(CompanyLogic.GetSubStructureCompanies(db).Where(p => p.GroupID == group.GroupId ||
                                                                                                        p.GroupID == 0 ||
                                                                                                        p.GroupID == null), measuredWaitOperationTask);

            Framework.Model.Entities.TaxPeriod taxPeriod = await db.UserDbContext.TaxPeriods.FindAsync(taxPeriodID);
            List<TemplateGroup> templateGroups = db.UserDbContext.TemplateGroups.Where(x => x.GroupId == groupID).ToList();
            List<CompanyGroupCTLData> companyDataRows = new List<CompanyGroupCTLData>();
            List<bool> companyChecked = new List<bool>();
            List<bool> companyFiled = new List<bool>();
            List<DateTime?> companyDeliverDate = new List<DateTime?>();
            List<DateTime?> companyDeclareDate = new List<DateTime?>();
            bool mainCompanyHasTemplate = false;
            bool hasAnyCompanyTemplate = false;
            Dictionary<int, bool> hasGroupTemplateByCompany = new Dictionary<int, bool>();
            measuredWaitOperationTask.PerformStep();

            List<CalcHeader> companiesCalcHeaders = new List<CalcHeader>();
            List<CTLHeader> companiesCTLHeaders = new List<CTLHeader>();
            List<CTLOBHeader> companiesCTLOBHeaders = new List<CTLOBHeader>();
            bool mainCompanyHasCalcCol = false;
            // For each company, three queries load the calc, CTL and CTLOB headers of its tax year
            // template. Each query is limited to columns with no owner or owned by this group.
            foreach (var c in companies)
            {
                var currentCompanyCalcHeaders = db.UserDbContext.CalcHeaders.Where(ch => ch.TaxYearTemplateColumn.TaxYearTemplateId == c.TaxYearTemplateId
                                && (ch.TaxYearTemplateColumn.OwnerGroupId == null || ch.TaxYearTemplateColumn.OwnerGroupId == groupID)).ToList();
                // Only the company whose ID equals groupID decides mainCompanyHasCalcCol. Every
                // other company only adds to the combined lists.
                if (c.CompanyId == groupID)
                    mainCompanyHasCalcCol = currentCompanyCalcHeaders.Count > 0;

                // Companies that share a template add the same headers twice. Later code only
                // checks Count > 0 or tests column IDs with Contains, so the repeats do not change
                // any result.
                companiesCalcHeaders.AddRange(currentCompanyCalcHeaders);
                var currentCompanyCTLHeaders = db.UserDbContext.CTLHeaders.Where(ctl => ctl.TaxYearTemplateColumn.TaxYearTemplateId == c.TaxYearTemplateId
                                && (ctl.TaxYearTemplateColumn.OwnerGroupId == null || ctl.TaxYearTemplateColumn.OwnerGroupId == groupID)).ToList();
                companiesCTLHeaders.AddRange(currentCompanyCTLHeaders);
                var currentCompanyCTLOBHeaders = db.UserDbContext.CTLOBHeaders.Where(ctl => ctl.TaxYearTemplateColumn.TaxYearTemplateId == c.TaxYearTemplateId
                                && (ctl.TaxYearTemplateColumn.OwnerGroupId == null || ctl.TaxYearTemplateColumn.OwnerGroupId == groupID)).ToList();
                companiesCTLOBHeaders.AddRange(currentCompanyCTLOBHeaders);
                await measuredWaitOperationTask.Step30PercentPerformAsync();
            }

            bool hasCalcCol = companiesCalcHeaders.Count > 0;
            bool hasCTLCol = companiesCTLHeaders.Count > 0;
            bool hasCTLOBCol = companiesCTLOBHeaders.Count > 0;
            var selectedCols = string.Empty;
            CalcType state = CalcType.Unknown;

            // The first call checks rights for this group. The second passes null for the group,
            // which gives the user's rights across groups.
            var hasRight = ApplicationUserRightsLogic.GetUserOpCoAreaRights(db, currentUserID, groupID, null) >= (int)RequiredSecurityRights;
            var inheritOverrideRights = ApplicationUserRightsLogic.GetUserOpCoAreaRights(db, currentUserID,
                        null, null) >= (int)RequiredSecurityRights;

            CalcType calcTypeEnumValue = CalcType.Unknown;
            if (mainCompanyHasCalcCol)
            {
                // With main-company calc columns, the highest state is taken over the headers of
                // the template owned by groupID whose columns are unowned or owned by the group.
                state = CalcHeaderLogic.HighestCalcState(

                    db.UserDbContext.CalcHeaders.Where(ch => (ch.TaxYearTemplateColumn.OwnerGroupId == null || ch.TaxYearTemplateColumn.OwnerGroupId == groupID) && ch.TaxYearTemplateColumn.TaxYearTemplate.CompanyId == groupID));

                // Picks the first header for the requested tax period on the group's company
                // template with a column owned by the group. AsNoTracking keeps it read-only. If
                // there is no match, the result is NotAvailable.
                CalcHeader calcHeader = db.UserDbContext.CalcHeaders.AsNoTracking().FirstOrDefault(x => (x.TaxPeriodId == taxPeriodID
                                                                                     && x.TaxYearTemplateColumn.TaxYearTemplate.CompanyId == company.CompanyId
                                                                                     && x.TaxYearTemplateColumn.OwnerGroupId == group.GroupId));
                if (calcHeader == null)
                    calcTypeEnumValue = CalcType.NotAvailable;
                else
                    calcTypeEnumValue = (CalcType)calcHeader.CalcType.Id;
            }
            else
            {
                // Without main-company calc columns, the state comes from every header whose
                // column has no owner group, and the calc type is always NotAvailable.
                state = CalcHeaderLogic.HighestCalcState(db.UserDbContext.CalcHeaders.Where(ch => ch.TaxYearTemplateColumn.OwnerGroupId == null));
                calcTypeEnumValue = CalcType.NotAvailable;
            }
            await measuredWaitOperationTask.StepAsync();

            CTLType ctlTypeEnumValue = CTLType.Unknown;
            // The CTL lookup is gated on the main company having calc columns, not CTL columns.
            // Without calc columns the CTL type is NotAvailable even if CTL headers exist.
            if (mainCompanyHasCalcCol)
            {
                CTLHeader ctlHeader = db.UserDbContext.CTLHeaders.AsNoTracking().FirstOrDefault(x => (x.TaxPeriodId == taxPeriodID
                                                                                     && x.TaxYearTemplateColumn.TaxYearTemplate.CompanyId == company.CompanyId
                                                                                     && x.TaxYearTemplateColumn.OwnerGroupId == group.GroupId
                                                                                     ));
                if (ctlHeader == null)
                    ctlTypeEnumValue = CTLType.NotAvailable;
                else
                    ctlTypeEnumValue = (CTLType)ctlHeader.CTLType.Id;
            }
            else
            {
                ctlTypeEnumValue = CTLType.NotAvailable;
            }
            await measuredWaitOperationTask.StepAsync();

            CTLOBType ctlobTypeEnumValue = CTLOBType.Unknown;
            // The same gate and the same period, company and owner filter as the calc and CTL
            // lookups, applied to CTLOB headers.
            if (mainCompanyHasCalcCol)
            {
                CTLOBHeader ctlobHeader = db.UserDbContext.CTLOBHeaders.AsNoTracking().FirstOrDefault(x => x.TaxPeriodId == taxPeriodID
                                                                                     && x.TaxYearTemplateColumn.TaxYearTemplate.CompanyId == company.CompanyId
                                                                                     && x.TaxYearTemplateColumn.OwnerGroupId == group.GroupId);
                if (ctlobHeader == null)
                    ctlobTypeEnumValue = CTLOBType.NotAvailable;
                else
                    ctlobTypeEnumValue = (CTLOBType)ctlobHeader.CTLOBType.Id;
            }
            else
            {
                ctlobTypeEnumValue = CTLOBType.NotAvailable;
            }
            await measuredWaitOperationTask.StepAsync();

            bool usesCalcCol = CalcHeaderLogic.UsesCalcCol(db, groupID);
            bool usesCTLCol = CTLHeaderLogic.UsesCTLCol(db, groupID);
            bool usesCTLOBCol = CTLOBHeaderLogic.UsesCTLOBCol(db, groupID);
            // FindAsync returns null for an unknown taxPeriodID, so the description then falls
            // back to the group's own tax period.
            var taxPeriodDesc = taxPeriod != null ? taxPeriod.Description : group.TaxPeriod.Description;
            // Keeps the tax years that have a template with a column used by any collected calc
            // header. The labels are joined with ';', so years labelled X and Y give "X;Y". No
            // calc headers means an empty list and an empty string.
            List<TaxYear> taxeYears = await db.UserDbContext.TaxYears.Where(y => y.TaxYearTemplates.Any(i => i.TaxYearTemplateColumns.Any(c => companiesCalcHeaders.Select(x=>x.TaxYearTemplateColumnId).Contains(c.TaxYearTemplateColumnId)))).Distinct().ToListAsync();
            IEnumerable<string> taxYearNames = taxeYears.Select(y => y.TaxYearLabel);
            string taxYearNamesString = string.Join(";", taxYearNames);
 
            var tenant = db.UserDbContext.GetCurrentTenant();

            // Uses the tenant's first SSO record, decrypted with the tenant key. First() throws if
            // the tenant has no SSO record, and the 'as' cast gives null if the options are of
            // another type.
            GeneralCalcOptions generalCalcOptions =
                tenant.TenantSSOs.First().GetDecryptedTenantSSO(tenant.EncryptionKey).GeneralCalcOptions as
                    GeneralCalcOptions;

            // Wraps the five XML blobs stored on the group. Columns and rows feed the list
            // builders, and all five feed the style list.
            XmlList columns = new XmlList(group.Columns);

            XmlList rows = new XmlList(group.Rows);

            XmlList xmlSWCalcOptions = new XmlList(group.SWCalcOptions);

            XmlList xmlSWCTLOptions = new XmlList(group.SWCTLOptions);

            XmlList xmlSWCTLOBOptions = new XmlList(group.SWCTLOBOptions);
            await measuredWaitOperationTask.StepAsync();

            ColumnList columnList = CreateColumnList(columns);
            await measuredWaitOperationTask.Step20PercentPerformAsync();

            RowList rowList = CreateRowList(rows);
            await measuredWaitOperationTask.Step20PercentPerformAsync();

            PrintData print = GeneralLogic.CreatePrintData(group.Comp);

            // Each tuple pairs a lookup key with the option list it is resolved against. All the
            // CTLOB keys share xmlSWCTLOBOptions. updateChannel is passed on so the style builder
            // can report its own progress.
            RenveFenStyleList renveFenStyleList =
                await
                    RenveFenStyleListLogic.CreateRenveFenStyleListAsync(db, group.GroupId, columns, rows, updateChannel: updateChannel,
                        ("OpCoLevel.Id", xmlSWCalcOptions.AsEnumerable()), ("CTLOpCoLevel.Id", xmlSWCTLOptions.AsEnumerable()),
                        (SWCalcOption, xmlSWCalcOptions.AsEnumerable()), (SWCTLOption, xmlSWCTLOptions.AsEnumerable()), (SWCTLOBOption, xmlSWCTLOBOptions.AsEnumerable()),
                        (SWCTLOBTaxType, xmlSWCTLOBOptions.AsEnumerable()), (SWCTLOBCTLType, xmlSWCTLOBOptions.AsEnumerable()), (SWCTLOBCategory, xmlSWCTLOBOptions.AsEnumerable()),
                        (SWCTLOBTaxAccount, xmlSWCTLOBOptions.AsEnumerable()), (SWCTLOBReason, xmlSWCTLOBOptions.AsEnumerable()), (SWCTLOBIncomeSource, xmlSWCTLOBOptions.AsEnumerable()),
                        (SWCTLOBLiabilitySource, xmlSWCTLOBOptions.AsEnumerable()), (SWCTLOBFilingMethod, xmlSWCTLOBOptions.AsEnumerable()));
            await measuredWaitOperationTask.Step20PercentPerformAsync();

            // RightsDisplayMode is 2 when the user has rights across groups, 0 when they have only
            // this group's right, and 1 when they have neither.
            GridResult result = new GridResult
            {
                TaxYears = taxeYears,
                TaxYearNames = taxYearNamesString,
                TenantCode = tenant.TenantCode,
                TaxPeriod = taxPeriodDesc,
                RightsDisplayMode = inheritOverrideRights ? 2 : hasRight ? 0 : 1,
                CalcType = state,
                CalcTypeEnum = calcTypeEnumValue,
                HasCalcCol = hasCalcCol,
                MainComanyHasCalcCol = mainCompanyHasCalcCol,
                UsesCalcCol = usesCalcCol,
                UsesCTLCol = usesCTLCol,
                UsesCTLOBCol = usesCTLOBCol,
                CTLType = ctlTypeEnumValue,
                HasCTLCol = hasCTLCol,
                CTLOBType = ctlobTypeEnumValue,
                HasCTLOBCol = hasCTLOBCol,
                CompanyHasTemplate = mainCompanyHasTemplate,
                HasAnyCompanyTemplate = hasAnyCompanyTemplate,
                TemplateCategory = group.TemplateCategory,
                ConnectionInfo = generalCalcOptions.ConnectionInfo,
                Website = generalCalcOptions.WebsiteAssistanceLink,
                FriendlyErrorMessages = generalCalcOptions.FriendlyErrorMessages,
                ActionMessage = generalCalcOptions.ActionMessage,
                GeneralCalcOptions = generalCalcOptions,
                SheetName = "Group",
                SelectedCols = selectedCols,
                ColumnData = columnList,
                RowData = rowList,
                PrintData = print,
                RenveFenStyleData = renveFenStyleList
            };
            await measuredWaitOperationTask.Step30PercentPerformAsync();

            return result;
        }

        #endregion

        #region Misc Methods

        /// <summary>
        /// Stored DataColumn entries come first, each read from ID, ColIndex and the Width,
        /// LockState, HiddenState and TaxYearTemplateId values under Data. After them come one
        /// column per GridColumn member, then the GroupGridColumnGroup entries, then "Name".
        /// </summary>
        private static ColumnList CreateColumnList(XmlList xmlColumns)
        {
            ColumnList columnList = new ColumnList();

            // With no DataColumn elements, only the enum-based entries are produced.
            if (xmlColumns.XmlData().Xml.Elements("DataColumn").Any())
                foreach (var col in xmlColumns.XmlData().Xml.Elements("DataColumn"))
                    columnList.Add(GridDataEntry.CreateColumn(col["ID"].Value, col["ColIndex"].AsInt,
                        col["Data"]["Width"].AsInt, col["Data"]["LockState"].AsInt, col["Data"]["HiddenState"].AsInt, col["Data"]["TaxYearTemplateId"].AsInt));

            foreach (var value in Framework.Utils.EnumHelper.GetMembers<GridColumn>())
                columnList.Add(GridDataEntry.CreateColumn(value.Name, (int)value.Value));

            foreach (var value in Framework.Utils.EnumHelper.GetMembers<GroupGridColumnGroup>())
                columnList.Add(value.Name, (int)value.Value);

            // Adds a "Name" entry mapped to GridColumn.Name through the plain Add overload, on top
            // of the column already created for that member in the loop above.
            columnList.Add("Name", (int)GridColumn.Name);

            return columnList;
        }

        /// <summary>
        /// Stored DataRow entries come first, each reading RowType from Data as an int and casting
        /// it to GroupGridRow. After them come one row per GroupGridRow member, then one entry per
        /// GroupGridRowGroup member.
        /// </summary>
        private static RowList CreateRowList(XmlList xmlRows)
        {
            RowList rowList = new RowList();

            // With no DataRow elements, the row list holds only the enum-based entries.
            if (xmlRows.XmlData().Xml.Elements("DataRow").Any())
                foreach (var row in xmlRows.XmlData().Xml.Elements("DataRow"))
                    rowList.Add(GridDataEntry.CreateRow(row["ID"].Value,
                        (GroupGridRow)row["Data"]["RowType"].AsInt, row["ParentID"].Value,
                        row["RowIndex"].AsInt, row["Data"]["Height"].AsInt));

            foreach (var value in Framework.Utils.EnumHelper.GetMembers<GroupGridRow>())
                rowList.Add(GridDataEntry.CreateRow(value.Name, (int)value.Value));

            foreach (var value in Framework.Utils.EnumHelper.GetMembers<GroupGridRowGroup>())
                rowList.Add(value.Name, (int)value.Value);

            return rowList;
        }

        #endregion
    }
}
