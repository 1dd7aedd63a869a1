using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Setup
{
    /// <summary>
    /// Finds the processes that hold a file open, through the Windows Restart Manager.
    /// </summary>
    static class FileLockInfo
    {
        [StructLayout(LayoutKind.Sequential)]
        struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string strServiceShortName;
            public int ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)] public bool bRestartable;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames, uint nApplications, RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo, [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        public static List<Process> WhoIsLocking(string path)
        {
            uint handle;
            int res = RmStartSession(out handle, 0, Guid.NewGuid().ToString());
            if (res != 0)
                throw new Exception("Could not begin restart session. Unable to determine file locker.");
            List<Process> processes = new List<Process>();
            try
            {
                res = RmRegisterResources(handle, 1, new string[] { path }, 0, null, 0, null);
                if (res != 0)
                    throw new Exception("Could not register resource.");
                uint needed, count = 0, reasons = 0;
                res = RmGetList(handle, out needed, ref count, null, ref reasons);
                // 234 (ERROR_MORE_DATA): the first call only tells how many entries there are.
                if (res == 234)
                {
                    RM_PROCESS_INFO[] info = new RM_PROCESS_INFO[needed];
                    count = needed;
                    res = RmGetList(handle, out needed, ref count, info, ref reasons);
                    if (res != 0)
                        throw new Exception("Could not list processes locking resource.");
                    for (int i = 0; i < count; i++)
                    {
                        try
                        {
                            processes.Add(Process.GetProcessById(info[i].Process.dwProcessId));
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
                else if (res != 0)
                    throw new Exception("Could not list processes locking resource.");
            }
            finally
            {
                RmEndSession(handle);
            }
            return processes;
        }
    }
}
