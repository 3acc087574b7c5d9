/*
 * Reads the permission descriptor of the running process and checks that the user name is set,
 * that the bitness matches Environment.Is64BitProcess, and that its text carries the
 * IsAdministrator entry.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Instrumentation;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class PermissionInformationTests
    {
        [Fact]
        public async Task The_permission_descriptor_every_program_logs_at_start_is_read_under_this_platform()
        {
            var descriptor = await PermissionInformationProvider.GetProcessPermissions();

            Assert.False(string.IsNullOrEmpty(descriptor.UserName));
            Assert.Equal(Environment.Is64BitProcess, descriptor.Is64BitProcess);
            Assert.Contains("IsAdministrator: ", descriptor.ToString());
        }
    }
}
