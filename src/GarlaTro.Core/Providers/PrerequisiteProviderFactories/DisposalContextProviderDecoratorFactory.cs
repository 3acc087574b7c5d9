using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
  /// <summary>
  /// The <see cref="DisposalContextProviderDecoratorFactory"/> class is a <see cref="IProviderDecoratorFactory"/> implementation
  /// that creates <see cref="IPrerequisiteProviderDecorator"/> instances represented as <see cref="IPrerequisiteProvider"/> instances
  /// for registering a <see cref="IDisposalContext"/> for the produced instances.
  /// </summary>
  internal sealed class DisposalContextProviderDecoratorFactory : IProviderDecoratorFactory
  {
    /// <summary>
    /// Represents the background <see cref="TaskScheduler"/> to use for asynchronous disposal of object instances.
    /// </summary>
    private readonly TaskScheduler _backgroundTaskScheduler;

    /// <summary>
    /// Represents the coordinated <see cref="IFactoryDecoratorProvider"/> to use for creating <see cref="IPrerequisiteProviderDecorator"/> instances.
    /// </summary>
    private readonly IFactoryDecoratorProvider _factoryDecoratorProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="DisposalContextProviderDecoratorFactory"/> class.
    /// </summary>
    public DisposalContextProviderDecoratorFactory(TaskScheduler backgroundTaskScheduler)
      : this(FactoryDecoratorProvider.Default, backgroundTaskScheduler)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DisposalContextProviderDecoratorFactory"/> class.
    /// </summary>
    public DisposalContextProviderDecoratorFactory(IFactoryDecoratorProvider factoryDecoratorProvider, TaskScheduler backgroundTaskScheduler)
    {
      Guard.ArgumentIsNotNull(factoryDecoratorProvider, "factoryDecoratorProvider");
      Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");
      _factoryDecoratorProvider = factoryDecoratorProvider;
      _backgroundTaskScheduler = backgroundTaskScheduler;
    }

    /// <summary>
    /// Creates the specified <see cref="IPrerequisiteProviderDecorator" /> for registering a <see cref="IDisposalContext"/> for the produced instances.
    /// </summary>
    public IPrerequisiteProviderDecorator Create(IPrerequisiteProviderContext context, IPrerequisiteProviderDecorator provider)
    {
      Guard.ArgumentIsNotNull(provider, "provider");
      Guard.ArgumentIsNotNull(context, "context");

      var contextReader = new ContextMetadataReader();
      context.Metadata.Context.Accept(contextReader);

      // No disposal metadata means no key, and the provider is returned as is.
      if (contextReader.ContextKey == null)
      {
        return provider;
      }

      // Only the last disposal context visited supplies the key, because the reader overwrites it
      // on each visit.
      var visitor = new DisposalContextProviderDecoratorFactoryVisitor(contextReader.ContextKey.Value, context, _factoryDecoratorProvider, provider, _backgroundTaskScheduler);

      context.Prerequisite.Accept(visitor);

      Guard.IsNotNull(visitor.Result, () => string.Format("{0} can not handle prerequisite {1}.", context.Metadata.PrerequisiteProviderName, context.Prerequisite));

      return visitor.Result;
    }

    /// <summary>
    /// Provides a <see cref="IMetadataContextVisitor"/> for reading the <see cref="IMetadataContext"/> of a <see cref="IMetadata"/>.
    /// </summary>
    private sealed class ContextMetadataReader : BaseMetadataContextVisitor
    {
      private InstanceContextKey? _contextKey;

      /// <summary>
      /// Gets the <see cref="InstanceContextKey"/> in which the <see cref="IDisposalContext"/> was declared.
      /// </summary>
      public InstanceContextKey? ContextKey
      {
        get
        {
          return _contextKey;
        }
      }

      /// <inheritdoc/>
      public override void Visit(DisposalMetadataContext context)
      {
        _contextKey = context.ContextKey;
      }
    }

    /// <summary>
    /// Provides work items for <see cref="DisposalContextProviderDecoratorFactory"/>
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1813:AvoidUnsealedAttributes", Justification = "Reviewed.")]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Reviewed.")]
    private sealed class DisposalContextProviderDecoratorFactoryVisitor : BasePrerequisiteVisitor
    {
      private readonly InstanceContextKey _contextKey;
      private readonly IPrerequisiteProviderContext _context;
      private readonly IFactoryDecoratorProvider _factoryDecoratorProvider;
      private readonly IPrerequisiteProviderDecorator _provider;
      private readonly TaskScheduler _backgroundTaskScheduler;

      private IPrerequisiteProviderDecorator _result;

      public DisposalContextProviderDecoratorFactoryVisitor(InstanceContextKey contextKey, IPrerequisiteProviderContext context, IFactoryDecoratorProvider factoryDecoratorProvider, IPrerequisiteProviderDecorator provider, TaskScheduler backgroundTaskScheduler)
      {
        _contextKey = contextKey;
        _context = context;
        _factoryDecoratorProvider = factoryDecoratorProvider;
        _provider = provider;
        _backgroundTaskScheduler = backgroundTaskScheduler;
      }

      public IPrerequisiteProviderDecorator Result
      {
        get
        {
          return _result;
        }
      }

      public override void VisitLeave<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
      {
        IValueDecorator<TPrerequisite> decorator;

        // A new strategy is built per visit so it carries this provider's key and instance context
        // factory.
        var newStrategy = new DisposalContextFactoryStrategy(_contextKey, _context.InstanceContextFactory);

        // Non-factory prerequisites fall back to registering the produced value itself, so unlike
        // the capture factory this one always decorates.
        if (!_factoryDecoratorProvider.TryCreateFactoryDecoratorProvider(newStrategy, out decorator))
        {
          decorator = new DisposalContextProviderDecorator<TPrerequisite>(_contextKey, _context.InstanceContextFactory);
        }

        _result = new ValueDecoratorPrerequisiteProviderDecorator<TPrerequisite>(_provider, _context.InstanceContextFactory, decorator, _backgroundTaskScheduler);
      }
    }
  }
}
