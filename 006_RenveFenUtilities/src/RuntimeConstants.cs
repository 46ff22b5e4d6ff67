/// <summary>
/// Holds a fixed expected database version and a testing-build check that always returns false.
/// </summary>
internal static class RuntimeConstants
{
    public const int EXPECTED_DATABASE_VERSION = 161;

    public static bool IsTestingBuild()
    {
        return false;
    }
}
