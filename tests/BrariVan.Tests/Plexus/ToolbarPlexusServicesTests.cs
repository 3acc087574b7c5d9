using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Citrix;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;
using BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin;
using Generated.BrariVan;
using global::Plexus.Channels;
using global::Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    /// <summary>
    /// The toolbar's own Plexus client (ToolbarClient) bound with its service implementations, called by
    /// another app through the in-process broker, and the rules of the services behind it.
    /// </summary>
    public class ToolbarPlexusServicesTests : IDisposable
    {
        private readonly string _brokerDir = "plexus-toolbar-" + Guid.NewGuid();
        private readonly List<IAutopushEventDto> _queued = new List<IAutopushEventDto>();
        private ToolbarClient _toolbar;
        private IClient _app;

        public void Dispose()
        {
            _app?.Dispose();
            _toolbar?.Dispose();
        }

        // A service the test does not call: the client's delegate form with no handlers.
        private static T Unbound<T>() => (T)Activator.CreateInstance(typeof(T), new object[typeof(T).GetConstructors()[0].GetParameters().Length]);

        private async Task ConnectToolbarAndApp(ToolbarClient.ICitrixServiceImpl citrix = null)
        {
            var autopush = new ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient>()
                .On("EnqueueEventPublish", args => { if (args[0] is IAutopushEventDto dto) _queued.Add(dto); return null; });
            var instances = new ToolbarUpdaterTests.Fake<IInteropAppInstancesRepository>()
                .On("GetAppKeyForPlexusInteropId", args => args[1] == null ? null : "key-of-" + args[1]);
            _toolbar = new ToolbarClient(
                Unbound<ToolbarClient.AppLaunchServiceImpl>(), Unbound<ToolbarClient.PreferenceServiceImpl>(), Unbound<ToolbarClient.AuthServiceImpl>(),
                Unbound<ToolbarClient.WorkspaceServiceImpl>(), Unbound<ToolbarClient.PopupServiceImpl>(), Unbound<ToolbarClient.EntitlementServiceImpl>(),
                Unbound<ToolbarClient.AppManagementServiceImpl>(), Unbound<ToolbarClient.SecondaryLoginServiceImpl>(), Unbound<ToolbarClient.WebAppAuthenticationServiceImpl>(),
                Unbound<ToolbarClient.ToolbarUIFeedbackServiceImpl>(), Unbound<ToolbarClient.AppTaggingServiceImpl>(),
                new UtilitiesServiceImpl(),
                Unbound<ToolbarClient.DebuggingServiceImpl>(),
                new AnalyticServiceImpl(autopush.Object, instances.Object),
                citrix ?? Unbound<ToolbarClient.CitrixServiceImpl>(),
                options => options.WithBrokerWorkingDir(_brokerDir));
            await _toolbar.ConnectAsync();
            _app = new ClientBase(new ClientOptionsBuilder().WithApplicationId("brarivan.WebApp").WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir).Build());
            await _app.ConnectAsync();
        }

        [Fact]
        public async Task AnAppMasksAnEmailAndReportsFeatureUsageThroughTheToolbarClient()
        {
            await ConnectToolbarAndApp();

            var masked = await _app.CallInvoker.Call(UtilitiesService.DefaultDescriptor.MaskEmailMethod, new MaskEmailRequest { OriginalEmail = "john.smith@example.com" });
            await _app.CallInvoker.Call(AnalyticService.DefaultDescriptor.ReportFeatureUsageEventMethod,
                new FeatureUsageEvent { Category = "Layouts", Action = "Save", Object = "Layout", Context = "", Subject = "toolbar" });

            Assert.Equal(WebssoIdMasker.MaskWebSsoId("john.smith@example.com"), masked.MaskedEmail);
            Assert.NotEqual("john.smith@example.com", masked.MaskedEmail);
            var evt = Assert.Single(_queued);
            Assert.Equal("Layouts", evt.Data["category"]);
            Assert.Equal("Layout", evt.Data["object"]);
            Assert.Null(evt.Data["context"]);
            Assert.Equal("key-of-brarivan.WebApp", evt.Data.Values.OfType<string>().Single(v => v.StartsWith("key-of-")));
        }

        [Fact]
        public async Task FeatureUsageWithoutCategoryActionOrObjectIsRefusedAndNothingIsQueued()
        {
            await ConnectToolbarAndApp();

            foreach (var evt in new[]
                     {
                         new FeatureUsageEvent { Action = "Save", Object = "Layout" },
                         new FeatureUsageEvent { Category = "Layouts", Action = " ", Object = "Layout" },
                         new FeatureUsageEvent { Category = "Layouts", Action = "Save" },
                     })
            {
                var error = await Assert.ThrowsAnyAsync<Exception>(async () => await _app.CallInvoker.Call(AnalyticService.DefaultDescriptor.ReportFeatureUsageEventMethod, evt));
                Assert.Contains("mandatory", error.Message);
            }
            Assert.Empty(_queued);
        }

        [Fact]
        public async Task OutsideACitrixSessionTheConnectionStreamSendsTheCurrentStatus()
        {
            await ConnectToolbarAndApp(new CitrixServiceImpl(null, new ToolbarUpdaterTests.Fake<ICitrixApi>().Returns("IsConnected", true).Object));

            var call = _app.CallInvoker.Call(CitrixService.DefaultDescriptor.IsConnectedStreamMethod, new Google.Protobuf.WellKnownTypes.Empty());
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                Assert.True((await call.ResponseStream.ReadAsync(timeout.Token)).Value);
            }
        }

        private sealed class LoginItem : ILoginItem
        {
            public LoginItem(string name, bool isLinked) { Name = name; IsLinked = isLinked; }
            public string Name { get; set; }
            public bool IsLinked { get; }
            public ISession Session { get; set; }
        }

        private sealed class LoginCache : ISecondaryLoginCache
        {
            public readonly List<LoginItem> Items = new List<LoginItem>();
            public event Action SecondaryLoginCollectionUpdated { add { } remove { } }
            public ILoginItem Find(string name) => Items.FirstOrDefault(i => i.Name == name);
            public ILoginItem[] GetAll() => Items.ToArray<ILoginItem>();
            public void AddOrUpdateSecondaryLogin(ISession login) => throw new NotSupportedException();
            public void DeleteSecondaryLogin(ILoginItem loginItem) => Items.Remove((LoginItem)loginItem);
            public void ModifySecondaryLogin(ILoginItem loginItem, string name) => ((LoginItem)loginItem).Name = name;
        }

        private static SecondaryLoginServiceImpl SecondaryLogins(LoginCache cache)
            => new SecondaryLoginServiceImpl(new Lazy<ISecondaryLoginCache>(() => cache), null, null, null, null, null,
                new ToolbarUpdaterTests.Fake<IFeatureFlagManager>().Object);

        [Fact]
        public async Task SecondaryLoginsAreListedByLinkWithMaskedNamesInTheSameOrder()
        {
            var cache = new LoginCache();
            cache.Items.AddRange(new[] { new LoginItem("anna.lee@example.com", false), new LoginItem("ops.team@example.com", true), new LoginItem("bo@example.com", false) });

            var response = await SecondaryLogins(cache).GetSecondaryLogins(new Google.Protobuf.WellKnownTypes.Empty(), null);

            Assert.Equal(new[] { "anna.lee@example.com", "bo@example.com" }, response.SecondaryLogins.ToArray());
            Assert.Equal(response.SecondaryLogins.Select(WebssoIdMasker.MaskWebSsoId), response.MaskedSecondaryLogins.ToArray());
            Assert.Equal(new[] { "ops.team@example.com" }, response.LinkedSecondaryLogins.ToArray());
            Assert.Equal(new[] { WebssoIdMasker.MaskWebSsoId("ops.team@example.com") }, response.MaskedLinkedSecondaryLogins.ToArray());
        }

        [Fact]
        public async Task ASecondaryLoginIsRenamedOnlyFromAKnownNameToANewNonEmptyOneAndDeletedOnlyWhenKnown()
        {
            var cache = new LoginCache();
            cache.Items.AddRange(new[] { new LoginItem("first", false), new LoginItem("second", false) });
            var service = SecondaryLogins(cache);

            var unknown = await Assert.ThrowsAsync<Exception>(() => service.EditSecondaryLogin(new EditSecondaryLoginRequest { OldLoginItemName = "third", NewLoginItemName = "x" }, null));
            var empty = await Assert.ThrowsAsync<Exception>(() => service.EditSecondaryLogin(new EditSecondaryLoginRequest { OldLoginItemName = "first", NewLoginItemName = "" }, null));
            var taken = await Assert.ThrowsAsync<Exception>(() => service.EditSecondaryLogin(new EditSecondaryLoginRequest { OldLoginItemName = "first", NewLoginItemName = "second" }, null));
            var self = await Assert.ThrowsAsync<Exception>(() => service.EditSecondaryLogin(new EditSecondaryLoginRequest { OldLoginItemName = "first", NewLoginItemName = "first" }, null));
            await service.EditSecondaryLogin(new EditSecondaryLoginRequest { OldLoginItemName = "first", NewLoginItemName = "renamed" }, null);
            var deleteUnknown = await Assert.ThrowsAsync<Exception>(() => service.DeleteSecondaryLogin(new DeleteSecondaryLoginRequest { LoginItemName = "first" }, null));
            await service.DeleteSecondaryLogin(new DeleteSecondaryLoginRequest { LoginItemName = "second" }, null);

            Assert.Equal("There is no login item with third name", unknown.Message);
            Assert.Equal("Login item name should be not empty", empty.Message);
            Assert.Equal("Login item name should be unique", taken.Message);
            Assert.Equal("Login item name should be unique", self.Message);
            Assert.Equal("There is no login item with first name", deleteUnknown.Message);
            Assert.Equal(new[] { "renamed" }, cache.Items.Select(i => i.Name).ToArray());
        }

        [Fact]
        public void ALoginAppliedUnchangedFromItsEditDialogKeepsItsName()
        {
            var cache = new LoginCache();
            cache.Items.Add(new LoginItem("Anna.Lee@example.com", false));
            var dialog = new EditLoginItemDialogViewModel(cache, cache.Items[0], new ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient>().Object);

            dialog.ApplyCommand.Execute(null);

            Assert.Equal("Anna.Lee@example.com", cache.Items[0].Name);
        }

        [Fact]
        public async Task ATagChangeNeedsAnOperationAndAnAppBeforeAnyTagIsTouched()
        {
            var tagging = new ToolbarUpdaterTests.Fake<IAppTaggingService>();
            var service = new PlexusAppTaggingServiceImpl(tagging.Object, new ToolbarUpdaterTests.Fake<IAppInstanceIdsMap>().Object,
                new ToolbarUpdaterTests.Fake<IAppStateRepository>().Object, new ToolbarUpdaterTests.Fake<IAppsCache>().Object);

            var noOperation = await Assert.ThrowsAsync<Exception>(() => service.ChangeAppTag(new ChangeAppTagRequest { AppId = new AppInstanceIdentifier { ToolbarAppInstanceId = "area-1" }, Operation = new ChangeAppTagOperation() }, null));
            var noApp = await Assert.ThrowsAsync<Exception>(() => service.ChangeAppTag(new ChangeAppTagRequest { AppId = new AppInstanceIdentifier(), Operation = new ChangeAppTagOperation { AddTag = new SingleTag { Tag = "red" } } }, null));
            var noAppToRead = await Assert.ThrowsAsync<Exception>(() => service.GetAppTags(new AppInstanceIdentifier(), null));

            Assert.Equal("Operation should be specified", noOperation.Message);
            Assert.StartsWith("App should be specified", noApp.Message);
            Assert.StartsWith("App should be specified", noAppToRead.Message);
            Assert.Empty(tagging.Calls);
        }

        [Fact]
        public void TheFirstTagOnARunningAppIsStored()
        {
            var tagging = new global::BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging.AppTaggingService(new RunningApps(), null, null, null);

            var result = tagging.TryAddTag("red", "area-1");

            Assert.True(result.AreAppTagsChanged);
            var app = Assert.Single(tagging.GetAllAppsWithTags());
            Assert.Equal("area-1", app.Item1);
            Assert.Equal(new[] { "red" }, app.Item2);
        }

        // Every id is a running instance of "app".
        private sealed class RunningApps : IAppStateRepository
        {
            public bool TryGetApplicationRecord(string appInstanceId, out IApplicationRecord applicationRecord)
            {
                applicationRecord = new ToolbarUpdaterTests.Fake<IApplicationRecord>().Returns("State", ApplicationState.Running)
                    .Returns("LaunchMessage", new ToolbarUpdaterTests.Fake<ILaunchMessage>().Returns("AppKey", "app").Object).Object;
                return true;
            }

            public bool TryGetApplicationState(string appInstanceId, out ApplicationState state) => throw new NotSupportedException();
            public bool TryGetAppLaunchMessage(string toolbarAppInstanceId, out ILaunchMessage launchMessage) => throw new NotSupportedException();
            public ApplicationState? GetApplicationState(string appInstanceId) => throw new NotSupportedException();
        }

        [Fact]
        public async Task AStreamedResponseKeepsTheOrderOfItsItemsWhenTheChannelIsFullForAMoment()
        {
            var channel = new OnceFullChannel();

            await BrariVan.Toolbar.Foundation.Model.Plexus.ObservableExtensions.PipeAsync(new[] { 1, 2, 3 }.ToObservable(), channel);

            Assert.Equal(new[] { 1, 2, 3 }, channel.Written);
        }

        // Full at the first write; room comes back while that write waits for it.
        private sealed class OnceFullChannel : global::Plexus.Channels.IWritableChannel<int>
        {
            public readonly List<int> Written = new List<int>();
            private bool _full = true;

            public Task Completion => Task.CompletedTask;

            public bool TryWrite(int item)
            {
                lock (Written)
                {
                    if (_full)
                    {
                        _full = false;
                        return false;
                    }

                    Written.Add(item);
                    return true;
                }
            }

            public async Task<bool> WaitWriteAvailableAsync(CancellationToken cancellationToken = default)
            {
                await Task.Delay(100);
                return true;
            }

            public bool TryComplete() => true;

            public bool TryTerminate(Exception error = null) => true;
        }
    }
}
