// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.IAssemblyReferenceCollection (Actipro .NET
// Languages Add-on): the referenced assemblies of a project assembly.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IAssemblyReferenceCollection : IEnumerable<string>
    {
        void AddMsCorLib();

        void AddFrom(string path);

        void Clear();
    }
}
