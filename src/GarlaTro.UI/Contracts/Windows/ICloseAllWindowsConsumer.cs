/*
 * Raises CloseAll for a close-all action; the predicate passed when interception starts picks the
 * windows that are excluded.
 */
using System;
using GarlaTro.UI.Windows;

namespace GarlaTro.UI.Contracts.Windows
{
    public interface ICloseAllWindowsConsumer
    {
        event Action CloseAll;

        void StartCloseAllActionIntercepting(Predicate<IWindow> excludeFromCloseAllSequence);
    }
}
