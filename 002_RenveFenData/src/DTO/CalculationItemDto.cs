/*
 * Holds one calculation item as a mutable record that pairs a numeric id with its group name and
 * item name.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{  
    public class CalculationItemDto
    {   
        /// <summary>
        /// Stores the arguments as given, with no checks, so null or empty names pass through.
        /// </summary>
        public CalculationItemDto(long id, string calculationGroupName, string calculationItemName)
        {
            Id = id;
            CalculationGroupName = calculationGroupName;
            CalculationItemName = calculationItemName;
        }
        public long Id { get; set;}
        public string CalculationGroupName { get; set; }
        public string CalculationItemName { get; set; }
    }
}
