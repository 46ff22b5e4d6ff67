/*
 * Carries three decimal values and a header id on top of BaseCalcOptions, all zero until a caller
 * assigns them. The constructors only forward an element name to the base.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class CfcCalcOptions : BaseCalcOptions
    {
        #region ctor

        public decimal CFCResult;
        public decimal HTEResult;
        public decimal HTEThreshold;
        public int LinkedForeignCompanyCalcHeaderId;


        public CfcCalcOptions() : this("cfcCalcOpt")
        {
        }

        protected CfcCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
