/*
 * Maps the ITLHeader entity to table tbl_ITLHeader with the Entity Framework 6 fluent API, in the
 * schema passed in or "dbo" through the parameterless constructor. The constructor sets each
 * column's name and SQL type and makes the key database-generated. It also ties every header to a
 * Company, a TaxPeriod and two User rows through required foreign keys that never cascade on
 * delete. These rules take effect when an instance is registered with the model builder.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using RenveFen.Data.Model;
using RenveFen.Utilities;
using RenveFen.Data;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Defines a EntityTypeConfiguration for the Entity model ITLHeader.
    /// </summary>
    public class ITLHeaderConfiguration : EntityTypeConfiguration<ITLHeader>
    {
        /// <summary>
        /// Initializes a new instance of the ITLHeaderConfiguration class.
        /// </summary>
        public ITLHeaderConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the ITLHeaderConfiguration class with the default schema.
        /// </summary>
        /// <param name="schema">The schema of the database</param>
        public ITLHeaderConfiguration(string schema)
        {
        	//Mapping
            ToTable("tbl_ITLHeader", schema);
            HasKey(x => x.ITLHeaderID);
            // Identity means SQL Server assigns ITLHeaderID on insert; EF leaves any value set in
            // code out of the INSERT and writes the generated key back onto the entity afterwards.
            Property(x => x.ITLHeaderID).HasColumnName("ITLHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // SQL datetime holds a narrower range than .NET DateTime, so an unset DateTime would
            // fail on save; the ITLHeader constructor avoids this by setting both dates to
            // DateTime.Now.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Relationship
            this.HasRequired(a => a.Company)
                .WithMany(b => b.ITLHeader)
                .HasForeignKey(c => c.CompanyID)
                .WillCascadeOnDelete(false);
            // Created and modified user are two separate relationships to User, so each names its
            // own inverse collection; sharing one collection would leave EF unable to tell which
            // foreign key fills it.
            this.HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.ITLHeader_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.ITLHeader_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);
            // With cascade off, deleting a TaxPeriod, Company or User that headers still reference
            // is refused by the foreign key instead of removing those headers.
            this.HasRequired(a => a.TaxPeriod)
                .WithMany(b => b.ITLHeader)
                .HasForeignKey(c => c.TaxPeriodID)
                .WillCascadeOnDelete(false);
        }
    }
}
