/*
 * Entity for one column in a data import map: its name, whether it is a key column, an optional
 * spreadsheet column it maps to, and whether to import it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class DataImportMappedColumn
    {

        #region Constructors
        /// <summary>
        /// Sets IsPrimaryKeyColumn to false, which is already the bool default; DoImport also
        /// starts false.
        /// </summary>
        public DataImportMappedColumn()
        {
            this.IsPrimaryKeyColumn = false;
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Id")]
        public int Id { get; set; }
        
        [Required]
		[Display(Name = "Definition ID")]
        public int DefinitionID { get; set; }
        
        /// <summary>
        /// Rejects null but allows an empty name, up to 50 characters.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Column name")]
        public string ColumnName { get; set; }
        
        [Required]
		[Display(Name = "Is primary key column")]
        public bool IsPrimaryKeyColumn { get; set; }
        
        /// <summary>
        /// Optional and nullable, up to 50 characters.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
		[Display(Name = "Maps to spread sheet column")]
        public string MapsToSpreadSheetColumn { get; set; }
        
        [Required]
		[Display(Name = "Do import")]
        public bool DoImport { get; set; }

        #endregion

        #region Relationship properties
        public DataImportMapDefinition DataImportMapDefinition { get; set; }
        #endregion


    }

}
