/*
 * Turns a boolean into a grouping label, "Divisions" for true and "Companies" for false, and
 * formats other values with their own ToString.
 */
using RenveFen.Tracer.Serilog.Adapters;
using System;

namespace RenveFen.Data.DTO.CarbonX
{
    public class CompanyForListDtoGroupByFormatter : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type type)
        {
            // Returning itself lets string.Format send each placeholder through Format below.
            return this;
        }

        public string Format(
             string format, 
             object arg, 
             IFormatProvider formatProvider)
        {
            return arg is bool b ? (!b ? "Companies" : "Divisions") : arg.ToString();
        }
    }
}
