using ActiproSoftware.Text.Parsing;
using Calculation.Interfaces;
using Service;
using Xunit;

namespace Controls.Tests
{
  public class ControlsRegisterTests
  {
    [Fact]
    public void InitRegistersServicesAndOptionBranchesAndCloseLeavesNoCodeEditorRunning()
    {
      // Init adds its converters under fixed keys, so it can run only once in a process.
      if (!UIHelper.Converters.ContainsKey("ChapterConverter"))
        global::Controls.ControlsRegister.Init();

      Assert.Same(Calculation.Service.Options.Instance, ServiceProvider.GetService(typeof(IOptionsService)));
      Assert.IsType<CalculationServer.LocalConnectorBuilder>(ServiceProvider.GetService(typeof(Calculation.Database.Interfaces.ILocalConnectorBuilder)));
      Assert.IsType<Calculation.Controls.FormStorage>(ServiceProvider.GetService(typeof(IFormStorage)));
      Assert.IsType<Calculation.Controls.Setting.ServerOptions>(Calculation.Service.Options.Instance.Branchs["ServerOptions"]);

      // The code editor (WPF) runs on Windows only; after Close no parser is left running.
      global::Controls.ControlsRegister.Close();

      Assert.Null(AmbientParseRequestDispatcherProvider.Dispatcher);
    }
  }
}
