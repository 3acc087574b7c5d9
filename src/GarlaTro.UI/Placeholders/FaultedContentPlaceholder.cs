/*
 * A content placeholder for content that failed, optionally sized by a size provider. It adds no
 * behaviour beyond the base class.
 */
namespace GarlaTro.UI.Placeholders
{
    public sealed class FaultedContentPlaceholder : BaseContentPlaceholder
    {
        public FaultedContentPlaceholder( object content )
            : base( content )
        {
        }

        public FaultedContentPlaceholder( object content, IContentSizeProvider contentSizeProvider )
            : base( content, contentSizeProvider )
        {
        }
    }
}
