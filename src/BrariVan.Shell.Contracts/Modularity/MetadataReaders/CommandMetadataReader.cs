namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using System.Windows.Input;

    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity.Controllers;
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// A metadata visitor that reads out the command metadata
    /// </summary>
    public class CommandMetadataReader : BaseShallowMetadataVisitor
    {
        /// <summary>
        /// Gets a prerequisite for a <see cref="IUiFactory"/> used for creating build-in commands.
        /// </summary>
        public Prerequisite<IUiFactory> UiFactoryPrerequisite { get; private set; }

        /// <summary>
        /// Gets a prerequisite for a <see cref="ICommand"/>
        /// </summary>
        public Prerequisite<IFactory<IController, object, ICommand>> CommandPrerequisite { get; private set; }

        /// <inheritdoc />
        public override void Visit(CommandMetadata metadata)
        {
            // With several command metadatas, the last one visited wins for the command
            // prerequisite.
            CommandPrerequisite = metadata.Prerequisite;
            UiFactoryCommandMetadata item = metadata as UiFactoryCommandMetadata;

            // Only the UI factory subtype carries a factory prerequisite. A later plain command
            // metadata leaves an earlier factory prerequisite in place.
            if (item != null)
            {
                UiFactoryPrerequisite = item.FactoryPrerequisite;
            }
        }
    }
}
