using System;
using System.Text;
using System.Threading.Tasks;
using Service;
using Xunit;

namespace Service.Tests
{
    public class PipeTests
    {
        [Fact]
        public async Task Listen_ReceivesWhatSendSends()
        {
            string pipeName = "svc-test-" + Guid.NewGuid().ToString("N");
            TaskCompletionSource<byte[]> received = new TaskCompletionSource<byte[]>();
            AsyncPipeServer server = new AsyncPipeServer();
            server.PipeMessage += buffer => received.TrySetResult(buffer);
            server.Listen(pipeName);

            new AsyncPipeClient().Send(Encoding.UTF8.GetBytes("close"), pipeName, 5000);

            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
            Assert.Equal("close", Encoding.UTF8.GetString(await received.Task).TrimEnd('\0'));
        }
    }
}
