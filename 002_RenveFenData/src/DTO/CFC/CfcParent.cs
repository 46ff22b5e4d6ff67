/*
 * Lists what a controlled foreign company calculation can hang under; None comes first, so it is
 * the enum's default value of zero.
 */
namespace RenveFen.Data.DTO.CFC
{
    /// <summary>
    /// What a controlled foreign company calculation hangs under.
    /// </summary>
    public enum CfcParent
    {
        None,
        CTC,
        Calculated,
        Calculation,
        CalculationGroup,
        Company,
        ControlledForeignCorporation,
        CorporateTaxCalculation,
        CtCalc,
        /// <summary>
        /// Ctc and CTC are separate members with different values, because C# names are
        /// case-sensitive.
        /// </summary>
        Ctc,
        F316_CTC,
        HybridTransaction,
        TaxParentLocalCompany,
        TaxPlanning,
        TaxReturn,
        TaxReturnCalc,
        TransferPricingCase,
    }
}
