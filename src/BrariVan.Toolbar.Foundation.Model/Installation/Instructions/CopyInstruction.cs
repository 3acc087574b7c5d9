/*
 * This instruction fills the output path with an unchanged copy of the same relative file from the
 * origin folder. Instruction.Execute wraps it with the path setup and the hash check.
 */
using System.IO;
using System.Security.Cryptography;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.Installation.Instructions
{
    /// <summary>
    /// Installer instruction that copies a file from origin to destination.
    /// </summary>
    internal class CopyInstruction : Instruction
    {
        public CopyInstruction(string fileName, string hash, HashAlgorithm hashAlgorithm)
            : base(fileName, hash, hashAlgorithm)
        {
        }

        protected override void Apply(string originFileFullPath, string outputFileFullPath)
        {
            if (!File.Exists(originFileFullPath))
                throw new PatchingException($"Source file '{originFileFullPath}' does not exist");

            // Copying without overwrite works here because Execute deletes any existing output
            // file before calling Apply.
            File.Copy(originFileFullPath, outputFileFullPath);
            Log.DebugFormat("Copied file '{0}' to '{1}'", originFileFullPath, outputFileFullPath);
        }

        private static readonly ILog Log = LogManager.GetLogger<CopyInstruction>();
    }
}
