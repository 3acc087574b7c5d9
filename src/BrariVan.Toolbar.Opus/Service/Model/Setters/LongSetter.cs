/*
 * Setter for 64-bit integer fields; the base cast parses invariant-culture text and wraps
 * failures, such as "12a", in OpusException.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class LongSetter : BasePrimitiveSetter<long>, ILongSetter
    {
        public LongSetter(string fieldName, ISetterSource<long> source, IConverter converter) : base(fieldName, source, converter)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
