/*
 * Maps the mine type entity to tbl_MineType. It has an identity integer key and a required type
 * name of up to 20 characters, and an index on that name. The parameterless constructor uses the
 * "dbo" schema.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
  public class MineTypeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<MineType>
  {
    public MineTypeConfiguration()
        : this("dbo")
    {
    }

    public MineTypeConfiguration(string schema)
    {
      ToTable("tbl_MineType", schema);
      HasKey(x => x.MineTypeID);

      // The database assigns the key on insert.
      Property(x => x.MineTypeID)
          .HasColumnName("MineTypeID")
          .HasColumnType("int")
          .IsRequired()
          .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
      Property(x => x.TypeName)
          .HasColumnName("TypeName")
          .HasColumnType("nvarchar")
          .IsRequired()
          .HasMaxLength(20);

      //Table indexes
      HasIndex(x => x.TypeName)
          .HasName("IX_tbl_MineType_Unique");
    }
  }
}
