/*
 * Maps Classifier onto tbl_Classifier as a standalone row with an integer code, a name and a
 * system flag. No foreign keys or indexes are configured, so nothing here stops two rows from
 * sharing a Code or a name.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    // Classifier
    public class ClassifierConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Classifier>
    {
        public ClassifierConfiguration() : this("dbo")
        {
        }

        public ClassifierConfiguration(string schema)
        {
            this.ToTable("tbl_Classifier", schema);

            this.HasKey(x => x.ClassifierID);

            this.Property(x => x.ClassifierID)
                .HasColumnName($"ClassifierID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Required int with no uniqueness rule, so duplicate codes are accepted at this level.
            this.Property(x => x.Code)
                .HasColumnName($"Code")
                .HasColumnType("int")
                .IsRequired();

            // Required nvarchar capped at 500 characters; a longer name fails when saved.
            this.Property(x => x.ClassifierName)
                .HasColumnName($"ClassifierName")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(500);

            // Required bit column whose default SQL text is 0.
            this.Property(x => x.IsSystemClassifier)
                .HasColumnName($"IsSystemClassifier")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue($"0");
        }
    }
}
