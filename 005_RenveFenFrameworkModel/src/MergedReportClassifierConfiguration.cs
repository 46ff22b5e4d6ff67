/*
 * Maps the MergedReportClassifier entity onto table tbl_MergedReportClassifier for Entity
 * Framework 6 code-first, in the dbo schema unless another is passed. The constructor sets the
 * key, each column's SQL type, nullability and length, then ties every row to one classifier,
 * company and merged report and to two users. The mapping takes effect only once an instance is
 * added to a DbModelBuilder's configurations. Changes here alter the database schema the context
 * expects.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using System.Data.Entity;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model
{
    public class MergedReportClassifierConfiguration : EntityTypeConfiguration<MergedReportClassifier>
    {
        /// <summary>
        /// The parameterless form routes to the schema overload with dbo, so both ways of creating
        /// it apply the same mapping.
        /// </summary>
        public MergedReportClassifierConfiguration() : this("dbo") { }

        public MergedReportClassifierConfiguration(string schema) 
        {
            ToTable("tbl_MergedReportClassifier", schema);
            HasKey(x => x.MergedReportClassifierID);

            // The key is a uniqueidentifier set in code before saving, and that value is what gets
            // stored.
            Property(x => x.MergedReportClassifierID).HasColumnName(@"MergedReportClassifierID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.MergedReportID).HasColumnName(@"MergedReportID").HasColumnType("int").IsRequired();
            // HasMaxLength(300) on the bare nvarchar type yields nvarchar(300), so a key value
            // longer than 300 characters does not fit the column.
            Property(x => x.KeyValue).HasColumnName(@"KeyValue").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.ClassifierID).HasColumnName(@"ClassifierID").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.Classifier).WithMany(b => b.MergedReportClassifier).HasForeignKey(c => c.ClassifierID).WillCascadeOnDelete(false);
            HasRequired(a => a.Company).WithMany(b => b.MergedReportClassifier).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.MergedReportClassifier_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.MergedReport).WithMany(b => b.MergedReportClassifier).HasForeignKey(c => c.MergedReportID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.MergedReportClassifier_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
