namespace RenveFen.Utilities.Objects
{
    /// <summary>
    /// Works out how much assessed loss brought forward may be set off against taxable income.
    /// </summary>
    public static class AssessableLossLimitationUtil
    {
        /// <summary>
        /// The parameterless constructor leaves every amount at zero.
        /// </summary>
        public class LimitationCalculator
        {
            private readonly decimal _lossLimited;

            public decimal LossAllowed { get; }
            public decimal LossBroughtForward { get; }

            public decimal LossLimited => _lossLimited;
            public decimal TotalTaxableIncome { get; }

            public LimitationCalculator()
            {
            }

            /// <summary>
            /// No limitation applies: the whole loss brought forward is allowed and nothing is
            /// limited.
            /// </summary>
            public LimitationCalculator(decimal totalTaxableIncome, decimal totalLossBroughtForward)
            {
                TotalTaxableIncome = totalTaxableIncome;

                LossAllowed = totalLossBroughtForward;
                LossBroughtForward = totalLossBroughtForward;

                _lossLimited = 0m;
            }

            /// <summary>
            /// The floor is capped at taxable income. The allowance is the larger of the floor and
            /// the percentage of income, and it is capped at non-negative income and at the loss.
            /// For example, income 1000, loss 2000, floor 100 and cap 80 give 800 allowed and 1200
            /// limited.
            /// </summary>
            public LimitationCalculator(decimal totalTaxableIncome, decimal totalLossBroughtForward,
                                        decimal floorAmount,
                                        decimal maxPercentageOfIncome)
            {
                // Negative income is treated as zero for the income cap on the allowance.
                var adjustedPositiveTaxableIncome = System.Math.Max(0, totalTaxableIncome);

                LossBroughtForward = totalLossBroughtForward;
                TotalTaxableIncome = totalTaxableIncome;

                // For example, with income 60 and floor 100, the floor becomes 60.
                if (floorAmount > totalTaxableIncome)
                {
                    // Per the regulations if the floor amount is greater than the total taxable income
                    // then the floor amount is reduced to equal taxable income
                    floorAmount = totalTaxableIncome;
                }

                // The percentage is a whole-number percent: 80 means 80% of income, so income 1000
                // gives 800.
                var lossAfterMaxRestriction = totalTaxableIncome * (maxPercentageOfIncome / 100);

                // Only set the lossAmountAfterFloorAmount if the total loss brought forward is greater than the floor amount.
                // If the loss brought forward is less than the floor amount, the floor amount is pointless.
                var lossAmountAfterFloorAmount = totalLossBroughtForward > floorAmount
                    ? System.Math.Max(floorAmount, lossAfterMaxRestriction)
                    : floorAmount;

                // The allowance can never exceed the non-negative taxable income.
                lossAmountAfterFloorAmount = System.Math.Min(lossAmountAfterFloorAmount, adjustedPositiveTaxableIncome);
                // The part of the loss that is not set off this time; never below zero.
                var lossLimited = System.Math.Max(0m, totalLossBroughtForward - lossAmountAfterFloorAmount);

                // Even though the lossAmountAfterFloorAmount might be greater than the actual amount available to claim,
                // the claim amount must always be equal or less than the loss brought forward.
                LossAllowed = System.Math.Min(lossAmountAfterFloorAmount, totalLossBroughtForward);

                _lossLimited = lossLimited;
            }
        }
    }
}
