using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Reports.Plugin.QuadeDor.Printing
{
    /// <summary>
    /// A printer opened through winspool (Windows only) and its PRINTER_INFO_2 fields.
    /// </summary>
    public class SafePrinterHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_2
        {
            public string ServerName;
            public string PrinterName;
            public string ShareName;
            public string PortName;
            public string DriverName;
            public string Comment;
            public string Location;
            public IntPtr DevMode;
            public string SepFile;
            public string PrintProcessor;
            public string Datatype;
            public string Parameters;
            public IntPtr SecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint Jobs;
            public uint AveragePPM;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        public SafePrinterHandle(string printerName) : base(true)
        {
            IntPtr h;
            if (!OpenPrinter(printerName, out h, IntPtr.Zero))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            SetHandle(h);
        }

        public PRINTER_INFO_2 PrinterInfo2
        {
            get
            {
                int needed;
                GetPrinter(handle, 2, IntPtr.Zero, 0, out needed);
                IntPtr buf = Marshal.AllocHGlobal(needed);
                try
                {
                    if (!GetPrinter(handle, 2, buf, needed, out needed))
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                    return (PRINTER_INFO_2)Marshal.PtrToStructure(buf, typeof(PRINTER_INFO_2));
                }
                finally
                {
                    Marshal.FreeHGlobal(buf);
                }
            }
        }

        protected override bool ReleaseHandle()
        {
            return ClosePrinter(handle);
        }
    }
}
