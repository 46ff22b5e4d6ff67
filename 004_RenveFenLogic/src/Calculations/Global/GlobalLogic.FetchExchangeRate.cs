using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        #region Create Exchange Rate Xml for Non-Word-Template

        public static async Task<GridResult> CreateTaxReturnMissingExchangeRateXml(IRenveFenDbContext db, int calcHeaderId, int? reportingCurrencyId)
        {
            List<string> missingAverageRates;
            List<string> missingSpotRates;
            List<string> sourceDocRates;

            GetMissingTaxReturnExchangeDates(db, calcHeaderId, reportingCurrencyId, out missingAverageRates, out missingSpotRates, out sourceDocRates);

            // When no average or spot rates are missing, both parts of the result are null; source
            // document rates alone never produce a grid.
            if (missingAverageRates.Count == 0 && missingSpotRates.Count == 0)
                return new GridResult(null, null);

            var xmlD = new CalcType { Value = "TR_Missing_Rates" };

            xmlD.NumberFormat = await CreateNumberFormat(db);
            xmlD.PercentageFormat = await CreatePercentageFormat(db);
            xmlD.ExchangeRateFormat = await CreateExchangeRateFormat(db);

            var dXml = new XmlList("d")
            {
                xmlD
            };

            var grid = await CreateMissingExchangeRateXml(db, missingAverageRates, missingSpotRates, sourceDocRates);

            return new GridResult(dXml, grid);
        }

#if OTHER_VERSION // the copy built is GlobalLogic.cs
        public static async Task<string> CreateTaxReturnPercentageFormat(IRenveFenDbContext db)
        {
            var percentageFormat = await GetTaxReturnPercentageDecimalPlaces(db);

            // Turns the general number format into a percentage format: a "%" goes before each ";"
            // section separator, "(" becomes a leading minus and ")" becomes a trailing "%", so
            // negatives show as -x% instead of in brackets.
            return CreateGeneralNumberFormat(percentageFormat).Replace(";", "%;").Replace("(", "-").Replace(")", "%");
        }
#endif

        #endregion Create Exchange Rate Xml for Non-Word-Template

        public static async Task<ExchangeRate> FetchExchangeRate(IRenveFenDbContext db, int taxPeriodId, int originCurrencyId, int destinationCurrencyId)
        {
            // An ID of 0 means no period, so an empty rate is returned without querying the
            // database.
            if (taxPeriodId == 0)
                return new ExchangeRate();

            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

            var isTransactionHyperInflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, taxYear.CompanyID, taxPeriod.StartDate);

            var erHeader = await DatabaseSelector.SelectERHeaderByCurrencies(db, originCurrencyId, destinationCurrencyId);

            // The rate is looked up from the start of the tax year, not the start of the period,
            // through to the end of the period, so later periods cover the whole year to date.
            var erItem = DatabaseSelector.SelectERItemByHeaderStartDateEndDate(db, erHeader.ERHeaderID, taxYear.StartDate.Date, taxPeriod.EndDate.Date);

            // The header may be stored in the opposite direction to the one requested; when its
            // origin is the requested destination, the rate is flagged for reversal. Equal
            // currencies are never treated as reversed.
            var isReverse = originCurrencyId != destinationCurrencyId && erHeader.OriginCurrencyID == destinationCurrencyId;

            var currentExchangeRate = new ExchangeRate(erItem, isReverse, isTransactionHyperInflationary);

            return currentExchangeRate;
        }

        public static async Task<ExchangeRate> FetchExchangeRate(IRenveFenDbContext db, TaxPeriod taxPeriod, int originCurrencyId, int destinationCurrencyId)
        {
            // Returns an empty rate for an unsaved period (ID 0) or one whose TaxYear is not
            // loaded, since the company and year start come from TaxYear.
            if (taxPeriod.TaxPeriodID == 0 || taxPeriod.TaxYear == null)
                return new ExchangeRate();

            var isTransactionHyperInflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, taxPeriod.TaxYear.CompanyID, taxPeriod.StartDate);

            var erHeader = await DatabaseSelector.SelectERHeaderByCurrencies(db, originCurrencyId, destinationCurrencyId);

            var erItem = DatabaseSelector.SelectERItemByHeaderStartDateEndDate(db, erHeader.ERHeaderID, taxPeriod.TaxYear.StartDate.Date, taxPeriod.EndDate.Date);

            var isReverse = originCurrencyId != destinationCurrencyId && erHeader.OriginCurrencyID == destinationCurrencyId;

            var currentExchangeRate = new ExchangeRate(erItem, isReverse, isTransactionHyperInflationary);

            return currentExchangeRate;
        }

        public static async Task<ExchangeRate> FetchExchangeRate(IRenveFenDbContext db, int companyId, DateTime startDate, DateTime endDate, int originCurrencyId, int destinationCurrencyId)
        {
            // Returns an empty rate when either date is at DateTime.MinValue or DateTime.MaxValue,
            // so no lookup runs on an unset or open-ended date.
            if (startDate == DateTime.MinValue || endDate == DateTime.MinValue || startDate == DateTime.MaxValue || endDate == DateTime.MaxValue)
                return new ExchangeRate();
            // Unlike the period overloads, hyperinflation is checked as of the end date.
            var isTransactionHyperInflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, companyId, endDate);

            var erHeader = await DatabaseSelector.SelectERHeaderByCurrencies(db, originCurrencyId, destinationCurrencyId);

            var erItem = DatabaseSelector.SelectERItemByHeaderStartDateEndDate(db, erHeader.ERHeaderID, startDate.Date, endDate.Date);

            var isReverse = originCurrencyId != destinationCurrencyId && erHeader.OriginCurrencyID == destinationCurrencyId;

            var currentExchangeRate = new ExchangeRate(erItem, isReverse, isTransactionHyperInflationary);

            return currentExchangeRate;
        }
    }
}
