/*
 * Abstract allowance kind that adds nothing beyond the named base.
 */
namespace RenveFen.Logic.CarbonX
{
    public abstract class AllowanceLimitItem : AllowanceItem
    {
        protected AllowanceLimitItem(string name) : base(name)
        {
        }
    }
}
