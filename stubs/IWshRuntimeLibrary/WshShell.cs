// Stand-in for IWshRuntimeLibrary.WshShell, the Windows Script Host shell object. It creates the COM object
// "WScript.Shell" by its ProgID, as the interop class does; where Windows Script Host is not registered
// (any machine but Windows) this fails with the COM error "class not registered".
using System;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Description { get; set; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        private readonly object shell;

        public WshShell()
        {
            Type type = Type.GetTypeFromProgID("WScript.Shell");
            if (type == null)
                throw new COMException("WScript.Shell: класс не зарегистрирован", unchecked((int)0x80040154));
            shell = Activator.CreateInstance(type);
        }

        public object CreateShortcut(string pathLink)
        {
            object link = shell.GetType().InvokeMember("CreateShortcut", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { pathLink });
            return new Shortcut(link);
        }

        private class Shortcut : IWshShortcut
        {
            private readonly object link;

            public Shortcut(object link)
            {
                this.link = link;
            }

            private object Get(string name)
            {
                return link.GetType().InvokeMember(name, System.Reflection.BindingFlags.GetProperty, null, link, null);
            }

            private void Set(string name, object value)
            {
                link.GetType().InvokeMember(name, System.Reflection.BindingFlags.SetProperty, null, link, new object[] { value });
            }

            public string Description { get { return (string)Get("Description"); } set { Set("Description", value); } }
            public string TargetPath { get { return (string)Get("TargetPath"); } set { Set("TargetPath", value); } }
            public string Arguments { get { return (string)Get("Arguments"); } set { Set("Arguments", value); } }
            public string WorkingDirectory { get { return (string)Get("WorkingDirectory"); } set { Set("WorkingDirectory", value); } }

            public void Save()
            {
                link.GetType().InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, link, null);
            }
        }
    }
}
