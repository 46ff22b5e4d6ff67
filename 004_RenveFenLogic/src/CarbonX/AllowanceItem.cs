/*
 * Abstract base that stores a name at construction and exposes it read-only.
 */
namespace RenveFen.Logic.CarbonX
{
    public abstract class AllowanceItem
    {
        private readonly string _name;

        protected AllowanceItem(string name)
        {
            _name = name;
        }

        public string Name => _name;
    }
}
