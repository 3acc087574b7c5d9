/*
 * Implements IService with members that are all public: the application reference, the application
 * type, the imported and exported action sequences (each split into point, streaming and combined
 * lists) and Equals. The sequences and the reference are null, and Equals is false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using CC = System.Diagnostics.Contracts.Contract;
    using BrariVan.Synapse.Model.Aggregation;
    using BrariVan.Synapse.Model.References;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseServiceContract : IService
    {
        public IApplicationReference ApplicationReference
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the named member ApplicationType.DesktopApp for every instance.
        /// </summary>
        public ApplicationType ApplicationType
        {
            get
            {
                return ApplicationType.DesktopApp;
            }
        }

        public IEnumerable<IServiceActionEntry> ImportedPointActions
        {
            get
            {
                return null;
            }
        }

        public IEnumerable<IServiceActionEntry> ImportedStreamingActions
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// ImportedActions is null alongside ImportedPointActions and ImportedStreamingActions, so
        /// the three imported lists agree in carrying nothing.
        /// </summary>
        public IEnumerable<IServiceActionEntry> ImportedActions
        {
            get
            {
                return null;
            }
        }

        public IEnumerable<IActionReference> ExportedPointActions
        {
            get
            {
                return null;
            }
        }

        public IEnumerable<IActionReference> ExportedStreamingActions
        {
            get
            {
                return null;
            }
        }

        public IEnumerable<IActionReference> ExportedActions
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// This public Equals takes an IService and returns false for any argument.
        /// </summary>
        public bool Equals(IService other)
        {
            return default(bool);
        }
    }
}
