using RenveFen.Tracer;
using RenveFen.Logic.CarbonX;

namespace RenveFen.Logic
{
    /// <summary>
    /// Represents a fixed allowance entity that associates a name with a specified amount.
    /// </summary>
    /// <remarks>Use this class to model allowances with a constant value. This class inherits from AllowanceItem.</remarks>
    public class FixedAllowance : AllowanceItem
    {
        /// <summary>
        /// Set once in the constructor and never changed, so Amount returns the same value for the
        /// object's whole life.
        /// </summary>
        readonly double amount;

        /// <summary>
        /// Gets the monetary amount associated with the allowance.
        /// </summary>
        public double Amount => amount;

        /// <summary>
        /// Initializes a new instance of the FixedAllowance class with the specified name and amount.
        /// </summary>
        /// <param name="name">The name of the allowance item.</param>
        /// <param name="amount">The fixed monetary amount for the allowance item.</param>
        public FixedAllowance(string name, double amount) : base(name)
        {
            // The amount is stored as given, with no check for negative, zero or non-finite
            // values.
            this.amount = amount;
        }
    }
}
