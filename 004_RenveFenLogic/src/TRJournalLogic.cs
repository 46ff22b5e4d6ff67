using AutoMapper;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.XPath;
using Z.EntityFramework.Plus;
using RenveFen.Utilities;
using AutoMapper.QueryableExtensions;
using System.Diagnostics;
#if !NO_TRACER
using Serilog;
#endif
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using Company = RenveFen.Framework.Model.Entities.Company;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Lock = RenveFen.Framework.Model.Entities.Lock;

namespace RenveFen.Logic
{
    public static partial class TRJournalLogic
    {
        public static async Task UpdateDTCEditorDescription(RenveFen.Framework.Model.IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
        {
#if !NO_TRACER
            Stopwatch sw = Stopwatch.StartNew();
            var _arguments = new string[] { "db", "currentItemID", "newValue", "lockInfo" };
            var _argumentValues = new object[] { db, currentItemID, newValue, lockInfo };
#endif
            await db.CompanyJournals.Where(x => x.ID == currentItemID).UpdateAsync(x =>
            {
                x.Description = newValue;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
#if !NO_TRACER
            sw.Stop();
            Tracer.Serilog.Tracer.WriteLog(Log.ForContext(db.GetType()),
                nameof(TRJournalLogic), nameof(UpdateDTCEditorDescription), sw,
                "", "", "", _arguments, _argumentValues);
#endif
        }

        public static async Task UpdateDTCEditorCRJournal(RenveFen.Framework.Model.IRenveFenDbContext db, long currentItemID, long currentTRDTItemID, string newValue, LockInfo lockInfo)
        {
#if !NO_TRACER
            Stopwatch sw = Stopwatch.StartNew();
            var _arguments = new string[] { "db", "currentItemID", "currentTRDTItemID", "newValue", "lockInfo" };
            var _argumentValues = new object[] { db, currentItemID, currentTRDTItemID, newValue, lockInfo };
#endif
            await db.CompanyJournals.Where(x => x.ID == currentItemID).UpdateAsync(x =>
            {
                x.CRDisplayText = newValue;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
            await db.TRDTCHistorys.Where(x => x.ID == currentTRDTItemID).UpdateAsync(x =>
            {
                x.Journal = newValue;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
#if !NO_TRACER
            sw.Stop();
            Tracer.Serilog.Tracer.WriteLog(Log.ForContext(db.GetType()),
                nameof(TRJournalLogic), nameof(UpdateDTCEditorCRJournal), sw,
                "", "", "", _arguments, _argumentValues);
#endif
        }

        private static async Task<GridResult> CreateDTJournalEditorXML(RenveFen.Framework.Model.IRenveFenDbContext db,
            int trYearID, long itemID, LockInfo lockInfo, string[] roles)
        {
#if !NO_TRACER
            Stopwatch sw = Stopwatch.StartNew();
            var _arguments = new string[] { "db", "trYearID", "itemID", "lockInfo", "roles" };
            var _argumentValues = new object[] { db, trYearID, itemID, lockInfo, roles };
#endif
            TRYear trYear = await db.TRYears.FindAsync(trYearID);
            var currentCalc = await db.GetCurrentCalculation();
            Company company = await db.Companies.FindAsync(currentCalc.CompanyID);
            List<Group> groups = await db.Groups.AsNoTracking().ToListAsync();
            CalculationState calcState = await db.GetLastCalcState();
            CalculationItem calcItem = await db.CalculationItems.FindAsync(currentCalc.CurrentCalcItemID);
            List<CompanyJournal> allJournals = await db.CompanyJournals.Where(x => x.CompanyID == currentCalc.CompanyID && x.FilingRequirements == calcItem.FilingRequirements && x.Year == calcItem.Year).ToListAsync();
            List<TRJournalItem> trjis = await db.TRJournalItems.Where(x => x.TRYearID == trYearID).ToListAsync();

            Currency fc;
            Currency uc;
            bool isView = RenveFen.Framework.RightsChecker.RoleHasRight(roles, RenveFen.Framework.Model.Right.View);
            bool isModify = RenveFen.Framework.RightsChecker.RoleHasRight(roles, RenveFen.Framework.Model.Right.Modify);
            Lock @lock = await db.LockGetCalc(false);
            User user = await db.Users.FindAsync(lockInfo.UserID);
            var ct = RenveFen.Framework.Model.CalcType.IncomeTax.TaxProformaType;
            var refined_ct = RenveFen.Framework.Model.CalcType.RefinedTCC.TaxProformaType;
            var iPlus_ct = RenveFen.Framework.Model.CalcType.IncomePlus.TaxProformaType;
            var ruct_ct = company.CompanyType == CompanyType.DTC ? RenveFen.Framework.Model.CalcType.DTCIncomeTax : RenveFen.Framework.Model.CalcType.RUTCC;
            currentCalc.CalcItem.CalcHeader.TaxProforma.Create(ct);
            currentCalc.CalcItem.CalcHeader.TaxProforma.Create(refined_ct);
            currentCalc.CalcItem.CalcHeader.TaxProforma.Create(iPlus_ct);
            currentCalc.CalcItem.CalcHeader.TaxProforma.Create(ruct_ct);
            if (isView == false)
            {
                if (isModify == false)
                {
                    ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.Old;
                    refined_ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.Old;
                    iPlus_ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.Old;
                    ruct_ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.Old;
                }
                else
                {
                    ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.New;
                    refined_ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.New;
                    iPlus_ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.New;
                    ruct_ct.IncomeTaxType = RenveFen.Framework.Model.IncomeTaxType.New;
                }
            }
            Data.CalcType calcType = new Data.CalcType(ct);
            Data.CalcType refinedCalcType = new Data.CalcType(refined_ct);
            Data.CalcType iPlusCalcType = new Data.CalcType(iPlus_ct);
            Data.CalcType ruCalcType = new Data.CalcType(ruct_ct);
            Data.Lock trLock = new Data.Lock(@lock, trYear.Year, trYear.Filed);

            RenveFen.Data.Currency calcFC = calcItem.FunctionalCurrency;
            RenveFen.Data.Currency calcUC = calcItem.UnderlyingCurrency;
            XmlList fcUCValues = CurrencyHelper.GetFCUCValues(db, calcItem, calcFC, calcUC);
            if (calcFC.ID != RenveFen.Framework.Model.Currency.USDollar.ID)
            {
                fc = CurrencyHelper.GetCalculationCurrencyWithModifiedExchangeRate(db, calcItem.UseLockForCalculations, lockInfo, calcItem, calcFC, calcItem.Year);
            }
            else
            {
                fc = calcFC;
            }
            if (calcUC.ID != RenveFen.Framework.Model.Currency.USDollar.ID)
            {
                uc = CurrencyHelper.GetCalculationCurrencyWithModifiedExchangeRate(db, calcItem.UseLockForCalculations, lockInfo, calcItem, calcUC, calcItem.Year);
            }
            else
            {
                uc = calcUC;
            }

            Data.CalculationItem calculationItem = new Data.CalculationItem(db, currentCalc.CurrentCalcItemID, true, false);

            CellValueGroupList cellValues = new CellValueGroupList();
            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            PrintData printData = new PrintData();
            if (isView || isModify)
            {
                await CurrencyHelper.UpdateCalcCurrenciesIfNecessary(db, true, lockInfo, calcItem);

                await CopyAndEdits(db, currentCalc, calcState, company, groups, calcItem, calcItem, allJournals, trjis, itemID, lockInfo, isView, isModify, user, calcType,
                    refinedCalcType, iPlusCalcType, ruCalcType, fc, uc, calcFC, calcUC, calculationItem, fcUCValues, cellValues, columns, rows, printData);
            }
            else
            {
                await db.SaveChangesAsync();
            }
#if !NO_TRACER
            sw.Stop();
            Tracer.Serilog.Tracer.WriteLog(Log.ForContext(db.GetType()),
                nameof(TRJournalLogic), nameof(CreateDTJournalEditorXML), sw,
                "", "", "", _arguments, _argumentValues);
#endif
            return GridHelper.Create2DGrid(itemID, "TRJournalGrid2D", cellValues, columns, rows, null, 0, 0, 0, 1, "", printData, true, false, false, false, null);

        }

        public static async Task<string> GetDTCEditorXML(RenveFen.Framework.Model.IRenveFenDbContext db, int trYearID, long itemID, LockInfo lockInfo, string[] roles)
        {
#if !NO_TRACER
            Stopwatch sw = Stopwatch.StartNew();
            var _arguments = new string[] { "db", "trYearID", "itemID", "lockInfo", "roles" };
            var _argumentValues = new object[] { db, trYearID, itemID, lockInfo, roles };
#endif
            GridResult result = await CreateDTJournalEditorXML(db, trYearID, itemID, lockInfo, roles);
            result.Params_1 = result.ToString();
            var xml = GridHelper.CreateConfigFile(false, result);
#if !NO_TRACER
            sw.Stop();
            Tracer.Serilog.Tracer.WriteLog(Log.ForContext(db.GetType()),
                nameof(TRJournalLogic), nameof(GetDTCEditorXML), sw,
                "", "", "", _arguments, _argumentValues);
#endif
            return xml.FirstChild.InnerXml;
        }

        internal static async Task<GridResult> CreateViewerXML(RenveFen.Framework.Model.IRenveFenDbContext db, Services.IServerVersionInfoService serverVersionInfoService, int trYearID, bool showFC, LockInfo lockInfo)
        {
#if !NO_TRACER
            Stopwatch sw = Stopwatch.StartNew();
            var _arguments = new string[] { "db", "serverVersionInfoService", "trYearID", "showFC", "lockInfo" };
            var _argumentValues = new object[] { db, serverVersionInfoService, trYearID, showFC, lockInfo };
#endif
            string parentRoleResult = await SecurityLogic.GetParentRole(db, lockInfo.UserID);
            bool limited = (parentRoleResult == SecurityLogic.ROLE_TAXSOFT_ADMIN);

            TRYear trYear = await db.TRYears.FindAsync(trYearID);
            Data.CurrentCalculation currentCalc = await db.GetCurrentCalculation();
            Company company = await db.Companies.FindAsync(currentCalc.CompanyID);
            CalcHeader calcHeader = await db.CalcHeaders.FindAsync(currentCalc.CurrentCalcItem.CalcHeaderID);
            CalculationItem calcItem = await db.CalculationItems.FindAsync(currentCalc.CurrentCalcItemID);
            bool isViewer = currentCalc.CurrentCalcItem.IsViewer;
            List<Group> groups = await db.Groups.AsNoTracking().ToListAsync();
            List<CompanyJournal> allJournals = await db.CompanyJournals.Where(x => x.CompanyID == currentCalc.CompanyID && x.FilingRequirements == calcItem.FilingRequirements && x.Year == calcItem.Year).ToListAsync();
            IEnumerable<JournalGrouping> current = db.Query<JournalGrouping>().Where(x => x.JournalType == "Current tax expense");
            List<TRJournalItem> trjis = await db.TRJournalItems.Where(x => x.TRYearID == trYear.ID).ToListAsync();

            Lock @lock = await db.LockGetCalc(false);
            Data.CalcType calcType = await db.CalcTypeGetByProformaType(RenveFen.Framework.Model.CalcType.IncomeTax.TaxProformaType);

            Data.Lock trLock = new Data.Lock(@lock, trYear.Year, trYear.Filed);
            Data.Currency calcFC = new Data.Currency(db, calcItem.FunctionalCurrencyID);
            Data.Currency calcUC = new Data.Currency(db, calcItem.UnderlyingCurrencyID);
            XmlList fcUCValues = CurrencyHelper.GetFCUCValues(db, calcItem, calcFC, calcUC);

            StringBuilder xml = new StringBuilder();
            CellValueGroupList cellValues = new CellValueGroupList();
            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            PrintData printData = new PrintData();
            await CopyAndEdits(db, serverVersionInfoService, trYear, currentCalc, company, groups, current, calcHeader, calcItem, allJournals, trjis, isViewer, limited, trLock, calcType, calcFC, calcUC, showFC, xml, fcUCValues, cellValues, columns, rows, printData);
            GridResult gridResult = GridHelper.Create2DGrid(trYear.ID, GridHelper.TR_JOURNAL_VIEWER_ID, cellValues, columns, rows, null, 0, 0, 0, 1, "", printData, true, false, false, false, null);
#if !NO_TRACER
            sw.Stop();
            Tracer.Serilog.Tracer.WriteLog(Log.ForContext(db.GetType()),
                nameof(TRJournalLogic), nameof(CreateViewerXML), sw,
                "", "", "", _arguments, _argumentValues);
#endif
            return gridResult;
        }

        public static async Task<string> GetViewerXML(RenveFen.Framework.Model.IRenveFenDbContext db, Services.IServerVersionInfoService serverVersionInfoService, int trYearID, bool showFC, LockInfo lockInfo)
        {
#if !NO_TRACER
            Stopwatch sw = Stopwatch.StartNew();
            var _arguments = new string[] { "db", "serverVersionInfoService", "trYearID", "showFC", "lockInfo" };
            var _argumentValues = new object[] { db, serverVersionInfoService, trYearID, showFC, lockInfo };
#endif
            GridResult result = await CreateViewerXML(db, serverVersionInfoService, trYearID, showFC, lockInfo);
            result.Params_1 = result.ToString();
            XmlNode xmlNode = GridHelper.CreateConfigFile(true, result);
#if !NO_TRACER
            sw.Stop();
            Tracer.Serilog.Tracer.WriteLog(Log.ForContext(db.GetType()),
                nameof(TRJournalLogic), nameof(GetViewerXML), sw,
                "", "", "", _arguments, _argumentValues);
#endif
            return xmlNode.FirstChild.InnerXml;
        }
    }
}
