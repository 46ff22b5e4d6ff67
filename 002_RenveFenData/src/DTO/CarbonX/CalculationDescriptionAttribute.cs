/*
 * Attribute holding one description string, set once by its constructor and read back through the
 * read-only Description property.
 */
using System;

namespace RenveFen.Data.DTO.CarbonX
{
    public class CalculationDescriptionAttribute : Attribute
    {
        private readonly string _description;

        public CalculationDescriptionAttribute(string description)
        {
            _description = description;
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }
    }
}
