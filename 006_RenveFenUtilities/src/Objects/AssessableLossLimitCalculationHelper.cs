/*
 * Works out how much of an assessable loss brought forward may be set off against taxable income.
 * The cap is the greater of a fixed floor and a percentage of income. Callers set a sub item's
 * public fields, then call ProcessCalculation to fill LossAllowed, LossUtilised and LossRemainder.
 * The outer helper only creates an empty list of sub items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Exceptions;
using System.Runtime.CompilerServices;

namespace RenveFen.Utilities.Objects
{
    public class AssessableLossLimitCalculationHelperSubItem
    {
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AssessableLossLimitCalculationHelperSubItem));
        public object LinkedCTCAssessableLossBroughtForward;
        public object LinkedCTCAssessableLossItem1;
        public object LinkedCTCAssessableLossItem2;
        public int? IncomeCategoryID;
        public decimal TotalTaxableIncome;
        public decimal PercentageAllowable;

        public decimal AssessableLossBroughtForward;

        public decimal LossAllowed { get; set; }

        public decimal LossRemainder { get; set; }

        private decimal MaxLossPercentOfTaxableIncome;

        public decimal MinLossLimitation;

        public decimal LossUtilised { get; set; }

        public decimal PercentageOfTotalAssessableLoss;

        public AssessableLossLimitCalculationHelperSubItem()
        {
            // Defaults: 80 is a percentage (divided by 100 later), the floor is 1,000,000 and the
            // share of total loss is 100.
            PercentageAllowable = 80;
            MinLossLimitation = 1000000;
            PercentageOfTotalAssessableLoss = 100;
        }

        public void ProcessCalculation()
        {
            MaxLossPercentOfTaxableIncome = (PercentageAllowable / 100) * TotalTaxableIncome;
            // If brought forward is 3,000,000 and income is 2,000,000, then 80% gives 1,600,000,
            // and the allowance is max(1,000,000, 1,600,000) = 1,600,000. Losses at or below the
            // floor get the floor as their allowance.
            LossAllowed = AssessableLossBroughtForward > MinLossLimitation ? Math.Max(MinLossLimitation, MaxLossPercentOfTaxableIncome) : MinLossLimitation;
            LossUtilised = AssessableLossBroughtForward > LossAllowed ? LossAllowed : AssessableLossBroughtForward;
            // The remainder must be taken before the sign flip below. In the example, 3,000,000 -
            // 1,600,000 = 1,400,000.
            LossRemainder = AssessableLossBroughtForward - LossUtilised;
            // Stores the utilised amount as a negative figure, for example -1,600,000.
            LossUtilised *= -1m;
        }
    }

    public class AssessableLossLimitCalculationHelper
    {
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AssessableLossLimitCalculationHelper));
        private List<AssessableLossLimitCalculationHelperSubItem> Helpers;

        public AssessableLossLimitCalculationHelper()
        {
            Helpers = new List<AssessableLossLimitCalculationHelperSubItem>();
        }
    
    }

}
