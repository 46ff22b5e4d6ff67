/*
 * Adds the current view's integer id, zero by default, to MappingCalcOptions. DDTCalcOptions and
 * DISBSCalcOptions build on it and pass their own element names.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class MultiViewMappingCalcOptions : MappingCalcOptions
    {
        #region ctor

        public int CurrentViewId;

        public MultiViewMappingCalcOptions() : this("multiViewMappingCalcOptions")
        {
        }

        protected MultiViewMappingCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
