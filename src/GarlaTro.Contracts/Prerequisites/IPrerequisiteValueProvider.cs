namespace GarlaTro.Contracts.Prerequisites
{
    using System.Threading.Tasks;

    /// <summary>
    /// Prerequisite value provider interface.
    /// </summary>
    /// <typeparam name="T">The type of value to provide.</typeparam>
    public interface IPrerequisiteValueProvider<T>
    {
        /// <summary>
        /// Runs the prerequisite and returns the result.
        /// </summary>
        /// <returns>
        /// The prerequisite value.
        /// </returns>
        T Get();

        /// <summary>
        /// Runs the prerequisite and returns the result.
        /// </summary>
        /// <returns>
        /// The prerequisite value.
        /// </returns>
        Task<T> GetAsync();
    }
}
