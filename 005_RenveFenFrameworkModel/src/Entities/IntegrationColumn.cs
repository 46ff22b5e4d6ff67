/*
 * Describes one named, typed column of an integration definition, with optional tag values, an
 * optional source column, a Sequence, a Settings string and a unique-key flag. It has no base
 * class and declares its own Active flag. The constructor sets Sequence to 0, Active to true,
 * Settings to an empty string and IsPartOfUniqueKey to false. It also creates empty lists for the
 * columns and definitions that refer back to this column.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class IntegrationColumn
    {    
        public IntegrationColumn()
        {
            this.Sequence = 0;
            this.Active = true;
            // An empty Settings string passes Required(AllowEmptyStrings=true), whereas a null
            // string, the default, would fail validation.
            this.Settings = "";
            this.IsPartOfUniqueKey = false;
            this.IntegrationColumn1 = new List<IntegrationColumn>();
            this.IntegrationDefinition_UniqueIdentifierIntegrationColumnID = new List<IntegrationDefinition>();
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Id")]
        public int ID { get; set; }
        
        [Required]
        [Display(Name="Unique ID")]
        public System.Guid UniqueID { get; set; }
        
        [Required]
        [Display(Name="Integration definition ID")]
        public int IntegrationDefinitionID { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Name")]
        public string Name { get; set; }
        
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Type")]
        public string Type { get; set; }
        
        [Display(Name="Tag values")]
        public string TagValues { get; set; }
        
        /// <summary>
        /// SourceColumnID is nullable, so a column need not have a source.
        /// </summary>
        [Display(Name="Source column ID")]
        public Nullable<int> SourceColumnID { get; set; }
        
        [Required]
        [Display(Name="Sequence")]
        public int Sequence { get; set; }
        
        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; }
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Settings")]
        public string Settings { get; set; }
        
        [Required]
        [Display(Name="Is part of unique key")]
        public bool IsPartOfUniqueKey { get; set; }
    
        /// <summary>
        /// This collection and the single IntegrationColumn_SourceColumnID navigation are both
        /// typed as this class, so columns can refer to other columns.
        /// </summary>
        public ICollection<IntegrationColumn> IntegrationColumn1 { get; set; }
        public ICollection<IntegrationDefinition> IntegrationDefinition_UniqueIdentifierIntegrationColumnID { get; set; }
        public IntegrationColumn IntegrationColumn_SourceColumnID { get; set; }
        public IntegrationDefinition IntegrationDefinition_IntegrationDefinitionID { get; set; }
    }
}
