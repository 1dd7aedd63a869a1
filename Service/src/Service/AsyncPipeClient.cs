using System;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Service
{
	/// <summary>
	/// Summary description for AsyncPipeClient.
	/// </summary>
	public class AsyncPipeClient
	{
		/// <summary>
		/// Sends one buffer to a local named pipe and returns without waiting; the stream is closed
		/// in the write callback.
		/// </summary>
		public void Send(byte[] buffer,string PipeName,int TimeOut=1000)
		{
			NamedPipeClientStream pipeOut = new NamedPipeClientStream(".",PipeName,PipeDirection.Out, PipeOptions.Asynchronous);
			try
			{
				// Blocks for up to TimeOut milliseconds; a timeout is only logged, so the message
				// is lost.
				pipeOut.Connect(TimeOut);
				Debug.WriteLine("[Client] Pipe connection established");
				pipeOut.BeginWrite(buffer, 0, buffer.Length, AsyncSend, pipeOut);
			}
			catch(System.TimeoutException e)
			{
				Debug.WriteLine(e.Message);
				pipeOut.Dispose();
			}
		}

		private void AsyncSend(IAsyncResult iar)
		{
			NamedPipeClientStream pipeStream = null;
			try
			{
				pipeStream = (NamedPipeClientStream)iar.AsyncState;
				// EndWrite rethrows any write error; the catch below only logs it.
				pipeStream.EndWrite(iar);
				pipeStream.Flush();
				pipeStream.Close();
				pipeStream.Dispose();
			}
			catch(Exception e)
			{
				Debug.WriteLine(e.Message);
			}
			finally
			{
				if (pipeStream != null)
					pipeStream.Dispose();
			}
		}
	}
}
