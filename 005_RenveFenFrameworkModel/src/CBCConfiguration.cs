/*
 * Maps CBC to tbl_CBC with Entity Framework's fluent API, giving each property an explicit column
 * and SQL type. CBCID is an identity key, and there are three required relationships, to TaxPeriod
 * and User. The parameterless constructor uses the dbo schema, and the other constructor takes any
 * schema.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;


namespace RenveFen.Framework.Model
{
    public class CBCConfiguration : EntityTypeConfiguration<CBC>
    {
        public CBCConfiguration() : this("dbo")
        {
        }

        public CBCConfiguration(string schema)
        {
            ToTable("tbl_CBC", schema);            
            HasKey(x => x.CBCID);            
            // As an identity column, CBCID is assigned by the database on insert, so a value set
            // on a new entity is not used.
            Property(x => x.CBCID).HasColumnName(@"CBCID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.AllowEdit).HasColumnName(@"AllowEdit").HasColumnType("bit").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the point and 9 after, so 1234.5
            // is stored as 1234.500000000. Every money column below uses the same setting.
            Property(x => x.UnrelatedParty).HasColumnName(@"UnrelatedParty").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RelatedParty).HasColumnName(@"RelatedParty").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ProfitBeforeTax).HasColumnName(@"ProfitBeforeTax").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.IncomeTaxPaid).HasColumnName(@"IncomeTaxPaid").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.IncomeTaxAccrued).HasColumnName(@"IncomeTaxAccrued").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.StatedCapital).HasColumnName(@"StatedCapital").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.AccumulatedEarnings).HasColumnName(@"AccumulatedEarnings").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NumberOfEmployees).HasColumnName(@"NumberOfEmployees").HasColumnType("int").IsRequired();
            Property(x => x.TangibleAssets).HasColumnName(@"TangibleAssets").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            // The SQL datetime type is coarser than System.DateTime, so a value read back may
            // differ slightly from the DateTime.Now stamped in the constructor.
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // Two relationships point at User, and each has its own inverse collection so creator
            // and modifier stay distinct. Cascade delete is off, so removing a user does not
            // remove their CBC rows.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CBC_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_CBC_CreatedByUser
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CBC_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_CBC_ModifiedByUser
            HasRequired(a => a.TaxPeriod).WithMany(b => b.CBC).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false); // FK_tbl_CBC_TaxPeriod
        }
    }

}
