namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Collections.Generic;

    internal interface IWindowGroupFactory
    {
        IWindowGroup Create(IntPtr windowHandle);

        IWindowGroup Create(Guid groupId, IntPtr windowHandle);

        IWindowGroup Create(IEnumerable<IntPtr> handles);

        IWindowGroup Create(Guid groupId, IEnumerable<IntPtr> handles);
    }
}
