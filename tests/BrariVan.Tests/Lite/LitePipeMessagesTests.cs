/*
 * Checks that ToolbarLiteHelper can write two LiteMessage objects back to back and read them back
 * in order from the same stream. A MemoryStream stands in for the pipe, and a read at the end of
 * the stream returns null.
 */
using System.IO;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Lite;
using Xunit;

namespace BrariVan.Tests.Lite
{
    /// <summary>The main toolbar and Lite talk over a pipe, one JSON message a line.</summary>
    public class LitePipeMessagesTests
    {
        [Fact]
        public async Task Two_messages_written_back_to_back_are_both_read()
        {
            var pipe = new MemoryStream();
            ToolbarLiteHelper.WriteMessage(pipe, new LiteMessage { MessageType = LiteMessageType.Apps, AppKeys = new[] { "app.one" } });
            ToolbarLiteHelper.WriteMessage(pipe, new LiteMessage { MessageType = LiteMessageType.ExpireSession });
            // Rewinds to the start of the stream; without this, the first read would start past
            // both messages.
            pipe.Position = 0;

            var first = await ToolbarLiteHelper.ReadMessage(pipe);
            var second = await ToolbarLiteHelper.ReadMessage(pipe);

            Assert.Equal(new[] { "app.one" }, first.AppKeys);
            // The null-conditional operator lets the assertion fail cleanly instead of throwing if
            // no second message was read.
            Assert.Equal(LiteMessageType.ExpireSession, second?.MessageType);
            // A third read finds no more data and returns null instead of throwing.
            Assert.Null(await ToolbarLiteHelper.ReadMessage(pipe));
        }
    }
}
