/*
 * Setter for byte fields; the base cast rejects values outside 0 to 255, such as "256", with
 * OpusException.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class ByteSetter : BasePrimitiveSetter<byte>, IByteSetter
    {
        public ByteSetter(string fieldName, ISetterSource<byte> source, IConverter converter) : base(fieldName, source, converter)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
