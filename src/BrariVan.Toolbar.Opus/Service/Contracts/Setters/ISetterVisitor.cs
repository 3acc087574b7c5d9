/*
 * Visitor with one Visit overload per setter kind, so code that walks a message's setters reaches
 * each field's concrete setter type through ISetter.Accept without casting.
 */
namespace BrariVan.Toolbar.Opus.Service.Contracts.Setters
{
  public interface ISetterVisitor
  {
    void Visit(IStringSetter setter);
    void Visit(IIntegerSetter setter);
    void Visit(ILongSetter setter);
    void Visit(IDoubleSetter setter);
    void Visit(IDateTimeSetter setter);
    void Visit(IBooleanSetter setter);
    void Visit(IByteSetter setter);
    void Visit(ICollectionSetter setter);
    void Visit(IEnumSetter setter);
    void Visit(IMessageSetter setter);
    void Visit(IBlobSettter setter);
  }
}
