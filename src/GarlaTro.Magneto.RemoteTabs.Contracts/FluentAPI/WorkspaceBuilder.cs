/*
 * Fluent builder for a workspace DTO. It keeps a key, a name and window builders in the order they
 * were added. Build then asks each window builder for its window DTO and fixes the active flags so
 * that exactly one window is active whenever any windows exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{

    public class WorkspaceBuilder : INestedBuilder
    {
        public const int Version = 1;
        private readonly UiKey _id;
        private string _name;
        private readonly List<WindowBuilder> _windowBuilders = new List<WindowBuilder>();

        public WorkspaceBuilder(UiKey id)
        {
            _id = id;
        }

        public WorkspaceBuilder()
        {
            _id = UiKey.Create();
        }

        public WorkspaceBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        /// <summary>
        /// A null windowId gets a fresh key; the window builder is returned instead of this, so
        /// further chained calls configure that window.
        /// </summary>
        public WindowBuilder WithWindow(string name = "", UiKey? windowId = default(UiKey?))
        {
            var windowBuilder = new WindowBuilder(this, name, windowId ?? UiKey.Create());
            _windowBuilders.Add(windowBuilder);
            return windowBuilder;
        }

        public WorkspaceDto Build()
        {
            var windows = _windowBuilders.Select(wb => wb.BuildInternal()).ToArray();
            // last active window should be active
            AdjustActiveWindow(windows);

            return new WorkspaceDto {
                WorkspaceId = _id,
                Name = _name,
                Version = Version,
                Windows = windows
            };
        }

        private static void AdjustActiveWindow(WindowDto[] windows)
        {
            var foundActiveWindow = false;
            // Walks from the last window back, keeping only the last active one; flags [true,
            // false, true] become [false, false, true], and if all are false the first window is
            // turned on.
            for (var i = windows.Length - 1; i >= 0; i--) {
                var window = windows[i];
                if (window.IsActive) {
                    if (foundActiveWindow) {
                        window.IsActive = false;
                    }
                    foundActiveWindow = true;
                }
            }
            // at least one window should be active
            if (!foundActiveWindow && windows.Length > 0) {
                windows[0].IsActive = true;
            }
        }

        /// <summary>
        /// Returns null because a workspace builder is the root of the nesting.
        /// </summary>
        INestedBuilder INestedBuilder.Parent() => null;
    }
}
