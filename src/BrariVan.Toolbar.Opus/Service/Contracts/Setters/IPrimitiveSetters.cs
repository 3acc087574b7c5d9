using System;

namespace BrariVan.Toolbar.Opus.Service.Contracts.Setters
{
  public interface IStringSetter : IPrimitiveSetter<string>, ISetter
  {
  }

  public interface IIntegerSetter : IPrimitiveSetter<int>, ISetter
  {
  }

  public interface ILongSetter : IPrimitiveSetter<long>, ISetter
  {
  }

  public interface IDoubleSetter : IPrimitiveSetter<double>, ISetter
  {
  }

  public interface IDateTimeSetter : IPrimitiveSetter<DateTime>, ISetter
  {
  }

  public interface IBooleanSetter : IPrimitiveSetter<bool>, ISetter
  {
  }

  public interface IByteSetter : IPrimitiveSetter<byte>, ISetter
  {
  }

  /// <summary>A field whose value comes from base64 text.</summary>
  public interface IBlobSettter : IPrimitiveSetter<byte[]>, ISetter
  {
  }

  /// <summary>A nested message field; its own setters fill it.</summary>
  public interface IMessageSetter : ISetter
  {
  }
}
