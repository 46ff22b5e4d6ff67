using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Common;
using RenveFen.Data;
using RenveFen.Data.Calculations;
using RenveFen.Data.Calculations.Permissions;
using RenveFen.Data.Calculations.Print;
using RenveFen.Data.Content;
using RenveFen.Data.Grid;
using RenveFen.Data.Localization;
using RenveFen.Data.Query;
using RenveFen.Data.Calculations.Dashboard;
using RenveFen.Data.Entity;
using RenveFen.Data.Reflection;
using RenveFen.Data.Report;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Decorators;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Entities.Helper;
using RenveFen.Logic.Campaigns;
using RenveFen.Logic.DataModel;
using RenveFen.Logic.Embedded;
using RenveFen.Logic.Evaluator;
using RenveFen.Logic.Reporting;
using RenveFen.Performance;
using RenveFen.Performance.Reporting;
using RenveFen.Performance.Reporting.Header;
using RenveFen.Performance.Reporting.Tables;
using RenveFen.Performance.Reporting.Tables.Columns;
using RenveFen.Performance.Reporting.Tables.Rows;
using RenveFen.Performance.Reporting.Tables.Rows.Header;
using RenveFen.Performance.Reporting._3Sixty;
using RenveFen.Performance.Reporting.A1Version2;
using RenveFen.Performance.Reporting.CorporateSummaryVersion2;
using RenveFen.Performance.Reporting.PM300;
using RenveFen.Performance.Reporting.TaxReturn;
using RenveFen.Performance.Reporting.TaxReturn.Columns;
using RenveFen.Performance.Reporting.TaxReturnComparison.Approved.Baseline;
using RenveFen.Performance.Reporting.TaxReturn.Rows;
using RenveFen.Performance.Reporting.TaxReturn.Rows.Header;
using RenveFen.Performance.Reporting.TaxReturn.Tables;
using RenveFen.Tracer;
using RenveFen.Utilities;
using RenveFen.Utilities.Dictionary;
using RenveFen.Utilities.Exceptions;
using static RenveFen.Logic.Calculations.Global.GlobalLineDictionary;
using static RenveFen.Utilities.Common;
using static RenveFen.Utilities.Strings;
using static RenveFen.Logic.DataModel.LedgerImportColumnConverter;
using RenveFen.Logic.Calculations.Dashboard;
using static RenveFen.Logic.Calculations.CustomerLogic;
using RenveFen.Performance.Reporting.DependenciesCheck.Header;
using RenveFen.Performance.Reporting.DependenciesCheck.Rows.Header;
using RenveFen.Performance.Reporting.DependenciesCheck;
using RenveFen.Framework.Model.Entities.Project;
using RenveFen.Data.Calculations.Project;
using Newtonsoft.Json.Schema;
using RenveFen.Logic.Calculations.Sprint;
using RenveFen.Logic.Calculations.Sprint.TeamProgressReport;
using RenveFen.Logic.Reporting.CustomerReporting.Printing.Generic.Header;
using HeaderElementIdentifiers = RenveFen.Logic.Reporting.CustomerReporting.Printing.Generic.Header.HeaderElementIdentifiers;
using HeaderElementMasterData = RenveFen.Logic.Reporting.CustomerReporting.Printing.Generic.Header.HeaderElementMasterData;
using RenveFen.Performance.Reporting.Generic.Footer;
using RenveFen.Data.Ledger.Digitax;
using System.Xml.Linq;
using RenveFen.Logic.Services;
using Newtonsoft.Json.Linq;
using RenveFen.Data.View;
using static RenveFen.Logic.Services.NotificationService;
using RenveFen.Framework.Serialization;
using System.Dynamic;
using RenveFen.Framework.Extensions;
using RenveFen.Performance.Reporting.SummaryWorkpaper;
using RenveFen.Data.SignalR;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// Gets the "Decimal Places for Percentages of Royalities" value
        /// </summary>
        public static async Task<int> GetPercentageDecimalPlacesForRoyalities(IRenveFenDbContext db)
        {
            ReferenceCode decimalsConst = await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", "Decimal Places for Percentages of Royalities");
            // Falls back to 2 decimal places when the reference code is missing or its Value is
            // null. A stored value that is not an integer makes int.Parse throw a FormatException.
            return int.Parse(decimalsConst?.Value ?? "2");
        }

        /// <summary>
        /// Returns the print XML for one calculation, covering only the parts flagged in
        /// calculations.
        /// </summary>
        public static async Task<string> GetPrintCalculationData(IRenveFenDbContext db, RenveFen.Logic.Services.IServerVersionInfoService serverVersionInfoService, CalculationSelection calculations, Dictionary<CalculationSelection, string> options, int calculationId, LockInfo lockInfo, string[] roles)
        {
            // An empty selection returns an empty string before anything is read from the
            // database, not an empty XML document.
            if (calculations == CalculationSelection.None)
                return string.Empty;

            var (grids, xmlList) = await GetCalculationData(db, serverVersionInfoService, calculations, options, calculationId, false, lockInfo, roles);

            // Serialised without indentation or line breaks, so the result is a single-line XML
            // string.
            var xml = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);

            return xml;
        }

        /// <summary>
        /// Returns the print XML for a calculation group, limited to the parts flagged in
        /// calculations and to the range from startDate to endDate.
        /// </summary>
        public static async Task<string> GetPrintGroupData(IRenveFenDbContext db, CalculationSelection calculations, Dictionary<CalculationSelection, string> options, int groupId,
            DateTime startDate, DateTime endDate, int currentUserId, string[] roles)
        {
            // An empty selection returns an empty string before any group data is loaded.
            if (calculations == CalculationSelection.None)
                return string.Empty;

            var (grids, xmlList) = await GetExportGroupCalculationData(db, calculations, options, groupId, startDate, endDate, currentUserId, roles);

            var xml = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);

            return xml;
        }
        
        /// <summary>
        /// Reads the current user's stored proxy settings into a ProxyInfo.
        /// </summary>
        public static async Task<ProxyInfo> GetProxyInformation(IRenveFenDbContext db, int currentUserId)
        {
            var user = await RenveFen.Framework.Model.DatabaseSelector.SelectUser(db, currentUserId);
            // StringSplitOptions.None keeps empty fields, so a setting like "host\t\tuser\tpw"
            // still yields four parts, with an empty Domain.
            var connectionSplit = user.ProxySettings.Split(new[] { '\t' }, StringSplitOptions.None);
            var xml = new ProxyInfo();
            // The setting must hold exactly four tab-separated fields: Address, Domain, UserName
            // and Password. Any other count leaves all four unset, so a ProxyInfo is still
            // returned, just empty.
            if (connectionSplit.Length == 4)
            {
                xml.Address = connectionSplit[0];
                xml.Domain = connectionSplit[1];
                xml.UserName = connectionSplit[2];
                xml.Password = connectionSplit[3];
            }
            return xml;
        }

        public static async Task<string> GetRollbackListXml(IRenveFenDbContext db, int companyId, int currentUserId)
        {
            var rollbackList = await CreateRollbackListXml(db, companyId, currentUserId);
            return rollbackList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetTaxCalcWizardXml(IRenveFenDbContext db, int currentUserId)
        {
            var taxCalcWizard = await CreateTaxCalcWizardXml(db, currentUserId);
            return taxCalcWizard.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Builds one XML document holding the missing-rate information for the tax period followed
        /// by its movement rows.
        /// </summary>
        public static async Task<string> GetTaxPeriodMissingExchangeRateXml(IRenveFenDbContext db, int taxPeriodId, int? reportingCurrencyId)
        {
            var (missingTaxPeriodExchangeRate, movementsNodes) = await CreateTaxPeriodMissingExchangeRateXml(db, taxPeriodId, reportingCurrencyId);
            // Both parts must be present. If the exchange-rate node or the movement rows are null,
            // an empty string is returned instead of a partial document.
            if (missingTaxPeriodExchangeRate == null || movementsNodes?.Rows == null)
                return String.Empty;

            var xml = new XmlList("u");
            xml.Add(missingTaxPeriodExchangeRate as IXmlGenerator);
            xml.Add(movementsNodes as IXmlGenerator);
            return xml.ToXML().ToString(SaveOptions.DisableFormatting);
        }
    }
}
