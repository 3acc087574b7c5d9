/*
 * Command metadata built from a UI factory prerequisite. The key overload wraps the key in a
 * UiFactoryPrerequisite. The main constructor keeps the factory prerequisite and gives the base
 * class a derived command prerequisite. That derived prerequisite turns the factory into one
 * yielding ICommand, then appends IController and object as parameter types to match the
 * IFactory<IController, object, ICommand> shape the base expects.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about a <see cref="IUiFactory"/> command.
    /// </summary>
    [Serializable]
    [DataContract(Name = "UiFactoryCommandMetadata", Namespace = "autobahn")]
    public sealed class UiFactoryCommandMetadata : CommandMetadata
    {
        [DataMember(IsRequired = true, Name = "factoryPrerequisite", Order = 0)]
        private readonly Prerequisite<IUiFactory> _factoryPrerequisite;

        /// <summary>
        /// Returns a new <see cref="UiFactoryCommandMetadata"/> type.
        /// </summary>
        /// <param name="factoryKey">The factory key.</param>
        public UiFactoryCommandMetadata(UiKey factoryKey)
            : this(new UiFactoryPrerequisite(factoryKey))
        {
        }

        /// <summary>
        /// Returns a new <see cref="UiFactoryCommandMetadata"/> type.
        /// </summary>
        /// <param name="factoryPrerequisite">The factory prerequisite.</param>
        public UiFactoryCommandMetadata(Prerequisite<IUiFactory> factoryPrerequisite)
            : base(CreateCommandPrerequisite(factoryPrerequisite))
        {
            Guard
            .ArgumentIsNotNull(factoryPrerequisite, nameof(factoryPrerequisite));

            _factoryPrerequisite            = factoryPrerequisite;
        }

        /// <summary>
        /// Gets the factory prerequisite.
        /// </summary>
        public Prerequisite<IUiFactory> FactoryPrerequisite => _factoryPrerequisite;

        private static Prerequisite<IFactory<IController, object, ICommand>> CreateCommandPrerequisite(
            Prerequisite<IUiFactory> factoryPrerequisite)
         {
            // This runs inside the base constructor call, before the constructor body's own guard,
            // so a null prerequisite is rejected here first.
            Guard.ArgumentIsNotNull(factoryPrerequisite, nameof(factoryPrerequisite));

            // The order of the AppendParameter calls fixes the parameter order: IController first,
            // then object.
            return
                new FactoryConverterPrerequisite<ICommand>(new UiFactoryCommandPrerequisite(factoryPrerequisite))
               .AppendParameter<IController>()
               .AppendParameter<object>();
        }
    }
}
