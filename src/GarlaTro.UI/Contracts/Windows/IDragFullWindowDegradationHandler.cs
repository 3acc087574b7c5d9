using System;

namespace GarlaTro.UI.Contracts.Windows
{
    /// <summary>
    /// Manages degradation if full window drag service. This degradation is required, for example, 
    /// when window surface is recreated (D3D Surface Probing case), during recreation full window
    /// drag is not possible.  
    /// </summary>
    public interface IDragFullWindowDegradationHandler
    {
        /// <summary>
        /// Degrades full window drag capability. Call dispose to restore it.
        /// </summary>
        /// <returns>Disposable object.</returns>
        IDisposable Degrade();
    }
}
