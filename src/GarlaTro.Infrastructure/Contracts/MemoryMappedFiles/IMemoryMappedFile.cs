using System;
using System.IO;

namespace GarlaTro.Infrastructure.Contracts.MemoryMappedFiles
{
    /// <summary>
    /// Represents memory mapped file.
    /// </summary>
    public interface IMemoryMappedFile : IDisposable
    {
        /// <summary>
        /// Gets <see cref="T:System.Boolean"/> value indicates is memory mapped file newly created.
        /// </summary>
        bool IsNewCreated { get; }

        /// <summary>
        /// Gets file handle.
        /// </summary>
        IntPtr Handle { get; }

        /// <summary>
        /// Opens system stream to memory mapped file.
        /// </summary>
        Stream OpenStream();
        
        /// <summary>
        /// Reads value from file.
        /// </summary>
        /// <typeparam name="T">Type of value.</typeparam>
        T Read<T>() 
            where T : struct;

        /// <summary>
        /// Writes value to memory mapped file/
        /// </summary>
        /// <typeparam name="T">Type of value.</typeparam>
        void Write<T>(T value)
            where T : struct;
    }
}
