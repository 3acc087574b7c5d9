/*
 * JObjectMerger applies updates built by PreferenceUpdateBuilder to a stored JObject, and the
 * tests cover merging, removal and refused input. The fixed Now keeps the built updates the same
 * on every run.
 */
using System;
using BrariVan.Toolbar.DataAccess.Http.Serialization;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BrariVan.Tests.DataAccess
{
    public class PreferenceUpdateTests
    {
        private static readonly DateTimeOffset Now = new DateTimeOffset(2026, 12, 13, 12, 0, 0, TimeSpan.Zero);

        [Fact]
        public void A_written_preference_is_merged_into_the_stored_preferences_and_nulls_clear_values()
        {
            var builder = new PreferenceUpdateBuilder();
            var merger = new JObjectMerger(null);
            var stored = JObject.Parse("{\"layout\":{\"theme\":\"dark\",\"size\":3,\"panes\":[1,2]},\"window\":7,\"other\":1}");

            // Objects merge key by key: the null removes theme, size is replaced, and the panes
            // array is replaced whole rather than merged.
            merger.ApplyUpdate(stored, builder.Build("layout", " { \"theme\" : null, \"size\" : 4, \"panes\" : [5] } ", Now));
            // Both backslash and slash split the key, so the value lands at window, then pos, then
            // x, and the number 7 is replaced by objects.
            merger.ApplyUpdate(stored, builder.Build("window\\pos/x", "5", Now));

            Assert.Equal("{\"layout\":{\"size\":4,\"panes\":[5]},\"window\":{\"pos\":{\"x\":5}},\"other\":1}",
                stored.ToString(Formatting.None));
            // GetValueByKey returns the value as text, and null once the value has been removed.
            Assert.Equal("4", merger.GetValueByKey(stored, "layout/size"));
            Assert.Null(merger.GetValueByKey(stored, "layout/theme"));
        }

        [Fact]
        public void An_update_that_empties_an_object_removes_it()
        {
            var builder = new PreferenceUpdateBuilder();
            var merger = new JObjectMerger(null);
            var stored = JObject.Parse("{\"a\":{\"b\":{\"c\":1}},\"d\":2}");

            // Removing c leaves b empty and then a empty, so each is removed in turn and only d
            // stays.
            merger.ApplyUpdate(stored, builder.Build("a/b/c", "null", Now));

            Assert.Equal("{\"d\":2}", stored.ToString(Formatting.None));
        }

        [Fact]
        public void Malformed_keys_and_data_are_refused()
        {
            var builder = new PreferenceUpdateBuilder();
            var merger = new JObjectMerger(null);
            var stored = JObject.Parse("{\"a\":1}");

            // An empty segment, whether between slashes or after a trailing slash, is refused.
            Assert.Throws<ArgumentException>(() => merger.ApplyUpdate(stored, builder.Build("a//b", "1", Now)));
            Assert.Throws<ArgumentException>(() => merger.ApplyUpdate(stored, builder.Build("a/", "1", Now)));
            // Data that is not JSON already fails in Build, before any merge.
            Assert.ThrowsAny<JsonReaderException>(() => builder.Build("a", "{not json", Now));
            // None of the refused updates changed the stored object.
            Assert.Equal("{\"a\":1}", stored.ToString(Formatting.None));
        }
    }
}
