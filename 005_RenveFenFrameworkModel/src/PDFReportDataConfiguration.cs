/*
 * Maps PDFReportData onto tbl_PDFReportData for Entity Framework 6 code-first, in dbo unless
 * another schema is given. Apart from the identity key, every column may be NULL, and no relation
 * to other tables is declared.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using System.Data.Entity;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model
{
    public class PDFReportDataConfiguration : EntityTypeConfiguration<PDFReportData>
    {
        public PDFReportDataConfiguration() : this("dbo") { }

        public PDFReportDataConfiguration(string schema) 
        {
            ToTable("tbl_PDFReportData", schema);
            HasKey(x => x.ID);

            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // IsUnicode(false) and IsFixedLength give a non-Unicode char(36) column. That length
            // fits the hyphenated GUID text form, and shorter values come back padded with spaces.
            Property(x => x.ReportGUID).HasColumnName(@"ReportGUID").HasColumnType("char").IsOptional().IsUnicode(false).IsFixedLength().HasMaxLength(36);
            Property(x => x.ReportName).HasColumnName(@"ReportName").HasColumnType("nvarchar").IsOptional().HasMaxLength(300);
            Property(x => x.ReportData).HasColumnName(@"ReportData").HasColumnType("nvarchar(max)").IsOptional();
            Property(x => x.PDFFileData).HasColumnName(@"PDFFileData").HasColumnType("varbinary(max)").IsOptional();
            Property(x => x.Icon).HasColumnName(@"Icon").HasColumnType("int").IsOptional();
        }
    }
}
