/*
 * One related application: display name, identifier, icon bytes and nested groups of sub-items
 * pointing back to the group type. All arguments are kept as passed, with the arrays held by
 * reference.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts.RelatedApps
{
    public sealed class RelatedApplicationDescriptor
    {
        private readonly string _dispalyName;
        private readonly string _applicationIdentifier;
        private readonly EntryPointRelatedApplicationGroupDescriptor[] _subItems;
        /// <summary>
        /// The only field not marked readonly, though nothing here assigns it after construction.
        /// </summary>
        private byte[] _icon;

        public RelatedApplicationDescriptor(string dispalyName, string applicationIdentifier, byte[] icon, EntryPointRelatedApplicationGroupDescriptor[] subItems)
        {
            _dispalyName = dispalyName;
            _applicationIdentifier = applicationIdentifier;
            _subItems = subItems;
            _icon = icon;
        }

        public string DispalyName => _dispalyName;

        public string ApplicationIdentifier => _applicationIdentifier;

        public byte[] Icon => _icon;

        public EntryPointRelatedApplicationGroupDescriptor[] SubItems => _subItems;
    }
}
