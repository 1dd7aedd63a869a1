// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.AmbientAssemblyRepositoryProvider (Actipro
// .NET Languages Add-on): the repository shared by all project assemblies of the application.
namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public static class AmbientAssemblyRepositoryProvider
    {
        private static IAssemblyRepository repository;

        public static IAssemblyRepository Repository
        {
            get { return repository; }
            set { repository = value; }
        }
    }
}
