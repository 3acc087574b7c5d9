/*
 * Maps one manifest child element to an instruction. The element name selects the kind, "copy" or
 * "patch", and its path and hash attributes go to the constructor together with the shared hash
 * and diff algorithms.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using BrariVan.Toolbar.Foundation.Diff;

namespace BrariVan.Toolbar.Foundation.Model.Installation.Instructions
{
    internal static class InstructionFactory
    {
        public static Instruction CreateInstruction(XElement elt, HashAlgorithm hashAlgorithm, IDiffAlgorithm diffAlgorithm)
        {
            // The path is relative to the package root, so a file in a subfolder maps to the same
            // subfolder of the origin and output folders.
            var fileName = GetAttribute(elt, "path");
            // Both attributes are read before the name is checked. An element of unknown kind that
            // also lacks one of them therefore throws ManifestException rather than
            // ArgumentOutOfRangeException.
            var hash = GetAttribute(elt, "hash");

            switch (elt.Name.ToString())
            {
                case "copy":
                    return new CopyInstruction(fileName, hash, hashAlgorithm);
                case "patch":
                    return new PatchInstruction(fileName, hash, hashAlgorithm, diffAlgorithm);
                default:
                    throw new ArgumentOutOfRangeException(nameof(elt));
            }
        }

        private static string GetAttribute(XElement element, string attributeName)
        {
            var attribute = element.Attribute(attributeName);
            if (attribute == null)
                throw new ManifestException("Could not find attribute " + attributeName);
            return attribute.Value;
        }
    }
}
