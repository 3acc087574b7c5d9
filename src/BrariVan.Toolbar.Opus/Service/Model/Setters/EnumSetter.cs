/*
 * Setter for enumerated fields that translates an input string through a lookup table.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class EnumSetter : BasePrimitiveSetter<string>, IEnumSetter
    {
        public EnumSetter(string fieldName, ISetterSource<string> source, IConverter converter, Dictionary<string, string> map) : base(fieldName, source, converter)
        {
            Map = map;
        }

        public Dictionary<string, string> Map { get; private set; }

        public override string Cast(string value)
        {
            // The base cast from string to string returns the value itself, which Map then
            // translates. With Map {"B" -> "Buy"}, "B" yields "Buy", while "X" throws
            // OpusException.
            var castedValue = base.Cast(value);
            if (Map.TryGetValue(castedValue, out var result))
            {
                return result;
            }

            throw new OpusException($"EnumSetter for field {FieldName} has no mapping for {value}=>{castedValue}");
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
