using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Win32
{
    /// <summary>
    /// The kernel32 file calls that take "\\?\" long paths, which the .NET Framework file API refuses.
    /// </summary>
    public static class Win32
    {
        private const int ErrorAlreadyExists = 183;
        private const uint MoveFileReplaceExisting = 0x1;
        private const uint MoveFileCopyAllowed = 0x2;

        /// <summary>
        /// Creates the directory, and its missing parents when createParents is set; an existing
        /// directory is an error only when throwIfExists is set.
        /// </summary>
        public static void CreateDirectory(string path, bool createParents, bool throwIfExists)
        {
            path = path.TrimEnd('\\');
            if (createParents)
            {
                var separator = path.LastIndexOf('\\');
                // Stops at the "\\?\C:" root of a long path.
                if (separator > 0 && !path.Substring(0, separator).EndsWith(":") && !path.Substring(0, separator).EndsWith("?"))
                {
                    CreateDirectory(path.Substring(0, separator), true, false);
                }
            }

            if (!CreateDirectoryW(path, System.IntPtr.Zero))
            {
                var error = Marshal.GetLastWin32Error();
                if (error != ErrorAlreadyExists || throwIfExists)
                {
                    throw new IOException($"Cannot create directory '{path}'", new Win32Exception(error));
                }
            }
        }

        /// <summary>
        /// Deletes the file; false when it could not be deleted (for example because it does not exist).
        /// </summary>
        public static bool DeleteFile(string path)
        {
            return DeleteFileW(path);
        }

        public static void MoveFile(string sourcePath, string targetPath, bool overwrite)
        {
            var flags = MoveFileCopyAllowed | (overwrite ? MoveFileReplaceExisting : 0);
            if (!MoveFileExW(sourcePath, targetPath, flags))
            {
                throw new IOException($"Cannot move '{sourcePath}' to '{targetPath}'", new Win32Exception(Marshal.GetLastWin32Error()));
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CreateDirectoryW(string lpPathName, System.IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteFileW(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool MoveFileExW(string lpExistingFileName, string lpNewFileName, uint dwFlags);
    }
}
