/*
 * Records a mapping from one source item id to one target item id, under the mapping's own id.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{     
    public class ItemMappingDto
    {
        /// <summary>
        /// All three parameters are long, so swapped arguments still compile.
        /// </summary>
        public ItemMappingDto(long id, long sourceItemId, long targetItemId)
        {
            Id = id;
            SourceItemId = sourceItemId;
            TargetItemId = targetItemId;
        }
        public long Id { get;  set; }
        public long SourceItemId { get; set; }
        public long TargetItemId { get; set; }

    }
}
