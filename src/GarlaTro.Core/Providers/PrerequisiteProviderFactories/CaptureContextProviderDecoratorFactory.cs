using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.InstanceContexts;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
  /// <summary>
  /// The <see cref="CaptureContextProviderDecoratorFactory"/> class is a <see cref="IProviderDecoratorFactory"/> implementation
  /// that creates <see cref="FactoryDecorator{T}"/> instances represented as <see cref="IPrerequisiteProvider"/> instances for capturing
  /// and setting the execturing <see cref="IPrerequisiteProviderContext"/> on the created instance.
  /// </summary>
  internal sealed class CaptureContextProviderDecoratorFactory : IProviderDecoratorFactory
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
    /// Represents the captured scope <see cref="IFactoryStrategy"/> to use to create provider decorators. 
    /// </summary>
    private readonly IFactoryStrategy _captureContextStrategy;

    /// <summary>
    /// Represents the new scope <see cref="IFactoryStrategy"/> to use to create provider decorators. 
    /// </summary>
    private readonly IFactoryStrategy _newContextStrategy;

    /// <summary>
    /// Initializes a new instance of the <see cref="CaptureContextProviderDecoratorFactory"/> class.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
    public CaptureContextProviderDecoratorFactory(TaskScheduler backgroundTaskScheduler)
      : this(FactoryDecoratorProvider.Default, new CaptureContextFactoryStrategy(new DelegateFactory<IInstanceContextScope>(InstanceContextFactory.Default.GetResolutionScope)), new CaptureContextFactoryStrategy(new DelegateFactory<IInstanceContextScope>(InstanceContextFactory.Default.CreateResolutionScope)), backgroundTaskScheduler)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CaptureContextProviderDecoratorFactory"/> class.
    /// </summary>
    public CaptureContextProviderDecoratorFactory(IFactoryDecoratorProvider factoryDecoratorProvider, IFactoryStrategy captureContextStrategy, IFactoryStrategy newContextStrategy, TaskScheduler backgroundTaskScheduler)
    {
      // The background scheduler is not checked here, so a null scheduler is accepted and passed
      // on to every decorator this factory builds.
      Guard.ArgumentIsNotNull(factoryDecoratorProvider, "factoryDecoratorProvider");
      Guard.ArgumentIsNotNull(newContextStrategy, "newContextStrategy");
      Guard.ArgumentIsNotNull(captureContextStrategy, "captureContextStrategy");
      _factoryDecoratorProvider = factoryDecoratorProvider;
      _captureContextStrategy = captureContextStrategy;
      _newContextStrategy = newContextStrategy;
      _backgroundTaskScheduler = backgroundTaskScheduler;
    }

    /// <summary>
    /// Creates the specified <see cref="IPrerequisiteProviderDecorator" /> for capturing the executing <see cref="IPrerequisiteProviderContext"/>.
    /// </summary>
    public IPrerequisiteProviderDecorator Create(IPrerequisiteProviderContext context, IPrerequisiteProviderDecorator provider)
    {
      Guard.ArgumentIsNotNull(provider, "provider");
      Guard.ArgumentIsNotNull(context, "context");

      // A fresh reader per call keeps flags from one provider's metadata from leaking into the
      // next.
      var contextReader = new ContextMetadataReader();
      context.Metadata.Context.Accept(contextReader);

      // Without disposal or instance-resolution metadata the provider is returned unwrapped, so no
      // scope is captured for it.
      if (!contextReader.Capture)
      {
        return provider;
      }

      // A new resolution scope wins over capturing the current one only when some
      // instance-resolution context asked for NewContext.
      var strategy = contextReader.NewResolutionScope ? _newContextStrategy : _captureContextStrategy;

      var visitor = new CaptureContextProviderDecoratorFactoryVisitor(provider, _factoryDecoratorProvider, context, strategy, _backgroundTaskScheduler);

      // The visitor only sets its result on leaving a generic prerequisite, so a prerequisite
      // shape it never visits leaves the result null.
      context.Prerequisite.Accept(visitor);

      // A null result means no decorator could be built, and it fails here with the provider name
      // rather than later at resolution time.
      Guard.IsNotNull(visitor.Result, () => string.Format("{0} can not handle prerequisite {1}.", context.Metadata.PrerequisiteProviderName, context.Prerequisite));

      return visitor.Result;
    }

    /// <summary>
    /// Provides work items for <see cref="CaptureContextProviderDecoratorFactory"/>
    /// </summary>
    private sealed class CaptureContextProviderDecoratorFactoryVisitor : BasePrerequisiteVisitor
    {
      private readonly IPrerequisiteProviderDecorator _provider;
      private readonly IFactoryDecoratorProvider _factoryDecoratorProvider;
      private readonly IPrerequisiteProviderContext _context;
      private readonly IFactoryStrategy _strategy;
      private readonly TaskScheduler _backgroundTaskScheduler;

      private IPrerequisiteProviderDecorator _result;

      public CaptureContextProviderDecoratorFactoryVisitor(IPrerequisiteProviderDecorator provider, IFactoryDecoratorProvider factoryDecoratorProvider, IPrerequisiteProviderContext context, IFactoryStrategy strategy, TaskScheduler backgroundTaskScheduler)
      {
        _context = context;
        _strategy = strategy;
        _backgroundTaskScheduler = backgroundTaskScheduler;
        _provider = provider;
        _factoryDecoratorProvider = factoryDecoratorProvider;
      }

      public IPrerequisiteProviderDecorator Result
      {
        get
        {
          return _result;
        }
      }

      /// <summary>
      /// When the prerequisite type is not a supported factory interface, the provider passes
      /// through undecorated instead of failing.
      /// </summary>
      public override void VisitLeave<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
      {
        IValueDecorator<TPrerequisite> decorator;
        if (_factoryDecoratorProvider.TryCreateFactoryDecoratorProvider(_strategy, out decorator))
        {
          _result = new ValueDecoratorPrerequisiteProviderDecorator<TPrerequisite>(_provider, _context.InstanceContextFactory, decorator, _backgroundTaskScheduler);
        }
        else
        {
          _result = _provider;
        }
      }
    }

    /// <summary>
    /// Provides a <see cref="IMetadataContextVisitor"/> for reading the <see cref="IMetadataContext"/> of a <see cref="IMetadata"/>.
    /// </summary>
    private sealed class ContextMetadataReader : BaseMetadataContextVisitor
    {
      private bool _capture;
      private bool _newResolutionScope;

      /// <summary>
      /// Gets a value indicating whether to capture.
      /// </summary>
      public bool Capture
      {
        get
        {
          return _capture;
        }
      }

      /// <summary>
      /// Gets a value indicating whether to create a new resolution scope.
      /// </summary>
      public bool NewResolutionScope
      {
        get
        {
          return _newResolutionScope;
        }
      }

      /// <inheritdoc/>
      public override void Visit(DisposalMetadataContext context)
      {
        // Disposal metadata alone turns on capturing but never asks for a new resolution scope.
        _capture = true;
      }

      /// <inheritdoc/>
      public override void Visit(InstanceResolutionMetadataContext context)
      {
        _capture = true;
        // The flag is OR-ed so that, across several instance-resolution contexts, any one asking
        // for NewContext is enough; a later context cannot clear it.
        _newResolutionScope |= (context.Options & InstanceResolutionOptions.NewResolutionScope) == InstanceResolutionOptions.NewResolutionScope;
      }
    }
  }
}
