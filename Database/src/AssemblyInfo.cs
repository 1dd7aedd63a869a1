using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyCompany("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright © 2022")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyFileVersion("4.12.0.0")]
[assembly: AssemblyInformationalVersion("4.12.0.0")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyTitle("Database")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("4.12.0.209")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("e1015bcc-2a54-11e8-8356-7f1940600cdd")]
