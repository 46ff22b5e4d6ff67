/*
 * Property-only attribute that pairs an enum type with an EnumsNET EnumFormat, which defaults to
 * DisplayName. The constructor rejects a null or non-enum type, so EnumType holds an enum on every
 * constructed instance.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    using System;
    using EnumsNET;

    [AttributeUsage(AttributeTargets.Property)]
    public class EnumsNetDataTypeAttribute : Attribute
    {
        private readonly Type enumType;
        private readonly EnumFormat enumFormat;

        public EnumsNetDataTypeAttribute(Type enumType, EnumFormat enumFormat = EnumFormat.DisplayName)
        {
            this.enumType = enumType ?? throw new ArgumentNullException(nameof(enumType));

            // Runs after the null check, so IsEnum is never read on null.
            if (!enumType.IsEnum)
            {
                throw new ArgumentException(nameof(enumType));
            }

            this.enumFormat = enumFormat;
        }

        public Type EnumType
        {
            get
            {
                return this.enumType;
            }
        }

        public EnumFormat EnumFormat
        {
            get
            {
                return this.enumFormat;
            }
        }
    }
}
