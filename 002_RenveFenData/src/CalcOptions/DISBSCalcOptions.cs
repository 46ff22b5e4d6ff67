/*
 * Declares the same four flags as DDTCalcOptions on the same MultiViewMappingCalcOptions base, but
 * as a separate type with its own default element name. Every flag starts false until set.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class DISBSCalcOptions : MultiViewMappingCalcOptions
    {
        #region ctor

        public bool CurrentYearMappingRequired;
        public bool PreviousYearMappingRequired;
        public bool PreviousYearMappingAvailable;

        public bool IsViewRequireMapping;

        public DISBSCalcOptions() : this("disbsCalcOptions")
        {
        }

        protected DISBSCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
