using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;
using Xunit;

namespace Database.Tests
{
	public class ScriptManagerTests
	{
		public ScriptManagerTests()
		{
			DataSchema.Instance = new DataSchema();
			DatabaseHelper.Connector = FakeConnector.Create(new FakeConnector());
		}

		public class PluginScript : global::Interfaces.IScript, IDatabaseScript
		{
			public string DataFormName { get; set; }
			public IDatabaseConnector Connector { get; set; }
			public void Execute(params object[] values) { }
			public string GetBarCode(object row) { return null; }
			public dynamic CheckBarCode(string barcode) { return null; }
		}

		[Fact]
		public void AScriptTypeAPluginRegisteredIsStillMadeAfterTheFormsAreReset()
		{
			ScriptManager scripts = new ScriptManager();
			scripts.AddScript("PluginScript", typeof(PluginScript));
			scripts.ResetForms();

			Assert.IsType<PluginScript>(scripts.GetNewInstanceByName("PluginScript", false));
		}
	}
}
