/*
 * Extends BaseCalcOptions with one integer decimal-place setting, which starts at zero. The public
 * constructor chains to the protected one with a fixed element name for the base.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class CarbonxCalcOptions : BaseCalcOptions
    {
        #region ctor

        public int StandardDecimalPlaces;

        public CarbonxCalcOptions() : this("CarbonxCalcOptions")
        {
        }

        protected CarbonxCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
