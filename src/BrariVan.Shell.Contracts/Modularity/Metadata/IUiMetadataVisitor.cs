/*
 * Declares one visitor callback per metadata kind, so code walking a metadata tree can dispatch on
 * the concrete type through overloads instead of type checks. The four container-like kinds
 * (component, children, part and state) get paired VisitEnter and VisitLeave hooks, which let a
 * visitor open and close a nesting level around their inner entries. Every other kind gets a
 * single Visit call.
 */
namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
  public interface IUiMetadataVisitor
  {
    /// <summary>
    /// Each enter hook returns a boolean whose meaning is decided by the code driving the
    /// traversal.
    /// </summary>
    bool VisitEnter(ComponentMetadata metadata);
    bool VisitEnter(ChildrenMetadata metadata);
    bool VisitEnter(ComponentPartMetadata metadata);
    bool VisitEnter(ComponentStateMetadata metadata);

    void VisitLeave(ChildrenMetadata metadata);
    void VisitLeave(ComponentMetadata metadata);
    void VisitLeave(ComponentStateMetadata metadata);
    void VisitLeave(ComponentPartMetadata metadata);

    void Visit(CommandMetadata metadata);
    void Visit(ControllerMetadata metadata);
    void Visit(ParameterTypeMetadata metadata);
    void Visit(ParameterValueMetadata metadata);
    void Visit(OrderMetadata metadata);
    void Visit(TitleMetadata metadata);
    void Visit(HotkeyMetadata metadata);
    void Visit(ToolTipMetadata metadata);
    void Visit(IconMetadata metadata);
    void Visit(SelectionMetadata metadata);
    void Visit(NotificationMetadata metadata);
    void Visit(SizeMetadata metadata);
    /// <summary>
    /// Generic overloads keep the payload's type arguments, so a visitor handles style and
    /// serializer metadata fully typed without casting.
    /// </summary>
    void Visit<T>(ComponentStyleMetadata<T> metadata);
    /// <summary>
    /// The constraint ties the serializer type to the content and state types it loads and saves.
    /// </summary>
    void Visit<TSerialzier, TContent, TState>(ComponentSerializerMetadata<TSerialzier, TContent, TState> metadata)
      where TSerialzier : GarlaTro.UI.Contracts.Layout.IComponentStateSerializer<TContent, TState>;
    void Visit(ContentMetadata metadata);
    void Visit(ViewComponentMetadata metadata);
    void Visit(GarlaTro.UI.Contracts.Modularity.Metadata.ExplicitShowRequestComponentMetadata metadata);
    void Visit(PermissionComponentMetadata metadata);
    void Visit(CallbackMetadata metadata);
    void Visit(ContentViewMetadata metadata);
    void Visit(GarlaTro.UI.Contracts.Modularity.Metadata.ViewRegionFactoryKeyMetadata metadata);
    void Visit<T>(GarlaTro.UI.Contracts.Modularity.Metadata.StateHandlerComponentMetadata<T> metadata);
    void Visit(GarlaTro.UI.Contracts.Modularity.Metadata.ContentComponentPartDecoratorMetadata metadata);
  }
}
