/*
 * Setters describe how one message field gets its value, and each dispatches itself to an
 * ISetterVisitor through Accept. Primitive setters carry an optional intent key and an optional
 * default value, plus a converter and a Cast from text. Collection setters name an intent key, an
 * item key and a setter for each item, and enum setters add a string-to-string map.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;

namespace BrariVan.Toolbar.Opus.Service.Contracts.Setters
{
  public interface ISetter
  {
    string FieldName { get; }
    void Accept(ISetterVisitor visitor);
  }

  public interface ISetterSource<out TValue>
  {
    bool IntentKeySpecified { get; }
    string IntentKey { get; }

    bool DefaultValueSpecified { get; }
    TValue DefaultValue { get; }
  }

  public interface IPrimitiveSetter<out TValue> : ISetter
  {
    ISetterSource<TValue> Source { get; }
    IConverter Converter { get; }

    TValue Cast(string value);
  }

  public interface ICollectionSetter : ISetter
  {
    string IntentKey { get; }

    string ItemKey { get; }

    ISetter ItemSetter { get; }
  }

  public interface IEnumSetter : IPrimitiveSetter<string>, ISetter
  {
    Dictionary<string, string> Map { get; }
  }
}
