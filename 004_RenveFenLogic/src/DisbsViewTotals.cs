/*
 * Holds running decimal totals of CT, DT and income-statement and TR tax expense, each split into
 * this year and last year.
 */
namespace RenveFen.Logic
{
    internal class DisbsViewTotals
    {
        public decimal totalCTThisYear;
        public decimal totalCTLastYear;
        public decimal totalDTThisYear;
        public decimal totalDTLastYear;
        public decimal totalTaxExpenseISThisYear;
        public decimal totalTaxExpenseISLastYear;
        public decimal totalTaxExpenseTRThisYear;
        public decimal totalTaxExpenseTRLastYear;
    }
}
