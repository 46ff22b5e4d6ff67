namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    /// <summary>
    /// What CfcOperations.CreateOrRollForwardCfcCalculation(ForCtc) does with a CFC calculation for
    /// its parent (members as the callers use them).
    /// </summary>
    public enum CalculationAction
    {
        /// <summary>Open the calculation (first opening: items are set up fresh).</summary>
        Open,
        /// <summary>Open an existing calculation, or create it when there is none (the default).</summary>
        OpenOrCreate,
        /// <summary>Open a calculation that was opened before.</summary>
        Reopen,
        /// <summary>Roll the calculation forward only when it exists.</summary>
        RollForwardIfExists,
        /// <summary>Create the calculation when needed, and roll it forward when it exists.</summary>
        CreateIfNeededAndRollForwardIfExists
    }
}
