/*
 * Gives report objects a code and a name, both set once at construction, and bases identity on the
 * code alone. Equals, the object overload and GetHashCode all use only Code, so objects with the
 * same code but different names count as equal and hash alike.
 */
using System;

namespace RenveFen.Logic.Reporting.Base
{
    public abstract class CodedReportObject : ReportObject, IEquatable<CodedReportObject>
    {

        private readonly String _Code;
        private readonly String _Name;

        #region Members

        public String Code
        {
            get
            {
                return _Code;
            }
        }

        public String Name
        {
            get
            {
                return _Name;
            }
        }

        #endregion

        /// <summary>
        /// Passes null metadata to the base and leaves code and name unset.
        /// </summary>
        protected CodedReportObject()
            : base(null)
        {
        }

        protected CodedReportObject(String code, String name, params Object[] metaData)
            : base(metaData)
        {
            _Code = code;
            _Name = name;
        }

        #region Interfaces Implementation

        public bool Equals(CodedReportObject other)
        {
            // Name plays no part, so "A1"/"Sales" equals "A1"/"Costs".
            return other != null && Code.Equals(other.Code);
        }

        public override String ToString()
        {
            return Code + ": " + Name;
        }

        #endregion

        #region IEquatable Overrides

        public override Boolean Equals(Object obj)
        {
            // The as cast turns any argument that is not a CodedReportObject into null, which the
            // typed overload reports as unequal.
            return Equals(obj as CodedReportObject);
        }

        public override Int32 GetHashCode()
        {
            return Code.GetHashCode();
        }

        #endregion

    }
}
