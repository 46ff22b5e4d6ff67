/*
 * Maps the ProvEstimationType lookup entity to its table: an identity key, a short unique code, a
 * description and three required usage flags. Line modes and header column values in this model
 * refer to it through ProvEstimationTypeID.
 */
using RenveFen.Framework.Model.Infrastructure;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Configurations
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.ModelConfiguration;
	using Entities;
    
    
    // tbl_ProvEstimationType
    public class ProvEstimationTypeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.ProvEstimationType>
    {
        /// <summary>
        /// Chains to the schema constructor so the table defaults to the dbo schema.
        /// </summary>
        public ProvEstimationTypeConfiguration() : this("dbo")
        {
        }
    
        public ProvEstimationTypeConfiguration(string schema)
        {
            ToTable("tbl_ProvEstimationType", schema);
			HasKey(x => x.ProvEstimationTypeID);			
			Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			// Code holds at most five characters, and the unique index below allows each code only
			// once.
			Property(x => x.Code).HasColumnName("Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(5);
			Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
			// The three flags are required bits, and each is given "0" through HasDefaultSqlValue
			// from the Infrastructure namespace.
			Property(x => x.UseAccrual).HasColumnName("UseAccrual").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.UseEstimate).HasColumnName("UseEstimate").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
			Property(x => x.UseProjection).HasColumnName("UseProjection").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");


			// Indexes
			HasIndex(x => x.Code).HasName("IX_tbl_ProvEstimationType_Unique").IsUnique();
        }
    }

}
