/*
 * Maps CalculationType to tbl_CalculationType, defaulting to the dbo schema. The schema
 * constructor adds the key, Code and Description on top of what
 * ModifiedFieldsWithActiveBaseObjectConfiguration maps.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class CalculationTypeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CalculationType>
    {
        public CalculationTypeConfiguration()
            : this("dbo")
        {
        }

        public CalculationTypeConfiguration(string schema)
        {
            ToTable("tbl_CalculationType", schema);
            HasKey(x => x.CalculationTypeID);

            Property(x => x.CalculationTypeID).HasColumnName("CalculationTypeID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Both text columns are required, so saving a null value fails, and they are capped at
            // 50 and 300 characters.
            Property(x => x.Code).HasColumnName("Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);

        }
    }
}
