/*
 * Feature and schema-version pair, with a flag marking the current version.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_SchemaVersion
    {
        /// <summary>
        /// Composite key: Feature first, then CompatibleSchemaVersion, per the Column orders. One
        /// feature can have several version rows.
        /// </summary>
        [MaxLength(128)]
        [StringLength(128)]
        [Required(AllowEmptyStrings=true)]
        [Column( Order =1)]
        [Key]
        public string Feature { get; set; }
        
        [MaxLength(128)]
        [StringLength(128)]
        [Required(AllowEmptyStrings=true)]
        [Column( Order =2)]
        [Key]
        public string CompatibleSchemaVersion { get; set; }
        
        [Required]
        public bool IsCurrentVersion { get; set; }
    }
}
