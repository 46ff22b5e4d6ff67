using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DataIntegration
{
    /// <summary>
    /// Contiene las columnas que se mapean del documento origen, con las de la tabla destino.
    /// En caso de ser primary key es porque ya hay un registro con ese ID y por tanto se debe actualizar en lugar de insertar un nuevo row en la tabla.
    /// </summary>
    public class DataImportMappedColumn
    {
        public int DefinitionID { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Several mapped columns may be flagged; the code here does not limit it to one.
        /// </summary>
        public bool IsPrimaryKeyColumn{ get; set; }
        public string ColumnName { get; set; } //Nombre de la columna destino para el mapeo    
        public string MapsToSpreadSheetColumn { get; set; } //Nombre de la columna origen para el mapeo
        public bool DoImport { get; set; }
        public IntegrationColumnType Type { get; set; }

        public DataImportMappedColumn()
        {

        }

        public override string ToString()
        {
            // In this text, "unique" carries IsPrimaryKeyColumn and "GUID" carries the integer
            // DefinitionID, so read log lines with that in mind.
            return string.Format("ID:{0} Name:{1} unique:{2} GUID:{3}", this.ID, this.ColumnName, this.IsPrimaryKeyColumn, this.DefinitionID);
        }
    }
}
