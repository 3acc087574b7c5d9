/*
 * Abstract placeholder implementation of ISplashRequest whose four members are explicit interface
 * implementations that each return null, so they are reachable only through an ISplashRequest
 * reference and carry no info, snapshot or stage.
 */
namespace GarlaTro.Magneto.CodeContracts
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Media;
    using Contracts;

    /// <summary>
    /// Base type for <see cref="ISplashRequest"/> contracts
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class BaseSplashRequestContract : ISplashRequest
    {
        IApplicationInfo ISplashRequest.ApplicationInfo
        {
            get
            {
                return null;
            }
        }

        IWindowInfo ISplashRequest.WindowInfo
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Null here matches what SplashRequest keeps when it is built without a snapshot.
        /// </summary>
        ImageSource ISplashRequest.Snapshot
        {
            get
            {
                return null;
            }
        }

        IStage ISplashRequest.InitialStage
        {
            get
            {
                return null;
            }
        }
    }
}
