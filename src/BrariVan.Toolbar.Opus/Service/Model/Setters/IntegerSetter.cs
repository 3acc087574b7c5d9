/*
 * Setter for 32-bit integer fields; the base cast wraps non-numeric or out-of-range text, such as
 * "2147483648", in OpusException.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class IntegerSetter : BasePrimitiveSetter<int>, IIntegerSetter
    {
        public IntegerSetter(string fieldName, ISetterSource<int> source, IConverter converter) : base(fieldName, source, converter)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
