/*
 * Maps CalculationItemType to tbl_CalculationItemType for Entity Framework 6. The parameterless
 * constructor passes "dbo" to the schema constructor, which sets the table, the key and both
 * columns.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;

    public partial class CalculationItemTypeConfiguration : EntityTypeConfiguration<CalculationItemType>
    {
        public CalculationItemTypeConfiguration()
            : this("dbo")
        {
        }

        public CalculationItemTypeConfiguration(string schema)
        {
            ToTable("tbl_CalculationItemType", schema);
            HasKey(x => x.CalculationItemTypeID);
            Property(x => x.CalculationItemTypeID).HasColumnName("CalculationItemTypeID").HasColumnType("int").IsRequired();
            // EntityTypeCode must be present and holds at most 10 characters of nvarchar.
            Property(x => x.EntityTypeCode).HasColumnName("EntityTypeCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(10);
        }
    }
}
