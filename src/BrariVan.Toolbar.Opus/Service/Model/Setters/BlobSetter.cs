/*
 * Setter for byte-array fields, visited as a blob setter.
 */
using System;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class BlobSetter : BasePrimitiveSetter<byte[]>, IBlobSettter
    {
        public BlobSetter(string fieldName, ISetterSource<byte[]> source, IConverter converter) : base(fieldName, source, converter)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Reads the string as Base64 because ChangeType cannot convert a string to byte[]; invalid
        /// Base64 throws FormatException, not OpusException.
        /// </summary>
        public override byte[] Cast(string value)
        {
            return Convert.FromBase64String(value);
        }
    }
}
