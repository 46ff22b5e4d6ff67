/*
 * Represents one node of a classifier hierarchy: it belongs to a template, points at a classifier,
 * and may point at a parent node, and the node's children appear in the ClassifierTree1
 * collection. Its key is a GUID made in the constructor rather than by the database. New nodes
 * start active, with both dates set to the current local time.
 */
using System;
using System.Collections.Generic;
using RenveFen.Utilities.TypeForwarded;
using RenveFen.Tracer.Serilog.Adapters;
using System.Web;
using System.Data.Entity.Core.Objects.DataClasses;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace RenveFen.Framework.Model
{
    public class ClassifierTree 
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Classifier tree ID")]
        public System.Guid ClassifierTreeID { get; set; } // ClassifierTreeID (Primary key)

        [Required]
        [Display(Name = "Classifier template ID")]
        public int ClassifierTemplateID { get; set; } // ClassifierTemplateID

        /// <summary>
        /// Null marks a node with no parent, which is a root of its template's hierarchy.
        /// </summary>
        [Display(Name = "Parent classifier tree ID")]
        public System.Guid? ParentClassifierTreeID { get; set; } // ParentClassifierTreeID

        [Required]
        [Display(Name = "Classifier ID")]
        public int ClassifierID { get; set; } // ClassifierID

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; } // DateCreated

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; } // DateModified

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } // Active

        // One to many
        public ICollection<ClassifierTree> ClassifierTree1 { get; set; }

        // Lookup
        public Classifier Classifier { get; set; }

        public ClassifierTemplate ClassifierTemplate { get; set; }

        public ClassifierTree ClassifierTree_ParentClassifierTreeID { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        public ClassifierTree()
        {
            // Because the key exists before saving, parent and child links can be set up front; a
            // node loaded from the database has this value replaced by the stored one.
            ClassifierTreeID = System.Guid.NewGuid();
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = (bool)true;
            // The child collection starts empty so children can be added at once.
            ClassifierTree1 = new List<ClassifierTree>();
        }
    }
}
