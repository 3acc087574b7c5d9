/*
 * A content placeholder for content still being awaited, with every base constructor combination
 * exposed. It adds no behaviour of its own.
 */
namespace GarlaTro.UI.Placeholders
{
    public sealed class WaitingContentPlaceholder : BaseContentPlaceholder
    {
        public WaitingContentPlaceholder()
        {
        }

        public WaitingContentPlaceholder( object content )
            : base( content )
        {
        }

        public WaitingContentPlaceholder( IContentSizeProvider contentSizeProvider )
            : base( contentSizeProvider )
        {
        }

        public WaitingContentPlaceholder( object content, IContentSizeProvider contentSizeProvider )
            : base( content, contentSizeProvider )
        {
        }
    }
}
