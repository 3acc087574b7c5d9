/*
 * Registers preference tab descriptors, including defaults, and returns read-only lists of either
 * all registered tabs or only the visible ones.
 */
using System.Collections.ObjectModel;

namespace BrariVan.Shell.Contracts
{
    public interface IPreferencesService
    {
        void RegisterDefaultPreferences();
        void Register(TabDescriptor descriptor);
        ReadOnlyCollection<TabDescriptor> GetVisibleTabs();
        ReadOnlyCollection<TabDescriptor> GetRegisteredTabs();
    }
}
