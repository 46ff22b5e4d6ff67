/*
 * Maps DDEnumeration to DD_Enumerations, in schema "dbo" unless another is given, keyed on two
 * required text columns.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;

    public partial class DDEnumerationConfiguration : EntityTypeConfiguration<RenveFen.Framework.Model.Entities.DDEnumeration>
    {
        public DDEnumerationConfiguration()
            : this("dbo")
        {
        }
    
        public DDEnumerationConfiguration(string schema)
        {
            ToTable("DD_Enumerations", schema);
            // The key is the pair of columns, so one Name may recur under different CustomerName
            // values.
            HasKey(x => new { x.CustomerName, x.Name });
            Property(x => x.CustomerName).HasColumnName("CustomerName").HasColumnType("nvarchar").IsRequired().HasMaxLength(128);
            Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar").IsRequired().HasMaxLength(128);
            // Runs last so a partial implementation can adjust this mapping; without one, the call
            // compiles away.
            InitializePartial();
        }

        partial void InitializePartial();
    }
}
