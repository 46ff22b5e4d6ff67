/*
 * Maps Classifier onto the table tbl_Classifier with Entity Framework's fluent API. It fixes each
 * column's name, SQL type and nullability, makes the key an identity column, and ties both user
 * IDs to required User relations.
 */
using RenveFen.Utilities.TypeForwarded;

namespace RenveFen.Framework.Model
{
    public class ClassifierConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Classifier>
    {
        /// <summary>
        /// Uses the dbo schema when none is given.
        /// </summary>
        public ClassifierConfiguration()
            : this("dbo")
        {
        }

        public ClassifierConfiguration(string schema)
        {
            ToTable("tbl_Classifier", schema);
            HasKey(x => x.ClassifierID);

            // The database assigns this value on insert, so a value set in code beforehand is not
            // stored.
            Property(x => x.ClassifierID).HasColumnName("ClassifierID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity); // Identity
            Property(x => x.Code).HasColumnName("Code").HasColumnType("int").IsRequired();
            Property(x => x.ClassifierName).HasColumnName("ClassifierName").HasColumnType("nvarchar").IsRequired().HasMaxLength(500);
            Property(x => x.IsSystemClassifier).HasColumnName("IsSystemClassifier").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // SQL datetime keeps time only to about a three-hundredth of a second, so DateTime
            // values are rounded when stored.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.Classifier_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_Classifier_tbl_User_CreatedByUserID
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.Classifier_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_Classifier_tbl_User_ModifiedByUserID
        }
    }
}
