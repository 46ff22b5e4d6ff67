/*
 * Holds a company name with one tax period's numeric id and description as a fixed value, set once
 * through the constructor and read back through get-only properties.
 */
namespace RenveFen.Logic.Calculations.Migrations
{
    public class TaxPeriodInfo
    {
        #region Fields

        private readonly string _companyName;
        private readonly int _taxPeriodId;
        private readonly string _taxPeriodDescription;

        #endregion

        #region Constructor and destructor

        /// <summary>
        /// Stores the arguments exactly as given, with no null or range checks, so a null name or
        /// description comes straight back out of the properties.
        /// </summary>
        public TaxPeriodInfo(string companyName, int taxPeriodId, string taxPeriodDescription)
        {
            _companyName = companyName;
            _taxPeriodId = taxPeriodId;
            _taxPeriodDescription = taxPeriodDescription;
        }

        #endregion

        #region Properties

        public string CompanyName
        {
            get
            {
                return _companyName;
            }
        }

        public int TaxPeriodId
        {
            get
            {
                return _taxPeriodId;
            }
        }

        public string TaxPeriodDescription
        {
            get
            {
                return _taxPeriodDescription;
            }
        }

        #endregion
    }
}
