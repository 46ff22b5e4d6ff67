/*
 * Adds four mapping flags, all starting false, to MultiViewMappingCalcOptions. Through that base
 * it also has a current view id and the MappingRequired flag from MappingCalcOptions. The
 * protected constructor lets subclasses replace the default element name.
 */
using Serilog;
using RenveFen.Utilities;


namespace RenveFen.Data.CalcOptions
{
    public class DDTCalcOptions : MultiViewMappingCalcOptions
    {
        #region ctor

        public bool CurrentYearMappingRequired;
        public bool PreviousYearMappingRequired;
        public bool PreviousYearMappingAvailable;
        public bool IsViewRequireMapping;

        public DDTCalcOptions() : this("ddtCalcOptions")
        {
        }

        protected DDTCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
