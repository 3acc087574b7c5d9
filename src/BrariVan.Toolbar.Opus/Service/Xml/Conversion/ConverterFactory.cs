/*
 * Visitor contracts for converter definitions. Each definition calls back the Visit overload for
 * its own type, and the visitor then exposes the resulting IConverter through Converter.
 */
using System;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Intents.Service.Xml.IntentsMap;

namespace BrariVan.Toolbar.Opus.Service.Xml.Conversion
{
  // See http://en.wikipedia.org/wiki/Visitor_pattern

  internal interface IConverterObject
  {
    void Accept(IConverterObjectVisitor visitor);
  }

  internal interface IConverterObjectVisitor
  {
    IConverter Converter { get; }
    void Visit(ConcatConverter dto);
    void Visit(SubstringConverter dto);
    void Visit(BaseConverter dto);
  }
}
