// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage (Actipro .NET
// Languages Add-on): the C# language with the project assembly whose references it resolves.
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpSyntaxLanguage : ISyntaxLanguage
    {
        private IProjectAssembly projectAssembly;

        public void RegisterProjectAssembly(IProjectAssembly projectAssembly)
        {
            this.projectAssembly = projectAssembly;
        }
    }
}
