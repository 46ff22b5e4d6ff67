/*
 * Pairs a display string with an actual value at an index; CompareTo subtracts the indices, so
 * CellValue objects sort with lower indices first.
 */
using System;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid
{
    public class CellValue : XmlObject, IComparable<CellValue>
    {
        public int Index;
        public string DisplayValue;
        public string ActualValue;

        #region Constructors

        public CellValue() : base("cv") 
        { }

        #endregion

        public int CompareTo(CellValue other)
        {
            var result = Index - other.Index; // Explicitly detailed that Greater Than = positive value

            return result;
        }
    }
}
