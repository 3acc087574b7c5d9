/*
 * Terms document state. The shared AcceptedTerm has no content and Accepted set to true, while
 * Create wraps content in a not-yet-accepted term. The private constructor allows no other
 * combination.
 */
namespace BrariVan.Toolbar.DataAccess.TermsService
{
    public class Term
    {
        public static Term AcceptedTerm { get; } = new Term(null, true);

        private Term(byte[] content, bool accepted)
        {
            Content = content;
            Accepted = accepted;
        }

        public byte[] Content { get; }
        public bool Accepted { get; }

        public static Term Create(byte[] content)
        {
            return new Term(content, false);
        }
    }
}
