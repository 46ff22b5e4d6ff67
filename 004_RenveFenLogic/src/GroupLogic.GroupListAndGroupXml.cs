using DevExpress.Data.XtraReports.Wizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Utilities;
using DevExpress.Data;
using System.Threading.Tasks;
using RenveFen.Data.Grid;
using RenveFen.Tracer;
using Group = RenveFen.Framework.Model.Entities.Group;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        private static Tracer.Serilog.Adapters.LoggerAdapter TraceObj = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GroupLogic));

        /// <summary>
        /// Returns the XML data for the entire Group list.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<string> GetGroupListXML(IRenveFenDbContext db)
        {
            TraceObj.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            try
            {
                List<Group> GroupList = await DatabaseSelector.SelectAllGroupsExceptCBC(db);

                //Initialize the XML
                XmlList x = new XmlList("gl");

                foreach (Group g in GroupList)
                {
                    RenveFen.Data.Group g2 = InitHelper.CopyFrom(new RenveFen.Data.Group(), g);
                    x.Add(g2);
                }

                string s = x.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), s);
                return s;
            }
            catch (Exception e)
            {
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), e);
                throw;
            }
        }

        /// <summary>
        /// Returns the company-group links as a "gl" list of CompanyGroups, which the tax year
        /// managers use to filter their companies by group.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<string> GetRelatedGroupListObject(IRenveFenDbContext db)
        {
            TraceObj.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            try
            {
                List<CompanyGroup> companyGroups = await DatabaseSelector.SelectAllCompanyGroups(db);

                XmlList x = new XmlList("gl");

                foreach (CompanyGroup cg in companyGroups)
                {
                    // The tax year managers match these entries on ID against group IDs (their
                    // group filter and isGroupIDUsed), so ID carries the group's ID here.
                    var link = new RenveFen.Data.CompanyGroups().CopyFrom(cg);
                    link.ID = cg.GroupID;
                    x.Add(link);
                }

                string s = x.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), s);
                return s;
            }
            catch (Exception e)
            {
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), e);
                throw;
            }
        }

        /// <summary>
        /// Returns the XML data for Group Info.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<string> GetGroupXML(IRenveFenDbContext db)
        {
            TraceObj.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            try
            {
                var (u, x) = await CreateGroupXML(db);

                XmlList rtn = new XmlList("u");
                rtn.Add(u);
                rtn.Add(x);

                //Return the XML
                string s = rtn.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), s);
                return s;
            }
            catch (Exception e)
            {
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), e);
                throw;
            }
        }

        /// <summary>
        /// Returns the XML data for Group Info sorted in detail by DISBS period based on the provided date parameters.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="groupID"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="showSplit"></param>
        /// <param name="showDetail"></param>
        /// <param name="disbsType"></param>
        /// <param name="currentUserID"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from GroupLogic.DivisionAndGroupXmlGetters.cs
        public static async Task<string> GetGroupDISBSXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, bool showSplit, bool showDetail, DISBSType disbsType, int currentUserID)
        {
            TraceObj.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
            try
            {
                var (u, x) = await CreateGroupDISBSXML(db, groupID, startDate, endDate, showSplit, showDetail, disbsType, currentUserID);

                XmlList rtn = new XmlList("u");
                rtn.Add(u);
                rtn.Add(x);

                //Return the XML
                string s = rtn.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), s);
                return s;
            }
            catch (Exception e)
            {
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "1"), e);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the same nested type is built from GroupLogic.CombinedTableHelpers.cs (this one holds CalculationGroupRTC/CalculationItemRTC/CountryByCountryReportCalculationHeader, which exist nowhere)
        public class CompanyGroupRTCData
        {
            public Company Company { get; set; }
            public List<Group> Groups { get; set; }
            public TaxPeriod TaxPeriod { get; set; }
            public CalcHeader CalcHeader { get; set; }
            public bool IsDesignatedEntity { get; set; }
            public List<IncomeCategory> CICs { get; set; }
            public RTCHeader RTC { get; set; }
            public List<CalculationGroupRTC> RTCCalcGroups { get; set; }
            public List<CalculationItemRTC> RTCCalcItems { get; set; }
            public List<RTCItem> RTCItems { get; set; }
            public CountryByCountryReportCalculationHeader CBC { get; set; }
            public bool CalcCreatedAfterVersion180 { get; set; }
        }
#endif

#if NOT_YET_COMPILING // another model: its CompanyGroupRTCData (CalculationGroupRTC, CalculationItemRTC, CountryByCountryReportCalculationHeader) exists nowhere; the other copy stands in GroupLogic.ProcessGroupAndItem.cs (wrapped there too: another program)
        public static async Task<CompanyGroupRTCData> GetRTCGroupDataForCompany(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate, int? overrideLastCalcHeaderId)
        {
            TraceObj.TraceEnter(new Tuple<string, string>("traceLevel", "2"));
            try
            {
                CompanyGroupRTCData data = new CompanyGroupRTCData() { Company = company };

                //Retrieve the Company related to this RTC and its Groups
                data.Groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);

                //Retrieve the Tax Periods for the date range provided
                List<TaxPeriod> taxPeriods = await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange(db, company.CompanyID, startDate, endDate);

                //Load the overriding calc when one is provided
                data.CalcHeader = overrideLastCalcHeaderId.HasValue ? await DatabaseSelector.SelectCalcHeader(db, overrideLastCalcHeaderId.Value) : null;

                //Set the initial tax period that RTC calculations belong to
                if (!overrideLastCalcHeaderId.HasValue)
                    //Use the last tax period should be the only running calculation
                    data.TaxPeriod = taxPeriods.LastOrDefault() ?? new TaxPeriod();
                else
                    //Calc override provided, use the tax period that encapsulates the calc
                    data.TaxPeriod = taxPeriods.Single(x => x.Calculations.Any(c => c.CalcHeaderID == data.CalcHeader.Id));

                //Determine which calc this RTC belongs to from the provided TaxPeriod
                if (data.CalcHeader == null)
                {
                    data.CalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, data.TaxPeriod.TaxPeriodID);
                }

                data.IsDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, company.CompanyID);

                //Determine if an RTC calculation can be locked in (those calculations generated after v1.8 are locked in upon creation).
                data.CalcCreatedAfterVersion180 = Global.VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, data.CalcHeader, 180);

                //Load related entities to calculation such as the CICs
                data.CICs = FetchHelper.SelectIncomeCategoriesByCalculation(db, data.CalcHeader.Id);

                //Load actual RTC
                data.RTC = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, data.CalcHeader.Id);

                data.RTCCalcGroups = FetchHelper.SelectCalculationGroupsRTCByHeader(db, data.RTC.RTCHeaderID);
                data.RTCCalcItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, data.RTC.RTCHeaderID);
                data.RTCItems = db.RTCItem.Where(x => x.RTCHeaderID == data.RTC.RTCHeaderID).ToList();

                data.CBC = DatabaseSelector.SelectCBCByTaxPeriod(db, data.TaxPeriod.TaxPeriodID);

                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "2"), data);
                return data;
            }
            catch (Exception e)
            {
                TraceObj.TraceLeave(new Tuple<string, string>("traceLevel", "2"), e);
                throw;
            }
        }
#endif
    }
}
