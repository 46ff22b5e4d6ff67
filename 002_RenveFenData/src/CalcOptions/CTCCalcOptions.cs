/*
 * Holds flags for one kind of calculation on top of GeneralCalcOptions. The public constructor
 * fixes the element name handed to the base, and the protected one lets subclasses pass their own.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class CTCCalcOptions : GeneralCalcOptions
    {
        #region ctor

        public bool FirstCalculation;
        public bool AllowCICRate;
        public bool AllowClone;
        public bool AllowIncomeStatementDestination;

        public CTCCalcOptions() : this("ctcCalcOpt")
        {
        }

        protected CTCCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
