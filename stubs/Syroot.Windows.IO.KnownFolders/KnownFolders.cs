// Stand-in for the Syroot.Windows.IO.KnownFolders package: the user's known folders the RenveFen client reads.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Syroot.Windows.IO
{
    /// <summary>A shell folder of the current user.</summary>
    public class KnownFolder
    {
        private readonly Guid _folderId;
        private readonly Func<string> _fallback;

        internal KnownFolder(Guid folderId, Func<string> fallback)
        {
            _folderId = folderId;
            _fallback = fallback;
        }

        /// <summary>The folder's current path (asked of the shell on Windows; elsewhere the usual folder in the home directory).</summary>
        public string Path
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    try
                    {
                        if (SHGetKnownFolderPath(_folderId, 0, IntPtr.Zero, out var pointer) == 0)
                        {
                            try { return Marshal.PtrToStringUni(pointer); }
                            finally { Marshal.FreeCoTaskMem(pointer); }
                        }
                    }
                    catch (DllNotFoundException) { }
                    catch (EntryPointNotFoundException) { }
                }
                return _fallback();
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint flags, IntPtr token, out IntPtr path);
    }

    public static class KnownFolders
    {
        /// <summary>FOLDERID_Downloads.</summary>
        public static KnownFolder Downloads { get; } = new KnownFolder(new Guid("374DE290-123F-4565-9164-39C4925E467B"),
            () => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));
    }
}
