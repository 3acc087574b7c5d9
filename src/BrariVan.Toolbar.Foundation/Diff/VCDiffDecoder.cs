using System.IO;
using BrariVan.Toolbar.Foundation.Diff.VCDiff;

namespace BrariVan.Toolbar.Foundation.Diff
{
    /// <summary>
    /// Represents VCDiff Decoder.
    /// </summary>
    internal class VCDiffDecoder : IDiffAlgorithm
    {
        /// <summary>
        /// Decodes given patch file and produces the same binary file as source file used in patch creating.
        /// The result is written to a new target file; the original file is left unchanged.
        /// </summary>
        /// <param name="originFilePath">Original file the patch is applied to.</param>
        /// <param name="patchFilePath">Patch file which contains differential between two data files.</param>
        /// <param name="targetFilePath">File to store the resulting data.</param>
        public void Decode(string originFilePath, string patchFilePath, string targetFilePath)
        {
            // Origin and patch allow other readers. The target is created or truncated and locked
            // against others while it is written.
            using (var originFile = new FileStream(originFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var patchFile = new FileStream(patchFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Read-write access lets the decoder read back output it has already written.
                    // If decoding throws, the partial target file remains.
                    using (var targetFile = new FileStream(targetFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        VcdiffDecoder.Decode(originFile, patchFile, targetFile);
                    }
                }
            }
        }
    }
}
