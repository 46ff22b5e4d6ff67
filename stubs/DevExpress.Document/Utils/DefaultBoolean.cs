// Stand-in for the DevExpress library (DevExpress.Utils): a three-state boolean option.
namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}
