using System;
using System.Globalization;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.DotNetFrameworkDetection;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using BrariVan.Toolbar.Model.Autostart;
using BrariVan.Toolbar.Model.Monitoring.ComputerSpec;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class ComputerSpecificationTests
    {
        [Fact]
        public async Task The_profile_is_collected_from_the_machine_with_a_placeholder_for_each_probe_that_cannot_read()
        {
            var osVersionService = new OSVersionService();
            var service = Service(new Autostart(() => Task.FromResult(true)), osVersionService);

            var spec = await service.RetrieveSystemSpecifications();

            Assert.True(spec.AutostartEnabled);
            Assert.Equal(osVersionService.Description.HumanReadableName, spec.OSVersion);
            Assert.Equal(CultureInfo.CurrentCulture.ToString(), spec.Culture);
            Assert.StartsWith("IE ", spec.DefaultBrowser);
            Assert.Equal(string.Empty, spec.AvailableJWSVersion);
            Assert.Equal(string.Empty, spec.AvailablePlugins);
            Assert.NotNull(spec.AdobeReaderVersions);
            Assert.NotNull(spec.DotNetUpdates);
            Assert.True(spec.AvailableMemoryMB == -1 || spec.AvailableMemoryMB > 0);
            Assert.NotNull(spec.VideoAdapterInfo);
        }

        [Fact]
        public async Task An_unreadable_autostart_state_is_reported_as_unknown_and_the_rest_is_still_collected()
        {
            var service = Service(new Autostart(() => throw new UnauthorizedAccessException("registry")), new OSVersionService());

            var spec = await service.RetrieveSystemSpecifications();

            Assert.Null(spec.AutostartEnabled);
            Assert.Equal(CultureInfo.CurrentCulture.ToString(), spec.Culture);
        }

        [Theory]
        [InlineData("rdp-tcp#12", "RDP-TCP#12")]
        [InlineData(null, "CONSOLE")]
        public async Task The_session_name_is_upper_cased_and_a_missing_one_is_the_console(string sessionName, string expected)
        {
            var saved = Environment.GetEnvironmentVariable("SESSIONNAME");
            Environment.SetEnvironmentVariable("SESSIONNAME", sessionName);
            try
            {
                var spec = await Service(new Autostart(() => Task.FromResult(false)), new OSVersionService()).RetrieveSystemSpecifications();

                Assert.Equal(expected, spec.OSSession);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SESSIONNAME", saved);
            }
        }

        private static ComputerSpecificationService Service(IAutostartService autostart, IOSVersionService osVersionService)
        {
            return new ComputerSpecificationService(new DetectDotNetFrameworks(), autostart, new DotNetUpdatesReceiverService(), osVersionService, new ThemeTypeService());
        }

        private sealed class Autostart : IAutostartService
        {
            private readonly Func<Task<bool>> _isEnabled;

            public Autostart(Func<Task<bool>> isEnabled)
            {
                _isEnabled = isEnabled;
            }

            public IObservable<bool> IsAutostartEnabled => throw new NotSupportedException();
            public Task Initialize() => Task.CompletedTask;
            public Task SetAutostart(bool enable) => throw new NotSupportedException();
            public Task<bool> IsAutostartEnabledAsync() => _isEnabled();
        }
    }
}
