using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Wraps the group data and its grid under one "u" root and returns it as a single
        /// unformatted string, so the screen gets both in one response.
        /// </summary>
        public static async Task<string> GetCombinedCTLXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
        {
            (XmlList group, Data.Grid.Grid grid) = await CreateCombinedCTLXML(db, groupID, taxPeriodID, currentUserID);

            XmlList result = new("u");
            result.Add(group);
            result.Add(grid);
            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Same "u" wrapper as the current tax view, but the first child is the LocalData part of
        /// the result rather than a group list.
        /// </summary>
#if NOT_YET_COMPILING // waits on CreateCombinedRTCXML (GroupLogic.CreateCombinedRTCXML.cs, listed out: it passes no consolidateCapex and uses AddColumn(allowFilter:)/AddRow(merge:...) of another grid API), which needs CreateCombinedRTCTable of GroupLogic.CreateCombinedRTCTable.cs (listed out: its royalty reset reads ten CompanyIncomeCategory royalty members and CompanyGroupRTCData.SelectedForSubmission, its group capex step CombinedIncomeTaxDesignatedLogic and CapexData.AvailableCapex, none of which exist); the GroupLogic.ProcessGroupAndItem.cs copy is of another program
        public static async Task<string> GetCombinedRTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
        {
            var r = await CreateCombinedRTCXML(db, groupID, taxPeriodID, currentUserID);

            XmlList result = new("u");
            result.Add(r.LocalData);
            result.Add(r.Grid);
            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }
#endif

        /// <summary>
        /// Keyed by a tax year ID rather than a tax period ID, unlike the other combined views.
        /// </summary>
#if NOT_YET_COMPILING // waits on CreateCombinedTRCTCXMLNew, whose only copy GroupLogic.CreateCombinedTRCTCXMLNew.cs (listed out) reads db.TemplateGroupBrokenDown, which exists nowhere, and calls CreateCombinedTRCTCTableNew with another signature (calculateTotalsAsRows, flags in another order) than GroupLogic.CreateCombinedTRCTCTableNew.cs's (listed out: it reads CICRate.EffectiveToDate, which exists nowhere)
        public static async Task<string> GetCombinedTRCTCXML(IRenveFenDbContext db, int groupID, int trYearID, int currentUserID)
        {
            (XmlList group, Data.Grid.Grid grid) = await CreateCombinedTRCTCXMLNew(db, groupID, trYearID, currentUserID);

            XmlList result = new("u");
            result.Add(group);
            result.Add(grid);
            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }
#endif

        public static async Task<string> GetCombinedTRRTCXML(IRenveFenDbContext db, int groupID, int trYearID, int currentUserID)
        {
            var r = await CreateCombinedTRRTCXML(db, groupID, trYearID, currentUserID);

            XmlList result = new("u");
            result.Add(r.LocalData);
            result.Add(r.Grid);
            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetCompanyGroupListXML(IRenveFenDbContext db, int companyID)
        {
            var groups = await db.SelectGroupsByCompany(companyID);

            XmlList xmlGroups = new("gl");
            foreach (var group in groups)
            {
                xmlGroups.Add(new Data.Group().CopyFrom(group));
            }
            return xmlGroups.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Holds one XML generator per list, each named after the element name it was built with.
        /// </summary>
#if OTHER_VERSION // the same nested type is built from GroupLogic.CompanyGroupDataTypes.cs
        public class CompanyGroupDDTData
        {
            public IXmlGenerator gltch;
            public IXmlGenerator gltcl;
            public IXmlGenerator gltcg;
            public IXmlGenerator gltcc;
            public IXmlGenerator gltcbc;
            public IXmlGenerator gltpt;
            public IXmlGenerator gltpl;
        }
#endif

        /// <summary>
        /// Gathers everything the group data entry screen needs for one company: tax years within
        /// the date range, the company itself, its currencies, reporting periods, the group and the
        /// country codes.
        /// </summary>
#if NOT_YET_COMPILING // another model: DDTView.TaxPeriod/Reportable*, db.SelectTaxYearsByCompanyAndDateRange/SelectReportableCalcHeader/SelectPrevReportableTaxPeriodID/SelectGroupByID/SelectCBCs, General, GetCombinedTPDDTData exist nowhere; it fills the CompanyGroupDDTData of this file (OTHER_VERSION)
        public static async Task<CompanyGroupDDTData> GetCombinedCompanyGroupDDTData(int groupId,
                                                                                     Company company,
                                                                                     IRenveFenDbContext db,
                                                                                     System.DateTime startDate,
                                                                                     System.DateTime endDate)
        {
            CompanyGroupDDTData result = new();

            XmlList gltch = new("gltch");
            List<TaxPeriod> taxPeriodList = new();
            DDTView taxPeriodView;
            CompanyGroupDDTData resulttpl;
            CompanyGroupDDTData resulttp;

            XmlList holders = new("gltcl");
            XmlList gltg = new("gltcg");
            XmlList companies = new("gltcc");
            XmlList cbc = new ("gltcbc");
            XmlList gltpl = new("gltpl");

            var years = await db.SelectTaxYearsByCompanyAndDateRange(company.CompanyID, startDate, endDate);
            var ccuys = await db.SelectCompanyCurrenciesByCompany(company.CompanyID);
            var taxPeriods = await db.SelectTaxPeriodsByCompany(company.CompanyID);

            foreach (var year in years)
            {
                gltch.Add(new Data.TaxYear().CopyFrom(year));
            }

            holders.Add(new Data.Company().CopyFrom(company));

            foreach (var ccuy in ccuys)
            {
                companies.Add(new Data.CompanyCurrency().CopyFrom(ccuy));
            }

            // Periods ending after the start date, newest first. These go into taxPeriodList ahead
            // of the ones the next loop appends, so the list keeps this descending block first.
            foreach (TaxPeriod row in from TaxPeriod row in taxPeriods
                                      where row.EndDate > startDate.Date
                                      orderby row.EndDate descending
                                      select row)
            {
                taxPeriodList.Add(row);
            }

            // Only periods ending strictly after endDate, earliest first. Each one can add entries
            // both to taxPeriodList and to the gltpl list.
            foreach (var row in from TaxPeriod row in taxPeriods
                                where row.EndDate > (endDate)
                                orderby row.EndDate ascending
                                select row)
            {
                var calcHeader = await db.SelectReportableCalcHeader(row.TaxPeriodID);

                // When the period has a reportable calc header, entries are added only for fields
                // of the matching row that carry the selected number. A period can therefore add
                // several entries or none.
                if (calcHeader != null)
                {
                    var info = (from General row1 in await db.Database
                                                             .SelectQuery<General>("select * from [dbo].[fnCalcReportableByPivot] (@TaxPeriodID, @DocPickPolicyID, @CostRecoveryDocID, @CurrentUserID)",
                                                                                   new object[] {
                                                    new System.Data.SqlClient.SqlParameter("TaxPeriodID", calcHeader.TaxPeriodID),
                                                    new System.Data.SqlClient.SqlParameter("DocPickPolicyID", calcHeader.DocPickPolicyID ?? 0),
                                                    new System.Data.SqlClient.SqlParameter("CostRecoveryDocID", calcHeader.CostRecoveryDocID ?? 0),
                                                    new System.Data.SqlClient.SqlParameter("CurrentUserID", calcHeader.Company_UserID)
                                                                                   })
                                      where row1.number == 2021.12m
                                      select row1).FirstOrDefault();

                    if (info != null)
                    foreach (var dtc in info.fields)
                    {
                        if (dtc.number == 2021.722m)
                        {
                            taxPeriodView = new();
                            taxPeriodView.TaxPeriod = new Data.TaxPeriod().CopyFrom(row);
                            // Previous reportable periods are looked up separately for the parent
                            // period and for the period itself.
                            taxPeriodView.PrevReportableParentTaxPeriodID = await db.SelectPrevReportableTaxPeriodID(row.ParentTaxPeriodID);
                            taxPeriodView.PrevReportableTaxPeriodID = await db.SelectPrevReportableTaxPeriodID(row.TaxPeriodID);
                            // The reportable IDs come from the calc header, which can belong to a
                            // different period than the row being listed.
                            taxPeriodView.ReportableParentTaxPeriodID = calcHeader.ParentTaxPeriodID;
                            taxPeriodView.ReportableTaxPeriodID = calcHeader.TaxPeriodID;

                            taxPeriodView.reportableTaxPeriodDTCValue = new Data.DTC().CopyFrom(dtc);
                            taxPeriodList.Add(taxPeriodView.TaxPeriod);
                            gltpl.Add(new Data.DDTView().CopyFrom(taxPeriodView));
                        }
                    }
                }
                else
                {
                    // With no reportable calc header, the period is still listed, but with null
                    // reportable IDs and no DTC value.
                    taxPeriodView = new();
                    taxPeriodView.TaxPeriod = new Data.TaxPeriod().CopyFrom(row);
                    taxPeriodView.PrevReportableParentTaxPeriodID = await db.SelectPrevReportableTaxPeriodID(row.ParentTaxPeriodID);
                    taxPeriodView.PrevReportableTaxPeriodID = await db.SelectPrevReportableTaxPeriodID(row.TaxPeriodID);
                    taxPeriodView.ReportableParentTaxPeriodID = null;
                    taxPeriodView.ReportableTaxPeriodID = null;
                    taxPeriodList.Add(taxPeriodView.TaxPeriod);
                    gltpl.Add(new Data.DDTView().CopyFrom(taxPeriodView));
                }
            }

            // Always exactly one group element, whatever groupId the caller passed.
            gltg.Add(new Data.Group().CopyFrom(await db.SelectGroupByID(groupId)));

            // Both helpers receive the combined taxPeriodList built above. Only gltpt from the
            // first one is copied into the result; gltpl comes from the local list.
            resulttp = await GetCombinedTPDDTData(taxPeriodList, company, db);
            resulttpl = await GetCombinedTPLDDTData(taxPeriodList, company, db);

            // The country code list is not filtered by company, so every company gets the same
            // list.
            foreach (var cbcs in await db.SelectCBCs()){
                cbc.Add(new Data.CBC().CopyFrom(cbcs));
            }

            result.gltch = gltch;
            result.gltcl = holders;
            result.gltcg = gltg;
            result.gltcc = companies;
            result.gltcbc = cbc;
            result.gltpt = resulttp.gltpt;
            // This is the list built here from the view entries, one per qualifying period or
            // field.
            result.gltpl = gltpl;
            return result;
        }
#endif
    }
}
