/*
 * Visitor contracts that turn setter definitions from the intents-map types into ISetter objects.
 * Each definition calls the Visit overload for its own type, with one overload per setter kind,
 * and the visitor exposes the result through Setter.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Xml.Conversion
{
  /// <summary>
  /// See http://en.wikipedia.org/wiki/Visitor_pattern
  /// </summary>
  internal interface ISetterObject
  {
    /// <summary>
    /// Implementations call back the overload that matches their own type, so the visitor needs no
    /// type tests.
    /// </summary>
    void Accept(ISetterObjectVisitor visitor);
  }

  internal interface ISetterObjectVisitor
  {
    /// <summary>
    /// Read after calling Accept to get the setter that the visit produced.
    /// </summary>
    ISetter Setter { get; }
    /// <summary>
    /// The overloads mirror the setter kinds of ISetterVisitor, from strings through blobs.
    /// </summary>
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.StringSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.IntegerSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.LongSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.ByteSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.DoubleSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.DateTimeSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.BooleanSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.CollectionSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.EnumSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.MessageSetter dto);
    void Visit(Toolbar.Intents.Service.Xml.IntentsMap.BlobSetter dto);
  }
}
