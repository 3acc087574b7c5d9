/*
 * Base for manifest instructions that each produce one file under the output folder from the same
 * relative file under the origin folder. Execute resolves both paths, removes any existing output
 * file and makes sure its folder exists. It then lets the subclass write the file through Apply
 * and checks the result against the expected hash, throwing PatchingException on a mismatch.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.Model.Installation.Instructions
{
    /// <summary>
    /// Base class for installer instructions that will make changes to
    /// the installation being updated/installed.
    /// </summary>
    internal abstract class Instruction
    {
        private readonly string _fileName;

        private readonly string _hash;

        private readonly HashAlgorithm _hashAlgorithm;

        protected Instruction(string fileName, string hash, HashAlgorithm hashAlgorithm)
        {
            _fileName = fileName;
            _hash = hash;
            _hashAlgorithm = hashAlgorithm;
        }

        protected abstract void Apply(string originFileFullPath, string outputFileFullPath);

        public void Execute(string originDir, string outputDir)
        {
            var originFilePath = Path.Combine(originDir, _fileName);
            var outputFilePath = Path.Combine(outputDir, _fileName);

            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            // Relative paths may include subfolders. For a path such as sub\a.dll this creates
            // outputDir\sub before Apply writes into it.
            Directory.CreateDirectory(Path.GetDirectoryName(outputFilePath));
            Apply(originFilePath, outputFilePath);

            if (!CheckHash(outputFilePath))
                throw new PatchingException($"File '{outputFilePath}' does not have the expected hash.");
        }

        private bool CheckHash(string patchedFileFullPath)
        {
            var computed = _hashAlgorithm.ComputeFileHash(patchedFileFullPath);
            // This is plain string equality, so the expected hash must match the text that
            // ComputeFileHash produces exactly, including case.
            return computed == _hash;
        }

        public override string ToString()
        {
            return $"Type: {GetType()}, Path: {_fileName}, Hash: {_hash}";
        }
    }
}
