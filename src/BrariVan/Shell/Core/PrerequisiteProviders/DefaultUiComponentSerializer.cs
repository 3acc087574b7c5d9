/*
 * Stores user interface components as a ParameterStateContainer under the
 * ParameterStateContainerKeyV1 state key, and rebuilds their content from that state. Content
 * comes from a factory task supplied by the base class, and that work continues on the background
 * scheduler. A container marked IsConverted holds its parameter as a string of DataContract XML.
 * Reading such a container decodes that string with DataContractSerializer. Saving with the
 * original parameter decodes it the same way and writes it again as JSON through
 * WriteParameterValue. Every container written here is built with false as its second argument and
 * a JObject or null as its parameter.
 */
namespace BrariVan.Shell.Core.PrerequisiteProviders
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using System.Xml;

    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity.Controllers;
    using BrariVan.Shell.Core.Modularity;

    using Newtonsoft.Json.Linq;

    using GarlaTro.Contracts;
    using GarlaTro.UI.Contracts;
    using GarlaTro.UI.Contracts.Layout;
    using GarlaTro.UI.Contracts.StateSerialization;
    using GarlaTro.UI.Modularity.PrerequisiteProviders;

    /// <summary>
    /// The default component serializer for user interface components
    /// </summary>
    /// <typeparam name="TContent">
    /// The type of the content
    /// </typeparam>
    public sealed class DefaultUiComponentSerializer<TContent> : BaseMetadataBasedComponentSerializer<TContent, ParameterStateContainer>
    {
        /// <summary>
        /// Used for every continuation this class starts, which covers content creation and the
        /// rewriting of saved state.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultUiComponentSerializer{TContent}"/> class.
        /// </summary>
        /// <param name="repository">
        /// The prerequisite repository to use
        /// </param>
        /// <param name="stateHandler">
        /// The state handler
        /// </param>
        /// <param name="backgroundTaskScheduler">
        /// The background task scheduler
        /// </param>
        public DefaultUiComponentSerializer(IPrerequisiteRepository repository, IStateHandler stateHandler, TaskScheduler backgroundTaskScheduler)
            : base(WellKnownStateKeys.ParameterStateContainerKeyV1, repository, stateHandler)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        /// <inheritdoc />
        protected override Task<TContent> CreateContentAsync(IUiComponent component, ParameterStateContainer componentState, Task<IFactory<IController, object, object>> contentFactoryTask, object parameterValue)
        {
            // Runs once the factory task completes. t.Result rethrows a factory fault, and the
            // cast throws InvalidCastException if the created object is not a TContent.
            return contentFactoryTask.ContinueSynchronouslyWith(t => (TContent)t.Result.Create(component, parameterValue), _backgroundTaskScheduler);
        }

        /// <inheritdoc />
        protected override Task<Container<ParameterStateContainer>> SaveComponentStateWithoutParameterAsync(IUiComponent component, TContent content)
        {
            // Without a parameter the container stores null, so there is no parameter to read back
            // from it later.
            ParameterStateContainer stateContainer = new ParameterStateContainer(null, false);

            return new Container<ParameterStateContainer>(stateContainer).FromValue();
        }

        /// <inheritdoc />
        protected override Task<Container<ParameterStateContainer>> SaveComponentStateWithParameterAsync(IUiComponent component, TContent content, JObject serializedParameterValue)
        {
            // Keep normal behavior and save parameter as is.
            ParameterStateContainer stateContainer = new ParameterStateContainer(serializedParameterValue, false);

            return new Container<ParameterStateContainer>(stateContainer).FromValue();
        }

        /// <inheritdoc />
        protected override Task<Container<ParameterStateContainer>> SaveComponentStateWithOriginalParameterAsync(IUiComponent component, TContent content, Task<ParameterStateContainer> originalContentStateTask, Type parameterType)
        {
            // The original state is continued on the background scheduler, so the save result
            // completes only after that task does. A faulted original task faults this one through
            // t.Result.
            Task<Container<ParameterStateContainer>> task = originalContentStateTask.ContinueSynchronouslyWith(
                t =>
                    {
                        ParameterStateContainer originalState = t.Result;

                        JObject serializedParameter;

                        // Converted state is decoded from its XML string into a parameterType
                        // value, and that value is written again as JSON with WriteParameterValue.
                        if (originalState.IsConverted)
                        {
                            // State is converted. We need to reserialize it.
                            object deserializedValue = DeserializeLegacyState(originalState, parameterType);
                            JToken resurrectedValue = WriteParameterValue(parameterType, deserializedValue);

                            // The cast requires WriteParameterValue to yield a JSON object for
                            // this parameter type; any other token kind throws
                            // InvalidCastException.
                            serializedParameter = (JObject)resurrectedValue;
                        }
                        else
                        {
                            // State is not converted. Use original state container.
                            serializedParameter = originalState.ParameterState;
                        }

                        ParameterStateContainer stateContainer = new ParameterStateContainer(serializedParameter, false);

                        return new Container<ParameterStateContainer>(stateContainer);
                    },

                _backgroundTaskScheduler);

            return task;
        }

        /// <inheritdoc />
        protected override JObject ExtractSerializedParameterValue(ParameterStateContainer componentState)
        {
            return componentState.ParameterState;
        }

        /// <inheritdoc />
        protected override object ReadParameterValue(ParameterStateContainer componentState, JObject serializedParameter, Type parameterType)
        {
            // Only converted containers take the XML path. All other containers are read by the
            // base class from the serializedParameter argument.
            if (!componentState.IsConverted)
            {
                // State is not converted. Defer to normal state handling.
                return base.ReadParameterValue(componentState, serializedParameter, parameterType);
            }

            return DeserializeLegacyState(componentState, parameterType);
        }

        /// <summary>
        /// Reads one object of parameterType from XML text. Both readers are disposed even when
        /// ReadObject throws on malformed XML or a mismatched type.
        /// </summary>
        private static object Deserialize(string serializedParameter, Type parameterType)
        {
            DataContractSerializer serializer = new DataContractSerializer(parameterType);

            using (StringReader stringReader = new StringReader(serializedParameter))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader))
                {
                    return serializer.ReadObject(xmlReader);
                }
            }
        }

        private object DeserializeLegacyState(ParameterStateContainer legacyStateContainer, Type parameterType)
        {
            // The base reader is asked for a string from the container's own ParameterState, so
            // the JSON yields the XML text as a string value. That text is then passed to
            // Deserialize.
            string serializedParameter = (string)base.ReadParameterValue(legacyStateContainer, legacyStateContainer.ParameterState, typeof(string));
            object parameter = Deserialize(serializedParameter, parameterType);

            return parameter;
        }
    }
}
