using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ObriRex
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                //Process要求の作成      
                ProcessStartInfo psInfo = new ProcessStartInfo("regasm.exe", "GARVARENComVelraTro.exe  /tlb:GARVARENComVelraTro.tlb");
                //出力先設定
                psInfo.RedirectStandardOutput = true;
                psInfo.RedirectStandardError = true;
                psInfo.RedirectStandardInput = true;
                //動作外部アプリ
                psInfo.UseShellExecute = false;
                psInfo.CreateNoWindow = true;

                //Process作成
                Process cmd = new Process();
                cmd.StartInfo = psInfo;

                cmd.ErrorDataReceived += cmd_Error;
                cmd.OutputDataReceived += cmd_DataReceived;
                cmd.EnableRaisingEvents = true;

                //Process処理開始
                cmd.Start();

                cmd.BeginOutputReadLine();
                cmd.BeginErrorReadLine();

                RegistrationServices RegSrv = new RegistrationServices();

                System.Reflection.Assembly myAssembly;
                myAssembly = System.Reflection.Assembly.LoadFile(Environment.CurrentDirectory + @"\GARVARENComVelraTro.exe");
                RegSrv.RegisterAssembly(myAssembly, AssemblyRegistrationFlags.SetCodeBase);

                //Process処理終了待ち
                cmd.WaitForExit();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            Console.ReadKey(true);
        }

        static void cmd_DataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine(e.Data);
        }
        static void cmd_Error(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine(e.Data);
        }
    }
}
