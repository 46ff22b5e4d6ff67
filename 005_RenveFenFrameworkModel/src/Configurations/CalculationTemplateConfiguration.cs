/*
 * Maps CalculationTemplate to tbl_CalculationTemplate, defaulting to the dbo schema. This mapping
 * is added on top of ModifiedFieldsWithActiveBaseObjectConfiguration, whose constructor runs
 * first. A template needs a company, may also name a controlled foreign company, and its name must
 * be unique within that pair.
 */
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class CalculationTemplateConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CalculationTemplate>
    {
        public CalculationTemplateConfiguration()
            : this("dbo")
        {
        }

        public CalculationTemplateConfiguration(string schema)
        {
            ToTable("tbl_CalculationTemplate", schema);
            HasKey(x => x.CalculationTemplateID);

            Property(x => x.CalculationTemplateID).HasColumnName("CalculationTemplateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.TemplateName).HasColumnName("TemplateName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.Hidden).HasColumnName("Hidden").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.ControlledForeignCompanyId).HasColumnName("ControlledForeignCompanyId").HasColumnType("int").IsOptional();
            // No maximum length is set, so EF6 maps TemplateState to nvarchar(max) on SQL Server.
            Property(x => x.TemplateState).HasColumnName("TemplateState").HasColumnType("nvarchar").IsOptional();

            HasOptional(a => a.ControlledForeignCompany).WithMany(b => b.CalculationTemplate).HasForeignKey(c => c.ControlledForeignCompanyId).WillCascadeOnDelete(false);
            
            HasRequired(a => a.Company).WithMany(b => b.CalculationTemplate).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);

            // SQL Server treats NULLs as equal in a unique index. A company can therefore have
            // only one template named, for example, "Base" with no controlled foreign company, and
            // one more for each distinct ControlledForeignCompanyId.
            HasIndex(x => new { x.CompanyID, x.TemplateName, x.ControlledForeignCompanyId }).IsUnique().HasName("IX_tbl_CalculationTemplate_Unique");

        }
    }
}
