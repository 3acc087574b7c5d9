namespace GarlaTro.UI.WinAPI
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Flags for FlashWindowEx
    /// </summary>
    [Flags]
    [DataContract]
    public enum FlashWindowOptions : uint
    {
        /// <summary>
        /// Stop flashing. The system restores the window to its original state. 
        /// </summary>
        FlashStop = 0,

        /// <summary>
        /// Flash the window caption. 
        /// </summary>
        [EnumMember]
        FlashCaption = 0x00000001,

        /// <summary>
        /// Flash the taskbar button.
        /// </summary>
        [EnumMember]
        FlashTray = 0x00000002,

        /// <summary>
        /// Flash both the window caption and taskbar button.
        /// This is equivalent to setting the FLASHW_CAPTION | FLASHW_TRAY flags.
        /// </summary>
        FlashAll = 0x00000003,

        /// <summary>
        /// Flash continuously, until the FLASHW_STOP flag is set.
        /// </summary>
        [EnumMember]
        FlashTimer = 0x00000004,

        /// <summary>
        /// Flash continuously until the window comes to the foreground.
        /// </summary>
        [EnumMember]
        FlashDeactivated = 0x00000008,

        /// <summary>
        /// Flash window caption and taskbar until no longer window is no longer in the foreground
        /// </summary>
        FlashTimerOrNoForefground = 0x0000000C
    }
}
