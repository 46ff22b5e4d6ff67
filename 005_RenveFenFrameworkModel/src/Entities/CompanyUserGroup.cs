/*
 * Joins one company to one user group through the two required ids, with navigation properties to
 * both sides. New links start active, with both timestamps set to the local time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class CompanyUserGroup : ModifiedFieldsWithActiveBaseObject
    {
        public CompanyUserGroup()
        {
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Company user group ID")]
        public int CompanyUserGroupID { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        [Required]
        [Display(Name = "User group ID")]
        public int UserGroupID { get; set; }

        public Company Company { get; set; }

        public UserGroup UserGroup { get; set; }
    }
}
