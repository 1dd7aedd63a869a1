[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Setup.Tests")]
