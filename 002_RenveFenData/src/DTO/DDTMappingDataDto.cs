/*
 * Holds, with no logic of its own, the source and target calculation items, the current and
 * previous year item mappings, and string-keyed integer sequences for ordering groups and items on
 * each side.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    /// <summary>
    /// Comprehensive DTO containing all data needed for DDT mapping from DTC
    /// </summary>
    public class DDTMappingDataDto
    {
        /// <summary>
        /// No list or dictionary here is initialized, so each stays null until a caller assigns it.
        /// </summary>
        public List<CalculationItemDto> SourceDTCItems { get; set; }
        public List<CalculationItemDto> TargetDDTItems { get; set; }
        public List<ItemMappingDto> CurrentYearMappings { get; set; }
        public List<ItemMappingDto> PreviousYearMappings { get; set; }
        
        // Sequences for ordering
        public Dictionary<string, int> SourceDTCCalculationGroupsSequence { get; set; }
        /// <summary>
        /// Items have their own sequence dictionary, separate from groups.
        /// </summary>
        public Dictionary<string, int> SourceDTCCalculationItemsSequence { get; set; }
        public Dictionary<string, int> TargetDDTCalculationGroupsSequence { get; set; }
        public Dictionary<string, int> TargetDDTCalculationItemsSequence { get; set; }
    }
}
