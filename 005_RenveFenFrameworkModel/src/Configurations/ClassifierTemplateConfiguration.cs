/*
 * Maps ClassifierTemplate onto tbl_ClassifierTemplate, which holds only an identity key and a
 * template name that must be unique across the table.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    // ClassifierTemplate
    public class ClassifierTemplateConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ClassifierTemplate>
    {
        public ClassifierTemplateConfiguration() : this("dbo")
        {
        }

        public ClassifierTemplateConfiguration(string schema)
        {
            this.ToTable("tbl_ClassifierTemplate", schema);

            this.HasKey(x => x.ClassifierTemplateID);

            this.Property(x => x.ClassifierTemplateID)
                .HasColumnName($"ClassifierTemplateID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Required and capped at 200 Unicode characters, so a longer name fails on save.
            this.Property(x => x.TemplateName)
                .HasColumnName($"TemplateName")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(200);

            // The database rejects a second template with the same name, so inserts and renames
            // must check for an existing name or handle the failed save.
            this.HasIndex(x => x.TemplateName)
                .HasName("IX_tbl_ClassifierTemplateUnique")
                .IsUnique();
        }
    }
}
