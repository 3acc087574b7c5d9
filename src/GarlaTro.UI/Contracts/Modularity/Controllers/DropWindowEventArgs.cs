/*
 * Event data naming a window key and the moved tab keys. The array is kept by reference, so
 * changes made to it after construction show through MovedTabIds.
 */
using System;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    public class DropWindowEventArgs : EventArgs
    {
        private readonly UiKey _windowKey;
        private readonly UiKey[] _movedTabIds;

        public DropWindowEventArgs(UiKey windowKey, UiKey[] movedTabIds)
        {
            _windowKey = windowKey;
            _movedTabIds = movedTabIds;
        }

        public UiKey WindowKey
        {
            get { return _windowKey; }
        }

        public UiKey[] MovedTabIds
        {
            get { return _movedTabIds; }
        }
    }
}
