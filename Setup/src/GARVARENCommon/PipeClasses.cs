using System;
using System.IO;
using System.IO.Pipes;

namespace GARVARENCommon
{
   /// <summary>
   /// Класс для отправки сообщений через именнованные каналы
   /// Класс должен быть общим для клиента и сервера 
   /// </summary>
   public class AsyncPipeClient
   {
      /// <summary>
      /// Метод для отправки сообщений через именнованные каналы
      /// </summary>
      public  void Send(byte[] buffer, string PipeName,int TimeOut = 1000)
      {
         NamedPipeClientStream pipeClient;
         try
         {
            pipeClient = new NamedPipeClientStream(".", PipeName,
                  PipeDirection.Out, PipeOptions.Asynchronous);

            pipeClient.Connect(TimeOut);
            pipeClient.BeginWrite(buffer, 0, buffer.Length, AsyncSend, pipeClient);
         }
         catch (TimeoutException)
         {
         }
      }

      ///<summary>
      ///Был отправлен блок данных.
      ///</summary>
      private void AsyncSend(IAsyncResult iar)
      {
         try
         {
            // Получить пайп, из которого пришел этот вызов.
            NamedPipeClientStream pipeStream = (NamedPipeClientStream)iar.AsyncState;
            // Завершить отправку
            pipeStream.EndWrite(iar);
            pipeStream.Flush();
            pipeStream.Close();
            // Освободить ресурсы, занятые пайпом.
            pipeStream.Dispose();
         }
         catch (Exception)
         {
         }
      }
   }

   /// <summary>
   /// Класс для приема сообщений через именнованные каналы
   /// Класс должен быть общим для клиента и сервера 
   /// </summary>
   public class AsyncPipeServer
   {
      /// <summary>
      /// Событие на примем сообщения от сервера
      /// </summary>
      public event DelegateMessage PipeMessage;
      string _pipeName;
      /// <summary>
      /// Слушает очередь сообщений в асинхронном режиме
      /// </summary>
      public  void Listen(string PipeName)
      {
         _pipeName = PipeName;
         // Создаем пайп, по которому будет происходить обмен.
         NamedPipeServerStream pipeServer =
             new NamedPipeServerStream(PipeName,
                 PipeDirection.In, 1, PipeTransmissionMode.Byte,
                     PipeOptions.Asynchronous);
         pipeServer.BeginWaitForConnection(new AsyncCallback(WaitForConnectionCallBack), pipeServer);
      }
      /// <summary>
      /// Обработчик приема сообщений от клиента
      /// </summary>
      private  void WaitForConnectionCallBack(IAsyncResult iar)
      {
         try
         {
            // Получить пайп, из которого пришел асинхронный вызов.
            NamedPipeServerStream pipeServer =
                (NamedPipeServerStream)iar.AsyncState;

            // Закончить асинхронно-ожидающую операцию
            pipeServer.EndWaitForConnection(iar);
            try
            {
               byte[] buffer = new byte[255];
               int count;
               MemoryStream received = new MemoryStream();
               // Прочитать данные из пайпа
               while ((count = pipeServer.Read(buffer, 0, buffer.Length)) > 0)
                  received.Write(buffer, 0, count);
               buffer = received.ToArray();

               string strData= System.Text.Encoding.UTF8.GetString(buffer,0, buffer.Length);
               if (PipeMessage != null)
                  PipeMessage(buffer);
            }
            finally
            {
               // Закрыть пайп: он больше не нужен
               pipeServer.Close();
               pipeServer = null;

               // Создаем пайп, по которому будет происходить обмен.
               pipeServer =
                   new NamedPipeServerStream(_pipeName,
                       PipeDirection.In, 1, PipeTransmissionMode.Byte,
                           PipeOptions.Asynchronous);
               pipeServer.BeginWaitForConnection(new AsyncCallback(WaitForConnectionCallBack), pipeServer);
            }

         }
         catch
         {
            // Нажив пайп при закрытии порождает исключение.
            // Так и должно быть.
        }
      }


   }
}
