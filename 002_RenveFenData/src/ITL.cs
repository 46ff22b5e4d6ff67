/*
 * Plain data record of integer ids, an acceptance flag, an optional year id and four decimal
 * balances, with the key "itl" passed to the XmlObject base.
 */
using System.Diagnostics.CodeAnalysis;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class ITL : XmlObject
    {
        public int ID;
        public int TaxPeriodID;
        public bool IsAccepted;
        public int? LastAcceptedTaxYearID;
        public decimal OpeningBalance;
        public decimal ClosingBalance;
        public decimal FCOpeningBalance;
        public decimal FCClosingBalance;

        public ITL()
            : base("itl")
        {

        }
    }
}
