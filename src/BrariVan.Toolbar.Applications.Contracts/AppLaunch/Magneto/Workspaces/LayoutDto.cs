/*
 * Holds a layout's id, name, timestamps, current flag, windows and window keys. The constructor
 * runs each window through MakeCopy and wraps both collections read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public class LayoutDto
    {

        public LayoutDto(UiKey id, string name, IEnumerable<StorableWindow> windows = null, IEnumerable<UiKey> windowIds = null)
        {
            Id = id;
            Name = name;
            // A null windows or windowIds sequence yields an empty collection rather than null.
            var windowsList = windows?.Select(w => w.MakeCopy()).ToList() ?? new List<StorableWindow>();
            this.Windows = new ReadOnlyCollection<StorableWindow>(windowsList);
            this.WindowKeys = new ReadOnlyCollection<UiKey>((windowIds ?? Enumerable.Empty<UiKey>()).ToList());
        }

        public UiKey Id { get; private set; }

        /// <summary>
        ///     Layout name. There can be two workspaces with same name.
        /// </summary>
        public string Name { get; set; }

        public DateTime? OpenedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
        /// <summary>
        /// Typed as ICollection but backed by ReadOnlyCollection, so Add, Remove or Clear throws
        /// NotSupportedException.
        /// </summary>
        public ICollection<StorableWindow> Windows { get; }
        public ICollection<UiKey> WindowKeys { get; }

        public bool IsCurrent { get; set; }
    }
}
