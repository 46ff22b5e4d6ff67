/*
 * Maps workbooks onto tbl_Workbook. Each workbook belongs to a required company and is tied to a
 * calculation by type and ID. The class extends ModifiedFieldsWithActiveBaseObjectConfiguration,
 * as the worksheet configurations do. This constructor adds only the workbook columns, the company
 * foreign key and two named indexes.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class WorkbookConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Workbook>
    {
        public WorkbookConfiguration()
            : this("dbo")
        {
        }

        public WorkbookConfiguration(string schema)
        {
            ToTable("tbl_Workbook", schema);
            HasKey(x => x.WorkbookID);
            Property(x => x.WorkbookID).HasColumnName("WorkbookID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            // The "TP" default matches the one set on CalculationType in the worksheet attachment
            // and mapping tables.
            Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("nvarchar").IsRequired().HasMaxLength(10).HasStringDefaultSqlValue("TP");
            Property(x => x.CalculationID).HasColumnName("CalculationID").HasColumnType("int").IsRequired();
            Property(x => x.OriginalFile).HasColumnName("OriginalFile").HasColumnType("varbinary(max)").IsRequired();
            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.Workbook).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // This composite index is not unique, so several workbooks may point at the same
            // calculation type and ID. Deleting a company that still has workbooks is rejected
            // because the foreign key does not cascade.
            HasIndex(x => new { x.CalculationType, x.CalculationID }).HasName("IX_tbl_Workbook_CalculationType_CalculationID");
            HasIndex(x => x.CompanyID).HasName("IX_tbl_Workbook_CompanyID");
        }
    }
}
