using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    // ClassifierTree
    public class ClassifierTreeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ClassifierTree>
    {
        /// <summary>
        /// Each row is one node of a classifier tree inside a template, linked to its parent node.
        /// </summary>
        public ClassifierTreeConfiguration() : this("dbo")
        {
        }

        public ClassifierTreeConfiguration(string schema)
        {
            this.ToTable("tbl_ClassifierTree", schema);

            this.HasKey(x => x.ClassifierTreeID);

            // The key is a GUID marked database-generated, so EF expects the database to supply
            // the value on insert and reads it back.
            this.Property(x => x.ClassifierTreeID)
                .HasColumnName($"ClassifierTreeID")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            this.Property(x => x.ClassifierTemplateID)
                .HasColumnName($"ClassifierTemplateID")
                .HasColumnType("int")
                .IsRequired();

            // A null parent marks a root node, so one template can hold several roots.
            this.Property(x => x.ParentClassifierTreeID)
                .HasColumnName($"ParentClassifierTreeID")
                .HasColumnType("uniqueidentifier")
                .IsOptional();

            // Self-reference with cascade delete off. A node that still has children cannot be
            // deleted until those children are removed or moved under another parent.
            this.Property(x => x.ClassifierID)
                .HasColumnName($"ClassifierID")
                .HasColumnType("int")
                .IsRequired();

            // Foreign keys
            this.HasOptional(a => a.ParentClassifierTree)
                .WithMany(b => b.ClassifierTrees)
                .HasForeignKey(c => c.ParentClassifierTreeID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.Classifier)
                .WithMany(b => b.ClassifierTree)
                .HasForeignKey(c => c.ClassifierID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.ClassifierTemplate)
                .WithMany(b => b.ClassifierTree)
                .HasForeignKey(c => c.ClassifierTemplateID)
                .WillCascadeOnDelete(false);


            this.HasIndex(x => x.ClassifierTemplateID)
                .HasName("IX_tbl_ClassifierTree_ClassifierTemplateID");

            this.HasIndex(x => x.ParentClassifierTreeID)
                .HasName("IX_tbl_ClassifierTree_ParentClassifierTreeID");

            // Unique on the pair, so a classifier can appear only once within a template. The same
            // classifier can still appear in other templates.
            this.HasIndex(x => new { x.ClassifierTemplateID, x.ClassifierID })
                .HasName("IX_tbl_ClassifierTreeUnique")
                .IsUnique();
        }
    }
}
