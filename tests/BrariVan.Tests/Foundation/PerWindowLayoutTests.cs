using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage.Serialization;
using Newtonsoft.Json;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // The per-window layout storage's inner layout map. The layout item itself holds a window Dto
    // that names WPF types, which don't load under Mono.
    public class PerWindowLayoutTests
    {
        [Fact]
        public void Inner_layouts_are_written_without_replacement_characters()
        {
            var holder = new InnerLayouts { Map = new Dictionary<string, string> { { "area-1", "a\uFFFDb" } } };

            var read = JsonConvert.DeserializeObject<InnerLayouts>(JsonConvert.SerializeObject(holder));

            Assert.Equal("ab", read.Map["area-1"]);
        }

        private sealed class InnerLayouts
        {
            [JsonConverter(typeof(InnerLayoutMapConverter))]
            public IDictionary<string, string> Map { get; set; }
        }
    }
}
