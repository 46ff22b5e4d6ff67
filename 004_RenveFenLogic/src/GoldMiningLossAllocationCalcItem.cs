using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Logic
{
    /// <summary>
    /// Represents gold mining loss allocation calculations item for specific divident income stream.
    /// </summary>
    public class GoldMiningLossAllocationCalcItem
    {
        /// <summary>
        /// Creates new instance of <see cref="GoldMiningLossAllocationCalcItem"/> with mine number.
        /// </summary>
        /// <param name="mineNo">Mine number</param>
        internal GoldMiningLossAllocationCalcItem(int mineNo)
        {
            _mineNo = mineNo;
            _incomeData = new Dictionary<string, decimal>();
        }

        /// <summary>
        /// Mine number
        /// </summary>
        public int MineNo
        {
            get
            {
                return _mineNo;
            }
        }

        /// <summary>
        /// Applicable columns available
        /// </summary>
        public IEnumerable<string> ApplicableColumns
        {
            get
            {
                return _incomeData.Keys;
            }
        }

        /// <summary>
        /// Sets income value for division.
        /// </summary>
        /// <param name="columnIdentifier">Column number</param>
        /// <param name="value">Income value for specific fornula column</param>

        public void SetIncomeForDivision(string columnIdentifier, decimal value)
        {
            // A repeated column overwrites the earlier value instead of adding to it.
            if (!_incomeData.ContainsKey(columnIdentifier))
            {
                _incomeData.Add(columnIdentifier, value);
                return;
            }
            _incomeData[columnIdentifier] = value;
        }

        /// <summary>
        /// Gets the income of the given division if it is profitable.
        /// </summary>
        /// <param name="columnIdentifier">Division item</param>
        /// <returns>Returns the income if profitable, otherwise zero</returns>
        public decimal IsDivisionProfitableResult(string columnIdentifier)
        {
            // This throws KeyNotFoundException for a column that was never set.
            return _incomeData[columnIdentifier] > decimal.Zero
                ? _incomeData[columnIdentifier] : decimal.Zero;
        }

        /// <summary>
        /// Gets the income of the given division if it is loss making.
        /// </summary>
        /// <param name="columnIdentifier">Division identifier</param>
        /// <returns>Returns the loss if loss making, otherwise zero</returns>
        public decimal IsDivisionLossMakingResult(string columnIdentifier)
        {
            return _incomeData[columnIdentifier] < decimal.Zero
                ? _incomeData[columnIdentifier] : decimal.Zero;
        }

        /// <summary>
        /// Calculates sum of all profitable divisions.
        /// </summary>
        public decimal ProfitableDivisionsTotal
        {
            get
            {
                // The total is recomputed on every access, including on each call of the
                // allocation methods.
                return _incomeData.Where(x => x.Value > decimal.Zero).Sum(x => x.Value);
            }
        }

        /// <summary>
        /// Calculates sum of all Loss Making divisions.
        /// </summary>
        public decimal LossMakingDivisionsTotal
        {
            get
            {
                return _incomeData.Where(x => x.Value < decimal.Zero).Sum(x => x.Value);
            }
        }

        /// <summary>
        /// Calculates allocation of loss making divisions to profit divisions.
        /// </summary>
        /// <param name="columnIdentifier">Per column allocation</param>
        /// <returns>Allocated allocation value</returns>
        public decimal AllocationOfLossMakingDivisionsToProfitableDivisionsResult(string columnIdentifier)
        {
            // This allocation applies only when the mine's net income is positive, so the profits
            // absorb all losses. At a net of exactly zero, both allocation methods return zero,
            // and every division keeps its own income.
            if (ProfitableDivisionsTotal + LossMakingDivisionsTotal <= decimal.Zero)
            {
                return decimal.Zero;
            }

            if (IsDivisionLossMakingResult(columnIdentifier) >= decimal.Zero)
            {
                // A profitable division takes a share of the (negative) loss total in proportion
                // to its profit. For example, with A = 300, B = 100 and C = -200, A gets 300 / 400
                // * -200 = -150 and B gets -50. ProfitableDivisionsTotal cannot be zero here,
                // because the net is positive and the loss total is never positive. A division
                // with zero income gets zero.
                return IsDivisionProfitableResult(columnIdentifier) / ProfitableDivisionsTotal * LossMakingDivisionsTotal;
            }

            // A loss-making division gets its loss back as a positive amount, so it ends at zero
            // after allocation.
            return -IsDivisionLossMakingResult(columnIdentifier);
        }

        /// <summary>
        /// Calculates allocation of profit divisions to loss making divisions.
        /// </summary>
        /// <param name="columnIdentifier">Per column allocation</param>
        /// <returns>Allocated allocation value</returns>
        public decimal AllocationOfProfitableDivisionsToLossMakingDivisionsResult(string columnIdentifier)
        {
            // This is the mirror case, used only when the net is negative, so the losses exceed
            // the profits and the profits are spread over the loss-making divisions.
            if (ProfitableDivisionsTotal + LossMakingDivisionsTotal >= decimal.Zero)
            {
                return decimal.Zero;
            }

            if (IsDivisionProfitableResult(columnIdentifier) <= decimal.Zero)
            {
                // A loss-making division takes a share of the profit total in proportion to its
                // loss. LossMakingDivisionsTotal is nonzero here because the net is negative.
                return IsDivisionLossMakingResult(columnIdentifier) / LossMakingDivisionsTotal * ProfitableDivisionsTotal;
            }

            return -IsDivisionProfitableResult(columnIdentifier);
        }

        /// <summary>
        /// Given column income after all allocations.
        /// </summary>
        /// <param name="columnIdentifier">Column identifier</param>
        /// <returns>Income after allocation</returns>
        public decimal DivisionalTotalIncomeAfterAllocation(string columnIdentifier)
        {
            // At most one of the two allocations is nonzero for a given mine, so the divisions
            // after allocation always sum to the net income.
            return IsDivisionLossMakingResult(columnIdentifier) + IsDivisionProfitableResult(columnIdentifier)
                + AllocationOfLossMakingDivisionsToProfitableDivisionsResult(columnIdentifier)
                + AllocationOfProfitableDivisionsToLossMakingDivisionsResult(columnIdentifier);
        }

        #region Priv

        private readonly int _mineNo;
        private Dictionary<string, decimal> _incomeData;

        #endregion
    }
}
