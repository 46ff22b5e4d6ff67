using EnumsNET;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// The enum format the style list names its styles' full names with
        /// (<c>StyleName.X.AsString(EnumFormat.FullyQualifiedName)</c> in CreateStyleList): a custom
        /// Enums.NET format giving the member qualified by its enum type's full name, e.g.
        /// "RenveFen.Data.Grid.StyleName.SummaryHeader". Nested here, so inside GlobalLogic it stands
        /// before EnumsNET.EnumFormat, which has no such member.
        /// </summary>
        private static class EnumFormat
        {
            public static readonly EnumsNET.EnumFormat FullyQualifiedName =
                Enums.RegisterCustomEnumFormat(member => member.Value.GetType().FullName + "." + member.Name);
        }
    }
}
