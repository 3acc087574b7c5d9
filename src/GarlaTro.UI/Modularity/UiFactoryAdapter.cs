/*
 * Adapts an IUiConstructor to the BaseUiFactory shape. When the base asks for a controller, the
 * adapter rebuilds a constructor context from the factory context and delegates creation to the
 * constructor. As part of that rebuild, the serialized inner state is turned back into StateData
 * with Json.NET. Each creation draws the next value from a MetadataOrderSource, so components made
 * through one source get successive positions. The two-type-argument form also attaches the
 * creation parameter to the metadata as a ParameterValueMetadata child. In both forms the
 * metadata's factory key becomes the base factory key.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using Newtonsoft.Json;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.Core.Metadata;

namespace GarlaTro.UI.Modularity
{
    // ReSharper disable once InconsistentNaming
    public sealed class UiFactoryAdapter<TController> : BaseUiFactory<TController>
        where TController : class
    {
        private readonly IUiConstructor _constructor;
        private readonly ComponentMetadata _metadata;
        private readonly MetadataOrderSource _position;

        /// <summary>
        /// This overload gives the adapter a fresh order source of its own, while the other
        /// constructor lets several adapters share one source.
        /// </summary>
        public UiFactoryAdapter(IUiConstructor constructor, ComponentMetadata metadata, MetadataOrder position,
            TaskScheduler backgroundTaskScheduler)
            : this(constructor, metadata, position.CreateSource(), backgroundTaskScheduler)
        {
        }

        public UiFactoryAdapter(IUiConstructor constructor, ComponentMetadata metadata, MetadataOrderSource position,
            TaskScheduler backgroundTaskScheduler)
            : base(metadata.FactoryKey, backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));
            Guard.ArgumentIsNotNull(position, nameof(position));
            Guard.ArgumentIsNotNull(constructor, nameof(constructor));

            _constructor = constructor;
            _metadata = metadata;
            _position = position;
        }

        protected override Task<TController> CreateControllerAsync(IUiFactoryComponentContext context)
        {
            // A null or empty string means no inner state. Otherwise the JSON is parsed with
            // Json.NET's default settings.
            var innerState = string.IsNullOrEmpty(context.SerializedInnerState)
                ? null
                : JsonConvert.DeserializeObject<StateData>(context.SerializedInnerState);

            // Next() is called once per creation, so each component built by this adapter gets its
            // own order value.
            IUiConstructorComponentContext newContext = new UiConstructorComponentContext(_metadata,
                _position.Next())
            {
                CorrelationId = context.CorrelationId,
                RegionKey = context.RegionKey,
                ComponentKey = context.ComponentKey,
                InnerState = innerState
            };
            return _constructor.CreateComponentAsync<TController>(newContext);
        }

    }

    // ReSharper disable once InconsistentNaming
    internal sealed class UiFactoryAdapter<TController, TParam> : BaseUiFactory<TController, TParam> where TController : class
    {
        private readonly IUiConstructor _constructor;
        private readonly ComponentMetadata _metadata;
        private readonly MetadataOrderSource _position;

        public UiFactoryAdapter(IUiConstructor constructor, ComponentMetadata metadata, MetadataOrderSource position,
            TaskScheduler backgroundTaskScheduler)
            : base(metadata.FactoryKey, backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));
            Guard.ArgumentIsNotNull(position, nameof(position));
            Guard.ArgumentIsNotNull(constructor, nameof(constructor));

            _constructor = constructor;
            _metadata = metadata;
            _position = position;
        }

        protected override Task<TController> CreateControllerAsync(IUiFactoryComponentContext context, TParam param)
        {
            // A per-call metadata object carrying param as a ParameterValueMetadata child is
            // passed on in place of _metadata.
            var fullMetadata = _metadata.CloneWithChild(new ParameterValueMetadata(param));
            var innerState = string.IsNullOrEmpty(context.SerializedInnerState)
                ? null
                : JsonConvert.DeserializeObject<StateData>(context.SerializedInnerState);

            IUiConstructorComponentContext newContext = new UiConstructorComponentContext(fullMetadata,
                _position.Next())
            {
                CorrelationId = context.CorrelationId,
                RegionKey = context.RegionKey,
                ComponentKey = context.ComponentKey,
                InnerState = innerState
            };
            return _constructor.CreateComponentAsync<TController>(newContext);
        }
    }
}
