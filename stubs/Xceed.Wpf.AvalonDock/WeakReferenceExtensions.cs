// Stand-in for the docking library's weak reference helper (used by
// src/Xceed.Wpf.AvalonDock's WeakDictionary): the target while it is alive, else the default.
using System;

namespace Xceed.Wpf.AvalonDock
{
    internal static class WeakReferenceExtensions
    {
        public static T GetValueOrDefault<T>(this WeakReference weakReference)
        {
            return weakReference?.Target is T target ? target : default(T);
        }
    }
}
