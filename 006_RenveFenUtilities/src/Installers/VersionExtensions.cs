/*
 * Formats a Version as major.minor.build and drops Revision; an unset Build shows as -1.
 */
using System;

namespace RenveFen.Utilities.Installers
{
    public static class VersionExtensions
    {
        public static string ToMsiVersionString(this Version version)
        {
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }
    }
}
