using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using Alneza;
using System.ComponentModel;
using System.Management;
using System.ServiceProcess;

namespace Setup.Elements
{
    internal class Action
    {
        public virtual void ExecuteBefore(Feature f, bool install, BackgroundWorker bw)
        {
           
        }
        public virtual void ExecuteAfter(Feature f, bool install, BackgroundWorker bw)
        {

        }

        public virtual void Uninstall(Feature f, bool install, BackgroundWorker bw)
        {

        }

        /// <summary>
        /// Деинсталлирует сервис
        /// </summary>
        /// <param name="servicename">Имя сервиса для правильной проверки установлен ли он. Иногда оно не совпадает с именем файла. Имя можно выяснить в консоли Dos командой sc query.exe
        /// либо в списке сервисов</param>
        public static bool UninstallService(string servicename, string serviceFileName, BackgroundWorker bw)
        {

            string envDir = System.Environment.GetEnvironmentVariable("WINDIR");
            string cmdUninstall = string.Format("/u \"{0}\"", serviceFileName);
            LogManager.AddLine("UninstallService args" + cmdUninstall);
            ProcessStartInfo startInfo = new ProcessStartInfo(envDir + @"\Microsoft.NET\Framework\v4.0.30319\installutil.exe", cmdUninstall);
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;
            Process proc = Process.Start(startInfo);
            String result = proc.StandardOutput.ReadToEnd();
            var enc1 = proc.StandardOutput.CurrentEncoding;

             var enc2 = System.Text.Encoding.GetEncoding(866);
            var buf = enc1.GetBytes(result);
            var st = enc2.GetString(buf);
            LogManager.AddLine(st);
            proc.WaitForExit();
            bool bExist = false;
            foreach (ServiceController s in SetupProcess.GetServices())
            {
                if (s.ServiceName == servicename)
                {
                    bExist = true;
                    bw.ReportProgress(0, new SetupProcessTag("Сервис " + servicename + " не удален", SetupProcessTagType.ErrorMessage));
                }
            }
            if (!bExist)
                bw.ReportProgress(0, new SetupProcessTag("Сервис " + servicename + "  удален", SetupProcessTagType.CompletedMessage));
            return  !bExist;
        }
        /// <summary>
        /// Установка сервиса. Если он уже установлен, то копируем файлы, если файл программы изменился.
        /// </summary>
        /// <param name="serviceFileName">Файл сервиса</param>
        /// <param name="domain">Имя домена сервиса</param>
        /// <param name="user">Имя пользователя под которым должен стартовать сервис</param>
        /// <param name="password">Имя пароля пользователя сервиса</param>
        public static void InstallService(string servicename, string serviceFileName, string domain, string user, string password, BackgroundWorker bw)
        {

            bool bExist = false;

            foreach (ServiceController s in SetupProcess.GetServices())
            {
                if (s.ServiceName == servicename)
                {
                    bExist = true;

                }
            }
            if (bExist)
            {
                // если путь к файлу в созданном сервисе не совпадает с новым путем, то удаляем сервис
                // это происходит при обновлении программы
                // проверяем путь
                ManagementClass managementClass = new ManagementClass("Win32_Service");
                foreach (ManagementObject obj in managementClass.GetInstances())
                {
                    string name = obj.GetPropertyValue("Name").ToString(); //this is the name of the service
                    if (name == servicename)
                    {
                        string existservPath = obj.GetPropertyValue("PathName").ToString(); //this is the service executable path
                        existservPath = existservPath.Replace("\"", "");
                        string existservPath1 = Path.GetFullPath(existservPath);
                        string servPath = Path.GetFullPath(SettingsFile.Default.INSTALLLOCATION + "\\" + serviceFileName + ".exe");
                        var s = obj["DisplayName"].ToString();
                        LogManager.AddLine("existservPath " + existservPath1);
                        LogManager.AddLine("servPath " + servPath);
                        
                        if(servPath!= existservPath1)
                        {
                            UninstallService(servicename, existservPath1, bw);
                            bExist = false;
                        }
                        

                    }
                }

            }
            if (!bExist)
            {
                // Как вариант, можно вызывать консольную утилиту - installutil.exe
                // (входит в состав .NET, находится в папке Windows\Microsoft.NET\Framework\v версия_платформы(папку версий можно посмотреть на компе) )
                string envDir = System.Environment.GetEnvironmentVariable("WINDIR");
                string cmd = string.Format(@" ""{3}\{4}.exe""", domain, user, password, SettingsFile.Default.INSTALLLOCATION,serviceFileName);
                if (!string.IsNullOrWhiteSpace(user))
                {
                    cmd = $@"/username={user} /password={password} ""{SettingsFile.Default.INSTALLLOCATION}\{serviceFileName}.exe""";
                 if(!string.IsNullOrWhiteSpace(domain))
                    {
                        cmd = $@"/username={domain}\{user} /password={password} ""{SettingsFile.Default.INSTALLLOCATION}\{serviceFileName}.exe""";

                    }
                }
                LogManager.AddLine("InstallService = " + (string.IsNullOrEmpty(password) ? cmd : cmd.Replace("/password=" + password, "/password=***")));
                ProcessStartInfo startInfo = new ProcessStartInfo(envDir + @"\Microsoft.NET\Framework\v4.0.30319\installutil.exe", cmd);
                startInfo.RedirectStandardOutput = true;
                startInfo.UseShellExecute = false;
                try
                {
                Process proc = Process.Start(startInfo);
                String result = proc.StandardOutput.ReadToEnd();
                var enc1 = proc.StandardOutput.CurrentEncoding;

                var enc2 = System.Text.Encoding.GetEncoding(866);
                var buf = enc1.GetBytes(result);
                var st = enc2.GetString(buf);
                LogManager.AddLine(st);
                proc.WaitForExit();
                }
                catch (Win32Exception ex)
                {
                    // No installutil (any system but Windows): the service is reported as not installed below.
                    LogManager.AddLine(ex);
                }

                bExist = false;

                foreach (ServiceController s in SetupProcess.GetServices())
                {
                    if (s.ServiceName == servicename)
                    {
                        bExist = true;
                        break;
                    }
                }
                // проверяем был ли сервс установлен. иначе даем ошибку
                if (!bExist)
                {
                    bw.ReportProgress(0, new SetupProcessTag("Сервис " + servicename + " не установлен", SetupProcessTagType.ErrorMessage));

                }
                else
                    bw.ReportProgress(0, new SetupProcessTag("Установили сервис " + servicename, SetupProcessTagType.CompletedMessage));


            }
            else
            {
                bw.ReportProgress(0, new SetupProcessTag("Сервис  " + servicename + "  был установлен ранее",  SetupProcessTagType.CompletedMessage));
            }

        }

    }
}
