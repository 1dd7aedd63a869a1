// Stand-in for the assembly reference list of the Actipro .NET Languages Add-on: the file paths of the
// referenced assemblies.
using System.Collections;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation
{
    internal class AssemblyReferenceCollection : IAssemblyReferenceCollection
    {
        private readonly List<string> paths = new List<string>();

        public void AddMsCorLib()
        {
            AddFrom(typeof(object).Assembly.Location);
        }

        public void AddFrom(string path)
        {
            if (!paths.Contains(path))
                paths.Add(path);
        }

        public void Clear()
        {
            paths.Clear();
        }

        public IEnumerator<string> GetEnumerator()
        {
            return paths.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return paths.GetEnumerator();
        }
    }
}
