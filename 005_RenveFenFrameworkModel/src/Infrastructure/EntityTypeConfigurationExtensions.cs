/*
 * Records SQL check and unique constraints as Entity Framework table annotations. Each key is
 * built from the constraint type's prefix plus a name, and each value holds the check expression
 * or the column list.
 */
using System;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model.Infrastructure
{
    public static class EntityTypeConfigurationExtensions
    {
        public enum SqlConstraintType
        {
            Check,
            Unique,
        }

        public static string ConstraintAnnotationKey(SqlConstraintType sqlConstraintType)
        {
            // The enum name goes into the key, so Check gives "CheckConstraint_" and Unique gives
            // "UniqueConstraint_".
            return $"{sqlConstraintType}Constraint_";
        }

        public static void HasCheckConstraint<T>(this EntityTypeConfiguration<T> entityTypeConfiguration, string name, string checkExpression) where T : class
        {
            entityTypeConfiguration.HasTableAnnotation($"{ConstraintAnnotationKey(SqlConstraintType.Check)}{name}", checkExpression);
        }

        public static void HasUniqueConstraint<T>(this EntityTypeConfiguration<T> entityTypeConfiguration, string commaSeperatedUniqueColumnList, string namePrefix = null) where T : class
        {
            // Example: columns "A, B" with no prefix become the key "UniqueConstraint_A_B",
            // because commas turn into underscores and spaces are then removed. The value stays
            // the original "A, B".
            entityTypeConfiguration.HasTableAnnotation($"{ConstraintAnnotationKey(SqlConstraintType.Unique)}{namePrefix ?? string.Empty}{commaSeperatedUniqueColumnList.Replace(",", "_").Replace(" ", "")}", commaSeperatedUniqueColumnList);
        }
    }
}
