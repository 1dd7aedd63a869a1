using System.IO;
using System.IO.Pipes;

namespace GARVARENCommon
{
   /// <summary>
   /// Отправляет запрос через именованный канал и читает ответ до закрытия канала сервером
   /// </summary>
   public class PipeClient
   {
      /// <summary>
      /// A timeout of 0 waits the default 5 seconds for the server's pipe.
      /// </summary>
      public byte[] Send(byte[] buffer, string PipeName, int TimeOut = 1000)
      {
         using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
         {
            pipeClient.Connect(TimeOut > 0 ? TimeOut : 5000);
            pipeClient.Write(buffer, 0, buffer.Length);
            pipeClient.Flush();
            MemoryStream answer = new MemoryStream();
            pipeClient.CopyTo(answer);
            return answer.ToArray();
         }
      }
   }
}
