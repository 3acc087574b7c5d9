using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.StateSerialization
{
    using System.Threading.Tasks;
    using BrariVan.Common;

    /// <summary>
    /// Serve as a storage of <see cref="BaseStateDataConverterMetadata"/> which supports creation of conversion chain.
    /// </summary>
    internal interface IStateConverterRepository
    {
        /// <summary>
        /// Finds all metadata needed to make state conversion from one type to another.
        /// </summary>
        /// <param name="originalKey">
        /// State key of given data.
        /// </param>
        /// <param name="targetKey">
        /// State key of target data.
        /// </param>
        /// <returns>
        /// A result task.
        /// </returns>
        Task<Container<BaseStateDataConverterMetadata[]>> FindConverterChainAsync(StateKey originalKey, StateKey targetKey);
    }
}
