/*
 * Setter for string fields; the base cast converts string to string, so the value passes through
 * as is.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class StringSetter : BasePrimitiveSetter<string>, IStringSetter
    {
        public StringSetter(string fieldName, ISetterSource<string> source, IConverter converter) : base(fieldName, source, converter)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
