/*
 * Defines one integration for a named sheet of a workbook, effective from a given date. It owns
 * its columns and data import map definitions and can name one column as its unique identifier. It
 * has no base class. The constructor marks it active, clears IsReconSheet, sets Settings to an
 * empty string and creates empty collections; EffectiveDate, WorkBookID and SheetName are left for
 * the caller to set.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class IntegrationDefinition
    {    
        public IntegrationDefinition()
        {
            this.Active = true;
            this.IsReconSheet = false;
            // Settings starts empty rather than null so that it meets
            // Required(AllowEmptyStrings=true).
            this.Settings = "";
            this.DataImportMapDefinition = new List<DataImportMapDefinition>();
            this.IntegrationColumn_IntegrationDefinitionID = new List<IntegrationColumn>();
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Id")]
        public int ID { get; set; }
        
        [Required]
        [Display(Name="Effective date")]
        public System.DateTime EffectiveDate { get; set; }
        
        /// <summary>
        /// Nullable, so a definition may have no unique identifier column.
        /// </summary>
        [Display(Name="Unique identifier integration column ID")]
        public Nullable<int> UniqueIdentifierIntegrationColumnID { get; set; }
        
        [Required]
        [Display(Name="Work book ID")]
        public int WorkBookID { get; set; }
        
        [MaxLength(250)]
        [StringLength(250)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Sheet name")]
        public string SheetName { get; set; }
        
        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; }
        
        [Required]
        [Display(Name="Is recon sheet")]
        public bool IsReconSheet { get; set; }
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Settings")]
        public string Settings { get; set; }
    
        public ICollection<DataImportMapDefinition> DataImportMapDefinition { get; set; }
        public ICollection<IntegrationColumn> IntegrationColumn_IntegrationDefinitionID { get; set; }
        public IntegrationColumn UniqueIdentifierIntegrationColumn { get; set; }
        public Workbook Workbook { get; set; }
    }
}
