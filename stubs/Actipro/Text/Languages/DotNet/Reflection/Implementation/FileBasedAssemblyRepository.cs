// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation.FileBasedAssemblyRepository
// (Actipro .NET Languages Add-on): keeps its cache in a folder, which it creates.
using System.IO;

namespace ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation
{
    public class FileBasedAssemblyRepository : IAssemblyRepository
    {
        private readonly string path;

        public FileBasedAssemblyRepository(string path)
        {
            this.path = path;
            Directory.CreateDirectory(path);
        }
    }
}
