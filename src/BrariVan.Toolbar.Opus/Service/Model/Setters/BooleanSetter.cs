/*
 * Setter for boolean fields; the base cast accepts "True" or "false" in any letter case and throws
 * OpusException for anything else.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class BooleanSetter : BasePrimitiveSetter<bool>, IBooleanSetter
    {
        public BooleanSetter(string fieldName, ISetterSource<bool> source, IConverter converter) : base(fieldName, source, converter)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
