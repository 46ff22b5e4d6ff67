using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using System.Linq.Expressions;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Defines the configurations for PDFReportData entity
    /// </summary>
    public class PDFReportDataConfiguration : EntityTypeConfiguration<PDFReportData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PDFReportDataConfiguration"/> class.
        /// </summary>
        public PDFReportDataConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFReportDataConfiguration"/> class.
        /// </summary>
        /// <param name="schema">Database schema for PDFReportData</param>
        public PDFReportDataConfiguration(string schema)
        {
            // This type derives from EntityTypeConfiguration directly, so it gets no Active column
            // or the modified-field mappings.
            ToTable("tbl_PDFReportData", schema);
            HasKey(x => x.ID);

            // Property configurations
            Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // 36 characters is exactly the hyphenated text form of a GUID (8-4-4-4-12 digits plus
            // four hyphens). As fixed-length char, shorter values are padded with spaces when read
            // back.
            Property(x => x.ReportGUID).HasColumnName("ReportGUID").HasColumnType("char").IsOptional().IsFixedLength().IsUnicode(false).HasMaxLength(36);
            Property(x => x.ReportName).HasColumnName("ReportName").HasColumnType("nvarchar").IsOptional().HasMaxLength(300);
            // Every column except the key is optional, so a row may hold only the rendered file,
            // only the source data, or neither.
            Property(x => x.ReportData).HasColumnName("ReportData").HasColumnType("nvarchar(max)").IsOptional();
            // The whole PDF is stored inline and loads with the entity unless the query projects
            // this column out.
            Property(x => x.PDFFileData).HasColumnName("PDFFileData").HasColumnType("varbinary(max)").IsOptional();
            Property(x => x.Icon).HasColumnName("Icon").HasColumnType("int").IsOptional();
        }
    }
}
