using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts.MemoryMappedFiles;

namespace GarlaTro.Infrastructure.Contracts
{
    /// <summary>
    /// Shared prerequisites used to resolve infrastructure services. Keyed entries pick one
    /// implementation out of several.
    /// </summary>
    public static class WellKnownInfrastructurePrerequisites
    {
        /// <summary>
        /// Access to file system.
        /// </summary>
        public static readonly Prerequisite<IFileSystem> FileSystem = new KeyedPrerequisite<string, IFileSystem>("Files");

        /// <summary>
        /// This factory takes a string and an int and produces a memory-mapped file, resolved
        /// without a key.
        /// </summary>
        public static readonly Prerequisite<IFactory<string, int, IMemoryMappedFile>> MemoryMappedFileFactory = new Prerequisite<IFactory<string, int, IMemoryMappedFile>>();
        /// <summary>
        /// The unkeyed serializer is separate from the three keyed ones below.
        /// </summary>
        public static readonly Prerequisite<ISerializer> DefaultSerializer = new Prerequisite<ISerializer>();
        public static readonly Prerequisite<ISerializer> JsonSerializer = new KeyedPrerequisite<InfrastructurePrerequisites, ISerializer>(InfrastructurePrerequisites.JsonSerializer);
        public static readonly Prerequisite<ISerializer> XmlSerializer = new KeyedPrerequisite<InfrastructurePrerequisites, ISerializer>(InfrastructurePrerequisites.XmlSerializer);
        public static readonly Prerequisite<ISerializer> DataContractXmlSerializer = new KeyedPrerequisite<InfrastructurePrerequisites, ISerializer>(InfrastructurePrerequisites.DataContractXmlSerializer);

        /// <summary>
        /// No key is passed, unlike the serializer entries.
        /// </summary>
        public static readonly Prerequisite<IFactory<TimeSpan, Task>> DelayTaskFactory
            = new KeyedPrerequisite<InfrastructurePrerequisites, IFactory<TimeSpan, Task>>();
    }
}
