using Serilog;
using System.Web;
using System.Linq;
using EnumsNET;
using RenveFen.Data;
using RenveFen.Logic.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using Newtonsoft.Json;
using System;
using System.Data;
using RenveFen.Framework.Model.Entities;
using System.Threading.Tasks;
using System.Web.Security;
using RenveFen.Tracer.Serilog.Adapters;
using Z.EntityFramework.Plus;
using System.Windows.Forms;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq.Expressions;
using AutoMapper;
using MoreLinq.Extensions;
using System.Xml.Linq;
using System.Security;
using UnitsNet;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using RenveFen.Framework;
using Newtonsoft.Json.Linq;
using IsolationLevel = System.Data.IsolationLevel;
using ParameterDirection = System.Data.ParameterDirection;

namespace RenveFen.Logic.Calculations.Global
{
  public static partial class GlobalLogic
  {
    /// <summary>
    /// Retrieve a XML file that shows each entity on the tax return page that is missing an entity exchange rate.  
    /// This will add the company code, currency code, and entity ID where the exchange rate is missing.
    /// </summary>
    /// <param name="db"></param>
    /// <param name="taxReturnYearId"></param>
    /// <param name="reportingCurrencyId"></param>
    /// <returns></returns>
    public static async Task<string> GetTaxReturnMissingExchangeRateXml(IRenveFenDbContext db
      , int taxReturnYearId
      , int? reportingCurrencyId)
    {
      string xml = string.Empty;
      (var missingExchangeRateList, var grid) = await CreateTaxReturnMissingExchangeRateXml(db, taxReturnYearId, reportingCurrencyId);

      // Both parts must be present. When either the list or the grid rows are null, the caller
      // gets an empty string rather than a partial XML document.
      if (missingExchangeRateList != null && grid?.Rows != null)
      {
        XmlList list = new XmlList("u");
        list.Add(missingExchangeRateList);
        list.Add(grid);
        // DisableFormatting keeps the XML on a single line with no indentation whitespace.
        xml = list.ToXML().ToString(SaveOptions.DisableFormatting);
      }

      return xml;
    }

    public static async Task<int> GetTaxReturnPercentageDecimalPlaces(IRenveFenDbContext db)
    {
      var referenceCode = await FetchHelper.SelectReferenceCodeByTypeAndCode(
      db, "System Defaults", "Decimal Places for Percentages in Tax Rate Recon");
      
      // Int32.Parse throws when the stored reference value is not a plain integer. No default is
      // applied.
      return Int32.Parse(referenceCode.Value);
    }

    public static async Task<TaxCalcWizardDto> GetValidTaxPeriod( IRenveFenDbContext db, int companyId, int taxYearId, params string[] roles)
    {
      // The defaults mean "no calculation found". The result is returned unchanged when the
      // company has no valid tax period.
      var wizardDto = new TaxCalcWizardDto { CalculationState = new TaxCalcWizardDto.CurrentCalculationDto(), IsFirstCalcForCompany = false };

      // make sure a valid tax period exist
      if ( DatabaseSelector.SelectLastValidTaxPeriod(db, companyId) != null)
      {
        // The period is chosen by tax year only. The company check above only decides whether this
        // lookup runs at all.
        var getNextValidTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, taxYearId);
        var calc = db.CalcHeader.FirstOrDefault(x=> x.TaxPeriodId == getNextValidTaxPeriod.TaxPeriodID);
        
        // A period that has no calculation header is reported as a first calculation. In that case
        // the state fields keep their empty defaults.
        if (calc == null)
        {
          wizardDto.IsFirstCalcForCompany = true;
          return wizardDto;
        }

        var getEditableState= await CTCLogic.GetCalculationEditableState(db, calc.Id, roles);
        // The state row is looked up by the header's state id, and its fields are read without a
        // null check.
        var getState = db.CalculationState.FirstOrDefault(x=>x.CalculationStateID == calc.CalculationStateId);

        wizardDto.CalculationState = new TaxCalcWizardDto.CurrentCalculationDto
        {
          CalculationId = calc.Id,
          StateId = getState.CalculationStateID,
          StateName = getState.StateName,
          TaxPeriodId = getNextValidTaxPeriod.TaxPeriodID,
          LockedBySecurity = getEditableState.LockedBySecurity,
          LockedByState = getEditableState.LockedByState,
          LockedAsDesignatedEntity = getEditableState.LockedAsDesignatedEntity
        };
      }

      return wizardDto;
    }

    /// <summary>
    /// Retrieve the version number of a RenveFen update along with the description and file name
    /// </summary>
    /// <param name="db">IRenveFenDbContext</param>
    /// <param name="version">Version number</param>
    /// <returns></returns>
    public static async Task<UpdateInfo> GetVersionInfo(IRenveFenDbContext db, string version)
    {
      // Only three columns are projected, so the file content is not loaded just to report version
      // details.
      var versionNumber = await db.Update.Where(x => x.Version == version)
                               .Select( x=> new { x.Version, x.Description, x.FileName }).FirstOrDefaultAsync();

      // An unknown version gives an empty UpdateInfo, not null and not an exception.
      if ( versionNumber == null ) { return new UpdateInfo(); }

      return new UpdateInfo { VersionNumber = versionNumber.Version, Description = versionNumber.Description, FileName = versionNumber.FileName };
    }

    /// <summary>
    /// Retrieve the update file for a specific version number for RenveFen.
    /// </summary>
    /// <param name="db">IRenveFenDbContext</param>
    /// <param name="version">Version number</param>
    /// <returns></returns>
    public static async Task<Update> GetUpdateFile(IRenveFenDbContext db, string version)
    {
      ((IObjectContextAdapter)db).ObjectContext.CommandTimeout = 180;
      // SingleOrDefaultAsync throws if more than one row has the same version. A missing version
      // becomes an ArgumentException. The 180-second command timeout set just above also stays on
      // this context for later commands.
      var update = await db.Update.SingleOrDefaultAsync(x => x.Version == version) ?? throw new ArgumentException("Version number not found.");
      return update;
    }
  }
}
