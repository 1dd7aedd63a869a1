// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.IAssemblyRepository (Actipro .NET
// Languages Add-on): where reflection data of referenced assemblies is cached.
namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IAssemblyRepository
    {
    }
}
