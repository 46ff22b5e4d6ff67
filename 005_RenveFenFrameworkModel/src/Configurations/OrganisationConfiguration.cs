using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Defines the configurations for Organisation entity
    /// </summary>
    public class OrganisationConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Organisation>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganisationConfiguration"/> class.
        /// </summary>
        public OrganisationConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrganisationConfiguration"/> class.
        /// </summary>
        /// <param name="schema">Database schema for Organisation</param>
        public OrganisationConfiguration(string schema)
        {
            // The schema argument lets the same mapping target another schema; the parameterless
            // constructor passes "dbo".
            ToTable("tbl_Organisation", schema);
            // The key is an identity column, so the database assigns it on insert and EF reads the
            // value back; a value set in code is not used.
            HasKey(x => x.OrganisationID);

            // Property configurations
            Property(x => x.OrganisationID).HasColumnName("OrganisationID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // A null name fails validation, as does one longer than 200 characters.
            Property(x => x.OrganisationName).HasColumnName("OrganisationName").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
        }
    }
}
