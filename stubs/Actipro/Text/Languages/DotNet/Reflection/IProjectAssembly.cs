// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssembly (Actipro .NET Languages
// Add-on): the code being edited and the assemblies it references.
namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IProjectAssembly
    {
        IAssemblyReferenceCollection AssemblyReferences { get; }
    }
}
