/*
 * Turns dotted strings into Synapse message, action and application references by one shared rule.
 * The last segment is parsed as an integer, the segment before it is the name, and all earlier
 * segments are rejoined with dots.
 */
using System.Linq;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata
{
    internal static class MetadataFactory
    {
        public static IMessageReference CreateMessageReferenceFromString(
            string messageName)
        {
            // For example "A.B.Quote.2" gives "A.B", "Quote" and 2, while "Quote.2" gives an empty
            // first argument. Fewer than two segments throws IndexOutOfRangeException, and a
            // non-numeric last segment throws FormatException.
            var parts = messageName.Split('.');

            return new MessageReference(
                string.Join(".", parts.Take(parts.Length - 2)),
                new NameReference(parts[parts.Length - 2], int.Parse(parts[parts.Length - 1])));
        }
        
        public static IActionReference CreateActionReferenceFromString(
            string actionName)
        {
            var parts = actionName.Split('.');

            return new ActionReference(
                string.Join(".", parts.Take(parts.Length - 2)),
                new NameReference(parts[parts.Length - 2], int.Parse(parts[parts.Length - 1])),
                null);
        }

        public static IApplicationReference CreateApplicationReferenceFromString(
            string appName)
        {
            var parts = appName.Split('.');

            return new ApplicationReference(
                string.Join(".", parts.Take(parts.Length - 2)),
                new NameReference(parts[parts.Length - 2], int.Parse(parts[parts.Length - 1])));
        }
    }
}
