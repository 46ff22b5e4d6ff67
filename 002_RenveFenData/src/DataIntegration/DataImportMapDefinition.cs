/*
 * An import map definition that starts with an empty list of mapped columns.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DataIntegration
{
    public class DataImportMapDefinition : ImportBase
    {
        public DataImportMapDefinition()
        {
            // Starting empty lets callers add column mappings without first checking for null.
            this.MappedColumns = new List<DataImportMappedColumn>();
        }
    }
}
