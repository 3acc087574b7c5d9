/*
 * Carries whether layout is loading or saving, along with a portlet mode and a suspension flag,
 * and Create builds another disposable context from these values.
 */
using System;

namespace BrariVan.Shell.Contracts
{
    /// <summary>
    /// Unknown is the zero value, so it is the default state.
    /// </summary>
    public enum LayoutState
    {
        Unknown,
        Loading,
        Saving
    }

    public interface ILayoutContext : IDisposable
    {
        LayoutState LayoutState { get; }
        PortletMode PortletMode { get; }
        bool IsSuspendedPortlet { get; }

        ILayoutContext Create(LayoutState layoutState, PortletMode? portletMode = null, bool? isSuspendedPortlet = null);
    }
}
