using RenveFen.Tracer;
using RenveFen.Logic.CarbonX;

namespace RenveFen.Logic
{
    /// <summary>
    /// Represents a fixed allowance limit item with a specified name and monetary amount.
    /// </summary>
    /// <remarks>Use this class to define allowance limits that are constant.</remarks>
    public class FixedAllowanceLimit : AllowanceLimitItem
    {
        /// <summary>
        /// Set once in the constructor and never changed, so the limit stays constant for the
        /// object's whole life.
        /// </summary>
        readonly double amount;

        /// <summary>
        /// Initializes a new instance of the FixedAllowanceLimit class with the specified name and amount.
        /// </summary>
        /// <param name="name">The name associated with the allowance limit.</param>
        /// <param name="amount">The fixed monetary amount representing the allowance limit.</param>
        public FixedAllowanceLimit(string name, double amount) : base(name)
        {
            // The value is stored unchecked, so a negative, zero or non-finite limit is accepted
            // as given.
            this.amount = amount;
        }

        /// <summary>
        /// Gets the monetary amount associated with the allowance.
        /// </summary>
        public double Amount => amount;
    }
}
