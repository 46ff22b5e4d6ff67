/*
 * Lowest entry level of the selection tree: pairs one TaxYear with the TaxPeriod items selected
 * under it. Instances sit in a company entry's FinancialYears list. The constructor sets
 * TaxPeriods to an empty list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    public class CompanyTaxPeriodSelectionTaxYear
    {

        #region Initialisation

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(CompanyTaxPeriodSelectionTaxYear));

        public CompanyTaxPeriodSelectionTaxYear()
        {
            _taxPeriods = new List<TaxPeriod>();
        }

        #endregion

        #region object overrides

        /// <summary>
        /// Returns the year's Description, or an empty string when TaxYear or its Description is
        /// null.
        /// </summary>
        public override string ToString()
        {
            return this.TaxYear?.Description ?? string.Empty;
        }

        #endregion


        #region Eigenschappen

        private TaxYear _taxYear;
        public TaxYear TaxYear
        {
            get
            {
                return _taxYear;
            }
            set
            {
                _taxYear = value;
            }
        }


        private List<TaxPeriod> _taxPeriods;
        public List<TaxPeriod> TaxPeriods
        {
            get
            {
                return _taxPeriods;
            }
            // Assigning null here leaves TaxPeriods null despite the constructor's empty list.
            set
            {
                _taxPeriods = value;
            }
        }


        #endregion
    }
}
