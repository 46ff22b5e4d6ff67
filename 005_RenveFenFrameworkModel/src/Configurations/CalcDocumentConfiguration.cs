/*
 * Maps the CalcDocument entity, a file's name and bytes kept for a tax period and calculation
 * type, to tbl_CalcDocument, optionally under a calc header. It sets the identity key, the
 * required and optional links, and a lookup index on period, type and file name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model.Configurations
{
    public class CalcDocumentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CalcDocument>
    {
        public CalcDocumentConfiguration() : this("dbo") { }
        public CalcDocumentConfiguration(string schema)
        {
            ToTable("tbl_CalcDocument", schema);

            HasKey(x => x.Id);

            Property(x => x.Id)
                .HasColumnName("CalcDocumentID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.TaxPeriodId)
                .HasColumnName("TaxPeriodID")
                .HasColumnType("int")
                .IsRequired();


            Property(x => x.CalculationTypeId)
                .HasColumnName("CalculationTypeID")
                .HasColumnType("int")
                .IsRequired();

            // The nvarchar type combined with HasMaxLength(300) gives an nvarchar(300) column, so
            // longer file names are rejected.
            Property(x => x.FileName)
               .HasColumnName("FileName")
               .HasColumnType("nvarchar")
               .IsRequired()
               .HasMaxLength(300);

            // The whole file is held in this varbinary(max) column, so loading a CalcDocument
            // entity reads all of its bytes.
            Property(x => x.SupportingDocument)
               .HasColumnName("SupportingDocument")
               .HasColumnType("varbinary(max)")
               .IsRequired();

            Property(x => x.CalcHeaderId)
                .HasColumnName("CalcHeaderId")
                .HasColumnType("int")
                .IsOptional();


            // Neither CalcHeader nor CalculationType gets a collection pointing back here, and
            // with cascade off a header or type cannot be deleted while documents still reference
            // it.
            HasOptional(a => a.CalcHeader).WithMany()
               .HasForeignKey(c => c.CalcHeaderId).WillCascadeOnDelete(false);

            HasRequired(a => a.CalculationType).WithMany().HasForeignKey(c => c.CalculationTypeId).WillCascadeOnDelete(false);

            // Not unique, so the same file name can be stored more than once for one period and
            // type; it only speeds lookups on those columns.
            HasIndex(x => new { x.TaxPeriodId, x.CalculationTypeId, x.FileName }).HasName("IX_tbl_CalcDocument_TaxPeriod_CalculationType_FileName");
        }
    }
}
