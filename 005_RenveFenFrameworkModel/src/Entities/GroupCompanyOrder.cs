/*
 * Records the position of one company within one group, linking GroupID and CompanyID to their
 * navigation objects. The constructor starts Sequence at zero, stamps local creation and
 * modification times and marks the entry active.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class GroupCompanyOrder : ModifiedFieldsWithActiveBaseObject
    {
        public GroupCompanyOrder()
        {
            this.Sequence = 0;
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Group company order ID")]
        public int GroupCompanyOrderID { get; set; }
        
        [Required]
        [Display(Name="Group ID")]
        public int GroupID { get; set; }
        
        /// <summary>
        /// This class does not check that a group and company pair is unique, nor that Sequence
        /// values are unique within a group.
        /// </summary>
        [Required]
        [Display(Name="Company ID")]
        public int CompanyID { get; set; }
        
        [Required]
        [Display(Name="Sequence")]
        public int Sequence { get; set; }
    
        public Company Company { get; set; }
        public Group Group { get; set; }
    }
}
