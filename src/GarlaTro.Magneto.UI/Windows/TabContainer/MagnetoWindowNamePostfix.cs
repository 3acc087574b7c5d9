/*
 * Contracts for a window-title postfix: one computes it for an IWindow, the other accepts a
 * set-only delegate that supplies it.
 */
using System;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    public interface IWindowTitlePostfixCalculator
    {
        string GetTitlePostfix(IWindow window);
    }

    public interface IWindowTitlePostfixProvider
    {
        Func<IWindow, string> Provider { set;}
    }
}
