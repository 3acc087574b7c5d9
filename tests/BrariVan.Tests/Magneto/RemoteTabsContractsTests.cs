// Remote tab contracts (043): the layout JSON the toolbar and the host exchange, and the WCF
// contracts of the host's channels. Under Mono only what needs no WPF assembly loads: WindowDto
// (WindowState), DockingAreaDto (Orientation, so also DockableDto and its converter), IWorkspaceService,
// IWorkspaceClientService, IWindowStateExtension and IRemoteViewsHostService (PresentationCore) are
// followed through the code only, and INativeHandleContractService needs System.AddIn.Contract,
// which Mono lacks.
using System;
using System.Linq;
using System.ServiceModel.Description;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using Newtonsoft.Json;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    public class RemoteTabsContractsTests
    {
        [Fact]
        public void TabsWrittenToJsonAreReadBack()
        {
            // Each flag is true on one of the two tabs, so each flag is checked where it is set.
            var tabs = new[]
            {
                new TabDto { AreaId = UiKey.Create("tab-1"), Title = "Quotes", IsActive = true, Base64Icon = "aWNvbg==" },
                new TabDto { AreaId = UiKey.Create("tab-2"), Title = "News", IsSelected = true, IsTitleOverriden = true },
            };

            string json = JsonConvert.SerializeObject(tabs);
            var read = JsonConvert.DeserializeObject<TabDto[]>(json);

            // The property is written camel-cased, as areaId.
            Assert.Contains("\"areaId\"", json);
            Assert.Equal(new[] { "Quotes", "News" }, read.Select(t => t.Title));
            Assert.Equal(new[] { UiKey.Create("tab-1"), UiKey.Create("tab-2") }, read.Select(t => t.AreaId));
            Assert.Equal("aWNvbg==", read[0].Base64Icon);
            Assert.True(read[0].IsActive);
            Assert.True(read[1].IsSelected);
            Assert.True(read[1].IsTitleOverriden);
        }

        [Fact]
        public void TabTitleReadFromJsonIsCutTo1000Characters()
        {
            // An anonymous object with camel-cased names writes the same JSON shape as a tab, here
            // with a 1500-character title.
            string json = JsonConvert.SerializeObject(new { areaId = UiKey.Create("t"), title = new string('x', 1500) });

            var tab = JsonConvert.DeserializeObject<TabDto>(json);

            // 1500 characters go in and 1000 come out: the title is expected to be cut when it is
            // read.
            Assert.Equal(1000, tab.Title.Length);
        }

        [Fact]
        public void TabsAddedNextToOpenTabsGetFreshIdsOnlyWhereTheyClash()
        {
            var area = new TabsAreaDto
            {
                DockableId = UiKey.Create("area-1"),
                Tabs = new[]
                {
                    new TabDto { AreaId = UiKey.Create("open"), Title = "Clashing" },
                    new TabDto { AreaId = UiKey.Create("new"), Title = "Unique" },
                },
            };
            // Both layouts are keyed open. Only the first is expected to move to the fresh id; the
            // second keeps open.
            var layouts = new[]
            {
                new SerializedRemoteAreaLayout(UiKey.Create("open"), "{\"zoom\":2}"),
                new SerializedRemoteAreaLayout(UiKey.Create("open"), "{\"zoom\":3}"),
            };
            // The deduplicator gets the ids already open (here only open) and the serialized
            // layouts it updates.
            var deduplicator = new TabsDeduplicator(new[] { UiKey.Create("open") }, layouts);

            // The deduplicator visits the area and its tabs.
            area.Accept(deduplicator);

            var renamed = area.Tabs[0].AreaId;
            // open clashes with an open tab, so that tab gets a fresh id, while new stays as it
            // was.
            Assert.NotEqual(UiKey.Create("open"), renamed);
            Assert.Equal(UiKey.Create("new"), area.Tabs[1].AreaId);
            // The area's own dockable id is also expected to change, although it is not among the
            // open ids.
            Assert.NotEqual(UiKey.Create("area-1"), area.DockableId);
            // The map leads from the coerced id back to the initial one and holds only the
            // clashing tab.
            Assert.Equal(UiKey.Create("open"), deduplicator.CoercedTabIdToInitialTabIdMap[renamed]);
            Assert.Single(deduplicator.CoercedTabIdToInitialTabIdMap);
            Assert.Equal(renamed, layouts[0].AreaId);
            Assert.Equal(UiKey.Create("open"), layouts[1].AreaId);
        }

        [Theory]
        [InlineData(typeof(IAttachExtension))]
        [InlineData(typeof(IClientStateExtension))]
        [InlineData(typeof(IClosingProtocolExtension))]
        [InlineData(typeof(IHostAreaExtension))]
        [InlineData(typeof(ILayoutExtension))]
        [InlineData(typeof(ISelectionExtension))]
        [InlineData(typeof(IWindowSizeExtension))]
        [InlineData(typeof(IRemoteViewNotificationService))]
        public void ChannelContractsLoad(Type contractType)
        {
            // GetContract builds the WCF contract description from the interface and its
            // attributes, and throws if they do not form a valid contract.
            var contract = ContractDescription.GetContract(contractType);

            Assert.NotEmpty(contract.Operations);
            // No operation declared on IClientServiceExtension is expected in any of these
            // contracts.
            Assert.DoesNotContain(contract.Operations, o => o.DeclaringContract.ContractType == typeof(IClientServiceExtension));
        }
    }
}
