/*
 * Entity for a saved import map under an integration definition: its name, data source type,
 * optional serialized table bytes, a settings string, a map version and details of the last import
 * run. Its DataImportMappedColumn rows describe each column of the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    
    public class DataImportMapDefinition
    {

        #region Constructors
        /// <summary>
        /// Only creates the empty column list; LastImportDate keeps DateTime.MinValue and
        /// MapVersion 0 until set.
        /// </summary>
        public DataImportMapDefinition()
        {
            this.DataImportMappedColumn = new List<DataImportMappedColumn>();
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Id")]
        public int Id { get; set; }
        
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Name")]
        public string Name { get; set; }
        
        [Required]
		[Display(Name = "Integration definition ID")]
        public int IntegrationDefinitionID { get; set; }
        
        [MaxLength(250)]
        [StringLength(250)]
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Data source type")]
        public string DataSourceType { get; set; }
        
		/// <summary>
		/// Optional byte array; no size limit is declared on it.
		/// </summary>
		[Display(Name = "Data table bytes")]
        public byte[] DataTableBytes { get; set; }
        
        [Required]
		[Display(Name = "Last import date")]
        public DateTime LastImportDate { get; set; }
        
        [MaxLength(250)]
        [StringLength(250)]
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Last import run by")]
        public string LastImportRunBy { get; set; }
        
        /// <summary>
        /// The only optional string here: without Required, null is allowed, up to 50 characters.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
		[Display(Name = "Tax period")]
        public string TaxPeriod { get; set; }
        
        [Required]
		[Display(Name = "Map version")]
        public int MapVersion { get; set; }
        
        /// <summary>
        /// Rejects null but accepts an empty string; no length attribute caps it.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Settings")]
        public string Settings { get; set; }

        #endregion

        #region Relationship properties
        public ICollection<DataImportMappedColumn> DataImportMappedColumn { get; set; }
        public IntegrationDefinition IntegrationDefinition { get; set; }
        #endregion


    }

}
