/*
 * MagnetoWindowState gives a window's menu state and is serialized by member name.
 * IWindowMenuEntryDto describes one window: its key, title and state, optional opened and unloaded
 * epoch timestamps, unsaved and pinned flags, app info, and settable app types.
 */
namespace GarlaTro.UI.Contracts.Layout
{
    using System.Runtime.Serialization;
    using BrariVan.Shell.Contracts.Modularity;

    [DataContract]
    public enum MagnetoWindowState
    {
        [EnumMember] Active,
        [EnumMember] Inactive,
        [EnumMember] Unloaded
    }
    
    public interface IWindowMenuEntryDto
    {
        UiKey WindowId { get; }

        string Title { get; }

        MagnetoWindowState State { get; }

        long? UnloadedOnEpochTimestamp { get; }

        long? OpenedOnEpochTimestamp { get; }

        bool HasUnsavedChanges { get; }

        bool IsPinned { get; }

        IAppInfo AppInfo { get; }

        string[] AppTypes { get; set; }
    }
}
