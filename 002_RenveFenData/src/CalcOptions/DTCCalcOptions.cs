/*
 * Extends MappingCalcOptions, so it also has MappingRequired, with two more flags that start
 * false. The parameterless constructor fixes the element name handed to the base.
 */
using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class DTCCalcOptions : MappingCalcOptions
    {
        #region ctor

        public bool FirstCalculation;

        public bool NewJNMethodValid;

        public DTCCalcOptions() : this("dtcCalcOpt")
        {
        }

        protected DTCCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
