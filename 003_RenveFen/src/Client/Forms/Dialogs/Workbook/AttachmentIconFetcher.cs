using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace RenveFen.Client.Forms.Dialogs.Workbook
{
    /// <summary>
    /// The shell's small icon for a file extension (the icon Explorer shows for such files), read without the file
    /// existing; the default document icon when the shell has none.
    /// </summary>
    public static class AttachmentIconFetcher
    {
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetSmallIconFromExtension(string extension)
        {
            var name = "file" + (string.IsNullOrEmpty(extension) || extension.StartsWith(".") ? extension : "." + extension);
            var info = new SHFILEINFO();
            SHGetFileInfo(name, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
            if (info.hIcon == IntPtr.Zero)
                return (Icon)SystemIcons.WinLogo.Clone();

            // The shell's handle is copied into a managed icon and released, so no handle is leaked.
            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
