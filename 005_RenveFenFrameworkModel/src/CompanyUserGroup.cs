/*
 * CompanyUserGroup is an entity that links one company to one user group, with a creator, a
 * modifier, timestamps and an active flag. The constructor stamps both dates with separate
 * DateTime.Now calls and marks the row active. CompanyID and UserGroupID are the links, with
 * Company and UserGroup as their navigation properties.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class CompanyUserGroup
    {
        public CompanyUserGroup()
        {
            // The defaults suit a new link; the creator and modifier IDs stay 0 until set.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }
    
        #region Primitive Properties
    
        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Company user group ID")]
        public int CompanyUserGroupID { get; set; }
        
        /// <summary>
        /// CompanyID and UserGroupID together say which company a user group is linked to; the
        /// Company and UserGroup navigation properties below refer to the same rows.
        /// </summary>
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }
        
        [Required]
        [Display(Name = "User group ID")]
        public int UserGroupID { get; set; }
        
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        
        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }
        
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        
        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }
        
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// These navigation properties are not set by the constructor and stay null until assigned
        /// or loaded.
        /// </summary>
        public Company Company { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }
        public UserGroup UserGroup { get; set; }

        #endregion
    }
}
