/*
 * Adapts an untyped IUiComponentSerializer to a typed IComponentStateSerializer over
 * ILayoutSection. Loading casts the object result to TContent, and saving writes into a newly
 * created section. Both continuations run on the scheduler passed to the constructor.
 */
namespace BrariVan.Shell.Contracts.Modularity {
  using System.Threading.Tasks;
  using Core.Modularity;
  using BrariVan.Common;
  using BrariVan.Common.Extensions;
  using Layout;
  using GarlaTro.UI.Contracts.Layout;

  internal class ComponentStateSerializerAdapter<TContent> : IComponentStateSerializer<TContent, ILayoutSection> {

    private readonly IFactory<ILayoutSection> _layoutSectionFactory;

    private readonly IUiComponentSerializer _componentStateSerializer;

    private readonly TaskScheduler _backgroundTaskScheduler;

    public ComponentStateSerializerAdapter(
      IUiComponentSerializer componentStateSerializer,
      IFactory<ILayoutSection> layoutSectionFactory,
      TaskScheduler backgroundTaskScheduler) {
      _componentStateSerializer = componentStateSerializer;
      _layoutSectionFactory = layoutSectionFactory;
      _backgroundTaskScheduler = backgroundTaskScheduler;
    }

    public Task<TContent> LoadAsync(IUiComponent component, ILayoutSection componentState) {
      // If the loaded object is not a TContent, the cast throws InvalidCastException inside the
      // continuation.
      return _componentStateSerializer.LoadAsync(component, componentState)
        .ContinueSynchronouslyWith(t => (TContent) t.Result, _backgroundTaskScheduler);
    }

    public Task<Container<ILayoutSection>> SaveAsync(IUiComponent component, TContent content) {
      // A fresh section is created for every save. It is returned only when the serializer reports
      // true; otherwise the result is default(Container<ILayoutSection>).
      var section = _layoutSectionFactory.Create();

      return _componentStateSerializer.SaveAsync(component, section, content)
        .ContinueSynchronouslyWith(t => t.Result ? new Container<ILayoutSection>(section) : default,
          _backgroundTaskScheduler);
    }

  }

}
