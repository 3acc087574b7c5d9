/*
 * Checks the message text and exception type that Guard throws for each failing check, including
 * the parameter name and the object name reported on disposal.
 */
using System;
using BrariVan.Common;
using Xunit;

namespace BrariVan.Tests.Common
{
    public class GuardTests
    {
        [Fact]
        public void Guard_failures_carry_the_scaffolding_resource_messages()
        {
            var isNull = Assert.Throws<ArgumentNullException>(() => Guard.ArgumentIsNotNull<object>(null, "source"));
            Assert.Equal("source", isNull.ParamName);
            // StartsWith is used because ArgumentNullException appends the parameter name to its
            // message.
            Assert.StartsWith("Argument cannot be null.", isNull.Message);

            var notEqual = Assert.Throws<InvalidOperationException>(() => Guard.AreEqual(2, 3));
            // AreEqual(2, 3) reports the second argument, 3, as the expected value.
            Assert.Equal("Value should be 3.", notEqual.Message);

            var wrongType = Assert.Throws<InvalidOperationException>(() => Guard.OfType<string>(5));
            Assert.Equal("Value should be of type System.String, but found System.Int32.", wrongType.Message);

            var disposed = Assert.Throws<ObjectDisposedException>(() => Guard.EnsureNotDisposed(true, typeof(Version)));
            Assert.Equal("Object Version already disposed.", disposed.ObjectName);

            // The text returned by the message factory becomes the exception message unchanged.
            var custom = Assert.Throws<InvalidOperationException>(() => Guard.IsTrue(false, () => "custom"));
            Assert.Equal("custom", custom.Message);
        }
    }
}
