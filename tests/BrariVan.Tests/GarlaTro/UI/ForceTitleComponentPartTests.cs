/*
 * Tests ForceTitleComponentPart. A forced title is trimmed and shown in place of content titles.
 * Forcing an empty string lifts the force and shows the last content title. ClearForceFlag drops
 * the flag but keeps the forced text until the content sets a title again. Handlers count title
 * and flag change events to pin down exactly when each is raised.
 */
using System.Collections.Generic;
using GarlaTro.UI.Modularity.ComponentParts;
using Xunit;

namespace BrariVan.Tests.GarlaTro.UI
{
    // The title part of the Magneto window and tab components: a forced title (e.g. set by the
    // user) wins over titles the content sets, until it is cleared.
    public class ForceTitleComponentPartTests
    {
        [Fact]
        public void Forced_title_wins_over_later_content_titles_and_clearing_it_shows_the_last_content_title()
        {
            var part = new ForceTitleComponentPart();
            var shown = new List<string>();
            // The expected list shows that a content title set while the title is forced raises no
            // event: "Quotes (2)" appears only once, when the force is cleared.
            part.TitleChanged += (s, e) => shown.Add(e.NewValue);

            part.Title = "Quotes";
            // Leading and trailing spaces are trimmed, so "  My quotes " shows as "My quotes".
            part.ForceTitle("  My quotes ");
            part.Title = "Quotes (2)";

            Assert.True(part.IsTitleForced);
            Assert.Equal("My quotes", part.Title);

            // An empty forced title clears the force, and the title falls back to the latest
            // content title that was set while forced.
            part.ForceTitle("");

            Assert.False(part.IsTitleForced);
            Assert.Equal("Quotes (2)", part.Title);
            Assert.Equal(new[] { "Quotes", "My quotes", "Quotes (2)" }, shown);
        }

        [Fact]
        public void Clearing_the_force_flag_keeps_the_forced_title_until_the_next_content_title()
        {
            var part = new ForceTitleComponentPart();
            var flagChanges = 0;
            part.IsTitleForcedChanged += (s, e) => flagChanges++;

            part.ForceTitle("Pinned");
            part.ClearForceFlag();
            // The second call finds the flag already cleared and raises nothing, so the two
            // changes are forcing on and the first clear.
            part.ClearForceFlag();

            Assert.Equal("Pinned", part.Title);
            Assert.Equal(2, flagChanges);

            // With the flag cleared, the next content title replaces the forced text at once.
            part.Title = "Content";
            Assert.Equal("Content", part.Title);
        }
    }
}
