namespace GarlaTro.Infrastructure.Contracts.MemoryMappedFiles
{
    /// <summary>
    /// Represents memory mapped files system.
    /// </summary>
    public interface IMemoryMappedFileFactory
    {
        /// <summary>
        /// Creates nameless memory mapped file.
        /// </summary>
        /// <param name="capacity">Capacity of file.</param>
        /// <returns>New instance of memory mapped file.</returns>
        IMemoryMappedFile Create(int capacity);

        /// <summary>
        /// Creates  memory mapped file.
        /// </summary>
        /// <param name="name">Name of file.</param>
        /// <param name="capacity">Capacity of file.</param>
        /// <returns>New instance of memory mapped file.</returns>
        IMemoryMappedFile Create(string name, int capacity);
    }
}
