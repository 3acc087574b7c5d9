/*
 * Two types form a recursive tree of related applications. A group holds titled items, and each
 * item can hold further groups as its sub-items. Every value, arrays included, is stored exactly
 * as passed, with no null checks and no copies.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public class DesktopShellEntryPointRelatedApplicationGroupDescriptorDto
    {
        private readonly string _groupTitle;
        private readonly DesktopShellRelatedApplicationDescriptorDto[] _items;

        public DesktopShellEntryPointRelatedApplicationGroupDescriptorDto(string groupTitle, DesktopShellRelatedApplicationDescriptorDto[] items)
        {
            _groupTitle = groupTitle;
            _items = items;
        }

        public string GroupTitle => _groupTitle;

        public DesktopShellRelatedApplicationDescriptorDto[] Items => _items;
    }

    public sealed class DesktopShellRelatedApplicationDescriptorDto
    {
        private readonly string _displayName;
        private readonly string _appKey;
        /// <summary>
        /// Points back to the group type, so nesting depth is set only by the data passed in.
        /// </summary>
        private readonly DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] _subItems;
        private readonly byte[] _icon;

        public DesktopShellRelatedApplicationDescriptorDto(string displayName, string appKey, byte[] icon, DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] subItems)
        {
            _displayName = displayName;
            _appKey = appKey;
            _subItems = subItems;
            _icon = icon;
        }

        public string DisplayName => _displayName;

        public string AppKey => _appKey;

        public byte[] Icon => _icon;

        public DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] SubItems => _subItems;
    }
}
