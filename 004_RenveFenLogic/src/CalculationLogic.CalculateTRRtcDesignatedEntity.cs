/*
 * Runs the group-level RTC calculation for the designated entity of a tax-paying group. It loads
 * the RTC header for the given tax year and proceeds only when that header has a nonzero creator.
 * It then resolves the company's tax-payer group and requires this company to be the group's
 * designated entity. It also requires each active member to have a tax year with the same end
 * date. Next it builds a combined RTC across the group members and reads capital expenditure
 * utilised and gross sales for each positioned column. Those per-column figures go to
 * DoDesignatedEntityRtcCalc, together with selectors that map row numbers to income calc items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Security;
using System.Transactions;
using AutoMapper;
using DevExpress.Utils.About;
using DevExpress.XtraEditors;
using Microsoft.AspNet.SignalR;
using RenveFen.Core;
using RenveFen.Data;
using RenveFen.Data.Enums;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Custom.Abstract;
using RenveFen.Framework.Model.Factories;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.UI.Cookie;
using RenveFen.Framework.UI.Infrastructure.NoteProtection;
using RenveFen.Logic.Controllers.CalcHelpers;
using RenveFen.Logic.Custom;
using RenveFen.Logic.Models;
using RenveFen.Logic.Notification;
using RenveFen.Logic.Reporting;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using static RenveFen.Logic.Constants;
using static RenveFen.Logic.CrlHelpers;
using static RenveFen.Logic.LockService;
using static RenveFen.Logic.DocumentHandler;
using static RenveFen.Logic.Reporting.CalcItemKeys;
using static RenveFen.Logic.Pln.PlnHelper;
using static RenveFen.Logic.Pln.PlnMasterData;
using static RenveFen.Utilities.MiscUtil;
using static RenveFen.Logic.Dpxb.C15T06.PxC14;
using static RenveFen.Logic.Dpxb.C15T06.PxC15;
using static RenveFen.Logic.Dpxb.C15T06.PxC32;
using static RenveFen.Logic.Dpxb.C15T06.PxMk;
using static RenveFen.Logic.Dpxb.C15T06.PxD;
using static RenveFen.Logic.Dpxb.C15T06.PxB5;
using static RenveFen.Logic.Dpxb.C15T06.PxC17;
using static RenveFen.Logic.Pln.DocumentGenerator;
using static RenveFen.Logic.Dpxb.C15T06.PxC16;
using static RenveFen.Logic.Dpxb.C15T06.PxC19;
using static RenveFen.Logic.Dpxb.C15T06.PxC20;
using static RenveFen.Logic.Dpxb.C15T06.PxMe;
using static RenveFen.Logic.Dpxb.C15T06.PxC31;
using static RenveFen.Logic.Dpxb.C15T06.PxC23;
using static RenveFen.Logic.Dpxb.C15T06.PxE;
using static RenveFen.Logic.Dpxb.C15T06.PxC22;
using static RenveFen.Logic.Dpxb.C15T06.PxReplacementQSich;
using static RenveFen.Logic.Dpxb.C15T06.PxMePoption;
using static RenveFen.Logic.Dpxb.C15T06.LNCGN;
using static RenveFen.Logic.Dpxb.C15T06.PA;
using static RenveFen.Logic.Dpxb.C15T06.PIP;
using static RenveFen.Logic.Dpxb.C15T06.PMLAKU;
using static RenveFen.Logic.Dpxb.C15T06.PC5;
using static RenveFen.Logic.Dpxb.C15T06.PC9;
using static RenveFen.Logic.Dpxb.C15T06.POwn;
using static RenveFen.Logic.Dpxb.C15T06.LNI;
using RenveFen.Framework.Model.Helpers;
using RenveFen.Framework.UI.Infrastructure;
using static RenveFen.Logic.Dpxb.C15T06.NPP;
using DevExpress.Utils.DragDrop;
using DevExpress.XtraPrinting;
using RenveFen.Framework.UI.Property;
using RenveFen.Logic.Asset;
using RenveFen.Logic.Pln.MemorandumBusiness;
using RenveFen.Framework.UI.Properties;
using RenveFen.Framework.Utilities.XBase;
using DevExpress.Office.Utils;
using System.Net.NetworkInformation;
using RenveFen.Logic.Dpxb.C11_10_13_18;
using RenveFen.Logic.Dpxb.C07;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;
using static RenveFen.Logic.Dpxb.C15T06.KPI;
using static RenveFen.Logic.Dpxb.C15T06.Item15;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Exceptions;
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.Exceptions;
using DevExpress.XtraEditors.Filtering;
using System.Net.Http;
using System.Net.Http.Json;
using System.Web.UI;


using Newtonsoft.Json;
using System.Linq.Expressions;
using RenveFen.Logic.Dpxb.C15T06;
using RenveFen.Logic.Dpxb.TrCommon;
using RenveFen.Utilities.Json;
using RenveFen.Logic.Dpxb.C15T03;
using RenveFen.Logic.Dpxb.C15T03_03;
using RenveFen.Logic.Dpxb.C15T03_08;
using RenveFen.Logic.Dpxb.C15T08;
using RenveFen.Logic.Dpxb.C15T08_07;
using RenveFen.Logic.Dpxb.C16T02_03;
using RenveFen.Logic.Dpxb.C16T13;
using RenveFen.Logic.Dpxb.C16T17;
using RenveFen.Logic.Dpxb.C17;
using RenveFen.Logic.Dpxb.C11_10_13_18.C11;
using RenveFen.Framework.Model.UnitOfWork;
using DevExpress.Data.MongoDB;
using static RenveFen.Logic.Dpxb.C15T06.GenericInfoReader;
using static RenveFen.Logic.Dpxb.TrCommon.C16_C17_Helper;
using static RenveFen.Logic.UncertainTaxPositionHelper;
using static RenveFen.Logic.GroupLogic;
using static RenveFen.Logic.RTCHelper;
using static RenveFen.Logic.AmendmentDpxb;
using static RenveFen.Logic.Reporting.TrialBalanceHandler;

namespace RenveFen.Logic
{
    /// <summary>
    /// This class contains main calculation methods (from RTC).
    /// </summary>
    /// <remarks>
    /// For the sake of organization, place:
    /// - reusable calculation methods in this class;
    /// - form-specific calculation methods into separate classes in Controllers namespace and have the corresponding form controller link to it.
    /// </remarks>
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Shared by the partial class; this method uses it for enter and leave tracing at trace
        /// level "1".
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalculationLogic));

        /// <summary>
        /// Throws InvalidOperationException when the calling company is not the designated entity
        /// or a member lacks a matching tax period; Single calls below also throw on missing or
        /// duplicate data.
        /// </summary>
        public static async Task CalculateTRRtcDesignatedEntity(IRenveFenDbContext db, int taxYearId, LockInfo lockInfo)
        {
            logger.TraceEnter(parameters: TraceParamUtil.New("traceLevel", "1"));

            // A CreatedByUserID of 0 skips the whole calculation, so the method only writes its
            // enter and leave traces.
            var ourRtcHeader = DatabaseSelector.TrackTRRTCHeaderByTRYear(db, taxYearId);
            if (ourRtcHeader.CreatedByUserID != 0)
            {
                var calculation = DatabaseSelector.SelectTRYear(db, taxYearId);
                // Group is eagerly included so IsTaxPayer can be read on each membership; Single
                // throws if the year's CompanyID matches no company.
                var thisCompany = db.Company
                    .Include(company => company.CompanyGroup.Select(x => x.Group))
                    .Single(x => x.CompanyID == calculation.CompanyID);
                // Single requires membership in exactly one tax-payer group; zero or several such
                // groups throw.
                var groupId = thisCompany.CompanyGroup.Single(x => x.Group.IsTaxPayer).GroupID;
                // Loads the group with its member companies so the member list and
                // DesignatedEntityCompanyID come from one query.
                var targetGroup = db.Group
                    .Include(x => x.CompanyGroup.Select(y => y.Company))
                    .Single(x => x.GroupID == groupId);
                // Inactive companies are excluded here, so they are not checked for a matching tax
                // period below.
                var companies = targetGroup.CompanyGroup
                    .Select(x => x.Company)
                    .Where(x => x.Active)
                    .ToList();

                if (targetGroup.DesignatedEntityCompanyID != thisCompany.CompanyID)
                {
                    throw new InvalidOperationException("This division is not the designated entity.");
                }

                var companyIncomeCategoryCache = new CompanyIncomeCategoryCache(db);
                var targetIncomeCategories = FetchHelper.SelectIncomeCategoriesByTRRTCHeader(db, ourRtcHeader.TRRTCHeaderID);

                var matchingTaxPeriodRtcHeaders = new List<TRRTCHeader>();
                var noMatchingTaxPeriodCompanyNames = new List<string>();
                // Missing periods are collected by company name instead of failing at the first
                // one, so a single error can list every affected company.
                foreach (var company in companies)
                {
                    // A period matches only by identical EndDate; SingleOrDefault throws if a
                    // company has more than one tax year ending that day.
                    var trYear = db.TRYear.SingleOrDefault(x => x.CompanyID == company.CompanyID && x.EndDate == calculation.EndDate);
                    if (trYear == null)
                    {
                        noMatchingTaxPeriodCompanyNames.Add(company.CompanyName);
                        continue;
                    }

                    // A company with a matching tax year but no RTC header is not treated as an
                    // error; it is just not added.
                    var trRtcHeader = db.TRRTCHeader.Include(x => x.TRYear).SingleOrDefault(x => x.TRYearID == trYear.TRYearID);
                    if (trRtcHeader != null)
                    {
                        matchingTaxPeriodRtcHeaders.Add(trRtcHeader);
                    }
                }

                if (noMatchingTaxPeriodCompanyNames.Any())
                {
                    // For example, two companies named A and B without a matching year give "No
                    // matching tax period for company/companies A, B".
                    throw new InvalidOperationException($"No matching tax period for company/companies {string.Join(", ", noMatchingTaxPeriodCompanyNames)}");
                }

                // This list comes straight from CompanyGroup without the Active filter, so the
                // combined RTC spans every group member; only the first report alternative is
                // used, and First throws if there is none.
                var rtcTable = await GetCombinedTRRtc(db, lockInfo, calculation, targetGroup.CompanyGroup.Select(x => x.Company).ToList());
                var combinedRtc = rtcTable.Report.Alternatives.First().Value;

                // Rows are picked by position: child 5 of the RTC_K group is read as capex
                // utilised, and child 3 of the RTC_J group as gross sales.
                var rtcKGroup = combinedRtc.GetSection("RTC_K").GetChild("RTC_K");
                var rtcKCapexUtilisedCalcItem = rtcKGroup.GetChild(5);

                var rtcJGroup = combinedRtc.GetSection("RTC_J").GetChild("RTC_J");
                var rtcJGrossSalesCalcItem = rtcJGroup.GetChild(3);

                // The RTC_K column set drives both reads, so its column identifiers are also the
                // keys used against the RTC_J item.
                var unifiedColumnGroups = rtcKGroup.ColumnGroups;

                // A column is kept only when its "position" property is an int of at least 0; a
                // missing, non-int or negative position drops it.
                var workingColumns = unifiedColumnGroups.Columns
                    .Where(x => x.GetProperty("position") is int position && position >= 0)
                    .ToList();

                // One record per working column; a value that cannot be read as a number becomes
                // 0. For example, capex 1200 with no gross sales gives CapexUtilised 1200 and
                // GrossSales 0. numberValue is reused as the out variable for both reads.
                var sourceCalcItems = workingColumns
                    .Select(column => new RoyaltyAdjustmentCalcData
                    {
                        Column = column,
                        CapexUtilised = rtcKCapexUtilisedCalcItem.TryGetNumericValue(column.Identifier, out int numberValue) ? numberValue : 0,
                        GrossSales = rtcJGrossSalesCalcItem.TryGetNumericValue(column.Identifier, out numberValue) ? numberValue : 0,
                    })
                    .ToList();

                // Both selectors are identical: Item1 37 maps to category "II" chargeable income,
                // 42 to category "I" chargeable income, and any other value indexes category "I"
                // IncomeCalcItems. For example, Item1 5 gives IncomeCalcItems[5]. The two
                // callbacks do nothing, and a fresh TRRTCItem cache is created for this run.
                await DoDesignatedEntityRtcCalc(
                    db, 
                    ourRtcHeader.TRRTCHeaderID, 
                    sourceCalcItems, 
                    x => x.Item1 == 37 ? rtcTable.IncomeCategories["II"].ChargeableIncomeCalcItem : (x.Item1 == 42 ? rtcTable.IncomeCategories["I"].ChargeableIncomeCalcItem : rtcTable.IncomeCategories["I"].IncomeCalcItems[x.Item1]), 
                    x => x.Item1 == 37 ? rtcTable.IncomeCategories["II"].ChargeableIncomeCalcItem : (x.Item1 == 42 ? rtcTable.IncomeCategories["I"].ChargeableIncomeCalcItem : rtcTable.IncomeCategories["I"].IncomeCalcItems[x.Item1]), 
                    () => Task.CompletedTask, 
                    () => Task.CompletedTask,
                    new CalcItemCache<TRRTCItem>(db)
                    );
            }

            // Also reached when the calculation was skipped, but not when any step above throws.
            logger.TraceLeave(parameters: TraceParamUtil.New("traceLevel", "1"));
        }



    }
}
