/*
 * Links one GLRItem under a GLRHeader to an optional DISBSItem and an optional DDTItem, with
 * navigation properties for all four. The constructor only stamps local creation and modification
 * times and marks the mapping active.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class GLRMapping : ModifiedFieldsWithActiveBaseObject
    {
        public GLRMapping()
        {
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Glrm apping ID")]
        public long GLRMappingID { get; set; }
        
        [Required]
        [Display(Name="Glrh eader ID")]
        public int GLRHeaderID { get; set; }
        
        [Required]
        [Display(Name="Glri tem ID")]
        public long GLRItemID { get; set; }
        
        /// <summary>
        /// Both target IDs are nullable, and nothing in this class requires either to be set, so a
        /// mapping may point to one, both or neither.
        /// </summary>
        [Display(Name="Disbsi tem ID")]
        public Nullable<long> DISBSItemID { get; set; }
        
        [Display(Name="Ddti tem ID")]
        public Nullable<long> DDTItemID { get; set; }
    
        public DDTItem DDTItem { get; set; }
        public DISBSItem DISBSItem { get; set; }
        public GLRHeader GLRHeader { get; set; }
        public GLRItem GLRItem { get; set; }
    }
}
