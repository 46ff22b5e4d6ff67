using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Reporting;
using RenveFen.Tracer;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using Newtonsoft.Json.Schema;
using System.Xml.Linq;
using RenveFen.Logic.Services;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;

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

#if NOT_YET_COMPILING // needs GetExportGroupCalculationData (only in GlobalLogic.GetExportCalculationData.cs/GlobalLogic.MappingDisplayAndIncomeType.cs, another program: GlobalCalculationItem, XmlString, OtherTaxReturnLogic, NotepadLogic, DDT12Type ... exist nowhere)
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
#endif
        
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
