/*
 * Maps the DDTView entity onto the tbl_DDTView table for Entity Framework 6. It sets the key, the
 * column types and the required link to its DDTHeader. The parameterless constructor fixes the
 * schema at dbo, and the other constructor takes any schema name.
 */
namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DDTViewConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DDTView>
    {
        public DDTViewConfiguration()
            : this("dbo")
        {
        }

        public DDTViewConfiguration(string schema)
        {
            ToTable("tbl_DDTView", schema);
            HasKey(x => x.DDTViewID);
            // Identity means the database assigns DDTViewID on insert, and EF writes the value
            // back to the entity after SaveChanges.
            Property(x => x.DDTViewID).HasColumnName("DDTViewID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
            Property(x => x.DDTHeaderID).HasColumnName("DDTHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.UseForJournals).HasColumnName("UseForJournals").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.DDTHeader).WithMany(b => b.DDTView).HasForeignKey(c => c.DDTHeaderID).WillCascadeOnDelete(false); // FK_DDTView_DDTHeader
        }
    }
    // DDTView
}
