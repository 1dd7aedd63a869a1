using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

[assembly: AssemblyProduct("ICS")]
[assembly: AssemblyCopyright("Copyright (c) Ixsafen 2008")]
[assembly: AssemblyCompany("Ixsafen")]

[assembly: ComVisible(false)]

[assembly: ReliabilityContract(Consistency.WillNotCorruptState, Cer.None)]

[assembly: AssemblyVersion("4.12.0.209")]

public static class AssemblyInfo
{
    public const string AssemblyControlsDesign = ", Controls, Version=" + AssemblyVersion + ", Culture=neutral, PublicKeyToken=null";
    public const string UITypeEditor = "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

    public const string AssemblyVersion = "4.12.0.0";
}
