/*
 * Maps Template onto tbl_Template with an identity key, a required name of at most 50 characters
 * and a Hidden flag.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    // Template
    public class TemplateConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Template>
    {
        public TemplateConfiguration()
            : this("dbo")
        {
        }

        public TemplateConfiguration(string schema)
        {
            ToTable("tbl_Template", schema);
            HasKey(x => x.TemplateID);
            Property(x => x.TemplateID).HasColumnName("TemplateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TemplateName).HasColumnName("TemplateName").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.Hidden).HasColumnName("Hidden").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");

            // Unlike the tax tables, the unique index covers the name alone and leaves out Active,
            // so an inactive template still blocks reuse of its name.
            HasIndex(x => x.TemplateName).HasName("IX_tbl_Template").IsUnique();
        }
    }
}
