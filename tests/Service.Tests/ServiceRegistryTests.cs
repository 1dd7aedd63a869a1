using System;
using System.IO;
using Calculation.Interfaces;
using Service;
using Xunit;

namespace Service.Tests
{
    public interface ISampleService
    {
    }

    public class SampleService : ISampleService
    {
    }

    public class SamplePlugin : IPlugin
    {
        public void InitPlugin()
        {
        }

        public string PluginName { get { return "Sample"; } }

        public object OptionsObject { get { return null; } }

        public Type OptionsType { get { return typeof(SamplePluginOptions); } }
    }

    public class SamplePluginOptions : BasePluginOptions
    {
        public SamplePluginOptions()
        {
        }

        public SamplePluginOptions(IPlugin plugin)
            : base(plugin)
        {
        }

        public string Server { get; set; }

        public int Port { get; set; }
    }

    public class ServiceRegistryTests
    {
        [Fact]
        public void AddService_ThenGetService_ReturnsTheRegisteredInstance()
        {
            SampleService service = new SampleService();

            ServiceProvider.AddService<ISampleService>(service);

            Assert.Same(service, ServiceProvider.GetService<ISampleService>());
            Assert.Null(ServiceProvider.GetService<IComparable>());
        }

        [Fact]
        public void PluginOptions_SavedToPcfgFile_LoadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "svc-opts-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            ApplicationOptions.DataPath = dir;
            ApplicationOptions.ProgramPath = dir;
            ApplicationOptions.SetupPath = dir;
            ApplicationOptions.SetupPathServer = dir;
            ApplicationOptions.CurrentUser = "admin";
            SamplePlugin plugin = new SamplePlugin();

            new SamplePluginOptions(plugin) { Server = "localhost", Port = 33000 }.Save();
            SamplePluginOptions loaded = BasePluginOptions.Load(plugin) as SamplePluginOptions;

            Assert.True(File.Exists(dir + "SamplePlugin.pcfg"));
            Assert.Equal("localhost", loaded.Server);
            Assert.Equal(33000, loaded.Port);
        }

        [Fact]
        public void PluginOptions_LoadWithoutCurrentUser_Throws()
        {
            ApplicationOptions.CurrentUser = "";

            Assert.Throws<ArgumentException>(() => BasePluginOptions.Load(new SamplePlugin()));
        }
    }
}
