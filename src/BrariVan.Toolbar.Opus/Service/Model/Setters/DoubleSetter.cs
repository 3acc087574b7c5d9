/*
 * Setter for double fields; the base cast parses with the invariant culture, so the decimal
 * separator is a period: "3.25" gives 3.25 on any machine.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class DoubleSetter : BasePrimitiveSetter<double>, IDoubleSetter
    {
        public DoubleSetter(string fieldName, ISetterSource<double> source, IConverter converter) : base(fieldName, source, converter)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
