/*
 * Checks PortletDescriptor equality. The == and != operators compare every value, including Name
 * and MaxContentSize, and Equals rejects objects of another type. GetHashCode leaves Name out, so
 * two descriptors that differ only by name share a hash.
 */
using System.Windows;
using BrariVan.Shell.Contracts;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// The user-preferences layout contracts: the portlet descriptor a layout keeps for each portlet.
    /// </summary>
    public class PortletLayoutTests
    {
        [Fact]
        public void Descriptor_EqualityComparesEveryValue_HashLeavesOutTheName()
        {
            var a = new PortletDescriptor { Name = "a", ContentSize = new Size(10, 20), SizingMode = default(SizingMode) };
            var b = a;
            b.Name = "b";

            Assert.True(a == a);
            Assert.False(a == b);
            Assert.False(a.Equals((object)"a"));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            b.Name = "a";
            b.MaxContentSize = new Size(1, 1);
            Assert.True(a != b);
        }
    }
}
