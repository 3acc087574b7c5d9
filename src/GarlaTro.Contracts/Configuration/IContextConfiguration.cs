namespace GarlaTro.Contracts.Configuration
{
    ///<summary>
    /// Provides access to the context configuration of a metadata context provider.
    /// </summary>
    public interface IContextConfiguration
    {
        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        string TypeName { get; }
    }
}
