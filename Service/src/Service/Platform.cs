using System;

namespace Service
{
    /// <summary>
    /// Платформа, на которой работает программа
    /// </summary>
    [Flags]
    public enum Platform
    {
        Win = 1,
        Client = 2,
        WindowsDesktop = Win | Client,
        Windows = WindowsDesktop,
        WindowsTablet = WindowsDesktop | 4,
        Mobile = 8,
        Smartphone = 16,
        CompactFramework = 32
    }
}
