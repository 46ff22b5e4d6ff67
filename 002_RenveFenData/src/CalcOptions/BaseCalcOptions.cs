using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class BaseCalcOptions : XmlObject
    {
        #region ctor

        public string Title;
        public string State;
        public bool Editable;
        public bool IncludeReviewStage;

        /// <summary>
        /// The options every calculation screen gets: its title, the calculation state name, whether
        /// it can be edited and whether the company has a review stage. Derived sets name their own
        /// XML element.
        /// </summary>
        protected BaseCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
