/*
 * Maps TRDocument to tbl_TRDocument, storing a file name and its binary content together with a
 * year and a calculation type. The parameterless constructor uses the "dbo" schema.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRDocumentConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRDocument>
    {
        public TRDocumentConfiguration() : this("dbo") { }

        public TRDocumentConfiguration(string schema)
        {
            ToTable("tbl_TRDocument", schema);
            HasKey(x => x.TRDocumentID); 
            //Properties
            Property(x => x.TRDocumentID).IsRequired().HasColumnName(@"TRDocumentID").HasColumnType("bigint").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).IsRequired().HasColumnName(@"TRYearID").HasColumnType("int");
            // CalculationTypeID gets a default of 1 through HasDefaultSqlValue. The
            // CalculationType relationship below uses WithMany() with no inverse collection.
            Property(x => x.CalculationTypeID).IsRequired().HasDefaultSqlValue("1").HasColumnName(@"CalculationTypeID").HasColumnType("int");
            Property(x => x.FileName).IsRequired().HasColumnName(@"FileName").HasColumnType("nvarchar").HasMaxLength(300);
            // The whole content sits in a required varbinary(max) column, so loading a TRDocument
            // entity also loads these bytes unless a query projects them away.
            Property(x => x.SupportingDocument).IsRequired().HasColumnName(@"SupportingDocument").HasColumnType("varbinary(max)");
            //Navigations              
            HasRequired(a => a.CalculationType).WithMany().HasForeignKey(c => c.CalculationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear).WithMany(b => b.TRDocument).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);
            // This index over year, calculation type and file name is not unique, so the same file
            // name may appear more than once for one year and type.
            HasIndex(x => new { x.TRYearID, x.CalculationTypeID, x.FileName }).HasName("IX_tbl_TRDocument_TRYear_CalculationType_FileName");
        }
    }
}
