using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
  public class MergedReportClassifierConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<MergedReportClassifier>
  {
    public MergedReportClassifierConfiguration()
        : this("dbo")
    {
    }

    public MergedReportClassifierConfiguration(string schema)
    {
      ToTable("tbl_MergedReportClassifier", schema);
      HasKey(x => x.MergedReportClassifierID);

      // DatabaseGeneratedOption.None means the database does not generate this GUID. The code must
      // set MergedReportClassifierID before insert, or a second new row would also carry
      // Guid.Empty and be rejected as a duplicate key.
      Property(x => x.MergedReportClassifierID)
          .HasColumnName("MergedReportClassifierID")
          .HasColumnType("uniqueidentifier")
          .IsRequired()
          .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
      Property(x => x.CompanyID)
          .HasColumnName("CompanyID")
          .HasColumnType("int")
          .IsRequired();
      Property(x => x.MergedReportID)
          .HasColumnName("MergedReportID")
          .HasColumnType("int")
          .IsRequired();
      Property(x => x.KeyValue)
          .HasColumnName("KeyValue")
          .HasColumnType("nvarchar")
          .IsRequired()
          .HasMaxLength(300);
      Property(x => x.ClassifierID)
          .HasColumnName("ClassifierID")
          .HasColumnType("int")
          .IsRequired();

      //Table Relations
      HasRequired(a => a.Classifier)
          .WithMany(b => b.MergedReportClassifier)
          .HasForeignKey(c => c.ClassifierID)
          .WillCascadeOnDelete(false);
      // Cascade is off, so the database rejects deleting a company, classifier or merged report
      // while any classifier row still references it.
      HasRequired(a => a.Company)
          .WithMany(b => b.MergedReportClassifier)
          .HasForeignKey(c => c.CompanyID)
          .WillCascadeOnDelete(false);
      HasRequired(a => a.MergedReport)
          .WithMany(b => b.MergedReportClassifier)
          .HasForeignKey(c => c.MergedReportID)
          .WillCascadeOnDelete(false);

      //Table indexes
      HasIndex(x => new { x.MergedReportID, x.ClassifierID })
          .HasName("IX_tbl_MergedReportClassifier_MergedReportID_ClassifierID");
      // At most one row may exist per company and merged report pair. For example, a second row
      // with CompanyID 5 and MergedReportID 12 is rejected even if its KeyValue differs.
      HasIndex(x => new { x.CompanyID, x.MergedReportID })
          .HasName("IX_tbl_MergedReportClassifier_Unique_Company_MergedReportID")
          .IsUnique();
      // Within one merged report, each KeyValue may occur only once.
      HasIndex(x => new { x.MergedReportID, x.KeyValue })
          .HasName("IX_tbl_MergedReportClassifier_Unique_MergedReportID_KeyValue")
          .IsUnique();
    }
  }
}
