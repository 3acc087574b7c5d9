/*
 * A titled group of related application descriptors, whose sub-items hold further groups to form a
 * tree; title and array are stored as passed, without checks or copies.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts.RelatedApps
{
    public class EntryPointRelatedApplicationGroupDescriptor
    {
        private readonly string _groupTitle;
        private readonly RelatedApplicationDescriptor[] _items;

        public EntryPointRelatedApplicationGroupDescriptor(string groupTitle, RelatedApplicationDescriptor[] items)
        {
            _groupTitle = groupTitle;
            _items = items;
        }

        public string GroupTitle => _groupTitle;

        public RelatedApplicationDescriptor[] Items => _items;
    }
}
