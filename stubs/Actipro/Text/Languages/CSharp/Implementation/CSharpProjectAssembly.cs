// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpProjectAssembly (Actipro .NET
// Languages Add-on): a named C# project assembly with its references.
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpProjectAssembly : IProjectAssembly
    {
        private readonly string name;
        private readonly IAssemblyReferenceCollection assemblyReferences = new AssemblyReferenceCollection();

        public CSharpProjectAssembly(string name)
        {
            this.name = name;
        }

        public IAssemblyReferenceCollection AssemblyReferences
        {
            get { return assemblyReferences; }
        }
    }
}
