/*
 * Adds one MappingRequired flag to GeneralCalcOptions and is the base of DTCCalcOptions and
 * MultiViewMappingCalcOptions. Those classes reach it through the protected constructor with their
 * own element names.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class MappingCalcOptions : GeneralCalcOptions
    {
        #region ctor

        public bool MappingRequired;

        public MappingCalcOptions() : this("mapCalcOpt")
        {
        }

        protected MappingCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
