namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// for GetDeviceCaps
    /// </summary>
    public enum DeviceProperty
    {
        /// <summary>
        /// Logical pixels inch in X
        ///  </summary>
        LogPixelsX = 88,

        /// <summary>
        /// Logical pixels inch in Y
        ///  </summary>
        LogPixelsY = 90
    }
}
