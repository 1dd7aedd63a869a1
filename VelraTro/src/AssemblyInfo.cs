using System.Reflection;

// The server reports this version to its clients, which compare it with their own (Database.dll).
[assembly: AssemblyTitle("VelraTro")]
[assembly: AssemblyVersion("4.12.0.209")]
// The window tests drive the session table (ServerConnector) inside the test process.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VelraTro.Tests")]
