using System.Diagnostics;
using System.IO.Pipes;
using Xunit;

[Collection("VelraTro server")]
public class PipeCloseTests
{
    private readonly ServerFixture server;

    public PipeCloseTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// Setup's message 2 on the pipe VelraTroClose_&lt;pid&gt; closes the server.
    /// The pipe listens a little after the port opens, later still on a loaded machine.
    /// </summary>
    private static void CloseThroughPipe(Process process)
    {
        try
        {
            using (var pipe = new NamedPipeClientStream(".", "VelraTroClose_" + process.Id, PipeDirection.Out))
            {
                pipe.Connect(60000);
                pipe.Write(new byte[] { 2 }, 0, 1);
            }
            Assert.True(process.WaitForExit(30000));
        }
        finally
        {
            if (!process.HasExited)
                process.Kill();
        }
    }

    [Fact]
    public void SetupsPipeMessageClosesTheServer()
    {
        int port = ServerFixture.Port + 50;
        CloseThroughPipe(ServerFixture.Start(ServerFixture.CopyProgram("velratro-pipe-test", port), port));
    }

    [Fact]
    public void ServerStartsWithItsWindowAndClosesThroughThePipe()
    {
        int port = ServerFixture.Port + 60;
        CloseThroughPipe(ServerFixture.Start(ServerFixture.CopyProgram("velratro-window-test", port), port, true));
    }
}
