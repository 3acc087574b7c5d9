/*
 * Reads an installation manifest: an XML document whose root carries the names of the hash and
 * diff algorithms and whose direct children are the instructions. Both constructors load the whole
 * document up front. They fail with ManifestException if either root attribute is missing.
 * GetInstructions turns each child into an instruction through InstructionFactory lazily. A
 * malformed element therefore fails only when enumeration reaches it, after the earlier
 * instructions may already have run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.Diff;
using BrariVan.Toolbar.Foundation.Model.Installation.Instructions;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    internal class Manifest
    {
        private readonly XElement _rootElement;

        public Manifest(Stream manifestStream)
        {
            if (manifestStream == null)
                throw new ArgumentNullException(nameof(manifestStream));

            var doc = XDocument.Load(manifestStream);
            // An XDocument has a single root element, which First returns.
            _rootElement = doc.Elements().First();
            HashAlgorithm = GetAttribute(_rootElement, "hashAlgorithm");
            DiffAlgorithm = GetAttribute(_rootElement, "diffAlgorithm");
        }

        public Manifest(string manifestPath)
        {
            if (manifestPath == null)
                throw new ArgumentNullException(nameof(manifestPath));

            var doc = XDocument.Load(manifestPath);
            _rootElement = doc.Elements().First();
            HashAlgorithm = GetAttribute(_rootElement, "hashAlgorithm");
            DiffAlgorithm = GetAttribute(_rootElement, "diffAlgorithm");
        }

        public string DiffAlgorithm { get; private set; }

        public string HashAlgorithm { get; private set; }

        /// <summary>
        /// Counts the root's direct children anew on each read. This equals the number of
        /// instructions GetInstructions yields.
        /// </summary>
        public int TotalInstructions => _rootElement.Elements().Count();

        private static string GetAttribute(XElement element, string attributeName)
        {
            var attribute = element.Attribute(attributeName);
            if (attribute == null)
                throw new ManifestException("Could not find attribute " + attributeName);
            return attribute.Value;
        }

        public IEnumerable<Instruction> GetInstructions(HashAlgorithm hashAlgorithm, IDiffAlgorithm diffAlgorithm)
        {
            foreach (var element in _rootElement.Elements())
                yield return InstructionFactory.CreateInstruction(element, hashAlgorithm, diffAlgorithm);
        }
    }

    /// <summary>
    /// Raised when a required manifest attribute is absent, either by the manifest itself or by
    /// InstructionFactory. The protected constructor lets the exception round-trip through
    /// serialization.
    /// </summary>
    [Serializable]
    public class ManifestException : Exception
    {
        public ManifestException()
        {
        }

        public ManifestException(string message) : base(message)
        {
        }

        public ManifestException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ManifestException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
