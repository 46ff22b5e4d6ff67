/*
 * Data record of a long ID, a TaxYearID and two decimal values, using the key "itlInf" with
 * XmlObject.
 */
using System.Diagnostics.CodeAnalysis;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class ITLInfo : XmlObject
    {
        public long ID;
        public int TaxYearID;
        public decimal Value;
        public decimal FCValue;

        public ITLInfo()
            : base("itlInf")
        {

        }
    }
}
