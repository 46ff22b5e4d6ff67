namespace RenveFen.Data.DTO.CarbonX
{
    using System;

    /// <summary>
    /// Gives a numeric property the edit mask its editor uses, for example "P" for a percentage or
    /// "R####.##;-R####.##" for an amount. With UseMaskAsDisplayFormat the mask formats the shown
    /// value as well.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NumericEditMaskAttribute : Attribute
    {
        public NumericEditMaskAttribute(string mask)
        {
            this.Mask = mask;
        }

        public string Mask { get; }

        public bool UseMaskAsDisplayFormat { get; set; }
    }
}
