namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Defines where a new area must be places in the docking hierarchy.
    /// </summary>
    public enum NewAreaTarget
    {
        /// <summary>
        /// Defines traditional layout (e.g. new area is placed on right side of the target area).
        /// </summary>
        Right,

        /// <summary>
        /// Defines that new area must be placed under the taget area (tab strip only).
        /// </summary>
        Top,

        /// <summary>
        /// Defines that new area must be placed on the left side of the target area, attached to the left side of the docking area (tab strip only).
        /// </summary>
        Left,

        /// <summary>
        /// Defines that new area must be placed on under the taget area (tab strip only).
        /// </summary>
        Bottom,
    }
}
