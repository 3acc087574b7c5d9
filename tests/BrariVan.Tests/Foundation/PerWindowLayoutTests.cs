using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage.Serialization;
using Newtonsoft.Json;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // The per-window layout item as the layout storage keeps it. Its window Dto names WPF types,
    // which don't load under Mono, so these layouts carry no Dto.
    public class PerWindowLayoutTests
    {
        [Fact]
        public void An_area_resolves_to_its_app_and_inner_layout_and_only_app_mapping_edits_are_reported()
        {
            var item = new WindowLayoutItem();
            item.AreaToAppKeyMapping = new Dictionary<string, string> { { "area-1", "Quotes" } };
            item.AreaToInnerLayoutMapping["area-1"] = "{\"grid\":1}";
            var changes = 0;
            item.MappingsChanged += _ => changes++;

            item.AreaToInnerLayoutMapping["area-1"] = "{\"grid\":2}";
            item.AreaToAppKeyMapping["area-2"] = "News";
            item.AreaToAppKeyMapping.Remove("area-2");

            Assert.Equal(2, changes);
            var descriptor = item.GetAreaDescriptor("area-1");
            Assert.Equal("Quotes", descriptor.AppKey);
            Assert.Equal("{\"grid\":2}", descriptor.InnerLayout);
            Assert.Null(item.GetAreaDescriptor("area-2"));
            Assert.Equal("<area-1:Quotes>", item.AreaToAppKeyMappingStr);
        }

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
