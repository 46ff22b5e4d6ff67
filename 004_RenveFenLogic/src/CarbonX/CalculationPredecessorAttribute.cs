/*
 * Names a property that a method or property depends on; several can be stacked on one member, and
 * overrides inherit them.
 */
using System;

namespace RenveFen.Logic.CarbonX
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public class CalculationPredecessorAttribute : Attribute
    {
        public CalculationPredecessorAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
