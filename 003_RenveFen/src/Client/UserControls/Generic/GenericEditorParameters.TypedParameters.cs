using System.Collections.Generic;

using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Generic
{
    /// <summary>
    /// Base class which holds parameters for a <see cref="GenericEditorUserControl"/>.
    /// </summary>
    public class GenericEditorParameters<TDto> : GenericEditorParameters where TDto : DtoBase
    {
        /// <summary>
        /// Only the constructor assigns this field, always to an empty read-only wrapper, so every
        /// instance exposes zero lookups and callers must handle an empty list.
        /// </summary>
        private readonly IReadOnlyList<GenericLookupInfo<TDto>> m_Lookups;

        /// <summary>
        /// Initializes a new instance of <see cref="GenericEditorParameters{TDto}"/>.
        /// </summary>
        public GenericEditorParameters(TDto targetObject, GenericCollectionEditorParameters<TDto> collectionEditorParameters) :
            base(targetObject, collectionEditorParameters)
        {
            // By default, no lookups are defined.
            m_Lookups = new List<GenericLookupInfo<TDto>>().AsReadOnly();
        }

        /// <summary>
        /// Gets the collection of items which provide lookup capabilities in the <see cref="GenericEditorUserControl"/>.
        /// </summary>
        /// <summary>Typed editor parameters: the typed delegates are adapted to the base's untyped ones.</summary>
        public GenericEditorParameters(TDto targetObject, System.Func<TDto> initNewObject, System.Func<TDto, System.Threading.Tasks.Task<TDto>> saveObjectAsync,
            System.Func<TDto, System.Threading.Tasks.Task<RenveFen.Data.DeleteObjectResult?>> deleteObject, IEnumerable<GenericLookupInfo<TDto>> lookups = null) :
            base(targetObject, () => initNewObject(), async dto => await saveObjectAsync((TDto)dto), dto => deleteObject((TDto)dto), lookups)
        {
            m_Lookups = new List<GenericLookupInfo<TDto>>(lookups ?? new List<GenericLookupInfo<TDto>>()).AsReadOnly();
        }

        public IReadOnlyList<GenericLookupInfo<TDto>> Lookups
        {
            // Every read of Lookups is traced at Info level, so reading it inside a per-row or
            // per-keystroke loop adds one trace entry per call.
            [Trace(TraceLevel = TraceLevel.Info)]
            get
            {
                return m_Lookups;
            }
        }

        /// <summary>
        /// Static inside a generic class, so each closed TDto type gets its own logger instance.
        /// </summary>
        private static readonly LoggerAdapter s_Log = LogManagerAdapter.GetLogger(typeof(GenericEditorParameters<TDto>));
    }
}
