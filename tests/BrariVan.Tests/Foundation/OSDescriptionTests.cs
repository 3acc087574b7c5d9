using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // The computer spec service itself reads WPF's render tier, which Mono can't load; its OS field
    // comes from the OS description tested here.
    public class OSDescriptionTests
    {
        [Theory]
        [InlineData(OSVersion.Windows7, "1", OSBitness.X64, "Windows 7 (SP 1) (64)")]
        [InlineData(OSVersion.Windows80, " ", OSBitness.X86, "Windows 8 (32)")]
        [InlineData(OSVersion.WindowsXP, null, OSBitness.X86, "Windows XP (32)")]
        public void The_reported_os_name_is_the_versions_text_with_its_service_pack_and_bitness(OSVersion version, string servicePack, OSBitness bitness, string expected)
        {
            Assert.Equal(expected, new OSDescription(version, servicePack, bitness).HumanReadableName);
        }
    }
}
