/*
 * Splits a Windows path into the paths of the folders along it, shortest first and ending with the
 * full path, leaving out the root: a drive such as "C:", a "\\?\" long-path prefix, or a UNC
 * server and share. Backslash and forward slash both count as separators, and one left-to-right
 * scan adds a prefix at each separator. An empty path gives an empty list, and a null path throws
 * on the first StartsWith.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Win32
{
    public static class PathHelper
    {
        private const string LongUncPathPrefix = @"\\?\UNC\";
        private const string LongPathPrefix = @"\\?\";
        private const string UncPathPrefix = @"\\";
        
        public static List<string> GetIntermediateFolderPaths(string targetPath)
        {
            var intermediateFolderPaths = new List<string>();
            
            int start = 0;
            bool isUncPath = false;
            // The longest prefix is tested first, since "\\?\UNC\" also starts with "\\?\", and
            // both start with "\\".
            if (targetPath.StartsWith(LongUncPathPrefix))
            {
                start = LongUncPathPrefix.Length;
                isUncPath = true;
            }
            else if (targetPath.StartsWith(LongPathPrefix))
            {
                start = LongPathPrefix.Length;
            }
            else if (targetPath.StartsWith(UncPathPrefix))
            {
                start = UncPathPrefix.Length;
                isUncPath = true;
            }
            
            
            // For "\\srv\share\x\y" the steps below leave start at the "x", so the result is
            // "\\srv\share\x" and then the full path.
            if (isUncPath)
            {
                // Skip the server name
                while (start < targetPath.Length && !IsSeparator(targetPath[start])) start++;
                
                // If not end of the string, move past the separator
                if (start < targetPath.Length)
                {
                    start++;
                }

                // Skip the share name
                while (start < targetPath.Length && !IsSeparator(targetPath[start])) start++;

                // If not end of the string, move past the separator
                if (start < targetPath.Length)
                {
                    start++;
                }
            }
            else
            {
                // Specifically handles paths like "C:\"
                if (start + 1 < targetPath.Length && char.IsLetter(targetPath[start]) && targetPath[start + 1] == ':')
                {
                    // This also runs after a plain "\\?\" prefix, so for "\\?\C:\a" start moves
                    // past the "C:" as well.
                    start += 2;
                }
            }
            
            // Skipping the separator after the root keeps the root out of the result; for "C:\a\b"
            // start becomes 3, so the list is "C:\a" then "C:\a\b", and never "C:".
            if (start < targetPath.Length && IsSeparator(targetPath[start]))
            {
                start += 1;
            }
            
            for (int i = start; i < targetPath.Length; i++)
            {
                if (IsSeparator(targetPath[i]))
                {
                    // Each separator ends one folder path, so a trailing separator yields the path
                    // without it; "C:\a\" gives just "C:\a".
                    intermediateFolderPaths.Add(targetPath.Substring(0, i));
                }
                // If the path has trailing separators, do not add the extracted path
                else if (i == targetPath.Length - 1)
                {
                    intermediateFolderPaths.Add(targetPath);
                }
            }

            return intermediateFolderPaths;
        }
        
        private static bool IsSeparator(char c)
        {
            return c == '\\' ||
                   c == '/';
        }
    }
}
