/*
 * This instruction rebuilds an output file by decoding a patch against the origin file with the
 * injected diff algorithm.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Diff;

namespace BrariVan.Toolbar.Foundation.Model.Installation.Instructions
{
    /// <summary>
    /// Installer instruction that patches a file from the origin folder,
    /// generating it in the destination folder.
    /// </summary>
    internal class PatchInstruction : Instruction
    {
        private readonly IDiffAlgorithm _diffAlgorithm;
        private static readonly ILog Log = LogManager.GetLogger<PatchInstruction>();

        public PatchInstruction(string path, string hash, HashAlgorithm hashAlgorithm, IDiffAlgorithm diffAlgorithm)
            : base(path, hash, hashAlgorithm)
        {
            if (diffAlgorithm == null)
                throw new ArgumentNullException(nameof(diffAlgorithm));

            _diffAlgorithm = diffAlgorithm;
        }

        protected override void Apply(string originFileFullPath, string outputFileFullPath)
        {
            if (!File.Exists(originFileFullPath))
                throw new PatchingException($"Origin file '{originFileFullPath}' does not exist, can't apply patch.");

            // The patch is expected beside the target in the output folder, with a .patch suffix
            // added. For sub\a.dll it is outputDir\sub\a.dll.patch.
            var patchFileFullPath = outputFileFullPath + ".patch";

            _diffAlgorithm.Decode(originFileFullPath, patchFileFullPath, outputFileFullPath);
            // The patch is removed once the output exists, so only the rebuilt file remains; the
            // base class still checks its hash afterwards.
            File.Delete(patchFileFullPath);

            Log.DebugFormat("Applied patch to file {0}", outputFileFullPath);
        }
    }
}
